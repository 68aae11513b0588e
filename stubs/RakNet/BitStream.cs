// Stand-in for the RakNet networking library's BitStream and RakString: byte-aligned
// serialisation (compressed strings as a 7-bit varint length then UTF-8 bytes).
using System;
using System.Collections.Generic;
using System.Text;

namespace RakNet
{
    public class RakString
    {
        internal string s = "";
        public string C_String() { return s; }
    }

    public class BitStream
    {
        List<byte> d = new List<byte>();
        int rd;

        public BitStream() { }
        public BitStream(byte[] data, uint lengthInBytes, bool copyData) { for (int i = 0; i < lengthInBytes; i++) d.Add(data[i]); }
        // The "pointer" is a handle given to an RPC4 function: reads go on from the stream it names.
        public BitStream(IntPtr cPtr, bool cMemoryOwn) { var o = (BitStream)Handles.Get(cPtr); d = o.d; rd = o.rd; }

        public byte[] GetData() { return d.ToArray(); }
        public void IgnoreBytes(uint numberOfBytes) { rd = Math.Min(d.Count, rd + (int)numberOfBytes); }
        public void Write(byte v) { d.Add(v); }
        public void Write(BitStream bs) { d.AddRange(bs.d); }

        public void WriteCompressed(string v)
        {
            byte[] b = Encoding.UTF8.GetBytes(v ?? "");
            uint n = (uint)b.Length;
            while (n >= 0x80) { d.Add((byte)(n | 0x80)); n >>= 7; }
            d.Add((byte)n);
            d.AddRange(b);
        }
        // False, with the read position kept, when the stream holds no whole string there.
        public bool ReadCompressed(RakString v)
        {
            int at = rd, n = 0, shift = 0;
            byte c;
            do
            {
                if (rd >= d.Count) { rd = at; return false; }
                c = d[rd++];
                n |= (c & 0x7f) << shift;
                shift += 7;
            } while (c >= 0x80 && shift < 35);
            if (n < 0 || rd + n > d.Count) { rd = at; return false; }
            v.s = Encoding.UTF8.GetString(d.GetRange(rd, n).ToArray());
            rd += n;
            return true;
        }
    }
}
