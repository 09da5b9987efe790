/*
 * Runs the server side of every fired projectile. AddProjectile takes an instance from a per-type
 * pool, fills it from the weapon data and adds it to a shared list, and ServerUpdate advances each
 * live one once per tick while holding a lock on that list. Ray-cast shots are resolved in a
 * single tick against players, game items and blocks. Moving shots first walk the block cells they
 * crossed this tick and then test entity hit zones, bouncing, sticking, exploding or wearing
 * blocks down as they go. Finished projectiles are only flagged as released; the end of
 * ServerUpdate returns flagged ones to their pools and removes them from the list, while repeated
 * hits on one block build up in a small per-player cache that decides when the block breaks.
 */
namespace WeldaVo.Guncraft.model.weapons
{
    using WeldaVo.Guncraft;
    using WeldaVo.Guncraft.@internal;
    using WeldaVo.Guncraft.Mapping;
    using WeldaVo.Guncraft.model;
    using WeldaVo.Guncraft.model.Items;
    using WeldaVo.Guncraft.model.math;
    using WeldaVo.Guncraft.model.types;
    using WeldaVo.Guncraft.Networking.PC;
    using WeldaVo.Guncraft.parsing;
    using WeldaVo.Guncraft.view;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics.PackedVector;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// All state is static and shared. _projectiles is guarded by Monitor on the list itself and
    /// the pools by a lock on AvailableProjectiles, so every method that touches either one must
    /// take the matching lock.
    /// </summary>
    internal static class ProjectileManager
    {
        private const int MaxVertices = 3600;
        private const int MaxProjectiles = 500;
        /// <summary>
        /// Pools keyed by the exact Type used as the generic argument in GetProjectileFromPool and
        /// ReturnProjectileToPool; a key that is missing from this dictionary makes either call
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type,List<Projectile>> AvailableProjectiles = new Dictionary<Type, List<Projectile>>();
        /// <summary>
        /// Keyed by the shooter's player index; each array holds five partly damaged blocks whose
        /// remaining health carries over between shots until the block breaks, changes type or the
        /// slot is reused.
        /// </summary>
        private static readonly Dictionary<byte, HitBlockData[]> _hitBlocks = new Dictionary<byte, HitBlockData[]>();
        /// <summary>
        /// Outward unit normals of a cube's six faces, in +Z, -Z, +X, -X, +Y, -Y order.
        /// </summary>
        private static readonly Vector3[] _cubeNormals = new[]
                                                             {
                                                                 new Vector3(0, 0, 1), new Vector3(0, 0, -1),
                                                                 new Vector3(1, 0, 0), new Vector3(-1, 0, 0),
                                                                 new Vector3(0, 1, 0), new Vector3(0, -1, 0),
                                                             };

        /// <summary>
        /// Live projectiles, including ones already flagged Released that have not yet been swept
        /// out at the end of ServerUpdate.
        /// </summary>
        private static readonly List<Projectile> _projectiles = new List<Projectile>(100);
        /// <summary>
        /// Used for the fifty-fifty choice of which enemies a boss ground spawner creates.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// Registers one pool per concrete projectile class. Adding a new subclass needs an entry
        /// here, a branch in ReturnToPool and a case in AddProjectile, otherwise pool lookups for
        /// it fail.
        /// </summary>
        static ProjectileManager()
        {
            AvailableProjectiles.Add(typeof(Projectile), new List<Projectile>(100));
            AvailableProjectiles.Add(typeof(C4), new List<Projectile>(100));
            AvailableProjectiles.Add(typeof(BouncingBetty), new List<Projectile>(100));
            AvailableProjectiles.Add(typeof(StickyProjectile), new List<Projectile>(100));
            AvailableProjectiles.Add(typeof(NonExplosiveGrenade), new List<Projectile>(100));
            AvailableProjectiles.Add(typeof(Grenade), new List<Projectile>(100));
        }
        
        internal static void InitializeParticleSystems()
        {
        }

        /// <summary>
        /// Finishes a block whose cached health has reached zero or less: it frees the player's
        /// cache slot, queues an air block as a build command, updates the shooter's stats and
        /// clears the block in the world. Calls with health still above zero do nothing.
        /// </summary>
        private static void BlockDestroyed(HitBlockData data, bool addToStats, byte playerIndex)
        {
            // The ContainsKey guard keeps the indexing below from throwing for a player who has
            // never damaged a block.
            if (data.Health <= 0 && _hitBlocks.ContainsKey(playerIndex))
            {
                var air = Block.None;
                for (var i = 0; i < _hitBlocks[playerIndex].Length; i++)
                {
                    // Matches by reference, so only this exact entry is freed even if another slot
                    // were to hold the same position.
                    if (ReferenceEquals(_hitBlocks[playerIndex][i], data))
                    {
                        _hitBlocks[playerIndex][i] = null;
                        break;
                    }
                }
                CurrentGame.Server.AddToBuildCommands(air, data.Position);
                // The caller passes true only for player weapons, so other weapon kinds break
                // blocks without raising BlocksDestroyed.
                if (addToStats)
                {
                    CurrentGame.Server.Game.Players[playerIndex].BlocksDestroyed++;
                    // In siege mode the opposing team is taken as Blue for a Red shooter and Red
                    // for any other team, and breaking a block of that team's trebuchet also
                    // raises SiegeBlocksDestroyed.
                    if (CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.SiegeMode && CurrentGame.TrebuchetSections != null)
                    {
                        if (CurrentGame.TrebuchetSections.IsTrebuchetBlockLocation(data.Position,
                                                                    (CurrentGame.Server.Game.Players[
                                                                        playerIndex].
                                                                        Team == Team.XYZ_Red
                                                                         ? Team.XYZ_Blue
                                                                         : Team.XYZ_Red)))
                        {
                            CurrentGame.Server.Game.Players[playerIndex].SiegeBlocksDestroyed++;
                        }
                    }
                }
                World.SetBlock(data.Position, air);
            }
        }

