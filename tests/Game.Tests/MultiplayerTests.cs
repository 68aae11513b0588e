/*
 * Runs two or three players of the racing game in one process and drives them through Wi-Fi rooms,
 * online rooms, races, observers and rank rows. Each Peer makes an application domain holding a
 * Remote, and calls static methods of this class by name. So the static fields (sd, room, udp,
 * client, levels) hold one player's state per domain. Boot must run first in every domain, because
 * it sets the scene loader and registers the prefabs that later scene loads rely on. Until
 * interleaves one Frame per peer with a condition check. Some tests instead build a single online
 * network in the test's own domain and feed it messages, capturing what it sends through
 * RoomLoopback.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Multiplayer (J24..J28): Wi-Fi rooms over the engine's networking, online rooms over KRacerClient and the room
    /// server stand-in. Each player runs in its own application domain of this process, so each has its own engine
    /// and network peer; the test steps the players' frames in turn. The static members below run inside a player.
    /// </summary>
    public class MultiplayerTests : EngineTest
    {
        /// <summary>
        /// A MarshalByRefObject, so the test domain holds only a proxy and every Call runs inside
        /// the player's domain, against that domain's copy of the static fields.
        /// </summary>
        public sealed class Remote : MarshalByRefObject
        {
            /// <summary>
            /// Looks the method up by name among this class's static methods of any visibility and
            /// invokes it with no target. A name with more than one overload would throw an
            /// ambiguous-match error, so only names declared once are called through here.
            /// </summary>
            public object Call(string method, object[] args)
            {
                // Reflection wraps the method's own exception in TargetInvocationException; the
                // rethrown exception carries the method name plus the inner exception's text, so a
                // failed Assert inside a player reads clearly in the test's output.
                try { return typeof(MultiplayerTests).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args); }
                catch (TargetInvocationException e) { throw new Exception(method + ": " + e.InnerException); }
            }
            /// <summary>
            /// A null lease keeps the proxy alive for the whole test; otherwise remoting's default
            /// lease could expire during a long run of frames and later calls would fail.
            /// </summary>
            public override object InitializeLifetimeService() { return null; }
        }

        /// <summary>
        /// Owns one player's application domain from boot to unload; a using block guarantees
        /// Shutdown and unload even when an assertion fails.
        /// </summary>
        sealed class Peer : IDisposable
        {
            readonly AppDomain domain;
            readonly Remote remote;
            public Peer(string name, string user, string nick)
            {
                // Uses the test's own base directory so the new domain resolves the test and game
                // assemblies from the same place.
                domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
                // Creates the Remote inside the new domain; CreateInstanceAndUnwrap hands back the
                // proxy that every Do call goes through.
                remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
                // Boot must come before any other call, since every other player method reads sd
                // or relies on the scene loader it sets.
                Do("Boot", user, nick);
            }
            /// <summary>
            /// Results cross domains by value: the bool, int, float and string results used here
            /// are boxed and copied back, and then cast to T.
            /// </summary>
            public T Do<T>(string method, params object[] args) { return (T)remote.Call(method, args); }
            public void Do(string method, params object[] args) { remote.Call(method, args); }
            public void Dispose()
            {
                // Unloads the domain even if Shutdown throws, so a failing cleanup cannot leave a
                // player running in the process.
                try { Do("Shutdown"); } finally { AppDomain.Unload(domain); }
            }
        }

        // Frames of every player in turn until cond holds (at most about 20 s of game time each).
        static bool Until(Func<bool> cond, params Peer[] peers) { return Until(cond, 1000, peers); }
        /// <summary>
        /// The condition is checked before each round, so a condition that already holds costs no
        /// frame. Each round steps every peer one frame in argument order, then sleeps a
        /// millisecond so socket traffic between the players can move. With frames = 600 there are
        /// at most 600 rounds.
        /// </summary>
        static bool Until(Func<bool> cond, int frames, params Peer[] peers)
        {
            for (int i = 0; i < frames; i++)
            {
                if (cond()) return true;
                foreach (Peer p in peers) p.Do("Frame");
                Thread.Sleep(1);
            }
            // One last check after the final round, so a condition met by the last frames still
            // counts.
            return cond();
        }

        // ---- inside a player ----
        static SharedData sd;
        /// <summary>
        /// The room screen's script: MultiRoomMain for Wi-Fi or MultiRoomMainOnline for online, set
        /// by Room and read by Slots, Map, Hosting and the other field helpers.
        /// </summary>
        static MonoBehaviour room;
        /// <summary>
        /// Set by Wifi; Listen and Rooms depend on it, so Wifi must run first in that domain.
        /// </summary>
        static UDPConnection udp;

        /// <summary>
        /// Resets the engine, then gives the player a fresh data folder named by a new GUID, so
        /// players in one process never share saved files. It fills the session with the player's
        /// identity and car, with "MultiPlayMain" as the scene to go back to, then hooks scene
        /// loads and registers the prefabs.
        /// </summary>
        static void Boot(string user, string nick)
        {
            EngineHost.Reset();
            EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), "game-mp-" + Guid.NewGuid().ToString("N"));
            EngineHost.ResourcesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            // Cleared here because Scene appends to it on each load; a second Boot in the same
            // domain starts a new record.
            levels = "";
            sd = Session();
            sd.setData("Name", user);
            sd.setData("NickName", nick);
            sd.setData("CarId", 2);
            sd.setData("CarModel", "K5");
            sd.setData("prevLevel", "MultiPlayMain");
            // From here on every level load made by the game runs Scene, which reads CarModel from
            // sd, so sd is filled first.
            EngineHost.SceneLoader = Scene;
            Prefabs();
        }

        /// <summary>
        /// Resets the engine before deleting the data folder, so nothing the engine still holds
        /// keeps files open. An IOException while deleting is ignored so cleanup cannot fail a
        /// test.
        /// </summary>
        static void Shutdown()
        {
            EngineHost.Reset();
            EngineHost.SceneLoader = null;
            try { Directory.Delete(EngineHost.DataFolder, true); } catch (IOException) { }
        }

        static void Frame() { EngineHost.Frame(); }
        /// <summary>
        /// Empty until the first level loads; WifiStart_WaitsWhileAGuestIsNotReady checks for "" to
        /// prove no load began.
        /// </summary>
        static string Level() { return Application.loadedLevelName; }
        /// <summary>
        /// Space-separated scene names in load order, each followed by a space, e.g. "loading
        /// SmartStage1 K5 WSmartMode "; Race checks the part from the first "loading".
        /// </summary>
        static string levels = "";
        static string Levels() { return levels; }
        /// <summary>
        /// Convert.ToString turns a missing value into "" and a bool into "True" or "False", which
        /// is why ObserverReady is compared with "True".
        /// </summary>
        static string Data(string key) { return Convert.ToString(sd.getData(key)); }
        /// <summary>
        /// GameObject.Find returns null for a path that does not exist, so a wrong path fails here
        /// with a NullReferenceException rather than silently sending nothing.
        /// </summary>
        static void Send(string path, string method) { GameObject.Find(path).SendMessage(method); }

        // The lobby's part: /NetConnection/WifiNetwork with the engine's view, NetworkLevelLoad and UDPConnection.
        static void Wifi()
        {
            var net = new GameObject("NetConnection");
            // Kept across loads, so the Wi-Fi network object survives the move from the lobby to
            // the room screen and on into the race scenes.
            Object.DontDestroyOnLoad(net);
            var wifi = new GameObject("WifiNetwork");
            wifi.transform.parent = net.transform;
            wifi.AddComponent<NetworkView>();
            wifi.AddComponent<NetworkLevelLoad>();
            udp = wifi.AddComponent<UDPConnection>();
            // Marks the session as Wi-Fi play.
            sd.setData("useWIFI", true);
        }

        static void HostRoom()
        {
            // Up to four connections on the port that the settings give for "wifi", without NAT
            // punch-through; anything but NoError fails the test inside the host's domain.
            Assert.Equal(NetworkConnectionError.NoError, Network.InitializeServer(4, int.Parse(SMServer.Instance().getServerPORT("wifi")), false));
            Room(false);
        }
        static void Listen() { udp.StartClient(); }
        static string Rooms() { return string.Join(";", udp.m_HostList.Keys.Cast<string>().Select(k => k + "=" + udp.m_HostList[k]).ToArray()); }
        /// <summary>
        /// The host string is "address:port"; the port part must parse as an int or this throws.
        /// </summary>
        static void Join(string host) { Assert.Equal(NetworkConnectionError.NoError, Network.Connect(host.Split(':')[0], int.Parse(host.Split(':')[1]))); }
        /// <summary>
        /// True once the engine lists at least one connection; it is only asked of guests and
        /// observers, whose one connection is the host.
        /// </summary>
        static bool IsClient() { return Network.connections.Length > 0; }

        // The room scene: the car on the stand, and "UI Root (2D)/UICamera" holding the room script, whose fields
        // point at child widgets as the scene's would.
        static void Room(bool online)
        {
            // Created first and kept across loads, so the stage object from the lounge is still
            // present when the room screen runs.
            Object.DontDestroyOnLoad(new GameObject("LoadedStage"));  // the lounge's stage, kept into the room
            // The car on the stand is built as TempCar/K5/Car, the same nesting the room screen
            // finds its model under.
            var temp = new GameObject("TempCar");
            var car = new GameObject("K5");
            car.transform.parent = temp.transform;
            new GameObject("Car").transform.parent = car.transform;
            new GameObject("LoadedSound");
            var cam = new GameObject("UICamera");
            cam.transform.parent = new GameObject("UI Root (2D)").transform;
            // The online flag picks the script, and it decides what Hosting asks later: the
            // client's isHost or the engine's Network.isServer.
            room = online ? (MonoBehaviour)cam.AddComponent<MultiRoomMainOnline>() : cam.AddComponent<MultiRoomMain>();
            // Wires every public widget field before the next frame runs the script, so its first
            // update finds no null field.
            Fill(room);
            // Ten maps: indices 0-4 are map_smart0..map_smart4 and indices 5-9 are
            // map_speed5..map_speed9. The Map checks compare against these names, e.g. map_smart1
            // after one right press in the Wi-Fi room.
            Set(room, "m_MapSpriteNames", Enumerable.Range(0, 10).Select(i => (i < 5 ? "map_smart" : "map_speed") + i).ToArray());
            // Index 4 is the smart group's random slot, "list_smart_random", which the lounge
            // entry in OnlineRoom must end with; the others are "list0".."list9".
            Set(room, "m_RoomSpriteNames", Enumerable.Range(0, 10).Select(i => i == 4 ? "list_smart_random" : "list" + i).ToArray());
            // Scene names for the maps, "0:SmartStage0" to "0:SmartStage4" and "1:SpeedStage5" to
            // "1:SpeedStage9"; the stage names chosen later, such as SmartStage0, come from these.
            Set(room, "m_MapPreLoadedSceneNames", Enumerable.Range(0, 10).Select(i => (i < 5 ? "0:SmartStage" : "1:SpeedStage") + i).ToArray());
        }

        /// <summary>
        /// Sets each public instance field by its type: a GameObject gets a child widget named
        /// after the field, and a UISprite, UILabel or slot gets a widget carrying that component,
        /// filled recursively so a slot's own marks and labels are wired too. A slot array gets
        /// three slots named field0..field2, a string array gets twelve strings field0..field11,
        /// and any other type is left alone. Returns the component, so the call can be chained.
        /// </summary>
        static Component Fill(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                if (t == typeof(GameObject)) f.SetValue(c, Widget(c, f.Name));
                else if (t == typeof(UISprite) || t == typeof(UILabel) || t == typeof(MultiRoomPlayerSlot)) f.SetValue(c, Fill(Widget(c, f.Name).AddComponent(t)));
                else if (t == typeof(MultiRoomPlayerSlot[]))
                    f.SetValue(c, Enumerable.Range(0, 3).Select(i => (MultiRoomPlayerSlot)Fill(Widget(c, f.Name + i).AddComponent<MultiRoomPlayerSlot>())).ToArray());
                else if (t == typeof(string[])) f.SetValue(c, Enumerable.Range(0, 12).Select(i => f.Name + i).ToArray());
            }
            return c;
        }

        /// <summary>
        /// Every widget carries a UISprite from the start, so a script that reads a sprite off any
        /// widget finds one.
        /// </summary>
        static GameObject Widget(Component c, string name)
        {
            var g = Child(c.gameObject, name);
            g.AddComponent<UISprite>();
            return g;
        }

        /// <summary>
        /// Type.GetField with only a name finds public instance fields only; a misspelt or private
        /// field returns null and the call throws.
        /// </summary>
        static object Get(object o, string field) { return o.GetType().GetField(field).GetValue(o); }
        static void Set(object o, string field, object v) { o.GetType().GetField(field).SetValue(o, v); }

        /// <summary>
        /// Shows "-" for a hidden slot, otherwise "nick/state" with state 2 when the host mark
        /// shows, else 1 when the ready mark shows, else 0; the host mark wins if both show. A
        /// hosting Player1 gives "Player1/2".
        /// </summary>
        static string Slot(MultiRoomPlayerSlot s) { return s.gameObject.activeSelf ? s.m_NickLabel.text + "/" + (s.m_HostMark.activeSelf ? 2 : s.m_ReadyMark.activeSelf ? 1 : 0) : "-"; }
        // "own slot | other slots" of the room's side this player sees.
        static string Slots()
        {
            // The host's and the guest's halves of the screen have separately named fields, so the
            // prefix chosen here picks the half this player sees. An example result is "Player1/2
            // | Ray/1 - -".
            string side = Hosting() ? "m_Host" : "m_Guest";
            return Slot((MultiRoomPlayerSlot)Get(room, side + "Slot")) + " | " +
                   string.Join(" ", ((MultiRoomPlayerSlot[])Get(room, side + "PlayerSlot")).Select(Slot).ToArray());
        }
        /// <summary>
        /// Reads the map sprite from the half of the screen this player sees, like Slots.
        /// </summary>
        static string Map() { return ((UISprite)Get(room, Hosting() ? "m_HostMapSprite" : "m_GuestMapSprite")).spriteName; }
        /// <summary>
        /// Online rooms know the host through KRacerClient, Wi-Fi rooms through the engine's server
        /// flag.
        /// </summary>
        static bool Hosting() { return room is MultiRoomMainOnline ? ((MultiRoomMainOnline)room).m_KRacerClient.isHost : Network.isServer; }

        // The online lobby's part: /NetConnection/OnlineNetwork with KRacerClient and NetworkLevelLoad_Online, logged in.
        static KRacerClient client;
        /// <summary>
        /// Builds the online network under a NetConnection kept across loads, sets the session's
        /// mode flags, and only then connects, so the Recorder is already on the object when the
        /// connection's answers arrive.
        /// </summary>
        static void Online()
        {
            var net = new GameObject("NetConnection");
            Object.DontDestroyOnLoad(net);
            var online = new GameObject("OnlineNetwork");
            online.transform.parent = net.transform;
            client = online.AddComponent<KRacerClient>();
            online.AddComponent<NetworkLevelLoad_Online>();
            online.AddComponent<Recorder>();
            sd.setData("ObserverMode", false);
            sd.setData("useQuickSpeed", false);
            sd.setData("useQuickSmart", true);
            client.Connect();
        }
        // The lobby waits for the room server's answers that KRacerClient raises.
        static bool Got(string message) { return client.GetComponent<Recorder>().Got.Contains(message); }
        /// <summary>
        /// The host's isHost turns true some frames later; OnlineRoom waits for it before opening
        /// the room screen.
        /// </summary>
        static void Create() { client.CreateRoom(); }
        /// <summary>
        /// Lounge entries read like "&lt;id&gt;:175:list_smart_random:0:1", where the room id is
        /// the text before the first ':'.
        /// </summary>
        static string Lounge() { return client.loungeHostList; }
        static void Enter(string roomId) { client.JoinRoom(roomId); }
        static bool IsHost() { return client.isHost; }

        // The room server on room.port of the settings, for one test.
        sealed class RoomServer : IDisposable
        {
            /// <summary>
            /// Starts the room server on the port the settings give for "room"; each online test
            /// opens it in a using block, so it stops even when the test fails.
            /// </summary>
            public RoomServer() { GameServer.RoomServer.Start(int.Parse(SMServer.Instance().getServerPORT("room"))); }
            public void Dispose() { GameServer.RoomServer.Stop(); }
        }

        // Both players logged in, the host's room open and the guest in it, both room screens up.
        static void OnlineRoom(Peer host, Peer guest)
        {
            // Both players log in before anything else, since creating or joining a room needs a
            // connection.
            host.Do("Online");
            guest.Do("Online");
            Assert.True(Until(() => host.Do<bool>("Got", "OnConnectOK") && guest.Do<bool>("Got", "OnConnectOK"), host, guest), "not logged in");
            host.Do("Create");
            // The room screen opens only once the server has made the host the room's host, so
            // Hosting is already true when Slots first reads it.
            Assert.True(Until(() => host.Do<bool>("IsHost"), host, guest));
            host.Do("Room", true);
            string lounge = "";
            // Polls the guest's lounge list until the host's room shows, and keeps the last value
            // so a timeout prints what the guest saw.
            Assert.True(Until(() => (lounge = guest.Do<string>("Lounge")).EndsWith(":175:list_smart_random:0:1"), host, guest), lounge);
            // The room id is the lounge entry's text before its first ':'.
            guest.Do("Enter", lounge.Split(':')[0]);
            Assert.True(Until(() => guest.Do<bool>("Got", "OnJoinRoom"), host, guest));
            guest.Do("Room", true);
            // Each side must show itself in its own slot and the other player in the first other
            // slot: the host with state 2 and the guest with state 1.
            Assert.True(Until(() => host.Do<string>("Slots").StartsWith("Player1/2 | 레이:Ray/1") && guest.Do<string>("Slots").StartsWith("레이:Ray/1 | Player1/2"), host, guest),
                host.Do<string>("Slots") + " || " + guest.Do<string>("Slots"));
        }

        // ---- the race: the scenes the room loads ----
        // The loading scene (LoadingMain) loads the stage (its starts and AI nodes) and the player's car scene (a root of
        // the model's name over "Car"), then the quiz race scene ("WSmartMode", with the game's spawner), which is made
        // asleep and woken at once, as a loaded scene is.
        static void Scene(string name)
        {
            // Recorded before anything else, so scene names this method builds nothing for still
            // appear in Levels.
            levels += name + " ";
            // The loading scene gets a LoadingMain whose two stage labels and LoadedCar are wired
            // before its first frame.
            if (name == "loading")
            {
                var loading = new GameObject("Loading").AddComponent<LoadingMain>();
                loading.m_StageString = Child<UILabel>(loading.gameObject, "Stage");
                loading.m_StageShadowString = Child<UILabel>(loading.gameObject, "StageShadow");
                loading.m_LoadedCar = new GameObject("LoadedCar");
                return;
            }
            // The car scene is the one named like the session's CarModel ("K5"); it is built as
            // K5/Car with a CarGameLogic. Since K5 has no parent, CarAt never picks this car.
            if (name == (string)sd.getData("CarModel")) { Child(new GameObject(name), "Car").AddComponent<CarGameLogic>(); return; }
            // Any name containing "Stage" builds the stage, whichever map was chosen, e.g.
            // "SmartStage1" or "SpeedStage7".
            if (name.Contains("Stage")) { Stage(); return; }
            // Every other name loads nothing.
            if (name != "WSmartMode") return;
            var roots = new[] { "CarRoot", "AnswerBoxRoot", "Main", "NetworkSpawn" }.Select(n => new GameObject(n)).ToArray();
            // All four roots stay inactive while their components and fields are set, and are
            // woken together at the end, so no component starts with a field still null.
            foreach (GameObject g in roots) g.SetActive(false);
            roots[1].AddComponent<AnswerBoxRoot>();
            var m = roots[2].AddComponent<WSmartGameMain>();
            m.CarRoot = roots[0];
            m.MainText = Child(roots[2], "MainText");
            m.MainTextFontComponent = m.MainText.AddComponent<UILabel>();
            m.pauseBtn = Child(roots[2], "Pause");
            m.m_GameGui = Child(roots[2], "GameGui");
            m.m_QuestionLabel = Child<UILabel>(roots[2], "Question");
            m.m_RankingBoard = QuizBoard(roots[2]);
            m.m_AnswerPosition = Child<AnswerPositionManager>(roots[2], "Answers");
            m.m_AnswerPosition.m_AnswerPostions = Enumerable.Range(0, 3).Select(i => Child(m.m_AnswerPosition.gameObject, "P" + i)).ToArray();
            // The three answer places sit at x 0, 1 and 2, which is the order Question sorts the
            // boxes by.
            for (int i = 0; i < 3; i++) m.m_AnswerPosition.m_AnswerPostions[i].transform.position = new Vector3(i, 0, 50);
            m.m_AnswerPosition.m_Pattern = new[] { "0,1,2", "2,0,1" };
            m.m_AnswerPosition.m_ShieldPattern = new[] { "", "" };
            // NetworkSpawn gets the car prefab that Prefabs registered under "NetCar".
            roots[3].AddComponent<NetworkSpawn>().m_CarPrefab = (GameObject)Resources.Load("NetCar");
            foreach (GameObject g in roots) g.SetActive(true);
        }

        static void Stage()
        {
            // Built inactive and activated at the end, so the AI data and start positions are
            // complete when its components wake.
            var stage = new GameObject("LoadedStage");
            stage.SetActive(false);
            var ai = Child<AINetData>(stage, "AI");
            // Two nodes joined both ways, 0 to 1 and 1 to 0, with node points at the origin and at
            // z 100.
            ai.numNode = ai.numLink = 2;
            ai.Links = new[] { new LinkData { I = 0, J = 1 }, new LinkData { I = 1, J = 0 } };
            Child(ai.gameObject, "NodePoint");
            Child(ai.gameObject, "NodePoint").transform.position = new Vector3(0, 0, 100);
            var starts = Child(stage, "Position");
            // Four start positions, at x 0, 10, 20 and 30.
            for (int i = 0; i < 4; i++) Child(starts, "Position_Start").transform.position = new Vector3(i * 10, 0, 0);
            stage.SetActive(true);
        }

        // The prefabs the race loads: a player's car (a network view watching its NetworkRigidbody, RigidAssign,
        // NetworkCar, the Player trigger, a wheel and the body its parts paint) and an answer box.
        static void Prefabs()
        {
            // The network car as NetCar/Car. Its NetworkView observes the NetworkRigidbody, and
            // the parts object handed to CarParts is the parent of the body tagged "CarBody". The
            // trigger under CollidersBody is tagged "Player", and the whole tree is registered as
            // the "NetCar" prefab before the answer box is registered.
            var root = new GameObject("NetCar");
            var car = Child(root, "Car");
            car.AddComponent<Rigidbody>();
            var view = car.AddComponent<NetworkView>();
            car.AddComponent<CarControl>();
            car.AddComponent<CarGameLogic>();
            view.observed = car.AddComponent<NetworkRigidbody>();
            car.AddComponent<ConstrainMotion>();
            car.AddComponent<RigidAssign>();
            car.AddComponent<NetworkCar>();
            Child<Renderer>(Child(Child(Child(Child(car, "Mesh"), "Wheels"), "Wheel"), "Tire"), "Rim");
            var body = Child<Renderer>(Child(car, "Parts"), "Body").gameObject;
            body.tag = "CarBody";
            car.AddComponent<CarParts>().m_Parts = body.transform.parent.gameObject;
            Child<CoinParent>(car, "CoinParent");
            Child<BoxCollider>(Child(car, "CollidersBody"), "Trigger").gameObject.tag = "Player";
            EngineHost.RegisterPrefab("NetCar", root);
            RegisterAnswerBox();
        }

        static CarGameLogic CarAt(int idx)
        {
            // Cars spawned in a race sit at CarRoot/<name>/Car, so the car's grandparent test
            // keeps only those. It skips the prefab at NetCar/Car and the car scene's K5/Car,
            // whose parents have no parent. Returns null when no car has that spawn index, and the
            // callers then throw.
            return Object.FindObjectsOfType(typeof(CarGameLogic)).Cast<CarGameLogic>().FirstOrDefault(c => c.getSpawnIdx() == idx && c.transform.parent.parent != null);
        }
        /// <summary>
        /// Zero before the race scene exists; otherwise the number of cars spawned under /CarRoot.
        /// </summary>
        static int CarCount() { return GameObject.Find("/CarRoot") == null ? 0 : GameObject.Find("/CarRoot").transform.childCount; }
        /// <summary>
        /// The spawn index of the first car whose m_Type is 0; First throws when no such car
        /// exists.
        /// </summary>
        static int MyIdx() { return Object.FindObjectsOfType(typeof(CarGameLogic)).Cast<CarGameLogic>().First(c => c.m_Type == 0).getSpawnIdx(); }
        /// <summary>
        /// Counts as racing once the main's start-input flag is set.
        /// </summary>
        static bool Racing() { return ((BaseGameMain)Object.FindObjectOfType(typeof(BaseGameMain))).m_IsStartInput; }
        static bool Over() { return ((WSmartGameMain)Object.FindObjectOfType(typeof(WSmartGameMain))).gameOver; }
        static int Beads(int idx) { return CarAt(idx).Beads; }
        static float Steer(int idx) { return CarAt(idx).GetComponent<CarControl>().steerInput; }
        static string Assigned(int idx) { var c = CarAt(idx); return c.GetComponent<NetworkRigidbody>().enabled + "/" + c.GetComponent<ConstrainMotion>().enabled; }
        static string Nick(int idx) { return CarAt(idx).getUserInfo(); }
        static float CarX(int idx) { return CarAt(idx).transform.position.x; }
        /// <summary>
        /// Moves the car at this player's own index, so on another player it shows only through
        /// network sync.
        /// </summary>
        static void Move(float x) { CarAt(MyIdx()).transform.position = new Vector3(x, 0, 0); }
        /// <summary>
        /// Sets the engine's input axis that the cars read for steering; J25 checks that the
        /// steering reaches the other player.
        /// </summary>
        static void Drive(float steer) { Input.SetAxis("Horizontal", steer); }
        /// <summary>
        /// Hands the player's own car the same message a correct answer sends it, carrying the
        /// count n.
        /// </summary>
        static void Coins(int n) { CarAt(MyIdx()).SendMessage("CorrectAnswer", n); }
        // The host's car drives through the box holding the right answer.
        static void TakeCorrectBox()
        {
            // isCorrect is a private field, read by reflection; First throws when no box on this
            // player holds the right answer.
            var box = Object.FindObjectsOfType(typeof(AnswerBoxCollision2)).Cast<AnswerBoxCollision2>()
                .First(b => (bool)typeof(AnswerBoxCollision2).GetField("isCorrect", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b));
            // Passes the collider that Trigger gives for the player's car, so the box handles it
            // as that car driving through.
            box.SendMessage("OnTriggerEnter", Trigger(CarAt(MyIdx()).gameObject));
        }
        /// <summary>
        /// The rank the race main's ranking board gives this car, counted from 0 (the first place
        /// is 0 in J27).
        /// </summary>
        static int Rank(int idx) { var m = (WSmartGameMain)Object.FindObjectOfType(typeof(WSmartGameMain)); return m.m_RankingBoard.GetRankByCarGO(CarAt(idx).gameObject); }
        static int Boxes() { return Object.FindObjectsOfType(typeof(AnswerBoxCollision2)).Length; }
        // The question shown and its boxes' answers by place ("answer@x").
        static string Question()
        {
            var m = (WSmartGameMain)Object.FindObjectOfType(typeof(WSmartGameMain));
            // Answer boxes sorted by x, each "label@x". With no question yet, the label is empty
            // and the result starts with "|", which CoinAndClear waits past.
            return m.m_QuestionLabel.text + "|" + string.Join(" ", Object.FindObjectsOfType(typeof(AnswerBoxCollision2)).Cast<AnswerBoxCollision2>()
                .OrderBy(b => b.transform.position.x).Select(b => b.transform.parent.Find("Label").GetComponent<UILabel>().text + "@" + b.transform.position.x).ToArray());
        }
        // A question of level 2, which a race the host prepared for level 1 must not show.
        static void Level2Question() { sd.GetComponent<kRacingDB>().excuteQuery("INSERT INTO question_tbl VALUES (9,2,0,'Level 2?:Level 2?','a:a','b:b','c:c',1)", false); }

        // Host and guest in one Wi-Fi room, found through the host's advert, both lists showing both.
        static void WifiRoom(Peer host, Peer guest)
        {
            // The host opens the room before the guest starts listening for adverts.
            host.Do("Wifi");
            host.Do("HostRoom");
            guest.Do("Wifi");
            guest.Do("Listen");
            string rooms = "";
            // Polls until an advert appears, keeping the last list so a timeout reports what the
            // guest saw.
            Assert.True(Until(() => (rooms = guest.Do<string>("Rooms")) != "", host, guest), "no room advertised");
            // The host's room as advertised before the race starts, e.g.
            // "...=Player1:66:list0:0:1".
            Assert.Contains("=Player1:66:list0:0:1", rooms);
            // Joins the first advertised host, the key before the first '='.
            guest.Do("Join", rooms.Split('=')[0]);
            Assert.True(Until(() => guest.Do<bool>("IsClient"), host, guest), "guest did not connect");
            // The guest's room screen opens only after it has connected, so the first room
            // messages find the screen's script.
            guest.Do("Room", false);
            Assert.True(Until(() => host.Do<string>("Slots").Contains("Ray/1") && guest.Do<string>("Slots").StartsWith("Player1/2"), host, guest),
                host.Do<string>("Slots") + " || " + guest.Do<string>("Slots"));
        }

        // ---- J24 ----
        [Fact]
        public void J24_WifiRoom_GuestFindsJoinsSeesMapAndHostStarts()
        {
            // Two players: the host with nickname Player1 and the guest with nickname Ray.
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                WifiRoom(host, guest);
                // One right press from the first map makes the guest show map_smart1, so the map
                // choice travels from host to guest.
                host.Do("Send", "/UI Root (2D)/UICamera", "OnRightBtnClick");
                Assert.True(Until(() => guest.Do<string>("Map") == "map_smart1", host, guest));

                host.Do("Send", "/UI Root (2D)/UICamera", "OnStartBtnClick");
                // Both players must start their loads with the loading scene.
                Assert.True(Until(() => host.Do<string>("Levels").StartsWith("loading") && guest.Do<string>("Levels").StartsWith("loading"), host, guest));
                // The guest learns the race scene and the chosen stage from the host.
                Assert.Equal("WSmartMode", guest.Do<string>("Data", "nextScene"));
                Assert.Equal("SmartStage1", guest.Do<string>("Data", "selectedStage"));
            }
        }

        // The speed group's random slot: the started room is advertised with the track drawn for it, which an observer loads.
        [Fact]
        public void WifiSpeedRandomStart_AdvertisesTheDrawnTrack()
        {
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                WifiRoom(host, guest);
                // One left press from the first map shows map_speed9 on the guest.
                host.Do("Send", "/UI Root (2D)/UICamera", "OnLeftBtnClick");
                Assert.True(Until(() => guest.Do<string>("Map") == "map_speed9", host, guest));
                host.Do("Send", "/UI Root (2D)/UICamera", "OnStartBtnClick");
                string rooms = "";
                // Once the race starts, the advert changes to end in ":1:2"; the test polls until
                // it does.
                Assert.True(Until(() => (rooms = guest.Do<string>("Rooms")).EndsWith(":1:2"), host, guest), rooms);
                string stage = guest.Do<string>("Data", "selectedStage");
                // The speed group's random slot draws one of SpeedStage5 to SpeedStage8.
                Assert.Matches("^SpeedStage[5-8]$", stage);
                // "SpeedStage" is ten characters long, so Substring(10) is the stage's number:
                // SpeedStage7 needs an advert ending in ":list7:1:2".
                Assert.EndsWith(":list" + stage.Substring(10) + ":1:2", rooms);
            }
        }

        /// <summary>
        /// True while the screen shows the disabled start button.
        /// </summary>
        static bool StartDisabled() { return ((GameObject)Get(room, "m_StartDisableBtn")).activeSelf; }

        [Fact]
        public void WifiGuestLeaving_EmptiesItsSlotOnTheHost()
        {
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                WifiRoom(host, guest);
                // With a guest in the room, the start button is enabled.
                Assert.False(host.Do<bool>("StartDisabled"));
                guest.Do("Send", "/UI Root (2D)/UICamera", "OnBackBtnClick");
                // Once the guest has gone, only the host's own slot remains and the three other
                // slots show "-".
                Assert.True(Until(() => host.Do<string>("Slots") == "Player1/2 | - - -", host, guest), host.Do<string>("Slots"));
                Assert.True(host.Do<bool>("StartDisabled"));
                Assert.False(guest.Do<bool>("IsClient"));
            }
        }

        [Fact]
        public void WifiStart_WaitsWhileAGuestIsNotReady()
        {
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                WifiRoom(host, guest);
                // Marks every player as not ready on the host before the start press.
                host.Do("Unready");
                host.Do("Send", "/UI Root (2D)/UICamera", "OnStartBtnClick");
                // Pressing start must bring up the wait prompt and load no level.
                Assert.True(host.Do<bool>("Shown", "m_WaitReadyPlayer"));
                Assert.Equal("", host.Do<string>("Level"));
            }
        }
        static void Unready()
        {
            // The host's list of connected players is a list of strings with a ready field written
            // ":1:"; each one becomes ":0:".
            ArrayList list = ((NetworkLevelLoad)Object.FindObjectOfType(typeof(NetworkLevelLoad))).m_ConnectedPlayer;
            for (int i = 0; i < list.Count; i++) list[i] = ((string)list[i]).Replace(":1:", ":0:");
            ((GameObject)Get(room, "m_WaitReadyPlayer")).SetActiveRecursively(false);
        }
        /// <summary>
        /// True when the named GameObject field of the room script is active.
        /// </summary>
        static bool Shown(string field) { return ((GameObject)Get(room, field)).activeSelf; }

        // The host starts the room's race: both in the quiz race with both cars, the countdown over.
        // Both passed through the loading scene, which loaded the chosen stage and the race, each with one car a player.
        static void Race(Peer host, Peer guest)
        {
            // Both players get a level-2 question before the start, so CoinAndClear can check that
            // only level-1 questions show.
            host.Do("Level2Question");
            guest.Do("Level2Question");
            host.Do("Send", "/UI Root (2D)/UICamera", "OnStartBtnClick");
            // Both players must have two cars spawned before the countdown is checked.
            Assert.True(Until(() => host.Do<int>("CarCount") == 2 && guest.Do<int>("CarCount") == 2, host, guest), "cars not spawned");
            // within 12 s, so the online host's 15 s watchdog (ForceNextStep) can't stand in for a missing report
            Assert.True(Until(() => host.Do<bool>("Racing") && guest.Do<bool>("Racing"), 600, host, guest), "no start");
            // Still two cars each after the countdown, so the start spawned no car twice.
            Assert.Equal(new[] { 2, 2 }, new[] { host.Do<int>("CarCount"), guest.Do<int>("CarCount") });
            string stage = host.Do<string>("Data", "selectedStage");
            // From the first "loading" on, each player loaded the loading scene, then the stage
            // the host chose, then the K5 car scene, e.g. "loading SmartStage1 K5 ...".
            foreach (Peer p in new[] { host, guest })
                Assert.StartsWith("loading " + stage + " K5", p.Do<string>("Levels").Substring(p.Do<string>("Levels").IndexOf("loading")));
        }
        /// <summary>
        /// A Wi-Fi room followed by a race, the setup that the Wi-Fi race tests share.
        /// </summary>
        static void WifiRace(Peer host, Peer guest) { WifiRoom(host, guest); Race(host, guest); }

        // Three questions, each the same question and boxes on both, drawn from the level-1 questions (the order the
        // host's server makes counts them): the host's car takes each correct box and the coin shows on both; four more
        // clear the game on both, which tells the answer boxes without a missing receiver.
        static void CoinAndClear(Peer host, Peer guest, int h, Action checkCoin)
        {
            // Each round waits until the host has a question with its boxes and the guest shows
            // exactly the same string, so the same question and box places reach both players.
            for (int n = 1; n <= 3; n++)
            {
                string q = "";
                Assert.True(Until(() => !(q = host.Do<string>("Question")).StartsWith("|") && q.Contains("@") && guest.Do<string>("Question") == q, host, guest),
                    "question " + n + ": " + q + " || " + guest.Do<string>("Question"));
                // The level-2 question inserted by Race must never be drawn.
                Assert.DoesNotContain("Level 2", q);
                // The session's munjeInfo, split on ':', has a third field listing three
                // comma-separated entries, one per answer box.
                Assert.Equal(3, host.Do<string>("Data", "munjeInfo").Split(':')[2].Split(',').Length);
                host.Do("TakeCorrectBox");
                // After round n the host's car has n coins on both players, so each correct box
                // counts once.
                Assert.True(Until(() => host.Do<int>("Beads", h) == n && guest.Do<int>("Beads", h) == n, host, guest), "coin not on both");
                // checkCoin runs only after the first coin, when each test's own extra checks
                // apply.
                if (n == 1) checkCoin();
            }
            host.Do("Coins", 4);
            Assert.True(Until(() => host.Do<bool>("Over") && guest.Do<bool>("Over"), host, guest), "no game clear");
            // No object on either player logged that a sent message had no receiver.
            Assert.False(host.Do<bool>("Logs", "has no receiver") || guest.Do<bool>("Logs", "has no receiver"));
        }
        /// <summary>
        /// Reflection asked for this class's static methods without FlattenHierarchy, so the
        /// inherited Logged cannot be found by name. This wrapper makes it callable through Remote.
        /// </summary>
        static bool Logs(string text) { return Logged(text); }

        // ---- J25 ----
        [Fact]
        public void J25_WifiRace_SpawnCountdownInputCoinAndClearReachBoth()
        {
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                WifiRace(host, guest);
                Assert.Equal("WSmartMode", guest.Do<string>("Level"));
                // Each player's own car has a different spawn index.
                int h = host.Do<int>("MyIdx"), g = guest.Do<int>("MyIdx");
                Assert.NotEqual(h, g);
                // On the host, the host's own car has its NetworkRigidbody and ConstrainMotion
                // off, and the guest's car has both on.
                Assert.Equal("False/False", host.Do<string>("Assigned", h));
                Assert.Equal("True/True", host.Do<string>("Assigned", g));
                // The guest's car on the host carries the guest's nickname.
                Assert.Equal("Ray", host.Do<string>("Nick", g));

                guest.Do("Drive", 0.5f);
                // The guest's steering must show on the guest's car as the host sees it.
                Assert.True(Until(() => host.Do<float>("Steer", g) == 0.5f, host, guest), "input not synced");
                guest.Do("Move", 42f);
                // The position set on the guest must reach the host within half a unit.
                Assert.True(Until(() => Math.Abs(host.Do<float>("CarX", g) - 42f) < 0.5f, host, guest), "car state not synced");
                CoinAndClear(host, guest, h, () => { });
            }
        }

        // The stage loaded with one player more than the host's connections (a guest gone meanwhile): the host's car still spawns.
        [Fact]
        public void WifiStageLoaded_WithFewerConnectionsThanPlayers_SpawnsTheHostsCar()
        {
            // Only the host runs here, so its player count of 2 is one more than its connections.
            using (Peer host = new Peer("host", "user1", "Player1"))
            {
                host.Do("Wifi");
                host.Do("HostRoom");
                // The spawner gets one spawn message, "0:user1", for the host's own car.
                Assert.Equal("0:user1", host.Do<string>("LoadStage", 2));
            }
        }
        static string LoadStage(int players)
        {
            // A Recorder on an object named NetworkSpawn collects each value the network sends as
            // OnNetworkSpawnCar.
            var spawn = new GameObject("NetworkSpawn").AddComponent<Recorder>();
            var net = GameObject.Find("/NetConnection/WifiNetwork").GetComponent<NetworkLevelLoad>();
            // The player count is set before the reset, and then one "done" report is sent per
            // player.
            sd.setData("wifi_PlayerCount", players);
            net.wifi_sendMsgToServer("wifi_resetDoneLoadStageNum", "", "");
            for (int i = 0; i < players; i++) net.wifi_sendMsgToServer("wifi_doneLoadStage", "", "");
            // All spawn values collected, joined with spaces.
            return string.Join(" ", spawn.Got.ToArray());
        }

        [Fact]
        public void WifiObserverJoiningARunningRace_GetsCarsCoinsAndPlayers()
        {
            // Three peers: the host, the guest and an observer named watcher.
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"), watcher = new Peer("observer", "AIK5", "K5"))
            {
                WifiRace(host, guest);
                int h = host.Do<int>("MyIdx");
                // The host gets coins before the observer joins, so the observer must receive a
                // state that already changed.
                host.Do("Coins", 2);
                Assert.True(Until(() => guest.Do<int>("Beads", h) == 2, host, guest));

                watcher.Do("Wifi");
                watcher.Do("Listen");
                string rooms = "";
                // Waits for the advert of the running race, which ends ":1:2".
                Assert.True(Until(() => (rooms = watcher.Do<string>("Rooms")).EndsWith(":1:2"), host, guest, watcher), rooms);
                // Splitting "address:port=Player1:66:list0:1:2" on ':' gives the room sprite at
                // index 3, "list0", which the observer's room uses to pick the map.
                watcher.Do("Observe", rooms.Split('=')[0], rooms.Split(':')[3]);
                Assert.True(Until(() => watcher.Do<string>("Level") == "WSmartMode", host, guest, watcher), "observer not in the race");
                watcher.Do("ObserverLoaded");
                // The observer has both cars and the ready flag from the player list.
                Assert.True(Until(() => watcher.Do<int>("CarCount") == 2 && watcher.Do<string>("Data", "ObserverReady") == "True", host, guest, watcher));
                // The host's earlier coins show on the observer.
                Assert.Equal(2, watcher.Do<int>("Beads", h));
                // The player list names the host and ends with the guest's nickname.
                Assert.Contains(":Player1/", watcher.Do<string>("Data", "netPlayerList"));
                Assert.EndsWith(":Ray", watcher.Do<string>("Data", "netPlayerList"));
            }
        }
        // Two observers, one connection more than the host's players: the second also gets the player list.
        [Fact]
        public void WifiSecondObserver_GetsThePlayerList()
        {
            using (Peer host = new Peer("host", "user1", "Player1"), first = new Peer("observer1", "AIK5", "K5"), second = new Peer("observer2", "AIRay", "Ray"))
            {
                host.Do("Wifi");
                host.Do("HostRoom");
                // The observers join one after another; the second is one connection more than the
                // host's players.
                foreach (Peer w in new[] { first, second })
                {
                    w.Do("Wifi");
                    w.Do("Listen");
                    string rooms = "";
                    Assert.True(Until(() => (rooms = w.Do<string>("Rooms")) != "", host, first, second), "no room advertised");
                    w.Do("Watch", rooms.Split('=')[0]);
                    Assert.True(Until(() => w.Do<bool>("IsClient"), host, first, second), "observer did not connect");
                    w.Do("ObserverLoaded");
                    Assert.True(Until(() => w.Do<string>("Data", "ObserverReady") == "True", host, first, second), "no player list");
                }
            }
        }
        /// <summary>
        /// Joins in observer mode, with the message queue running as usual.
        /// </summary>
        static void Watch(string host) { sd.setData("ObserverMode", true); Join(host); }

        // The observer's lobby connects with the message queue held, and its room picks the running room's map.
        static void Observe(string host, string roomSprite)
        {
            sd.setData("ObserverMode", true);
            // The queue is held while connecting, so messages from the host wait until
            // ObserverLoaded turns it back on after the race scene is in.
            Network.isMessageQueueRunning = false;
            Join(host);
            var item = new GameObject("RoomItem").AddComponent<WaitingRoomListItem>();
            item.m_SelectedMap = item.gameObject.AddComponent<UISprite>();
            item.m_SelectedMap.spriteName = roomSprite;
            // The list item carries the running room's sprite, which the room screen reads from
            // the session to pick the map.
            sd.setData("ObserverRoomListItem", item);
            // One frame runs before the room screen is built.
            EngineHost.Frame();
            Room(false);
        }
        // The race scene of an observer took its place: the queue runs again and the server is asked for the players.
        static void ObserverLoaded()
        {
            // Restarting the queue delivers the held messages, and the server is then asked for
            // the players under this player's own guid.
            Network.isMessageQueueRunning = true;
            GameObject.Find("/NetConnection/WifiNetwork").GetComponent<NetworkLevelLoad>().wifi_sendMsgToServer("wifi_ObserverLoadStage", Network.player.guid, "");
        }

        // The speed race's messages as NetworkLevelLoad_Online hands them to the main: the host's ranking and a finisher
        // reach a peer; the host's forced end retires whoever still races. (Offline: what they send on is dropped.)
        [Fact]
        public void WSpeedRace_RankingAndFinisherReachAPeer_TheForcedEndRetiresTheRest()
        {
            // Built in the test's own domain with no other player: a session, a stage with track
            // and AI, a car object, the online network and a speed-race main with two cars.
            Make<SharedData>("SharedData");
            var stage = new GameObject("LoadedStage");
            Child(stage, "Track");
            Child(stage, "AI");
            new GameObject("LoadedCar");
            var online = Child(new GameObject("NetConnection"), "OnlineNetwork");
            var client = online.AddComponent<KRacerClient>();
            var net = online.AddComponent<NetworkLevelLoad_Online>();
            var m = Make<WSpeedGameMain>("Main");
            m.CarRoot = new GameObject("CarRoot");
            // The two cars are added to the main's list in the order Player1, then Ray.
            CarGameLogic[] cars = new[] { "Player1", "Ray" }.Select(n =>
            {
                var car = Child(Child(m.CarRoot, n), "Car");
                m.Cars.Add(car);
                return car.AddComponent<CarGameLogic>();
            }).ToArray();
            // Ray is listed first in the ranking message, so ranks over the car order come out as
            // Player1 1 and Ray 0.
            net.OnReceiveBroadcastMsg("rpc_receiveMsg/wifi_updateRanking#Ray|10.5:Player1|12##false");
            Assert.Equal(new[] { 1, 0 }, cars.Select(c => c.m_SpeedGameRank));
            // The finisher message sets the game-clear flag on Ray's car.
            net.OnReceiveBroadcastMsg("rpc_receiveMsg/wifi_addGameClearPlayer#Ray:10.5:guid:0##true");
            Assert.True(cars[1].m_GameClear);
            // The forced end is the host's message, so the client is made host before it arrives.
            client.isHost = true;
            net.OnReceiveBroadcastMsg("rpc_serverOnlyMsg/wifi_WSpeedForceGameClear##");
            // The car still racing, Player1's, retires; Ray, who already finished, does not.
            Assert.True(cars[0].m_SpeedGameRetire);
            Assert.False(cars[1].m_SpeedGameRetire);
        }

        // ---- J27 ----
        [Fact]
        public void J27_OnlineRace_SpawnCountdownCarSyncCoinRankingAndClearReachBoth()
        {
            // The room server lives for the whole test and stops after both players have shut
            // down.
            using (new RoomServer())
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                OnlineRoom(host, guest);
                // Fifty rounds with no condition, letting the messages the room sent settle before
                // the map is changed.
                Until(() => false, 50, host, guest);
                host.Do("Send", "/UI Root (2D)/UICamera", "OnRightBtnClick");  // the chosen map 0, not the random slot
                // The right press must show map_smart0 on the guest.
                Assert.True(Until(() => guest.Do<string>("Map") == "map_smart0", host, guest));
                Race(host, guest);
                Assert.Equal("SmartStage0", guest.Do<string>("Data", "selectedStage"));
                int h = host.Do<int>("MyIdx"), g = guest.Do<int>("MyIdx");
                // The two players' own cars take spawn indices 0 and 1, in either order.
                Assert.Equal(new[] { h, g }.OrderBy(i => i), new[] { 0, 1 });

                guest.Do("Drive", 0.5f);  // the guest drives; its car stays at x 37 (the stand-in physics moves no car)
                // Move is repeated every round, since the guest keeps driving and could otherwise
                // leave x 37; both the position and the steering must reach the host.
                Assert.True(Until(() => { guest.Do("Move", 37f); return Math.Abs(host.Do<float>("CarX", g) - 37f) < 0.01f && host.Do<float>("Steer", g) == 0.5f; }, host, guest), "car not synced");

                // A coin sent by the guest itself must not count.
                guest.Do("Coins", 1);  // only the host judges answers
                CoinAndClear(host, guest, h, () =>
                {
                    // Checked after the host's first correct box: the guest's car still has no
                    // coin, and both players rank the host's car first (rank 0) and the guest's
                    // car second.
                    Assert.Equal(0, guest.Do<int>("Beads", g));
                    Assert.Equal(new[] { 0, 0, 1 }, new[] { host.Do<int>("Rank", h), guest.Do<int>("Rank", h), guest.Do<int>("Rank", g) });
                });
            }
        }

        // The host's online network, offline: what it broadcasts is kept; what it sends one player comes back to it, as
        // the room server hands it on. With the race scene's spawner, car root and main.
        public class RoomLoopback : KRacerClient
        {
            /// <summary>
            /// Every broadcast, in the order sent.
            /// </summary>
            public System.Collections.Generic.List<string> Sent = new System.Collections.Generic.List<string>();
            /// <summary>
            /// Recorded instead of sent, so a test can check the exact message text.
            /// </summary>
            public override void BroadcastMsg(string msg) { Sent.Add(msg); }
            /// <summary>
            /// The user ID is ignored; the message goes straight to this object's own
            /// OnReceiveBroadcastMsg.
            /// </summary>
            public override void SendMsg(string userID, string msg) { SendMessage("OnReceiveBroadcastMsg", msg); }
        }
        /// <summary>
        /// Makes the three roots of the race scene, then the online network as host, and returns
        /// its NetworkLevelLoad_Online.
        /// </summary>
        static NetworkLevelLoad_Online OnlineHost()
        {
            foreach (string n in new[] { "NetworkSpawn", "CarRoot", "Main" }) new GameObject(n);
            var online = Child(new GameObject("NetConnection"), "OnlineNetwork");
            online.AddComponent<RoomLoopback>().isHost = true;
            return online.AddComponent<NetworkLevelLoad_Online>();
        }
        /// <summary>
        /// Reads the broadcast list of the RoomLoopback on the same object as the network.
        /// </summary>
        static System.Collections.Generic.List<string> Sent(Component net) { return net.GetComponent<RoomLoopback>().Sent; }

        // The host's 15 s watchdog forces a late step: with no car reported loaded, the start goes out for the room's players.
        [Fact]
        public void OnlineWatchdog_StartsTheGameForTheRoomsPlayers()
        {
            // With two players in the room, the forced start message carries 2.
            Session().setData("wifi_PlayerCount", 2);
            var net = OnlineHost();
            net.OnReceiveBroadcastMsg("rpc_receiveMsg/wifi_loadCar#0#user1#true");
            // 15.5 seconds with no further step is past the watchdog's time.
            EngineHost.RunSeconds(15.5f);
            Assert.Contains("rpc_receiveMsg/wifi_startGame#2##true", Sent(net));
        }

        // Each step's message restarts the watchdog: the load's timer no longer counts once the game started.
        [Fact]
        public void OnlineWatchdog_CountsFromTheLastStep()
        {
            // With two players in the room.
            Session().setData("wifi_PlayerCount", 2);
            var net = OnlineHost();
            net.OnReceiveBroadcastMsg("rpc_receiveMsg/wifi_loadCar#0#user1#true");
            // At 10 seconds the start step arrives and restarts the watchdog.
            EngineHost.RunSeconds(10);
            net.OnReceiveBroadcastMsg("rpc_receiveMsg/wifi_startGame#2##true");
            EngineHost.RunSeconds(10);
            // Twenty seconds after the load but only ten after the start, the counter has not been
            // forced.
            Assert.DoesNotContain("rpc_receiveMsg/wifi_StartCounter###true", Sent(net));
            EngineHost.RunSeconds(5.5f);
            // 15.5 seconds after the start, the counter step is forced.
            Assert.Contains("rpc_receiveMsg/wifi_StartCounter###true", Sent(net));
        }

        // A message to one player arrives with its name and values apart, a value listing players ('/' between them) whole.
        [Fact]
        public void OnlineMessageToOnePlayer_ArrivesWhole()
        {
            var shared = Session();
            var net = OnlineHost();
            // Two player entries separated by '/', each with ':' separated fields; the receiver
            // must keep the whole value.
            string players = "user1:2:g1:1:x:Player1/AIRay:2:g2:1:x:Ray";
            net.wifi_sendMsg("AIRay", "wifiOsv_setData", "netPlayerList", players);
            // The loopback sends the message back to this host, which stores the value in the
            // session unchanged.
            Assert.Equal(players, shared.getData("netPlayerList"));
        }

        // The host's correct answer reaches everyone even from a car that started before the online network was there.
        [Fact]
        public void OnlineCorrectAnswer_OfACarStartedBeforeTheNetwork_IsSent()
        {
            Session();
            // The car exists and runs a frame before the network exists.
            var car = Child(new GameObject("Player1"), "Car").AddComponent<CarGameLogic>();
            EngineHost.Frame();
            var net = OnlineHost();
            car.CorrectAnswer(1);
            // The car's correct answer is still broadcast as a coin for spawn index 0, count 1.
            Assert.Contains("rpc_receiveMsg/wifi_increaseCoin#0#1#true", Sent(net));
        }

        // ---- J26 ----
        [Fact]
        public void J26_OnlineRoom_BothJoinAndMapAndStartReachBoth()
        {
            using (new RoomServer())
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                OnlineRoom(host, guest);
                Until(() => false, 50, host, guest);  // the host's own stage broadcasts come back to it too; let them land
                host.Do("Send", "/UI Root (2D)/UICamera", "OnRightBtnClick");
                // One right press shows map_smart0 on the guest.
                Assert.True(Until(() => guest.Do<string>("Map") == "map_smart0", host, guest), "right: " + guest.Do<string>("Map"));
                host.Do("Send", "/UI Root (2D)/UICamera", "OnLeftBtnClick");
                // Then one left press shows map_smart4, the random slot.
                Assert.True(Until(() => guest.Do<string>("Map") == "map_smart4", host, guest), "left: " + guest.Do<string>("Map"));

                host.Do("Send", "/UI Root (2D)/UICamera", "OnStartBtnClick");
                Assert.True(Until(() => host.Do<string>("Levels").StartsWith("loading") && guest.Do<string>("Levels").StartsWith("loading"), host, guest));
                Assert.Equal("WSmartMode", guest.Do<string>("Data", "nextScene"));
                Assert.Matches("^SmartStage[0-3]$", guest.Do<string>("Data", "selectedStage"));  // the random slot draws one of its four
                // The guest's stored player count is "2", one for each player in the room.
                Assert.Equal("2", guest.Do<string>("Data", "wifi_PlayerCount"));
            }
        }

        // The leaver's slot empties on the one who stays, who keeps the room or, when the host left, takes it over.
        [Theory, InlineData(true), InlineData(false)]
        public void OnlineLeaving_EmptiesTheSlot_TheHostLeavingMakesTheGuestHost(bool hostLeaves)
        {
            using (new RoomServer())
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                OnlineRoom(host, guest);
                // gone presses back, and stays must keep or take the room.
                Peer gone = hostLeaves ? host : guest, stays = hostLeaves ? guest : host;
                gone.Do("Send", "/UI Root (2D)/UICamera", "OnBackBtnClick");
                // The one who stays ends up as host, with only its own slot shown.
                string slots = hostLeaves ? "레이:Ray/2 | - - -" : "Player1/2 | - - -";
                Assert.True(Until(() => stays.Do<bool>("IsHost") && stays.Do<string>("Slots") == slots, host, guest), stays.Do<string>("Slots"));
                // The player who left goes back to MultiPlayMain, the prevLevel set in Boot.
                Assert.Equal("MultiPlayMain", gone.Do<string>("Level"));
                // The host's part of the screen shows on the one who stays.
                Assert.True(stays.Do<bool>("Shown", "m_HostUI"));
            }
        }

        // ---- J28 ----
        [Fact]
        public void J28_RankRows_ShowRankCarAndWinLossFromTheServer()
        {
            // The whole test runs in the test's own domain against the web server, and finally
            // calls Shutdown to reset the engine and delete the data folder Boot made.
            StartWebServer();
            try
            {
                Boot("user1", "Player1");
                sd.setData("SessionKey", "key");
                // SMwww and the Recorder share the session's object, so answers sent back by name
                // to OnSent and OnRank land in the Recorder.
                var www = sd.gameObject.AddComponent<SMwww>();
                var got = sd.gameObject.AddComponent<Recorder>();
                // Six results for four users, each posted under its own name by setting the
                // session's Name first.
                foreach (string result in new[] { "user1/2:1", "user1/2:1", "AIRay/3:1", "AIK5/1:0", "AIMorning/2:0", "AIMorning/2:0" })
                {
                    sd.setData("Name", result.Split('/')[0]);
                    www.SendMultiRank(result.Split('/')[1], sd.gameObject, "OnSent");
                    int n = got.Got.Count;
                    // Waits up to five seconds for this result's answer before posting the next
                    // one.
                    Assert.True(EngineHost.RunUntil(() => got.Got.Count > n, 5));
                }
                sd.setData("Name", "user1");
                // Asks for ranks 0 to 10 as the session's own user.
                www.getRankByIndex("0", "10", sd.gameObject, "OnRank");
                Assert.True(EngineHost.RunUntil(() => got.Text != null, 5));

                LitJson.JsonData ranks = LitJson.JsonMapper.ToObject(got.Text);
                // The four users in the results give four rows.
                Assert.Equal(4, ranks.Count);
                var rows = new MultiRankItem[ranks.Count];
                for (int i = 0; i < ranks.Count; i++)
                {
                    // Each row is built and wired by Fill, with a three-digit number of textures
                    // for the rank.
                    rows[i] = (MultiRankItem)Fill(new GameObject("row").AddComponent<MultiRankItem>());
                    rows[i].m_RankImageNumber = new GameObject("number").AddComponent<ImageNumber>();
                    rows[i].m_RankImageNumber.m_Number = Enumerable.Range(0, 3).Select(d => new GameObject("digit" + d, typeof(UITexture))).ToArray();
                    LitJson.JsonData r = ranks[i];
                    // The last flag marks the row that belongs to user1, the session's user.
                    rows[i].SetRankItem((int)r["rank"], (int)r["carID"], (string)r["userID"], (int)r["userWin"], (int)r["userLose"], (string)r["userID"] == "user1");
                }
                // user1 is first, with the first-place sprite and its car's sprite.
                Assert.Equal("rank_1st", rows[0].m_RankSprite.spriteName);
                Assert.Equal("user1", rows[0].m_UserID.text);
                Assert.Equal("morning", rows[0].m_CarSprite.spriteName);
                Assert.StartsWith("2", rows[0].m_UserRating.text);
                Assert.EndsWith("100%)", rows[0].m_UserRating.text);
                // The session's own row is coloured differently from white.
                Assert.NotEqual(Color.white, rows[0].m_UserID.color);
                Assert.Equal("rank_2nd", rows[1].m_RankSprite.spriteName);
                Assert.Equal("ray", rows[1].m_CarSprite.spriteName);
                Assert.EndsWith("0%)", rows[3].m_UserRating.text);
                Assert.Equal("AIMorning", rows[3].m_UserID.text);
                // The fourth row hides the rank sprite and shows its rank as digits, here only the
                // first one.
                Assert.False(rows[3].m_RankSprite.gameObject.activeSelf);
                Assert.True(rows[3].m_RankImageNumber.m_Number[0].activeSelf);
                Assert.False(rows[3].m_RankImageNumber.m_Number[1].activeSelf);
                // Other users' rows keep a white name.
                Assert.Equal(Color.white, rows[3].m_UserID.color);
            }
            finally { Shutdown(); }
        }
    }

    // Records the messages its object gets (KRacerClient notices, SMwww answers).
    public class Recorder : MonoBehaviour
    {
        /// <summary>
        /// Values received, in order of arrival.
        /// </summary>
        public System.Collections.Generic.List<string> Got = new System.Collections.Generic.List<string>();
        /// <summary>
        /// The last rank answer received; it is null until one arrives, which J28 waits on.
        /// </summary>
        internal string Text;
        void OnConnectOK() { Got.Add("OnConnectOK"); }
        void OnJoinRoom() { Got.Add("OnJoinRoom"); }
        /// <summary>
        /// Records the value the network sends for each car spawn; LoadStage reads these.
        /// </summary>
        void OnNetworkSpawnCar(string val) { Got.Add(val); }
        void OnSent(string answer) { Got.Add(answer); }
        void OnRank(string answer) { Text = answer; }
    }
}
