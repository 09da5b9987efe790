/// <summary>
/// Holds one item's stats (tier, damage, cooldown, ammo, weight, cost) and a description looked up
/// by resource key in the ResourceStrings2 culture. LoadDescription runs in the constructor and can
/// be called again to refresh the text.
/// </summary>
internal sealed class ItemDefinition2
{
    /// <summary>Builder-class effects, tested as bits of Cost (server: ConstructionClassInfo.AddedEffects).</summary>
    internal enum Controls
    {
        /// <summary>
        /// Values are distinct powers of two, so they can be combined and tested as separate bits.
        /// </summary>
        CheapBuild = 1,
        MaxPrefabTimer = 2,
        WomStyle = 4
    }

    internal int Tier;
    internal float Damage;
    internal float Cooldown;
    internal int Ammo;
    internal float Weight;
    internal int Cost;

    internal string Description;
    private readonly string descriptionKey;

    internal ItemDefinition2(string descriptionKey, int tier, float damage, float cooldown, int ammo, float weight, int cost)
    {
        this.descriptionKey = descriptionKey;
        // Runs before the stat fields are set; it depends only on descriptionKey, which is
        // assigned just above.
        this.LoadDescription();

        this.Tier = tier;
        this.Damage = damage;
        this.Cooldown = cooldown;
        this.Ammo = ammo;
        this.Weight = weight;
        this.Cost = cost;
    }

    internal void LoadDescription()
    {
        this.Description = ResourceStrings2.GetResourceManager().GetString(this.descriptionKey, ResourceStrings2.GetResourceCulture());
    }
}
