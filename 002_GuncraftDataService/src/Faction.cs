/*
 * The slot a weapon belongs to (ItemDefinition.Icon): the three loadout slots, throwables, and
 * the AI/vehicle weapons. Primary is 0: the model editor's custom gun (default(Faction)) and the
 * custom guns of WeaponModel2 are primary weapons. Callers use both the XYZ_ names and the plain ones;
 * Heavy (explosive-ammo projectiles) and ARMORY_Weapons (custom guns) are the primary slot, Special
 * (the AI weapons' muzzle flash) the enemy one.
 */
internal enum Faction : byte
{
    XYZ_Primary = 0,
    XYZ_Secondary = 1,
    XYZ_Melee = 2,
    XYZ_Throwable = 3,
    XYZ_Enemy = 4,
    Primary = XYZ_Primary,
    Secondary = XYZ_Secondary,
    Melee = XYZ_Melee,
    Throwable = XYZ_Throwable,
    Heavy = XYZ_Primary,
    ARMORY_Weapons = XYZ_Primary,
    Special = XYZ_Enemy
}
