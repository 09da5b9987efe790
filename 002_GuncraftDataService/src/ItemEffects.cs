using Microsoft.Xna.Framework;

/// <summary>How a weapon's shots look: tint, drawn as a glowing sphere, smoke trail, and an extra asset name.</summary>
internal sealed class ItemEffects
{
    internal readonly Color Tint;
    internal readonly bool DrawsSphere;
    internal readonly bool LeavesTrail;
    internal readonly string AssetName;

    internal ItemEffects(Color tint, bool drawsSphere, bool leavesTrail, string asset)
    {
        Tint = tint;
        DrawsSphere = drawsSphere;
        LeavesTrail = leavesTrail;
        AssetName = asset;
    }
}
