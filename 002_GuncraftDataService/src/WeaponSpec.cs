internal struct WeaponSpec
{
    internal readonly PlayerCharacter Source;
    internal readonly int Slot;
    internal readonly HitboxKind Category;
    internal readonly WeaponKind Kind;
    internal readonly bool IsSeeded;
    internal readonly uint Seed;

    internal WeaponSpec(PlayerCharacter source, int slot, HitboxKind category, WeaponKind kind)
    {
        Source = source;
        Slot = slot;
        Category = category;
        Kind = kind;
        IsSeeded = false;
        Seed = 0u;
    }

    internal WeaponSpec(PlayerCharacter source, int slot, HitboxKind category, uint seed)
    {
        Source = source;
        Slot = slot;
        Category = category;
        Kind = WeaponKind.None;
        IsSeeded = true;
        Seed = seed;
    }
}
