/*
 * Block coordinate in the world (or a chunk index) as three unsigned ints, with value equality
 * for use as a dictionary key. The Vector3 constructor truncates each component toward zero.
 */
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft
{
	internal struct Vector3uint
	{
		internal readonly uint X;
		internal readonly uint Y;
		internal readonly uint Z;

		internal Vector3uint(uint x, uint y, uint z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		internal Vector3uint(Vector3 position)
		{
			this.X = (uint)position.X;
			this.Y = (uint)position.Y;
			this.Z = (uint)position.Z;
		}

		internal Vector3 asVector3()
		{
			return new Vector3(this.X, this.Y, this.Z);
		}

		public override bool Equals(object obj)
		{
			return obj is Vector3uint && this == (Vector3uint)obj;
		}

		public static bool operator ==(Vector3uint a, Vector3uint b)
		{
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}

		public static bool operator !=(Vector3uint a, Vector3uint b)
		{
			return !(a == b);
		}

		public override int GetHashCode()
		{
			return (int)(this.X * 73856093u ^ this.Y * 19349663u ^ this.Z * 83492791u);
		}

		public override string ToString()
		{
			return "vector3ui (" + this.X + "," + this.Y + "," + this.Z + ")";
		}
	}
}
