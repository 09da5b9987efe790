// Part of the stand-in for the XNA Framework 4: IEEE 754 half-precision float packed in 16 bits.
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    [Serializable]
    public struct HalfSingle : IEquatable<HalfSingle>
    {
        ushort packedValue;

        public HalfSingle(float value) { packedValue = Pack(value); }

        public ushort PackedValue { get { return packedValue; } set { packedValue = value; } }

        public float ToSingle() { return Unpack(packedValue); }

        // Round to nearest, ties to even; overflow gives infinity, tiny values give subnormals or zero.
        static ushort Pack(float value)
        {
            uint bits = (uint)BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
            uint sign = (bits >> 16) & 0x8000u;
            int exp = (int)((bits >> 23) & 0xFF);
            uint mant = bits & 0x7FFFFFu;
            if (exp == 0xFF)
                return (ushort)(sign | 0x7C00u | (mant != 0 ? 0x200u | (mant >> 13) : 0u));
            int e = exp - 127 + 15;
            if (e >= 0x1F)
                return (ushort)(sign | 0x7C00u);
            if (e <= 0)
            {
                if (e < -10)
                    return (ushort)sign;
                mant |= 0x800000u;
                int shift = 14 - e;
                uint half = mant >> shift;
                uint rest = mant & ((1u << shift) - 1);
                uint mid = 1u << (shift - 1);
                if (rest > mid || (rest == mid && (half & 1u) != 0))
                    half++;
                return (ushort)(sign | half);
            }
            uint result = ((uint)e << 10) | (mant >> 13);
            uint low = mant & 0x1FFFu;
            if (low > 0x1000u || (low == 0x1000u && (result & 1u) != 0))
                result++;
            return (ushort)(sign | result);
        }

        static float Unpack(ushort h)
        {
            uint sign = (uint)(h & 0x8000) << 16;
            int exp = (h >> 10) & 0x1F;
            uint mant = (uint)(h & 0x3FF);
            uint bits;
            if (exp == 0x1F)
                bits = sign | 0x7F800000u | (mant << 13);
            else if (exp == 0)
            {
                if (mant == 0)
                    bits = sign;
                else
                {
                    exp = 1;
                    while ((mant & 0x400u) == 0) { mant <<= 1; exp--; }
                    bits = sign | ((uint)(exp - 15 + 127) << 23) | ((mant & 0x3FFu) << 13);
                }
            }
            else
                bits = sign | ((uint)(exp - 15 + 127) << 23) | (mant << 13);
            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }

        public static bool operator ==(HalfSingle a, HalfSingle b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(HalfSingle a, HalfSingle b) { return a.packedValue != b.packedValue; }
        public bool Equals(HalfSingle other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is HalfSingle && ((HalfSingle)obj).packedValue == packedValue; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
        public override string ToString() { return ToSingle().ToString(); }
    }
}
