/*
 * Holds one named loadout as plain mutable fields; the constructor sets only the name and all
 * other slots keep their field defaults.
 */
namespace WeldaVo.Guncraft.model {
	internal class ServerClass {
		private const int NumberOfPerks = 3;
		internal string Name;
		internal WeaponId PrimaryWeapon = WeaponId.XYZ_AssaultRifle;
		internal bool PrimaryIsCustom;
		internal uint CustomPrimary;
		internal WeaponId SecondaryWeapon;
		internal WeaponId MeleeWeapon = WeaponId.XYZ_PickAxe;
		internal CombatClassId CombatClass;
		internal ConstructionClassId ConstructionClass;
		internal ConsumableId[] Consumables = new[] {ConsumableId.XYZ_FragGrenade, ConsumableId.XYZ_GunkGrenade};
		internal SkinId PlayerSkin;
		internal bool SkinIsCustom;
		internal uint CustomSkin;
		/// <summary>
		/// Always three slots; the reference is readonly but each entry can still be set.
		/// </summary>
		internal readonly WeldaVo.Guncraft.model.Perks.PerkId[] Perks = new WeldaVo.Guncraft.model.Perks.PerkId[NumberOfPerks];

		internal ServerClass(string name) {
			Name = name;
		}
	}
}
