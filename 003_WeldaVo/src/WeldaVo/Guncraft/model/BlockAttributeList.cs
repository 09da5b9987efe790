/*
 * Copy B's names for a block attribute table entry (TileTable's entry for a block type).
 * Strength is the block's hardness (SampleCount), IsSolidBlock blocks movement (ShowGrid), NeedsSolidBelow marks blocks that fall
 * away when the block under them goes (Particles: long grass, flowers, snow), ProjectilesCollide
 * stops moving projectiles (ShowLabels), IsShootable stops ray-cast shots (ShowBorders) and IsNone
 * marks the empty block types (Subtitles: None, LitNone).
 */

partial class OptionFlags
{
    internal float Strength
    {
        get { return this.SampleCount; }
    }

    internal bool IsSolidBlock
    {
        get { return this.ShowGrid; }
    }

    internal bool NeedsSolidBelow
    {
        get { return this.Particles; }
    }

    internal bool ProjectilesCollide
    {
        get { return this.ShowLabels; }
    }

    internal bool IsShootable
    {
        get { return this.ShowBorders; }
    }

    internal bool IsNone
    {
        get { return this.Subtitles; }
    }
}
