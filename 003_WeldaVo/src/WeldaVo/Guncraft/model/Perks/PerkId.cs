/*
 * Perk kinds as bytes numbered by position. Because 0 is the default value, an unset perk field is
 * XYZ_None. XYZ_AttackBike is 22, and XYZ_Max, 23, follows the last real perk.
 */
namespace WeldaVo.Guncraft.model.Perks
{
    enum PerkId : byte
    {
        XYZ_None,           //0 means no perk
        XYZ_PredatorMode,
        XYZ_RadarJammer,
        XYZ_ArmorPack,
        XYZ_PandorasBox,
        XYZ_BunkerBuster,
        XYZ_HoverDrone,
        XYZ_MegaBloxSuit,
        XYZ_AC1337,
        XYZ_MannedStationaryTurret,
        XYZ_AiSamSite,
        XYZ_Humvee,
        XYZ_AiStationaryTurret,
        XYZ_Helicopter,
        XYZ_Tank,
        XYZ_Harrier,
        XYZ_Jetpack,
        XYZ_JavelinMissileLauncher,
        XYZ_FullAmmo,
        XYZ_Cannon,
        XYZ_Catapult,
        XYZ_PassengerBike,
        XYZ_AttackBike,

        XYZ_Max
    }
}
