/*
 * Holds one voxel's data: a block type, a light byte, an RGB tint and a flags byte whose low five
 * bits pack an orientation and three on/off states, each read and written through masked accessors
 * that leave the other bits alone.
 */
using System;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;

internal struct BlockState
{
    internal BlockType Type;

    internal byte Light;

    internal byte Red;

    internal byte Green;

    internal byte Blue;

    /// <summary>
    /// Bits 0–1 hold the orientation (0–3), bit 2 open, bit 3 powered and bit 4 locked; bits 5–7
    /// are not touched by any accessor here.
    /// </summary>
    internal byte flags;

    internal BlockState(BlockType blockType)
    {
        this.Type = blockType;
        this.Light = 0;
        this.Red = 0;
        this.Green = 0;
        this.Blue = 0;
        this.flags = 0;
    }

    internal void SetOrientation(byte orientation)
    {
        // Keeps bits 2–7 and stores only the low two bits of the argument, so SetOrientation(5)
        // stores 1.
        this.flags = (byte)(((int)this.flags & 252) | (int)(orientation & 3));
    }

    internal byte GetOrientation()
    {
        return (byte)(this.flags & 3);
    }

    internal void SetOpen(bool open)
    {
        this.flags = (byte)(((int)this.flags & 251) | (open ? 4 : 0));
    }

    internal bool IsOpen()
    {
        return (this.flags & 4) != 0;
    }

    internal void SetPowered(bool powered)
    {
        this.flags = (byte)(((int)this.flags & 247) | (powered ? 8 : 0));
    }

    internal bool IsPowered()
    {
        return (this.flags & 8) != 0;
    }

    internal void SetLocked(bool locked)
    {
        this.flags = (byte)(((int)this.flags & 239) | (locked ? 16 : 0));
    }

    internal bool IsLocked()
    {
        return (this.flags & 16) != 0;
    }

    internal Color GetTint()
    {
        // Alpha is not stored, so the color comes back opaque whatever alpha SetTint was given.
        return new Color((int)this.Red, (int)this.Green, (int)this.Blue);
    }

    internal void SetTint(Color color)
    {
        this.Red = color.R;
        this.Green = color.G;
        this.Blue = color.B;
    }

    /// <summary>
    /// BlockState is a struct, so reading these fields hands out a copy, and changing that copy
    /// leaves the shared value as it was.
    /// </summary>
    internal static BlockState Empty = new BlockState(BlockType.XYZ_None);

    internal static BlockState Lit = new BlockState(BlockType.XYZ_None)
    {
        Light = 16
    };
}
