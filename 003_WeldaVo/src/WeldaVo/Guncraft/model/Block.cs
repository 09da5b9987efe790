/*
 * Copy B's name for a block is Block: the same type as BlockState (a block type plus one
 * attribute byte), seen through the names copy B uses.
 */
global using Block = global::BlockState;
using WeldaVo.Guncraft.model;

partial struct BlockState
{
    internal static BlockState None
    {
        get { return EmptyState; }
    }

    internal BlockType Type
    {
        get { return this.BlockType; }
        set { this.BlockType = value; }
    }
}
