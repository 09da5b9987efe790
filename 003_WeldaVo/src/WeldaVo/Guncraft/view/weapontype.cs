/*
 * Weapon classes Rifle 0 to Grenade 4; XYZ_Max, 5, counts them.
 */
namespace WeldaVo.Guncraft.view
{
    enum WeaponType
    {
        XYZ_Rifle,
        XYZ_Pistol,
        XYZ_Bazooka,
        XYZ_PickAxe,
        XYZ_Grenade,

        XYZ_Max
    }
}
