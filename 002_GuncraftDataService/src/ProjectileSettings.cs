/*
 * Holds three pieces of game data: a two-level cache, a projectile settings record and an item
 * that ignores pickup and drop. MultiKeyCache maps a pair of uint keys to a value, with an outer
 * dictionary of inner dictionaries. Storing a default value removes that entry instead of keeping
 * it. ProjectileSettings holds fixed projectile values. Its size grows with the launch power of
 * the local player's catapult when its Kind is Catapult. EmptyItem is an Entity whose pickup and
 * drop requests do nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[DefaultMember("Item")]
sealed class MultiKeyCache<T0>
{
	/// <summary>
	/// Maps each outer key to its own inner dictionary. Store and RemoveEntry never leave an empty
	/// inner dictionary behind, but RemoveFromAllBuckets can.
	/// </summary>
	protected Dictionary<uint, Dictionary<uint, T0>> buckets;

	internal MultiKeyCache()
	{
		this.buckets = new Dictionary<uint, Dictionary<uint, T0>>();
	}

	internal T0 Get(uint outerKey, uint innerKey)
	{
		return this.Lookup(outerKey, innerKey);
	}

	internal void Set(uint outerKey, uint innerKey, T0 value)
	{
		this.Store(outerKey, innerKey, value);
	}

	/// <summary>
	/// Returns default(T0) when either key is missing. Since Store never keeps default values, a
	/// default result means there is no entry.
	/// </summary>
	internal T0 Lookup(uint outerKey, uint innerKey)
	{
		Dictionary<uint, T0> dictionary;
		if (!this.buckets.TryGetValue(outerKey, out dictionary))
		{
			return default(T0);
		}
		T0 result = default(T0);
		if (dictionary.TryGetValue(innerKey, out result))
		{
			return result;
		}
		return default(T0);
	}

	internal void Store(uint outerKey, uint innerKey, T0 value)
	{
		// A default value means null for reference types and zero for numbers. Storing one deletes
		// the pair, so the cache never holds it as a real entry.
		if (!EqualityComparer<T0>.Default.Equals(value, default(T0)))
		{
			Dictionary<uint, T0> dictionary;
			if (!this.buckets.TryGetValue(outerKey, out dictionary))
			{
				dictionary = new Dictionary<uint, T0>();
				this.buckets.Add(outerKey, dictionary);
			}
			dictionary[innerKey] = value;
			return;
		}
		this.RemoveEntry(outerKey, innerKey);
	}

	internal void RemoveEntry(uint outerKey, uint innerKey)
	{
		Dictionary<uint, T0> dictionary;
		if (!this.buckets.TryGetValue(outerKey, out dictionary))
		{
			return;
		}
		dictionary.Remove(innerKey);
		// Drops the emptied bucket so that the outer dictionary only lists outer keys that still
		// hold values.
		if (dictionary.Count == 0)
		{
			this.buckets.Remove(outerKey);
		}
	}

	internal IEnumerable<T0> EnumerateBucketValues(uint outerKey)
	{
		Dictionary<uint, T0> bucket;
		if (!this.buckets.TryGetValue(outerKey, out bucket))
		{
			yield break;
		}
		foreach (KeyValuePair<uint, T0> entry in bucket)
		{
			yield return entry.Value;
		}
	}

	internal void RemoveBucket(uint outerKey)
	{
		this.buckets.Remove(outerKey);
	}

	/// <summary>
	/// Unlike RemoveEntry, this leaves buckets in place even when they become empty.
	/// </summary>
	internal void RemoveFromAllBuckets(uint innerKey)
	{
		foreach (KeyValuePair<uint, Dictionary<uint, T0>> keyValuePair in this.buckets)
		{
			keyValuePair.Value.Remove(innerKey);
		}
	}

	internal int CountInBucket(uint outerKey)
	{
		Dictionary<uint, T0> dictionary;
		if (this.buckets.TryGetValue(outerKey, out dictionary))
		{
			return dictionary.Count;
		}
		return 0;
	}

	internal IEnumerable<T0> EnumerateKeyedValues(uint innerKey)
	{
		foreach (KeyValuePair<uint, Dictionary<uint, T0>> keyValuePair in this.buckets)
		{
			T0 result;
			if (keyValuePair.Value.TryGetValue(innerKey, out result))
			{
				yield return result;
			}
		}
	}

	/// <summary>
	/// Counts the outer buckets that contain innerKey. For example, if inner key 5 sits under outer
	/// keys 1 and 3, the result is 2.
	/// </summary>
	internal uint CountBucketsContaining(uint innerKey)
	{
		uint num = 0U;
		foreach (KeyValuePair<uint, Dictionary<uint, T0>> keyValuePair in this.buckets)
		{
			if (keyValuePair.Value.ContainsKey(innerKey))
			{
				num += 1U;
			}
		}
		return num;
	}
}
sealed class ProjectileSettings
{
	internal readonly int Level;

	internal readonly float weight;

	float baseSize;

	/// <summary>
	/// The constructor does not set Kind, so it keeps its default value until something assigns it.
	/// GetScaledSize depends on it.
	/// </summary>
	internal WeaponKind Kind;

	internal readonly int cost;

	internal readonly float delay;

	internal readonly int charges;

	internal readonly bool IsAutomatic;

	internal readonly bool IsPiercing;

	internal readonly float spread;

	internal readonly int burstCount;

	internal readonly bool IsHoming;

	internal readonly int ammo;

	internal ProjectileSettings(int level, float weight, float baseSize, int cost, float delay, int charges, bool isAutomatic, bool isPiercing, float spread, int burstCount, bool isHoming, int ammo)
	{
		this.Level = level;
		this.weight = weight;
		this.SetBaseSize(baseSize);
		this.cost = cost;
		this.delay = delay;
		this.charges = charges;
		this.IsAutomatic = isAutomatic;
		this.IsPiercing = isPiercing;
		this.spread = spread;
		this.burstCount = burstCount;
		this.IsHoming = isHoming;
		this.ammo = ammo;
	}

	internal float GetScaledSize()
	{
		float result;
		// Scaling needs both conditions: Kind is Catapult and the local player's vehicle is a
		// Catapult. With a base size of 2 and a launch power of 1.5, the result is 3. Otherwise
		// the base size is returned unchanged.
		if (this.Kind == WeaponKind.Catapult && GameContext.Session.GetLocalPlayer().Vehicle is Catapult)
		{
			result = ((Catapult)(GameContext.Session.GetLocalPlayer().Vehicle)).GetLaunchPower() * this.baseSize;
		}
		else
		{
			result = this.baseSize;
		}
		return result;
	}

	internal void SetBaseSize(float size)
	{
		this.baseSize = size;
	}

	/// <summary>
	/// Returns the unscaled size, unlike GetScaledSize.
	/// </summary>
	internal float GetBaseSize()
	{
		return this.baseSize;
	}

	// The name other classes use for IsPiercing.
	internal bool PiercesArmor { get { return this.IsPiercing; } }
}

internal sealed class EmptyItem : Entity
{
	internal EmptyItem(VehicleKind itemType, string nameKey, int slotId, string descriptionKey, bool isStackable) : base(itemType, nameKey, slotId, descriptionKey, isStackable)
	{
	}

	/// <summary>
	/// This override and SendDropRequest are empty, so this item sends no pickup or drop request.
	/// </summary>
	internal override void SendPickupRequest(PlayerCharacter player, bool flag)
	{
	}

	internal override void SendDropRequest(PlayerCharacter player)
	{
	}
}
