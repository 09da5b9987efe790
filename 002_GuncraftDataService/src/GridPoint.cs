/*
 * Holds an unsigned block-grid coordinate with equality, hashing, arithmetic against points,
 * BlockFace directions and BlockOffset values, squared distance and Vector3 conversion. Signed
 * face steps go through uint casts or long widening, so moving down the grid relies on wraparound.
 */
using System;

using Microsoft.Xna.Framework;

/// <summary>
/// A point on the block grid with unsigned coordinates.
/// </summary>
internal struct GridPoint
{
   internal readonly uint X;
   internal readonly uint Y;
   internal readonly uint Z;

   internal GridPoint(uint x, uint y, uint z)
   {
      X = x;
      Y = y;
      Z = z;
   }

   /// <summary>
   /// The casts truncate each component toward zero, so (2.7, 0.2, 5.9) becomes (2, 0, 5).
   /// </summary>
   internal GridPoint(Vector3 position)
   {
      X = (uint)position.X;
      Y = (uint)position.Y;
      Z = (uint)position.Z;
   }

   internal static readonly GridPoint Zero = new GridPoint(0u, 0u, 0u);
   internal static readonly GridPoint One = new GridPoint(1u, 1u, 1u);
   internal static readonly GridPoint Max = new GridPoint(uint.MaxValue, uint.MaxValue, uint.MaxValue);

   public override bool Equals(object obj)
   {
      if (obj is GridPoint)
      {
         GridPoint other = (GridPoint)obj;
         return X == other.X && Y == other.Y && Z == other.Z;
      }
      return base.Equals(obj);
   }

   public static bool operator ==(GridPoint left, GridPoint right)
   {
      return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
   }

   public static bool operator !=(GridPoint left, GridPoint right)
   {
      return left.X != right.X || left.Y != right.Y || left.Z != right.Z;
   }

   public static GridPoint operator +(GridPoint left, GridPoint right)
   {
      return new GridPoint(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
   }

   public static GridPoint operator +(GridPoint point, BlockFace face)
   {
      // A negative face component cast to uint wraps. For example, X = 5 plus face.X = -1 adds
      // 4294967295 and wraps back to 4 in an unchecked context.
      return new GridPoint(point.X + (uint)face.X, point.Y + (uint)face.Y, point.Z + (uint)face.Z);
   }

   public static GridPoint operator +(GridPoint point, BlockOffset offset)
   {
      return new GridPoint(point.X + offset.X, point.Y + offset.Y, point.Z + offset.Z);
   }

   public static BlockFace operator -(GridPoint left, GridPoint right)
   {
      // Differences wrap as uint before the int cast, so 4 minus 5 becomes 4294967295 and then -1.
      return new BlockFace((int)(left.X - right.X), (int)(left.Y - right.Y), (int)(left.Z - right.Z));
   }

   internal static uint DistanceSquared(GridPoint first, GridPoint second)
   {
      // Wrapped differences still square correctly modulo 2^32: 3 minus 5 gives 4294967294, whose
      // square wraps to 4.
      uint dx = first.X - second.X;
      uint dy = first.Y - second.Y;
      uint dz = first.Z - second.Z;
      return dx * dx + dy * dy + dz * dz;
   }

   public override int GetHashCode()
   {
      // XOR ignores component order, so (1, 2, 3) and (3, 2, 1) share a hash code.
      return (int)(X ^ Y ^ Z);
   }

   public override string ToString()
   {
      return string.Concat(ResourceStrings.ResolveString(474053777), X, ResourceStrings.ResolveString(474069729), Y, ResourceStrings.ResolveString(474069729), Z, ResourceStrings.ResolveString(474071202));
   }

   internal Vector3 ToVector3()
   {
      return new Vector3((float)X, (float)Y, (float)Z);
   }

   internal GridPoint Offset(BlockFace face)
   {
      return new GridPoint((uint)((long)X + face.X), (uint)((long)Y + face.Y), (uint)((long)Z + face.Z));
   }
}
