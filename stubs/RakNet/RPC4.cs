// Stand-in for the RakNet networking library's RPC4 plugin: Call sends the function's name and
// arguments to the other peer, whose RPC4 runs the registered function pointer with the argument
// BitStream and the Packet (both passed as IntPtr handles), or answers ID_RPC_REMOTE_ERROR.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RakNet
{
    // A pointer to void f(BitStream*, Packet*).
    public class SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void
    {
        delegate void Function(IntPtr bitStream, IntPtr packet);
        internal readonly Delegate fn;
        // Mono gives back the delegate the pointer was made from; keeping it keeps the pointer valid.
        public SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void(IntPtr cPtr, bool futureUse)
        {
            fn = Marshal.GetDelegateForFunctionPointer(cPtr, typeof(Function));
        }
    }

    public class RPC4 : PluginInterface2
    {
        readonly Dictionary<string, SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void> functions =
            new Dictionary<string, SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void>();

        public static RPC4 GetInstance() { return new RPC4(); }
        public static void DestroyInstance(RPC4 i) { i.functions.Clear(); }

        public bool RegisterFunction(string uniqueID, SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void functionPointer)
        {
            if (functions.ContainsKey(uniqueID)) return false;
            functions[uniqueID] = functionPointer;
            return true;
        }

        public void Call(string uniqueID, BitStream bitStream, PacketPriority priority, PacketReliability reliability, char orderingChannel, SystemAddress systemIdentifier, bool broadcast)
        {
            if (peer == null) return;
            var bs = new BitStream();
            bs.Write((byte)DefaultMessageIDTypes.ID_RPC_PLUGIN);
            bs.WriteCompressed(uniqueID);
            bs.Write(bitStream);
            byte[] data = bs.GetData();
            peer.Send(data, data.Length, priority, reliability, orderingChannel, systemIdentifier, broadcast);
        }

        internal override bool OnReceive(Packet p)
        {
            if (p.data[0] != (byte)DefaultMessageIDTypes.ID_RPC_PLUGIN) return false;
            var bs = new BitStream(p.data, p.length, false);
            bs.IgnoreBytes(1);
            var name = new RakString();
            bs.ReadCompressed(name);
            SWIGTYPE_p_f_p_RakNet__BitStream_p_RakNet__Packet__void f;
            if (!functions.TryGetValue(name.C_String(), out f))
            {
                byte[] error = { (byte)DefaultMessageIDTypes.ID_RPC_REMOTE_ERROR, (byte)RPCErrorCodes.RPC_ERROR_FUNCTION_NOT_REGISTERED };
                peer.Send(error, error.Length, PacketPriority.HIGH_PRIORITY, PacketReliability.RELIABLE_ORDERED, (char)0, p.systemAddress, false);
                return true;
            }
            GCHandle hb = GCHandle.Alloc(bs), hp = GCHandle.Alloc(p);
            try { f.fn.DynamicInvoke(GCHandle.ToIntPtr(hb), GCHandle.ToIntPtr(hp)); }
            finally { hb.Free(); hp.Free(); }
            return true;
        }
    }
}
