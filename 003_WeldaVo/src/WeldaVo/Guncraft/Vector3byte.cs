/*
 * Immutable three-byte coordinate with value equality, wrapping componentwise addition and a
 * readable text form.
 */
namespace WeldaVo.Guncraft
{
	internal struct Vector3byte
	{
		internal readonly byte X;
		internal readonly byte Y;
		internal readonly byte Z;

		internal readonly static Vector3byte Zero = new Vector3byte(0, 0, 0);

		internal Vector3byte(byte x, byte y, byte z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public override bool Equals(object obj)
		{
			if (obj is Vector3byte)
			{
				Vector3byte instance = (Vector3byte)obj;
				return this.X == instance.X && this.Y == instance.Y && this.Z == instance.Z;
			}
			// Objects of any other type, null included, go to the base struct comparison.
			return base.Equals(obj);
		}

		public static bool operator ==(Vector3byte a, Vector3byte b)
		{
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}

		public static bool operator !=(Vector3byte a, Vector3byte b)
		{
			return a.X != b.X || a.Y != b.Y || a.Z != b.Z;
		}

		public static Vector3byte operator +(Vector3byte a, Vector3byte b)
		{
			// Each sum is cut to a byte in the default unchecked context, so components wrap: 200
			// + 100 gives 44.
			return new Vector3byte((byte)(a.X + b.X), (byte)(a.Y + b.Y), (byte)(a.Z + b.Z));
		}

		public override int GetHashCode()
		{
			// XOR of the components, so permutations share a hash: (1,2,3) and (3,2,1) both give
			// 0.
			return this.X ^ this.Y ^ this.Z;
		}

		public override string ToString()
		{
			return "vector3b (" + this.X + "," + this.Y + "," + this.Z + ")";
		}
	}
}
