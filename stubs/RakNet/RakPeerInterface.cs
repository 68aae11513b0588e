// Stand-in for the RakNet networking library's peer (RakPeerInterface): a working replacement over
// UDP, bound to 127.0.0.1 unless the SocketDescriptor names an address. A thread per peer answers
// connection requests, keep-alives and disconnections; Receive also reads what has already arrived,
// hands each message to the attached plugins (RPC4) and returns the rest with the id in data[0].
// Loopback neither loses nor reorders datagrams, so messages are sent once, in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RakNet
{
    public class PluginInterface2
    {
        internal RakPeerInterface peer;
        // True when the plugin used the message up.
        internal virtual bool OnReceive(Packet p) { return false; }
    }

    public class RakPeerInterface
    {
        // The first byte of every datagram.
        const byte K_CONNECT = 1, K_ACCEPT = 2, K_REFUSE = 3, K_DATA = 4, K_BYE = 5, K_PING = 6;
        const int RetryMs = 500, Attempts = 6, PingMs = 1000, TimeoutMs = 10000;

        class Conn
        {
            public IPEndPoint ep; public SystemAddress addr; public bool incoming;
            public DateTime lastRecv = DateTime.UtcNow, lastSend = DateTime.UtcNow;
            public RakNetStatistics stats = new RakNetStatistics();
        }
        class Pending { public IPEndPoint ep; public int tries; public DateTime next; }

        readonly object gate = new object();
        readonly byte[] buf = new byte[65536];
        readonly List<Conn> conns = new List<Conn>();
        readonly List<Pending> pending = new List<Pending>();
        readonly Queue<Packet> inbox = new Queue<Packet>();
        readonly List<PluginInterface2> plugins = new List<PluginInterface2>();
        UdpClient sock;
        Thread thread;
        uint maxConnections, messageNumber;
        ushort maxIncoming;

        RakPeerInterface() { }
        public static RakPeerInterface GetInstance() { return new RakPeerInterface(); }
        public static void DestroyInstance(RakPeerInterface i) { i.Shutdown(0); }

        public StartupResult Startup(uint maxConnections, SocketDescriptor socketDescriptors, uint socketDescriptorCount)
        {
            lock (gate)
            {
                if (sock != null) return StartupResult.RAKNET_ALREADY_STARTED;
                if (socketDescriptors == null || socketDescriptorCount == 0) return StartupResult.INVALID_SOCKET_DESCRIPTORS;
                if (maxConnections == 0) return StartupResult.INVALID_MAX_CONNECTIONS;
                IPAddress ip;
                if (!IPAddress.TryParse(socketDescriptors.hostAddress == "" ? "127.0.0.1" : socketDescriptors.hostAddress, out ip))
                    return StartupResult.SOCKET_FAILED_TO_BIND;
                var s = new UdpClient(AddressFamily.InterNetwork);
                s.ExclusiveAddressUse = true;
                try { s.Client.Bind(new IPEndPoint(ip, socketDescriptors.port)); }
                catch (SocketException e)
                {
                    s.Close();
                    return e.SocketErrorCode == SocketError.AddressAlreadyInUse ? StartupResult.SOCKET_PORT_ALREADY_IN_USE : StartupResult.SOCKET_FAILED_TO_BIND;
                }
                sock = s;
                this.maxConnections = maxConnections;
                thread = new Thread(() => Loop(s)) { IsBackground = true, Name = "RakPeer" };
                thread.Start();
                return StartupResult.RAKNET_STARTED;
            }
        }

        public void SetMaximumIncomingConnections(ushort numberAllowed) { maxIncoming = numberAllowed; }

        /// <summary>
        /// passwordData and passwordDataLength are never sent, so this stub lets any connection
        /// request in; RakNet refuses one whose password differs from the one set with
        /// SetIncomingPassword, with ID_INVALID_PASSWORD.
        /// </summary>
        public ConnectionAttemptResult Connect(string host, ushort remotePort, string passwordData, int passwordDataLength)
        {
            lock (gate)
            {
                if (sock == null || string.IsNullOrEmpty(host) || remotePort == 0) return ConnectionAttemptResult.INVALID_PARAMETER;
                IPAddress ip;
                if (!IPAddress.TryParse(host, out ip))
                {
                    try { ip = Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork); }
                    catch (Exception) { ip = null; }
                    if (ip == null) return ConnectionAttemptResult.CANNOT_RESOLVE_DOMAIN_NAME;
                }
                var ep = new IPEndPoint(ip, remotePort);
                if (conns.Exists(c => c.ep.Equals(ep))) return ConnectionAttemptResult.ALREADY_CONNECTED_TO_ENDPOINT;
                if (pending.Exists(p => p.ep.Equals(ep))) return ConnectionAttemptResult.CONNECTION_ATTEMPT_ALREADY_IN_PROGRESS;
                pending.Add(new Pending { ep = ep });
                Tick();
                return ConnectionAttemptResult.CONNECTION_ATTEMPT_STARTED;
            }
        }

        // Notifies the connected peers, closes the socket and waits for the peer's thread to end (the port is free then).
        public void Shutdown(uint blockDuration)
        {
            // blockDuration is not used here: the goodbye datagrams go out once and the call does
            // not wait. RakNet can block for up to that many milliseconds so the disconnection
            // notices get delivered.
            Thread t;
            lock (gate)
            {
                if (sock == null) return;
                foreach (Conn c in conns) Raw(c, new[] { K_BYE });
                sock.Close();
                sock = null;
                conns.Clear(); pending.Clear(); inbox.Clear();
                t = thread;
            }
            t.Join(1000);
        }

        public void AttachPlugin(PluginInterface2 plugin)
        {
            lock (gate) if (!plugins.Contains(plugin)) { plugins.Add(plugin); plugin.peer = this; }
        }

        public Packet Receive()
        {
            lock (gate)
            {
                Pump();
                while (inbox.Count > 0)
                {
                    Packet p = inbox.Dequeue();
                    if (!plugins.ToArray().Any(pl => pl.OnReceive(p))) return p;
                }
                return null;
            }
        }
        /// <summary>
        /// Does nothing in this stub, because packets are ordinary objects left to the garbage
        /// collector; RakNet frees the packet here, so it must not be touched after this call.
        /// </summary>
        public void DeallocatePacket(Packet packet) { }

        // Returns a message number, or 0 when nothing was sent. broadcast: every connection but systemIdentifier.
        // There are 32 ordering channels (0-31); a message on another is not sent.
        public uint Send(byte[] data, int length, PacketPriority priority, PacketReliability reliability, char orderingChannel, SystemAddress systemIdentifier, bool broadcast)
        {
            // priority and reliability change nothing here: there is no acknowledgement or resend,
            // which RakNet does for reliable messages.
            lock (gate)
            {
                if (sock == null || length <= 0 || orderingChannel >= 32) return 0;
                var dg = new byte[length + 1];
                dg[0] = K_DATA;
                Array.Copy(data, 0, dg, 1, length);
                int sent = 0;
                foreach (Conn c in conns.Where(x => (x.addr == systemIdentifier) != broadcast).ToList())
                {
                    Raw(c, dg);
                    c.stats.messagesSent++;
                    c.stats.bytesSent += (ulong)length;
                    sent++;
                }
                return sent == 0 ? 0 : ++messageNumber;
            }
        }

        public ushort NumberOfConnections() { lock (gate) return (ushort)conns.Count; }
        public SystemAddress GetSystemAddressFromIndex(int index)
        {
            lock (gate) return index >= 0 && index < conns.Count ? conns[index].addr : RakNet.UNASSIGNED_SYSTEM_ADDRESS;
        }

        // Counts of one connection; the unassigned address sums every connection; null when not connected.
        public RakNetStatistics GetStatistics(SystemAddress systemAddress)
        {
            lock (gate)
            {
                if (sock == null) return null;
                if (systemAddress == RakNet.UNASSIGNED_SYSTEM_ADDRESS)
                {
                    var t = new RakNetStatistics();
                    conns.ForEach(c => t.Add(c.stats));
                    return t;
                }
                Conn k = conns.Find(x => x.addr == systemAddress);
                return k == null ? null : k.stats.Copy();
            }
        }

        void Loop(UdpClient s)
        {
            while (true)
            {
                try { s.Client.Poll(5000, SelectMode.SelectRead); } catch (Exception) { }
                lock (gate)
                {
                    if (sock != s) return;
                    Pump();
                    Tick();
                }
            }
        }

        void Pump()
        {
            while (sock != null && sock.Available > 0)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try { n = sock.Client.ReceiveFrom(buf, ref from); }
                catch (SocketException) { break; }
                if (n > 0) Handle(n, (IPEndPoint)from);
            }
        }

        void Handle(int n, IPEndPoint from)
        {
            Conn c = conns.Find(x => x.ep.Equals(from));
            Pending p = pending.Find(x => x.ep.Equals(from));
            if (c != null) c.lastRecv = DateTime.UtcNow;
            switch (buf[0])
            {
                case K_CONNECT:
                    if (c == null && (conns.Count(x => x.incoming) >= maxIncoming || conns.Count >= maxConnections))
                    {
                        Raw(from, new[] { K_REFUSE });
                        break;
                    }
                    if (c == null) Queue(DefaultMessageIDTypes.ID_NEW_INCOMING_CONNECTION, Add(from, true));
                    Raw(from, new[] { K_ACCEPT });
                    break;
                case K_ACCEPT:
                    if (p == null || c != null) break;
                    pending.Remove(p);
                    Queue(DefaultMessageIDTypes.ID_CONNECTION_REQUEST_ACCEPTED, Add(from, false));
                    break;
                case K_REFUSE:
                    if (p == null) break;
                    pending.Remove(p);
                    Queue(DefaultMessageIDTypes.ID_NO_FREE_INCOMING_CONNECTIONS, Addr(from));
                    break;
                case K_DATA:
                    if (c == null || n < 2) break;
                    c.stats.messagesReceived++;
                    c.stats.bytesReceived += (ulong)(n - 1);
                    var data = new byte[n - 1];
                    Array.Copy(buf, 1, data, 0, n - 1);
                    inbox.Enqueue(new Packet { data = data, length = (uint)data.Length, systemAddress = c.addr });
                    break;
                case K_BYE:
                    if (c == null) break;
                    conns.Remove(c);
                    Queue(DefaultMessageIDTypes.ID_DISCONNECTION_NOTIFICATION, c.addr);
                    break;
            }
        }

        // Resends pending connection requests, gives up after Attempts; pings idle connections, drops silent ones.
        void Tick()
        {
            DateTime now = DateTime.UtcNow;
            foreach (Pending p in pending.ToArray())
            {
                if (now < p.next) continue;
                if (p.tries++ >= Attempts)
                {
                    pending.Remove(p);
                    Queue(DefaultMessageIDTypes.ID_CONNECTION_ATTEMPT_FAILED, Addr(p.ep));
                    continue;
                }
                p.next = now.AddMilliseconds(RetryMs);
                Raw(p.ep, new[] { K_CONNECT });
            }
            foreach (Conn c in conns.ToArray())
            {
                if ((now - c.lastRecv).TotalMilliseconds > TimeoutMs)
                {
                    conns.Remove(c);
                    Queue(DefaultMessageIDTypes.ID_CONNECTION_LOST, c.addr);
                }
                else if ((now - c.lastSend).TotalMilliseconds > PingMs) Raw(c, new[] { K_PING });
            }
        }

        SystemAddress Add(IPEndPoint from, bool incoming)
        {
            conns.Add(new Conn { ep = from, addr = Addr(from), incoming = incoming });
            return Addr(from);
        }
        static SystemAddress Addr(IPEndPoint ep) { return new SystemAddress(ep.Address.ToString(), (ushort)ep.Port); }
        void Queue(DefaultMessageIDTypes id, SystemAddress from) { inbox.Enqueue(new Packet { data = new[] { (byte)id }, length = 1, systemAddress = from }); }
        void Raw(Conn c, byte[] dg) { c.lastSend = DateTime.UtcNow; Raw(c.ep, dg); }
        void Raw(IPEndPoint ep, byte[] dg)
        {
            try { sock.Client.SendTo(dg, ep); } catch (SocketException) { }
        }
    }
}
