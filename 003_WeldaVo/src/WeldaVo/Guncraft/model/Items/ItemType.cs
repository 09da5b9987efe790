/*
 * Item and enemy kinds as bytes numbered by position, from XYZ_Helicopter = 0 to XYZ_ArrowShooter
 * = 26.
 */
namespace WeldaVo.Guncraft.model.Items
{
    enum ItemType : byte
    {
        XYZ_Helicopter,
        XYZ_MannedTurret,
        XYZ_Flag,
        XYZ_Jetpack,
        XYZ_Catapult,
        XYZ_Cannon,
        XYZ_HoverDrone,
        XYZ_AITurret,
        XYZ_AISAMSite,
        XYZ_HomingMissile,
        XYZ_BunkerBuster,
        XYZ_ArmorPack,
        XYZ_AC1337,
        XYZ_AerialAIEnemy,
        XYZ_GroundAIEnemy,
        XYZ_BossAIEnemy,
        XYZ_SoldierAIEnemy,
        XYZ_RifleSoldierAIEnemy,
        XYZ_BazookaSoldierAIEnemy,
        XYZ_SniperSoldierAIEnemy,
        XYZ_MegabloxSuit,
        XYZ_PassengerBike,
        XYZ_AttackBike,
        XYZ_Tank,
        XYZ_GraboidBoss,
        XYZ_MiniGraboid,
        XYZ_ArrowShooter,

        /// <summary>
        /// Despite the blank line, XYZ_JavelinMissile is 27; with no Max entry, the list carries no
        /// built-in count.
        /// </summary>
        XYZ_JavelinMissile,

        // Names that callers use for kinds above; the values follow the other copy's checks at
        // the same places (ExplosionHelper.Explode.cs, ProjectileSystem.cs) and the race vehicle seats.
        XYZ_Truck = XYZ_Helicopter,
        XYZ_HeavyMech = XYZ_Helicopter,
        XYZ_HideAndSeekSeeker = XYZ_AC1337,
        XYZ_Scout = XYZ_HoverDrone,
        XYZ_Mech = XYZ_PassengerBike,
        XYZ_Hoverboard = XYZ_AttackBike
    }
}
