/*
 * Custom gun bases numbered 0 to 4, with XYZ_Max = 5 as their count and XYZ_None = 6 past it,
 * beside a struct holding four per-stat tuning numbers.
 */
namespace WeldaVo.Guncraft.model
{
    enum CustomGunArchetype
    {
        XYZ_AssaultRifle,
        XYZ_SubmachineGun,
        XYZ_SniperRifle,
        XYZ_Shotgun,
        XYZ_Bazooka,
        XYZ_Max,
        XYZ_None
    }

    struct CustomGunEntryStats
    {
        internal float DefaultValue;
        internal float ChangePerPoint;
        internal int PointIncrement;
        internal int MaxPoints;
    }
}
