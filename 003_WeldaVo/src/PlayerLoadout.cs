/// <summary>
/// Contains the selections of a player loadout.
/// </summary>
internal sealed class PlayerLoadout
{
	internal WeaponKind Category;
	internal TierKind Item;
	internal bool IsDefault;
	internal uint Cost;

	/// <summary>
	/// Only Name is set here; every other field keeps its initializer or its type's default until
	/// assigned.
	/// </summary>
	internal PlayerLoadout(string name)
	{
		this.Name = name;
	}

	internal string Name;
	internal ClassKind Skin;
	internal WeldaVo.Guncraft.SkinId Emblem;
	internal bool IsEquipped;
	internal uint Rank;
	internal WeaponKind PrimaryWeapon = WeaponKind.XYZ_AssaultRifle;
	internal WeaponKind MeleeWeapon = WeaponKind.XYZ_PickAxe;
	/// <summary>
	/// Slots starts with two entries cast from raw numbers. Perks is a fixed array of three that
	/// starts with default PerkId values.
	/// </summary>
	internal GameContext[] Slots = new GameContext[2]
	{
		(GameContext)1,
		(GameContext)5
	};
	internal readonly WeldaVo.Guncraft.model.Perks.PerkId[] Perks = new WeldaVo.Guncraft.model.Perks.PerkId[3];
}
