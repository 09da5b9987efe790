/*
 * Combines the first GetPartCount of three WeaponPart slots. Damage, fire rate, recoil and
 * accuracy multiply starting from 1, and capacity adds starting from 0. The constructor loads the
 * localized name and sets the count to 3.
 */
using System;

/// <summary>
/// A weapon made of up to three parts whose stats are combined.
/// </summary>
internal sealed class WeaponDefinition
{
	internal TierKind Owner;
	internal string Name;
	private readonly string nameKey;
	internal WeaponPart[] Parts;
	private int partCount;

	internal WeaponDefinition(TierKind owner, string nameKey, WeaponPart first, WeaponPart second, WeaponPart third)
	{
		Owner = owner;
		this.nameKey = nameKey;
		LoadName();
		Parts = new WeaponPart[3] { first, second, third };
		SetPartCount(3);
	}

	internal int GetPartCount()
	{
		return partCount;
	}

	internal void SetPartCount(int count)
	{
		// Clamps to 1–3: 0 becomes 1 and 5 becomes 3, matching the three slots the constructor
		// creates.
		partCount = Math.Max(1, Math.Min(count, 3));
	}

	internal float GetTotalDamage()
	{
		// Damages of 1.2, 0.5 and 2 give 1.2.
		float total = 1f;
		for (int i = 0; i < GetPartCount(); i++)
			total *= Parts[i].Damage;
		return total;
	}

	internal float GetTotalFireRate()
	{
		float total = 1f;
		for (int i = 0; i < GetPartCount(); i++)
			total *= Parts[i].FireRate;
		return total;
	}

	internal int GetTotalCapacity()
	{
		int total = 0;
		for (int i = 0; i < GetPartCount(); i++)
			total += Parts[i].Capacity;
		return total;
	}

	internal float GetTotalRecoil()
	{
		float total = 1f;
		for (int i = 0; i < GetPartCount(); i++)
			total *= Parts[i].Recoil;
		return total;
	}

	internal float GetTotalAccuracy()
	{
		float total = 1f;
		for (int i = 0; i < GetPartCount(); i++)
			total *= Parts[i].Accuracy;
		return total;
	}

	internal void LoadName()
	{
		Name = DenyMessages.GetResourceManager().GetString(nameKey, DenyMessages.GetResourceCulture());
	}

	/// <summary>
	/// True if any counted part has any bit of feature set. Parts past the count are ignored.
	/// </summary>
	internal bool HasFlag(WeaponPart.Feature feature)
	{
		for (int i = 0; i < GetPartCount(); i++)
		{
			if ((Parts[i].Flags & (int)feature) != 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// index is not bounded by the part count.
	/// </summary>
	internal string GetPartText(int index)
	{
		return Parts[index].Text;
	}
}
