/// <summary>
/// Holds one player's class setup: a name, admin and ready flags, score and experience, three
/// weapon slots, a consumables array, gear, player class, an AcquisitionMethod value in Appearance,
/// and a readonly Entity array.
/// </summary>
internal sealed class ClassLoadout
{
    internal string Name;
    internal WeaponKind PrimaryWeapon;
    internal bool IsAdmin;
    internal uint Score;
    internal WeaponKind SecondaryWeapon;
    internal WeaponKind MeleeWeapon;
    internal GrenadeKind[] Consumables;
    internal ClassKind Gear;
    internal ItemDataSource PlayerClass;
    internal AcquisitionMethod Appearance;
    internal bool IsReady;
    internal uint Experience;
    internal readonly Entity[] Attachments;
}
