/*
 * Weapons and other damage sources such as XYZ_Meteor and XYZ_VehicleCollision, each numbered as
 * one byte by its position, starting at XYZ_BlockBuster = 0. The order is the agreement between
 * both ends: inserting or reordering a member renumbers everything after it.
 */
namespace WeldaVo.Guncraft
{
    public enum WeaponId : byte
    {
        XYZ_BlockBuster,
        XYZ_AssaultRifle,
        XYZ_Pistol,
        XYZ_PickAxe,
        XYZ_SubmachineGun,
        XYZ_Shotgun,
        XYZ_LightMachineGun,
        XYZ_SniperRifle,
        XYZ_Drill,
        XYZ_Sword,
        XYZ_Hammer,
        XYZ_Medkit,
        XYZ_FragGrenade,
        XYZ_StickyGrenade,
        XYZ_BouncingBetty,
        XYZ_C4,
        XYZ_GunkGrenade,
        XYZ_SmokeBomb,
        XYZ_GlueGrenade,
        XYZ_Turret,
        XYZ_HelicopterGun,
        XYZ_HelicopterMissile,
        XYZ_FlagCarry,
        XYZ_Catapult,
        XYZ_Cannon,
        XYZ_HookShot,
        XYZ_HomingMissile,
        XYZ_AC1337RapidFireBazooka,
        XYZ_AC1337MassiveExplosion,
        XYZ_AC1337MachineGun,
        XYZ_AerialEnemy,
        XYZ_EnemyRifle,
        XYZ_EnemyBazooka,
        XYZ_EnemySniper,
        XYZ_GroundAIExplode,
        XYZ_BossAIExplode,
        XYZ_BossGroundSpawner,
        XYZ_ItemExplode,
        XYZ_AttackBikeGun,
        XYZ_TankGun,
        XYZ_HoverDroneGun,
        XYZ_TankMachineGun,
        XYZ_Revolver,
        XYZ_AK1337,
        XYZ_RCP9000,
        XYZ_BeamSaber,
        XYZ_AITurret,
        XYZ_Hatchet,
        XYZ_ArrowTrap,
        XYZ_AC1337RapidFireMassiveExplosion,
        XYZ_AC1337PlayerDetector,
        XYZ_Empty,
        XYZ_Meteor,
        XYZ_SuperMeteor,
        XYZ_SpectatorGun,
        XYZ_JavelinMissile,
        XYZ_VehicleCollision,

        /// <summary>
        /// XYZ_Max follows the last real entry, so it equals their count: XYZ_VehicleCollision is
        /// 56 and XYZ_Max is 57.
        /// </summary>
        XYZ_Max,
        /// <summary>
        /// None sits past XYZ_Max at 58, so a loop from 0 up to XYZ_Max never reaches it.
        /// </summary>
        None
    }
}
