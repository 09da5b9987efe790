/*
 * Loadout slot of a WeaponInfo. Custom guns built from a CustomGun file are XYZ_Custom.
 */
namespace WeldaVo.Guncraft
{
    internal enum WeaponCategory : byte
    {
        XYZ_MainGun,
        XYZ_Pistol,
        XYZ_Melee,
        XYZ_Tool,
        XYZ_Ammo,
        XYZ_Custom
    }
}
