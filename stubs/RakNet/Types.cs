// Stand-in for the RakNet networking library's value types, message ids and statistics
// (a working replacement over UDP on 127.0.0.1; the ids' numbers are this stand-in's own).
using System;
using System.Text;

namespace RakNet
{
    public enum StartupResult { RAKNET_STARTED, RAKNET_ALREADY_STARTED, INVALID_SOCKET_DESCRIPTORS, INVALID_MAX_CONNECTIONS, SOCKET_PORT_ALREADY_IN_USE, SOCKET_FAILED_TO_BIND }

    public enum ConnectionAttemptResult { CONNECTION_ATTEMPT_STARTED, INVALID_PARAMETER, CANNOT_RESOLVE_DOMAIN_NAME, ALREADY_CONNECTED_TO_ENDPOINT, CONNECTION_ATTEMPT_ALREADY_IN_PROGRESS, SECURITY_INITIALIZATION_FAILED }

    public enum PacketPriority { HIGH_PRIORITY }

    public enum PacketReliability { RELIABLE_ORDERED }

    public enum DefaultMessageIDTypes : byte
    {
        ID_CONNECTION_REQUEST_ACCEPTED = 16, ID_CONNECTION_ATTEMPT_FAILED, ID_NEW_INCOMING_CONNECTION,
        ID_NO_FREE_INCOMING_CONNECTIONS, ID_DISCONNECTION_NOTIFICATION, ID_CONNECTION_LOST,
        ID_RPC_PLUGIN = 80, ID_RPC_REMOTE_ERROR,
        ID_USER_PACKET_ENUM = 128
    }

    // The message id type; ServerClientTest2 names the RPC error through it.
    public static class MessageID
    {
        public const DefaultMessageIDTypes ID_RPC_REMOTE_ERROR = DefaultMessageIDTypes.ID_RPC_REMOTE_ERROR;
    }

    public enum RPCErrorCodes : byte { RPC_ERROR_FUNCTION_NOT_REGISTERED }

    public class SocketDescriptor
    {
        public ushort port;
        public string hostAddress = "";
        public SocketDescriptor() { }
        public SocketDescriptor(ushort port, string hostAddress) { this.port = port; this.hostAddress = hostAddress ?? ""; }
    }

    public class SystemAddress
    {
        internal string ip = "255.255.255.255";
        internal ushort port = 65535;
        public SystemAddress() { }
        public SystemAddress(string ip, ushort port) { this.ip = ip; this.port = port; }
        public override string ToString() { return ip + "|" + port; }
        public override bool Equals(object o) { var a = o as SystemAddress; return a != null && a.ip == ip && a.port == port; }
        public override int GetHashCode() { return ip.GetHashCode() ^ port; }
        public static bool operator ==(SystemAddress a, SystemAddress b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(SystemAddress a, SystemAddress b) { return !(a == b); }
    }

    // A received message: data[0] is the message id.
    public class Packet
    {
        public byte[] data;
        public uint length;
        public SystemAddress systemAddress = RakNet.UNASSIGNED_SYSTEM_ADDRESS;
        public Packet() { }
        // The "pointer" is a handle given to an RPC4 function; the packet it names is read back.
        public Packet(IntPtr cPtr, bool cMemoryOwn)
        {
            var o = (Packet)Handles.Get(cPtr);
            data = o.data; length = o.length; systemAddress = o.systemAddress;
        }
    }

    public class RakNetStatistics
    {
        public ulong messagesSent, messagesReceived, bytesSent, bytesReceived;
        public DateTime connectionStartTime = DateTime.UtcNow;
        internal RakNetStatistics Copy() { return (RakNetStatistics)MemberwiseClone(); }
        internal void Add(RakNetStatistics s) { messagesSent += s.messagesSent; messagesReceived += s.messagesReceived; bytesSent += s.bytesSent; bytesReceived += s.bytesReceived; }
    }

    public static class RakNet
    {
        public static readonly SystemAddress UNASSIGNED_SYSTEM_ADDRESS = new SystemAddress();

        // Writes the counts as text; verbosity 2 and up adds the connection time. No statistics: empty text.
        public static void StatisticsToString(RakNetStatistics s, ref string buffer, int verbosityLevel)
        {
            if (s == null) { buffer = ""; return; }
            var sb = new StringBuilder();
            sb.Append("Messages sent: ").Append(s.messagesSent).Append('\n');
            sb.Append("Bytes sent: ").Append(s.bytesSent).Append('\n');
            sb.Append("Messages received: ").Append(s.messagesReceived).Append('\n');
            sb.Append("Bytes received: ").Append(s.bytesReceived).Append('\n');
            if (verbosityLevel >= 2)
                sb.Append("Connection time (s): ").Append((int)(DateTime.UtcNow - s.connectionStartTime).TotalSeconds).Append('\n');
            buffer = sb.ToString();
        }
    }

    // Objects handed to RPC functions as IntPtr "pointers" (GCHandles).
    internal static class Handles
    {
        internal static object Get(IntPtr p) { return System.Runtime.InteropServices.GCHandle.FromIntPtr(p).Target; }
    }
}
