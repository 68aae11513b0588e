using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using RakNet;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The network test screen (J1, J2) and the rules it rests on, over the RakNet stand-in on 127.0.0.1.</summary>
    public class NetworkTestScreenTests : EngineTest
    {
        readonly List<ServerClientTest2> screens = new List<ServerClientTest2>();

        public NetworkTestScreenTests()
        {
            global.stringArray.Clear();
        }

        public override void Dispose()
        {
            foreach (ServerClientTest2 s in screens) s.SendMessage("Quit", SendMessageOptions.DontRequireReceiver);
            base.Dispose();
        }

        ServerClientTest2 NewScreen(string name)
        {
            var s = Make<ServerClientTest2>(name);
            screens.Add(s);
            return s;
        }

        // Every screen lays out the same buttons and the first one laid out takes a press,
        // so the other screens sit out the frame of the press.
        void Press(ServerClientTest2 screen, string label)
        {
            foreach (ServerClientTest2 s in screens) s.enabled = s == screen;
            EngineHost.Press(label);
            EngineHost.Frame();
            foreach (ServerClientTest2 s in screens) s.enabled = true;
        }

        static int Count(string text)
        {
            return global.stringArray.Cast<string>().Count(l => l.Contains(text));
        }

        // The statistics text logged after the last line starting with `title`.
        static string StatsAfter(string title)
        {
            int i = EngineHost.Log.FindLastIndex(l => l.StartsWith(title));
            Assert.True(i >= 0 && i + 1 < EngineHost.Log.Count, "no statistics under " + title);
            return EngineHost.Log[i + 1];
        }

        static ulong Stat(string text, string name)
        {
            return ulong.Parse(Regex.Match(text, name + @": (\d+)").Groups[1].Value);
        }

        static bool PortFree(ushort port)
        {
            RakPeerInterface probe = RakPeerInterface.GetInstance();
            StartupResult r = probe.Startup(1, new SocketDescriptor(port, ""), 1);
            RakPeerInterface.DestroyInstance(probe);
            return r == StartupResult.RAKNET_STARTED;
        }

        [Fact]
        public void J1_ClientsConnectToTheServer_DataFlows_StatisticsAreLogged_QuitShutsDown()
        {
            ServerClientTest2 server = NewScreen("ServerScreen");
            Press(server, "Main(server)");
            Assert.Equal(1, Count("Started server"));

            ServerClientTest2 client = NewScreen("ClientScreen");
            Press(client, "Main(client)");
            Assert.True(EngineHost.RunUntil(() => Count("ID_NEW_INCOMING_CONNECTION") == 5 && Count("ID_CONNECTION_REQUEST_ACCEPTED") == 5, 5f));
            Assert.True(Count("connections = 5") >= 1);

            // Data flows each frame: the server gets the clients' 100-byte payloads, the clients the server's 50 bytes.
            EngineHost.RunUntil(() => false, 0.3f);
            string serverStats = StatsAfter("==== System 1 ====");
            string clientStats = StatsAfter("==== Client 1 ====");
            Assert.True(Stat(serverStats, "Messages received") > 0);
            Assert.Equal(Stat(serverStats, "Messages received") * 100, Stat(serverStats, "Bytes received"));
            Assert.True(Stat(clientStats, "Messages received") > 0);
            Assert.Equal(Stat(clientStats, "Messages received") * 50, Stat(clientStats, "Bytes received"));

            // Quit on the server: the clients are told; Quit on the clients; statistics stop, the port is free.
            Press(server, "Quit");
            Assert.True(EngineHost.RunUntil(() => Count("Client: ID_DISCONNECTION_NOTIFICATION") == 5, 5f));
            Press(client, "Quit");
            Assert.Equal(2, Count("Test completed"));
            int logged = EngineHost.Log.Count(l => l.StartsWith("Logging"));
            EngineHost.Run(20);
            Assert.Equal(logged, EngineHost.Log.Count(l => l.StartsWith("Logging")));
            Assert.True(PortFree(1234));
        }

        [Fact]
        public void ServerRefusesClientsPastItsMaximum()
        {
            ServerClientTest2 server = NewScreen("ServerScreen");
            Press(server, "Main(server)");
            ServerClientTest2 first = NewScreen("FirstClients");
            Press(first, "Main(client)");
            Assert.True(EngineHost.RunUntil(() => Count("ID_CONNECTION_REQUEST_ACCEPTED") == 5, 5f));

            ServerClientTest2 second = NewScreen("SecondClients");
            Press(second, "Main(client)");
            Assert.True(EngineHost.RunUntil(() => Count("Client Error: ID_NO_FREE_INCOMING_CONNECTIONS") == 5, 5f));
            Assert.Equal(5, Count("ID_NEW_INCOMING_CONNECTION"));
            Assert.Equal(5, Count("ID_CONNECTION_REQUEST_ACCEPTED"));
        }

        [Fact]
        public void J2_Rpc4StepByStep_CFuncRunsOnTheServerPeer()
        {
            ServerClientTest2 screen = NewScreen("RPC");
            Press(screen, "Start RPC4server");
            Press(screen, "Connect RPC4Server");
            Assert.Equal(1, Count("Connect() result:CONNECTION_ATTEMPT_STARTED:127.0.0.1"));
            Thread.Sleep(200); // the peers' own threads finish the handshake, as between two clicks
            Press(screen, "Attach RPC4 plugin");

            // Before registering, the server peer runs nothing and answers a remote error: the client peer's
            // second read takes it (the first takes the accepted connection), so only the server's read is empty.
            Press(screen, "Call RPC");
            Assert.Equal(0, Count("CFunc() is called!"));
            Assert.True(Logged("rakPeer1 received packet is null"));
            Assert.False(Logged("rakPeer2 received packet is null"));

            Press(screen, "Register CFunc in Server");
            Assert.True(Logged("Succeeded to registerFunction CFunc"));
            Press(screen, "Call RPC");
            Assert.Equal(1, Count("CFunc() is called!"));
            Assert.Equal(1, Count("testData"));
            Assert.True(Logged("Remote call"));

            Press(screen, "Destroy RPC");
            Assert.True(PortFree(1234));
            Assert.True(PortFree(1235));
        }
    }
}
