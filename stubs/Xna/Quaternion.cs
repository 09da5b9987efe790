// Part of the stand-in for the XNA Framework 4: rotation quaternion.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Quaternion Identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W); }
        public void Normalize() { float f = 1f / Length(); X *= f; Y *= f; Z *= f; W *= f; }
        public static Quaternion Normalize(Quaternion q) { q.Normalize(); return q; }
        public static float Dot(Quaternion a, Quaternion b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }

        // Roll about Z, then pitch about X, then yaw about Y.
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            float sr = (float)Math.Sin(roll * 0.5f), cr = (float)Math.Cos(roll * 0.5f);
            float sp = (float)Math.Sin(pitch * 0.5f), cp = (float)Math.Cos(pitch * 0.5f);
            float sy = (float)Math.Sin(yaw * 0.5f), cy = (float)Math.Cos(yaw * 0.5f);
            return new Quaternion(cy * sp * cr + sy * cp * sr,
                                  sy * cp * cr - cy * sp * sr,
                                  cy * cp * sr - sy * sp * cr,
                                  cy * cp * cr + sy * sp * sr);
        }


        public static Quaternion CreateFromRotationMatrix(Matrix m)
        {
            float trace = m.M11 + m.M22 + m.M33;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f);
                q.W = s * 0.5f; s = 0.5f / s;
                q.X = (m.M23 - m.M32) * s; q.Y = (m.M31 - m.M13) * s; q.Z = (m.M12 - m.M21) * s;
            }
            else if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33);
                q.X = s * 0.5f; s = 0.5f / s;
                q.Y = (m.M12 + m.M21) * s; q.Z = (m.M13 + m.M31) * s; q.W = (m.M23 - m.M32) * s;
            }
            else if (m.M22 > m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33);
                q.Y = s * 0.5f; s = 0.5f / s;
                q.X = (m.M21 + m.M12) * s; q.Z = (m.M32 + m.M23) * s; q.W = (m.M31 - m.M13) * s;
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22);
                q.Z = s * 0.5f; s = 0.5f / s;
                q.X = (m.M31 + m.M13) * s; q.Y = (m.M32 + m.M23) * s; q.W = (m.M12 - m.M21) * s;
            }
            return q;
        }

        // Spherical interpolation along the shorter arc.
        public static Quaternion Slerp(Quaternion a, Quaternion b, float amount)
        {
            float cos = Dot(a, b);
            bool flip = cos < 0f;
            if (flip) cos = -cos;
            float wa, wb;
            if (cos > 0.999999f)
            {
                wa = 1f - amount;
                wb = flip ? -amount : amount;
            }
            else
            {
                float angle = (float)Math.Acos(cos);
                float inv = (float)(1.0 / Math.Sin(angle));
                wa = (float)Math.Sin((1f - amount) * angle) * inv;
                wb = flip ? (float)-Math.Sin(amount * angle) * inv : (float)Math.Sin(amount * angle) * inv;
            }
            return new Quaternion(wa * a.X + wb * b.X, wa * a.Y + wb * b.Y, wa * a.Z + wb * b.Z, wa * a.W + wb * b.W);
        }

        // Linear interpolation along the shorter arc, normalised.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float amount)
        {
            float wa = 1f - amount;
            float wb = Dot(a, b) >= 0f ? amount : -amount;
            return Normalize(new Quaternion(wa * a.X + wb * b.X, wa * a.Y + wb * b.Y, wa * a.Z + wb * b.Z, wa * a.W + wb * b.W));
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other) { return this == other; }
        public override bool Equals(object obj) { return obj is Quaternion && this == (Quaternion)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919) ^ (W.GetHashCode() * 31); }
    }
}
