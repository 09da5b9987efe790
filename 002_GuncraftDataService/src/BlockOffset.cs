/*
 * Holds a small immutable 3D offset made of bytes, compared part by part and added with
 * wraparound.
 */
using System;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;

internal struct BlockOffset {
    
    internal readonly byte X, Y, Z;

    internal BlockOffset(byte x, byte y, byte z) {
        X = x;
        Y = y;
        Z = z;
    }

    internal static readonly BlockOffset Zero = new BlockOffset(0, 0, 0);
    
    public override bool Equals(object obj) {
        if (obj is BlockOffset) {
            BlockOffset vec = (BlockOffset)obj;
            return X == vec.X && Y == vec.Y && Z == vec.Z;
        }
        // Anything that is not a BlockOffset falls back to the base struct comparison.
        return base.Equals(obj);
    }

    public static bool operator ==(BlockOffset a, BlockOffset b) {
        return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    }

    public static bool operator !=(BlockOffset a, BlockOffset b) {
        return a.X != b.X || a.Y != b.Y || a.Z != b.Z;
    }

    public static BlockOffset operator +(BlockOffset a, BlockOffset b) {
        // Each sum is cast to byte, so it wraps: 200 + 100 gives 44.
        return new BlockOffset((byte)(a.X + b.X), (byte)(a.Y + b.Y), (byte)(a.Z + b.Z));
    }

    public override int GetHashCode() {
        // Hashes the XOR of the parts, so reordered values collide: (1,2,3) and (3,2,1) both hash
        // to 0.
        return X ^ Y ^ Z;
    }

    public override string ToString() {
        return ResourceStrings.ResolveString(474053865) + X + ResourceStrings.ResolveString(474069729) + Y
            + ResourceStrings.ResolveString(474069729) + Z + ResourceStrings.ResolveString(474071202);
    }
}
