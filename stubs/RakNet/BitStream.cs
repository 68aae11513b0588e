// Stand-in for the RakNet networking library's BitStream and RakString: byte-aligned
// serialisation (little-endian values; strings as a length then UTF-8 bytes).
using System;
using System.Collections.Generic;
using System.Text;

namespace RakNet
{
    public class RakString
    {
        internal string s = "";
        public RakString() { }
        public RakString(string s) { this.s = s ?? ""; }
        public string C_String() { return s; }
        public uint GetLength() { return (uint)s.Length; }
        public override string ToString() { return s; }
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
        public uint GetNumberOfBytesUsed() { return (uint)d.Count; }
        public uint GetNumberOfBitsUsed() { return (uint)d.Count * 8; }
        public uint GetNumberOfUnreadBits() { return (uint)(d.Count - rd) * 8; }
        public void Reset() { d.Clear(); rd = 0; }
        public void ResetReadPointer() { rd = 0; }
        public void IgnoreBytes(uint numberOfBytes) { rd = Math.Min(d.Count, rd + (int)numberOfBytes); }

        byte[] Take(int n)
        {
            if (n < 0 || rd + n > d.Count) return null;
            byte[] r = d.GetRange(rd, n).ToArray();
            rd += n;
            return r;
        }

        public void Write(bool v) { d.Add((byte)(v ? 1 : 0)); }
        public void Write(byte v) { d.Add(v); }
        public void Write(short v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(ushort v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(int v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(uint v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(long v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(float v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(double v) { d.AddRange(BitConverter.GetBytes(v)); }
        public void Write(byte[] input, uint numberOfBytes) { for (int i = 0; i < numberOfBytes; i++) d.Add(input[i]); }
        public void Write(BitStream bs) { d.AddRange(bs.d); }
        public void Write(string v) { byte[] b = Encoding.UTF8.GetBytes(v ?? ""); Write((ushort)b.Length); d.AddRange(b); }
        public void Write(RakString v) { Write(v.s); }

        public bool Read(out bool v) { byte[] b = Take(1); v = b != null && b[0] != 0; return b != null; }
        public bool Read(out byte v) { byte[] b = Take(1); v = b == null ? (byte)0 : b[0]; return b != null; }
        public bool Read(out short v) { byte[] b = Take(2); v = b == null ? (short)0 : BitConverter.ToInt16(b, 0); return b != null; }
        public bool Read(out ushort v) { byte[] b = Take(2); v = b == null ? (ushort)0 : BitConverter.ToUInt16(b, 0); return b != null; }
        public bool Read(out int v) { byte[] b = Take(4); v = b == null ? 0 : BitConverter.ToInt32(b, 0); return b != null; }
        public bool Read(out uint v) { byte[] b = Take(4); v = b == null ? 0 : BitConverter.ToUInt32(b, 0); return b != null; }
        public bool Read(out long v) { byte[] b = Take(8); v = b == null ? 0 : BitConverter.ToInt64(b, 0); return b != null; }
        public bool Read(out float v) { byte[] b = Take(4); v = b == null ? 0 : BitConverter.ToSingle(b, 0); return b != null; }
        public bool Read(out double v) { byte[] b = Take(8); v = b == null ? 0 : BitConverter.ToDouble(b, 0); return b != null; }
        public bool Read(byte[] output, uint numberOfBytes) { byte[] b = Take((int)numberOfBytes); if (b != null) Array.Copy(b, output, b.Length); return b != null; }
        public bool Read(out string v)
        {
            ushort n; int at = rd;
            byte[] b = Read(out n) ? Take(n) : null;
            if (b == null) rd = at;
            v = b == null ? "" : Encoding.UTF8.GetString(b);
            return b != null;
        }
        public bool Read(RakString v) { string s; bool ok = Read(out s); v.s = s; return ok; }

        // Compressed strings: the length as a 7-bit varint, then UTF-8 bytes.
        public void WriteCompressed(string v)
        {
            byte[] b = Encoding.UTF8.GetBytes(v ?? "");
            uint n = (uint)b.Length;
            while (n >= 0x80) { d.Add((byte)(n | 0x80)); n >>= 7; }
            d.Add((byte)n);
            d.AddRange(b);
        }
        public void WriteCompressed(RakString v) { WriteCompressed(v.s); }
        public bool ReadCompressed(RakString v)
        {
            int at = rd, n = 0, shift = 0;
            byte[] c;
            do { c = Take(1); if (c != null) n |= (c[0] & 0x7f) << shift; shift += 7; } while (c != null && c[0] >= 0x80 && shift < 35);
            byte[] b = c == null ? null : Take(n);
            if (b == null) { rd = at; return false; }
            v.s = Encoding.UTF8.GetString(b);
            return true;
        }
    }
}
