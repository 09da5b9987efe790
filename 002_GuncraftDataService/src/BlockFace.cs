using System;
using Microsoft.Xna.Framework;

/// <summary>
/// A signed whole-block offset or size (X, Y, Z), used for brush shapes, prefab offsets and path steps.
/// </summary>
internal struct BlockFace : IEquatable<BlockFace>
{
	internal readonly int X;
	internal readonly int Y;
	internal readonly int Z;

	internal static readonly BlockFace Zero = new BlockFace(0, 0, 0);
	internal static readonly BlockFace One = new BlockFace(1, 1, 1);
	internal static readonly BlockFace Up = new BlockFace(0, 1, 0);

	// Single-block shape, as placement callers pass it.
	internal static readonly BlockFace None = One;
	internal static readonly BlockFace Normal = One;
	internal static readonly BlockFace Top = One;

	internal BlockFace(int x, int y, int z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	internal Vector3 ToVector3()
	{
		return new Vector3(X, Y, Z);
	}

	public static BlockFace operator +(BlockFace a, BlockFace b)
	{
		return new BlockFace(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static GridPoint operator +(BlockFace face, GridPoint point)
	{
		return point + face;
	}

	public static BlockFace operator -(BlockFace a, BlockFace b)
	{
		return new BlockFace(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	public static bool operator ==(BlockFace a, BlockFace b)
	{
		return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
	}

	public static bool operator !=(BlockFace a, BlockFace b)
	{
		return !(a == b);
	}

	public bool Equals(BlockFace other)
	{
		return this == other;
	}

	public override bool Equals(object obj)
	{
		return obj is BlockFace && this == (BlockFace)obj;
	}

	public override int GetHashCode()
	{
		return (X * 73856093) ^ (Y * 19349663) ^ (Z * 83492791);
	}

	public override string ToString()
	{
		return X + " " + Y + " " + Z;
	}
}
