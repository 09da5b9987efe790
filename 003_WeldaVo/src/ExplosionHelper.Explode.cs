/*
 * Applies an explosion at a world position. It clears blocks in a cube around the truncated centre
 * and, for the two meteor weapons, scatters lava and obsidian on the cube's outer faces. It then
 * queues damage, scaled down with distance, to players and leaderboard entities that pass the
 * mode, team and equipment filters, and finally sends an objective update. Every block change is
 * recorded through GlobalState.Current.RecordBlockChange and then written with
 * ChunkQueries.SetBlockState. Players and entities are looked up in the shared Match dictionaries
 * on GlobalState.Current, and all of this work sits behind forceBreak.
 */
using Microsoft.Xna.Framework;
using System;
using WeldaVo.Guncraft.model;

internal partial class ExplosionHelper
{
    /// <summary>
    /// Block work uses position truncated to whole coordinates, while damage distances use the
    /// unrounded position. range sets both the half-size of the block cube and the distance at
    /// which damage falls to zero.
    /// </summary>
    internal static void Explode(Vector3 position, int playerID, int range, MapInfo wd, int damage, int blockDamage, int entityDamage, ushort itemID, ushort sourceID, float dimension, bool forceBreak, bool damageFriends, GameTime gameTime)
    {
        int tntX, tntY, tntZ;
        // Casting to int truncates toward zero, so (10.7, 64.2, -0.4) gives the centre (10, 64,
        // 0).
        tntX = (int)position.X;
        tntY = (int)position.Y;
        tntZ = (int)position.Z;
        Vector3 center = new Vector3(tntX, tntY, tntZ);
        if(wd == null)
            AppState.StorageFile.LogInfo(@"wd == null");
        if(GlobalState.Current == null)
            AppState.StorageFile.LogInfo(@"LogicManager == null");
        // Block removal, damage and the update all happen only when forceBreak is true; otherwise
        // nothing runs past the log checks above.
        if (forceBreak)
        {

            // owner is read with the dictionary indexer, so playerID must be a key in players
            // whenever forceBreak is set.
            NetworkPlayer owner = GlobalState.Current.Match.players[(byte)playerID];
            // remove blocks in range
            for (int i = tntX - range + 1; i < tntX + range; ++i)
            {
                // Each axis runs from centre - range + 1 to centre + range - 1, which is 2*range -
                // 1 cells. For example, range 3 around x = 10 covers 8..12, a 5x5x5 cube of 125
                // candidate cells; a range of 1 gives just the centre cell.
                for (int j = tntY - range + 1; j < tntY + range; ++j)
                {
                    for (int k = tntZ - range + 1; k < tntZ + range; ++k)
                    {
                        Vector3 VecBlock = new Vector3(i, j, k);

                        // A cell is cleared only if CrossesFlagLine returns false and
                        // IsTargetInSight accepts it. IsTargetInSight gets blockDamage multiplied
                        // by the owner's total fire rate, plus the weapon kind.
                        if (CrossesFlagLine(center, VecBlock)) continue;
                        if (!IsTargetInSight(VecBlock, blockDamage * owner.MoveAction.GetTotalFireRate(), center,
                            wd.Weapon))
                            continue;

                        // The change is recorded first and then applied to the chunk data, and
                        // each cleared cell goes through both calls.
                        GlobalState.Current.RecordBlockChange(BlockState.EmptyState, new BlockPos((uint)i, (uint)j, (uint)k));

                        // For hazard-kind weapons the owner's ItemIndex rises by one for every
                        // cell that passed the two checks, whether or not that cell held a block.
                        if (AppState.IsHazardKind(wd.Weapon))
                            owner.ItemIndex++;

                        ChunkQueries.SetBlockState(new BlockPos((uint)i, (uint)j, (uint)k), BlockState.EmptyState);

                    }
                }
            }
            // The face loops run from centre - range to centre + range inclusive, one layer
            // outside the cleared cube: range 3 at x = 10 touches x = 7 and x = 13. Edge and
            // corner cells lie on more than one face, so they are rolled once for each face they
            // belong to.
            if ((wd.Weapon == WeaponKind.XYZ_SuperMeteor ||
                wd.Weapon == WeaponKind.XYZ_Meteor))
            {
                float percentage = ComputeDecayFactor();
                // One roll per cell picks the outcome: lava below percentage, obsidian from
                // percentage up to percentage plus the drain rate, and otherwise no change. With
                // 0.2 and 0.1, a roll of 0.15 gives lava, 0.25 gives obsidian and 0.5 leaves the
                // cell unchanged.
                float percentageObsidian = percentage + ComputeDrainRate();
                // lava or obsidian on the faces of the range
                for (int i = tntX - range;
                    i <= tntX + range; ++i)
                {
                    for (int j = tntY - range;
                        j <= tntY + range; ++j)
                    {
                        // A cell is replaced only if its current block type has IsRayCastable set
                        // in BlockTable. The block is read by Vector3 but written through a uint
                        // BlockPos.
                        if(BlockTable.Blocks[(int)ChunkQueries.GetBlockAt(new Vector3(i, j, tntZ - range)).BlockType].IsRayCastable)
                        {
                            double rand = AppState.RandomSource.NextDouble();
                            if (rand < percentage)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Lava);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)j, (uint)(tntZ - range));
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                            else if (rand < percentageObsidian)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Obsidian);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)j, (uint)(tntZ - range));
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                        }
                        if(BlockTable.Blocks[(int)ChunkQueries.GetBlockAt(new Vector3(i, j, tntZ + range)).BlockType].IsRayCastable)
                        {
                            double rand = AppState.RandomSource.NextDouble();
                            if (rand < percentage)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Lava);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)j, (uint)(tntZ + range));
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                            else if (rand < percentageObsidian)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Obsidian);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)j, (uint)(tntZ + range));
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                        }
                    }

                    // This second inner loop runs over z and covers the two faces at y = centre -
                    // range and y = centre + range.
                    for (int j = tntZ - range;
                        j <= tntZ + range; ++j)
                    {
                        if(BlockTable.Blocks[(int)ChunkQueries.GetBlockAt(new Vector3(i, tntY - range, j)).BlockType].IsRayCastable)
                        {
                            double rand = AppState.RandomSource.NextDouble();
                            if (rand < percentage)
                            {
                                BlockState bType = new BlockState(BlockType.XYZ_Lava);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)(tntY - range), (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                            else if (rand < percentageObsidian)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Obsidian);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)(tntY - range), (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                        }
                        if(BlockTable.Blocks[(int)ChunkQueries.GetBlockAt(new Vector3(i, tntY + range, j)).BlockType].IsRayCastable)
                        {
                            double rand = AppState.RandomSource.NextDouble();
                            if (rand < percentage)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Lava);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)(tntY + range), (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                            else if (rand < percentageObsidian)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Obsidian);
                                BlockPos c = new BlockPos((uint)i,
                                    (uint)(tntY + range), (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                        }
                    }
                }

                // This loop covers the two faces at x = centre - range and x = centre + range,
                // with y and z spanning the full width.
                for (int i = tntY - range;
                    i <= tntY + range; ++i)
                {
                    for (int j = tntZ - range;
                        j <= tntZ + range; ++j)
                    {
                        if(BlockTable.Blocks[(int)ChunkQueries.GetBlockAt(new Vector3(tntX - range, i, j)).BlockType].IsRayCastable)
                        {
                            double rand = AppState.RandomSource.NextDouble();
                            if (rand < percentage)
                            {
                                BlockState bType = new BlockState(BlockType.XYZ_Lava);
                                BlockPos c = new BlockPos((uint)(tntX - range),
                                    (uint)i, (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                            else if (rand < percentageObsidian)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Obsidian);
                                BlockPos c = new BlockPos((uint)(tntX - range),
                                    (uint)i, (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                        }
                        if(BlockTable.Blocks[(int)ChunkQueries.GetBlockAt(new Vector3(tntX + range, i, j)).BlockType].IsRayCastable)
                        {
                            double rand = AppState.RandomSource.NextDouble();
                            if (rand < percentage)
                            {
                                BlockState bType =
                                    new BlockState(BlockType.XYZ_Lava);
                                BlockPos c = new BlockPos((uint)(tntX + range),
                                    (uint)i, (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                            else if (rand < percentageObsidian)
                            {
                                BlockState bType = new BlockState(BlockType.XYZ_Obsidian);
                                BlockPos c = new BlockPos((uint)(tntX + range),
                                    (uint)i, (uint)j);
                                GlobalState.Current.RecordBlockChange(bType, c);
                                ChunkQueries.SetBlockState(c, bType);
                            }
                        }
                    }
                }
            }

            // Dirty or dead players are skipped. So are players whose PendingAckId is a
            // leaderboard key for an entity of kind None or Crane.
            foreach (NetworkPlayer b in GlobalState.Current.Match.players.Values)
            {
                if (b.IsDirty || !b.IsAlive)
                    continue;

                if (GlobalState.Current.Match.leaderboard.ContainsKey(b.PendingAckId) &&
                    (GlobalState.Current.Match.leaderboard[b.PendingAckId].Kind == EffectSource.None ||
                    GlobalState.Current.Match.leaderboard[b.PendingAckId].Kind == EffectSource.Crane))
                {
                    continue;
                }

                // A player is hit only if all of these hold: not a spectator; no flag line between
                // the player and the unrounded position; the thrower still in players. In team
                // mode they must be on another class or be the thrower, and in Race have other
                // equipment, equipment 0 or be the thrower, and not be tied to a Runner entity. In
                // Onslaught the weapon must be an enemy kind, or the player the thrower.
                if (b.CurrentClass != TeamSide.XYZ_Spectator
                    && !CrossesFlagLine(position, b.Position)
                    && GlobalState.Current.Match.players.ContainsKey((byte)playerID)
                    && (!GlobalState.DefaultInput.IsModeEnabled()
                    || b.CurrentClass != owner.CurrentClass
                    || b.PlayerId == playerID)
                    && (GlobalState.DefaultInput.Mode != GameMode.Race
                    || b.CurrentEquipment != owner.CurrentEquipment
                    || b.PlayerId == playerID
                    || (int)b.CurrentEquipment == 0)
                    && (GlobalState.DefaultInput.Mode != GameMode.Onslaught ||
                    AppState.IsEnemyKind(wd.Weapon) ||
                    b.PlayerId == playerID)
                    && (GlobalState.DefaultInput.Mode != GameMode.Race
                    || !GlobalState.Current.Match.leaderboard.ContainsKey(b.PendingAckId)
                    || GlobalState.Current.Match.leaderboard[b.PendingAckId].Kind != EffectSource.Runner))
                {
                    HitBox[] OCs = b.GetHitBoxes(dimension);

                    if (OCs == null)
                        AppState.StorageFile.LogInfo(@"OCs == null");

                    // MinDistOC ends as the smallest gap from position to the surface of any hit
                    // sphere, clamped at 0, so a position inside a sphere gives 0. Once it reaches
                    // 0 it stays 0 for the rest of the loop.
                    float MinDistOC = float.MaxValue;

                    foreach (HitBox oc in OCs)
                    {
                        MinDistOC = Math.Max(Math.Min(Vector3.Distance(
                            oc.BoundingBSphere.Center, position) - oc.BoundingBSphere.Radius, MinDistOC), 0);
                    }

                    // A player needs a gap strictly below range and a weapon whose Rules.Ammo is
                    // not 0. Damage falls off linearly: damage 100, range 4 and gap 1 give
                    // (int)(100 * 0.75) = 75, while gap 0 gives the full 100.
                    if (MinDistOC < range &&
                        wd.Rules.Ammo != 0)
                    {
                        // The hit is queued only if the player's NextSyncTime is earlier than the
                        // total game time in seconds and the player is not sprinting.
                        if (b.NextSyncTime < gameTime.TotalGameTime.TotalSeconds && !b.IsSprinting)
                        {
                            GlobalState.Current.QueueEffectEvent((Actor)b, 0, (byte)playerID, wd,
                                (int)(damage * (1f - MinDistOC / range)));
                        }
                    }

                }
            }

            // Item explosions skip entity damage entirely.
            if (wd.Weapon != WeaponKind.XYZ_ItemExplode)
            {
                // objects caught in the explosion
                foreach (Entity entity in GlobalState.Current.Match.leaderboard.Values)
                {
                    if (CrossesFlagLine(position, entity.Position))
                        continue;
                    // The team and equipment test applies only when both the thrower and the
                    // entity's owner are current players; if either is missing, the entity passes
                    // it. Next the owner must be 255, or the mode must not be Onslaught, or the
                    // weapon must be an enemy kind. For enemy-kind weapons the listed entity kinds
                    // are then excluded.
                    if (
                        !GlobalState.Current.Match.players.ContainsKey((byte)playerID) ||
                        !GlobalState.Current.Match.players.ContainsKey(entity.Owner) ||
                        ((!GlobalState.DefaultInput.IsModeEnabled() || GlobalState.Current.Match.players[entity.Owner].CurrentClass != GlobalState.Current.Match.players[(byte)playerID].CurrentClass) &&
                        (GlobalState.DefaultInput.Mode != GameMode.Race || GlobalState.Current.Match.players[entity.Owner].CurrentEquipment != GlobalState.Current.Match.players[(byte)playerID].CurrentEquipment ||
                        (int)(GlobalState.Current.Match.players[entity.Owner].CurrentEquipment) == 0)))
                        if (entity.Owner == 255 ||
                             (GlobalState.DefaultInput.Mode != GameMode.Onslaught ||
                            AppState.IsEnemyKind(wd.Weapon)))
                            if (!AppState.IsEnemyKind(wd.Weapon) || entity == null || (entity.Kind != EffectSource.Turret &&
                                entity.Kind != EffectSource.RepairStation &&
                                entity.Kind != EffectSource.Crate &&
                                entity.Kind != EffectSource.OffStation &&
                                entity.Kind != EffectSource.Spawner &&
                                entity.Kind != EffectSource.Turret &&
                                entity.Kind != EffectSource.Shield &&
                                entity.Kind != EffectSource.Snowman &&
                                entity.Kind != EffectSource.Sniper &&
                                entity.Kind != EffectSource.Mortar))
                            {
                                HitBox[] OCs = entity.GetHitBoxes(dimension);

                                if (OCs == null) AppState.StorageFile.LogInfo(@"OCs == null");

                                float MinDistOC = float.MaxValue;

                                foreach (HitBox oc in OCs)
                                {
                                    MinDistOC = Math.Max(Math.Min(Vector3.Distance(
                                        oc.BoundingBSphere.Center, position) - oc.BoundingBSphere.Radius, MinDistOC), 0);
                                }

                                // Entities use <= range, and unlike players they have no ammo,
                                // sync or sprint check. An entity exactly range away is still
                                // queued, with (int)(entityDamage * 0) = 0 damage.
                                if (MinDistOC <= range)
                                {
                                    GlobalState.Current.QueueEffectEvent((Actor)entity, 0, (byte)playerID, wd,
                                        (int)(entityDamage * (1f - MinDistOC / range)));
                                }

                            }
                }
            }

            // For C4 and the bouncing betty, the item is removed from the thrower's channel map
            // once it explodes, provided both the thrower's entry and itemID are present.
            if (wd.Weapon == WeaponKind.C4 || wd.Weapon == WeaponKind.XYZ_BouncingBetty)
            {
                if (GlobalState.Current.Match.playerChannels.ContainsKey((byte)playerID) &&
                    GlobalState.Current.Match.playerChannels[(byte)playerID].ContainsKey(itemID))
                {
                    GlobalState.Current.Match.playerChannels[(byte)playerID].Remove(itemID);
                }
            }
            // The update is sent after all block and damage work. range is cast to byte and the
            // damages to ushort, so values must fit those types to arrive unchanged; range 300,
            // for example, would arrive as 44.
            SendObjectiveUpdate(playerID, position, (byte)range, wd,
                (ushort)damage, (ushort)blockDamage, (ushort)entityDamage, dimension, itemID, sourceID);
        }
    }
}
