using System;
using Microsoft.Xna.Framework;

internal static class AngleDirections
{
    internal static BlastFlags ToEightWayDirection(float angle)
    {
        angle = MathHelper.WrapAngle(angle);

        angle = 0.7853982f * (float)Math.Round((double)(angle / 0.7853982f));

        if (angle == 0f)
        {
            return BlastFlags.Right;
        }
        if (angle.CompareTo(0.7853982f) == 0)
        {
            return BlastFlags.XYZ_KillFeedBackBlock;
        }
        if (angle.CompareTo(-0.7853982f) == 0)
        {
            return BlastFlags.XYZ_KillFeedBottomBlock;
        }
        if (angle.CompareTo(2.3561945f) == 0)
        {
            return BlastFlags.XYZ_KillstreakArsenal;
        }
        if (angle.CompareTo(-2.3561945f) == 0)
        {
            return BlastFlags.XYZ_KillfeedRightBlock;
        }
        if (angle.CompareTo(1.5707964f) == 0)
        {
            return BlastFlags.XYZ_MeterPanel;
        }
        if (angle.CompareTo(-1.5707964f) == 0)
        {
            return BlastFlags.Left;
        }
        return BlastFlags.XYZ_KillFeedTopBlock;
    }

    internal static BlastFlags ToFourWayDirection(float angle)
    {
        angle = MathHelper.WrapAngle(angle);

        angle = 1.5707964f * (float)Math.Round((double)(angle / 1.5707964f));

        if (angle == 0f)
        {
            return BlastFlags.Right;
        }
        if (angle.CompareTo(1.5707964f) == 0)
        {
            return BlastFlags.XYZ_MeterPanel;
        }
        if (angle.CompareTo(-1.5707964f) == 0)
        {
            return BlastFlags.Left;
        }
        return BlastFlags.XYZ_KillFeedTopBlock;
    }

}
