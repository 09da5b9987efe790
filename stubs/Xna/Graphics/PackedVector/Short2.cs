// Part of the stand-in for the XNA Framework 4: two signed 16-bit integers packed in 32 bits (X low, Y high).
using System;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    [Serializable]
    public struct Short2 : IEquatable<Short2>
    {
        uint packedValue;

        public Short2(float x, float y) { packedValue = Pack(x) | (Pack(y) << 16); }

        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }

        // Rounded to nearest and clamped to the short range.
        static uint Pack(float value)
        {
            float v = (float)Math.Round(MathHelper.Clamp(value, short.MinValue, short.MaxValue));
            return (uint)(ushort)(short)v;
        }

        public static bool operator ==(Short2 a, Short2 b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Short2 a, Short2 b) { return a.packedValue != b.packedValue; }
        public bool Equals(Short2 other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Short2 && ((Short2)obj).packedValue == packedValue; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
    }
}
