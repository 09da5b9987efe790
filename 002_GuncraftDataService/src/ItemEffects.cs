using Microsoft.Xna.Framework;

/// <summary>How a weapon's shots look: tint, drawn as a glowing sphere, smoke trail, and an extra asset name.</summary>
internal sealed class ItemEffects
{
    internal readonly Color izb;
    internal readonly bool izc;
    internal readonly bool izd;
    internal readonly string ize;

    internal ItemEffects(Color tint, bool drawsSphere, bool leavesTrail, string asset)
    {
        izb = tint;
        izc = drawsSphere;
        izd = leavesTrail;
        ize = asset;
    }
}
