/*
 * Builds racing scenes from plain objects and drives them through the engine host: each fact
 * assembles what a race scene expects, opens it, advances frames or seconds, and asserts on the
 * race main, its UI objects and what lands in the racing database or on a local web server.
 * Shared() supplies the SharedData object that every builder starts from, and Car() builds the
 * cars that Speed(), Smart(), LoneCar() and the loading facts place. Speed() stores its
 * checkpoints in the cps field, which Lap() reads, so Lap only works after Speed in the same fact.
 * The gimmick, radar and collision facts send trigger and collision messages straight to zones and
 * cars instead of waiting on physics. The loading facts replace EngineHost.SceneLoader so that
 * each requested car scene is built on demand.
 */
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
        /// <summary>
        /// Puts SharedData and kRacingDB on the same root, because the facts reach the database
        /// through sharedData.GetComponent&lt;kRacingDB&gt;(). "user1" is the key that
        /// GetSingleRank and GetCurrentMission are queried with later, and "Player1" is the name
        /// the result bars are expected to show.
        /// </summary>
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
            // The root starts inactive. The loading facts call SetActive(true) on the returned
            // root themselves, and J18 expects the kept cars to still be inactive in the hierarchy
            // once the race scene is reached.
            var root = new GameObject(name);
            root.SetActive(false);
            if (parent != null) root.transform.parent = parent.transform;
            // Physics, control and game logic all sit on this "Car" child, and the facts find it
            // with transform.Find("Car").
            var car = Child(root, "Car");
            car.transform.position = pos;
            car.transform.rotation = Quaternion.Euler(0, yaw, 0);
            car.AddComponent<Rigidbody>();
            var control = car.AddComponent<CarControl>();
            var wheels = Child(Child(car, "Mesh"), "Wheels");
            // The wheels are created in the order FL, FR, RL, RR, and the index into w is used
            // both for placement and for the CarControl fields below.
            var w = new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" }.Select(n => Child<CarWheel>(wheels, n)).ToArray();
            for (int i = 0; i < 4; i++)
            {
                // Even indexes go to the left at x = -1 and odd ones to the right at x = 1. The
                // first two go to the front at z = 1.5 and the rest to the rear at z = -1.5. For
                // example, i = 3 (WheelRR) lands at (1, 0, -1.5).
                w[i].transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0, i < 2 ? 1.5f : -1.5f);
                // Each wheel's collider is marked grounded from the start, and each wheel gets a
                // Tire/Rim child carrying a Renderer.
                w[i].gameObject.AddComponent<WheelCollider>().isGrounded = true;
                Child<Renderer>(Child(w[i].gameObject, "Tire"), "Rim");
            }
            control.WheelFL = w[0]; control.WheelFR = w[1]; control.WheelRL = w[2]; control.WheelRR = w[3];
            // Only this trigger under CollidersBody carries the "Player" tag. The car body is
            // tagged "CarBody" separately below.
            Child<BoxCollider>(Child(car, "CollidersBody"), "Trigger").gameObject.tag = "Player";
            Child<CoinParent>(car, "CoinParent");
            Child<FrontEffectRenderer>(car, "Shield").gameObject.AddComponent<MeshFilter>();
            var parts = Child(car, "Parts");
            var body = Child(parts, "Body");
            body.tag = "CarBody";
            body.AddComponent<Renderer>();
            body.AddComponent<MeshFilter>();
            var decal = body.AddComponent<DecalRenderer>();
            // The decal renderer gets eight texture slots and exactly one entry each for offset,
            // scale and rotation.
            decal.m_DecalTex = new Texture[8];
            decal.offsetT = new Vector2[1]; decal.scaleT = new Vector2[1]; decal.rotateT = new Vector3[1];
            car.AddComponent<CarSound>();
            var logic = car.AddComponent<CarGameLogic>();
            logic.m_Type = type;
            // Only type 0 sets m_isMyCar. The builders use 0 for Player1 and 2 for the other cars,
            // while the loading facts' scene loader builds every car with type 1.
            logic.m_isMyCar = type == 0;
            logic.hammerGObject = Child(car, "Hammer");
            logic.hammerGObject.AddComponent<Animation>();
            // CarParts is handed the Parts object, the parent of the painted Body, so the car's
            // color and decal are applied under it.
            car.AddComponent<CarParts>().m_Parts = parts;
            return root;
        }
        /// <summary>
        /// The entries in m.Cars are typed as object, so they are cast to GameObject first.
        /// Anything else in the list makes this cast throw.
        /// </summary>
        static CarGameLogic Logic(object car) { return ((GameObject)car).GetComponent<CarGameLogic>(); }

        /// <summary>
        /// Builds one result row: back and front bars, a count image with four textures, a car
        /// image with twelve car-type materials, and name, time and coin labels that each have a
        /// shadow label. BarText later reads these labels by child name.
        /// </summary>
        static GameObject Bar(GameObject parent, string name)
        {
            var bar = Child<ResultBar>(parent, name);
            GameObject g = bar.gameObject;
            bar.m_ResultBar = new[] { Child(g, "Back"), Child(g, "Front") };
            bar.m_ResultCount = Child(g, "Count");
            bar.m_ResultCount.AddComponent<UITexture>().material = new Material("count");
            // Four count textures are created, one 1×1 texture each.
            bar.m_ResultCountTex = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(1, 1)).ToArray();
            bar.m_ResultCar = Child<UITexture>(g, "Car").gameObject;
            // Twelve car-type materials, named car0 to car11, so a car type up to 11 has a
            // material to pick.
            bar.m_ResultCarTypeMtrl = Enumerable.Range(0, 12).Select(i => new Material("car" + i)).ToArray();
            bar.m_ResultName = Child<UILabel>(g, "Name").gameObject;
            bar.m_ResultNameShadow = Child<UILabel>(g, "NameShadow").gameObject;
            bar.m_ResultTime = Child<UILabel>(g, "Time").gameObject;
            bar.m_ResultTimeShadow = Child<UILabel>(g, "TimeShadow").gameObject;
            bar.m_ResultCoinNum = Child<UILabel>(g, "CoinNum").gameObject;
            bar.m_ResultCoinNumShadow = Child<UILabel>(g, "CoinNumShadow").gameObject;
            return g;
        }
        /// <summary>
        /// Looks up a direct child by name, such as "Name", "Time" or "CoinNum", and returns its
        /// UILabel text. An unknown name fails on the null returned by Find.
        /// </summary>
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
            // The speedometer is an ImageNumber with three digit slots, N0 to N2, under the bottom
            // bar.
            m.SpeedFontComponent.m_Number = Enumerable.Range(0, 3).Select(i => Child<UITexture>(m.bottom, "N" + i).gameObject).ToArray();
            m.driftGage = Child<BoosterGauge>(panel, "DriftGage").gameObject;
            var center = Child(panel, "Anchor - Center");
            m.m_ResultWinner = Child(center, "Result_winner");
            m.m_ResultRaceOver = Child(center, "Result_raceover");
            // Both finish cues start hidden, so the facts can tell a win from a race-over by which
            // one is active.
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
            // The confirm dialog starts hidden and is reachable only through pause.confirmDlg. J23
            // expects it to show only after Restart or Quit is pressed.
            confirm.gameObject.SetActive(false);
            pause.confirmDlg = confirm.gameObject;
            m.m_PauseDlg = pause.gameObject;
        }

        // ---- the speed race scene ("SpeedMode"): the stage and cars kept from loading, the race main, its HUD
        CheckPoint[] cps;
        /// <summary>
        /// Builds the "SpeedMode" race. The stage is TestPark with four checkpoints at the corners
        /// of a 100 by 100 square, plus four AI nodes. Four cars sit west of the start facing +x.
        /// The HUD adds lap time, a lap counter, rank, minimap, a four-slot ranking board, a result
        /// GUI and a 3-2-1-GO countdown.
        /// </summary>
        SpeedGameMain Speed()
        {
            var data = Shared();
            data.setData("selectedStage", "TestPark");
            data.setData("CarInfo", new Hashtable { { "carid", 2 }, { "p_decalID", 601 } });
            var stage = Root("LoadedStage");
            var track = Child(stage, "Track");
            // The corners run counter to a clock seen from above: (0,0,0), then (100,0,0),
            // (100,0,100) and (0,0,100).
            Vector3[] at = { new Vector3(0, 0, 0), new Vector3(100, 0, 0), new Vector3(100, 0, 100), new Vector3(0, 0, 100) };
            cps = at.Select(p => { var cp = Child<CheckPoint>(track, "CheckPoint"); cp.transform.position = p; cp.gameObject.AddComponent<BoxCollider>().isTrigger = true; return cp; }).ToArray();
            cps[0].startPoint = true;
            // The (i + 1) % 4 link closes the loop, so cps[3] leads back to cps[0], the start
            // point.
            for (int i = 0; i < 4; i++) cps[i].m_Next = new[] { cps[(i + 1) % 4].gameObject };
            var ai = Child(stage, "AI");
            // The AI nodes sit at the midpoint of each side, between consecutive checkpoints.
            foreach (var p in new[] { new Vector3(50, 0, 0), new Vector3(100, 0, 50), new Vector3(50, 0, 100), new Vector3(0, 0, 50) })
                Child<NodePoint>(ai, "NodePoint").transform.position = p;
            var loaded = Root("LoadedCar");
            // The player's car, type 0, and three type-2 cars are placed at x = -10 or -15 with
            // yaw 90, which points them along +x toward cps[1].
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
            // The counter starts as lap "1" of "2". J19 expects "2" after one lap and the game
            // over after the second lap.
            Child<UILabel>(m.m_LapCounter, "count").text = "1";
            Child<UILabel>(m.m_LapCounter, "maxcount").text = "2";
            m.Rank = Child<UILabel>(panel, "Rank").gameObject;
            Child<FinalLapEff>(Child(panel.transform.Find("Anchor - Center").gameObject, "Offset - Effect"), "FinalLap");
            m.MiniMapCamera = Child<MiniMap>(ui, "MiniMap");
            m.m_RankingBoard = Child<SpeedRankingBoard>(panel, "RankingBoard");
            // The loop writes slots 0 to 3 into m_Rank, m_RankMe, m_RankOther and m_RankText
            // without creating those arrays, so SpeedRankingBoard must already hold arrays of at
            // least four entries.
            for (int i = 0; i < 4; i++)
            {
                GameObject b = m.m_RankingBoard.gameObject;
                m.m_RankingBoard.m_Rank[i] = Child<SpeedRank>(b, "Rank" + i);
                m.m_RankingBoard.m_RankMe[i] = Child(b, "Me" + i);
                m.m_RankingBoard.m_RankOther[i] = Child(b, "Other" + i);
                m.m_RankingBoard.m_RankText[i] = Child<UILabel>(b, "Name" + i).gameObject;
            }
            var result = Child<SpeedGameResultGUI>(ui, "Result");
            // The OK button is assigned inside the Child call, so its "Background" child hangs
            // under the button itself.
            Child(result.m_OKBtn = Child(result.gameObject, "OK"), "Background");
            result.m_ResultBarMe = Bar(result.gameObject, "Me");
            // There are three "You" bars, one for each car other than the player's.
            result.m_ResultBarYou = Enumerable.Range(0, 3).Select(i => Bar(result.gameObject, "You" + i)).ToArray();
            result.m_GameMain = m.gameObject;
            m.m_ResultGui = result.gameObject;
            // The result GUI stays hidden until the race ends, and the facts wait for it to become
            // active in the hierarchy.
            m.m_ResultGui.SetActive(false);
            var counters = Child<AnimateCounterManager>(panel, "Counter");
            // Each countdown step (3, 2, 1, GO) is an AnimateCounter with a single 0.3 s step at
            // scale 1, pointing back to its manager.
            counters.m_Counter = new[] { "3", "2", "1", "GO" }.Select(n =>
            {
                var c = Child<AnimateCounter>(counters.gameObject, n);
                c.m_StepTimes = new[] { 0.3f }; c.m_StepScales = new[] { 1f }; c.m_Manager = counters;
                return c.gameObject;
            }).ToArray();
            m.m_CounterManager = counters;
            Open();
            // The stage and the loaded cars are kept across level loads. J23 expects LoadedCar to
            // still exist after a restart, and the quit fact expects it to be gone once the lounge
            // loads.
            UnityEngine.Object.DontDestroyOnLoad(stage);
            UnityEngine.Object.DontDestroyOnLoad(loaded);
            return m;
        }

        // Drives the car through the checkpoints after the start and over the start line again.
        void Lap(GameObject car)
        {
            // Enters cps[1], cps[2], cps[3] and then cps[0], running one frame after each. The
            // order matters: the same checkpoints entered backwards count nothing, as the
            // out-of-order fact shows.
            foreach (var cp in new[] { cps[1], cps[2], cps[3], cps[0] }) { cp.SendMessage("OnTriggerEnter", Trigger(car)); EngineHost.Run(1); }
        }

        [Fact]
        public void J19_SpeedRace_CountdownLapsFinishResultAndBestTime()
        {
            // A local HTTP listener receives the best-time upload sent after the result's OK
            // click.
            var web = new HttpListener();                                        // the web server the best time goes to
            // Binding a TcpListener to port 0 lets the system pick a free port, which is read back
            // and then handed to the HTTP listener.
            var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            try
            {
                // The request is awaited from before the race starts, so the upload is caught
                // whenever it arrives.
                var request = web.GetContextAsync();
                var m = Speed();
                // Domain and SessionKey aim the upload at the local listener. They are set right
                // after Speed(), before any frame runs.
                m.sharedData.setData("Domain", "127.0.0.1:" + port);
                m.sharedData.setData("SessionKey", "key");
                EngineHost.Run(2);
                Assert.Equal(4, m.Cars.Count);
                // Until the countdown ends, the player's input is not read.
                Assert.False(m.myCarControl.readUserInput);

                Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
                EngineHost.Run(2);
                Assert.Equal(1f, m.myCarControl.motorInput);            // SendInput: no pedal held is full throttle
                Assert.Equal(1f, ((GameObject)m.Cars[1]).GetComponent<CarControl>().motorInput);   // the AI drives

                // Running one second before the lap makes the lap time exceed 1 s, which the next
                // asserts check.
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
                // A finished time reads as minutes, seconds and hundredths, such as "00:04:27". A
                // car that did not finish shows "Retire" instead.
                Assert.Matches(@"^00:0\d:\d\d$", BarText(result.m_ResultBarMe, "Time"));   // finished, not retired
                Assert.Equal("Retire", BarText(result.m_ResultBarYou[0], "Time"));

                // The OK click stores the best time for user1 on TestPark, sets Rank to 0 and
                // moves the four cars under RankedCar. The next frame loads "SpeedResult".
                m.m_ResultGui.SendMessage("OnOKBtnClick", result.m_OKBtn);
                string best = m.sharedData.GetComponent<kRacingDB>().GetSingleRank("user1", "TestPark");
                // The stored best time is a string and must match the player's total lap time to
                // three decimals.
                Assert.Equal(m.myCarLogic.totalLapTime, float.Parse(best), 3);
                Assert.Equal(0, m.sharedData.getData("Rank"));
                Assert.Equal(4, m.m_RankedCar.transform.childCount);      // the cars shown by the result scene
                EngineHost.Run(1);
                Assert.Equal("SpeedResult", Application.loadedLevelName);
                // The request must reach the listener within 5 s. Its body is read and the
                // response closed before the path and fields are checked.
                Assert.True(request.Wait(5000));
                string body = new System.IO.StreamReader(request.Result.Request.InputStream).ReadToEnd();
                request.Result.Response.Close();
                Assert.Equal("/app/updateSingleRank.php", request.Result.Request.Url.AbsolutePath);
                // The SingleRank field has its 11-character "SingleRank=" prefix removed. It is
                // then URL-unescaped, Base64-decoded and read as UTF-8, and the result must
                // contain "TestPark|" followed by the stored best time.
                string sent = body.Split('&').First(f => f.StartsWith("SingleRank=")).Substring(11);
                Assert.Contains("TestPark|" + best, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(sent))));
            }
            finally { web.Close(); }
        }

        [Fact]
        public void Speed_AnotherPlayersCarDoesNotHoldUpTheResult()
        {
            var m = Speed();
            // Cars[1] is Morning, the first car after the player's.
            var other = (GameObject)m.Cars[1];                                   // a network race's car: no AI drives it
            other.GetComponent<CarGameLogic>().m_Type = CarGameLogic.userType_OthersCar;
            // With its AI input removed and its type set to another player's car, this car never
            // finishes. The fact checks that the result still appears after the player's two laps.
            UnityEngine.Object.DestroyImmediate(other.GetComponent<CarExternalInputAI>());
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
            Lap(m.myCar);
            Lap(m.myCar);
            Assert.True(EngineHost.RunUntil(() => m.m_ResultGui.activeInHierarchy, 4));
        }

        [Fact]
        public void Speed_CheckpointsOutOfOrderCountNoLap_GoingTheWrongWayWarns()
        {
            var m = Speed();
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
            // Entering cps[3], cps[2] and then cps[0] right after the start counts neither a
            // checkpoint nor a lap, so the sum stays 0.
            foreach (var cp in new[] { cps[3], cps[2], cps[0] }) cp.SendMessage("OnTriggerEnter", Trigger(m.myCar));   // backwards
            Assert.Equal(0, m.myCarLogic.lapcount + m.myCarLogic.checkpoint);
            // The car is moved onto cps[1] and then enters it, the correct next checkpoint after
            // the start, which makes checkpoint 1.
            m.myCar.transform.position = cps[1].transform.position;
            cps[1].SendMessage("OnTriggerEnter", Trigger(m.myCar));
            Assert.Equal(1, m.myCarLogic.checkpoint);
            EngineHost.RunSeconds(2);
            Assert.False(m.Reverse.activeSelf);
            // After two seconds facing +x no warning shows. A yaw of 180 points the car along -z,
            // while the next checkpoint, cps[2], lies along +z from cps[1], and the Reverse sign
            // must then appear within 3 s.
            m.myCar.transform.rotation = Quaternion.Euler(0, 180, 0);    // facing away from the next checkpoint
            Assert.True(EngineHost.RunUntil(() => m.Reverse.activeSelf, 3));
        }

        [Fact]
        public void Speed_RanksFollowProgressAndAISpeedFollowsThePlayer()
        {
            var m = Speed();
            EngineHost.Run(2);
            // Cars[2] is Ray. Passing two checkpoints puts it first on the board, ahead of the
            // player, who has passed none.
            var rival = (GameObject)m.Cars[2];
            foreach (var cp in new[] { cps[1], cps[2] }) cp.SendMessage("OnTriggerEnter", Trigger(rival));
            EngineHost.Run(1);
            Assert.Same(rival, ((CompareRank)m.RankCompareArray[0]).car);
            Assert.Equal(0, m.m_RankingBoard.GetRankByCarGO(rival));
            Assert.Equal(0, m.GetRankState(rival));                       // the player's score is higher: behind
            var control = rival.GetComponent<CarControl>();
            // A car two checkpoints ahead of the player drops to 0.9 of its AI top speed. A car
            // level with the player, like Cars[1], keeps its AI top speed.
            Assert.Equal(control.maxSpeedForAI * 0.9f, control.maxSpeed, 3);   // two checkpoints ahead: slowed
            var behind = ((GameObject)m.Cars[1]).GetComponent<CarControl>();
            Assert.Equal(behind.maxSpeedForAI, behind.maxSpeed, 3);           // level with the player: unchanged
            foreach (var cp in new[] { cps[1], cps[2] }) cp.SendMessage("OnTriggerEnter", Trigger(m.myCar));
            EngineHost.Run(1);
            Assert.Equal(control.maxSpeedForAI, control.maxSpeed, 3);         // the player caught up: its base speed again
        }
    
        /// <summary>
        /// Holds the key for one frame and releases it for another, so the press is seen on exactly
        /// one frame.
        /// </summary>
        static void Press(KeyCode key) { Input.SetKey(key, true); EngineHost.Run(1); Input.SetKey(key, false); EngineHost.Run(1); }

        [Fact]
        public void J23_PauseResumeRestartReachTheRaceMain()
        {
            // "SpeedMode" is loaded before the race is built, so the restart reloads the same
            // level name. The Main object, which is not kept across loads, is then expected to be
            // gone.
            Application.LoadLevel("SpeedMode");
            EngineHost.Run(1);
            var m = Speed();
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
            var pause = m.m_PauseDlg.GetComponent<PauseDialog>();
            var confirm = pause.confirmDlg.GetComponent<ConfirmDialog>();

            Press(KeyCode.Escape);                                            // the device's back key
            // Pausing sets time scale 0, shows the dialog and hides the bottom bar with the
            // speedometer.
            Assert.True(m.IsPause && Time.timeScale == 0 && m.m_PauseDlg.activeSelf && !m.bottom.activeSelf);
            float lap = m.myCarLogic.lapTime;
            EngineHost.Run(10);
            // With time scale 0, ten frames leave the lap time unchanged.
            Assert.Equal(lap, m.myCarLogic.lapTime);                           // the race stands still
            m.m_PauseDlg.SendMessage("OnBtnClick", pause.resumeBtn);
            Assert.True(!m.IsPause && Time.timeScale == 1 && !m.m_PauseDlg.activeSelf && m.bottom.activeSelf && m.pauseBtn.activeSelf);

            Press(KeyCode.Escape);
            // The option button and OptionDialog are only wired after the pause opens. The dialog
            // is a sibling of the pause dialog and starts hidden.
            pause.optionBtn = Child(pause.gameObject, "Option");
            pause.m_OptionDlg = Child<OptionDialog>(pause.transform.parent.gameObject, "OptionDialog");
            pause.m_OptionDlg.gameObject.SetActive(false);
            m.m_PauseDlg.SendMessage("OnBtnClick", pause.optionBtn);
            Assert.True(pause.m_OptionDlg.gameObject.activeSelf && m.m_PauseDlg.activeSelf);
            // Restart swaps the pause dialog for the confirm dialog, and Cancel swaps them back
            // while the game stays paused.
            m.m_PauseDlg.SendMessage("OnBtnClick", pause.restartBtn);
            Assert.True(pause.confirmDlg.activeSelf && !m.m_PauseDlg.activeSelf);
            pause.confirmDlg.SendMessage("OnBtnClick", confirm.m_CancelBtn);
            Assert.True(m.m_PauseDlg.activeSelf && !pause.confirmDlg.activeSelf && m.IsPause);

            m.m_PauseDlg.SendMessage("OnBtnClick", pause.restartBtn);
            pause.confirmDlg.SendMessage("OnBtnClick", confirm.m_OKBtn);
            EngineHost.Run(1);
            // Confirming the restart puts the time scale back to 1, so the reloaded race is not
            // frozen.
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("SpeedMode", Application.loadedLevelName);
            Assert.Null(GameObject.Find("Main"));
            Assert.NotNull(GameObject.Find("LoadedCar"));                      // kept for the race that starts again
        }

        [Fact]
        public void Pause_QuitLeavesForTheLounge()
        {
            var m = Speed();
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 5));
            // The game is paused by calling pause() directly instead of pressing Escape.
            m.pause();
            var pause = m.m_PauseDlg.GetComponent<PauseDialog>();
            m.m_PauseDlg.SendMessage("OnBtnClick", pause.quitBtn);
            pause.confirmDlg.SendMessage("OnBtnClick", pause.confirmDlg.GetComponent<ConfirmDialog>().m_OKBtn);
            EngineHost.Run(1);
            // Confirming Quit loads "KLounge", removes the kept LoadedCar and puts the time scale
            // back to 1.
            Assert.Equal("KLounge", Application.loadedLevelName);
            Assert.Null(GameObject.Find("LoadedCar"));
            Assert.Equal(1, Time.timeScale);
        }
    
        // ---- the quiz mission scene ("MSmart")
        // The stage's AI graph: node 1 (the start) reaches node 3 by 1-2-5-3 (30 long) or by 1-4-3 (two
        // legs, 35 long, found first); node 0 is the free node. The three answers stand at node 3, the shield at node 2.
        static readonly Vector3[] NodeAt = { new Vector3(-10, 0, 0), new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(30, 0, 0), new Vector3(0, 0, 5), new Vector3(20, 0, 0) };
        /// <summary>
        /// Each pair is one undirected leg, and Graph adds it in both directions.
        /// </summary>
        static readonly int[][] Legs = { new[] { 0, 1 }, new[] { 1, 2 }, new[] { 2, 5 }, new[] { 5, 3 }, new[] { 1, 4 }, new[] { 4, 3 } };
        /// <summary>
        /// The answer positions are created from this array in the same order, at NodeAt[3] and
        /// then NodeAt[2].
        /// </summary>
        static readonly int[] AnswerNodes = { 3, 2 };

        /// <summary>
        /// Six legs become 12 directed links. There are six nodes, the answer list is {3, 2} and
        /// node 0 is the only free node. The node points are created in NodeAt order.
        /// </summary>
        static AINetData Graph(GameObject ai)
        {
            var net = ai.AddComponent<AINetData>();
            net.Links = Legs.SelectMany(l => new[] { new LinkData { I = l[0], J = l[1] }, new LinkData { I = l[1], J = l[0] } }).ToArray();
            net.numLink = net.Links.Length;
            net.numNode = NodeAt.Length;
            net.answerList = AnswerNodes;
            net.FreeNodes = new[] { 0 };
            foreach (var p in NodeAt) Child<NodePoint>(ai, "NodePoint").transform.position = p;
            return net;
        }

        /// <summary>
        /// Builds the "MSmart" quiz mission (mission 1). The optional scene callback runs before
        /// Open, so mission fields such as type and goal are in place when the main starts.
        /// </summary>
        MSmartGameMain Smart(Action<MSmartGameMain> scene = null)
        {
            var data = Shared();
            data.setData("MissionNo", 1);
            data.setData("nextScene", "MSmart");
            var stage = Root("LoadedStage");
            Graph(Child(stage, "AI"));
            var answers = Child<AnswerPositionManager>(stage, "AnswerPosition");
            answers.m_AnswerPostions = AnswerNodes.Select(n => { var g = Child(answers.gameObject, "Pos"); g.transform.position = NodeAt[n]; return g; }).ToArray();
            // There is one answer pattern and one shield pattern.
            answers.m_Pattern = new[] { "0,0,0" };
            answers.m_ShieldPattern = new[] { "1" };
            Root("AnswerBoxRoot").AddComponent<AnswerBoxRoot>();
            RegisterAnswerBox();
            var shield = new GameObject("ShieldItem");
            Child<ShieldItemCollision>(shield, "Item").gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // ShieldItem and Star are registered as prefabs so the scene can instantiate them. A
            // star shows up later as "Star(Clone)(Clone)".
            EngineHost.RegisterPrefab("ShieldItem", shield);
            EngineHost.RegisterPrefab("Star", new GameObject("Star"));
            var loaded = Root("LoadedCar");
            // The cars face +z (yaw 0): the player at z = -8 and the three others in a row at z =
            // -4.
            Car("Player1", 0, new Vector3(0, 0, -8), 0, loaded);
            Car("Morning", 2, new Vector3(0, 0, -4), 0, loaded);
            Car("Ray", 2, new Vector3(2, 0, -4), 0, loaded);
            Car("K5", 2, new Vector3(-2, 0, -4), 0, loaded);
            var carRoot = Root("CarRoot");
            var m = Root("Main").AddComponent<MSmartGameMain>();
            var ui = Root("InGameUI (2D)");
            var panel = Child(Child(ui, "UI Camera"), "Panel - Game UI");
            Hud(m, ui, panel, carRoot);
            m.m_AnswerPosition = answers;
            m.m_QuestionLabel = Child<UILabel>(panel, "Question");
            m.m_XMark = Child(panel, "XMark");
            m.m_CoinMarkPlus = Child(panel, "CoinPlus");
            m.m_CoinMarkMinus = Child(panel, "CoinMinus");
            m.m_RaderUI = Child(panel, "Rader");
            // The X mark, the coin plus and minus marks and the radar UI all start hidden, so the
            // facts can check when each one appears.
            foreach (var g in new[] { m.m_XMark, m.m_CoinMarkPlus, m.m_CoinMarkMinus, m.m_RaderUI }) g.SetActive(false);
            m.m_WaterHazardEff = Child<WaterHazardEff>(panel, "Water");
            // The water effect has five parts, all of which Quiz_RadarAndWaterReachThePlayersHud
            // expects to turn on together.
            m.m_WaterHazardEff.effect = Enumerable.Range(0, 5).Select(i => Child(m.m_WaterHazardEff.gameObject, "Eff" + i)).ToArray();
            var board = m.m_RankingBoard = QuizBoard(panel);
            var result = Child<GameResultGUI>(ui, "Result");
            Child(result.m_OKBtn = Child(result.gameObject, "OK"), "Background");
            result.m_ResultBarMe = Bar(result.gameObject, "Me");
            result.m_ResultBarYou = Enumerable.Range(0, 3).Select(i => Bar(result.gameObject, "You" + i)).ToArray();
            result.m_RankingBoard = board;
            result.m_GameMain = m.gameObject;
            m.m_ResultGui = result.gameObject;
            m.m_ResultGui.SetActive(false);
            if (scene != null) scene(m);
            Open();
            UnityEngine.Object.DontDestroyOnLoad(stage);
            UnityEngine.Object.DontDestroyOnLoad(loaded);
            return m;
        }

        /// <summary>
        /// Only direct children of /AnswerBoxRoot whose names start with "AnswerBox" count as
        /// boxes.
        /// </summary>
        static GameObject[] Boxes() { return GameObject.Find("/AnswerBoxRoot").transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name.StartsWith("AnswerBox")).ToArray(); }
        static GameObject BoxOf(MSmartGameMain m, bool correct)
        {
            // The correct text is the question's "answer" entry suffixed with the value of
            // "correct". For example, a "correct" of 2 picks "answer2". The first box whose label
            // matches that text (or differs from it when correct is false) is chosen, and its
            // "Box" child is returned.
            string right = SmartGameMain.LangText(m.m_Munje["answer" + m.m_Munje["correct"]]);
            return Boxes().First(b => (((UILabel)b.GetComponentInChildren(typeof(UILabel))).text == right) == correct).transform.Find("Box").gameObject;
        }
        static void Answer(MSmartGameMain m, GameObject car, bool correct)
        {
            // Waits up to 6 s for all three boxes of the current question before entering one,
            // then runs one frame for the answer to take effect.
            Assert.True(EngineHost.RunUntil(() => Boxes().Length == 3, 6));
            BoxOf(m, correct).SendMessage("OnTriggerEnter", Trigger(car));
            EngineHost.Run(1);
        }

        [Fact]
        public void J20_QuizRace_CorrectAnswersGiveCoinsAndSevenClearTheGame()
        {
            var m = Smart();
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 6));
            // Full forward and half left on the input axes must reach the player's CarControl
            // unchanged.
            Input.SetAxis("Vertical", 1);
            Input.SetAxis("Horizontal", -0.5f);
            EngineHost.Run(1);
            Assert.True(m.myCarControl.motorInput == 1 && m.myCarControl.steerInput == -0.5f);   // the player drives
            Assert.Equal(SmartGameMain.LangText(m.m_Munje["question"]), m.m_QuestionLabel.text);
            // The first question brings exactly one shield item.
            Assert.Single(GameObject.FindObjectsOfType<ShieldItemCollision>());

            Answer(m, m.myCar, true);
            Assert.Equal(1, m.myCarLogic.Beads);
            // After an answer, all of the question's boxes are removed until the next question.
            Assert.Empty(Boxes());                                             // the answered boxes are gone
            Assert.Same(m.myCar, m.m_RankingBoard.rankTest[0].myUser);
            Assert.True(m.m_RankingBoard.rankTest[0].m_Currect.activeSelf);
            // Answers 2 through 7 bring the player to seven coins, which clears the game.
            for (int i = 2; i <= 7; i++) Answer(m, m.myCar, true);

            Assert.True(m.gameOver && m.m_MissionPassed);
            Assert.True(m.m_ResultWinner.activeSelf);
            // Clearing mission 1 stores "2" as user1's current mission.
            Assert.Equal("2", m.sharedData.GetComponent<kRacingDB>().GetCurrentMission("user1"));
            Assert.True(EngineHost.RunUntil(() => m.m_ResultGui.activeSelf, 4));
            var result = m.m_ResultGui.GetComponent<GameResultGUI>();
            Assert.Equal("Player1", BarText(result.m_ResultBarMe, "Name"));
            Assert.Equal("7", BarText(result.m_ResultBarMe, "CoinNum"));
            m.m_ResultGui.SendMessage("OnOKBtnClick");
            EngineHost.Run(1);
            Assert.Equal("KLounge", Application.loadedLevelName);
        }

        [Fact]
        public void Quiz_WrongAnswerStopsAndStarsTheCarAndTheBoxComesBack()
        {
            var m = Smart();
            var rival = (GameObject)m.Cars[1];
            Assert.True(EngineHost.RunUntil(() => Boxes().Length == 3, 6));
            var wrong = BoxOf(m, false);
            // A rival entering a wrong box hides that box and gets a WrongAnswerStop, but the X
            // mark stays off. A star appears within 2 s, the box returns within 4 s and the rival
            // gains no coin.
            wrong.SendMessage("OnTriggerEnter", Trigger(rival));
            Assert.False(wrong.activeInHierarchy);
            Assert.NotNull(rival.GetComponent<WrongAnswerStop>());
            Assert.False(m.m_XMark.activeSelf);                                  // the X mark is the player's only
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("Star(Clone)(Clone)") != null, 2));
            Assert.True(EngineHost.RunUntil(() => wrong.activeInHierarchy, 4));
            Assert.Equal(0, Logic(rival).Beads);
            BoxOf(m, false).SendMessage("OnTriggerEnter", Trigger(m.myCar));
            Assert.True(m.m_XMark.activeSelf);
        }

        // Car behind rear-ends the car in front at 36 km/h.
        static void RearEnd(GameObject behind, GameObject front)
        {
            // Both cars face +z with the front car 5 units ahead. The car behind moves at 10 m/s,
            // which is 36 km/h (10 × 3.6). The single contact sits halfway, at z = 2.5, with
            // normal (0, 0, -1), and the message goes to the car behind.
            behind.transform.position = new Vector3(50, 0, 0); behind.transform.rotation = Quaternion.identity;
            front.transform.position = new Vector3(50, 0, 5); front.transform.rotation = Quaternion.identity;
            behind.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
            var hit = new Collision { collider = Trigger(front), contacts = new[] { new ContactPoint(new Vector3(50, 0, 2.5f), Vector3.back, Trigger(behind), Trigger(front)) } };
            behind.SendMessage("OnCollisionEnter", hit);
        }

        [Fact]
        public void Quiz_RearEndHitStealsACoinUnlessShielded()
        {
            var m = Smart();
            var rival = (GameObject)m.Cars[1];
            // Two correct answers give the player two coins before the shield comes into play.
            Answer(m, m.myCar, true);
            Answer(m, m.myCar, true);
            Assert.True(EngineHost.RunUntil(() => Boxes().Length == 3, 4));   // the next question brings its shield
            GameObject.FindObjectOfType<ShieldItemCollision>().SendMessage("OnTriggerEnter", Trigger(m.myCar));
            Assert.True(((FrontEffectRenderer)m.myCar.GetComponentInChildren(typeof(FrontEffectRenderer))).isRendered);
            RearEnd(rival, m.myCar);
            // The shield absorbs the first hit, so both coins stay and the shield effect switches
            // off.
            Assert.Equal(2, m.myCarLogic.Beads);                                 // the shield took the hit
            Assert.False(((FrontEffectRenderer)m.myCar.GetComponentInChildren(typeof(FrontEffectRenderer))).isRendered);

            RearEnd(rival, m.myCar);
            // The second hit takes one coin, shows the minus mark, and hands the coin to the rival
            // 1.1 s later.
            Assert.Equal(1, m.myCarLogic.Beads);
            Assert.True(m.m_CoinMarkMinus.activeSelf);
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(1, Logic(rival).Beads);                                 // the coin arrives a second later
            RearEnd(rival, m.myCar);                                             // within 3 s of losing one: protected
            Assert.Equal(1, m.myCarLogic.Beads);
            // Two more seconds end the protection that started when the coin was lost, so the next
            // hit takes the last coin. A further 1.1 s puts the rival with two coins at the top of
            // the board.
            EngineHost.RunSeconds(2);
            RearEnd(rival, m.myCar);
            Assert.Equal(0, m.myCarLogic.Beads);
            EngineHost.RunSeconds(1.1f);
            Assert.Same(rival, m.m_RankingBoard.rankTest[0].myUser);
        }

        [Fact]
        public void Mission_HitGoalPassesTheMission()
        {
            // A "hit" mission with a goal of 2 is passed by the player rear-ending two different
            // cars.
            var m = Smart(s => { s.m_MissionType = "hit"; s.m_MissionGoal = 2; });
            Assert.True(EngineHost.RunUntil(() => m.m_IsStartInput, 6));
            Assert.True(m.myCarLogic.m_MissionHit);
            RearEnd(m.myCar, (GameObject)m.Cars[1]);
            Assert.Equal(1, m.m_MissionCount);
            EngineHost.Run(1);
            // One frame runs between the two hits, and the second hit reaches the goal.
            RearEnd(m.myCar, (GameObject)m.Cars[2]);
            Assert.True(m.gameOver && m.m_MissionPassed);
            Assert.Equal("2", m.sharedData.GetComponent<kRacingDB>().GetCurrentMission("user1"));
        }

        [Fact]
        public void Quiz_BoardSortsByCoins_ARivalWithSevenFailsTheMission()
        {
            var m = Smart();
            EngineHost.Run(2);
            var board = m.m_RankingBoard;
            ((GameObject)m.Cars[2]).SendMessage("CorrectAnswer", 2);
            ((GameObject)m.Cars[3]).SendMessage("CorrectAnswer", 1);
            EngineHost.RunSeconds(0.5f);
            // The board sorts by coins: Cars[2] has 2, Cars[3] has 1, and the player and Cars[1]
            // have 0, with the player listed ahead of Cars[1]. The player's zero-based rank is
            // therefore 2.
            Assert.Equal(new[] { m.Cars[2], m.Cars[3], m.myCar, m.Cars[1] }, board.rankTest.Select(r => (object)r.myUser).ToArray());
            Assert.Equal(2, board.GetLocalUserRank());
            Assert.Equal("2", board.rankTest[0].m_CoinTextComponent.text);

            ((GameObject)m.Cars[1]).SendMessage("CorrectAnswer", 7);
            // Seven coins for a rival end the game with the mission failed. The race-over cue
            // shows instead of the winner cue, and the stored mission becomes "1 1".
            Assert.True(m.gameOver && !m.m_MissionPassed);
            Assert.True(m.m_ResultRaceOver.activeSelf && !m.m_ResultWinner.activeSelf);
            Assert.Equal("1 1", m.sharedData.GetComponent<kRacingDB>().GetCurrentMission("user1"));
            Assert.True(EngineHost.RunUntil(() => m.m_ResultGui.activeSelf, 4));
            var result = m.m_ResultGui.GetComponent<GameResultGUI>();
            Assert.Equal("7", BarText(result.m_ResultBarYou[0], "CoinNum"));    // the winner heads the list
            // The winner heads the result list, and the player's bar sits at the last row's
            // height, y = -197.
            Assert.Equal(-197, result.m_ResultBarMe.transform.localPosition.y);  // the player last
        }

        // ---- J21: AI routes
        static int[] Route(GameObject car) { return car.GetComponent<CarExternalInputSMAI>().m_Path.TakeWhile(n => n >= 0).ToArray(); }

        /// <summary>
        /// Every AI car must choose 1-2-5-3, which is 30 long, over 1-4-3, which has fewer legs but
        /// is about 35 long, and must drive at full throttle.
        /// </summary>
        [Fact]
        public void J21_AICarsDriveTheShortestRouteToTheCorrectAnswer()
        {
            var m = Smart();
            Assert.True(EngineHost.RunUntil(() => Boxes().Length == 3, 6));
            EngineHost.Run(10);
            foreach (GameObject car in m.Cars.Cast<GameObject>().Skip(1))
            {
                Assert.Equal(new[] { 1, 2, 5, 3 }, Route(car));                  // the shorter way, not the fewer legs
                Assert.Equal(1f, car.GetComponent<CarControl>().motorInput);
            }
        }

        [Fact]
        public void Routes_PassThroughNodeZero()
        {
            // 1-0-2 is 10 long, 1-3-2 about 41.
            var ai = new GameObject("AI");
            var net = ai.AddComponent<AINetData>();
            // Node positions are node 0 at (5,0,0), node 1 at (0,0,0), node 2 at (10,0,0) and node
            // 3 at (5,0,20). So 1-0-2 is 5 + 5 = 10, while 1-3-2 is about 20.6 twice, or 41.2.
            int[][] legs = { new[] { 1, 0 }, new[] { 0, 2 }, new[] { 1, 3 }, new[] { 3, 2 } };
            net.Links = legs.SelectMany(l => new[] { new LinkData { I = l[0], J = l[1] }, new LinkData { I = l[1], J = l[0] } }).ToArray();
            net.numLink = net.Links.Length;
            net.numNode = 4;
            var nodes = new ArrayList();
            foreach (var p in new[] { new Vector3(5, 0, 0), Vector3.zero, new Vector3(10, 0, 0), new Vector3(5, 0, 20) })
            {
                Transform node = Child(ai, "NodePoint").transform;
                node.position = p;
                nodes.Add(node);
            }
            // The node list is passed with its index equal to the node number, so each link length
            // comes from the right pair of positions.
            net.SetLinkLen(nodes);
            var paths = ai.AddComponent<ShortestPath>();
            paths.SetNetData(net);
            var car = Make<CarExternalInputSMAI>("Car");
            car.gameObject.AddComponent<CarControl>();
            car.m_ShortestPath = paths;
            // Starting at node 1 with target 2, the path must pass through node 0, which shows
            // that node 0 is treated like any other node on a route.
            car.m_CurNode = 1;
            car.SetTarget(2);
            EngineHost.Run(5);
            Assert.Equal(new[] { 1, 0, 2 }, Route(car.gameObject));
        }

        [Fact]
        public void Routes_FollowedNodeByNode_ThenAFreeNodeAfterACoin_OddRequestsUnanswered()
        {
            var m = Smart();
            var car = (GameObject)m.Cars[1];
            var ai = car.GetComponent<CarExternalInputSMAI>();
            var control = car.GetComponent<CarControl>();
            Assert.True(EngineHost.RunUntil(() => ai.m_Path.Length > 0, 6));
            EngineHost.Run(2);
            // The AI starts at node 1 at full throttle and full right steer, since node 2 lies at
            // +x from a car facing +z.
            Assert.True(ai.m_CurNode == 1 && control.motorInput == 1 && control.steerInput == 1);   // node 2 lies to the right
            // Moving the car onto nodes 2, 5 and 3, with two frames at each, walks the path. At
            // node 3 the car stops with the brake fully on.
            foreach (int n in new[] { 2, 5, 3 }) { car.transform.position = NodeAt[n]; EngineHost.Run(2); }
            Assert.Equal(3, ai.m_CurNode);
            Assert.True(control.motorInput == 0 && control.brakeInput == 1);    // arrived: it stops

            Answer(m, car, true);                                                // took a coin: off to the free node
            EngineHost.Run(3);
            // After a coin the AI heads for free node 0 by 3-5-2-1-0, which is 40 long, rather
            // than 3-4-1-0, which is about 30.4 + 5 + 10 = 45.4.
            Assert.Equal(new[] { 3, 5, 2, 1, 0 }, Route(car));
            // A target equal to the current node gives the one-node path {3}.
            ai.SetTarget(3);
            EngineHost.Run(3);
            Assert.Equal(new[] { 3 }, Route(car));
            // NodeAt.Length is 6, one past the last node, and the path stays {3}.
            ai.SetTarget(NodeAt.Length);                                         // no such node: no answer
            EngineHost.Run(3);
            Assert.Equal(new[] { 3 }, Route(car));
        }
    
        // ---- J22: track gimmicks, raised by the host as the engine raises triggers and collisions
        GameObject LoneCar()
        {
            // Builds a single player's car with no race main, adds it to the scene, opens and runs
            // one frame, then returns the root's "Car" child.
            Shared();
            AddToScene(Car("Player1", 0, Vector3.zero, 0, null));
            Open();
            EngineHost.Run(1);
            return GameObject.Find("Player1").transform.Find("Car").gameObject;
        }
        /// <summary>
        /// Creates a bare object named after the component type, placed at the given point.
        /// </summary>
        static T Zone<T>(Vector3 at) where T : Component { var g = new GameObject(typeof(T).Name); g.transform.position = at; return g.AddComponent<T>(); }
        /// <summary>
        /// This collision carries only the collider and no contact points.
        /// </summary>
        static Collision Hit(GameObject car) { return new Collision { collider = Trigger(car) }; }

        [Fact]
        public void J22_TrackGimmicksSetTheirEffectOnTheCar()
        {
            var car = LoneCar();
            var control = car.GetComponent<CarControl>();
            var body = car.GetComponent<Rigidbody>();
            var player = Trigger(car);
            // The car moves forward at 20 m/s when the jump zone is entered.
            body.velocity = new Vector3(0, 0, 20);

            Zone<JumpZone>(Vector3.zero).SendMessage("OnTriggerEnter", player);
            Assert.True(control.jumpMode);
            // The jump limit is 120 km/h in m/s, 120 / 3.6 ≈ 33.33, with jump heights 10 and 6.
            Assert.Equal(120 / 3.6f, control.jumpSpeedLimit, 3);
            Assert.Equal(new[] { 10f, 6f }, control.jumpHeight);

            Zone<HumpZone>(Vector3.zero).SendMessage("OnTriggerEnter", player);
            EngineHost.Run(5);
            Assert.Equal(0.6f, car.transform.position.y, 3);                    // bounced 0.3 + 0.2 + 0.1

            var hill = new GameObject("Hill");
            // The hill's center sits at (0, 10, 50) with a sphere radius of 30. One frame runs
            // before entry, and the car must pick up that exact center, the entry radius and a
            // factor of 10.
            hill.transform.position = new Vector3(0, 10, 50);
            hill.AddComponent<SphereCollider>().radius = 30;
            var gravity = hill.AddComponent<HillGravityZone>();
            EngineHost.Run(1);
            gravity.SendMessage("OnTriggerEnter", player);
            Assert.True(control.hillGravityOn && control.hillGravityPosition == hill.transform.position && control.hillGravityEntryRadius == 30 && control.hillGravityFactor == 10);
            gravity.SendMessage("OnTriggerExit", player);
            Assert.False(control.hillGravityOn);

            // The speed is reset to 20 m/s so the spikes' slowing can be measured. After 1 s the
            // speed must lie between 5 and 19, and after another 1.5 s the Spike component must be
            // gone.
            body.velocity = new Vector3(0, 0, 20);
            Zone<SpikeZone>(Vector3.zero).SendMessage("OnTriggerEnter", player);
            Assert.NotEqual(Vector3.zero, body.angularVelocity);                 // tipped over one side
            EngineHost.RunSeconds(1);
            Assert.InRange(body.velocity.magnitude, 5f, 19f);                    // slowed by the spikes
            EngineHost.RunSeconds(1.5f);
            Assert.Null(car.GetComponent<Spike>());

            body.angularVelocity = Vector3.zero;
            // The fountain sits 3 units to the car's side, and entering it must give the car some
            // angular velocity.
            Zone<FountainTrigger>(new Vector3(3, 0, 0)).SendMessage("OnTriggerEnter", player);
            Assert.NotEqual(Vector3.zero, body.angularVelocity);                 // the spout spins the car

            var coconut = new GameObject("DesertRally_Coconut");
            coconut.AddComponent<Rigidbody>();
            coconut.AddComponent<Coconut>();
            // The coconut prefab has a Rigidbody, so the tree's clone can be given a velocity of
            // (0, -10, 0).
            EngineHost.RegisterPrefab("DesertRally_Coconut", coconut);
            Zone<CoconutTree>(new Vector3(5, 0, 0)).SendMessage("OnCollisionEnter", Hit(car));
            var falling = GameObject.Find("DesertRally_Coconut(Clone)");
            Assert.Equal(new Vector3(0, -10, 0), falling.GetComponent<Rigidbody>().velocity);
            falling.SendMessage("OnCollisionEnter", Hit(car));
            var logic = car.GetComponent<CarGameLogic>();
            // The coconut's hit sets the car's coconut delay and adds a rotate-only
            // WrongAnswerStop. After 1.2 s the delay clears and the coconut clone is gone.
            Assert.True(logic.m_CoconutDelay && car.GetComponent<WrongAnswerStop>().RotateOnly);
            EngineHost.RunSeconds(1.2f);
            Assert.False(logic.m_CoconutDelay);
            Assert.Null(GameObject.Find("DesertRally_Coconut(Clone)"));

            var rotater = Zone<RotaterZone>(Vector3.zero);
            UnityEngine.Random.seed = 2;                                         // a spin of 0.4 s
            rotater.SendMessage("OnTriggerEnter", player);
            Assert.True(control.RotaterAniStarted && car.GetComponent<Rotater>() != null);
            // Angular velocity is cleared first so that any spin seen after three frames comes
            // from the Rotater.
            body.angularVelocity = Vector3.zero;
            EngineHost.Run(3);
            Assert.NotEqual(0f, body.angularVelocity.y);                          // spinning
            EngineHost.RunSeconds(1.2f);
            // After 1.2 s the Rotater has removed itself and cleared RotaterAniStarted. A later
            // exit from the zone leaves that flag false.
            Assert.Null(car.GetComponent<Rotater>());                            // its time is up
            Assert.False(control.RotaterAniStarted);                             // and it ended its spin itself
            rotater.SendMessage("OnTriggerExit", player);
            Assert.False(control.RotaterAniStarted);

            var choco = Zone<ChocoballZone>(Vector3.zero);
            choco.SendMessage("OnTriggerEnter", player);
            // Entering the chocolate ball zone alone is not checked. StartEvent is sent too, and
            // only then are the rotater and spin expected.
            choco.SendMessage("StartEvent");
            Assert.True(control.RotaterAniStarted && car.GetComponent<ChocoballRotater>() != null);
            EngineHost.Run(3);
            Assert.NotEqual(0f, body.angularVelocity.y);
            // During the chocolate ball spin the rear right wheel's forward slip is 0.05.
            Assert.Equal(0.05f, control.WheelRR.m_ForwardSlip);
            EngineHost.RunSeconds(1.2f);
            Assert.False(control.RotaterAniStarted);

            var sw = Zone<TrapSwitch>(Vector3.zero);
            // The switch object is the zone itself with its own renderer, plus two light
            // renderers. Entering the zone must turn it red and put the red texture on its
            // material.
            sw.m_SwitchObject = sw.gameObject; sw.gameObject.AddComponent<Renderer>();
            sw.m_SwitchLight1 = Child<Renderer>(sw.gameObject, "L1").gameObject;
            sw.m_SwitchLight2 = Child<Renderer>(sw.gameObject, "L2").gameObject;
            sw.m_RedSwitchTexture = new Texture2D(1, 1);
            sw.SendMessage("OnTriggerEnter", player);
            Assert.True(sw.m_isRed);
            Assert.Same(sw.m_RedSwitchTexture, sw.renderer.material.GetTexture("_MainTex"));

            var impact = Zone<ImpactSound>(Vector3.zero);
            impact.m_ImpactSound = new AudioClip();
            impact.SendMessage("OnCollisionEnter", Hit(car));
            // The impact sound must be among the clips played at a point.
            Assert.Contains(impact.m_ImpactSound, AudioSource.PlayedAtPoint);

            var spinner = Zone<RotateObj>(Vector3.zero);
            spinner.gameObject.AddComponent<Rigidbody>();
            spinner.m_RotateVector = Vector3.up;
            EngineHost.RunSeconds(0.5f);
            // At 200 degrees a second, 0.5 s turns the object about 100 degrees. The 90 to 110
            // range leaves room for frame timing.
            Assert.InRange(spinner.transform.eulerAngles.y, 90f, 110f);          // 200 degrees a second
        }

        [Fact]
        public void Quiz_RadarAndWaterReachThePlayersHud()
        {
            var m = Smart();
            EngineHost.Run(2);
            var radar = Zone<Rader>(Vector3.zero);
            radar.SendMessage("OnTriggerEnter", Trigger(m.myCar));
            // Only the player's car entering the radar shows the radar UI, and exiting hides it
            // again.
            Assert.True(m.m_RaderUI.activeSelf);
            radar.SendMessage("OnTriggerExit", Trigger(m.myCar));
            Assert.False(m.m_RaderUI.activeSelf);
            radar.SendMessage("OnTriggerEnter", Trigger((GameObject)m.Cars[1]));
            Assert.False(m.m_RaderUI.activeSelf);                                // another car's radar is not shown

            m.myCar.SendMessage("FireWaterHazard");                             // splashed by the water
            // All five water effect parts switch on at once. After 5.2 s the first one is off.
            Assert.True(m.m_WaterHazardEff.effect.All(e => e.activeSelf));
            EngineHost.RunSeconds(5.2f);
            Assert.False(m.m_WaterHazardEff.effect[0].activeSelf);
        }
    
        // ---- J18: mission loading ("loading" scene with MLoadingMain); the car scenes load additively
        [Fact]
        public void J18_MissionLoadsStageAndCarsWithPartsAndAbilitiesThenTheRace()
        {
            // Mission 1 on TestPark with the player's model Morning, and SpeedMode as the scene
            // after loading.
            var data = Shared();
            data.setData("MissionNo", 1);
            data.setData("selectedStage", "TestPark");
            data.setData("nextScene", "SpeedMode");
            data.setData("CarModel", "Morning");
            var stage = Root("LoadedStage");
            Child(stage, "Effect");
            var starts = Child(stage, "Position");
            // Four start positions sit at x = 0, -5, -10 and -15.
            for (int i = 0; i < 4; i++) Child(starts, "Position_Start").transform.position = new Vector3(-5 * i, 0, 0);
            var loaded = Root("LoadedCar");
            var loading = Root("Loading").AddComponent<MLoadingMain>();
            // The five public label fields are set by name through reflection. A name with no
            // public field makes GetField return null and SetValue throw.
            foreach (string label in new[] { "m_L_MissionGoal", "m_L_RewardKP", "m_L_RewardEXP", "m_StageString", "m_StageShadowString" })
                typeof(MLoadingMain).GetField(label).SetValue(loading, Child<UILabel>(loading.gameObject, label));
            loading.m_BGSprite = Child<UISprite>(loading.gameObject, "BG");
            loading.m_LoadedCar = loaded;
            var models = new List<string>();
            // The loader ignores the SpeedMode load itself. For any other scene name it records
            // the name and builds, then activates, a car root with that name and type 1.
            EngineHost.SceneLoader = scene => { if (scene == "SpeedMode") return; models.Add(scene); Car(scene, 1, Vector3.zero, 0, null).SetActive(true); };
            Open();

            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SpeedMode", 3));
            // Morning is requested twice, once for the player and once for an AI car, along with
            // Ray and K5. The names are sorted first because the fact does not fix the load order.
            Assert.Equal(new[] { "Morning", "Morning", "Ray", "K5" }, models.OrderBy(n => n == "Morning" ? 0 : n == "Ray" ? 1 : 2).ToArray());
            Assert.Equal("1등으로 들어오세요", loading.m_L_MissionGoal.text);
            Assert.Equal("1000", loading.m_L_RewardKP.text);
            Assert.Equal("mission_bg_01", loading.m_BGSprite.spriteName);
            Assert.NotNull(GameObject.Find("LoadedStage"));

            // Each child of LoadedCar is mapped by name to its "Car" child. ToDictionary throws on
            // duplicate names, so the four kept cars must have different names.
            var cars = loaded.transform.Cast<Transform>().ToDictionary(t => t.name, t => t.Find("Car").gameObject);
            Assert.Equal(new[] { "K5", "Player1", "레이", "모닝" }, cars.Keys.OrderBy(k => k).ToArray());
            Assert.True(cars.Values.All(c => !c.activeInHierarchy));              // asleep until the race wakes them
            var me = cars["Player1"].GetComponent<CarGameLogic>();
            Assert.True(me.m_Type == CarGameLogic.userType_MyCar && me.m_isMyCar);
            Assert.Equal(CarGameLogic.userType_AICar, cars["모닝"].GetComponent<CarGameLogic>().m_Type);
            // The AI Morning car is placed at the second start position, (-5, 0, 0).
            Assert.Equal(new Vector3(-5, 0, 0), cars["모닝"].transform.position);
            // Top speeds come from each car's database row: 100 for the player's car and 106 for
            // K5. The player's car color is red.
            Assert.Equal(100f, cars["Player1"].GetComponent<CarControl>().maxSpeed);     // abilities from the car's row
            Assert.Equal(106f, cars["K5"].GetComponent<CarControl>().maxSpeed);
            Assert.Equal(new Color(1, 0, 0), cars["Player1"].GetComponent<CarParts>().m_CarColor);
        }
    
        [Fact]
        public void Loading_AnEmptyAIEntryIsNotWaitedFor()
        {
            var data = Shared();
            data.setData("MissionNo", 1);
            data.setData("nextScene", "SpeedMode");
            data.setData("CarModel", "Morning");
            var db = new dbAccess();
            db.OpenDB("kRacingDB");
            // Mission 1's joinAI entry is rewritten with a trailing "/", which leaves an empty
            // name after Ray.
            db.ExcuteQueryTable("UPDATE mission_tbl SET joinAI = 'AIRay/' WHERE misno = 1", false);   // a trailing separator
            db.CloseDB();
            var stage = Root("LoadedStage");
            Child(stage, "Effect");
            var starts = Child(stage, "Position");
            // Three start positions are created, all at the origin.
            for (int i = 0; i < 3; i++) Child(starts, "Position_Start");
            var loading = Root("Loading").AddComponent<MLoadingMain>();
            foreach (string label in new[] { "m_L_MissionGoal", "m_L_RewardKP", "m_L_RewardEXP", "m_StageString", "m_StageShadowString" })
                typeof(MLoadingMain).GetField(label).SetValue(loading, Child<UILabel>(loading.gameObject, label));
            loading.m_BGSprite = Child<UISprite>(loading.gameObject, "BG");
            loading.m_LoadedCar = Root("LoadedCar");
            EngineHost.SceneLoader = scene => { if (scene != "SpeedMode") Car(scene, 1, Vector3.zero, 0, null).SetActive(true); };
            Open();
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SpeedMode", 3));
            // Reaching SpeedMode within 3 s with two cars under LoadedCar shows the loader neither
            // waits for nor builds a car for the empty entry.
            Assert.Equal(2, loading.m_LoadedCar.transform.childCount);
        }

        [Fact]
        public void Loading_PlainLoadingBringsThePlayersCar()
        {
            // Trial mode is on with Ray as the trial model while CarModel is K5.
            var data = Shared();
            data.setData("selectedStage", "DreamThemePark");
            data.setData("nextScene", "SpeedMode");
            data.setData("CarModel", "K5");
            data.setData("trialMode", 1);
            data.setData("TrialModel", "Ray");
            // The single start position is at (3, 0, 0).
            Child(Child(Root("LoadedStage"), "Position"), "Position_Start").transform.position = new Vector3(3, 0, 0);
            var loading = Root("Loading").AddComponent<LoadingMain>();
            loading.m_StageString = Child<UILabel>(loading.gameObject, "Stage");
            loading.m_StageShadowString = Child<UILabel>(loading.gameObject, "StageShadow");
            loading.m_LoadedCar = Root("LoadedCar");
            // The loader builds a car only for "Ray", so the car found under LoadedCar must come
            // from the trial model, not from K5.
            EngineHost.SceneLoader = scene => { if (scene == "Ray") Car(scene, 1, Vector3.zero, 0, null).SetActive(true); };
            Open();
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "SpeedMode", 3));
            // The loaded car is renamed Player1, placed at the start, marked as the player's car
            // and left inactive.
            var car = GameObject.Find("LoadedCar").transform.GetChild(0);
            Assert.Equal("Player1", car.name);
            Assert.Equal(new Vector3(3, 0, 0), car.Find("Car").position);
            Assert.True(car.Find("Car").GetComponent<CarGameLogic>().m_isMyCar);
            Assert.False(car.gameObject.activeSelf);
        }
    }
}
