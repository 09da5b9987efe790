/*
 * Runs every live projectile each frame from one shared list, guarded by a lock on that list, and
 * recycles finished ones through per-type pools. UpdateAll moves free projectiles, applies gravity
 * and hands them to detonation. Projectiles whose owner spawn is locked are resolved at once by
 * ResolveHits, which finds the nearest hitbox via CanHit and TryHitActor, then lets RaycastVoxels
 * decide whether a block stands in front. Blocks shot this way build up damage in per-player stuck
 * slots. Removal is a flag (Visible) set during the frame and swept at the end of UpdateAll, which
 * returns each flagged projectile to its pool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;

#pragma warning disable 1591

internal static partial class ProjectileSystem
{
    /// <summary>
    /// Per player id, five slots of partially damaged blocks; created on that player's first
    /// damaging voxel hit, then aged or cleared in UpdateAll.
    /// </summary>
    private static readonly Dictionary<byte, StuckSlot[]> stuckSlots = new Dictionary<byte, StuckSlot[]>();
    private static readonly Vector3[] faceNormals =
    {
        new Vector3(0, 0, 1),
        new Vector3(0, 0, -1),
        new Vector3(1, 0, 0),
        new Vector3(-1, 0, 0),
        new Vector3(0, 1, 0),
        new Vector3(0, -1, 0)
    };

    /// <summary>
    /// Every projectile being simulated; each method here that walks or changes it first takes a
    /// Monitor lock on this list.
    /// </summary>
    private static readonly List<ExplosionHelper> activeEntities = new List<ExplosionHelper>(100);

    private static readonly Random random = new Random();

    /// <summary>
    /// One free list per projectile type, keyed by the static type passed to Return&lt;T&gt; and
    /// Rent&lt;T&gt;; a type missing from this table throws on lookup.
    /// </summary>
    private static readonly Dictionary<Type, List<ExplosionHelper>> poolsByType = new Dictionary<Type, List<ExplosionHelper>>
    {
        { typeof (ExplosionHelper), new List<ExplosionHelper>(100) },
        { typeof (TimedObjective), new List<ExplosionHelper>(100) },
        { typeof (ProximityObjective), new List<ExplosionHelper>(100) },
        { typeof (AttachedProjectile), new List<ExplosionHelper>(100) },
        { typeof (NetworkedObjective), new List<ExplosionHelper>(100) },
        { typeof (Objective), new List<ExplosionHelper>(100) }
    };

    /// <summary>
    /// Gives the number of pool types (six here), not the number of pooled objects.
    /// </summary>
    internal static int PoolCount()
    {
        return poolsByType.Count;
    }

    internal static void Rent()
    {
    }

    /// <summary>
    /// Pops the most recently returned instance of T, or constructs a new one when that pool is
    /// empty; the popped object keeps whatever state it had when returned.
    /// </summary>
    private static T Rent<T>() where T : ExplosionHelper, new()
    {
        T result;
        List<ExplosionHelper> list = poolsByType[typeof (T)];
        if (list.Count == 0)
        {
            result = new T();
        }
        else
        {
            result = (T)list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }
        return result;
    }

    /// <summary>
    /// Files the object under typeof(T), the compile-time type, so the caller's cast decides which
    /// pool it lands in.
    /// </summary>
    private static void Return<T>(T arg1) where T : ExplosionHelper
    {
        poolsByType[typeof (T)].Add(arg1);
    }

    /// <summary>
    /// Casts to the first matching type so each object is pooled under a specific key.
    /// AttachedProjectile is tested before Objective because it is also an Objective and would
    /// otherwise fall into the Objective pool. Objects matching none go to the ExplosionHelper
    /// pool.
    /// </summary>
    private static void ReturnToPool(ExplosionHelper arg1)
    {
        if (arg1 is ProximityObjective)
        {
            Return((ProximityObjective)arg1);
            return;
        }
        if (arg1 is TimedObjective)
        {
            Return((TimedObjective)arg1);
            return;
        }
        if (arg1 is AttachedProjectile)
        {
            Return((AttachedProjectile)arg1);
            return;
        }
        if (arg1 is NetworkedObjective)
        {
            Return((NetworkedObjective)arg1);
            return;
        }
        if (arg1 is Objective)
        {
            Return((Objective)arg1);
            return;
        }
        Return(arg1);
    }

    /// <summary>
    /// Visible serves as the removal flag: UpdateAll returns flagged entries to the pool at the end
    /// of its pass, and MarkAllForRemoval skips them.
    /// </summary>
    internal static void MarkForRemoval(ExplosionHelper projectile)
    {
        projectile.Visible = true;
    }

    internal static void Shutdown()
    {
    }

    /// <summary>
    /// Acts only once the slot's charge is zero or below and the player has a slot array. It frees
    /// the slot, records the change to the empty state, then sets the block empty. With countItem,
    /// the player's ItemIndex rises by one.
    /// </summary>
    private static void ReleaseStuck(StuckSlot  field,
                                     bool       countItem,
                                     byte       index)
    {
        if (field.charge > 0 || !stuckSlots.ContainsKey(index))
        {
            return;
        }
        BlockState plr = BlockState.EmptyState;
        for (int i = 0; i < stuckSlots[index].Length; i++)
        {
            if (stuckSlots[index][i] != field)
            {
                continue;
            }
            stuckSlots[index][i] = null;
            break;
        }
        GlobalState.Current.RecordBlockChange(plr, field.blockPos);
        if (countItem)
        {
            GlobalState.Current.Match.players[index].ItemIndex++;
        }
        ChunkQueries.SetBlockState(field.blockPos, plr);
    }

    /// <summary>
    /// Walks the blocks between the ray origin and closestIntersectPoint and reports whether one
    /// stops the shot, writing its distance (to the block's corner position) into hitDistance.
    /// Start and end in the same block count as no hit. With applyDamage, an invisible bordered
    /// block while input is enabled is still a hit but also takes damage through the shooter's
    /// stuck slots.
    /// </summary>
    private static bool RaycastVoxels(MapInfo             gun,
                                      Ray                 shotByGunRay2,
                                      Vector3             closestIntersectPoint,
                                      Actor               author,
                                      bool                applyDamage,
                                      ref float           hitDistance)
    {
        Ray shotByGunRay = shotByGunRay2;
        
        var shotByPlayer = author as NetworkPlayer;

        if (new BlockPos(shotByGunRay.Position) ==
            new BlockPos(closestIntersectPoint))
        {
            return false;
        }

        foreach (BlockPlacement raycastResult in ChunkQueries.GetBlocksAlong(shotByGunRay.Position, closestIntersectPoint))
        {
            BlockPos block = raycastResult.Owner;
            BlockState blockState = raycastResult.Block;

            // During an intermission outside Onslaught, blocks on the spawn anchor's plane stop
            // damaging shots; the X check runs whenever the Z check did not return, whatever
            // SpawnAxis is.
            if (applyDamage
                && GlobalState.Current.Match.isIntermission
                && GlobalState.DefaultInput.Mode != GameMode.Onslaught)
            {
                if (ChunkQueries.SpawnAxis == Axis.Z
                    && block.Z == ChunkQueries.SpawnAnchor.Z)
                {
                    hitDistance = Vector3.Distance(block.asVector3(),
                                                   shotByGunRay.Position);
                    return true;
                }
                if (block.X == ChunkQueries.SpawnAnchor.X)
                {
                    hitDistance = Vector3.Distance(block.asVector3(),
                                                   shotByGunRay.Position);
                    return true;
                }
            }

            // Block types without ShowBorders are passed through.
            if (!BlockTable.Blocks[(byte)blockState.BlockType].ShowBorders)
            {
                continue;
            }

            // With input disabled, or on a visible block, the shot stops here without damaging the
            // block.
            if (!GlobalState.DefaultInput.IsEnabled || blockState.IsVisible())
            {
                hitDistance = Vector3.Distance(block.asVector3(),
                                               shotByGunRay.Position);
                return true;
            }
            byte id = shotByPlayer.PlayerId;
            if (applyDamage)
            {
                if (!stuckSlots.ContainsKey(id))
                {
                    stuckSlots.Add(id, new StuckSlot[5]);
                }
                // A slot already on this block wins. Otherwise an empty slot wins: num5 becomes
                // MaxValue so no occupied slot can replace it, though a later empty one can.
                // Otherwise the oldest wins. E.g. ages [2, 5, empty, 9, 1] pick index 2; with
                // index 2 filled at age 0 instead, index 3 (age 9) is picked.
                float num5 = 0f;
                int num6 = 0;
                for (int i = 0; i < stuckSlots[id].Length; i++)
                {
                    if (stuckSlots[id][i] == null)
                    {
                        num6 = i;
                        num5 = float.MaxValue;
                        continue;
                    }
                    if (stuckSlots[id][i].blockPos == block)
                    {
                        num6 = i;
                        break;
                    }
                    if (stuckSlots[id][i].age <= num5)
                    {
                        continue;
                    }
                    num5 = stuckSlots[id][i].age;
                    num6 = i;
                }
                // A fresh slot starts with charge Hardness × Difficulty for the block's type and
                // replaces whatever occupied the chosen slot.
                if (stuckSlots[id][num6] == null || stuckSlots[id][num6].blockPos != block)
                {
                    stuckSlots[id][num6] = new StuckSlot((long)BlockTable.Blocks[(byte)blockState.BlockType].Hardness * GlobalState.DefaultInput.Difficulty,
                                                         block);
                }
                // Charge removed per hit is Spread scaled by the shooter's total fire rate when
                // Respawns is set, otherwise by total damage; e.g. Spread 2 with total damage 1.5
                // removes 3.
                float num7 = gun.Rules.Spread;
                if (gun.Rules.Respawns)
                {
                    num7 *= shotByPlayer.MoveAction.GetTotalFireRate();
                }
                else
                {
                    num7 *= shotByPlayer.MoveAction.GetTotalDamage();
                }
                // Hitting resets age so this slot is the last to be reused; ReleaseStuck then
                // clears the block if charge fell to zero or below.
                stuckSlots[id][num6].charge -= num7;
                stuckSlots[id][num6].age = 0f;
                ReleaseStuck(stuckSlots[id][num6], AppState.IsHazardKind(gun.Weapon), id);
            }
            hitDistance = Vector3.Distance(block.asVector3(),
                                           shotByGunRay.Position);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resolves a shot instantly along the projectile's velocity up to Owner.Rules.Health units:
    /// the nearest actor hitbox is found first, then a block in front of it cancels the hit.
    /// </summary>
    private static void ResolveHits(ExplosionHelper projectile, GameTime gameTime)
    {
        var startingPosition    = projectile.Position;
        var startingVelocity    = projectile.Velocity;

        var ray                 = new Ray(startingPosition,
                                          Vector3.Normalize(startingVelocity));

        byte num                = 255;
        Actor cR                = null;

        // combatRange shrinks with each nearer hit, so after both loops cR is the nearest actor
        // and num its hitbox index (255 if none).
        float combatRange       = projectile.Owner.Rules.Health;

        NetworkPlayer shooter = GlobalState.Current.Match.players[projectile.PlayerId];
        foreach (NetworkPlayer author in GlobalState.Current.Match.players.Values)
        {
            if (TryHitActor(projectile, author, shooter, ref combatRange, ref num))
            {
                cR = author;
            }
        }

        foreach (Entity playerSpawn in GlobalState.Current.Match.leaderboard.Values)
        {
            if (TryHitActor(projectile, playerSpawn, shooter, ref combatRange, ref num))
            {
                cR = playerSpawn;
            }
        }

        // Blocks are checked only up to the actor hit, or over the full range when nothing was
        // hit; the spectator gun skips the block check whenever it hit an actor.
        float num6 = projectile.Owner.Rules.Health;
        if (cR != null)
        {
            num6 = combatRange;
        }
        if ((projectile.Owner.Weapon != WeaponKind.XYZ_SpectatorGun
            || cR == null)
            && RaycastVoxels(projectile.Owner,
                             ray,
                             ray.Position + ray.Direction * num6,
                             shooter,
                             true,
                             ref num6))
        {
            return;
        }

        if (cR == null)
        {
            return;
        }

        var hitPlayer = cR as NetworkPlayer;
        // Non-player actors always get the damage event; players only once their NextSyncTime has
        // passed and while not sprinting.
        if (hitPlayer == null
            || (hitPlayer.NextSyncTime < gameTime.TotalGameTime.TotalSeconds && !hitPlayer.IsSprinting))
        {
            GlobalState.Current.QueueDamageEvent(cR, num, projectile);
        }
    }

    /// <summary>
    /// Tests each of the actor's hitboxes, posed for projectile.Progress, and keeps the nearest one
    /// closer than combatRange, writing its distance and index back. Returns false when CanHit
    /// rejects the actor or no hitbox beats the current range. Tool weapons use the cone test,
    /// others the ray-sphere test.
    /// </summary>
    internal static bool TryHitActor(ExplosionHelper projectile,
                                     Actor author,
                                     Actor shotByUser,
                                     ref float combatRange,
                                     ref byte authorID)
    {
        bool hit = false;

        if (!CanHit(author,
                    projectile.Owner,
                    shotByUser))
        {
            return false;
        }

        HitBox[] hitBoxes    = author.GetHitBoxes(projectile.Progress);
        for (int i = 0; i < hitBoxes.Length; i++)
        {
            HitBox hitBox = hitBoxes[i];
            BoundingSphere boundingSphere = hitBox.BoundingBSphere;

            float? num;
            if (AppState.IsToolKind(projectile.Owner.Weapon))
            {
                num = ConeSphereDistance(projectile.Position,
                                         projectile.Velocity,
                                         boundingSphere,
                                         combatRange);
            }
            else
            {
                num = IntersectSphere(projectile,
                                      boundingSphere,
                                      combatRange);
            }
            if (!num.HasValue || !(num.Value < combatRange))
            {
                continue;
            }
            combatRange = num.Value;
            authorID = (byte)i;
            hit = true;
        }
        return hit;
    }

    /// <summary>
    /// Decides whether the shot may hit target at all; reaching the end means yes. For two players,
    /// the first test rejects dirty, spectator or dead targets and targets whose PendingAckId
    /// entity is of kind XYZ_None or XYZ_Bonus. It also rejects meteor weapons fired by a dirty
    /// shooter and shooters that are not ready.
    /// </summary>
    internal static bool CanHit(Actor     target,
                                MapInfo   gun,
                                Actor     shooterActor)
    {
        NetworkPlayer shooter = shooterActor as NetworkPlayer;
        NetworkPlayer targetPlayer = target as NetworkPlayer;
        if (shooter != null && targetPlayer != null)
        {
            if (targetPlayer.IsDirty
                || targetPlayer.CurrentClass == TeamSide.XYZ_Spectator
                || !targetPlayer.IsAlive
                || (GlobalState.Current.Match.leaderboard.ContainsKey(targetPlayer.PendingAckId)
                    && (GlobalState.Current.Match.leaderboard[targetPlayer.PendingAckId].Kind == EffectSource.XYZ_None
                        || GlobalState.Current.Match.leaderboard[targetPlayer.PendingAckId].Kind == EffectSource.XYZ_Bonus))
                || (shooter.IsDirty && (gun.Weapon == WeaponKind.XYZ_Meteor || gun.Weapon == WeaponKind.XYZ_SuperMeteor))
                || !shooter.IsReady)
            {
                return false;
            }
            // Weapons that are not enemy kind never hit in Onslaught, never hit the shooter, and
            // skip the shooter's own class when IsModeEnabled. In Race they skip targets with the
            // same equipment or whose PendingAckId entity is a shield.
            if (!AppState.IsEnemyKind(gun.Weapon))
            {
                if (GlobalState.DefaultInput.Mode == GameMode.Onslaught)
                {
                    return false;
                }
                if (shooter == targetPlayer)
                {
                    return false;
                }
                if (GlobalState.DefaultInput.IsModeEnabled() && shooter.CurrentClass == targetPlayer.CurrentClass)
                {
                    return false;
                }
                if (GlobalState.DefaultInput.Mode == GameMode.Race && targetPlayer.CurrentEquipment != Equipment.XYZ_None)
                {
                    if (shooter.CurrentEquipment == targetPlayer.CurrentEquipment
                        || (GlobalState.Current.Match.leaderboard.ContainsKey(targetPlayer.PendingAckId)
                            && GlobalState.Current.Match.leaderboard[targetPlayer.PendingAckId].Kind == EffectSource.XYZ_Shield))
                    {
                        return false;
                    }
                }
            }
        }
        // For entities, unless an enemy weapon is used in Onslaught: the owner, shooters in the
        // entity's Queue and the owner's classmates are excluded. So are same-equipment owners in
        // Race, player-owned entities in Onslaught and stars in HideAndACeek.
        Entity entity = target as Entity;
        if (entity != null)
        {
            if (!AppState.IsEnemyKind(gun.Weapon) || GlobalState.DefaultInput.Mode != GameMode.Onslaught)
            {
                if (shooter.PlayerId == entity.Owner
                    || entity.Queue.Contains(shooter.PlayerId)
                    || (GlobalState.Current.Match.players.ContainsKey(entity.Owner)
                        && GlobalState.DefaultInput.IsModeEnabled()
                        && shooter.CurrentClass == GlobalState.Current.Match.players[entity.Owner].CurrentClass))
                {
                    return false;
                }
                if (GlobalState.Current.Match.players.ContainsKey(entity.Owner)
                    && GlobalState.DefaultInput.Mode == GameMode.Race
                    && GlobalState.Current.Match.players[entity.Owner].CurrentEquipment == shooter.CurrentEquipment
                    && shooter.CurrentEquipment != Equipment.XYZ_None)
                {
                    return false;
                }
                if (GlobalState.Current.Match.players.ContainsKey(entity.Owner) && GlobalState.DefaultInput.Mode == GameMode.Onslaught)
                {
                    return false;
                }
                if (GlobalState.DefaultInput.Mode == GameMode.HideAndACeek && entity.Kind == EffectSource.XYZ_HAC_Star)
                {
                    return false;
                }
            }
        }
        // Enemy-kind weapons never hit ammo or health-kit pickups.
        if (AppState.IsEnemyKind(gun.Weapon) && entity != null)
        {
            if (entity.Kind == EffectSource.XYZ_MinigunAmmo
                || entity.Kind == EffectSource.XYZ_GrenadeAmmo
                || entity.Kind == EffectSource.XYZ_RifleAmmo
                || entity.Kind == EffectSource.XYZ_PistolAmmo
                || entity.Kind == EffectSource.XYZ_HealthKit
                || entity.Kind == EffectSource.XYZ_MinigunAmmo
                || entity.Kind == EffectSource.XYZ_ShotgunAmmo
                || entity.Kind == EffectSource.XYZ_HookShotAmmo
                || entity.Kind == EffectSource.XYZ_LaserBeamAmmo
                || entity.Kind == EffectSource.XYZ_SniperAmmo)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rejects spheres whose centre lies beyond the weapon's range, then returns the ray-sphere
    /// distance from the projectile along its normalized velocity, or null on a miss.
    /// </summary>
    private static float? IntersectSphere(ExplosionHelper   projectile,
                                          BoundingSphere    boundingSphere,
                                          float             maxDistance)
    {
        // Too far away
        if ((boundingSphere.Center - projectile.Position).Length() >
            projectile.Owner.Rules.Health)
        {
            return null;
        }
        var ray = new Ray(projectile.Position,
                          Vector3.Normalize(projectile.Velocity));
        return boundingSphere.Intersects(ray);
    }

    /// <summary>
    /// Cone test: returns the distance from arg1 to the sphere's surface when that is within arg4
    /// and the direction to the centre has a dot product of at least 0.809017 with arg2's
    /// direction. E.g. a radius-1 sphere centred 10 units straight ahead with arg4 12 gives 9.
    /// </summary>
    internal static float? ConeSphereDistance(Vector3         arg1,
                                              Vector3         arg2,
                                              BoundingSphere  boundingSphere,
                                              float  arg4)
    {
        Vector3 vector = boundingSphere.Center - arg1;
        if (vector.Length() - boundingSphere.Radius > arg4 ||
            Vector3.Dot(Vector3.Normalize(vector), Vector3.Normalize(arg2)) < 0.809017f)
        {
            return null;
        }
        return vector.Length() - boundingSphere.Radius;
    }

    /// <summary>
    /// Ends a projectile that is outside the loaded chunks, heading further out and more than 16
    /// units outside the bounds, or when the position argument is farther from the world origin
    /// than the weapon range. A hook shot is not removed: the first time, it reverses at double
    /// speed and puts its player into the returning state. Either way false is returned.
    /// </summary>
    private static bool TryDestroyOnImpact(ExplosionHelper  cr1,
                                           Actor            cr2,
                                           Vector3          position)
    {
        var projectileAuthor = cr2 as NetworkPlayer;
        if ((!ChunkQueries.IsInsideLoadedChunk((uint)cr1.Position.X, (uint)cr1.Position.Y, (uint)cr1.Position.Z) &&
             ChunkQueries.IsOutsideBoundsFacing(cr1.Position, cr1.Velocity) &&
             ChunkQueries.GetDistanceOutsideBounds(cr1.Position) > 16) ||
            position.Length() > cr1.Owner.Rules.Health)
        {
            if (WeaponKind.XYZ_HookShot == cr1.Owner.Weapon)
            {
                if (projectileAuthor != null &&
                    projectileAuthor.Loadout != HookShotState.XYZ_Returning)
                {
                    // x -2 to the velocity and set pull back mode
                    cr1.Velocity *= -2;
                    projectileAuthor.Loadout = HookShotState.XYZ_Returning;
                }
            }
            else
            {
                MarkForRemoval(cr1);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Steps the voxel ray segment one cell at a time and returns true at the first cell where
    /// TryHitRayTarget reports a hit, or false once the segment finishes.
    /// </summary>
    private static bool SweepMovement(ExplosionHelper        projectile,
                                      GameTime               gameTime,
                                      ChunkQueries.Segment   arg3,
                                      bool                   arg4)
    {
        while (true)
        {
            BlockPos vector3 = ChunkQueries.StepVoxelRay(ref arg3);

            if (arg3.Finished)
            {
                return false;
            }

            // The cannon tests every cell of a cube spanning its radius around the stepped cell;
            // e.g. Radius 2 at X 5 covers X 4 and 5, and likewise on Y and Z, eight cells.
            if (WeaponKind.XYZ_Cannon == projectile.Owner.Weapon)
            {
                float num       = (float)Math.Floor(vector3.X + -projectile.Radius / 2);
                float num2      = (float)Math.Ceiling(vector3.X + projectile.Radius / 2);
                float num3      = (float)Math.Floor(vector3.Y + -projectile.Radius / 2);
                float num4      = (float)Math.Ceiling(vector3.Y + projectile.Radius / 2);
                float num5      = (float)Math.Floor(vector3.Z + -projectile.Radius / 2);
                float num6      = (float)Math.Ceiling(vector3.Z + projectile.Radius / 2);

                for (float num7 = num; num7 < num2; num7 += 1)
                {
                    for (float num8 = num3; num8 < num4; num8 += 1)
                    {
                        for (float num9 = num5; num9 < num6; num9 += 1)
                        {
                            Vector3 position = new Vector3(num7, num8, num9);
                            if (TryHitRayTarget(projectile,
                                                position,
                                                (float) gameTime.ElapsedGameTime.TotalSeconds,
                                                arg4,
                                                gameTime))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            else if (TryHitRayTarget(projectile,
                                     vector3.asVector3(),
                                     (float) gameTime.ElapsedGameTime.TotalSeconds,
                                     arg4,
                                     gameTime))
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Finds the first of the actor's hitboxes, moved into world space, that the projectile
    /// touches. The tank gun casts the ray and needs a hit within distance 1; others overlap a
    /// sphere of diameter Rules.Multiplier around the projectile. On a hit it writes the hitbox to
    /// output and returns true. An AttachedProjectile instead sticks to the actor and returns
    /// false.
    /// </summary>
    private static bool TryHitHitbox(ExplosionHelper  projectile,
                                     Actor            actor,
                                     Ray              ray,
                                     GameTime         gameTime,
                                     ref HitBox       output)
    {
        var boundingSphere = new BoundingSphere(projectile.Position,
                                                 projectile.Owner.Rules.Multiplier / 2);

        Matrix model_matrix = actor.GetWorldMatrix();

        foreach (HitBox model in actor.collisionComponents)
        {
            BoundingSphere sphere = model.BoundingBSphere.Transform(model_matrix);
            bool flag;
            if (projectile.Owner.Weapon == WeaponKind.XYZ_TankGun)
            {
                float? num2 = ray.Intersects(sphere);
                flag = (num2.HasValue && num2.Value <= 1f);
            }
            else
            {
                flag = sphere.Intersects(boundingSphere);
            }

            if (!flag)
            {
                continue;
            }

            if (projectile is AttachedProjectile)
            {
                AttachedProjectile questa = projectile as AttachedProjectile;

                // The position is stored in the actor's model space so AttachedProjectile.Update
                // can carry it along with the world matrix. Active true keeps UpdateAll from
                // moving it; zero velocity and IsFriendly false also stop motion and gravity.
                Matrix inverse = Matrix.Invert(actor.GetWorldMatrix());
                Vector3 localPosition = Vector3.Transform(questa.Position, inverse);
                questa.Velocity = Vector3.Zero;
                questa.Active = true;
                questa.IsFriendly = false;

                questa.AttachedAt = (float)gameTime.TotalGameTime.TotalSeconds;
                bool isPlayer;
                short targetId;
                // TargetIsBlock ends up true for players, the case AttachedProjectile.Update
                // resolves through the players table.
                if (actor is NetworkPlayer)
                {
                    isPlayer = true;
                    targetId = ((NetworkPlayer)actor).PlayerId;
                }
                else
                {
                    isPlayer = false;
                    targetId = ((Entity)actor).Id;
                }

                questa.Attachment = new AttachedProjectile.AttachData
                {
                    TargetIsBlock = isPlayer,
                    TargetId = targetId,
                    LocalPosition = localPosition,
                    Range = actor.rotZ
                };
                return false;
            }
            output = model;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collides the projectile with the unit block at lvlBounds. The hit point is where the ray
    /// from Origin toward Position enters the box, or, for a projectile that has not moved, its own
    /// position when inside the box. A contested ProximityObjective never collides.
    /// </summary>
    private static bool TryCollideBlock(ExplosionHelper   projectile,     
                                        Vector3           lvlBounds,
                                        out Vector3       hitPoint)
    {
        if (projectile is ProximityObjective && ((ProximityObjective)projectile).Contested)
        {
            hitPoint = Vector3.Zero;
            return false;
        }

        bool result = false;
        hitPoint = Vector3.Zero;

        var lvlBRect = new BoundingBox(lvlBounds, lvlBounds + Vector3.One);

        if (projectile.Position == projectile.Origin)
        {
            if (ContainmentType.Contains == lvlBRect.Contains(projectile.Position))
            {
                hitPoint = projectile.Position;
                result = true;
            }
        }
        else
        {
            var vector3 = projectile.Position - projectile.Origin;
            Ray ray     = new Ray(projectile.Origin,
                                  Vector3.Normalize(vector3));

            float? num;
            lvlBRect.Intersects(ref ray, out num);
            if (num.HasValue)
            {
                hitPoint = ray.Position + num.Value * ray.Direction;
                result = true;
            }
        }
        if (!result)
        {
            return result;
        }

        // Faces are told apart by which coordinate of hitPoint lies on a box plane within 0.00001,
        // checking Y, then X, then Z. A bounce keeps 30% of the velocity across the face,
        // reversed, and the Y faces also keep 70% of the sideways speed. E.g. velocity (10, -20,
        // 0) on the top face becomes (7, 6, 0). With no face matched, normal stays zero and
        // velocity is unchanged.
        Vector3 projVelo = projectile.Velocity;
        Vector3 normal = Vector3.Zero;

        // hitside checks
        if (Math.Abs(hitPoint.Y - lvlBounds.Y) < 0.00001f)
        {
            normal = Vector3.Down;
            projVelo = new Vector3(projVelo.X * 0.7f, -projVelo.Y * 0.3f, projVelo.Z * 0.7f);
        }
        else if (Math.Abs(hitPoint.Y - (lvlBounds.Y + 1)) < 0.00001f)
        {
            normal = Vector3.Up;
            projVelo = new Vector3(projVelo.X * 0.7f, -projVelo.Y * 0.3f, projVelo.Z * 0.7f);
        }
        else if (Math.Abs(hitPoint.X - lvlBounds.X) < 0.00001f)
        {
            normal = Vector3.Left;
            projVelo = new Vector3(-projVelo.X * 0.3f, projVelo.Y, projVelo.Z);
        }
        else if (Math.Abs(hitPoint.X - (lvlBounds.X + 1)) < 0.00001f)
        {
            normal = Vector3.Right;
            projVelo = new Vector3(-projVelo.X * 0.3f, projVelo.Y, projVelo.Z);
        }
        else if (Math.Abs(hitPoint.Z - lvlBounds.Z) < 0.00001f)
        {
            normal = Vector3.Forward;
            projVelo = new Vector3(projVelo.X, projVelo.Y, -projVelo.Z * 0.3f);
        }
        else if (Math.Abs(hitPoint.Z - (lvlBounds.Z + 1)) < 0.00001f)
        {
            normal = Vector3.Backward;
            projVelo = new Vector3(projVelo.X, projVelo.Y, -projVelo.Z * 0.3f);
        }

        // Proximity objectives stick: they stop, lose gravity, sit 0.001 against the face normal
        // and keep that normal as ContestPoint.
        if (projectile is ProximityObjective)
        {
            projectile.Active    = true;
            projectile.Velocity  = Vector3.Zero;
            projectile.IsFriendly = false;
            hitPoint             = hitPoint - normal * 0.001f;
            projectile.Position  = hitPoint;
            ((ProximityObjective)projectile).ContestPoint = normal;
            return result;
        }
        // Hook shots and attached projectiles stick too, but keep their velocity.
        if (WeaponKind.XYZ_HookShot == projectile.Owner.Weapon || projectile is AttachedProjectile)
        {
            projectile.Active    = true;
            hitPoint             = hitPoint - normal * 0.001f;
            projectile.Position  = hitPoint;
            return result;
        }
        // Anything else bounces, nudged 0.001 along its new velocity away from the hit point.
        projectile.Velocity  = projVelo;
        projectile.Position  = hitPoint + projVelo * 0.001f;
        return result;
    }

    /// <summary>
    /// Finishes the entity with the given flag and time, then flags it for the end-of-frame sweep.
    /// </summary>
    internal static void UpdateEntity(ExplosionHelper entity, bool arg2, GameTime gameTime)
    {
        entity.Finish(arg2, gameTime);
        MarkForRemoval(entity);
    }

    /// <summary>
    /// Under the list lock, flags only the first TimedObjective owned by player index.
    /// Monitor.Enter with the ref flag lets finally release the lock only when it was taken.
    /// </summary>
    internal static void MarkFirstWithId(byte index)
    {
        bool flag = false;
        try
        {
            Monitor.Enter(activeEntities, ref flag);
            foreach (ExplosionHelper projectile in activeEntities)
            {
                if (!(projectile is TimedObjective) || projectile.PlayerId != index)
                {
                    continue;
                }
                MarkForRemoval(projectile);
                return;
            }
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(activeEntities);
            }
        }
    }

    /// <summary>
    /// Like MarkFirstWithId, but first explodes that player's first TimedObjective at its position
    /// with the snapshot's count, size, version and scale. Nothing happens when the player has
    /// none.
    /// </summary>
    internal static void DetonateById(byte                    index,
                                      GameServer.BlockSnapshot buParam,
                                      GameTime                gameTime)
    {
        bool flag = false;
        try
        {
            Monitor.Enter(activeEntities, ref flag);
            foreach (ExplosionHelper entity in activeEntities)
            {
                if ((!(entity is TimedObjective) || entity.PlayerId != index))
                {
                    continue;
                }
                ExplosionHelper.Explode(entity.Position,
                                        index,
                                        (int)buParam.Count,
                                        entity.Owner,
                                        (int)buParam.Width,
                                        (int)buParam.Height,
                                        (int)buParam.Depth,
                                        buParam.Version,
                                        buParam.Version,
                                        buParam.Scale,
                                        true,
                                        false,
                                        gameTime);
                MarkForRemoval(entity);
                return;
            }
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(activeEntities);
            }
        }
    }

    /// <summary>
    /// Flags every active projectile not already flagged; they leave the list at the next UpdateAll
    /// sweep.
    /// </summary>
    internal static void MarkAllForRemoval()
    {
        bool flag=false;
        try
        {
            Monitor.Enter(activeEntities, ref flag);
            for (int i = 0; i < activeEntities.Count; i++)
            {
                if (activeEntities[i].Visible)
                {
                    continue;
                }
                MarkForRemoval(activeEntities[i]);
            }
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(activeEntities);
            }
        }
    }

    /// <summary>
    /// Restarts ExplosionHelper ids from zero and empties the active list into the pools.
    /// </summary>
    internal static void ResetEntities()
    {
        ExplosionHelper.NextId = 0;
        ReturnAllToPool();
    }

    /// <summary>
    /// Returns every active projectile to its pool, flagged or not, then clears the list.
    /// </summary>
    internal static void ReturnAllToPool()
    {
        bool flag=false;
        try
        {
            Monitor.Enter(activeEntities, ref flag);
            foreach (ExplosionHelper projectile in activeEntities)
            {
                ReturnToPool(projectile);
            }
            activeEntities.Clear();
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(activeEntities);
            }
        }
    }

    /// <summary>
    /// Per-frame pass under the list lock: updates and moves projectiles, ages damaged-block slots,
    /// then removes everything flagged during the pass.
    /// </summary>
    internal static void UpdateAll(GameTime gameTime)
    {
        int i;
        bool flag = false;
        try
        {
            Monitor.Enter(activeEntities, ref flag);
            foreach (ExplosionHelper projectile in activeEntities)
            {
                // A false Update means the projectile is done; with a locked owner spawn, hits are
                // resolved instantly and the projectile is removed in the same frame.
                if (!projectile.Update(gameTime, true))
                {
                    MarkForRemoval(projectile);
                    continue;
                }
                if (projectile.Owner.Spawn.IsLocked)
                {
                    ResolveHits(projectile, gameTime);
                    MarkForRemoval(projectile);
                    continue;
                }
                // Only projectiles that are not Active (not stuck) move. Origin keeps the pre-move
                // position, which TryCollideBlock uses as the start of its ray.
                if (!projectile.Active)
                {
                    projectile.Origin = projectile.Position;
                    // A returning hook shot travels back toward its player at GetSpeed units per
                    // second and snaps onto the player once within 1 unit (LengthSquared at most
                    // 1).
                    if (WeaponKind.XYZ_HookShot == projectile.Owner.Weapon &&
                        GlobalState.Current.Match.players.ContainsKey(projectile.PlayerId) &&
                        GlobalState.Current.Match.players[projectile.PlayerId].Loadout == HookShotState.XYZ_Returning)
                    {
                        NetworkPlayer author = GlobalState.Current.Match.players[projectile.PlayerId];
                        Vector3 vector = projectile.Position - author.Position;
                        if (vector.LengthSquared() > 1)
                        {
                            projectile.Position -= (float)gameTime.ElapsedGameTime.TotalSeconds * projectile.Owner.Rules.GetSpeed() * Vector3.Normalize(vector);
                        }
                        else
                        {
                            projectile.Position = author.Position;
                        }
                    }
                    else
                    {
                        // Position advances with the velocity from before this frame's gravity is
                        // added.
                        projectile.Position += projectile.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    if (projectile.IsFriendly)
                    {
                        // The setting copy B calls GravityModifier.
                        projectile.Velocity += new Vector3(0, -9.8f * (float)gameTime.ElapsedGameTime.TotalSeconds * GlobalState.DefaultInput.DamageMultiplier, 0);
                    }
                    Detonate(projectile, gameTime);
                }
            }
            // A slot whose block type differs from the one recorded at creation is dropped; others
            // age by the frame time, which makes them likelier to be reused.
            foreach (StuckSlot[] slots in stuckSlots.Values)
            {
                for (i = 0; i < slots.Length; i++)
                {
                    if (slots[i] == null)
                    {
                        continue;
                    }
                    if (ChunkQueries.GetBlockState(slots[i].blockPos.X, slots[i].blockPos.Y, slots[i].blockPos.Z).BlockType != slots[i].blockType)
                    {
                        slots[i] = null;
                        continue;
                    }
                    StuckSlot slot = slots[i];
                    slot.age += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
            // Backward swap-remove: a flagged entry is pooled, swapped with the last element, and
            // the tail dropped; e.g. with four entries and index 1 flagged, entry 3 moves to index
            // 1. Walking downward means the moved entry was already examined.
            for (i = activeEntities.Count - 1; i >= 0; i--)
            {
                ExplosionHelper projectile2 = activeEntities[i];
                if (!projectile2.Visible)
                {
                    continue;
                }
                ReturnToPool(projectile2);
                if (i != activeEntities.Count - 1)
                {
                    ExplosionHelper projectile3 = activeEntities[activeEntities.Count - 1];
                    activeEntities[activeEntities.Count - 1] = activeEntities[i];
                    activeEntities[i] = projectile3;
                }
                activeEntities.RemoveAt(activeEntities.Count - 1);
            }
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(activeEntities);
            }
        }
    }

    /// <summary>
    /// One player's progress on one block: remaining charge before it is cleared, and seconds since
    /// it was last hit.
    /// </summary>
    private sealed class StuckSlot
    {
        internal float charge;

        internal BlockPos blockPos;

        internal float age;

        /// <summary>
        /// Block type captured at creation so UpdateAll can tell when the block was replaced.
        /// </summary>
        internal readonly BlockType blockType;

        internal StuckSlot(float obstaclePenetration, BlockPos position)
        {
            charge = obstaclePenetration;
            blockPos = position;
            age = 0;
            blockType = ChunkQueries.GetBlockState(blockPos.X, blockPos.Y, blockPos.Z).BlockType;
        }
    }
}
