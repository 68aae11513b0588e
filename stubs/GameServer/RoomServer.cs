// Stand-in for the game's room server (the online rooms KRacerClient joins), on 127.0.0.1 over the RakNet
// replacement. It keeps the logged-in players and the rooms with their members in join order; the first member hosts,
// and when the host leaves the next member is told it hosts now ("host"). Text messages: a player sends
// "login|userId", "create|", "join|roomId", "leave|", "hostinfo|text", "bcast|msg" (to every member of its room,
// itself too) and "send|userId|msg" (to one member); the server answers "login|", "lounge|roomId<hostinfo>/...",
// "created|", "joined|", "joinfailed|", "playerjoined|" (to the other members), "host|" and "msg|msg".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using RakNet;

namespace GameServer
{
    public static class RoomServer
    {
        class Member { public SystemAddress address; public string userId = ""; public Room room; }
        class Room { public string id, info = ""; public List<Member> members = new List<Member>(); }

        static RakPeerInterface peer;
        static Thread thread;
        static volatile bool running;
        static readonly List<Member> players = new List<Member>();
        static readonly List<Room> rooms = new List<Room>();
        static int nextRoom = 1;

        public static void Start(int port)
        {
            peer = RakPeerInterface.GetInstance();
            if (peer.Startup(64, new SocketDescriptor((ushort)port, "127.0.0.1"), 1) != StartupResult.RAKNET_STARTED)
                throw new InvalidOperationException("room server: port " + port + " is taken");
            peer.SetMaximumIncomingConnections(64);
            running = true;
            thread = new Thread(Loop) { IsBackground = true, Name = "RoomServer" };
            thread.Start();
        }

        public static void Stop()
        {
            running = false;
            if (thread != null) thread.Join();
            if (peer != null) RakPeerInterface.DestroyInstance(peer);
            peer = null;
            players.Clear();
            rooms.Clear();
        }

        static void Loop()
        {
            while (running)
            {
                for (Packet p = peer.Receive(); p != null; p = peer.Receive()) Handle(p);
                Thread.Sleep(1);
            }
        }

        static void Send(Member m, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            var data = new byte[body.Length + 1];
            data[0] = (byte)DefaultMessageIDTypes.ID_USER_PACKET_ENUM;
            Array.Copy(body, 0, data, 1, body.Length);
            peer.Send(data, data.Length, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, m.address, false);
        }

        static void Handle(Packet p)
        {
            Member m = players.FirstOrDefault(x => x.address == p.systemAddress);
            byte id = p.data[0];
            if (id == (byte)DefaultMessageIDTypes.ID_DISCONNECTION_NOTIFICATION || id == (byte)DefaultMessageIDTypes.ID_CONNECTION_LOST)
            {
                if (m == null) return;
                Leave(m);
                players.Remove(m);
                return;
            }
            if (id != (byte)DefaultMessageIDTypes.ID_USER_PACKET_ENUM) return;
            string[] msg = Encoding.UTF8.GetString(p.data, 1, (int)p.length - 1).Split(new[] { '|' }, 2);
            string arg = msg.Length > 1 ? msg[1] : "";
            if (msg[0] == "login")
            {
                if (m == null) players.Add(m = new Member { address = p.systemAddress });
                m.userId = arg;
                Send(m, "login|");
                Send(m, "lounge|" + LoungeList());
            }
            else if (m == null) return;
            else if (msg[0] == "create")
            {
                Leave(m);
                var room = new Room { id = "R" + nextRoom++ };
                rooms.Add(room);
                room.members.Add(m);
                m.room = room;
                Send(m, "created|");
                Lounge();
            }
            else if (msg[0] == "join")
            {
                Room room = rooms.FirstOrDefault(r => r.id == arg);
                if (room == null) { Send(m, "joinfailed|"); return; }
                Leave(m);
                room.members.Add(m);
                m.room = room;
                Send(m, "joined|");
                foreach (Member o in room.members) if (o != m) Send(o, "playerjoined|");
            }
            else if (msg[0] == "leave") Leave(m);
            else if (msg[0] == "hostinfo" && m.room != null && m.room.members[0] == m) { m.room.info = arg; Lounge(); }
            else if (msg[0] == "bcast" && m.room != null) foreach (Member o in m.room.members.ToList()) Send(o, "msg|" + arg);
            else if (msg[0] == "send" && m.room != null)
            {
                string[] a = arg.Split(new[] { '|' }, 2);
                foreach (Member o in m.room.members.Where(o => o.userId == a[0]).ToList()) Send(o, "msg|" + a[1]);
            }
        }

        // The member leaves its room; an empty room closes, and a room whose host left is hosted by the next member.
        static void Leave(Member m)
        {
            Room room = m.room;
            if (room == null) return;
            m.room = null;
            bool wasHost = room.members[0] == m;
            room.members.Remove(m);
            if (room.members.Count == 0) rooms.Remove(room);
            else if (wasHost) Send(room.members[0], "host|");
            Lounge();
        }

        static string LoungeList() { return string.Join("/", rooms.Select(r => r.id + r.info).ToArray()); }

        // Players in the lounge (in no room) get the room list.
        static void Lounge()
        {
            string list = LoungeList();
            foreach (Member o in players.Where(x => x.room == null).ToList()) Send(o, "lounge|" + list);
        }
    }
}
