/*
 * Stores a resource key with display values (scale, speed, index, alpha, duration, priority) and
 * the text found for that key in ResourceStrings2's current culture.
 */
using System;
using System.Text;


sealed class LocalizedEntry
{
    internal float Scale;
    internal float Speed;

    internal Int32 Index;

    internal float Alpha;

    internal float Duration;

    internal Int32 Priority;


    readonly String setting;
    internal String localizedText;

    internal LocalizedEntry(String set, float scale, float speed, Int32 index, float alpha, float duration, Int32 priority)
    {
        setting = set;
        // The key must be assigned before this lookup, which is why setting is set first.
        Localize();
        Scale = scale;
        Speed = speed;
        Index = index;
        Alpha = alpha;
        Duration = duration;
        Priority = priority;

    }
    // Perk effects a class grants, as bits of Priority (the server's CombatClassLevel.AddedEffects).
    [Flags]
    internal enum ModifierFlag
    {
        InfinitePrimary = 1,
        InfiniteSecondary = 2,
        InfiniteThrowables = 4,
        InfiniteSpecial = 8,
        InfiniteExplosives = 16,
        NoFallDamage = 32,
        ExplosiveAmmo = 64,
        Jetpack = 128,
        Zoom = 256,
        HighJump = 512
    }

    /// <summary>
    /// Reads the text for the stored key again, so calling it later picks up a changed resource
    /// culture.
    /// </summary>
    internal void Localize()
    {
        localizedText = ResourceStrings2.GetResourceManager().GetString(setting, ResourceStrings2.GetResourceCulture());
    }
}
