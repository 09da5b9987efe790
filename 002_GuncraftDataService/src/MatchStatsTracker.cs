/*
 * Accumulates one match's statistics in counters and weapon tables, then packs them into a
 * GameStatistics record. The constructor calls Reset, so a new tracker starts at zero, and Reset
 * can be called again to reuse it for the next match.
 */
using GuncraftDataService;
using System;
using System.Collections.Generic;

internal sealed class MatchStatsTracker
{
    internal float Distance;
    internal int BlocksBuilt;
    internal int BlocksDestroyed;
    internal float ScoreMultiplier;
    internal int MaxWave;
    internal int Score;
    internal int SiegeBlocksBuilt;
    internal int SiegeBlocksDestroyed;
    internal Dictionary<WeaponKind, WeaponStatistics> WeaponStatsByType = new Dictionary<WeaponKind, WeaponStatistics>();
    internal Dictionary<uint, WeaponStatistics> WeaponStatsById = new Dictionary<uint, WeaponStatistics>();

    internal MatchStatsTracker()
    {
        Reset();
    }

    internal void Reset()
    {
        Distance = 0f;
        BlocksDestroyed = 0;
        BlocksBuilt = 0;
        ScoreMultiplier = 0f;
        MaxWave = 0;
        Score = 0;
        WeaponStatsByType.Clear();
        WeaponStatsById.Clear();
        SiegeBlocksBuilt = 0;
        SiegeBlocksDestroyed = 0;
    }

    /// <summary>
    /// The weapon array is sized and filled from WeaponStatsByType only, in dictionary enumeration
    /// order; WeaponStatsById and ScoreMultiplier are not written into the record. The date is
    /// taken at call time in UTC.
    /// </summary>
    internal GameStatistics CreateSnapshot()
    {
        GameStatistics statistics = new GameStatistics();
        statistics.blocks_built = BlocksBuilt;
        statistics.blocks_destroyed = BlocksDestroyed;
        statistics.distance = Distance;
        statistics.game_date = DateTime.UtcNow;
        statistics.weapon_stats = new WeaponStatistics[WeaponStatsByType.Count];
        statistics.score = Score;
        statistics.max_wave = MaxWave;
        statistics.siege_blocks_built = SiegeBlocksBuilt;
        statistics.siege_blocks_destroyed = SiegeBlocksDestroyed;
        WeaponStatsByType.Values.CopyTo(statistics.weapon_stats, 0);
        return statistics;
    }
}
