// Part of the stand-in for the XNA Framework 4: 32-bit RGBA colour (packed R in the low byte) and the named colours used.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        uint packedValue;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a)
        {
            packedValue = Pack(ClampByte(r), ClampByte(g), ClampByte(b), ClampByte(a));
        }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a)
        {
            packedValue = Pack(ToByte(r), ToByte(g), ToByte(b), ToByte(a));
        }
        public Color(Vector3 v) : this(v.X, v.Y, v.Z, 1f) { }
        public Color(Vector4 v) : this(v.X, v.Y, v.Z, v.W) { }

        Color(uint packed) { packedValue = packed; }

        static uint ClampByte(int v) { return (uint)(v < 0 ? 0 : v > 255 ? 255 : v); }
        static uint ToByte(float v) { return (uint)Math.Round(MathHelper.Clamp(v, 0f, 1f) * 255f); }
        static uint Pack(uint r, uint g, uint b, uint a) { return r | (g << 8) | (b << 16) | (a << 24); }
        static Color Rgb(uint rgb) { return new Color(((rgb >> 16) & 0xFF) | (rgb & 0xFF00) | ((rgb & 0xFF) << 16) | 0xFF000000u); }

        public byte R { get { return (byte)packedValue; } set { packedValue = (packedValue & 0xFFFFFF00u) | value; } }
        public byte G { get { return (byte)(packedValue >> 8); } set { packedValue = (packedValue & 0xFFFF00FFu) | ((uint)value << 8); } }
        public byte B { get { return (byte)(packedValue >> 16); } set { packedValue = (packedValue & 0xFF00FFFFu) | ((uint)value << 16); } }
        public byte A { get { return (byte)(packedValue >> 24); } set { packedValue = (packedValue & 0x00FFFFFFu) | ((uint)value << 24); } }
        public uint PackedValue { get { return packedValue; } set { packedValue = value; } }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        // Channel by channel, amount clamped to [0, 1].
        public static Color Lerp(Color value1, Color value2, float amount)
        {
            amount = MathHelper.Clamp(amount, 0f, 1f);
            return new Color(Pack(Mix(value1.R, value2.R, amount), Mix(value1.G, value2.G, amount),
                                  Mix(value1.B, value2.B, amount), Mix(value1.A, value2.A, amount)));
        }
        static uint Mix(byte a, byte b, float t) { return (uint)(a + (int)((b - a) * t)); }

        // Scales every channel, alpha included, truncating and clamping to 255.
        public static Color operator *(Color c, float scale)
        {
            if (scale < 0f) scale = 0f;
            return new Color(Pack(Scale(c.R, scale), Scale(c.G, scale), Scale(c.B, scale), Scale(c.A, scale)));
        }
        public static Color operator *(float scale, Color c) { return c * scale; }
        static uint Scale(byte v, float s) { float r = v * s; return r >= 255f ? 255u : (uint)r; }

        public static bool operator ==(Color a, Color b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Color a, Color b) { return a.packedValue != b.packedValue; }
        public bool Equals(Color other) { return packedValue == other.packedValue; }
        public override bool Equals(object obj) { return obj is Color && ((Color)obj).packedValue == packedValue; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }
        public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }

        public static Color AliceBlue { get { return Rgb(0xF0F8FF); } }
        public static Color Beige { get { return Rgb(0xF5F5DC); } }
        public static Color Black { get { return Rgb(0x000000); } }
        public static Color Blue { get { return Rgb(0x0000FF); } }
        public static Color Brown { get { return Rgb(0xA52A2A); } }
        public static Color CadetBlue { get { return Rgb(0x5F9EA0); } }
        public static Color Crimson { get { return Rgb(0xDC143C); } }
        public static Color DarkBlue { get { return Rgb(0x00008B); } }
        public static Color DarkGray { get { return Rgb(0xA9A9A9); } }
        public static Color DarkGreen { get { return Rgb(0x006400); } }
        public static Color DarkRed { get { return Rgb(0x8B0000); } }
        public static Color DimGray { get { return Rgb(0x696969); } }
        public static Color DodgerBlue { get { return Rgb(0x1E90FF); } }
        public static Color FloralWhite { get { return Rgb(0xFFFAF0); } }
        public static Color ForestGreen { get { return Rgb(0x228B22); } }
        public static Color Fuchsia { get { return Rgb(0xFF00FF); } }
        public static Color Gold { get { return Rgb(0xFFD700); } }
        public static Color Gray { get { return Rgb(0x808080); } }
        public static Color Green { get { return Rgb(0x008000); } }
        public static Color GreenYellow { get { return Rgb(0xADFF2F); } }
        public static Color Honeydew { get { return Rgb(0xF0FFF0); } }
        public static Color HotPink { get { return Rgb(0xFF69B4); } }
        public static Color Lavender { get { return Rgb(0xE6E6FA); } }
        public static Color LawnGreen { get { return Rgb(0x7CFC00); } }
        public static Color LightBlue { get { return Rgb(0xADD8E6); } }
        public static Color LightGray { get { return Rgb(0xD3D3D3); } }
        public static Color LightGreen { get { return Rgb(0x90EE90); } }
        public static Color LightPink { get { return Rgb(0xFFB6C1); } }
        public static Color LightSalmon { get { return Rgb(0xFFA07A); } }
        public static Color LightSkyBlue { get { return Rgb(0x87CEFA); } }
        public static Color Lime { get { return Rgb(0x00FF00); } }
        public static Color NavajoWhite { get { return Rgb(0xFFDEAD); } }
        public static Color Navy { get { return Rgb(0x000080); } }
        public static Color Orange { get { return Rgb(0xFFA500); } }
        public static Color OrangeRed { get { return Rgb(0xFF4500); } }
        public static Color PapayaWhip { get { return Rgb(0xFFEFD5); } }
        public static Color Peru { get { return Rgb(0xCD853F); } }
        public static Color Purple { get { return Rgb(0x800080); } }
        public static Color Red { get { return Rgb(0xFF0000); } }
        public static Color SaddleBrown { get { return Rgb(0x8B4513); } }
        public static Color White { get { return Rgb(0xFFFFFF); } }
        public static Color WhiteSmoke { get { return Rgb(0xF5F5F5); } }
        public static Color Yellow { get { return Rgb(0xFFFF00); } }
        public static Color YellowGreen { get { return Rgb(0x9ACD32); } }
    }
}
