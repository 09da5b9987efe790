using System;

/// <summary>
/// Contains the stats of a profile part and its localized text.
/// </summary>
internal sealed partial class ProfilePart
{
	internal int Capacity;
	internal float Damage;
	internal float FireRate;
	internal int Level;
	internal float Accuracy;
	internal int Flags;
	internal string Text;
	private readonly string textKey;

	internal ProfilePart(string textKey, int capacity, float damage, float fireRate, int level, float accuracy, int flags)
	{
		this.textKey = textKey;
		LoadText();
		this.Capacity = capacity;
		this.Damage = damage;
		this.FireRate = fireRate;
		this.Level = level;
		this.Accuracy = accuracy;
		this.Flags = flags;
	}

	internal void LoadText()
	{
		Text = DenyMessages.GetResourceManager().GetString(textKey, DenyMessages.GetResourceCulture());
	}

	/// <summary>
	/// Bits of Flags: each value a distinct power of two, so one profile part can carry several.
	/// </summary>
	internal enum Feature
	{
	}
}
