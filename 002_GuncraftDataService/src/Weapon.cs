/*
 * Declares the enums, delegates and one interface shared across weapons, vehicles, creatures and
 * rounds. Most enums are byte-backed. Several end in a Max member equal to their count of real
 * values, which makes it usable as an array size or loop bound. The handler delegates share an
 * (object sender, args) shape that matches the NetworkService registrations.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Values run without gaps from 0. Empty (51), Meteor, SuperMeteor and SpectatorGun (54) come
/// before Max at 55, and None at 56 comes after it, so a loop below Max includes Empty but never
/// None (nor the weapons numbered after it).
/// </summary>
public enum WeaponKind : byte
{
    BlockBuster = 0,
    AssaultRifle = 1,
    Pistol = 2,
    PickAxe = 3,
    SubmachineGun = 4,
    Shotgun = 5,
    LightMachineGun = 6,
    SniperRifle = 7,
    Drill = 8,
    Sword = 9,
    Hammer = 10,
    Medkit = 11,
    FragGrenade = 12,
    StickyGrenade = 13,
    BouncingBetty = 14,
    C4 = 15,
    GunkGrenade = 16,
    SmokeBomb = 17,
    GlueGrenade = 18,
    Turret = 19,
    HelicopterGun = 20,
    HelicopterMissile = 21,
    FlagCarry = 22,
    Catapult = 23,
    Cannon = 24,
    HookShot = 25,
    HomingMissile = 26,
    AC1337RapidFireBazooka = 27,
    AC1337MassiveExplosion = 28,
    AC1337MachineGun = 29,
    AerialEnemy = 30,
    EnemyRifle = 31,
    EnemyBazooka = 32,
    EnemySniper = 33,
    GroundAIExplode = 34,
    BossAIExplode = 35,
    BossGroundSpawner = 36,
    ItemExplode = 37,
    AttackBikeGun = 38,
    TankGun = 39,
    HoverDroneGun = 40,
    TankMachineGun = 41,
    Revolver = 42,
    AK1337 = 43,
    RCP9000 = 44,
    BeamSaber = 45,
    AITurret = 46,
    Hatchet = 47,
    ArrowTrap = 48,
    AC1337RapidFireMassiveExplosion = 49,
    AC1337PlayerDetector = 50,
    Empty = 51,
    Meteor = 52,
    SuperMeteor = 53,
    SpectatorGun = 54,
    Max = 55,
    None = 56,
    // From 57 on: weapons the other weapon tables and loadout lists name, numbered in name order after None.
    XYZ_AC1337 = 57,
    XYZ_AC1337Artillery, XYZ_AC1337Bot, XYZ_AC1337MotherLoad, XYZ_Arrow, Beacon,
    XYZ_BossMine, Crossbow, CustomGun, Default, XYZ_EnemyBossBazooka,
    XYZ_EnemyBossBoobyMines, XYZ_EnemyBossRifle, XYZ_EnemyBossStickyMines, XYZ_EnemyCannon, XYZ_EnemyEliteRifle, XYZ_EnemyEliteSniper,
    XYZ_EnemyFlameThrower, XYZ_EnemyGrenadier, XYZ_EnemyHomingRocket, XYZ_EnemyMarksman, XYZ_EnemyMelee, XYZ_EnemyMortar,
    XYZ_EnemyScout, XYZ_EnemyShotgun, XYZ_EnemySniperHeadshotImmune, XYZ_Environment, XYZ_Explosion, XYZ_Fall,
    FireDamage, Fists, XYZ_FlashGrenade, GraboidBite, XYZ_GrenadeLauncher,
    HandCannon, XYZ_IceGrenade, Knife, MachinePistol, Magnum,
    MeteorBonus, XYZ_MiniGatling, Minigun, MountedGun, XYZ_PlasmaBullet, RaceItem,
    RocketLauncher, XYZ_SeekerLauncher, XYZ_ShockGrenade, Shovel,
    XYZ_SmallItem_SplitterGun, XYZ_SmallItem_SplitxGun, SupplyDrop, Unarmed, VehicleDefault,
    XYZ_WormBurst,
    // The same weapons under the callers' other names.
    XYZ_AC1337MachineGun = AC1337MachineGun, XYZ_AC1337MassiveExplosion = AC1337MassiveExplosion, XYZ_AC1337PlayerDetector = AC1337PlayerDetector, XYZ_AC1337RapidFireBazooka = AC1337RapidFireBazooka, XYZ_AK1337 = AK1337,
    XYZ_ArrowTrap = ArrowTrap, XYZ_AssaultRifle = AssaultRifle, XYZ_AttackBikeGun = AttackBikeGun, XYZ_BeamSaber = BeamSaber, XYZ_BlockBuster = BlockBuster,
    XYZ_BossGroundSpawner = BossGroundSpawner, XYZ_BouncingBetty = BouncingBetty, XYZ_C4 = C4, XYZ_Cannon = Cannon, XYZ_Catapult = Catapult,
    XYZ_Drill = Drill, XYZ_Empty = Empty, XYZ_EnemyBazooka = EnemyBazooka, XYZ_EnemyRifle = EnemyRifle, XYZ_EnemySniper = EnemySniper,
    XYZ_FlagCarry = FlagCarry, XYZ_FragGrenade = FragGrenade, XYZ_GlueGrenade = GlueGrenade, XYZ_GunkGrenade = GunkGrenade, XYZ_HelicopterGun = HelicopterGun,
    XYZ_HelicopterMissile = HelicopterMissile, XYZ_HomingMissile = HomingMissile, XYZ_HookShot = HookShot, XYZ_ItemExplode = ItemExplode, XYZ_LightMachineGun = LightMachineGun,
    XYZ_Meteor = Meteor, XYZ_PickAxe = PickAxe, XYZ_Pistol = Pistol, XYZ_RCP9000 = RCP9000, XYZ_Revolver = Revolver,
    XYZ_Shotgun = Shotgun, XYZ_SmokeBomb = SmokeBomb, XYZ_SniperRifle = SniperRifle, XYZ_SpectatorGun = SpectatorGun, XYZ_StickyGrenade = StickyGrenade,
    XYZ_SubmachineGun = SubmachineGun, XYZ_SuperMeteor = SuperMeteor, XYZ_TankGun = TankGun, XYZ_TankMachineGun = TankMachineGun, XYZ_Turret = Turret,
    Rifle = AssaultRifle, XYZ_Shovel = Shovel, Smg = SubmachineGun, Pickaxe = PickAxe, DroneGun = HoverDroneGun,
    GrapplingHook = HookShot, Flag = FlagCarry, EnemyProjectile = AerialEnemy, ClassicRocket = TankGun, AntirocketLaser = TankMachineGun,
    Mg42 = AITurret
}
/// <summary>
/// Here None is 0, unlike in WeaponKind, so a default-initialized VehicleKind field or array slot
/// reads as None.
/// </summary>
internal enum VehicleKind : byte
{
    None = 0,
    PredatorMode = 1,
    RadarJammer = 2,
    ArmorPack = 3,
    PandorasBox = 4,
    BunkerBuster = 5,
    HoverDrone = 6,
    MegaBloxSuit = 7,
    AC1337 = 8,
    MannedStationaryTurret = 9,
    AiSamSite = 10,
    Humvee = 11,
    AiStationaryTurret = 12,
    Helicopter = 13,
    Tank = 14,
    Harrier = 15,
    Jetpack = 16,
    JavelinMissileLauncher = 17,
    FullAmmo = 18,
    Cannon = 19,
    Catapult = 20,
    PassengerBike = 21,
    AttackBike = 22,
    Max = 23,
    // The callers' other names.
    XYZ_None = None, XYZ_PredatorMode = PredatorMode, XYZ_RadarJammer = RadarJammer, XYZ_ArmorPack = ArmorPack, XYZ_PandorasBox = PandorasBox,
    XYZ_BunkerBuster = BunkerBuster, XYZ_HoverDrone = HoverDrone, XYZ_MegaBloxSuit = MegaBloxSuit, XYZ_AC1337 = AC1337, XYZ_MannedStationaryTurret = MannedStationaryTurret,
    XYZ_AiSamSite = AiSamSite, XYZ_Humvee = Humvee, XYZ_AiStationaryTurret = AiStationaryTurret, XYZ_Helicopter = Helicopter, XYZ_Tank = Tank,
    XYZ_Harrier = Harrier, XYZ_Jetpack = Jetpack, XYZ_JavelinMissileLauncher = JavelinMissileLauncher, XYZ_FullAmmo = FullAmmo, XYZ_Cannon = Cannon,
    XYZ_Catapult = Catapult, XYZ_PassengerBike = PassengerBike, XYZ_AttackBike = AttackBike,
}
/// <summary>
/// Int-backed, unlike its byte-backed neighbours; IndividualWin is 0 and is therefore the default
/// value.
/// </summary>
internal enum GameOutcome
{
    IndividualWin = 0,
    BlueWin = 1,
    RedWin = 2,
    Tie = 3,
    XYZ_IndividualWin = IndividualWin, XYZ_BlueWin = BlueWin, XYZ_RedWin = RedWin, XYZ_Tie = Tie,
}
/// <summary>
/// Normal at 0 is the default; both other values are fatal, split into head and body shots.
/// </summary>
internal enum ShotKind : byte
{
    Normal = 0,
    FatalHeadShot = 1,
    FatalBodyShot = 2,
}
/// <summary>
/// Generate returns nothing, so any result reaches the caller only through the Chunk argument.
/// </summary>
internal interface GeneratorBase
{
    void Generate(Chunk chunk);
}
/// <summary>
/// DeleteHandler, LoadHandler and SaveHandler share one signature, but as distinct delegate types
/// they cannot be swapped in NetworkService's Add and Remove methods.
/// </summary>
public delegate void DeleteHandler(object sender, ErrorResult e);
public delegate void LoadHandler(object sender, ErrorResult e);
internal enum FireMode
{
    Rifle = 0,
    Pistol = 1,
    Bazooka = 2,
    PickAxe = 3,
    Grenade = 4,
    Max = 5,
    XYZ_Rifle = Rifle, XYZ_Pistol = Pistol, XYZ_Bazooka = Bazooka, XYZ_PickAxe = PickAxe, XYZ_Grenade = Grenade,
}
/// <summary>
/// Unlike the other handler delegates, this one takes ErrorDetails instead of ErrorResult.
/// </summary>
public delegate void ListHandler(object sender, ErrorDetails e);
/// <summary>
/// Numbering differs from WeaponKind: FragGrenade is 1 here but 12 there, so converting between the
/// two needs a mapping rather than a cast.
/// </summary>
internal enum GrenadeKind : byte
{
    MedKit = 0,
    FragGrenade = 1,
    C4 = 2,
    BouncingBetty = 3,
    StickyGrenade = 4,
    GunkGrenade = 5,
    SmokeBomb = 6,
    GlueGrenade = 7,
    Max = 8,
    Snowball = 9,
    XYZ_MedKit = MedKit, XYZ_FragGrenade = FragGrenade, XYZ_C4 = C4, XYZ_BouncingBetty = BouncingBetty, XYZ_StickyGrenade = StickyGrenade,
    XYZ_GunkGrenade = GunkGrenade, XYZ_SmokeBomb = SmokeBomb, XYZ_GlueGrenade = GlueGrenade,
    Frag = FragGrenade,
}
/// <summary>
/// NumMessages follows the last real value, so its 2 equals the count of results.
/// </summary>
internal enum RoundResult : byte
{
    NoError = 0,
    MissingMap = 1,
    NumMessages = 2,
    Accepted = NoError,
}
/// <summary>
/// The type of the Appearance fields in ClassLoadout and PlayerSnapshot; Max at 7 counts the seven
/// values before it.
/// </summary>
internal enum AcquisitionMethod : byte
{
    Crafty = 0,
    Muttonchops = 1,
    Gruff = 2,
    FemaleCrafty = 3,
    Cyborg = 4,
    Terrorist = 5,
    CraftyTron = 6,
    Max = 7,
}
internal enum MouseButton
{
    XYZ_None = 0,
    XYZ_Left = 1,
    XYZ_Right = 2,
    XYZ_Middle = 3,
}
/// <summary>
/// There is no None or Max member, and Helicopter is 0, so a default CreatureKind reads as
/// Helicopter.
/// </summary>
internal enum CreatureKind : byte
{
    Helicopter = 0,
    MannedTurret = 1,
    Flag = 2,
    Jetpack = 3,
    Catapult = 4,
    Cannon = 5,
    HoverDrone = 6,
    AITurret = 7,
    AISAMSite = 8,
    HomingMissile = 9,
    BunkerBuster = 10,
    ArmorPack = 11,
    AC1337 = 12,
    AerialAIEnemy = 13,
    GroundAIEnemy = 14,
    BossAIEnemy = 15,
    SoldierAIEnemy = 16,
    RifleSoldierAIEnemy = 17,
    BazookaSoldierAIEnemy = 18,
    SniperSoldierAIEnemy = 19,
    MegabloxSuit = 20,
    PassengerBike = 21,
    AttackBike = 22,
    Tank = 23,
    GraboidBoss = 24,
    MiniGraboid = 25,
    ArrowShooter = 26,
    // The callers' other names; the server's ItemType also names the hide-and-seek seeker as the AC1337 and a generic vehicle as the helicopter.
    XYZ_Helicopter = Helicopter, XYZ_MannedTurret = MannedTurret, XYZ_Flag = Flag, XYZ_Jetpack = Jetpack, XYZ_Catapult = Catapult,
    XYZ_Cannon = Cannon, XYZ_HoverDrone = HoverDrone, XYZ_AITurret = AITurret, XYZ_AISAMSite = AISAMSite, XYZ_HomingMissile = HomingMissile,
    XYZ_BunkerBuster = BunkerBuster, XYZ_ArmorPack = ArmorPack, XYZ_AC1337 = AC1337, XYZ_AerialAIEnemy = AerialAIEnemy, XYZ_GroundAIEnemy = GroundAIEnemy,
    XYZ_BossAIEnemy = BossAIEnemy, XYZ_SoldierAIEnemy = SoldierAIEnemy, XYZ_RifleSoldierAIEnemy = RifleSoldierAIEnemy, XYZ_BazookaSoldierAIEnemy = BazookaSoldierAIEnemy, XYZ_SniperSoldierAIEnemy = SniperSoldierAIEnemy,
    XYZ_MegabloxSuit = MegabloxSuit, XYZ_PassengerBike = PassengerBike, XYZ_AttackBike = AttackBike, XYZ_Tank = Tank, XYZ_GraboidBoss = GraboidBoss,
    XYZ_MiniGraboid = MiniGraboid, XYZ_ArrowShooter = ArrowShooter,
    Hunter = AC1337, Vehicle = Helicopter,
}
public delegate void SaveHandler(object sender, ErrorResult e);
/// <summary>
/// These two delegates are internal, unlike the public delegates that NetworkService uses.
/// </summary>
internal delegate void KeyEventHandler(object sender, KeyEventArgs e);
internal delegate void TextInputHandler(object sender, CharInputEventArgs e);
