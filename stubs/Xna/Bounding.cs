// Part of the stand-in for the XNA Framework 4: bounding volumes, rays and containment.
using System;

namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }

    [Serializable]
    public struct Ray : IEquatable<Ray>
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        public float? Intersects(BoundingSphere sphere) { return sphere.Intersects(this); }
        public float? Intersects(BoundingBox box) { return box.Intersects(this); }

        public static bool operator ==(Ray a, Ray b) { return a.Position == b.Position && a.Direction == b.Direction; }
        public static bool operator !=(Ray a, Ray b) { return !(a == b); }
        public bool Equals(Ray other) { return this == other; }
        public override bool Equals(object obj) { return obj is Ray && this == (Ray)obj; }
        public override int GetHashCode() { return Position.GetHashCode() ^ Direction.GetHashCode(); }
    }

    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        // Points on the faces count as contained.
        public ContainmentType Contains(Vector3 p)
        {
            bool inside = Min.X <= p.X && p.X <= Max.X && Min.Y <= p.Y && p.Y <= Max.Y && Min.Z <= p.Z && p.Z <= Max.Z;
            return inside ? ContainmentType.Contains : ContainmentType.Disjoint;
        }

        public bool Intersects(BoundingBox box)
        {
            return Max.X >= box.Min.X && Min.X <= box.Max.X && Max.Y >= box.Min.Y && Min.Y <= box.Max.Y && Max.Z >= box.Min.Z && Min.Z <= box.Max.Z;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            Vector3 closest = new Vector3(MathHelper.Clamp(sphere.Center.X, Min.X, Max.X),
                                          MathHelper.Clamp(sphere.Center.Y, Min.Y, Max.Y),
                                          MathHelper.Clamp(sphere.Center.Z, Min.Z, Max.Z));
            return Vector3.DistanceSquared(closest, sphere.Center) <= sphere.Radius * sphere.Radius;
        }

        // Slab test: distance along the ray to the first point inside the box, null when missed.
        public float? Intersects(Ray ray)
        {
            float tMin = 0f, tMax = float.MaxValue;
            if (!Slab(ray.Position.X, ray.Direction.X, Min.X, Max.X, ref tMin, ref tMax)) return null;
            if (!Slab(ray.Position.Y, ray.Direction.Y, Min.Y, Max.Y, ref tMin, ref tMax)) return null;
            if (!Slab(ray.Position.Z, ray.Direction.Z, Min.Z, Max.Z, ref tMin, ref tMax)) return null;
            return tMin;
        }

        public void Intersects(ref Ray ray, out float? result) { result = Intersects(ray); }

        public bool Intersects(BoundingFrustum frustum) { return frustum.Intersects(this); }

        static bool Slab(float origin, float dir, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(dir) < 1e-6f) return origin >= min && origin <= max;
            float inv = 1f / dir;
            float t1 = (min - origin) * inv, t2 = (max - origin) * inv;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            if (t1 > tMin) tMin = t1;
            if (t2 < tMax) tMax = t2;
            return tMin <= tMax;
        }

        public static bool operator ==(BoundingBox a, BoundingBox b) { return a.Min == b.Min && a.Max == b.Max; }
        public static bool operator !=(BoundingBox a, BoundingBox b) { return !(a == b); }
        public bool Equals(BoundingBox other) { return this == other; }
        public override bool Equals(object obj) { return obj is BoundingBox && this == (BoundingBox)obj; }
        public override int GetHashCode() { return Min.GetHashCode() ^ Max.GetHashCode(); }
    }

    [Serializable]
    public struct BoundingSphere : IEquatable<BoundingSphere>
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        // Points on the surface count as outside.
        public ContainmentType Contains(Vector3 p)
        {
            return Vector3.DistanceSquared(p, Center) < Radius * Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
        }

        // Disjoint when apart, Contains when the other lies wholly inside, else Intersects.
        public ContainmentType Contains(BoundingSphere sphere)
        {
            float d = Vector3.Distance(Center, sphere.Center);
            if (Radius + sphere.Radius < d) return ContainmentType.Disjoint;
            if (Radius - sphere.Radius < d) return ContainmentType.Intersects;
            return ContainmentType.Contains;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }

        public bool Intersects(BoundingBox box) { return box.Intersects(this); }

        // Distance along the ray to the sphere's surface (0 when the ray starts inside), null when missed.
        public float? Intersects(Ray ray)
        {
            Vector3 toCenter = Center - ray.Position;
            float c = toCenter.LengthSquared() - Radius * Radius;
            if (c < 0f) return 0f;
            float a = ray.Direction.LengthSquared();
            float b = Vector3.Dot(toCenter, ray.Direction);
            if (b < 0f) return null;
            float disc = b * b - a * c;
            if (disc < 0f) return null;
            return (b - (float)Math.Sqrt(disc)) / a;
        }

        // Moves the centre and scales the radius by the largest axis scale of the matrix.
        public BoundingSphere Transform(Matrix m)
        {
            float sx = m.M11 * m.M11 + m.M12 * m.M12 + m.M13 * m.M13;
            float sy = m.M21 * m.M21 + m.M22 * m.M22 + m.M23 * m.M23;
            float sz = m.M31 * m.M31 + m.M32 * m.M32 + m.M33 * m.M33;
            return new BoundingSphere(Vector3.Transform(Center, m), Radius * (float)Math.Sqrt(Math.Max(sx, Math.Max(sy, sz))));
        }

        public static BoundingSphere CreateMerged(BoundingSphere original, BoundingSphere additional)
        {
            Vector3 offset = additional.Center - original.Center;
            float d = offset.Length();
            if (d + additional.Radius <= original.Radius) return original;
            if (d + original.Radius <= additional.Radius) return additional;
            float radius = (d + original.Radius + additional.Radius) * 0.5f;
            return new BoundingSphere(original.Center + offset * ((radius - original.Radius) / d), radius);
        }

        public static void CreateMerged(ref BoundingSphere original, ref BoundingSphere additional, out BoundingSphere result)
        {
            result = CreateMerged(original, additional);
        }

        public static bool operator ==(BoundingSphere a, BoundingSphere b) { return a.Center == b.Center && a.Radius == b.Radius; }
        public static bool operator !=(BoundingSphere a, BoundingSphere b) { return !(a == b); }
        public bool Equals(BoundingSphere other) { return this == other; }
        public override bool Equals(object obj) { return obj is BoundingSphere && this == (BoundingSphere)obj; }
        public override int GetHashCode() { return Center.GetHashCode() ^ Radius.GetHashCode(); }
    }

    // Six planes (outward normals) taken from a view-projection matrix whose depth runs over [0, 1].
    public class BoundingFrustum
    {
        Matrix matrix;
        readonly Vector4[] planes = new Vector4[6];

        public BoundingFrustum(Matrix value) { Matrix = value; }

        public Matrix Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                Matrix m = value;
                SetPlane(0, -m.M13, -m.M23, -m.M33, -m.M43);                                      // near
                SetPlane(1, m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44);          // far
                SetPlane(2, -m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41);      // left
                SetPlane(3, m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44);          // right
                SetPlane(4, m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44);          // top
                SetPlane(5, -m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42);      // bottom
            }
        }

        void SetPlane(int i, float a, float b, float c, float d)
        {
            float l = (float)Math.Sqrt(a * a + b * b + c * c);
            planes[i] = new Vector4(a / l, b / l, c / l, d / l);
        }

        // False only when the box lies wholly outside one plane.
        public bool Intersects(BoundingBox box)
        {
            foreach (Vector4 p in planes)
            {
                float x = p.X >= 0f ? box.Min.X : box.Max.X;
                float y = p.Y >= 0f ? box.Min.Y : box.Max.Y;
                float z = p.Z >= 0f ? box.Min.Z : box.Max.Z;
                if (p.X * x + p.Y * y + p.Z * z + p.W > 0f) return false;
            }
            return true;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            foreach (Vector4 p in planes)
                if (p.X * sphere.Center.X + p.Y * sphere.Center.Y + p.Z * sphere.Center.Z + p.W > sphere.Radius) return false;
            return true;
        }
    }
}
