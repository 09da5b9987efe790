/*
 * Snaps an angle in radians to the nearest of eight or four compass directions and returns it as a
 * BlastFlags value; positive angles map to southern directions and negative ones to northern.
 */
using System;
using Microsoft.Xna.Framework;

internal static class AngleDirections
{
    internal static BlastFlags ToEightWayDirection(float angle)
    {
        angle = MathHelper.WrapAngle(angle);

        // Rounds to the nearest multiple of a quarter pi: 0.5 rad gives 0.5 / 0.785 ≈ 0.64, which
        // rounds to 1 and yields SouthEast; plus or minus pi falls through to West.
        angle = 0.7853982f * (float)Math.Round((double)(angle / 0.7853982f));

        if (angle == 0f)
        {
            return BlastFlags.East;
        }
        if (angle.CompareTo(0.7853982f) == 0)
        {
            return BlastFlags.SouthEast;
        }
        if (angle.CompareTo(-0.7853982f) == 0)
        {
            return BlastFlags.NorthEast;
        }
        if (angle.CompareTo(2.3561945f) == 0)
        {
            return BlastFlags.SouthWest;
        }
        if (angle.CompareTo(-2.3561945f) == 0)
        {
            return BlastFlags.NorthWest;
        }
        if (angle.CompareTo(1.5707964f) == 0)
        {
            return BlastFlags.South;
        }
        if (angle.CompareTo(-1.5707964f) == 0)
        {
            return BlastFlags.North;
        }
        return BlastFlags.West;
    }

    internal static BlastFlags ToFourWayDirection(float angle)
    {
        angle = MathHelper.WrapAngle(angle);

        // Same snapping at half-pi steps: 2.5 rad gives about 1.59, which rounds to 2, becomes pi
        // and falls through to West.
        angle = 1.5707964f * (float)Math.Round((double)(angle / 1.5707964f));

        if (angle == 0f)
        {
            return BlastFlags.East;
        }
        if (angle.CompareTo(1.5707964f) == 0)
        {
            return BlastFlags.South;
        }
        if (angle.CompareTo(-1.5707964f) == 0)
        {
            return BlastFlags.North;
        }
        return BlastFlags.West;
    }

}
