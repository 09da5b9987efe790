using System.Linq;

// The extremes of the weapon table (GameState2.WeaponDefinitions) that the loadout HUD scales its stat bars by.
internal static class WeaponStatLimits
{
    internal static int MinAutoFireDelay
    {
        get { return GameState2.WeaponDefinitions.Values.Where(d => d.Stats.IsAutomatic).Min(d => d.SpawnInfo.InitialCooldown); }
    }

    internal static int MinShotDelay
    {
        get { return GameState2.WeaponDefinitions.Values.Min(d => d.SpawnInfo.InitialCooldown); }
    }

    internal static int MaxDamage
    {
        get { return GameState2.WeaponDefinitions.Values.Where(d => !GameState2.IsMeleeTool(d.Kind)).Max(d => d.Stats.cost); }
    }

    internal static int MaxMeleeDamage
    {
        get { return GameState2.WeaponDefinitions.Values.Where(d => GameState2.IsMeleeTool(d.Kind)).Max(d => d.Stats.cost); }
    }

    internal static float MaxRange
    {
        get { return GameState2.WeaponDefinitions.Values.Max(d => d.Stats.Level); }
    }

    internal static int MaxCapacity
    {
        get { return GameState2.WeaponDefinitions.Values.Max(d => d.Model.RowCount); }
    }
}
