/*
 * Chooses spawn positions for remote players and records projectile and item hits into the shared
 * hits list. ChooseSpawnPosition sends spectators to the world center and checkpoint spawns to a
 * checkpoint. Otherwise it pools the red and blue spawn blocks the player may use, then picks one
 * by player id in Race mode, or by a random search that prefers candidates with no enemy within 16
 * units. When no spawn blocks exist it falls back to FindRandomSurfacePoint or FindFallbackSpawn.
 * AddRecord and AddSimpleRecord each build one HitRecord and append it to hits.
 */
#define LOG

using System;
using System.Collections.Generic;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;

internal sealed partial class GameHost2
{
    /// <summary>
    /// Chooses where a player is spawned.
    /// </summary>
    /// <param name="player">Specifies the player to spawn.</param>
    /// <returns>The spawn position.</returns>
    internal Vector3 ChooseSpawnPosition(RemotePlayer player)
    {
        // Spectators skip every spawn rule and appear at the world center.
        if (player.CurrentTeam == Team.XYZ_Spectator)
        {
            return WorldManager.WorldCenter;
        }

        // A checkpoint spawn is used in Race mode while SpawnTimerTicks is nonzero, or in any mode
        // while SpawnDelayTicks is nonzero.
        if ((GameState.Session.Mode == GameMode.Race && player.SpawnTimerTicks != 0) || player.SpawnDelayTicks != 0)
        {
            // A zero SpawnDelayTicks can only reach here through the Race timer, so the last
            // checkpoint is used. Otherwise SpawnDelayTicks is a one-based index: a value of 1
            // picks Checkpoints[0]. Both cases need a non-empty Checkpoints list.
            if (player.SpawnDelayTicks == 0)
            {
                return WorldManager.Checkpoints[WorldManager.Checkpoints.Count - 1].Item1.ToVector3();
            }
            return WorldManager.Checkpoints[player.SpawnDelayTicks - 1].Item1.ToVector3();
        }

        GameState2.Log.Write(ResourceStrings.ResolveString(474083782));
        GridPoint spawnPoint;
        if (WorldManager.SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) || WorldManager.SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn))
        {
            List<GridPoint> candidates = new List<GridPoint>();
            if (WorldManager.SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn))
            {
                // TeamLocked is indexed by the current mode. When it is unlocked, every player may
                // use both colours' spawns; when locked, only their own team's.
                if (!GameState.Session.TeamLocked[(int)GameState.Session.Mode] || player.CurrentTeam == Team.XYZ_Red)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474083801));
                    candidates.AddRange(WorldManager.SpawnPoints[BlockType.XYZ_RedSpawn]);
                }
            }
            if (WorldManager.SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn))
            {
                if (!GameState.Session.TeamLocked[(int)GameState.Session.Mode] || player.CurrentTeam == Team.XYZ_Blue)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474083838));
                    candidates.AddRange(WorldManager.SpawnPoints[BlockType.XYZ_BlueSpawn]);
                }
            }
            GameState2.Log.Write(candidates.Count + ResourceStrings.ResolveString(474083740));

            // The list can be empty when teams are locked and the player's team has no spawn
            // blocks.
            if (candidates.Count == 0)
            {
                if (AllowBuilds || AllowVehicles)
                {
                    // Uses the centre column of chunk 1000 at height 1. For example, with a chunk
                    // size of 16, X would be 1000 * 16 + 8 = 16008.
                    spawnPoint = new GridPoint((uint)(1000 * Chunk.ChunkSize.X + Chunk.ChunkSize.X / 2), 1u,
                        (uint)(1000 * Chunk.ChunkSize.Z + Chunk.ChunkSize.Z / 2));
                }
                else if (Options != default(ColorChoice))
                {
                    // A random surface point is used only when Options differs from the default
                    // ColorChoice.
                    spawnPoint = FindRandomSurfacePoint();
                }
                else
                {
                    spawnPoint = FindFallbackSpawn();
                }
                return spawnPoint.ToVector3();
            }

            if (GameState.Session.Mode == GameMode.Race)
            {
                // Race spawns are spread by player id, not at random. Player 7 with 3 candidates
                // gets candidates[1].
                return candidates[player.PlayerId % candidates.Count].ToVector3();
            }

            GridPoint best = candidates[0];
            // Starting at float.MinValue lets the first rejected candidate always become the best
            // so far.
            float bestMinDistance = float.MinValue;
            float bestNearestDistance = float.MinValue;
            GridPoint bestNearestPoint = GridPoint.Zero;
            // Each pass draws a random candidate from those still in the list. A rejected
            // candidate is removed, so the loop ends after at most the original count of passes.
            while (candidates.Count > 0)
            {
                GridPoint candidate = candidates[GameState2.RandomSource.Next(candidates.Count)];
                GameState2.Log.Write(ResourceStrings.ResolveString(474083652) + candidate);
                bool enemyClose = false;
                float minDistance = float.MaxValue;
                float nearestDistance = float.MaxValue;
                GridPoint nearestPoint = GridPoint.Zero;
                foreach (RemotePlayer other in roundManager.players.Values)
                {
                    if (player != other)
                    {
                        // When IsEnabledForMode returns false, every other player counts as a
                        // threat; when it returns true, only players on a different team do.
                        if (!GameState.Session.IsEnabledForMode() || player.CurrentTeam != other.CurrentTeam)
                        {
                            // Distances stay squared. The 256 threshold means 16 units, and the
                            // later 4 threshold means 2 units.
                            float distance = Vector3.DistanceSquared(candidate.ToVector3(), other.Position);
                            if (distance < nearestDistance)
                            {
                                nearestDistance = distance;
                                // The nearest threat's position is truncated to unsigned grid
                                // coordinates, for use in the push-away step.
                                nearestPoint = new GridPoint((uint)other.Position.X, (uint)other.Position.Y, (uint)other.Position.Z);
                            }
                            if (distance < minDistance)
                            {
                                minDistance = distance;
                            }
                            if (distance < 256f)
                            {
                                enemyClose = true;
                            }
                        }
                    }
                }

                // The first candidate with no threat inside 16 units is taken at once. This
                // includes a candidate when no threats exist at all, because the distances then
                // stay at float.MaxValue.
                if (!enemyClose)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474083678));
                    best = candidate;
                    bestNearestDistance = nearestDistance;
                    bestNearestPoint = nearestPoint;
                    break;
                }

                candidates.Remove(candidate);
                // Among rejected candidates, the one whose closest threat is farthest away wins.
                // For example, squared minimums of 100 and 196 keep the 196 candidate.
                if (minDistance > bestMinDistance)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474083584));
                    best = candidate;
                    bestMinDistance = minDistance;
                    bestNearestDistance = nearestDistance;
                    bestNearestPoint = nearestPoint;
                }
                else
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474083645));
                }
            }
            GameState2.Log.Write(ResourceStrings.ResolveString(474083542));

            // At least one pass always sets bestNearestDistance, so this test checks whether a
            // threat stands within 2 units of the chosen spawn.
            if (bestNearestDistance <= 4f)
            {
                // The direction points from the spawn toward the threat, flattened so the push
                // stays horizontal.
                Vector3 away = bestNearestPoint.ToVector3() - best.ToVector3();
                away.Y = 0f;
                // A threat directly above or below would give a zero vector, and normalising it
                // would produce NaN. Forward is used instead.
                if (away == Vector3.Zero)
                {
                    away = Vector3.Forward;
                }
                away.Normalize();
                // Tries offsets of 3, 2, 1 and then 0 units away from the threat, stopping at the
                // first loaded position. If none is loaded, the spawn ends on the original point.
                int step = 3;
                Vector3 origin = best.ToVector3();
                do
                {
                    best = new GridPoint(origin - away * step);
                    step--;
                } while (!WorldManager.IsPositionLoaded(best.X, best.Y, best.Z) && step >= 0);
            }
            spawnPoint = best;
        }
        else if (Options != default(ColorChoice))
        {
            spawnPoint = FindRandomSurfacePoint();
        }
        else
        {
            spawnPoint = FindFallbackSpawn();
        }
        return spawnPoint.ToVector3();
    }

    /// <summary>
    /// Picks a random point on top of the terrain.
    /// </summary>
    /// <returns>The chosen point.</returns>
    private static GridPoint FindRandomSurfacePoint()
    {
        Vector3 position = WorldManager.RandomWorldPosition();
        Chunk chunk = WorldManager.GetChunkAt(position);
        // Without a loaded chunk there is no terrain height, so a fixed height of 15 is used.
        if (chunk == null)
        {
            return new GridPoint((uint)position.X, 15u, (uint)position.Z);
        }
        // The modulo turns world X and Z into the column within the chunk, and the +1 places the
        // spawn just above the top solid block.
        return new GridPoint((uint)position.X,
            chunk.GetTopSolidY((byte)((uint)position.X % Chunk.ChunkSize.X), (byte)((uint)position.Z % Chunk.ChunkSize.Z)) + 1u,
            (uint)position.Z);
    }

    /// <summary>
    /// Spawns near the world center, stepping away from the closest player.
    /// </summary>
    /// <returns>The spawn point.</returns>
    private GridPoint FindFallbackSpawn()
    {
        GameState2.Log.Write(ResourceStrings.ResolveString(474084885));
        // Starts at the world centre's X and Z at height 15.
        GridPoint spawnPoint = new GridPoint((uint)WorldManager.WorldCenter.X, 15u, (uint)WorldManager.WorldCenter.Z);
        Vector3 spawnPosition = spawnPoint.ToVector3();
        float nearestDistance = float.MaxValue;
        GridPoint nearestPoint = GridPoint.Zero;
        // All players are checked here, with no team filter.
        foreach (RemotePlayer player in roundManager.players.Values)
        {
            Vector3 offset = player.Position - spawnPosition;
            if (offset.LengthSquared() < nearestDistance)
            {
                nearestDistance = offset.LengthSquared();
                nearestPoint = new GridPoint((uint)player.Position.X, (uint)player.Position.Y, (uint)player.Position.Z);
            }
        }

        // A player within 2 units pushes the spawn 3 units horizontally away. This happens once,
        // without checking that the new position is loaded.
        if (nearestDistance <= 4f)
        {
            Vector3 away = nearestPoint.ToVector3() - spawnPoint.ToVector3();
            away.Y = 0f;
            if (away == Vector3.Zero)
            {
                away = Vector3.Forward;
            }
            away.Normalize();
            spawnPoint = new GridPoint(spawnPoint.ToVector3() - away * 3f);
        }
        return spawnPoint;
    }

    /// <summary>
    /// Records a hit made by a projectile.
    /// </summary>
    /// <param name="target">The object that was hit.</param>
    /// <param name="slot">The hit primitive.</param>
    /// <param name="projectile">The projectile that hit.</param>
    internal void AddRecord(SceneObject target, byte slot, Projectile projectile)
    {
        HitRecord record = default(HitRecord);
        // The target must be a RemotePlayer or a MonsterActor; any other SceneObject makes the
        // cast throw InvalidCastException.
        short targetId = target is RemotePlayer ? ((RemotePlayer)target).PlayerId : ((MonsterActor)target).Slot;
        // The target's id goes into Angle, the attacker's slot into Direction, the player flag
        // into IsFlipped, and the hit primitive slot into Team.
        record.Angle = targetId;
        record.Direction = projectile.OwnerSlot;
        record.IsFlipped = target is RemotePlayer;
        record.Slot = (byte)projectile.Definition.Kind;
        record.IsHidden = projectile.Definition.IsNetworked;
        record.Tick = projectile.Definition.NetworkId;
        record.Team = slot;
        record.IsDefault = projectile.IsGrounded;
        // Players take the projectile's Damage and monsters its SplashDamage. The result is scaled
        // by the hit primitive's multiplier and truncated, so 25 × 0.5 records 12.
        int damage = target is RemotePlayer ? projectile.Damage : projectile.SplashDamage;
        record.Score = (int)(damage * target.Primitives[slot].DamageMultiplier);
        hits.Add(record);
    }

    /// <summary>
    /// Records a hit with a given score.
    /// </summary>
    /// <param name="target">The object that was hit.</param>
    /// <param name="slot">The hit primitive.</param>
    /// <param name="direction">The slot of the attacker.</param>
    /// <param name="item">The item that hit.</param>
    /// <param name="score">The score of the hit.</param>
    internal void AddSimpleRecord(SceneObject target, byte slot, byte direction, ItemDefinition item, int score)
    {
        // Fills the same fields as AddRecord, but the attacker slot and score come from the
        // caller.
        HitRecord record = default(HitRecord);
        short targetId = target is RemotePlayer ? ((RemotePlayer)target).PlayerId : ((MonsterActor)target).Slot;
        record.Angle = targetId;
        record.Direction = direction;
        record.IsFlipped = target is RemotePlayer;
        record.Slot = (byte)item.Kind;
        record.IsHidden = item.IsNetworked;
        record.Tick = item.NetworkId;
        record.Team = slot;
        // Direct records never carry the grounded flag.
        record.IsDefault = false;
        // The score is stored exactly as passed, with no primitive multiplier applied.
        record.Score = score;
        hits.Add(record);
    }

    /// <summary>
    /// Orders players by descending rank.
    /// </summary>
    private struct DescendingRankComparer : IComparer<RemotePlayer>
    {
        public int Compare(RemotePlayer player1, RemotePlayer player2)
        {
            // Negating the comparison puts the larger TargetIndex first, so a player with 5 sorts
            // ahead of one with 2.
            return -player1.TargetIndex.CompareTo(player2.TargetIndex);
        }
    }

    internal struct ChatEntry
    {
        internal bool IsActive;
        internal float Width;
        internal float Height;
        internal float Depth;
        internal Vector3 MinBounds;
        internal Vector3 MaxBounds;
        internal byte Team;
        internal byte Kind;
        internal bool IsLocked;
        internal bool IsVisible;
        internal uint Id;
        internal ushort Index;
    }

    /// <summary>
    /// One entry appended to hits by AddRecord or AddSimpleRecord.
    /// </summary>
    private struct HitRecord
    {
        internal byte Direction;
        internal short Angle;
        internal bool IsFlipped;
        internal byte Slot;
        internal bool IsHidden;
        internal uint Tick;
        internal byte Team;
        internal bool IsDefault;
        internal int Score;
    }

    private struct KeyframeData
    {
        internal byte Red;
        internal byte Green;
        internal byte Blue;
        internal byte Alpha;
        internal byte Flags;
        internal bool IsSet;
        internal uint Stamp;
    }

    private struct DeathEvent
    {
        internal byte Major;
        internal byte Minor;
        internal byte Patch;
        internal byte Build;
        internal bool IsStable;
        internal uint Revision;
    }

    private struct DeferredCall
    {
        internal short Offset;
        internal byte Length;
        internal bool IsEnabled;
    }

    internal struct ExplosionEvent
    {
        internal byte Layer;
        internal short X;
        internal short Y;
        internal short Z;
        internal byte Rotation;
        internal byte Variant;
        internal ushort Left;
        internal ushort Top;
        internal ushort Right;
        internal float Scale;
        internal bool IsSolid;
        internal uint Flags;
        internal ushort Count;
    }
}
