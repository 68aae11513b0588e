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
        public sealed class Remote : MarshalByRefObject
        {
            public object Call(string method, object[] args)
            {
                try { return typeof(MultiplayerTests).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args); }
                catch (TargetInvocationException e) { throw new Exception(method + ": " + e.InnerException); }
            }
            public override object InitializeLifetimeService() { return null; }
        }

        sealed class Peer : IDisposable
        {
            readonly AppDomain domain;
            readonly Remote remote;
            public Peer(string name, string user, string nick)
            {
                domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
                remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
                Do("Boot", user, nick);
            }
            public T Do<T>(string method, params object[] args) { return (T)remote.Call(method, args); }
            public void Do(string method, params object[] args) { remote.Call(method, args); }
            public void Dispose()
            {
                try { Do("Shutdown"); } finally { AppDomain.Unload(domain); }
            }
        }

        // Frames of every player in turn until cond holds (at most about 20 s of game time each).
        static bool Until(Func<bool> cond, params Peer[] peers)
        {
            for (int i = 0; i < 1000; i++)
            {
                if (cond()) return true;
                foreach (Peer p in peers) p.Do("Frame");
                Thread.Sleep(1);
            }
            return cond();
        }

        // ---- inside a player ----
        static SharedData sd;
        static MonoBehaviour room;
        static UDPConnection udp;

        static void Boot(string user, string nick)
        {
            EngineHost.Reset();
            EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), "game-mp-" + Guid.NewGuid().ToString("N"));
            EngineHost.ResourcesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            var shared = new GameObject("SharedData");
            sd = shared.AddComponent<SharedData>();
            shared.AddComponent<kRacingDB>();
            Object.DontDestroyOnLoad(shared);
            sd.setData("Name", user);
            sd.setData("NickName", nick);
            sd.setData("CarId", 2);
            sd.setData("CarModel", "K5");
            sd.setData("prevLevel", "MultiPlayMain");
        }

        static void Shutdown()
        {
            EngineHost.Reset();
            try { Directory.Delete(EngineHost.DataFolder, true); } catch (IOException) { }
        }

        static void Frame() { EngineHost.Frame(); }
        static string Level() { return Application.loadedLevelName; }
        static string Data(string key) { return Convert.ToString(sd.getData(key)); }
        static void Send(string path, string method) { GameObject.Find(path).SendMessage(method); }
        static bool Logged(string text, bool dummy) { return EngineHost.Log.Exists(l => l.Contains(text)); }

        // The lobby's part: /NetConnection/WifiNetwork with the engine's view, NetworkLevelLoad and UDPConnection.
        static void Wifi()
        {
            var net = new GameObject("NetConnection");
            Object.DontDestroyOnLoad(net);
            var wifi = new GameObject("WifiNetwork");
            wifi.transform.parent = net.transform;
            wifi.AddComponent<NetworkView>();
            wifi.AddComponent<NetworkLevelLoad>();
            udp = wifi.AddComponent<UDPConnection>();
            sd.setData("useWIFI", true);
        }

        static void HostRoom() { Assert.Equal(NetworkConnectionError.NoError, udp.StartServer()); Room(false); }
        static void Listen() { udp.StartClient(); }
        static string Rooms() { return string.Join(";", udp.m_HostList.Keys.Cast<string>().Select(k => k + "=" + udp.m_HostList[k]).ToArray()); }
        static void Join(string host) { Assert.Equal(NetworkConnectionError.NoError, udp.ConnectToHost(host)); }
        static bool IsClient() { return Network.isClient; }

        // The room scene: the car on the stand, and "UI Root (2D)/UICamera" holding the room script, whose fields
        // point at child widgets as the scene's would.
        static void Room(bool online)
        {
            var temp = new GameObject("TempCar");
            var car = new GameObject("K5");
            car.transform.parent = temp.transform;
            new GameObject("Car").transform.parent = car.transform;
            new GameObject("LoadedSound");
            var cam = new GameObject("UICamera");
            cam.transform.parent = new GameObject("UI Root (2D)").transform;
            room = online ? (MonoBehaviour)cam.AddComponent<MultiRoomMainOnline>() : cam.AddComponent<MultiRoomMain>();
            Fill(room);
            Set(room, "m_MapSpriteNames", Enumerable.Range(0, 10).Select(i => (i < 5 ? "map_smart" : "map_speed") + i).ToArray());
            Set(room, "m_RoomSpriteNames", Enumerable.Range(0, 10).Select(i => i == 4 ? "list_smart_random" : "list" + i).ToArray());
            Set(room, "m_MapPreLoadedSceneNames", Enumerable.Range(0, 10).Select(i => (i < 5 ? "0:SmartStage" : "1:SpeedStage") + i).ToArray());
        }

        static Component Fill(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                if (t == typeof(GameObject)) f.SetValue(c, Child(c, f.Name));
                else if (t == typeof(UISprite) || t == typeof(UILabel) || t == typeof(MultiRoomPlayerSlot)) f.SetValue(c, Fill(Child(c, f.Name).AddComponent(t)));
                else if (t == typeof(MultiRoomPlayerSlot[]))
                    f.SetValue(c, Enumerable.Range(0, 3).Select(i => (MultiRoomPlayerSlot)Fill(Child(c, f.Name + i).AddComponent<MultiRoomPlayerSlot>())).ToArray());
                else if (t == typeof(string[])) f.SetValue(c, Enumerable.Range(0, 12).Select(i => f.Name + i).ToArray());
            }
            return c;
        }

        static GameObject Child(Component c, string name)
        {
            var g = new GameObject(name);
            g.AddComponent<UISprite>();
            g.transform.parent = c.transform;
            return g;
        }

        static object Get(object o, string field) { return o.GetType().GetField(field).GetValue(o); }
        static void Set(object o, string field, object v) { o.GetType().GetField(field).SetValue(o, v); }

        static string Slot(MultiRoomPlayerSlot s) { return s.m_IsActive ? s.m_NickLabel.text + "/" + s.m_State : "-"; }
        // "own slot | other slots" of the room's side this player sees.
        static string Slots()
        {
            string side = room.GetType().GetField("m_HostUI") != null && ((GameObject)Get(room, "m_HostUI")).activeSelf ? "m_Host" : "m_Guest";
            return Slot((MultiRoomPlayerSlot)Get(room, side + "Slot")) + " | " +
                   string.Join(" ", ((MultiRoomPlayerSlot[])Get(room, side + "PlayerSlot")).Select(Slot).ToArray());
        }
        static string Map() { return ((UISprite)Get(room, Network.isServer ? "m_HostMapSprite" : "m_GuestMapSprite")).spriteName; }

        // ---- J24 ----
        [Fact]
        public void J24_WifiRoom_GuestFindsJoinsSeesMapAndHostStarts()
        {
            using (Peer host = new Peer("host", "user1", "Player1"), guest = new Peer("guest", "AIRay", "Ray"))
            {
                host.Do("Wifi");
                host.Do("HostRoom");
                guest.Do("Wifi");
                guest.Do("Listen");
                string rooms = "";
                Assert.True(Until(() => (rooms = guest.Do<string>("Rooms")) != "", host, guest), "no room advertised");
                Assert.Contains("=Player1:66:list0:0:1", rooms);

                guest.Do("Join", rooms.Split('=')[0]);
                Assert.True(Until(() => guest.Do<bool>("IsClient"), host, guest), "guest did not connect");
                guest.Do("Room", false);
                Assert.True(Until(() => host.Do<string>("Slots").Contains("Ray/1") && guest.Do<string>("Slots").StartsWith("Player1/2"), host, guest),
                    host.Do<string>("Slots") + " || " + guest.Do<string>("Slots"));

                host.Do("Send", "/UI Root (2D)/UICamera", "OnRightBtnClick");
                Assert.True(Until(() => guest.Do<string>("Map") == "map_smart1", host, guest));

                host.Do("Send", "/UI Root (2D)/UICamera", "OnStartBtnClick");
                Assert.True(Until(() => host.Do<string>("Level") == "loading" && guest.Do<string>("Level") == "loading", host, guest));
                Assert.Equal("WSmartMode", guest.Do<string>("Data", "nextScene"));
                Assert.Equal("SmartStage1", guest.Do<string>("Data", "selectedStage"));
            }
        }
    }
}
