/// <summary>
/// Kind of a networked object, sent as one byte in the object messages. The values are the
/// client's object kinds (Helicopter 0 ... ArrowShooter 26); several names stand for one value
/// where callers name the same kind differently.
/// </summary>
internal enum EffectSource : byte
{
    // 0 helicopter
    None = 0,
    XYZ_None = 0,
    // 1 manned turret
    JeepTurret = 1,
    // 2 flag
    Dropped = 2,
    // 4 catapult
    FourWheeler = 4,
    // 5 cannon
    FourWheelerTurret = 5,
    // 6 hover drone
    Runner = 6,
    XYZ_Shield = 6,
    // 7 AI turret
    TankTurret = 7,
    // 8 AI SAM site
    TankTurretMG = 8,
    // 9 homing missile
    Thrown = 9,
    // 12 AC1337
    BattleShip = 12,
    HiddenProp = 12,
    XYZ_HAC_Star = 12,
    // 13 aerial enemy
    MonsterMinion = 13,
    RepairStation = 13,
    XYZ_GrenadeAmmo = 13,
    // 14 ground enemy
    Windmill = 14,
    MonsterScout = 14,
    Turret = 14,
    XYZ_MinigunAmmo = 14,
    // 15 boss enemy
    MonsterRanged = 15,
    OffStation = 15,
    XYZ_PistolAmmo = 15,
    // 16 soldier enemy
    MonsterElite = 16,
    Mortar = 16,
    XYZ_SniperAmmo = 16,
    // 17 rifle soldier enemy
    MonsterFlyer = 17,
    Snowman = 17,
    XYZ_HookShotAmmo = 17,
    // 18 bazooka soldier enemy
    MonsterTank = 18,
    Crate = 18,
    XYZ_RifleAmmo = 18,
    // 19 sniper soldier enemy
    MonsterBoss = 19,
    Sniper = 19,
    XYZ_LaserBeamAmmo = 19,
    // 21 passenger bike
    Swing = 21,
    XYZ_Trampoline = 21,
    // 22 attack bike
    Car = 22,
    // 23 tank
    Chopper = 23,
    Crane = 23,
    XYZ_Bonus = 23,
    XYZ_TrampolineHeat = 23,
    // 24 graboid boss
    TurretHood = 24,
    MonsterSpawner = 24,
    Spawner = 24,
    XYZ_HealthKit = 24,
    // 25 mini graboid
    TurretSide = 25,
    MonsterBrute = 25,
    Shield = 25,
    XYZ_ShotgunAmmo = 25
}
