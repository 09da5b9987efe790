/*
 * Describes one weapon item, built in one of two ways. A local item has a WeaponKind and a
 * resource key that LoadName turns into a localized Name. A networked item has a network ID, a
 * literal name and Kind set to None. Both constructors write the definition's Kind into the stats
 * object they are given, so that object's Kind always matches this definition.
 */
using Microsoft.Xna.Framework;

sealed class ItemDefinition
{
    internal readonly WeaponKind Kind;
    internal readonly bool IsNetworked;
    internal readonly uint NetworkId;
    private readonly string nameKey;
    internal string Name;
    internal readonly Faction Icon;
    internal readonly FireMode Sound;
    internal readonly DisplayOptions Rules;
    internal readonly ProjectileSettings Stats;
    internal readonly ItemEffects Effects;
    internal readonly SlotInfo Model;
    internal readonly ArenaLayout SpawnInfo;
    internal bool IsEnabled;

    internal ItemDefinition(WeaponKind kind, string nameKey, Faction icon, FireMode sound, DisplayOptions rules, ProjectileSettings stats, ItemEffects effects, SlotInfo model, ArenaLayout spawnInfo, bool enabled)
    {
        Kind = kind;
        // Local items are never networked and keep NetworkId 0.
        IsNetworked = false;
        NetworkId = 0u;
        this.nameKey = nameKey;
        // LoadName reads nameKey, so nameKey must be assigned before this call.
        LoadName();
        Icon = icon;
        Sound = sound;
        Rules = rules;
        Stats = stats;
        Stats.Kind = Kind;
        Effects = effects;
        Model = model;
        SpawnInfo = spawnInfo;
        IsEnabled = enabled;
    }

    internal ItemDefinition(uint networkId, string name, Faction icon, FireMode sound, DisplayOptions rules, ProjectileSettings stats, ItemEffects effects, SlotInfo model, ArenaLayout spawnInfo, bool enabled)
    {
        NetworkId = networkId;
        IsNetworked = true;
        Kind = WeaponKind.None;
        Name = name;
        Icon = icon;
        Sound = sound;
        Rules = rules;
        Stats = stats;
        // Kind was set to None just above, so networked items give the stats object Kind None, and
        // IsCatapult is false for them.
        Stats.Kind = Kind;
        Effects = effects;
        Model = model;
        SpawnInfo = spawnInfo;
        IsEnabled = enabled;
    }

    internal bool IsCatapult()
    {
        return Kind == WeaponKind.XYZ_Catapult;
    }

    /// <summary>
    /// Name is not readonly, so calling this again after the resource culture changes refreshes the
    /// localized name.
    /// </summary>
    internal void LoadName()
    {
        Name = ResourceStrings2.GetResourceManager().GetString(nameKey, ResourceStrings2.GetResourceCulture());
    }
}
