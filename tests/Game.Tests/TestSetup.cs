using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts on a fresh engine: no objects, time 0, its own data folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataFolder;

        protected EngineTest()
        {
            EngineHost.Reset();
            DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            EngineHost.DataFolder = DataFolder;
            EngineHost.ResourcesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        }

        /// <summary>A scene object with the given name and script, as a scene would hold it.</summary>
        protected static T Make<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        protected static GameObject Child(GameObject parent, string name)
        {
            var g = new GameObject(name);
            g.transform.parent = parent.transform;
            return g;
        }

        protected static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        // ---- scenes: objects are made asleep and woken together in the order made, as a loaded scene's are
        readonly List<GameObject> asleep = new List<GameObject>();

        protected GameObject Root(string name)
        {
            var g = new GameObject(name);
            g.SetActive(false);
            asleep.Add(g);
            return g;
        }

        protected void AddToScene(GameObject root) { asleep.Add(root); }

        protected GameObject SceneRoot(string name) { return asleep.Find(g => g.name == name); }

        /// <summary>Wakes the scene's objects and runs its first frame.</summary>
        protected void Open()
        {
            foreach (var g in asleep) g.SetActive(true);
            asleep.Clear();
            EngineHost.Frame();
        }

        /// <summary>The objects every screen finds under "/SharedData", kept across scenes as the start keeps them.</summary>
        protected static SharedData Session()
        {
            GameObject go = new GameObject("SharedData");
            SharedData shared = go.AddComponent<SharedData>();
            go.AddComponent<kRacingDB>();
            UnityEngine.Object.DontDestroyOnLoad(go);
            return shared;
        }

        /// <summary>The web server's address from the settings, as the scripts read it under "Domain".</summary>
        protected static string WebAddress()
        {
            return SMServer.Instance().getServerIP("www") + ":" + SMServer.Instance().getServerPORT("www");
        }

        /// <summary>The web server stand-in on the settings' port, until the test ends.</summary>
        protected static void StartWebServer()
        {
            GameServer.WebServer.Start(int.Parse(SMServer.Instance().getServerPORT("www")));
        }

        /// <summary>A quiz race's coin ranking board with its four rows.</summary>
        protected static RankingBoard QuizBoard(GameObject parent)
        {
            var board = Child<RankingBoard>(parent, "RankingBoard");
            GameObject b = board.gameObject;
            for (int i = 0; i < 4; i++)
            {
                Rank rank = board.rankTest[i] = Child<Rank>(b, "Rank" + i);
                rank.m_Currect = Child(rank.gameObject, "Currect");
                rank.flyStraightAnim = rank.gameObject.AddComponent<FlyStraightAnimator>();
                board.rankName[i] = Child<UILabel>(b, "Name" + i).gameObject;
                board.m_Coin[i] = Child<UILabel>(b, "Coin" + i).gameObject;
                board.rankMe[i] = Child(b, "Me" + i);
                board.rankOther[i] = Child(b, "Other" + i);
            }
            return board;
        }

        /// <summary>A car's "Player" trigger (CollidersBody/Trigger), which the track's triggers take.</summary>
        protected static Collider Trigger(GameObject car)
        {
            return car.transform.Find("CollidersBody").Find("Trigger").GetComponent<Collider>();
        }

        /// <summary>The quiz's answer box: the trigger "Box" and the answer's "Label".</summary>
        protected static void RegisterAnswerBox()
        {
            var box = new GameObject("AnswerBox");
            Child<AnswerBoxCollision2>(box, "Box").gameObject.AddComponent<BoxCollider>().isTrigger = true;
            Child<UILabel>(box, "Label");
            EngineHost.RegisterPrefab("AnswerBox", box);
        }

        protected static bool Logged(string text)
        {
            return EngineHost.Log.Exists(l => l.Contains(text));
        }

        public virtual void Dispose()
        {
            GameServer.WebServer.Stop();
            EngineHost.Reset();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
