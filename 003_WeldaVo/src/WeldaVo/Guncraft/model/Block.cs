/*
 * Copy B's name for a block is Block: the same type as BlockState (a block type plus one
 * attribute byte), seen through the names copy B uses. Rotation is bits 0-1 of the attribute
 * byte, Invincibility bit 2 and Respawnable bit 3.
 */
global using Block = global::BlockState;
using WeldaVo.Guncraft.model;

partial struct BlockState
{
    internal static BlockState None
    {
        get { return EmptyState; }
    }

    internal static BlockState SunLitNone
    {
        get { return NullState; }
    }

    internal BlockType Type
    {
        get { return this.BlockType; }
        set { this.BlockType = value; }
    }

    internal byte Attributes
    {
        get { return this.Bits; }
        set { this.Bits = value; }
    }

    internal byte Rotation
    {
        get { return this.GetLevel(); }
        set { this.SetLevel(value); }
    }

    internal bool Invincibility
    {
        get { return this.IsVisible(); }
        set { this.SetVisible(value); }
    }

    internal bool Respawnable
    {
        get { return this.IsLocked(); }
        set { this.SetLocked(value); }
    }
}
