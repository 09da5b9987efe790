/*
 * Turns an angle in radians into one of eight or four compass directions. It wraps the angle into
 * the range -π to π, snaps it to the nearest multiple of π/4 or π/2, and compares the snapped
 * value with fixed angles.
 */
namespace WeldaVo.Guncraft
{
    using Microsoft.Xna.Framework;
    using WeldaVo.Guncraft.model;
    using System;

    internal static class DirectionQuantizer
    {
        /// <summary>
        /// Positive angles map to the South side and negative angles to the North side. Example:
        /// 1.0 divided by π/4 is about 1.27, which rounds to 1 and gives SouthEast. Any snapped
        /// value that matches none of the tests, including ±π, becomes West.
        /// </summary>
        internal static Direction ToDirection8(float angle)
        {
            angle = MathHelper.WrapAngle(angle);
            angle = 0.7853982f * ((float) Math.Round((double) (angle / 0.7853982f)));
            if (angle == 0f)
            {
                return Direction.East;
            }
            if (angle.CompareTo((float) 0.7853982f) == 0)
            {
                return Direction.SouthEast;
            }
            if (angle.CompareTo((float) -0.7853982f) == 0)
            {
                return Direction.NorthEast;
            }
            if (angle.CompareTo(2.3561945f) == 0)
            {
                return Direction.SouthWest;
            }
            if (angle.CompareTo(-2.3561945f) == 0)
            {
                return Direction.NorthWest;
            }
            if (angle.CompareTo(1.5707964f) == 0)
            {
                return Direction.South;
            }
            if (angle.CompareTo(-1.5707964f) == 0)
            {
                return Direction.North;
            }
            return Direction.West;
        }

        /// <summary>
        /// Same method in steps of π/2: 0 gives East, π/2 South, -π/2 North, and anything else,
        /// including ±π, West.
        /// </summary>
        internal static Direction ToDirection4(float angle)
        {
            angle = MathHelper.WrapAngle(angle);
            angle = 1.5707964f * ((float) Math.Round((double) (angle / 1.5707964f)));
            if (angle == 0f)
            {
                return Direction.East;
            }
            if (angle.CompareTo((float) 1.5707964f) == 0)
            {
                return Direction.South;
            }
            if (angle.CompareTo((float) -1.5707964f) == 0)
            {
                return Direction.North;
            }
            return Direction.West;
        }
    }
}