        /// <summary>
        /// Walks the block cells between the ray start and hitPosition and stops at the first cell
        /// that blocks the shot, putting in blockDistance the distance from the start to that
        /// cell's minimum corner. On the server it also applies the weapon's block damage through
        /// the per-player cache. Returns true when something blocked the shot, false when the
        /// segment is clear.
        /// </summary>
        private static bool CheckAndDestroyBlocks(WeaponInfo weaponInfo, Ray projectileRay, Vector3 hitPosition, BaseItem projectileOwner, bool isServer, ref float blockDistance)
        {
            var owner = projectileOwner as ServerPlayer;
            var projectileHit = false;
            var start = projectileRay.Position;
            var velocity = hitPosition - start;
            // Start and end in the same integer cell means there is no segment to walk, so nothing
            // is reported as blocking.
            if (new Vector3uint(start) == new Vector3uint(hitPosition))
            {
                return false;
            }

            // A shot that starts below Y = 0 counts as blocked at distance zero.
            if (start.Y < 0)
            {
                blockDistance = 0.0f;
                return true;
            }

            // The first barrier cell or shootable block that World.BlockRay yields ends the walk
            // through the break statements.
            foreach (var positionedBlock in World.BlockRay(start, hitPosition))
            {
                var pos = positionedBlock.Position;
                var block = positionedBlock.Block;
                // During a build phase, outside Onslaught, the siege barrier plane stops shots:
                // for an X-axis barrier any cell whose Z equals the barrier's Z, for a Z-axis
                // barrier any cell whose X equals the barrier's X.
                if (isServer && CurrentGame.Server.Game.InBuildPhase && CurrentGame.Gmmi.CurrentGameMode != Managers.GameTypes.Onslaught)
                {
                    if (World.BarrierAxis == World.SiegeModeBarrierAxis.XYZ_XAxis && pos.Z == World.BarrierPosition.Z)
                    {
                        blockDistance = Vector3.Distance(pos.asVector3(), start);
                        projectileHit = true;
                        break;
                    }
                    if (World.BarrierAxis == World.SiegeModeBarrierAxis.XYZ_ZAxis && pos.X == World.BarrierPosition.X)
                    {
                        blockDistance = Vector3.Distance(pos.asVector3(), start);
                        projectileHit = true;
                        break;
                    }
                }
                // Cells that are not shootable are skipped, so the ray passes through them.
                if (BlockAttributeList.Attributes[(byte)(block.Type)].IsShootable)
                {
                    // Slab method: for each axis, the smaller of the two segment parameters at the
                    // block's faces; the largest of those three is where the segment enters the
                    // unit cube, moved back by 0.0001 so the point lies just outside it.
                    var blockSide1 = Math.Min((pos.X - start.X) / (velocity.X), (pos.X + 1 - start.X) / (velocity.X));
                    var blockSide2 = Math.Min((pos.Y - start.Y) / (velocity.Y), (pos.Y + 1 - start.Y) / (velocity.Y));
                    var blockSide3 = Math.Min((pos.Z - start.Z) / (velocity.Z), (pos.Z + 1 - start.Z) / (velocity.Z));
                    var blockT = Math.Max(blockSide1, Math.Max(blockSide2, blockSide3)) - 0.0001f;
                    var temp = new Vector3(start.X + velocity.X * blockT, start.Y + velocity.Y * blockT, start.Z + velocity.Z * blockT);
                    // With block destruction turned off for the game, or on an invincible block,
                    // the shot stops here and no block damage is applied.
                    if (!CurrentGame.Gmmi.destroyableBlocks || block.Invincibility)
                    {
                        blockDistance = Vector3.Distance(pos.asVector3(), start);
                        projectileHit = true;
                        break;
                    }
                   
                    // The shooter's index keys the hit-block cache below.
                    var index = owner.Index;
                    if (isServer)
                    {
                        // A player's cache array is created lazily on the first block they damage.
                        if (!_hitBlocks.ContainsKey(index))
                        {
                            _hitBlocks.Add(index, new HitBlockData[5]);
                        }

                        // Slot choice: a slot already holding this position wins and ends the
                        // scan; otherwise an empty slot wins, because the MaxValue marker keeps
                        // any later occupied slot from displacing it; otherwise the slot with the
                        // largest TimeSinceLastHit, meaning the least recently hit block, is
                        // overwritten.
                        var newestTimeSinceLastHit = 0f;
                        var newestBlockIndex = 0;
                        for (var i = 0; i < _hitBlocks[index].Length; i++)
                        {
                            if (_hitBlocks[index][i] == null)
                            {
                                newestBlockIndex = i;
                                newestTimeSinceLastHit = Single.MaxValue;
                            }
                            else
                            {
                                if (_hitBlocks[index][i].Position == pos)
                                {
                                    newestBlockIndex = i;
                                    break;
                                }
                                if (_hitBlocks[index][i].TimeSinceLastHit > newestTimeSinceLastHit)
                                {
                                    newestTimeSinceLastHit = _hitBlocks[index][i].TimeSinceLastHit;
                                    newestBlockIndex = i;
                                }
                            }
                        }

                        // A fresh entry starts at the block type's strength times the game's
                        // BlockStrengthModifier; for example strength 10 with modifier 1.5 gives
                        // 15 health.
                        if (_hitBlocks[index][newestBlockIndex] == null || _hitBlocks[index][newestBlockIndex].Position != pos)
                        {
                            _hitBlocks[index][newestBlockIndex] = new HitBlockData(
                                BlockAttributeList.Attributes[(byte)(block.Type)].Strength * CurrentGame.Gmmi.BlockStrengthModifier,
                                pos);
                        }

                        // Base damage from the weapon, scaled by the shooter's combat class with
                        // separate multipliers for explosive and bullet weapons.
                        float blockDamage = weaponInfo.Projectile.BlockDamage;

                        if (weaponInfo.Projectile.Explodes)
                            blockDamage *= owner.CombatClass.ExplosiveBlockDamageMultiplier;
                        else
                            blockDamage *= owner.CombatClass.BulletBlockDamageMultiplier;

                        // Health carries over between shots: 15 health taking 4 per hit goes 11,
                        // 7, 3, -1, so the fourth hit breaks the block. Resetting TimeSinceLastHit
                        // makes this slot the last one to be recycled.
                        _hitBlocks[index][newestBlockIndex].Health -= blockDamage;
                        _hitBlocks[index][newestBlockIndex].TimeSinceLastHit = 0;

                        BlockDestroyed(_hitBlocks[index][newestBlockIndex], GunCraftShared.IsPlayerWeapon(weaponInfo.Id), index);
                    }

                    // Reached only after a block was damaged or when not running on the server; in
                    // both cases the shot ends at this cell.
                    blockDistance = Vector3.Distance(pos.asVector3(), start);
                    projectileHit = true;
                    break;
                }
            }

            return projectileHit;
        }
        /// <summary>
        /// Takes a projectile of the class the weapon needs from its pool, resets its per-shot
        /// state from weaponInfo and the arguments, and adds it to the live list under the list
        /// lock. The returned reference is the same object that ServerUpdate will move and later
        /// return to the pool.
        /// </summary>
        internal static Projectile AddProjectile(Vector3 position, Vector3 direction, WeaponInfo weaponInfo, bool instantKill, float velocity, float primeTime, float fireTime, BaseItem owner, ushort remoteIndex)
        {
            Projectile projectile;
            var serverOwner = owner as ServerPlayer;
            // Pooled instances keep their fields from earlier use, so each subtype's own state
            // (sticky stop flags, bouncing betty surface normal, C4 orientation taken from the
            // owner) is reset here before reuse.
            switch (weaponInfo.Id)
            {
                case WeaponId.XYZ_StickyGrenade:
                case WeaponId.XYZ_AC1337PlayerDetector:
                    var sticky = GetProjectileFromPool<StickyProjectile>();
                    sticky.Stopped = false;
                    sticky.StopTime = 0;
                    projectile = sticky;
                    break;
                case WeaponId.XYZ_BouncingBetty:
                    var betty = GetProjectileFromPool<BouncingBetty>();
                    betty.SurfaceNormal = Vector3.Zero;
                    projectile = betty;
                    break;
                case WeaponId.XYZ_C4:
                    var c4 = GetProjectileFromPool<C4>();
                    c4.Orientation = owner.Orientation;
                    projectile = c4;
                    break;
                case WeaponId.XYZ_GunkGrenade:
                case WeaponId.XYZ_SmokeBomb:
                case WeaponId.XYZ_GlueGrenade:
                    projectile = GetProjectileFromPool<NonExplosiveGrenade>();
                    break;
                case WeaponId.XYZ_FragGrenade:
                    projectile = GetProjectileFromPool<Grenade>();
                    break;
                default:
                    projectile = GetProjectileFromPool<Projectile>();
                    break;
            }
            if (projectile == null)
            {
                GunCraftShared.Logger.LogInfo("projectile == null");
            }

            // Initialize runs before the per-shot fields below are set, so the values assigned
            // afterwards are the ones that take effect.
            projectile.Initialize(weaponInfo);
            projectile.Position = position;

            if (weaponInfo.Id == WeaponId.XYZ_HookShot && serverOwner != null)
            {
                serverOwner.HookShotState = HookShotState.XYZ_Shooting;
            }

            if (weaponInfo.Ammo == null)
            {
                GunCraftShared.Logger.LogInfo("weaponInfo.Ammo == null");
            }
            // Ray-cast weapons store the bare direction, because ServerRayWeaponCollides
            // normalizes it and uses the weapon's Range instead of a speed.
            if (weaponInfo.Ammo.IsRayCast)
            {
                projectile.Velocity = direction;
            }
            else
            {
                projectile.Velocity = direction * velocity;
            }

            if (weaponInfo.Draw == null)
            {
                GunCraftShared.Logger.LogInfo("weaponInfo.Draw == null");
            }
            projectile.Color = weaponInfo.Draw.ProjectileColor;

            if (weaponInfo.Projectile == null)
            {
                GunCraftShared.Logger.LogInfo("weaponInfo.Projectile == null");
            }
            projectile.Size = weaponInfo.Projectile.ProjectileSize;

            projectile.WeaponInfo = weaponInfo;

            if (weaponInfo.Fire == null)
            {
                GunCraftShared.Logger.LogInfo("weaponInfo.Fire == null");
            }
            // Split-damage weapons share their damage across the pellets of one shot, rounded with
            // Math.Round's default round-half-to-even: damage 80 over 8 pellets gives 10 each, and
            // 100 over 8 is 12.5, which becomes 12.
            if (weaponInfo.Fire.SplitDamage)
            {
                projectile.Payload = (int) Math.Round(weaponInfo.Projectile.Damage/(float) weaponInfo.Fire.SprayCountPerShot);
                projectile.BlockPayload = (int)Math.Round(weaponInfo.Projectile.BlockDamage / weaponInfo.Fire.SprayCountPerShot);
                projectile.VehiclePayload = (int) Math.Round(weaponInfo.Projectile.VehicleDamage/(float) weaponInfo.Fire.SprayCountPerShot);
            }
            else
            {
                projectile.Payload = weaponInfo.Projectile.Damage;
                projectile.BlockPayload = (int)weaponInfo.Projectile.BlockDamage;
                projectile.VehiclePayload = weaponInfo.Projectile.VehicleDamage;
            }
            // Time the weapon was held before throwing comes off the fuse: a 3 second fuse primed
            // for 1.2 seconds leaves 1.8 seconds.
            if (weaponInfo.Projectile.ExplosionTime > 0)
            {
                projectile.ExplosionTimer = weaponInfo.Projectile.ExplosionTime - primeTime;
            }

            projectile.FireTime = fireTime;

            // Only the index is stored; later code looks the owner up again in the server's
            // Players dictionary through OwnerIndex.
            projectile.OwnerIndex = serverOwner.Index;
            projectile.InstantKill = instantKill;
            projectile.CollidedBlockPos = Vector3.Zero;
            projectile.MissileExplosionRadius = weaponInfo.Projectile.ExplosionRadius;
            projectile.Health = weaponInfo.Projectile.Health;
            projectile.Released = false;

            var hRot = Vector3.Normalize(new Vector3(direction.X, 0f, direction.Z));

            var hAngle = Math.Atan2(hRot.X, hRot.Z);
            var vAngle = Math.Atan2(direction.Y, hRot.Length());

            // The X rotation of minus a quarter turn maps the model's +Y axis onto Forward, and
            // the world matrix then turns Forward along the velocity, so the model's +Y axis
            // points along the flight path.
            projectile.RotationMatrix = (Matrix.CreateRotationX((float)-Math.PI / 2)) *
                                          Matrix.CreateWorld(Vector3.Zero, projectile.Velocity, Vector3.Up);

            projectile.RemoteIndex = remoteIndex; 

            // The Monitor.Enter overload with a ref flag sets removeLock only once the lock is
            // really held, so the finally block releases it only in that case.
            bool removeLock = false;
            try
            {
                System.Threading.Monitor.Enter(_projectiles, ref removeLock);
                _projectiles.Add(projectile);
            }
            finally
            {
                if (removeLock)
                {
                    System.Threading.Monitor.Exit(_projectiles);
                }
            }

            return projectile;
        }
        /// <summary>
        /// Only sets the flag; the projectile stays in _projectiles and keeps its field values
        /// until the sweep at the end of ServerUpdate returns it to its pool.
        /// </summary>
        internal static void ReleaseProjectile(Projectile projectile)
        {
            projectile.Released = true;
        }
        internal static void LoadStaticContent()
        {
        }

