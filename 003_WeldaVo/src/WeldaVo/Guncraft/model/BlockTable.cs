/*
 * Copy A's view of the block attribute table: pc, Blocks and Entries are all TileTable's entries,
 * indexed by block type. pd/Hardness is the strength (SampleCount), pe/IsRayCastable blocks
 * movement (ShowGrid), pf stops ray-cast shots (ShowBorders), pg/IsSolid stops moving projectiles
 * (ShowLabels), ph marks the transparent blocks (ShowHud) that bound a chunk's lowest interesting
 * layer, py marks blocks that fall away when the block under them goes (Particles: long grass,
 * flowers, snow), pz the empty block types (Subtitles: None, LitNone); Cost, the prefab cost of a
 * block, is its strength.
 */
static class BlockTable
{
    internal static OptionFlags[] pc
    {
        get { return TileTable.Tiles; }
    }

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
    internal float pd
    {
        get { return this.SampleCount; }
    }

    internal bool pe
    {
        get { return this.ShowGrid; }
    }

    internal bool pf
    {
        get { return this.ShowBorders; }
    }

    internal bool pg
    {
        get { return this.ShowLabels; }
    }

    internal bool ph
    {
        get { return this.ShowHud; }
    }

    internal bool py
    {
        get { return this.Particles; }
    }

    internal bool pz
    {
        get { return this.Subtitles; }
    }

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
