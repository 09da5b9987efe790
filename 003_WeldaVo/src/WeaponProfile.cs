/*
 * Combines three ProfilePart objects over the first partCount entries. Capacity sums from 0;
 * damage, fire rate and accuracy multiply from 1; and the level is the highest part level. The
 * name is read from the localized resources at construction.
 */
using System;

/// <summary>
/// A class profile made of three parts whose stats are combined.
/// </summary>
internal sealed class WeaponProfile
{
	internal ClassKind Owner;
	internal string Name;
	private readonly string nameKey;
	internal ProfilePart[] Parts;
	/// <summary>
	/// Set to 3 by the constructor and never clamped; every loop reads this many entries of Parts.
	/// </summary>
	internal int partCount;

	internal WeaponProfile(ClassKind owner, string nameKey, ProfilePart first, ProfilePart second, ProfilePart third)
	{
		Owner = owner;
		this.nameKey = nameKey;
		LoadName();
		Parts = new ProfilePart[3] { first, second, third };
		partCount = 3;
	}

	internal int GetTotalCapacity()
	{
		int total = 0;
		for (int i = 0; i < partCount; i++)
			total += Parts[i].Capacity;
		return total;
	}

	internal float GetTotalDamage()
	{
		float total = 1f;
		for (int i = 0; i < partCount; i++)
			total *= Parts[i].Damage;
		return total;
	}

	internal float GetTotalFireRate()
	{
		float total = 1f;
		for (int i = 0; i < partCount; i++)
			total *= Parts[i].FireRate;
		return total;
	}

	internal float GetTotalAccuracy()
	{
		float total = 1f;
		for (int i = 0; i < partCount; i++)
			total *= Parts[i].Accuracy;
		return total;
	}

	internal int GetMaxLevel()
	{
		// Starts at 0, so levels 2, 5 and 3 give 5, and all-negative levels give 0.
		int level = 0;
		for (int i = 0; i < partCount; i++)
		{
			if (Parts[i].Level > level)
				level = Parts[i].Level;
		}
		return level;
	}

	internal void LoadName()
	{
		Name = DenyMessages.GetResourceManager().GetString(nameKey, DenyMessages.GetResourceCulture());
	}

	internal bool HasFlag(ProfilePart.Feature feature)
	{
		for (int i = 0; i < partCount; i++)
		{
			if ((Parts[i].Flags & (int)feature) != 0)
				return true;
		}
		return false;
	}

	internal string GetPartText(int index)
	{
		return Parts[index].Text;
	}
}
