// Stand-in for the engine's built-in networking (Network, NetworkView, NetworkPlayer, [RPC], RPCMode, connection
// messages): one server and its clients on this machine over the RakNet replacement. Clients talk to the server only;
// the server runs and relays RPCs to the peers their mode or player names, keeps buffered ones for late joiners and
// raises OnPlayerConnected/Disconnected, OnConnectedToServer and OnDisconnectedFromServer on every script. The network
// is polled once a frame through EngineHost.FrameHooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RakNet;

namespace UnityEngine
{
    /// <summary>
    /// Every message is a byte array that starts with the RakNet user-packet id and a kind byte.
    /// SendRpc builds a call and runs it on this peer at once when its mode or target includes this
    /// peer; the server then relays it through Route, while a client forwards it to the server.
    /// Poll, hooked into the frame, first sends observed state, then handles packets held while the
    /// message queue was paused, then takes new ones. Only the Server, Others, All and AllBuffered
    /// modes exist here, whereas Unity's RPCMode also has OthersBuffered.
    /// </summary>
    public enum RPCMode { Server = 0, Others = 1, All = 2, AllBuffered = 6 }
    public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -1, AlreadyConnectedToAnotherServer = -2, ConnectionFailed = 15 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public struct NetworkPlayer
    {
        internal int index;
        internal string id;
        internal NetworkPlayer(int index, string guid) { this.index = index; id = guid; }
        public string guid { get { return id ?? ""; } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is NetworkPlayer && (NetworkPlayer)o == this; }
        public override int GetHashCode() { return index; }
    }

    public struct NetworkMessageInfo
    {
        public double timestamp;
    }

    public class NetworkView : Behaviour
    {
        internal string instKey;
        internal int instOwner;
        internal double nextSend;
        public int group;
        public Component observed;

        // A view is named by its object's path in the scene (owned by the server), or by the id Network.Instantiate
        // gave it (owned by the peer that made it).
        internal string key { get { return instKey ?? Path(transform); } }
        public bool isMine { get { return (instKey != null ? instOwner : 0) == Network.player.index; } }
        static string Path(Transform t) { return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name; }

        public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRpc(key, group, name, (int)mode, -1, args); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.SendRpc(key, group, name, -1, target.index, args); }

