/*
 * Copy A's view of the block attribute table: Blocks and Entries are both TileTable's entries,
 * indexed by block type. Hardness is the strength (SampleCount), IsRayCastable blocks
 * movement (ShowGrid), ShowBorders stops ray-cast shots, IsSolid stops moving projectiles
 * (ShowLabels), IsTransparent marks the transparent blocks (ShowHud) that bound a chunk's lowest interesting
 * layer, NeedsSupport marks blocks that fall away when the block under them goes (Particles: long grass,
 * flowers, snow), IsEmpty the empty block types (Subtitles: None, LitNone); Cost, the prefab cost of a
 * block, is its strength.
 */
static class BlockTable
{
    internal static OptionFlags[] Blocks
    {
        get { return TileTable.Tiles; }
    }

    internal static OptionFlags[] Entries
    {
        get { return TileTable.Tiles; }
    }
}

partial class OptionFlags
{
    internal float Hardness
    {
        get { return this.SampleCount; }
    }

    internal bool IsRayCastable
    {
        get { return this.ShowGrid; }
    }

    internal bool IsSolid
    {
        get { return this.ShowLabels; }
    }

    internal uint Cost
    {
        get { return this.SampleCount; }
    }
}
