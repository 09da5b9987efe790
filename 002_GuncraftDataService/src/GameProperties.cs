/// <summary>
/// Holds one player's class setup: a name, admin and ready flags, score and experience, three
/// weapon slots, a consumables array, gear, player class, an AcquisitionMethod value in Appearance,
/// and a readonly Entity array.
/// </summary>
internal sealed class ClassLoadout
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
    internal readonly Entity[] Attachments;

    internal ClassLoadout() : this(string.Empty)
    {
    }

    // The starting loadout: rifle, pick axe, a frag and a gunk grenade, and empty equipment
    // slots (as the server's PlayerLoadout starts).
    internal ClassLoadout(string name)
    {
        this.Name = name;
        this.PrimaryWeapon = WeaponKind.AssaultRifle;
        this.MeleeWeapon = WeaponKind.PickAxe;
        this.Consumables = new GrenadeKind[] { GrenadeKind.FragGrenade, GrenadeKind.GunkGrenade };
        this.Attachments = new Entity[] { GameSession.Equipments[0], GameSession.Equipments[0], GameSession.Equipments[0] };
    }

    // Callers name the fields differently (obfuscated gk.. names in field order, and other
    // names); each reads the field at the same place of the loadout (the ClassOverride message
    // and the settings file write them in this order).
    internal string gkj { get { return this.Name; } set { this.Name = value; } }
    internal string uniqueId { get { return this.Name; } set { this.Name = value; } }
    internal WeaponKind gkk { get { return this.PrimaryWeapon; } set { this.PrimaryWeapon = value; } }
    internal WeaponKind Primary { get { return this.PrimaryWeapon; } set { this.PrimaryWeapon = value; } }
    internal WeaponKind displayName { get { return this.PrimaryWeapon; } set { this.PrimaryWeapon = value; } }
    internal WeaponKind WeaponType { get { return this.PrimaryWeapon; } set { this.PrimaryWeapon = value; } }
    internal bool gkl { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal bool HasCustomWeapon { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal bool HasCustomPrimary { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal bool UsesCustomPrimary { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal bool usesDisplayName { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal bool UsesSkin { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal bool UsesPrimarySkin { get { return this.IsAdmin; } set { this.IsAdmin = value; } }
    internal uint gkm { get { return this.Score; } set { this.Score = value; } }
    internal uint CustomWeaponId { get { return this.Score; } set { this.Score = value; } }
    internal uint CustomPrimaryId { get { return this.Score; } set { this.Score = value; } }
    internal uint displayNameId { get { return this.Score; } set { this.Score = value; } }
    internal uint SkinName { get { return this.Score; } set { this.Score = value; } }
    internal uint PrimarySkinId { get { return this.Score; } set { this.Score = value; } }
    internal WeaponKind gkn { get { return this.SecondaryWeapon; } set { this.SecondaryWeapon = value; } }
    internal WeaponKind Secondary { get { return this.SecondaryWeapon; } set { this.SecondaryWeapon = value; } }
    internal WeaponKind originalClassType { get { return this.SecondaryWeapon; } set { this.SecondaryWeapon = value; } }
    internal WeaponKind gko { get { return this.MeleeWeapon; } set { this.MeleeWeapon = value; } }
    internal WeaponKind Melee { get { return this.MeleeWeapon; } set { this.MeleeWeapon = value; } }
    internal WeaponKind texture { get { return this.MeleeWeapon; } set { this.MeleeWeapon = value; } }
    internal GrenadeKind[] gkp { get { return this.Consumables; } }
    internal GrenadeKind[] Grenades { get { return this.Consumables; } }
    internal GrenadeKind[] skinColors { get { return this.Consumables; } }
    internal GrenadeKind[] StatTypes { get { return this.Consumables; } }
    internal ClassKind gkq { get { return this.Gear; } set { this.Gear = value; } }
    internal ClassKind Kind { get { return this.Gear; } set { this.Gear = value; } }
    internal ClassKind Class { get { return this.Gear; } set { this.Gear = value; } }
    internal ClassKind shirtColor { get { return this.Gear; } set { this.Gear = value; } }
    internal ItemDataSource gkr { get { return this.PlayerClass; } set { this.PlayerClass = value; } }
    internal ItemDataSource DataSource { get { return this.PlayerClass; } set { this.PlayerClass = value; } }
    internal ItemDataSource Trade { get { return this.PlayerClass; } set { this.PlayerClass = value; } }
    internal ItemDataSource pantsColor { get { return this.PlayerClass; } set { this.PlayerClass = value; } }
    internal AcquisitionMethod gks { get { return this.Appearance; } set { this.Appearance = value; } }
    internal AcquisitionMethod Skin { get { return this.Appearance; } set { this.Appearance = value; } }
    internal AcquisitionMethod Acquisition { get { return this.Appearance; } set { this.Appearance = value; } }
    internal AcquisitionMethod hatType { get { return this.Appearance; } set { this.Appearance = value; } }
    // GameplayHUD draws Consumables, then these three, then Attachments: the fields in between, in order.
    internal ClassKind PrimaryStatLevel { get { return this.Gear; } set { this.Gear = value; } }
    internal ItemDataSource SecondaryStatLevel { get { return this.PlayerClass; } set { this.PlayerClass = value; } }
    internal AcquisitionMethod RoleType { get { return this.Appearance; } set { this.Appearance = value; } }
    internal bool gkt { get { return this.IsReady; } set { this.IsReady = value; } }
    internal bool HasCustomSkin { get { return this.IsReady; } set { this.IsReady = value; } }
    internal bool UsesCustomSkin { get { return this.IsReady; } set { this.IsReady = value; } }
    internal bool HasCustomAcquisition { get { return this.IsReady; } set { this.IsReady = value; } }
    internal bool usesCapName { get { return this.IsReady; } set { this.IsReady = value; } }
    internal bool UsesPackage { get { return this.IsReady; } set { this.IsReady = value; } }
    internal uint gku { get { return this.Experience; } set { this.Experience = value; } }
    internal uint CustomSkinId { get { return this.Experience; } set { this.Experience = value; } }
    internal uint CustomAcquisitionId { get { return this.Experience; } set { this.Experience = value; } }
    internal uint capNameId { get { return this.Experience; } set { this.Experience = value; } }
    internal uint PackageId { get { return this.Experience; } set { this.Experience = value; } }
    internal Entity[] gkv { get { return this.Attachments; } }
    internal Entity[] Equipment { get { return this.Attachments; } }
    internal Entity[] Equipped { get { return this.Attachments; } }
    internal Entity[] accessories { get { return this.Attachments; } }
}