        // The engine's stream for OnSerializeNetworkView(BitStream, NetworkMessageInfo). It is nested here because a
        // script that imports both UnityEngine and RakNet names RakNet's BitStream plainly.
        public class BitStream
        {
            internal List<object> values = new List<object>();
            internal int read = -1;
            public bool isWriting { get { return read < 0; } }
            T Pass<T>(T v) { if (isWriting) { values.Add(v); return v; } return (T)values[read++]; }
            /// <summary>
            /// Only Vector3 and Quaternion can be serialised in this stub, unlike Unity's
            /// BitStream, which also takes bool, char, short, int, float, NetworkPlayer and
            /// NetworkViewID.
            /// </summary>
            public void Serialize(ref Vector3 v) { v = Pass(v); }
            public void Serialize(ref Quaternion v) { v = Pass(v); }
        }
    }

    public static class Network
    {
        const byte MSG = (byte)DefaultMessageIDTypes.ID_USER_PACKET_ENUM;
        const byte HELLO = 1, WELCOME = 2, CALL = 3, STATE = 4, DROP_PLAYER = 5, DROP_GROUP = 6;
        const string INSTANTIATE = "\u0001Instantiate";

        class Conn { public NetworkPlayer player; public SystemAddress address; }
        class Buffered { public int sender, group; public byte[] data; }

        static RakPeerInterface peer;
        static bool server, client;
        static SystemAddress serverAddress;
        static readonly List<Conn> conns = new List<Conn>();
        static readonly List<Buffered> buffered = new List<Buffered>();
        static readonly List<Packet> held = new List<Packet>();      // calls and states that came while the message queue was paused
        static readonly HashSet<int> sendingDisabled = new HashSet<int>();
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double timeOffset;
        static int nextPlayer = 1, nextView = 1;
        static readonly string myGuid = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0).ToString();
        static NetworkPlayer me = new NetworkPlayer(-1, myGuid);

        /// <summary>
        /// Fixed at 15 and private in this stub, whereas Unity exposes a settable Network.sendRate
        /// that starts at 15.
        /// </summary>
        const float sendRate = 15;
        public static bool isMessageQueueRunning = true;
        public static bool isServer { get { return server; } }
        public static NetworkPlayer player { get { return me; } }
        public static double time { get { return clock.Elapsed.TotalSeconds + timeOffset; } }
        public static NetworkPlayer[] connections { get { return conns.Select(c => c.player).ToArray(); } }
        static int levelPrefix;

        /// <summary>
        /// useNat is ignored in this stub, while Unity uses it to set up NAT punchthrough.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peer != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (!Start((ushort)listenPort, (ushort)connections)) return NetworkConnectionError.CreateSocketOrThreadFailure;
            server = true;
            me = new NetworkPlayer(0, myGuid);
            timeOffset = -clock.Elapsed.TotalSeconds;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (peer != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (!Start(0, 1)) return NetworkConnectionError.CreateSocketOrThreadFailure;
            if (peer.Connect(IP, (ushort)remotePort, "", 0) != ConnectionAttemptResult.CONNECTION_ATTEMPT_STARTED)
            {
                Stop();
                return NetworkConnectionError.ConnectionFailed;
            }
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            if (peer == null) return;
            bool was = server || client;
            Stop();
            if (was) Raise("OnDisconnectedFromServer", null);
        }

        public static void RemoveRPCs(NetworkPlayer playerToRemove)
        {
            if (server) buffered.RemoveAll(b => b.sender == playerToRemove.index);
            else if (client) Send(serverAddress, Packet(DROP_PLAYER, w => w.Write(playerToRemove.index)));
        }

        public static void RemoveRPCsInGroup(int group)
        {
            if (server) buffered.RemoveAll(b => b.group == group);
            else if (client) Send(serverAddress, Packet(DROP_GROUP, w => w.Write(group)));
        }

        public static void SetSendingEnabled(int group, bool enabled) { if (enabled) sendingDisabled.Remove(group); else sendingDisabled.Add(group); }
        /// <summary>
        /// The prefix is stored but nothing here reads it, so calls are not filtered by level,
        /// unlike Unity, which puts the prefix into view ids and drops calls that carry another
        /// level's prefix.
        /// </summary>
        public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }

        // Makes the prefab (found by its name through Resources.Load) on every peer, owned by the caller; the copy's
        // scripts get OnNetworkInstantiate. Buffered on the server for peers that join later.
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            string key = "#" + me.index + "." + nextView++;
            SendRpc("", group, INSTANTIATE, (int)RPCMode.AllBuffered, -1, new object[] { prefab.name, position, rotation, key });
            return FindView(key).transform.root.gameObject;
        }

        static bool Start(ushort port, ushort max)
        {
            peer = RakPeerInterface.GetInstance();
            if (peer.Startup(max, new SocketDescriptor(port, "127.0.0.1"), 1) != StartupResult.RAKNET_STARTED)
            {
                RakPeerInterface.DestroyInstance(peer);
                peer = null;
                return false;
            }
            peer.SetMaximumIncomingConnections(max);
            if (!EngineHost.FrameHooks.Contains(Poll)) EngineHost.FrameHooks.Add(Poll);
            return true;
        }

        static void HostReset() { Stop(); isMessageQueueRunning = true; }

        static void Stop()
        {
            if (peer != null) { peer.Shutdown(100); RakPeerInterface.DestroyInstance(peer); }
            peer = null;
            server = client = false;
            conns.Clear();
            buffered.Clear();
            held.Clear();
            sendingDisabled.Clear();
            me = new NetworkPlayer(-1, myGuid);
            timeOffset = 0;
        }

        static byte[] Packet(byte kind, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(MSG); w.Write(kind);
            body(w);
            return ms.ToArray();
        }

        static void Send(SystemAddress to, byte[] data)
        {
            peer.Send(data, data.Length, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, to, false);
        }

        internal static void SendRpc(string key, int group, string name, int mode, int target, object[] args)
        {
            if (sendingDisabled.Contains(group)) return;
            byte[] data = Packet(CALL, w =>
            {
                w.Write(mode); w.Write(target); w.Write(me.index); w.Write(group);
                w.Write(key); w.Write(name); w.Write(time);
                w.Write(args.Length);
                foreach (object a in args) WriteValue(w, a);
            });
            bool local = target < 0 ? (mode == (int)RPCMode.Server ? server : mode != (int)RPCMode.Others) : target == me.index;
            if (local) Dispatch(data);
            if (server) Route(data, me.index, mode, target);
            else if (client && target != me.index) Send(serverAddress, data);
        }

        // On the server: relay a call to the clients its mode or target names (never back to its sender), and keep it
        // when buffered.
        static void Route(byte[] data, int sender, int mode, int target)
        {
            if (target >= 0)
            {
                foreach (Conn c in conns) if (c.player.index == target && target != sender) Send(c.address, data);
                return;
            }
            if (mode == (int)RPCMode.Server) return;
            foreach (Conn c in conns) if (c.player.index != sender) Send(c.address, data);
            if (mode == (int)RPCMode.AllBuffered)
                buffered.Add(new Buffered { sender = sender, group = BitConverter.ToInt32(data, 14), data = data });
        }

        /// <summary>
        /// A float argument throws here, although Unity's RPCs accept float parameters.
        /// </summary>
        static void WriteValue(BinaryWriter w, object a)
        {
            if (a == null) w.Write('n');
            else if (a is string) { w.Write('s'); w.Write((string)a); }
            else if (a is bool) { w.Write('b'); w.Write((bool)a); }
            else if (a is int) { w.Write('i'); w.Write((int)a); }
            else if (a is Vector3) { var v = (Vector3)a; w.Write('v'); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
            else if (a is Quaternion) { var q = (Quaternion)a; w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
            else throw new ArgumentException("RPC argument type not supported: " + a.GetType().Name);
        }

        static object ReadValue(BinaryReader r)
        {
            switch (r.ReadChar())
            {
                case 'n': return null;
                case 's': return r.ReadString();
                case 'b': return r.ReadBoolean();
                case 'i': return r.ReadInt32();
                case 'v': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                default: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            }
        }

        static NetworkView FindView(string key)
        {
            return Object.FindObjectsOfType(typeof(NetworkView)).Cast<NetworkView>().FirstOrDefault(v => v.key == key);
        }

        // Runs a call on this peer: the [RPC] method of that name on the view's object's scripts.
        static void Dispatch(byte[] data)
        {
            var r = new BinaryReader(new MemoryStream(data, 2, data.Length - 2));
            r.ReadInt32(); r.ReadInt32();
            int sender = r.ReadInt32(), group = r.ReadInt32();
            string key = r.ReadString(), name = r.ReadString();
            double stamp = r.ReadDouble();
            var args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++) args[i] = ReadValue(r);
            if (name == INSTANTIATE) { MakeInstance(args, sender, group, stamp); return; }
            NetworkView view = FindView(key);
            if (view == null) { Debug.LogError("View RPC " + name + " called for non-existing NetworkView " + key); return; }
            var info = new NetworkMessageInfo { timestamp = stamp };
            int n = 0;
            foreach (MonoBehaviour b in view.GetComponents(typeof(MonoBehaviour)))
                foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] call = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo)
                        ? args.Concat(new object[] { info }).ToArray() : args;
                    if (ps.Length != call.Length) continue;
                    EngineHost.Invoke(b, m, call);
                    n++;
                    break;
                }
            if (n == 0) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + view.name + "'");
        }

        static void MakeInstance(object[] args, int owner, int group, double stamp)
        {
            var prefab = Resources.Load((string)args[0]) as GameObject;
            var go = (GameObject)Object.Instantiate(prefab, (Vector3)args[1], (Quaternion)args[2]);
            NetworkView[] views = go.GetComponentsInChildren<NetworkView>(true);
            for (int i = 0; i < views.Length; i++)
            {
                views[i].instKey = (string)args[3] + (i == 0 ? "" : "." + i);
                views[i].instOwner = owner;
                views[i].group = group;
            }
            var info = new NetworkMessageInfo { timestamp = stamp };
            go.BroadcastMessage("OnNetworkInstantiate", info, SendMessageOptions.DontRequireReceiver);
        }

        static void Raise(string message, object arg)
        {
            foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
                EngineHost.CallMethod(go, message, arg);
        }

        // The frame hook: connection messages, calls and observed state of the peers.
        static void Poll()
        {
            if (peer == null) return;
            SyncState();
            while (peer != null && isMessageQueueRunning && held.Count > 0) { Packet h = held[0]; held.RemoveAt(0); Handle(h); }
            for (Packet p = peer.Receive(); p != null && peer != null; p = peer != null ? peer.Receive() : null)
                if (!isMessageQueueRunning && p.data[0] == MSG && (p.data[1] == CALL || p.data[1] == STATE)) held.Add(p);
                else Handle(p);
        }

        static void Handle(Packet p)
        {
            byte id = p.data[0];
            if (id == (byte)DefaultMessageIDTypes.ID_CONNECTION_REQUEST_ACCEPTED)
            {
                serverAddress = p.systemAddress;
                Send(serverAddress, Packet(HELLO, w => w.Write(myGuid)));
            }
            else if (id == (byte)DefaultMessageIDTypes.ID_CONNECTION_ATTEMPT_FAILED || id == (byte)DefaultMessageIDTypes.ID_NO_FREE_INCOMING_CONNECTIONS)
                Stop();
            else if (id == (byte)DefaultMessageIDTypes.ID_DISCONNECTION_NOTIFICATION || id == (byte)DefaultMessageIDTypes.ID_CONNECTION_LOST)
            {
                if (client)
                {
                    Stop();
                    Raise("OnDisconnectedFromServer", null);
                    return;
                }
                Conn c = conns.FirstOrDefault(x => x.address == p.systemAddress);
                if (c == null) return;
                conns.Remove(c);
                Raise("OnPlayerDisconnected", c.player);
            }
            else if (id == MSG)
            {
                var r = new BinaryReader(new MemoryStream(p.data, 2, (int)p.length - 2));
                byte kind = p.data[1];
                if (kind == HELLO && server)
                {
                    var c = new Conn { player = new NetworkPlayer(nextPlayer++, r.ReadString()), address = p.systemAddress };
                    conns.Add(c);
                    Send(c.address, Packet(WELCOME, w => { w.Write(c.player.index); w.Write(myGuid); w.Write(time); }));
                    foreach (Buffered b in buffered) Send(c.address, b.data);
                    Raise("OnPlayerConnected", c.player);
                }
                else if (kind == WELCOME)
                {
                    me = new NetworkPlayer(r.ReadInt32(), myGuid);
                    conns.Add(new Conn { player = new NetworkPlayer(0, r.ReadString()), address = p.systemAddress });
                    timeOffset = r.ReadDouble() - clock.Elapsed.TotalSeconds;
                    client = true;
                    Raise("OnConnectedToServer", null);
                }
                else if (kind == CALL)
                {
                    int mode = r.ReadInt32(), target = r.ReadInt32(), sender = r.ReadInt32();
                    byte[] data = p.data.Take((int)p.length).ToArray();
                    if (server) Route(data, sender, mode, target);
                    if (!server || target <= 0) Dispatch(data);
                }
                else if (kind == STATE)
                {
                    if (server) foreach (Conn c in conns) if (c.address != p.systemAddress) Send(c.address, p.data.Take((int)p.length).ToArray());
                    ReadState(r);
                }
                else if (kind == DROP_PLAYER && server) { int i = r.ReadInt32(); buffered.RemoveAll(b => b.sender == i); }
                else if (kind == DROP_GROUP && server) { int g = r.ReadInt32(); buffered.RemoveAll(b => b.group == g); }
            }
        }

        // Observed scripts of this peer's own views write their state (enabled or not) sendRate times a second; the
        // other peers' copies read it back.
        static void SyncState()
        {
            foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)))
            {
                if (!v.isMine || v.observed == null || time < v.nextSend) continue;
                if (!(server ? conns.Count > 0 : client)) continue;
                v.nextSend = time + 1 / sendRate;
                var s = new NetworkView.BitStream();
                Serialize(v, s, new NetworkMessageInfo { timestamp = time });
                byte[] data = Packet(STATE, w => { w.Write(v.key); w.Write(time); w.Write(s.values.Count); foreach (object o in s.values) WriteValue(w, o); });
                if (server) foreach (Conn c in conns) Send(c.address, data);
                else Send(serverAddress, data);
            }
        }

        static void ReadState(BinaryReader r)
        {
            NetworkView v = FindView(r.ReadString());
            double stamp = r.ReadDouble();
            var s = new NetworkView.BitStream { read = 0 };
            for (int i = r.ReadInt32(); i > 0; i--) s.values.Add(ReadValue(r));
            if (v != null && v.observed != null) Serialize(v, s, new NetworkMessageInfo { timestamp = stamp });
        }

        static void Serialize(NetworkView v, NetworkView.BitStream s, NetworkMessageInfo info)
        {
            MethodInfo m = v.observed.GetType().GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(v.observed, new object[] { s, info });
        }
    }
}
