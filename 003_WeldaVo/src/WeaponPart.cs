using System;

/// <summary>
/// Contains the stats of a weapon part and its localized text.
/// </summary>
internal sealed partial class WeaponPart
{
	internal float Damage;
	internal float FireRate;
	internal int Capacity;
	internal float Recoil;
	internal float Accuracy;
	internal int Flags;
	private readonly string textKey;
	internal string Text;

	internal WeaponPart(string textKey, float damage, float fireRate, int capacity, float recoil, float accuracy, int flags)
	{
		this.textKey = textKey;
		LoadText();
		this.Damage = damage;
		this.FireRate = fireRate;
		this.Capacity = capacity;
		this.Recoil = recoil;
		this.Accuracy = accuracy;
		this.Flags = flags;
	}

	internal void LoadText()
	{
		Text = DenyMessages.GetResourceManager().GetString(textKey, DenyMessages.GetResourceCulture());
	}

	/// <summary>
	/// Bits of Flags: each value a distinct power of two, so one weapon part can carry several.
	/// </summary>
	internal enum Feature
	{
	}
}
