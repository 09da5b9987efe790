/*
 * Copy A's view of the block attribute table (copy B's names in BlockAttributeList.cs): pc, Blocks and Entries
 * are all TileTable's entries, indexed by block type. pd/Hardness is the strength, pe/IsRayCastable
 * IsSolidBlock, pf IsShootable, pg/IsSolid ProjectilesCollide, ph marks the transparent blocks
 * (ShowHud) that bound a chunk's lowest interesting layer, py NeedsSolidBelow, pz IsNone; Cost, the
 * prefab cost of a block, is its strength.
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
        get { return this.Strength; }
    }

    internal bool pe
    {
        get { return this.IsSolidBlock; }
    }

    internal bool pf
    {
        get { return this.IsShootable; }
    }

    internal bool pg
    {
        get { return this.ProjectilesCollide; }
    }

    internal bool ph
    {
        get { return this.ShowHud; }
    }

    internal bool py
    {
        get { return this.NeedsSolidBelow; }
    }

    internal bool pz
    {
        get { return this.IsNone; }
    }

    internal float Hardness
    {
        get { return this.Strength; }
    }

    internal bool IsRayCastable
    {
        get { return this.IsSolidBlock; }
    }

    internal bool IsSolid
    {
        get { return this.ProjectilesCollide; }
    }

    internal uint Cost
    {
        get { return this.SampleCount; }
    }
}
