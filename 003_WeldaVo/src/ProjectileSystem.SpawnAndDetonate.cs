using System;
using WeldaVo.Guncraft;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

internal static partial class ProjectileSystem
{
    internal static ExplosionHelper SpawnProjectile(Vector3 position, Vector3 direction,
                                     MapInfo info, bool isServer,
                                     float speed, float elapsed,
                                     float progress, Actor owner, ushort score)
    {
        ExplosionHelper projectile;
        switch (info.Weapon)
        {
            case WeaponKind.XYZ_StickyGrenade:
            case WeaponKind.XYZ_AC1337PlayerDetector:
                AttachedProjectile attached = Rent<AttachedProjectile>();
                attached.Active = false;
                attached.AttachedAt = 0f;
                projectile = attached;
                break;
            case WeaponKind.XYZ_BouncingBetty:
                ProximityObjective proximity = Rent<ProximityObjective>();
                proximity.ContestPoint = Vector3.Zero;
                projectile = proximity;
                break;
            case WeaponKind.C4:
                TimedObjective timed = Rent<TimedObjective>();
                timed.Elapsed = owner.rotZ;
                projectile = timed;
                break;
            case WeaponKind.XYZ_GunkGrenade:
            case WeaponKind.XYZ_SmokeBomb:
            case WeaponKind.XYZ_GlueGrenade:
                projectile = Rent<NetworkedObjective>();
                break;
            case WeaponKind.XYZ_FragGrenade:
                projectile = Rent<Objective>();
                break;
            default:
                projectile = Rent<ExplosionHelper>();
                break;
        }
        if (projectile == null)
        {
            AppState.StorageFile.LogInfo(StringTable.Get(-916700101));
        }
        projectile.Initialize(info);
        projectile.Position = position;
        if (info.Weapon == WeaponKind.XYZ_HookShot && owner is NetworkPlayer)
        {
            ((NetworkPlayer)owner).Loadout = HookShotState.XYZ_Shooting;
        }
        if (info.Spawn == null)
        {
            AppState.StorageFile.LogInfo(StringTable.Get(-916700080));
        }
        if (info.Spawn.IsLocked)
        {
            projectile.Velocity = direction;
        }
        else
        {
            projectile.Velocity = direction * speed;
        }
        if (info.Appearance == null)
        {
            AppState.StorageFile.LogInfo(StringTable.Get(-916700046));
        }
        projectile.Tint = info.Appearance.TeamColor;
        if (info.Rules == null)
        {
            AppState.StorageFile.LogInfo(StringTable.Get(-916700020));
        }
        projectile.Radius = info.Rules.Multiplier;
        projectile.Owner = info;
        if (info.Round == null)
        {
            AppState.StorageFile.LogInfo(StringTable.Get(-916699984));
        }
        if (info.Round.IsFinal)
        {
            projectile.ItemId = (int)Math.Round((double)((float)info.Rules.Ammo / (float)info.Round.TeamCount));
            projectile.ItemCount = (int)Math.Round((double)(info.Rules.Spread / info.Round.TeamCount));
            projectile.ItemKind = (int)Math.Round((double)((float)info.Rules.Delay / (float)info.Round.TeamCount));
        }
        else
        {
            projectile.ItemId = info.Rules.Ammo;
            projectile.ItemCount = (int)info.Rules.Spread;
            projectile.ItemKind = info.Rules.Delay;
        }
        if (info.Rules.Recoil > 0f)
        {
            projectile.Remaining = info.Rules.Recoil - elapsed;
        }
        projectile.Progress = progress;
        NetworkPlayer player = owner as NetworkPlayer;
        projectile.PlayerId = player.PlayerId;
        projectile.Expired = isServer;
        projectile.ZonePosition = Vector3.Zero;
        projectile.Team = info.Rules.Reload;
        projectile.Index = info.Rules.Limit;
        projectile.Visible = false;
        projectile.Transform = Matrix.CreateRotationX(-1.57079637f) * Matrix.CreateWorld(Vector3.Zero, projectile.Velocity, Vector3.Up);
        projectile.Score = score;
        lock (activeEntities)
        {
            activeEntities.Add(projectile);
        }
        return projectile;
    }
    private static void Detonate(ExplosionHelper projectile, GameTime gameTime)
    {
        NetworkPlayer shooter = GlobalState.Current.Match.players[projectile.PlayerId];
        Actor hit;
        Vector3 offset = projectile.Position - shooter.Position;
        if (TryDestroyOnImpact(projectile, shooter, offset))
        {
            return;
        }
        else
        {
            if (projectile.Owner.Weapon == WeaponKind.XYZ_HookShot && shooter.Loadout == HookShotState.XYZ_Returning && offset.Length() < 2f)
            {
                shooter.Loadout = HookShotState.XYZ_None;
                MarkForRemoval(projectile);
                return;
            }
            else
            {
                if (float.IsNaN(projectile.Origin.X) || float.IsNaN(projectile.Origin.Y)
                                      || float.IsNaN(projectile.Origin.Z) || float.IsNaN(projectile.Position.X)
                                      || float.IsNaN(projectile.Position.Y) || float.IsNaN(projectile.Position.Z))
                {
                    AppState.StorageFile.LogInfo(StringTable.Get(-916699950));
                    AppState.StorageFile.LogInfo(StringTable.Get(-916699378) + projectile.Position);
                    AppState.StorageFile.LogInfo(StringTable.Get(-916699355) + projectile.Origin);
                }
                Ray ray;
                ChunkQueries.Segment segment = new ChunkQueries.Segment(projectile.Origin, projectile.Position);
                if (SweepMovement(projectile, gameTime, segment, true))
                {
                    return;
                }
                else
                {
                    if (projectile.Owner.Rules.Friendly || projectile is AttachedProjectile || projectile is ProximityObjective)
                    {
                        hit = null;
                        HitBox hitBox = null;
                        ray = new Ray(projectile.Origin, projectile.Position - projectile.Origin);
                        foreach (NetworkPlayer target in GlobalState.Current.Match.players.Values)
                        {
                            if (!target.IsDirty && target.CurrentClass != TeamSide.XYZ_Spectator && target.IsAlive &&
                                !(target.IsDirty && (projectile.Owner.Weapon == WeaponKind.XYZ_Meteor ||
                                              projectile.Owner.Weapon == WeaponKind.XYZ_SuperMeteor)) && (AppState.IsEnemyKind(projectile.Owner.Weapon) ||
                                                                                       shooter != target && (!GlobalState.DefaultInput.IsModeEnabled() ||
                                                                                                     shooter.CurrentClass !=
                                                                                                     target.CurrentClass) &&
                                                                 (GlobalState.DefaultInput.Mode != GameMode.Race ||
                                                                  target.CurrentEquipment !=
                                                                  shooter.CurrentEquipment ||
                                                                  target.CurrentEquipment == 0)) && TryHitHitbox(projectile, target, ray,
                                                                                       gameTime, ref hitBox))
                            {
                                hit = target;
                            }
                            if (hit != null)
                            {
                                break;
                            }
                        }
                        foreach (Entity entity in GlobalState.Current.Match.leaderboard.Values)
                        {
                            if (AppState.IsEnemyKind(projectile.Owner.Weapon) ||
                                shooter.PlayerId != entity.Owner && !entity.Queue.Contains(shooter.PlayerId) &&
                                (entity.Owner == 255 || !GlobalState.DefaultInput.IsModeEnabled() ||
                                 shooter.CurrentClass != GlobalState.Current.Match.players[entity.Owner].CurrentClass) &&
                                (GlobalState.DefaultInput.Mode != GameMode.Race || entity.Owner == 255 ||
                                 GlobalState.Current.Match.players[entity.Owner].CurrentEquipment != shooter.CurrentEquipment ||
                                 shooter.CurrentEquipment == 0) &&
                                (entity.Owner == 255 || GlobalState.DefaultInput.Mode != GameMode.Onslaught) &&
                                (GlobalState.DefaultInput.Mode != GameMode.HideAndACeek || entity.Kind != EffectSource.HiddenProp))
                            {
                                if (!AppState.IsEnemyKind(projectile.Owner.Weapon) ||
                                    entity.Kind != EffectSource.MonsterScout && entity.Kind != EffectSource.MonsterTank &&
                                    entity.Kind != EffectSource.MonsterRanged && entity.Kind != EffectSource.MonsterSpawner &&
                                    entity.Kind != EffectSource.MonsterMinion && entity.Kind != EffectSource.MonsterElite &&
                                    entity.Kind != EffectSource.MonsterFlyer && entity.Kind != EffectSource.MonsterBoss &&
                                    entity.Kind != EffectSource.MonsterBrute)
                                {
                                    if (TryHitHitbox(projectile, entity, ray, gameTime, ref hitBox))
                                    {
                                        hit = entity;
                                    }
                                    if (hit != null)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        if (hit != null)
                        {
                            if (projectile.Owner.Weapon == WeaponKind.XYZ_BossGroundSpawner)
                            {
                                if (random.Next(2) == 0)
                                {
                                    GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                         new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z).
                                                             PackedValue, EffectSource.MonsterBrute, GlobalState.Current));
                                }
                                else
                                {
                                    GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                         new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X + 1f).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z).
                                                             PackedValue, EffectSource.MonsterMinion, GlobalState.Current));
                                    GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                         new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X - 1f).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z).
                                                             PackedValue, EffectSource.MonsterMinion, GlobalState.Current));
                                    GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                         new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                             PackedValue,
                                                         new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z + 1f).
                                                             PackedValue, EffectSource.MonsterMinion, GlobalState.Current));
                                }
                            }
                            else if (projectile.Owner.Rules.Respawns)
                            {
                                projectile.Finish(true, gameTime);
                            }
                            else if (projectile.Owner.Rules.Friendly)
                            {
                                GlobalState.Current.QueueDamageEvent(hit, 0, projectile);
                            }
                            MarkForRemoval(projectile);
                        }
                    }
                }
            }
        }
    }
    private static bool TryHitRayTarget(ExplosionHelper projectile, Vector3 point, float time,
                                    bool isServer, GameTime gameTime)
    {
        NetworkPlayer player;
        if (isServer)
        {
            player = GlobalState.Current.Match.players[projectile.PlayerId];
        }
        else
        {
            player = null;
        }
        if (isServer && GlobalState.Current.Match.isIntermission)
        {
            if ((ChunkQueries.SpawnAxis == Axis.Z && (uint)point.Z == ChunkQueries.SpawnAnchor.Z || ChunkQueries.SpawnAxis == Axis.X &&
                                                                          (uint)point.X == ChunkQueries.SpawnAnchor.X))
            {
                projectile.Finish(isServer, gameTime);
                if (projectile.Owner.Weapon == WeaponKind.XYZ_HookShot)
                {
                    AppState.StorageFile.LogInfo(StringTable.Get(-916699320));
                    if (player != null)
                    {
                        player.Loadout = HookShotState.XYZ_None;
                    }
                }
                else
                {
                    MarkForRemoval(projectile);
                }
                return true;
            }
        }
        BlockState block = ChunkQueries.GetBlockAt(point);
        if (BlockTable.Blocks[(byte)block.BlockType].IsSolid)
        {
            if (projectile.Owner.Mode == AttackMode.XYZ_Grenade || projectile.Owner.Weapon == WeaponKind.XYZ_HookShot)
            {
                Vector3 contact;
                if (TryCollideBlock(projectile, point, out contact))
                {
                    projectile.ZonePosition = contact;
                    if (projectile is AttachedProjectile)
                    {
                        AttachedProjectile attached = (AttachedProjectile)projectile;
                        attached.Velocity = Vector3.Zero;
                        attached.Active = true;
                        attached.AttachedAt = time;
                        attached.Attachment = null;
                        attached.IsFriendly = false;
                    }
                    else if (projectile is ProximityObjective)
                    {
                        projectile.Position -= ((ProximityObjective)projectile).ContestPoint * 0.35f;
                        projectile.ZonePosition = contact;
                    }
                    else if (projectile.Owner.Weapon == WeaponKind.XYZ_GunkGrenade ||
                             projectile.Owner.Weapon == WeaponKind.XYZ_GlueGrenade)
                    {
                        projectile.Finish(isServer, gameTime);
                        MarkForRemoval(projectile);
                    }
                    else if (projectile.Owner.Weapon == WeaponKind.XYZ_HookShot)
                    {
                        projectile.ZonePosition = contact;
                        projectile.Active = true;
                        if (player != null)
                        {
                            player.Loadout = HookShotState.XYZ_Retracting;
                        }
                        projectile.Position = contact;
                    }
                    return true;
                }
            }
            else
            {
                projectile.Index -= (int)BlockTable.Blocks[(byte)block.BlockType].Hardness;
                if (block.IsVisible())
                {
                    projectile.Index = 0;
                }
                if (!block.IsVisible() && GlobalState.DefaultInput.IsEnabled)
                {
                    if (isServer)
                    {
                        GlobalState.Current.RecordBlockChange(BlockState.EmptyState, new BlockPos(point));
                        ChunkQueries.SetBlockState(new BlockPos(point), BlockState.EmptyState);
                    }
                }
                if (projectile.Index <= 0)
                {
                    MarkForRemoval(projectile);
                    if (projectile.Owner.Rules.Respawns)
                    {
                        if (isServer && (projectile.Owner.Weapon == WeaponKind.XYZ_Meteor || projectile.Owner.Weapon == WeaponKind.XYZ_SuperMeteor))
                        {
                            foreach (NetworkPlayer target in GlobalState.Current.Match.players.Values)
                            {
                                if (target.CurrentClass != TeamSide.XYZ_Spectator && target.IsAlive && !target.IsDirty &&
                                    target.Position.Y < projectile.Position.Y - 3f &&
                                    Math.Abs(target.Position.X - projectile.Position.X) <= 4f &&
                                    Math.Abs(target.Position.Z - projectile.Position.Z) <= 4f)
                                {
                                    point.Y = point.Y - 2f;
                                    break;
                                }
                            }
                        }
                        projectile.Position = point;
                        projectile.Finish(isServer, gameTime);
                        if (isServer && projectile.Owner.Weapon == WeaponKind.XYZ_BossGroundSpawner)
                        {
                            if (random.Next(2) == 0)
                            {
                                GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                     new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z).
                                                         PackedValue, EffectSource.MonsterBrute, GlobalState.Current));
                            }
                            else
                            {
                                GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                     new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X + 1f).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z).
                                                         PackedValue, EffectSource.MonsterMinion, GlobalState.Current));
                                GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                     new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X - 1f).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z).
                                                         PackedValue, EffectSource.MonsterMinion, GlobalState.Current));
                                GlobalState.Current.Match.leaderboard.AddEntity(new Entity(GlobalState.Mode,
                                                     new HalfSingle(projectile.Position.X - ChunkQueries.MapCenter.X).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Y - ChunkQueries.MapCenter.Y).
                                                         PackedValue,
                                                     new HalfSingle(projectile.Position.Z - ChunkQueries.MapCenter.Z + 1f).
                                                         PackedValue, EffectSource.MonsterMinion, GlobalState.Current));
                            }
                        }
                    }
                    return true;
                }
            }
        }
        return false;
    }
}
