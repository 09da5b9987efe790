// Part of the stand-in for the XNA Framework 4: 4x4 matrix (row vectors, right-handed, M11..M44).
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); } }

        public Vector3 Right { get { return new Vector3(M11, M12, M13); } set { M11 = value.X; M12 = value.Y; M13 = value.Z; } }
        public Vector3 Left { get { return -Right; } set { Right = -value; } }
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
        public Vector3 Backward { get { return new Vector3(M31, M32, M33); } set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } set { M41 = value.X; M42 = value.Y; M43 = value.Z; } }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            Matrix m = Identity; m.M41 = x; m.M42 = y; m.M43 = z; return m;
        }
        public static Matrix CreateTranslation(Vector3 p) { return CreateTranslation(p.X, p.Y, p.Z); }

        public static Matrix CreateScale(float x, float y, float z)
        {
            Matrix m = Identity; m.M11 = x; m.M22 = y; m.M33 = z; return m;
        }
        public static Matrix CreateScale(float s) { return CreateScale(s, s, s); }
        public static Matrix CreateScale(Vector3 s) { return CreateScale(s.X, s.Y, s.Z); }

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity; m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c; return m;
        }
        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity; m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c; return m;
        }
        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity; m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c; return m;
        }

        // Rotation by angle (radians) about a unit axis.
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X, y = axis.Y, z = axis.Z;
            float s = (float)Math.Sin(angle), c = (float)Math.Cos(angle);
            float xx = x * x, yy = y * y, zz = z * z, xy = x * y, xz = x * z, yz = y * z;
            Matrix m = Identity;
            m.M11 = xx + c * (1f - xx); m.M12 = xy - c * xy + s * z; m.M13 = xz - c * xz - s * y;
            m.M21 = xy - c * xy - s * z; m.M22 = yy + c * (1f - yy); m.M23 = yz - c * yz + s * x;
            m.M31 = xz - c * xz + s * y; m.M32 = yz - c * yz - s * x; m.M33 = zz + c * (1f - zz);
            return m;
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, zw = q.Z * q.W, xz = q.X * q.Z, yw = q.Y * q.W, yz = q.Y * q.Z, xw = q.X * q.W;
            Matrix m = Identity;
            m.M11 = 1f - 2f * (yy + zz); m.M12 = 2f * (xy + zw); m.M13 = 2f * (xz - yw);
            m.M21 = 2f * (xy - zw); m.M22 = 1f - 2f * (zz + xx); m.M23 = 2f * (yz + xw);
            m.M31 = 2f * (xz + yw); m.M32 = 2f * (yz - xw); m.M33 = 1f - 2f * (yy + xx);
            return m;
        }

        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return CreateFromQuaternion(Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(-forward);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            Matrix m = Identity;
            m.Right = x; m.Up = y; m.Backward = z; m.Translation = position;
            return m;
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0f, x.Y, y.Y, z.Y, 0f, x.Z, y.Z, z.Z, 0f,
                              -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1f);
        }

        // Depth maps to [0, 1] as in Direct3D.
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= Math.PI || nearPlaneDistance <= 0f || farPlaneDistance <= 0f || nearPlaneDistance >= farPlaneDistance)
                throw new ArgumentOutOfRangeException("fieldOfView");
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            m.M34 = -1f;
            m.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return m;
        }

        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            Matrix m = Identity;
            m.M11 = 2f / width; m.M22 = 2f / height;
            m.M33 = 1f / (zNearPlane - zFarPlane);
            m.M43 = zNearPlane / (zNearPlane - zFarPlane);
            return m;
        }

        // Billboard that turns about rotateAxis to face the camera as far as the axis allows.
        public static Matrix CreateConstrainedBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 rotateAxis,
                                                        Vector3? cameraForwardVector, Vector3? objectForwardVector)
        {
            const float parallel = 0.9982547f; // cos(3.4 degrees)
            Vector3 toObject = objectPosition - cameraPosition;
            float len2 = toObject.LengthSquared();
            toObject = len2 < 0.0001f ? (cameraForwardVector.HasValue ? -cameraForwardVector.Value : Vector3.Forward)
                                      : toObject / (float)Math.Sqrt(len2);
            Vector3 right, forward;
            if (Math.Abs(Vector3.Dot(rotateAxis, toObject)) > parallel)
            {
                forward = objectForwardVector.HasValue ? objectForwardVector.Value : Vector3.Forward;
                if (Math.Abs(Vector3.Dot(rotateAxis, forward)) > parallel)
                    forward = Math.Abs(Vector3.Dot(rotateAxis, Vector3.Forward)) > parallel ? Vector3.Right : Vector3.Forward;
                right = Vector3.Normalize(Vector3.Cross(rotateAxis, forward));
            }
            else
            {
                right = Vector3.Normalize(Vector3.Cross(rotateAxis, toObject));
            }
            forward = Vector3.Normalize(Vector3.Cross(right, rotateAxis));
            Matrix m = Identity;
            m.Right = right; m.Up = rotateAxis; m.Backward = forward; m.Translation = objectPosition;
            return m;
        }

        public static Matrix Transpose(Matrix m)
        {
            return new Matrix(m.M11, m.M21, m.M31, m.M41, m.M12, m.M22, m.M32, m.M42,
                              m.M13, m.M23, m.M33, m.M43, m.M14, m.M24, m.M34, m.M44);
        }

        public static Matrix Invert(Matrix m)
        {
            float a = m.M11, b = m.M12, c = m.M13, d = m.M14;
            float e = m.M21, f = m.M22, g = m.M23, h = m.M24;
            float i = m.M31, j = m.M32, k = m.M33, l = m.M34;
            float mm = m.M41, n = m.M42, o = m.M43, p = m.M44;
            float kp_lo = k * p - l * o, jp_ln = j * p - l * n, jo_kn = j * o - k * n;
            float ip_lm = i * p - l * mm, io_km = i * o - k * mm, in_jm = i * n - j * mm;
            float c11 = f * kp_lo - g * jp_ln + h * jo_kn;
            float c12 = -(e * kp_lo - g * ip_lm + h * io_km);
            float c13 = e * jp_ln - f * ip_lm + h * in_jm;
            float c14 = -(e * jo_kn - f * io_km + g * in_jm);
            float det = a * c11 + b * c12 + c * c13 + d * c14;
            float inv = 1f / det;
            float gp_ho = g * p - h * o, fp_hn = f * p - h * n, fo_gn = f * o - g * n;
            float ep_hm = e * p - h * mm, eo_gm = e * o - g * mm, en_fm = e * n - f * mm;
            float gl_hk = g * l - h * k, fl_hj = f * l - h * j, fk_gj = f * k - g * j;
            float el_hi = e * l - h * i, ek_gi = e * k - g * i, ej_fi = e * j - f * i;
            Matrix r;
            r.M11 = c11 * inv;
            r.M21 = c12 * inv;
            r.M31 = c13 * inv;
            r.M41 = c14 * inv;
            r.M12 = -(b * kp_lo - c * jp_ln + d * jo_kn) * inv;
            r.M22 = (a * kp_lo - c * ip_lm + d * io_km) * inv;
            r.M32 = -(a * jp_ln - b * ip_lm + d * in_jm) * inv;
            r.M42 = (a * jo_kn - b * io_km + c * in_jm) * inv;
            r.M13 = (b * gp_ho - c * fp_hn + d * fo_gn) * inv;
            r.M23 = -(a * gp_ho - c * ep_hm + d * eo_gm) * inv;
            r.M33 = (a * fp_hn - b * ep_hm + d * en_fm) * inv;
            r.M43 = -(a * fo_gn - b * eo_gm + c * en_fm) * inv;
            r.M14 = -(b * gl_hk - c * fl_hj + d * fk_gj) * inv;
            r.M24 = (a * gl_hk - c * el_hi + d * ek_gi) * inv;
            r.M34 = -(a * fl_hj - b * el_hi + d * ej_fi) * inv;
            r.M44 = (a * fk_gj - b * ek_gi + c * ej_fi) * inv;
            return r;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r;
            r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return r;
        }

        public static bool operator ==(Matrix a, Matrix b)
        {
            return a.M11 == b.M11 && a.M12 == b.M12 && a.M13 == b.M13 && a.M14 == b.M14 &&
                   a.M21 == b.M21 && a.M22 == b.M22 && a.M23 == b.M23 && a.M24 == b.M24 &&
                   a.M31 == b.M31 && a.M32 == b.M32 && a.M33 == b.M33 && a.M34 == b.M34 &&
                   a.M41 == b.M41 && a.M42 == b.M42 && a.M43 == b.M43 && a.M44 == b.M44;
        }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }

        public bool Equals(Matrix other) { return this == other; }
        public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
        public override int GetHashCode() { return Right.GetHashCode() ^ Up.GetHashCode() ^ Backward.GetHashCode() ^ Translation.GetHashCode(); }
    }
}
