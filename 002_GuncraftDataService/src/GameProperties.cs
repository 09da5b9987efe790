/// <summary>
/// Holds one player's class setup: a name, three weapon slots (the primary may be a custom gun),
/// a grenades array, gear, player class, a skin (an AcquisitionMethod value, or a custom skin),
/// and a readonly equipment array.
/// </summary>
internal sealed class ClassLoadout
{
    internal string Name;
    internal WeaponKind PrimaryWeapon;
    internal bool HasCustomWeapon;
    internal uint CustomWeaponId;
    internal WeaponKind SecondaryWeapon;
    internal WeaponKind MeleeWeapon;
    internal GrenadeKind[] Grenades;
    internal ClassKind Gear;
    internal ItemDataSource PlayerClass;
    internal AcquisitionMethod Skin;
    internal bool HasCustomSkin;
    internal uint CustomSkinId;
    internal readonly Entity[] Equipment;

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
        this.Grenades = new GrenadeKind[] { GrenadeKind.FragGrenade, GrenadeKind.GunkGrenade };
        this.Equipment = new Entity[] { GameSession.Equipments[0], GameSession.Equipments[0], GameSession.Equipments[0] };
    }

    // Other names callers use for the fields above; each reads the field it names.
    internal WeaponKind WeaponType { get { return this.PrimaryWeapon; } set { this.PrimaryWeapon = value; } }
    internal GrenadeKind[] StatTypes { get { return this.Grenades; } }
    // PlayerHud draws Grenades, then these three, then Equipment: the fields in between, in order.
    internal ClassKind PrimaryStatLevel { get { return this.Gear; } set { this.Gear = value; } }
    internal ItemDataSource SecondaryStatLevel { get { return this.PlayerClass; } set { this.PlayerClass = value; } }
    internal AcquisitionMethod RoleType { get { return this.Skin; } set { this.Skin = value; } }
}
