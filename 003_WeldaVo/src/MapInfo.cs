/*
 * Describes one map entry as a bundle of settings objects. Built-in entries use the first
 * constructor: they take a weapon and a resource key, Id is 0, and Name comes from the localized
 * resources via ResolveName. Custom entries use the second constructor: they take an id (MapFile
 * passes its file hash) and a literal name, with Weapon set to None. Both constructors write this
 * map's weapon into the RuleSet they receive, which changes that RuleSet object.
 */
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;

sealed class MapInfo
{
    internal readonly WeaponKind Weapon;

    internal readonly bool IsCustom;

    internal readonly uint Id;

    readonly string nameKey;

    internal string Name;
    internal readonly ItemCategory Team;

    internal readonly AttackMode Mode;

    internal readonly MatchSettings Physics;

    internal readonly RuleSet Rules;

    internal readonly TeamStyle Appearance;

    internal readonly SpawnSlot Spawn;

    internal readonly RoundRules
        Round;
    internal bool Enabled;
    internal MapInfo(WeaponKind weapon, string key, ItemCategory team, AttackMode mode, MatchSettings physics, RuleSet rules, TeamStyle appearance,
                         SpawnSlot spawn, RoundRules round, bool enabled)
    {
        Weapon = weapon;
        IsCustom = false;
        Id = 0;
        nameKey = key;
        // Runs after nameKey is assigned, because ResolveName looks that key up.
        ResolveName();
        Team = team;
        Mode = mode;
        Physics = physics;
        Rules = rules;
        Rules.Weapon = Weapon;
        Appearance = appearance;
        Spawn = spawn;
        Round = round;
        Enabled = enabled;
    }

    internal MapInfo(uint id, string name, ItemCategory team, AttackMode mode, MatchSettings physics, RuleSet rules, TeamStyle appearance,
                         SpawnSlot spawn, RoundRules round, bool enabled)
    {
        Id = id;
        IsCustom = true;
        Weapon = WeaponKind.None;
        Name = name;
        Team = team;
        Mode = mode;
        Physics = physics;
        Rules = rules;
        Rules.Weapon = Weapon;
        Appearance = appearance;
        Spawn = spawn;
        Round = round;
        Enabled = enabled;
    }

    internal bool IsCatapult() => Weapon == WeaponKind.XYZ_Catapult;

    /// <summary>
    /// Reads the resource string for nameKey in the current resource culture. Calling it again
    /// refreshes Name, for example after the culture changes.
    /// </summary>
    internal void ResolveName()
    {
        Name = DenyMessages.GetResourceManager().GetString(nameKey, DenyMessages.GetResourceCulture());
    }
}
