/// <summary>
/// Matches ClassLoadout field for field except the last one: the readonly array here, Equipment,
/// holds VehicleKind values instead of Entity attachments.
/// </summary>
internal sealed class PlayerSnapshot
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
    internal readonly VehicleKind[] Equipment;
}