        /// <summary>
        /// This method checks a ray (from the weapon's projectile) against all objects in the world (remote players & game items & blocks)
        /// </summary>
        private static void ServerRayWeaponCollides(Projectile projectile, GameTime gameTime)
        {
            // The whole ray is resolved in this one call: the nearest player or game item hit zone
            // along the ray is found first, then blocks are checked only up to that distance, so a
            // block in front of the target stops the shot and blocks behind it are never reached.
            var start = projectile.Position;
            var velocity = projectile.Velocity;
            var ray = new Ray(start, Vector3.Normalize(velocity));


            // Byte.MaxValue stays in closestZone when no zone is hit.
            byte closestZone = Byte.MaxValue;
            BaseItem closest = null;
            // Starts at the weapon's Range and shrinks every time a closer hit zone is found,
            // because RayWeaponCollides takes it by reference and shares it across all candidates.
            float distance = projectile.WeaponInfo.Projectile.Range;

            var owner = CurrentGame.Server.Game.Players[projectile.OwnerIndex];
            // Game items are tested after players with the same shrinking distance, so an item
            // replaces a player as closest only if one of its zones is nearer.
            foreach (var player in CurrentGame.Server.Game.Players.Values)
            {
                if (RayWeaponCollides(projectile, player, owner, ref distance, ref closestZone))
                {
                    closest = player;
                }
            }

            foreach (var item in CurrentGame.Server.Game.GameItems.Values)
            {
                if (RayWeaponCollides(projectile, item, owner, ref distance, ref closestZone))
                {
                    closest = item;
                }
            }

            // With no target the block check runs over the full Range; with a target it stops at
            // the target's distance.
            var collisionDistance = projectile.WeaponInfo.Projectile.Range;
            if (closest != null)
                collisionDistance = distance;

            // The spectator gun skips the block check whenever it has a target, so it reaches
            // targets through blocks.
            if (projectile.WeaponInfo.Id != WeaponId.XYZ_SpectatorGun || closest == null)
            {
                // True means a block lay in front of any target, so the shot ends there and no hit
                // is registered.
                if (CheckAndDestroyBlocks(projectile.WeaponInfo, ray, ray.Position + ray.Direction * collisionDistance, owner, true, ref collisionDistance))
                {
                    return;
                }
            }

            if (closest != null)
            {
                // Players are not hit while InvincibleUntil is still ahead of the current game
                // time or while they are frozen; game items have no such check.
                if (!(closest is ServerPlayer) || (((ServerPlayer)closest).InvincibleUntil < gameTime.TotalGameTime.TotalSeconds && !((ServerPlayer)closest).IsFrozen))
                {
                    float damage = closest is ServerGameItem ? projectile.VehiclePayload : projectile.Payload;

                    // The zone index is the position in the array returned by the victim's
                    // GetBestZones.
                    CurrentGame.Server.AddHit(closest, closestZone, projectile);
                }
            }
        }
        /// <summary>
        /// Tests every hit zone of one victim and lowers distanceToClosestZone and closestZone
        /// whenever a zone is nearer than the best found so far, across all victims checked in this
        /// pass. Returns true only if this victim produced a new nearest zone.
        /// </summary>
        internal static bool RayWeaponCollides(Projectile projectile, BaseItem victim, BaseItem owner, ref float distanceToClosestZone, ref byte closestZone)
        {
            bool hit = false;

            // Victims the weapon may not hit are skipped without touching the distance or zone.
            if (!CanTarget(victim, projectile.WeaponInfo, owner))
                return false;

            // Zones are taken as the victim had them at the projectile's FireTime.
            var zones = victim.GetBestZones(projectile.FireTime);
            for (var i = 0; i < zones.Length; i++)
            {
                var z = zones[i];
                var boundingSphere = z.BoundingSphere;

                float? distance;
                // Melee weapons use the cone test from the projectile's position; all other
                // weapons use a plain ray against the zone sphere.
                if (GunCraftShared.IsMeleeWeapon(projectile.WeaponInfo.Id))
                {
                    distance = MeleeWeaponCollides(projectile.Position, projectile.Velocity, boundingSphere, (float)distanceToClosestZone);
                }
                else
                {
                    distance = RangedWeaponCollides(projectile, boundingSphere, (float)distanceToClosestZone);
                }

                // Strictly less, so on equal distances the zone found first is kept.
                if (distance.HasValue && distance.Value < (float)distanceToClosestZone)
                {
                    distanceToClosestZone = distance.Value;
                    closestZone = (byte)i;

                    hit = true;
                }
            }

            return hit;

        }
        /// <summary>
        /// Decides whether weapon info fired by owner may hit victim, combining game mode, team,
        /// race team, vehicle occupancy and whether the weapon belongs to the AI. Returns true
        /// unless one of the rules below excludes the pair.
        /// </summary>
        internal static bool CanTarget(BaseItem victim, WeaponInfo info, BaseItem owner)
        {
            var pOwner = owner as ServerPlayer;
            var spVictim = victim as ServerPlayer;
            if (pOwner != null && spVictim != null)
            {
                // Player victims are immune while respawning, spectating, disconnected or sitting
                // in a heavy mech or tank. The shot is also refused when a respawning owner fires
                // a meteor weapon, or when the owner has not yet chosen an initial class, whatever
                // the weapon.
                if (spVictim.IsRespawning || spVictim.Team == Team.XYZ_Spectator || !spVictim.StillConnected || (CurrentGame.Server.Game.GameItems.ContainsKey(spVictim.OccupiedItem) && (CurrentGame.Server.Game.GameItems[spVictim.OccupiedItem].ItemType == ItemType.XYZ_HeavyMech || CurrentGame.Server.Game.GameItems[spVictim.OccupiedItem].ItemType == ItemType.XYZ_Tank)) || (pOwner.IsRespawning && (info.Id == WeaponId.XYZ_Meteor || info.Id == WeaponId.XYZ_SuperMeteor) || !pOwner.ChooseInitialClass))
                {
                    return false;
                }
                // For non-AI weapons: no player damage at all in Onslaught, no self hits, no hits
                // on teammates in team modes, and in Race no hits on race teammates or on a victim
                // riding a hover drone.
                if (!GunCraftShared.IsAIWeapon(info.Id))
                {
                    if (CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.Onslaught)
                    {
                        return false;
                    }
                    if (pOwner == spVictim)
                    {
                        return false;
                    }
                    if (CurrentGame.Gmmi.CurrentGameModeHasTeams() && pOwner.Team == spVictim.Team)
                    {
                        return false;
                    }

                    if (CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.Race && spVictim.RaceTeam != Managers.RaceTeams.None)
                    {
                        if (pOwner.RaceTeam == spVictim.RaceTeam || (CurrentGame.Server.Game.GameItems.ContainsKey(spVictim.OccupiedItem) && CurrentGame.Server.Game.GameItems[spVictim.OccupiedItem].ItemType == ItemType.XYZ_HoverDrone))
                        {
                            return false;
                        }
                    }
                }
            }

            // Game item victims such as vehicles, turrets and AI enemies.
            var gsgiVictim = victim as ServerGameItem;
            if (gsgiVictim != null)
            {
                // These rules apply to every non-AI weapon and to AI weapons outside Onslaught:
                // the owner's own vehicle, one they ride as a passenger, one driven by a teammate
                // or race teammate, any occupied item in Onslaught, the AC1337 item in
                // HideAndACeek, and items whose TeamByte equals the owner's team in team modes are
                // all immune.
                if (!GunCraftShared.IsAIWeapon(info.Id) || CurrentGame.Gmmi.CurrentGameMode != Managers.GameTypes.Onslaught)
                {
                    if (pOwner.Index == gsgiVictim.CurrentOccupyingIndex || gsgiVictim.CurrentPassengers.Contains(pOwner.Index) ||
                            (CurrentGame.Server.Game.Players.ContainsKey(gsgiVictim.CurrentOccupyingIndex) && CurrentGame.Gmmi.CurrentGameModeHasTeams() && pOwner.Team == CurrentGame.Server.Game.Players[gsgiVictim.CurrentOccupyingIndex].Team))
                    {
                        return false;
                    }
                    if (CurrentGame.Server.Game.Players.ContainsKey(gsgiVictim.CurrentOccupyingIndex) && CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.Race &&
                        CurrentGame.Server.Game.Players[gsgiVictim.CurrentOccupyingIndex].RaceTeam == pOwner.RaceTeam && pOwner.RaceTeam != Managers.RaceTeams.None)
                    {
                        return false;
                    }

                    if (CurrentGame.Server.Game.Players.ContainsKey(gsgiVictim.CurrentOccupyingIndex) && CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.Onslaught)
                    {
                        return false;
                    }

                    if(CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.HideAndACeek && gsgiVictim.ItemType == ItemType.XYZ_AC1337)
                    {
                        return false;
                    }
                    if (CurrentGame.Gmmi.CurrentGameModeHasTeams() && gsgiVictim.TeamByte == (byte)pOwner.Team)
                    {
                        return false;
                    }
                }

                // In Onslaught the AI SAM site and AI turret cannot be hit by any weapon.
                if(CurrentGame.Gmmi.CurrentGameMode == Managers.GameTypes.Onslaught)
                {
                    if (gsgiVictim.ItemType == ItemType.XYZ_AISAMSite || gsgiVictim.ItemType == ItemType.XYZ_AITurret)
                    {
                        return false;
                    }
                }
            }

            // AI weapons never hit the AI enemy item types, so enemies do not damage each other.
            if (GunCraftShared.IsAIWeapon(info.Id) && gsgiVictim != null)
            {
                if (gsgiVictim.ItemType == ItemType.XYZ_GroundAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_AerialAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_BazookaSoldierAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_BossAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_GraboidBoss ||
                gsgiVictim.ItemType == ItemType.XYZ_GroundAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_MiniGraboid ||
                gsgiVictim.ItemType == ItemType.XYZ_RifleSoldierAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_SniperSoldierAIEnemy ||
                gsgiVictim.ItemType == ItemType.XYZ_SoldierAIEnemy)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Returns the distance along a ray from the projectile's position in the direction of its
        /// velocity to the sphere, or null when the ray misses. Spheres whose centers lie farther
        /// than the weapon's Range from the projectile are dropped before the intersection test.
        /// </summary>
        private static float? RangedWeaponCollides(Projectile projectile, BoundingSphere sphere, float distance)
        {
            var remoteDistance = (sphere.Center - projectile.Position).Length();
            if (remoteDistance > projectile.WeaponInfo.Projectile.Range)
                return null;

            var ray = new Ray(projectile.Position, Vector3.Normalize(projectile.Velocity));
            var hit = sphere.Intersects(ray);

            return hit;
        }

        /// <summary>
        /// This method checks a ranged forward facing arc (72 degrees) for collisions with BoundingSpheres
        /// returns null (if collision isn't possible or if it is behind the ranged arc) and distance if there is a collision)
        /// returned distance depends on the BoundingSphere.Radius not the distance to the center of the sphere.
        /// </summary>
        internal static float? MeleeWeaponCollides(Vector3 position, Vector3 direction, BoundingSphere sphere, float distance)
        {
            // The test uses the vector from the attacker's position to the sphere's center; the
            // returned distance is to the sphere's surface along that line.
            var toTarget = sphere.Center - position;

            // Half-angle of 0.2 pi, which is 36 degrees, giving a 72 degree cone in total; its
            // cosine is about 0.809.
            const float radians = (float)Math.PI * 0.2f;

            //check range first, cheap way of culling things.
            var range = toTarget.Length() - sphere.Radius;
            // Rejects targets whose surface is farther than distance, or whose direction is more
            // than 36 degrees off the facing. A target at (3,0,0) with radius 0.5 faced along
            // (1,1,0) has a dot product of about 0.707, below 0.809, so it is missed; faced along
            // (1,0,0) it returns 2.5.
            if (range > distance || Vector3.Dot(Vector3.Normalize(toTarget), Vector3.Normalize(direction)) < Math.Cos(radians))
            {
                return null;
            }

            return toTarget.Length() - sphere.Radius;
        }

        /// <summary>
        /// Returns true and releases the projectile when it has left the world for good or gone
        /// beyond its Range; a hook shot is instead turned back toward its owner and false is
        /// returned, so it keeps being processed.
        /// </summary>
        private static bool CheckOutOfRange(Projectile projectile, BaseItem owner, Vector3 dist)
        {
            var serverOwner = owner as ServerPlayer;
            // Leaving the world needs all three conditions together: the position is outside the
            // world view, it is moving away from the world, and it is more than 16 blocks away by
            // Manhattan distance. The range test measures from the owner's current position, not
            // from where the shot was fired.
            if ((!World.InView((uint)projectile.Position.X, (uint)projectile.Position.Y, (uint)projectile.Position.Z) &&
                     World.IsMovingAwayFromWorld(projectile.Position, projectile.Velocity) && World.GetManhattanDistanceFromWorld(projectile.Position) > 16) || dist.Length() > projectile.WeaponInfo.Projectile.Range)
            {
                // The hook is reversed at twice its speed only once; later calls find it already
                // Returning and leave it alone, and ServerUpdate then steers it straight back to
                // the owner.
                if (projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot)
                {
                    if (serverOwner != null)
                    {
                        if (!(serverOwner.HookShotState == HookShotState.XYZ_Returning))
                        {
                            projectile.Velocity = projectile.Velocity * -2;
                            serverOwner.HookShotState = HookShotState.XYZ_Returning;
                        }
                    }
                }
                else
                {
                    ReleaseProjectile(projectile);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the block cells along the segment in state and checks each one with
        /// CheckCollisionAtPosition, returning true at the first cell that stopped, bounced or
        /// stuck the projectile and false when the walk ends with no such cell. The state struct is
        /// passed by value, so the walk works on this method's own copy.
        /// </summary>
        private static bool CheckWorldCollision(Projectile projectile, GameTime gameTime, World.BlockRayState state, bool isServer)
        {
            while (true)
            {
                // BlockRayPositions advances the copy by one cell; once Completed is set the
                // returned value is not used.
                var vector = World.BlockRayPositions(ref state);
                if (state.Completed)
                {
                    return false; 
                }

                // Cannon shells are large, so every cell in a cube of side Size around each
                // traversed cell is tested. With Size 2 and a cell at X = 10 the X loop runs from
                // 9 up to but not including 11, covering cells 9 and 10, so eight cells are tested
                // per step.
                if (projectile.WeaponInfo.Id == WeaponId.XYZ_Cannon)
                {
                    for (var i = (float)Math.Floor((vector.X - projectile.Size / 2));
                         i < (float)Math.Ceiling(vector.X + projectile.Size / 2);
                         i++)
                    {
                        for (var j = (float)Math.Floor((vector.Y - projectile.Size / 2));
                             j < (float)Math.Ceiling(vector.Y + projectile.Size / 2);
                             j++)
                        {
                            for (var k = (float)Math.Floor((vector.Z - projectile.Size / 2));
                                 k < (float)Math.Ceiling(vector.Z + projectile.Size / 2);
                                 k++)
                            {
                                var position = new Vector3(i, j, k);
                                if (CheckCollisionAtPosition(projectile, position, (float)gameTime.ElapsedGameTime.TotalSeconds, isServer, gameTime))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                else if (CheckCollisionAtPosition(projectile, vector.asVector3(), (float)gameTime.ElapsedGameTime.TotalSeconds, isServer, gameTime))
                {
                    // Leaves the loop so the method returns true for the first cell that reported
                    // a collision.
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Tests one victim's hit zones, moved into world space with its current transform, against
        /// the projectile and reports the first zone struck through hitZone. A sticky projectile
        /// that touches a zone attaches to the victim instead, and the method then returns false
        /// with hitZone unchanged.
        /// </summary>
        private static bool CheckItemCollision(Projectile projectile, BaseItem victim, Ray projectileRay, GameTime gameTime, ref Zone hitZone)
        {
            // Sphere of the projectile's size around its current position only, so for most
            // weapons only the end of this tick's movement is tested.
            var projectileSphere = new BoundingSphere(projectile.Position, projectile.WeaponInfo.Projectile.ProjectileSize / 2.0f);
            var worldTransform = victim.GetWorldTransform();
            foreach (var zone in victim.WeaponHitZones)
            {
                var zoneSphere = zone.BoundingSphere.Transform(worldTransform);
                bool hitZone2;
                // Tank shells use a ray whose direction is the whole move made this tick, not
                // normalized, so a ray parameter of at most 1 means the zone lies on the segment
                // travelled this tick.
                if (projectile.WeaponInfo.Id == WeaponId.XYZ_TankGun)
                {
                    var rayHit = projectileRay.Intersects(zoneSphere);
                    hitZone2 = rayHit.HasValue && rayHit.Value <= 1f;
                }
                else
                {
                    hitZone2 = zoneSphere.Intersects(projectileSphere);
                }

                if (hitZone2)
                {
                    // The sticky projectile's position is stored in the victim's local space,
                    // through the inverse world transform, together with the victim's player index
                    // or item id and its orientation, which lets its world position be rebuilt
                    // from the victim's later transform.
                    if (projectile is StickyProjectile)
                    {
                        var sticky = projectile as StickyProjectile;
                        var mat = Matrix.Invert(victim.GetWorldTransform());
                        var temp = Vector3.Transform(sticky.Position, mat);
                        sticky.Velocity = Vector3.Zero;
                        sticky.Stopped = true;
                        sticky.AffectedByGravity = false;
                        sticky.StopTime = (float)gameTime.TotalGameTime.TotalSeconds;

                        // Any victim that is not a ServerPlayer is cast to ServerGameItem for its
                        // Id.
                        var isPlayer = (bool)(victim is ServerPlayer);
                        var id = isPlayer ? ((ServerPlayer)victim).Index : ((ServerGameItem)victim).Id;

                        sticky.hitItem = new StickyProjectile.HitItem() { IsPlayer = isPlayer, Id = id, Position = temp, Orientation = victim.Orientation };

                        // Stops at the first touched zone without reporting a hit, so sticking
                        // does not go through the hit path that follows.
                        break;
                    }

                    hitZone = zone;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Per-tick collision handling for a moving projectile: range and hook-return checks, then
        /// the blocks crossed since PreviousPosition, then players and game items. Each stage can
        /// end the tick for this projectile by returning early.
        /// </summary>
        private static void ServerCheckCollision(Projectile projectile, GameTime gameTime)
        {
            // Indexes Players directly, so the owner's entry has to be present while any of their
            // projectiles are being processed.
            var owner = CurrentGame.Server.Game.Players[projectile.OwnerIndex];
            var dist = projectile.Position - owner.Position;

            // A released projectile needs no further checks this tick.
            if (CheckOutOfRange(projectile, owner, dist))
                return;

            if (projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot)
            {
                // A returning hook that comes within 2 units of its owner is finished and the
                // owner's hook state is cleared.
                if (owner.HookShotState == HookShotState.XYZ_Returning && dist.Length() < 2f)
                {
                    owner.HookShotState = HookShotState.XYZ_None;
                    ReleaseProjectile(projectile);
                    return;
                }
            }

            // Only logs the NaN coordinates; the block walk below still runs with them.
            if (Single.IsNaN(projectile.PreviousPosition.X) || Single.IsNaN(projectile.PreviousPosition.Y) || Single.IsNaN(projectile.PreviousPosition.Z) || Single.IsNaN(projectile.Position.X) || Single.IsNaN(projectile.Position.Y) || Single.IsNaN(projectile.Position.Z))
            {
                GunCraftShared.Logger.LogInfo("Bad start/end about to be passed to BlockRayPositions");
                GunCraftShared.Logger.LogInfo("projectile.Position=" + projectile.Position);
                GunCraftShared.Logger.LogInfo("projectile.PreviousPosition=" + projectile.PreviousPosition);
            }
            World.BlockRayState state = new World.BlockRayState(projectile.PreviousPosition, projectile.Position);

            // A block collision (stopped, bounced, stuck or exploded) ends this tick's checks, so
            // entities are only tested when the path through blocks was clear.
            if (CheckWorldCollision(projectile, gameTime, state, true))
            {
                return;
            }

            // Only projectiles that do damage on hit, sticky projectiles and bouncing betties are
            // tested against entities; other kinds fly through players and items and act only on
            // blocks or their timer.
            if (projectile.WeaponInfo.Projectile.DoesDamageOnHit || projectile is StickyProjectile || projectile is BouncingBetty)
            {
                BaseItem hitItem = null;
                Zone hitZone = null;
                // Ray from the previous to the current position, unnormalized, used by
                // CheckItemCollision's tank gun test.
                var projectileRay = new Ray(projectile.PreviousPosition, (projectile.Position - projectile.PreviousPosition));
                foreach (var p in CurrentGame.Server.Game.Players.Values)
                {
                    if (!p.IsRespawning && p.Team != Team.XYZ_Spectator && p.StillConnected)
                    {
                        if (p.IsRespawning && (projectile.WeaponInfo.Id == WeaponId.XYZ_Meteor || projectile.WeaponInfo.Id == WeaponId.XYZ_SuperMeteor))
                            continue;

                        // AI weapons may hit any live player; other weapons skip the owner,
                        // teammates in team modes and race teammates, unless the race team is
                        // None.
                        if (GunCraftShared.IsAIWeapon(projectile.WeaponInfo.Id) || (owner != p && (!CurrentGame.Gmmi.CurrentGameModeHasTeams() || owner.Team != p.Team) && (CurrentGame.Gmmi.CurrentGameMode != Managers.GameTypes.Race || p.RaceTeam != owner.RaceTeam || p.RaceTeam == Managers.RaceTeams.None)))
                        {  
                            if (CheckItemCollision(projectile, p, projectileRay, gameTime, ref hitZone))
                            {
                                hitItem = p;
                            }

                            // Stops at the first player hit in dictionary order, which need not be
                            // the nearest.
                            if (hitItem != null)
                            {
                                break;
                            }

                        }
                    }
                }

                foreach (var i in CurrentGame.Server.Game.GameItems.Values)
                {
                    // The same exclusions as CanTarget written inline: Byte.MaxValue in
                    // CurrentOccupyingIndex is treated as no driver, and each check tests for it
                    // before indexing Players with it.
                    if (GunCraftShared.IsAIWeapon(projectile.WeaponInfo.Id) || (owner.Index != i.CurrentOccupyingIndex && !i.CurrentPassengers.Contains(owner.Index) && (i.CurrentOccupyingIndex == Byte.MaxValue || !CurrentGame.Gmmi.CurrentGameModeHasTeams() || owner.Team != CurrentGame.Server.Game.Players[i.CurrentOccupyingIndex].Team) && (CurrentGame.Gmmi.CurrentGameMode != Managers.GameTypes.Race || i.CurrentOccupyingIndex == Byte.MaxValue || CurrentGame.Server.Game.Players[i.CurrentOccupyingIndex].RaceTeam != owner.RaceTeam || owner.RaceTeam == Managers.RaceTeams.None) && (i.CurrentOccupyingIndex == Byte.MaxValue || CurrentGame.Gmmi.CurrentGameMode != Managers.GameTypes.Onslaught) && (CurrentGame.Gmmi.CurrentGameMode != Managers.GameTypes.HideAndACeek || i.ItemType != ItemType.XYZ_AC1337)))
                    {
                        // AI weapons skip the AI enemy item types.
                        if (!GunCraftShared.IsAIWeapon(projectile.WeaponInfo.Id) || (i.ItemType != ItemType.XYZ_AerialAIEnemy &&
                            i.ItemType != ItemType.XYZ_BazookaSoldierAIEnemy &&
                            i.ItemType != ItemType.XYZ_BossAIEnemy &&
                            i.ItemType != ItemType.XYZ_GraboidBoss &&
                            i.ItemType != ItemType.XYZ_GroundAIEnemy &&
                            i.ItemType != ItemType.XYZ_MiniGraboid &&
                            i.ItemType != ItemType.XYZ_RifleSoldierAIEnemy &&
                            i.ItemType != ItemType.XYZ_SniperSoldierAIEnemy &&
                            i.ItemType != ItemType.XYZ_SoldierAIEnemy))
                        {
                            if (CheckItemCollision(projectile, i, projectileRay, gameTime, ref hitZone))
                            {
                                hitItem = i;
                            }

                            // Once any hit has been recorded, including a player hit from the loop
                            // above, this loop stops at the first eligible item; if that item also
                            // collides it replaces the player as hitItem.
                            if (hitItem != null)
                            {
                                break;
                            }
                        }
                    }
                }

                if (hitItem != null)
                {
                    // A boss ground spawner does not explode on hitting an entity; half of the
                    // time it spawns one mini graboid at the impact point, otherwise three aerial
                    // enemies at +1 X, -1 X and +1 Z from it. Positions are sent relative to
                    // World.Center as packed half-precision floats.
                    if (projectile.WeaponInfo.Id == WeaponId.XYZ_BossGroundSpawner)
                    {
                        if (Random.Next(2) == 0)
                        {
                            CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                       new HalfSingle(projectile.Position.X - World.Center.X).PackedValue,
                                                                       new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                       new HalfSingle(projectile.Position.Z - World.Center.Z).PackedValue,
                                                                       ItemType.XYZ_MiniGraboid,
                                                                       CurrentGame.Server));
                        }
                        else
                        {
                            CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                       new HalfSingle(projectile.Position.X - World.Center.X + 1.0f).PackedValue,
                                                                       new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                       new HalfSingle(projectile.Position.Z - World.Center.Z).PackedValue,
                                                                       ItemType.XYZ_AerialAIEnemy,
                                                                       CurrentGame.Server));
                            CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                       new HalfSingle(projectile.Position.X - World.Center.X - 1.0f).PackedValue,
                                                                       new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                       new HalfSingle(projectile.Position.Z - World.Center.Z).PackedValue,
                                                                       ItemType.XYZ_AerialAIEnemy,
                                                                       CurrentGame.Server));
                            CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                       new HalfSingle(projectile.Position.X - World.Center.X).PackedValue,
                                                                       new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                       new HalfSingle(projectile.Position.Z - World.Center.Z + 1.0f).PackedValue,
                                                                       ItemType.XYZ_AerialAIEnemy,
                                                                       CurrentGame.Server));
                        }
                    }
                    else if (projectile.WeaponInfo.Projectile.Explodes)
                    {
                        projectile.GenerateExplode(true, gameTime);
                    }
                    else if (projectile.WeaponInfo.Projectile.DoesDamageOnHit)
                    {
                        CurrentGame.Server.AddHit(hitItem, 0, projectile);
                    }
                    // Every projectile that hit an entity is released here, whether it exploded,
                    // spawned enemies or did neither.
                    ReleaseProjectile(projectile);
                }
            }
        }
        /// <summary>
        /// Tests the projectile against the unit block at blockPosition and, on contact, either
        /// reflects its velocity off the struck face or stops it on that face. collisionPoint is
        /// the contact point, or Vector3.Zero when there is no contact.
        /// </summary>
        private static bool BounceOrStick(Projectile projectile, Vector3 blockPosition, out Vector3 collisionPoint)
        {
            // A bouncing betty that has already sensed a player ignores blocks.
            if (projectile is BouncingBetty)
            {
                if (((BouncingBetty)(projectile)).SensedPlayer)
                {
                    collisionPoint = Vector3.Zero;
                    return false;
                }
            }
            var collided = false;
            collisionPoint = Vector3.Zero;

            var blockBox = new BoundingBox(blockPosition, blockPosition + Vector3.One);
            // A projectile that did not move this tick only collides if its position lies strictly
            // inside the block; otherwise a ray from the previous position finds where it entered
            // the block's box.
            if (projectile.Position == projectile.PreviousPosition)
            {
                var contains = blockBox.Contains(projectile.Position);

                if (contains == ContainmentType.Contains)
                {
                    collisionPoint = projectile.Position;
                    collided = true;
                }
            }
            else
            {
                var rayDiff = projectile.Position - projectile.PreviousPosition;
                var intersectionRay = new Ray(projectile.PreviousPosition, Vector3.Normalize(rayDiff));
                float? intersection;
                blockBox.Intersects(ref intersectionRay, out intersection);
                if (intersection != null)
                {
                    collisionPoint = intersectionRay.Position + (float)intersection * (intersectionRay.Direction);
                    collided = true;
                }
            }

            if (collided)
            {
                var velocity = projectile.Velocity;

                Vector3 collisionSurface = Vector3.Zero;

                // The face is found by comparing the contact point with each face plane within
                // 0.00001, checking Y faces before X and Z, so a hit on an edge counts as the Y
                // face. If no face matches, collisionSurface stays zero and the velocity is left
                // as it was.
                if (Math.Abs(collisionPoint.Y - blockPosition.Y) < 0.00001f)
                {
                    collisionSurface = Vector3.Down;
                    // Hitting a top or bottom face keeps 70 percent of the horizontal speed and
                    // reverses 30 percent of the vertical: a velocity of (10, -20, 0) on a top
                    // face becomes (7, 6, 0).
                    velocity = new Vector3(velocity.X * 0.7f, -1 * (velocity.Y * 0.3f), velocity.Z * 0.7f);
                }
                else if (Math.Abs(collisionPoint.Y - (blockPosition.Y + 1)) < 0.00001f)
                {
                    collisionSurface = Vector3.Up;
                    velocity = new Vector3(velocity.X * 0.7f, -1 * (velocity.Y * 0.3f), velocity.Z * 0.7f);
                }
                else if (Math.Abs(collisionPoint.X - blockPosition.X) < 0.00001f)
                {
                    // Side faces reverse only the component across the face, at 30 percent, and
                    // keep the other two components unchanged.
                    collisionSurface = Vector3.Left;
                    velocity = new Vector3(-1 * (velocity.X * 0.3f), velocity.Y, velocity.Z);
                }
                else if (Math.Abs(collisionPoint.X - (blockPosition.X + 1)) < 0.00001f)
                {
                    collisionSurface = Vector3.Right;
                    velocity = new Vector3(-1 * (velocity.X * 0.3f), velocity.Y, velocity.Z);
                }
                else if (Math.Abs(collisionPoint.Z - blockPosition.Z) < 0.00001f)
                {
                    collisionSurface = Vector3.Forward;
                    velocity = new Vector3(velocity.X, velocity.Y, -1 * (velocity.Z * 0.3f));
                }
                else if (Math.Abs(collisionPoint.Z - (blockPosition.Z + 1)) < 0.00001f)
                {
                    collisionSurface = Vector3.Backward;
                    velocity = new Vector3(velocity.X, velocity.Y, -1 * (velocity.Z * 0.3f));
                }

                // A bouncing betty is stopped, freed from gravity and placed 0.001 against the
                // face normal, just inside the block; the normal is kept so
                // CheckCollisionAtPosition can move it further in.
                if (projectile is BouncingBetty)
                {
                    projectile.Stopped = true;
                    projectile.Velocity = Vector3.Zero;
                    projectile.AffectedByGravity = false;
                    collisionPoint = collisionPoint - (collisionSurface * 0.001f);
                    projectile.Position = collisionPoint;
                    ((BouncingBetty)projectile).SurfaceNormal = collisionSurface;
                }
                else if (projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot || projectile is StickyProjectile)
                {
                    // Hook shots and sticky projectiles are stopped on the face; their velocity
                    // and gravity are handled by CheckCollisionAtPosition.
                    projectile.Stopped = true;
                    collisionPoint = collisionPoint - (collisionSurface * 0.001f);
                    projectile.Position = collisionPoint;
                }
                else
                {
                    // Bouncing projectiles take the reflected velocity and are moved 0.001 of it
                    // away from the contact point.
                    projectile.Velocity = velocity;
                    projectile.Position = collisionPoint + (projectile.Velocity * 0.001f);
                }
            }

            return collided;
        }

        /// <summary>
        /// Number of Type keys in the pool dictionary, which is six after the static constructor.
        /// </summary>
        internal static int AvailableProjectilesCount
        {
            get { return AvailableProjectiles.Count; }
        }

        /// <summary>
        /// Explodes the projectile using its own explosion settings, then flags it for return to
        /// its pool.
        /// </summary>
        internal static void ExplodeProjectile(Projectile projectile, bool isServer, GameTime gameTime)
        {
            projectile.GenerateExplode(isServer, gameTime);
            ReleaseProjectile(projectile);
        }
        /// <summary>
        /// Releases only the first C4 in the list owned by playerIndex; any others stay in play.
        /// </summary>
        internal static void RemoveC4(byte playerIndex)
        {
            bool removeLock = false;
            try
            {
                System.Threading.Monitor.Enter(_projectiles, ref removeLock);

                // Enumerates under the list lock, and ReleaseProjectile only sets a flag, so the
                // list is not changed while being enumerated.
                foreach (var p in _projectiles)
                {
                    if (p is C4 && p.OwnerIndex == playerIndex)
                    {
                        ReleaseProjectile(p);
                        return;
                    }
                }
            }
            finally
            {
                if (removeLock)
                {
                    System.Threading.Monitor.Exit(_projectiles);
                }
            }
        }
        /// <summary>
        /// Detonates the first C4 owned by playerIndex using the radius, damage and timing values
        /// carried in data rather than the projectile's own payload, then flags that C4 for
        /// release. Other C4s of the same player are untouched.
        /// </summary>
        internal static void ExplodeC4(byte playerIndex, Server.ExplodeData data, GameTime gameTime)
        {
            bool removeLock = false;
            try
            {
                System.Threading.Monitor.Enter(_projectiles, ref removeLock);

                foreach (var p in _projectiles)
                {
                    if (p is C4 && p.OwnerIndex == playerIndex)
                    {
                        Projectile.GenerateExplode(
                            p.Position,
                            playerIndex,
                            (int)data.ExplosionRadius,
                            p.WeaponInfo,
                            (int)data.Damage,
                            (int)data.BlockDamage,
                            (int)data.VehicleDamage,
                            data.RemoteIndex, 
                            data.RemoteIndex,
                            data.ExplodeTime,
                            true,
                            false,
                            gameTime);
                        ReleaseProjectile(p);
                        return;
                    }
                }
            }
            finally
            {
                if (removeLock)
                {
                    System.Threading.Monitor.Exit(_projectiles);
                }
            }
        }

        /// <summary>
        /// Handles one block cell on the projectile's path and returns true when the projectile
        /// stopped, bounced or stuck there, or was used up. Returning false lets the walk continue,
        /// which is how projectiles pass through cells that do not collide or punch through blocks
        /// while they still have health.
        /// </summary>
        private static bool CheckCollisionAtPosition(Projectile projectile, Vector3 position, float dt, bool isServer, GameTime gameTime)
        {
            ServerPlayer owner;
            // The owner is only looked up on the server, so owner-dependent steps below check for
            // null.
            if (isServer)
            {
                owner = CurrentGame.Server.Game.Players[projectile.OwnerIndex];
            }
            else
            {
                owner = null;
            }

            // SIEGE MODE BARRIER

            if (isServer && CurrentGame.Server.Game.InBuildPhase)
            {
                // A projectile that reaches the siege barrier plane during the build phase
                // explodes; a hook shot is kept but its owner's hook state is cleared, and
                // anything else is released. The method carries on afterwards, so the block at
                // this position is still tested.
                if ((World.BarrierAxis == World.SiegeModeBarrierAxis.XYZ_XAxis && (uint)position.Z == World.BarrierPosition.Z) ||
                    (World.BarrierAxis == World.SiegeModeBarrierAxis.XYZ_ZAxis && (uint)position.X == World.BarrierPosition.X))
                {
                    projectile.GenerateExplode(isServer, gameTime);
                    if (projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot)
                    {
                        GunCraftShared.Logger.LogInfo("Killing Hookshot because it went over siege barrier");
                        if (owner != null)
                        {
                            owner.HookShotState = HookShotState.XYZ_None;
                        }
                    }
                    else
                    {
                        ReleaseProjectile(projectile);
                    }
                }
            }

            var block = World.BlockAt(position);
            if (BlockAttributeList.Attributes[(byte)(block.Type)].ProjectilesCollide)
            {
                // Grenade-style weapons and the hook shot bounce or stick; every other projectile
                // spends health on the blocks it meets.
                if (projectile.WeaponInfo.WeaponStyle == WeaponType.XYZ_Grenade || projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot)
                {
                    Vector3 collisionPoint;
                    // A bounce or stick ends this tick's walk through true, so a bounced grenade
                    // is not tested against entities in the same tick.
                    var stuckOrBounced = BounceOrStick(projectile, position, out collisionPoint);
                    if (stuckOrBounced)
                    {
                        projectile.CollidedBlockPos = collisionPoint;
                        if (projectile is StickyProjectile)
                        {
                            var sticky = projectile as StickyProjectile;
                            sticky.Velocity = Vector3.Zero;
                            sticky.Stopped = true;
                            // StopTime here is the tick's elapsed seconds (dt), and hitItem set to
                            // null marks the projectile as stuck to the world rather than to a
                            // player or item.
                            sticky.StopTime = dt;
                            sticky.hitItem = null;
                            sticky.AffectedByGravity = false;
                        }
                        else if (projectile is BouncingBetty)
                        {
                            // Moves the betty a further 0.35 against the face normal, deeper into
                            // the block it landed on.
                            projectile.Position -= ((BouncingBetty)projectile).SurfaceNormal * 0.35f;
                            projectile.CollidedBlockPos = collisionPoint;
                        }
                        else if (projectile.WeaponInfo.Id == WeaponId.XYZ_GunkGrenade || projectile.WeaponInfo.Id == WeaponId.XYZ_GlueGrenade)
                        {
                            // Gunk and glue grenades go off at their first contact with a block.
                            projectile.GenerateExplode(isServer, gameTime);
                            ReleaseProjectile(projectile);
                        }
                        else if (projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot)
                        {
                            // A hook that reaches a block stops at the contact point and switches
                            // its owner to Retracting.
                            projectile.CollidedBlockPos = collisionPoint;
                            projectile.Stopped = true;
                            if (owner != null)
                            {
                                owner.HookShotState = HookShotState.XYZ_Retracting;
                            }

                            projectile.Position = collisionPoint;
                        }
                        return true;
                    }
                }
                else
                {
                    // Each block costs the projectile that block type's strength, and an
                    // invincible block takes all of it: with health 30 and strength 10 the
                    // projectile removes two blocks and is used up on the third.
                    projectile.Health -= (int)BlockAttributeList.Attributes[(byte)block.Type].Strength;
                    if (block.Invincibility)
                        projectile.Health = 0;

                    // When blocks are destroyable, every non-invincible block the projectile
                    // reaches is removed at once, bypassing the per-player hit cache.
                    if (!block.Invincibility && CurrentGame.Gmmi.destroyableBlocks)
                    {
                        if (isServer)
                        {
                            CurrentGame.Server.AddToBuildCommands(Block.None, new Vector3uint(position));
                            World.SetBlock(new Vector3uint(position), Block.None);
                        }
                    }

                    // While health stays above zero the method returns false and the projectile
                    // keeps going.
                    if (projectile.Health <= 0)
                    {
                        // Releasing only sets a flag, so the position and weapon data are still
                        // usable for the explosion below.
                        ReleaseProjectile(projectile);

                        if (projectile.WeaponInfo.Projectile.Explodes)
                        {
                            if (isServer)
                            {
                                // A meteor falling onto a live, non-spectating player who is more
                                // than 3 units below it and within 4 units in X and Z explodes 2
                                // units lower.
                                if (projectile.WeaponInfo.Id == WeaponId.XYZ_Meteor || projectile.WeaponInfo.Id == WeaponId.XYZ_SuperMeteor)
                                {
                                    foreach (var p in CurrentGame.Server.Game.Players.Values)
                                    {
                                        if (p.Team != Team.XYZ_Spectator && p.StillConnected && !p.IsRespawning && p.Position.Y < projectile.Position.Y - 3 && Math.Abs(p.Position.X - projectile.Position.X) <= 4 && Math.Abs(p.Position.Z - projectile.Position.Z) <= 4)
                                        {
                                            position.Y -= 2;
                                            break;
                                        }
                                    }
                                }
                            }

                            // The explosion is centered on the block cell where the projectile was
                            // used up.
                            projectile.Position = position;
                            projectile.GenerateExplode(isServer, gameTime);

                            if (isServer)
                            {
                                // A boss ground spawner that is used up on blocks spawns the same
                                // way as when it hits an entity.
                                if (projectile.WeaponInfo.Id == WeaponId.XYZ_BossGroundSpawner)
                                {
                                    if (Random.Next(2) == 0)
                                    {
                                        CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                                   new HalfSingle(projectile.Position.X - World.Center.X).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Z - World.Center.Z).PackedValue,
                                                                                   ItemType.XYZ_MiniGraboid,
                                                                                   CurrentGame.Server));
                                    }
                                    else
                                    {
                                        CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                                   new HalfSingle(projectile.Position.X - World.Center.X + 1.0f).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Z - World.Center.Z).PackedValue,
                                                                                   ItemType.XYZ_AerialAIEnemy,
                                                                                   CurrentGame.Server));
                                        CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                                   new HalfSingle(projectile.Position.X - World.Center.X - 1.0f).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Z - World.Center.Z).PackedValue,
                                                                                   ItemType.XYZ_AerialAIEnemy,
                                                                                   CurrentGame.Server));
                                        CurrentGame.Server.Game.GameItems.Add(new ServerGameItem(CurrentGame.ControllingPlayerIndex,
                                                                                   new HalfSingle(projectile.Position.X - World.Center.X).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Y - World.Center.Y).PackedValue,
                                                                                   new HalfSingle(projectile.Position.Z - World.Center.Z + 1.0f).PackedValue,
                                                                                   ItemType.XYZ_AerialAIEnemy,
                                                                                   CurrentGame.Server));
                                    }
                                }
                            }
                        }

                        return true;
                    }
                }
            }

            // No collision here, so the walk moves on to the next cell.
            return false;
        }

        /// <summary>
        /// Flags every live projectile; they are returned to their pools by the sweep in the next
        /// ServerUpdate.
        /// </summary>
        internal static void ResetProjectiles()
        {
            bool removeLock = false;
            try
            {
                System.Threading.Monitor.Enter(_projectiles, ref removeLock);
                for (var i = 0; i < _projectiles.Count; i++)
                {
                    if (!_projectiles[i].Released)
                    {
                        ReleaseProjectile(_projectiles[i]);
                    }
                }
            }
            finally
            {
                if (removeLock)
                {
                    System.Threading.Monitor.Exit(_projectiles);
                }
            }
        }
        /// <summary>
        /// Restarts projectile id numbering and empties the live list at once.
        /// </summary>
        internal static void Reset()
        {
            Projectile.NextId = 0;
            ClearAllProjectiles();
        }

        /// <summary>
        /// Returns every tracked projectile to its pool, released or not, and empties the list in
        /// the same locked section.
        /// </summary>
        internal static void ClearAllProjectiles()
        {
            bool removeLock = false;
            try
            {
                System.Threading.Monitor.Enter(_projectiles, ref removeLock);

                foreach (var projectile in _projectiles)
                {
                    ReturnToPool(projectile);
                }

                _projectiles.Clear();
            }
            finally
            {
                if (removeLock)
                {
                    System.Threading.Monitor.Exit(_projectiles);
                }
            }
        }
        
        /// <summary>
        /// One server tick: updates and moves each live projectile, ages the hit-block cache, then
        /// sweeps released projectiles back into their pools. Everything runs under the list lock,
        /// and releases during the loop only set flags, so the list is never changed while it is
        /// being enumerated.
        /// </summary>
        internal static void ServerUpdate(GameTime gameTime)
        {
            bool removeLock = false;
            try
            {
                System.Threading.Monitor.Enter(_projectiles, ref removeLock);
                foreach (var projectile in _projectiles)
                {
                    // A false return from Projectile.Update retires the projectile without any
                    // movement or collision test this tick.
                    if (!projectile.Update(gameTime, true))
                    {
                        ReleaseProjectile(projectile);
                        continue;
                    }
                    

                    // Ray-cast shots live for exactly one tick: they are resolved in full and
                    // released at once.
                    if (projectile.WeaponInfo.Ammo.IsRayCast)
                    {
                        ServerRayWeaponCollides(projectile, gameTime);
                        ReleaseProjectile(projectile);
                        continue;
                    }

                    // Stopped projectiles (stuck, landed bettys, anchored hooks) are neither moved
                    // nor tested for collision here.
                    if (projectile.Stopped == false)
                    {
                        // Saved before moving so the collision checks cover the segment travelled
                        // during this tick.
                        projectile.PreviousPosition = projectile.Position;

                        // A returning hook is steered straight at its owner's current position at
                        // ProjectileSpeed, ignoring its stored velocity, and snapped onto the
                        // owner once within 1 unit, since LengthSquared above 1 means a distance
                        // above 1.
                        if (projectile.WeaponInfo.Id == WeaponId.XYZ_HookShot &&
                            CurrentGame.Server.Game.Players.ContainsKey(projectile.OwnerIndex) &&
                            CurrentGame.Server.Game.Players[projectile.OwnerIndex].HookShotState == HookShotState.XYZ_Returning)
                        {
                            var olp = CurrentGame.Server.Game.Players[projectile.OwnerIndex];
                            var pos = projectile.Position - olp.Position;
                            if (pos.LengthSquared() > 1f)
                            {
                                projectile.Position -= (float)gameTime.ElapsedGameTime.TotalSeconds *
                                                       projectile.WeaponInfo.Projectile.ProjectileSpeed *
                                                       Vector3.Normalize(pos);
                            }
                            else
                            {
                                projectile.Position = olp.Position; 
                            }
                        }
                        else
                        {
                            // Position is advanced with the velocity from before gravity is added,
                            // a simple Euler step.
                            projectile.Position +=
                                (float)gameTime.ElapsedGameTime.TotalSeconds * projectile.Velocity;
                        }
                        // At 60 ticks per second with a gravity modifier of 1, each tick lowers
                        // the vertical velocity by about 0.163.
                        if (projectile.AffectedByGravity)
                        {
                            projectile.Velocity += new Vector3(0,
                                                               (float)
                                                               (-9.8 * gameTime.ElapsedGameTime.TotalSeconds *
                                                                CurrentGame.Gmmi.GravityModifier), 0);
                        }
                        ServerCheckCollision(projectile, gameTime);
                    }
                }

                // Cache entries whose cell no longer holds the block type recorded when the entry
                // was made are dropped, so a block replaced or destroyed by other means starts
                // again at full strength.
                foreach (var player in _hitBlocks.Values)
                {
                    for (var i = 0; i < player.Length; i++)
                    {
                        if (player[i] != null)
                        {
                            if (World.BlockAt(player[i].Position.X, player[i].Position.Y, player[i].Position.Z).Type != player[i].BlockType)
                            {
                                player[i] = null;
                            }
                            else
                            {
                                // Ageing feeds the slot choice in CheckAndDestroyBlocks, where the
                                // entry with the largest time is overwritten first.
                                player[i].TimeSinceLastHit += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            }
                        }
                    }
                }

                // Runs backwards and swaps each released entry with the last one before removing
                // the end, so every removal costs constant time. Entries after i have already been
                // checked and are live, so the swapped-in one needs no second look. Order is not
                // kept: [A, B released, C] becomes [A, C].
                for (var i = (_projectiles.Count - 1); i >= 0; i--)
                {
                    var p = _projectiles[i];
                    if (p.Released)
                    {
                        ReturnToPool(p);

                        if (i != _projectiles.Count - 1)
                        {
                            var left = _projectiles[_projectiles.Count - 1];
                            _projectiles[_projectiles.Count - 1] = _projectiles[i];
                            _projectiles[i] = left;
                        }

                        _projectiles.RemoveAt(_projectiles.Count - 1);
                    }
                }
            }
            finally
            {
                if (removeLock)
                {
                    System.Threading.Monitor.Exit(_projectiles);
                }
            }
        }

        /// <summary>
        /// Reuses the most recently returned instance of exactly type T, taken from the end of its
        /// list so removal is cheap, or creates a new one when the pool is empty. The instance
        /// keeps its old field values; AddProjectile resets them.
        /// </summary>
        private static T GetProjectileFromPool<T>() where T: Projectile, new()
        {
            T projectile;
            lock(AvailableProjectiles)
            {
                var available = AvailableProjectiles[typeof (T)];
                if(available.Count == 0)
                {
                    projectile = new T();
                }
                else
                {
                    projectile = (T) available[available.Count - 1];
                    available.RemoveAt(available.Count - 1);
                }
            }

            return projectile;
        }

        /// <summary>
        /// The pool is chosen by typeof(T), the static type at the call site, not the object's
        /// runtime type, so callers must pass the concrete type through the generic argument.
        /// </summary>
        private static void ReturnProjectileToPool<T>(T projectile) where T: Projectile
        {
            lock(AvailableProjectiles)
            {
                AvailableProjectiles[typeof (T)].Add(projectile);
            }
        }

        /// <summary>
        /// Casts the projectile to the first matching class in the chain below so the generic call
        /// files it under that class's key; anything that matches none goes to the base Projectile
        /// pool.
        /// </summary>
        private static void ReturnToPool(Projectile projectile)
        {
            if (projectile is BouncingBetty)
            {
                ReturnProjectileToPool((BouncingBetty)projectile);
            }
            else if (projectile is C4)
            {
                ReturnProjectileToPool((C4)projectile);
            }
            else if (projectile is StickyProjectile)
            {
                ReturnProjectileToPool((StickyProjectile)projectile);
            }
            else if (projectile is NonExplosiveGrenade)
            {
                ReturnProjectileToPool((NonExplosiveGrenade)projectile);
            }
            else if (projectile is Grenade)
            {
                ReturnProjectileToPool((Grenade)projectile);
            }
            else
            {
                ReturnProjectileToPool(projectile);
            }
        }

        /// <summary>
        /// One partly damaged block in a player's cache: its remaining health, its cell, the
        /// seconds since it was last hit and the block type it had when the entry was created.
        /// </summary>
        private class HitBlockData
        {
            internal float Health;
            internal Vector3uint Position;
            internal float TimeSinceLastHit;
            internal readonly BlockType BlockType;

            internal HitBlockData(float health, Vector3uint pos)
            {
                Health = health;
                Position = pos;
                TimeSinceLastHit = 0;
                // The type is read from the world when the entry is created; ServerUpdate compares
                // it with the current block to drop entries whose block has changed.
                BlockType = World.BlockAt(Position.X, Position.Y, Position.Z).Type;
            }
        }
    }
}
