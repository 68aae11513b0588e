using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Racing: mission loading, speed race, quiz race, AI routes, track gimmicks, pause (J18-J23).</summary>
    public class RacingTests : EngineTest
    {
        // ---- scenes: objects are made asleep and woken together in the order made, as a loaded scene's are
        readonly List<GameObject> asleep = new List<GameObject>();
        GameObject Root(string name) { var g = new GameObject(name); g.SetActive(false); asleep.Add(g); return g; }
        static GameObject Child(GameObject parent, string name) { var g = new GameObject(name); g.transform.parent = parent.transform; return g; }
        static T Child<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }
        void Open() { foreach (var g in asleep) g.SetActive(true); asleep.Clear(); }

        SharedData Shared()
        {
            var g = Root("SharedData");
            var data = g.AddComponent<SharedData>();
            g.AddComponent<kRacingDB>();
            data.setData("Name", "user1");
            data.setData("NickName", "Player1");
            return data;
        }

        // A car scene's root holding "Car": body, four grounded wheels under Mesh/Wheels, the Player trigger
        // (CollidersBody/Trigger), the coin ring, the shield effect, the hammer and the painted body (Parts/Body).
        static GameObject Car(string name, int type, Vector3 pos, float yaw, GameObject parent)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            if (parent != null) root.transform.parent = parent.transform;
            var car = Child(root, "Car");
            car.transform.position = pos;
            car.transform.rotation = Quaternion.Euler(0, yaw, 0);
            car.AddComponent<Rigidbody>();
            var control = car.AddComponent<CarControl>();
            var wheels = Child(Child(car, "Mesh"), "Wheels");
            var w = new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" }.Select(n => Child<CarWheel>(wheels, n)).ToArray();
            foreach (var wheel in w) { wheel.gameObject.AddComponent<WheelCollider>().isGrounded = true; Child<Renderer>(Child(wheel.gameObject, "Tire"), "Rim"); }
            control.WheelFL = w[0]; control.WheelFR = w[1]; control.WheelRL = w[2]; control.WheelRR = w[3];
            Child<BoxCollider>(Child(car, "CollidersBody"), "Trigger").gameObject.tag = "Player";
            Child<CoinParent>(car, "CoinParent");
            Child<FrontEffectRenderer>(car, "Shield").gameObject.AddComponent<MeshFilter>();
            var parts = Child(car, "Parts");
            var body = Child(parts, "Body");
            body.tag = "CarBody";
            body.AddComponent<Renderer>();
            body.AddComponent<MeshFilter>();
            var decal = body.AddComponent<DecalRenderer>();
            decal.m_DecalTex = new Texture[8];
            decal.offsetT = new Vector2[1]; decal.scaleT = new Vector2[1]; decal.rotateT = new Vector3[1];
            car.AddComponent<CarSound>();
            var logic = car.AddComponent<CarGameLogic>();
            logic.m_Type = type;
            logic.m_isMyCar = type == 0;
            logic.hammerGObject = Child(car, "Hammer");
            logic.hammerGObject.AddComponent<Animation>();
            car.AddComponent<CarParts>().m_Parts = parts;
            return root;
        }
        static Collider Trigger(GameObject car) { return car.transform.Find("CollidersBody").Find("Trigger").GetComponent<Collider>(); }
        static CarGameLogic Logic(object car) { return ((GameObject)car).GetComponent<CarGameLogic>(); }

        static GameObject Bar(GameObject parent, string name)
        {
            var bar = Child<ResultBar>(parent, name);
            GameObject g = bar.gameObject;
            bar.m_ResultBar = new[] { Child(g, "Back"), Child(g, "Front") };
            bar.m_ResultCount = Child(g, "Count");
            bar.m_ResultCount.AddComponent<UITexture>().material = new Material("count");
            bar.m_ResultCountTex = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(1, 1)).ToArray();
            bar.m_ResultCar = Child<UITexture>(g, "Car").gameObject;
            bar.m_ResultCarTypeMtrl = Enumerable.Range(0, 12).Select(i => new Material("car" + i)).ToArray();
            bar.m_ResultName = Child<UILabel>(g, "Name").gameObject;
            bar.m_ResultNameShadow = Child<UILabel>(g, "NameShadow").gameObject;
            bar.m_ResultTime = Child<UILabel>(g, "Time").gameObject;
            bar.m_ResultTimeShadow = Child<UILabel>(g, "TimeShadow").gameObject;
            bar.m_ResultCoinNum = Child<UILabel>(g, "CoinNum").gameObject;
            bar.m_ResultCoinNumShadow = Child<UILabel>(g, "CoinNumShadow").gameObject;
            return g;
        }
        static string BarText(GameObject bar, string label) { return bar.transform.Find(label).GetComponent<UILabel>().text; }

        // The HUD both race modes share: countdown text, pause button, speedometer, drift gauge, camera,
        // the finish cues and the pause menu with its confirm dialog.
        void Hud(BaseGameMain m, GameObject ui, GameObject panel, GameObject carRoot)
        {
            m.m_GameGui = panel;
            m.MainText = Child(panel, "MainText");
            m.MainTextFontComponent = m.MainText.AddComponent<UILabel>();
            m.pauseBtn = Child(panel, "PauseBtn");
            m.bottom = Child(panel, "Bottom");
            m.SpeedFontComponent = m.bottom.AddComponent<ImageNumber>();
            m.SpeedFontComponent.m_Number = Enumerable.Range(0, 3).Select(i => Child<UITexture>(m.bottom, "N" + i).gameObject).ToArray();
            m.driftGage = Child<BoosterGauge>(panel, "DriftGage").gameObject;
            var center = Child(panel, "Anchor - Center");
            m.m_ResultWinner = Child(center, "Result_winner");
            m.m_ResultRaceOver = Child(center, "Result_raceover");
            m.m_ResultWinner.SetActive(false);
            m.m_ResultRaceOver.SetActive(false);
            m.MainCamera = Child<CarCamera>(ui, "Main Camera");
            m.CarRoot = carRoot;
            m.m_BGM_Sound = m.gameObject.AddComponent<AudioSource>();
            var pause = Child<PauseDialog>(ui, "PauseDialog");
            pause.resumeBtn = Child(pause.gameObject, "Resume");
            pause.restartBtn = Child(pause.gameObject, "Restart");
            pause.quitBtn = Child(pause.gameObject, "Quit");
            var confirm = Child<ConfirmDialog>(ui, "ConfirmDialog");
            confirm.m_OKBtn = Child(confirm.gameObject, "OK");
            confirm.m_CancelBtn = Child(confirm.gameObject, "Cancel");
            confirm.gameObject.SetActive(false);
            pause.confirmDlg = confirm.gameObject;
            m.m_PauseDlg = pause.gameObject;
        }

        // ---- the speed race scene ("SpeedMode"): the stage and cars kept from loading, the race main, its HUD
        CheckPoint[] cps;
        SpeedGameMain Speed()
        {
            var data = Shared();
            data.setData("selectedStage", "TestPark");
            data.setData("CarInfo", new Hashtable { { "carid", 2 }, { "p_decalID", 601 } });
            var stage = Root("LoadedStage");
            var track = Child(stage, "Track");
            Vector3[] at = { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 0, 100), new Vector3(0, 0, 100) };
            cps = at.Select(p => { var cp = Child<CheckPoint>(track, "CheckPoint"); cp.transform.position = p; cp.gameObject.AddComponent<BoxCollider>().isTrigger = true; return cp; }).ToArray();
            cps[0].startPoint = true;
            for (int i = 0; i < 4; i++) cps[i].m_Next = new[] { cps[(i + 1) % 4].gameObject };
            var ai = Child(stage, "AI");
            foreach (var p in new[] { new Vector3(50, 0, 0), new Vector3(100, 0, 50), new Vector3(50, 0, 100), new Vector3(0, 0, 50) })
                Child<NodePoint>(ai, "NodePoint").transform.position = p;
            var loaded = Root("LoadedCar");
            Car("Player1", 0, new Vector3(-10, 0, 0), 90, loaded);
            Car("Morning", 2, new Vector3(-10, 0, 5), 90, loaded);
            Car("Ray", 2, new Vector3(-15, 0, 0), 90, loaded);
            Car("K5", 2, new Vector3(-15, 0, 5), 90, loaded);
            var carRoot = Root("CarRoot");
            var m = Root("Main").AddComponent<SpeedGameMain>();
            m.gameObject.AddComponent<CarTelemetry>();
            m.m_RankedCar = Root("RankedCar");
            m.m_Map = Root("Map");
            var ui = Root("InGameUI (2D)");
            var panel = Child(Child(ui, "UI Camera"), "Panel - Game UI");
            Hud(m, ui, panel, carRoot);
            m.Reverse = Child(panel, "Reverse");
            m.m_LapTime = Child(panel, "LapTime");
            m.Minutes = Child<UILabel>(m.m_LapTime, "Minutes").gameObject;
            m.Colon1 = Child(m.m_LapTime, "Colon1");
            m.Second = Child<UILabel>(m.m_LapTime, "Second").gameObject;
            m.Colon2 = Child(m.m_LapTime, "Colon2");
            m.Millisecond = Child<UILabel>(m.m_LapTime, "Millisecond").gameObject;
            m.m_LapCounter = Child<LapCounter>(Child(panel, "Anchor - TopLeft"), "LapCounter").gameObject;
            Child<UILabel>(m.m_LapCounter, "count").text = "1";
            Child<UILabel>(m.m_LapCounter, "maxcount").text = "2";
            m.Rank = Child<UILabel>(panel, "Rank").gameObject;
            Child<FinalLapEff>(Child(panel.transform.Find("Anchor - Center").gameObject, "Offset - Effect"), "FinalLap");
            m.MiniMapCamera = Child<MiniMap>(ui, "MiniMap");
            m.m_RankingBoard = Child<SpeedRankingBoard>(panel, "RankingBoard");
            for (int i = 0; i < 4; i++)
            {
                GameObject b = m.m_RankingBoard.gameObject;
                m.m_RankingBoard.m_Rank[i] = Child<SpeedRank>(b, "Rank" + i);
                m.m_RankingBoard.m_RankMe[i] = Child(b, "Me" + i);
                m.m_RankingBoard.m_RankOther[i] = Child(b, "Other" + i);
                m.m_RankingBoard.m_RankText[i] = Child<UILabel>(b, "Name" + i).gameObject;
            }
            var result = Child<SpeedGameResultGUI>(ui, "Result");
            Child(result.m_OKBtn = Child(result.gameObject, "OK"), "Background");
            result.m_ResultBarMe = Bar(result.gameObject, "Me");
            result.m_ResultBarYou = Enumerable.Range(0, 3).Select(i => Bar(result.gameObject, "You" + i)).ToArray();
            result.m_GameMain = m.gameObject;
            m.m_ResultGui = result.gameObject;
            m.m_ResultGui.SetActive(false);
            var counters = Child<AnimateCounterManager>(panel, "Counter");
            counters.m_Counter = new[] { "3", "2", "1", "GO" }.Select(n =>
            {
                var c = Child<AnimateCounter>(counters.gameObject, n);
                c.m_StepTimes = new[] { 0.3f }; c.m_StepScales = new[] { 1f }; c.m_Manager = counters;
                return c.gameObject;
            }).ToArray();
            m.m_CounterManager = counters;
            Open();
            return m;
        }

        // Drives the car through the checkpoints after the start and over the start line again.
        void Lap(GameObject car)
        {
            foreach (var cp in new[] { cps[1], cps[2], cps[3], cps[0] }) { cp.SendMessage("OnTriggerEnter", Trigger(car)); EngineHost.Run(1); }
        }

        static int FreePort() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; }

        [Fact]
        public void J19_SpeedRace_CountdownLapsFinishResultAndBestTime()
        {
            int port = FreePort();
            GameServer.WebServer.Start(port);
            try
            {
                var m = Speed();
                m.sharedData.setData("Domain", "127.0.0.1:" + port);
                m.sharedData.setData("SessionKey", "key");
                EngineHost.Run(2);
                Assert.Equal(4, m.Cars.Count);
                Assert.False(m.myCarControl.readUserInput);

                Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
                EngineHost.Run(2);
                Assert.Equal(1f, m.myCarControl.motorInput);            // SendInput: no pedal held is full throttle
                var ai = ((GameObject)m.Cars[1]).GetComponent<CarExternalInputAI>();
                Assert.Equal(1f, ai.GetComponent<CarControl>().motorInput);

                EngineHost.RunSeconds(1);
                Lap(m.myCar);
                Assert.Equal(1, m.myCarLogic.lapcount);
                Assert.True(m.myCarLogic.lapTime > 1f && (float)m.myCarLogic.lapTimeRecord[0] > 1f);
                Assert.Equal("2", m.m_LapCounter.transform.Find("count").GetComponent<UILabel>().text);
                Assert.NotNull(GameObject.Find("/InGameUI (2D)/UI Camera/Panel - Game UI/Anchor - Center/Offset - Effect/FinalLap"));

                Lap(m.myCar);
                Assert.True(m.gameOver && m.myCarLogic.m_GameClear);
                Assert.True(m.m_ResultWinner.activeSelf);
                Assert.True(EngineHost.RunUntil(() => m.m_ResultGui.activeInHierarchy, 4));
                var result = m.m_ResultGui.GetComponent<SpeedGameResultGUI>();
                Assert.Equal("Player1", BarText(result.m_ResultBarMe, "Name"));
                Assert.Equal("Retire", BarText(result.m_ResultBarYou[0], "Time"));

                float total = m.myCarLogic.totalLapTime;
                m.m_ResultGui.SendMessage("OnOKBtnClick", result.m_OKBtn);
                var db = m.sharedData.GetComponent<kRacingDB>();
                Assert.Equal(total, float.Parse(db.GetSingleRank("user1", "TestPark")), 3);
                Assert.Equal(0, m.sharedData.getData("Rank"));
                Assert.Equal(4, m.m_RankedCar.transform.childCount);      // the cars shown by the result scene
                EngineHost.Run(1);
                Assert.Equal("SpeedResult", Application.loadedLevelName);
                var sent = (IDictionary)typeof(GameServer.WebServer).GetField("singleRanks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                Assert.True(EngineHost.RunUntil(() => { lock (sent) return sent.Count > 0; }, 5));
            }
            finally { GameServer.WebServer.Stop(); }
        }

        [Fact]
        public void Speed_GoingTheWrongWayWarns()
        {
            var m = Speed();
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
            EngineHost.RunSeconds(1);
            Assert.False(m.Reverse.activeSelf);
            m.myCar.transform.rotation = Quaternion.Euler(0, -90, 0);    // facing away from the next checkpoint
            Assert.True(EngineHost.RunUntil(() => m.Reverse.activeSelf, 3));
            Assert.True(m.ReverseTime >= 0);
        }

        [Fact]
        public void Speed_CheckpointsOutOfOrderCountNoLap()
        {
            var m = Speed();
            EngineHost.Run(2);
            foreach (var cp in new[] { cps[2], cps[1], cps[0] }) cp.SendMessage("OnTriggerEnter", Trigger(m.myCar));
            Assert.Equal(0, m.myCarLogic.lapcount);
            Assert.Equal(0, m.myCarLogic.checkpoint);
            cps[1].SendMessage("OnTriggerEnter", Trigger(m.myCar));
            Assert.Equal(1, m.myCarLogic.checkpoint);
        }

        [Fact]
        public void Speed_RanksFollowProgressAndAISpeedFollowsThePlayer()
        {
            var m = Speed();
            EngineHost.Run(2);
            var rival = (GameObject)m.Cars[2];
            foreach (var cp in new[] { cps[1], cps[2] }) cp.SendMessage("OnTriggerEnter", Trigger(rival));
            EngineHost.Run(1);
            Assert.Same(rival, ((CompareRank)m.RankCompareArray[0]).car);
            Assert.Equal(0, m.m_RankingBoard.GetRankByCarGO(rival));
            Assert.Equal(0, m.GetRankState(rival));                       // the player's score is higher: behind
            var control = rival.GetComponent<CarControl>();
            Assert.Equal(control.maxSpeedForAI * 0.9f, control.maxSpeed, 3);   // two checkpoints ahead: slowed
            var behind = ((GameObject)m.Cars[1]).GetComponent<CarControl>();
            Assert.Equal(behind.maxSpeedForAI, behind.maxSpeed, 3);           // level with the player: unchanged
        }
    }
}
