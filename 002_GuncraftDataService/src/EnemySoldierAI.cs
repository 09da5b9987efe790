/*
 * Drives an AI enemy soldier that hunts players through a block world, shoots them when in range
 * and digs or builds its way toward them when the path is blocked. The constructor picks a weapon
 * loadout and sets up hitboxes. Each frame UpdateSpatialIndex runs its decision chain in priority
 * order: hold during actionDelay, keep shooting a tracked target, acquire a new one, retarget
 * every 5 seconds, refresh the chunk route, and finally follow, dig or request a path under
 * pathLock. The IsBlocked, CanSee and IsPassable overrides shape which grid steps the pathfinder
 * accepts. The remaining overrides handle network state, drawing and hit effects.
 */
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

internal sealed class EnemySoldierAI : PathWalker
{
    /// <summary>
    /// Lazily loaded once by GetSharedTexture and then shared by every soldier, for both drawing
    /// and hit particles.
    /// </summary>
    private static Texture2D sharedTexture;
    /// <summary>
    /// Range in world units, compared squared: 15 for rifle and bazooka, 100 for sniper. Tracking
    /// allows 25 extra squared units before dropping a target.
    /// </summary>
    private float attackRange;
    /// <summary>
    /// Set together with targetPlayer by AcquireTarget and cleared together by TrackTarget;
    /// TrackTarget dereferences targetPlayer whenever this is true.
    /// </summary>
    internal bool hasTarget;
    private PlayerCharacter targetPlayer;
    private float moveSpeed;
    /// <summary>
    /// Seconds left during which UpdateSpatialIndex makes no decisions. Set to 0.1 by each dig
    /// step, 0.5 on reload and 1 after placing a steel block.
    /// </summary>
    private float actionDelay;
    /// <summary>
    /// Dig hits counted toward removing a block. The counter is not tied to one block position, so
    /// hits carry over if the dug block changes.
    /// </summary>
    private int digProgress;
    private WeaponModel model;
    /// <summary>
    /// Besides weapon use, this accumulates seconds spent in one grid cell while PathDirty is set;
    /// reaching 2 triggers a self-centred explosion.
    /// </summary>
    internal float shootTimer;
    /// <summary>
    /// Integer cell last seen during stuck detection; the stuck timer restarts whenever the soldier
    /// leaves it.
    /// </summary>
    internal GridPoint waypoint;
    /// <summary>
    /// Point the soldier steers toward horizontally; Vector3.Zero means there is no current step
    /// and a new one should be chosen.
    /// </summary>
    internal Vector3 moveTarget = Vector3.Zero;

    internal EnemySoldierAI(CreatureKind kind, byte ownerId, short objectId, float strength, bool isRemote = false) : base(ownerId, objectId, isRemote, CreatureKind.XYZ_SoldierAIEnemy)
    {
        // Life and speed scale with strength and are truncated to int, e.g. strength 1.5 gives 150
        // life and move speed 7.5; strength 0.333 gives 33 life.
        this.InitialLife = (int) (100f * strength);
        this.RemainingLife = (int) (100f * strength);
        this.moveSpeed = 5f * strength;
        this.Target = this.FindNearestTarget();
        this.model = new WeaponModel(GameContext.Session.Scoreboard, this);
        this.model.Load2();
        this.ApplyAnimationState(0);
        this.model.SetViewMode(CameraMode.XYZ_ThirdPerson);
        // Weapons are created for the owning player when present in the session, otherwise for the
        // local player.
        PlayerCharacter owner;
        if (GameContext.Session.Players.ContainsKey(ownerId))
        {
            owner = GameContext.Session.Players[ownerId];
        }
        else
        {
            owner = GameContext.Session.GetLocalPlayer();
        }

        CreatureKind soldierKind = kind;
        // Any kind other than the three soldier kinds is replaced by one of them, chosen with
        // equal chance from Next(3) returning 0, 1 or 2.
        if (soldierKind != CreatureKind.XYZ_RifleSoldierAIEnemy && soldierKind != CreatureKind.XYZ_BazookaSoldierAIEnemy && soldierKind != CreatureKind.XYZ_SniperSoldierAIEnemy)
        {
            int roll = GameSession2.rng.Next(3);
            if (roll == 0)
            {
                soldierKind = CreatureKind.XYZ_RifleSoldierAIEnemy;
            }
            else if (roll == 1)
            {
                soldierKind = CreatureKind.XYZ_BazookaSoldierAIEnemy;
            }
            else
            {
                soldierKind = CreatureKind.XYZ_SniperSoldierAIEnemy;
            }
        }

        // Each loadout pairs an enemy-only weapon definition for damage with a player weapon type
        // used only for the held model.
        switch (soldierKind)
        {
            case CreatureKind.XYZ_RifleSoldierAIEnemy:
                this.Settings = new WeaponInstance(WeaponKind.XYZ_EnemyRifle, owner);
                this.attackRange = 15f;
                this.model.SetWeaponType(WeaponKind.XYZ_AssaultRifle);
                break;
            case CreatureKind.XYZ_BazookaSoldierAIEnemy:
                this.Settings = new WeaponInstance(WeaponKind.XYZ_EnemyBazooka, owner);
                this.attackRange = 15f;
                this.model.SetWeaponType(WeaponKind.XYZ_BlockBuster);
                break;
            case CreatureKind.XYZ_SniperSoldierAIEnemy:
                this.Settings = new WeaponInstance(WeaponKind.XYZ_EnemySniper, owner);
                this.attackRange = 100f;
                this.model.SetWeaponType(WeaponKind.XYZ_SniperRifle);
                break;
        }

        this.SetBehaviour(new PlayerPhysics(this.Target, this));
        // Three hit spheres of radius 0.5 stacked at heights 0.495, 1 and 1.5 cover legs, body and
        // head.
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_Legs, new BoundingSphere(new Vector3(0f, 0.495f, 0f), 0.5f), 2f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_Body, new BoundingSphere(new Vector3(0f, 1f, 0f), 0.5f), 2f));
        this.OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_Head, new BoundingSphere(new Vector3(0f, 1.5f, 0f), 0.5f), 2f));
        this.DamageType = 15;
        // Seeds stuck detection with the spawn cell.
        this.waypoint = new GridPoint(this.Position);
    }

    static EnemySoldierAI()
    {
    }

    internal static Texture2D GetSharedTexture()
    {
        Texture2D texture = EnemySoldierAI.sharedTexture;
        if (texture == null)
        {
            texture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474069643));
            EnemySoldierAI.sharedTexture = texture;
        }

        return texture;
    }

    /// <summary>
    /// Weapon and animation updates run for every copy, but the AI below runs only when OwnerId
    /// equals the local team id; other copies just follow network updates.
    /// </summary>
    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        base.UpdateSpatialIndex(gameTime);
        this.Settings.Update(gameTime);
        this.model.UpdateAnimations(gameTime);
        if (this.OwnerId != GameContext.Session.GetLocalTeamId())
        {
            return;
        }

        // A soldier outside any loaded chunk, or at least one chunk width outside the world
        // bounds, is killed by zeroing its life.
        if (WorldManager.GetChunkAt(this.Position) == null || WorldManager.DistanceOutsideBounds(this.Position) >= Chunk.ChunkSize.X)
        {
            this.RemainingLife = 0;
            return;
        }

        if (this.actionDelay > 0f)
        {
            this.actionDelay -= (float) gameTime.ElapsedGameTime.TotalSeconds;
            return;
        }

        // TrackTarget returns false when it drops the target, so acquisition is tried again in the
        // same frame.
        if (this.hasTarget && this.TrackTarget(gameTime))
        {
            return;
        }

        if (this.AcquireTarget(gameTime))
        {
            return;
        }

        // Speed is reused as the game time of the next retarget, so the nearest player is
        // re-evaluated at most every 5 seconds. A changed target discards both the chunk route and
        // the step path.
        if (gameTime.TotalGameTime.TotalSeconds > this.Speed)
        {
            PlayerCharacter nearest = this.FindNearestTarget();
            if ((object) nearest != (object) this.Target)
            {
                this.Target = nearest;
                this.PathNodes.Clear();
                this.PathCells.Clear();
            }

            if (nearest == null)
            {
                this.ApplyAnimationState(0);
                this.PathNodes.Clear();
                this.PathCells.Clear();
            }

            this.Speed = (float) gameTime.TotalGameTime.TotalSeconds + 5f;
        }

        // While a path request is pending, nothing moves until the request flag is cleared.
        if (this.PathRequested)
        {
            return;
        }

        // RefreshRoute resets MoveTimer itself, except when there is no Target.
        if (this.MoveTimer > 5f)
        {
            this.RefreshRoute(gameTime);
            return;
        }

        lock (this.pathLock)
        {
            // The current step path is used when it has nodes and any of these holds: PathIndex at
            // or above the chunk's ChangeCount, PathDirty is clear, there is no Target, or a
            // single node remains in the target's chunk with a different truncated height.
            // Otherwise the soldier digs when standing in the target's column, waits for landing
            // while airborne, or advances the route.
            if (this.PathNodes.Count != 0 && (this.PathIndex >= WorldManager.GetChunkAt(this.Position).ChangeCount || !this.PathDirty || this.Target == null || this.PathNodes.Count == 1 && WorldManager.GetChunkIndex(this.Position) == WorldManager.GetChunkIndex(this.Target.Position) && (uint) this.Position.Y != (uint) (this.Target.GetPosition().Y + 0.1f)))
            {
                // A new step is taken only when the previous one is done or absent: PathDirty
                // selects following the next path node, otherwise the soldier digs or moves toward
                // that node.
                if (this.PathReady || this.moveTarget == Vector3.Zero)
                {
                    if (this.PathDirty)
                    {
                        this.FollowPathNode(gameTime);
                    }
                    else
                    {
                        this.DigTowardsTarget(gameTime);
                    }
                }
                else
                {
                    // Steering is horizontal only and keeps the vertical velocity, so jumps and
                    // falls set elsewhere continue. Standing exactly on the target stops
                    // horizontal motion instead of normalising a zero vector.
                    if (this.moveTarget.X == this.Position.X && this.moveTarget.Z == this.Position.Z)
                    {
                        this.Velocity = new Vector3(0f, this.Velocity.Y, 0f);
                    }
                    else
                    {
                        Vector3 step = Vector3.Normalize(new Vector3(this.moveTarget.X - this.Position.X, 0f, this.moveTarget.Z - this.Position.Z)) * this.moveSpeed;
                        this.Velocity = new Vector3(step.X, this.Velocity.Y, step.Z);
                    }

                    this.ApplyAnimationState(2);
                    if (this.PathDirty)
                    {
                        // Stuck detection: staying in the same integer X/Z cell for 2 seconds,
                        // about 120 frames at 60 fps, makes the soldier explode at its own
                        // position using the enemy bazooka definition, then restart the count.
                        if ((uint) this.Position.X == this.waypoint.X && (uint) this.Position.Z == this.waypoint.Z)
                        {
                            this.shootTimer += (float) gameTime.ElapsedGameTime.TotalSeconds;
                            if (this.shootTimer >= 2f)
                            {
                                Projectile.Explode(this.Position, this.OwnerId, 2, GameState2.WeaponDefinitions[WeaponKind.XYZ_EnemyBazooka], 0, 20, 0, 65535, 0, (float) NetTime.Now, false, true, gameTime);
                                this.shootTimer = 0f;
                            }
                        }
                        else
                        {
                            this.waypoint = new GridPoint(this.Position);
                            this.shootTimer = 0f;
                        }
                    }
                }
            }
            else if (this.Target != null && (uint) this.Position.X == (uint) this.Target.Position.X && (uint) this.Position.Z == (uint) this.Target.Position.Z)
            {
                this.DigTowardsTarget(gameTime);
            }
            else if (this.Velocity.Y != 0f)
            {
                this.moveTarget = Vector3.Zero;
            }
            else
            {
                this.AdvanceRoute(gameTime);
            }
        }
    }

    /// <summary>
    /// Returns null rather than a list.
    /// </summary>
    protected internal override List<Vector3> GetPositions()
    {
        return null;
    }

    internal override void ApplyNetworkUpdate(NetIncomingMessage message, bool isNew, byte flags)
    {
        base.ApplyNetworkUpdate(message, isNew, flags);
        // A newly created copy clears solid blocks in its feet and head cells.
        if (isNew)
        {
            if (EnemySoldierAI.IsSolid(WorldManager.GetBlockAt(this.Position)))
            {
                WorldManager.PlaceBlockAt(new GridPoint(this.Position), BlockState.Empty, BlockFace.None, BlastFlags.None, false);
            }

            if (EnemySoldierAI.IsSolid(WorldManager.GetBlockAt(this.Position + Vector3.UnitY)))
            {
                WorldManager.PlaceBlockAt(new GridPoint(this.Position + Vector3.UnitY), BlockState.Empty, BlockFace.None, BlastFlags.None, false);
            }
        }
        else if (this.OwnerId != GameContext.Session.GetLocalTeamId() && (byte) this.model.GetWeaponType() != (byte) this.GetMode())
        {
            if (this.GetMode() == Team.XYZ_Red || (byte) this.GetMode() == 7 || (byte) this.GetMode() == 0)
            {
                this.model.SetWeaponType((WeaponKind) this.GetMode());
            }
        }

        // After every update the mode is reset to XYZ_Red.
        this.SetMode(Team.XYZ_Red);
    }

    /// <summary>
    /// Casts a ray from one unit above this soldier's position to the other object's position and
    /// reports false as soon as any crossed cell is solid. A ray that crosses no cells counts as
    /// clear.
    /// </summary>
    internal bool IsPathClearTo(SceneObject other)
    {
        foreach (TargetPair cell in WorldManager.EnumerateRayCells(this.Position + new Vector3(0f, 1f, 0f), other.Position))
        {
            if (EnemySoldierAI.IsSolid(cell.Target))
            {
                return false;
            }
        }

        return true;
    }

    internal override void OnUpdate(GameTime gameTime)
    {
        // The shared texture is reapplied before each draw.
        this.model.DiffuseTexture = EnemySoldierAI.GetSharedTexture();
        this.model.DrawWeapon(gameTime, Color.White, Vector4.One, true, true);
    }

    /// <summary>
    /// Returns true while the target is kept, even on frames with no shot, so UpdateSpatialIndex
    /// skips all movement. Returns false after dropping the target and requesting a new route.
    /// </summary>
    private bool TrackTarget(GameTime gameTime)
    {
        // Yaw faces the target from the negated X and Z differences.
        this.Yaw = (float) Math.Atan2((double) (-(this.targetPlayer.Position.X - this.Position.X)), (double) (-(this.targetPlayer.Position.Z - this.Position.Z)));
        // The target is dropped when it is a spectator, paused, eliminated, unloaded, dead or in a
        // death animation, or beyond range. For rifle range 15 the limit is 15*15+25=250, about
        // 15.8 units. A weapon kind other than 0 also needs a clear line of sight.
        if (this.targetPlayer.Team == Team.XYZ_Spectator || this.targetPlayer.IsPaused || this.targetPlayer.IsEliminated || !WorldManager.IsPositionLoaded((uint) this.targetPlayer.Position.X, (uint) this.targetPlayer.Position.Y, (uint) this.targetPlayer.Position.Z) || this.targetPlayer.IsDeadState || WeaponModel.IsDeathState(this.targetPlayer.Animator.GetMotionState()) || (this.targetPlayer.Position - this.Position).LengthSquared() > this.attackRange * this.attackRange + 25f || (byte) this.Settings.Data.Kind != 0 && !this.IsPathClearTo(this.targetPlayer))
        {
            this.hasTarget = false;
            this.targetPlayer = null;
            this.moveTarget = Vector3.Zero;
            this.AdvanceRoute(gameTime);
            return false;
        }

        // A shot is attempted only after Cooldown passes the weapon's InitialCooldown.
        if (this.Settings.Cooldown > this.Settings.Data.SpawnInfo.InitialCooldown)
        {
            // Zero Rows is refilled from the model's RowCount, and a 0.5 second pause replaces
            // this shot.
            if (this.Settings.Rows == 0)
            {
                this.Settings.Rows = this.Settings.Data.Model.RowCount;
                this.actionDelay = 0.5f;
            }
            else
            {
                List<Vector3> probePoints = this.model.GetProbePoints();
                Vector3 origin;
                // The muzzle is the model's first probe point. Without probe points it is one unit
                // ahead along the yaw and one unit up.
                if (probePoints == null || probePoints.Count == 0)
                {
                    origin = this.Position + Vector3.Transform(Vector3.UnitZ, Matrix.CreateRotationY(this.Yaw)) + Vector3.UnitY;
                }
                else
                {
                    origin = probePoints[0];
                }

                // The shot goes through the local player's weapon system using this soldier's
                // WeaponInstance, aimed 0.5 above the target's position and passed through Jitter.
                GameContext.Session.GetLocalPlayer().GetWeapons().TryFire(this.Settings, origin, this.Jitter(this.targetPlayer.Position + new Vector3(0f, 0.5f, 0f), origin), 0f, gameTime, probePoints);
            }
        }

        return true;
    }

    /// <summary>
    /// Picks the first eligible player in the session's iteration order within plain attackRange,
    /// without tracking's 25-unit margin. A weapon kind other than 0 also needs line of sight.
    /// </summary>
    private bool AcquireTarget(GameTime gameTime)
    {
        foreach (PlayerCharacter player in GameContext.Session.Players.Values)
        {
            if (player.Team == Team.XYZ_Spectator)
            {
                continue;
            }

            if (player.IsPaused || player.IsEliminated || !WorldManager.IsPositionLoaded((uint) player.Position.X, (uint) player.Position.Y, (uint) player.Position.Z) || player.IsDeadState || WeaponModel.IsDeathState(player.Animator.GetMotionState()))
            {
                continue;
            }

            if ((player.Position - this.Position).LengthSquared() <= this.attackRange * this.attackRange && ((byte) this.Settings.Data.Kind == 0 || this.IsPathClearTo(player)))
            {
                this.targetPlayer = player;
                this.hasTarget = true;
                // The bazooka soldier keeps animation state 0 while aiming; the others switch to
                // state 21.
                if (this.Settings.Data.Kind == WeaponKind.XYZ_EnemyBazooka)
                {
                    this.ApplyAnimationState(0);
                }
                else
                {
                    this.ApplyAnimationState(21);
                }

                this.shootTimer = 0f;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Route work only happens across chunks. PathCells[0] is the target's chunk and the last entry
    /// is the next chunk to enter. The chunk route is rebuilt when empty or when the target has
    /// changed chunk.
    /// </summary>
    private void RefreshRoute(GameTime gameTime)
    {
        if (this.Target == null)
        {
            return;
        }

        if (WorldManager.GetChunkIndex(this.Position) != WorldManager.GetChunkIndex(this.Target.Position))
        {
            GridPoint lastCell;
            if (this.PathCells.Count > 0)
            {
                lastCell = this.PathCells[this.PathCells.Count - 1];
            }
            else
            {
                lastCell = GridPoint.Zero;
            }

            if (this.PathCells.Count == 0 || WorldManager.GetChunkIndex(this.Target.Position) != this.PathCells[0])
            {
                this.BuildPath();
                // A new step path is requested only when the rebuilt route is empty or its next
                // chunk differs from before, so an unchanged route does not restart pathfinding.
                if (this.PathCells.Count == 0 || this.PathCells[this.PathCells.Count - 1] != lastCell)
                {
                    lock (this.pathLock)
                    {
                        this.PathNodes.Clear();
                        this.PathRequested = true;
                    }

                    PathfindingService.Enqueue(this, this.NextWaypoint());
                    this.ApplyAnimationState(0);
                }
            }
        }

        // Reached only with a target, so MoveTimer keeps growing while there is none.
        this.MoveTimer = 0f;
    }

    /// <summary>
    /// Pops the next chunk off the route into CurrentCell and rebuilds the route once it is
    /// exhausted while still in a different chunk from the target. It always clears the step path
    /// and queues a request toward NextWaypoint, with the idle animation until a path arrives.
    /// </summary>
    private void AdvanceRoute(GameTime gameTime)
    {
        if (this.Target == null)
        {
            return;
        }

        if (this.PathCells.Count > 0)
        {
            this.CurrentCell = this.PathCells[this.PathCells.Count - 1];
            this.PathCells.RemoveAt(this.PathCells.Count - 1);
        }

        if (this.PathCells.Count == 0 && WorldManager.GetChunkIndex(this.Position) != WorldManager.GetChunkIndex(this.Target.Position))
        {
            this.BuildPath();
        }

        // The step list and request flag change under pathLock because UpdateSpatialIndex reads
        // them inside the same lock.
        lock (this.pathLock)
        {
            this.PathNodes.Clear();
            this.PathRequested = true;
        }

        PathfindingService.Enqueue(this, this.NextWaypoint());
        this.ApplyAnimationState(0);
    }

    /// <summary>
    /// The last entry of PathNodes is the next step. Clearing PathReady keeps UpdateSpatialIndex
    /// steering toward the new moveTarget instead of picking another step.
    /// </summary>
    private void FollowPathNode(GameTime gameTime)
    {
        this.PathReady = false;
        if (this.PathNodes[this.PathNodes.Count - 1].Move == PathfindingService.PathNode.PathMoveKind.XYZ_Up)
        {
            // An upward step jumps only when standing on a solid block. Example: at Y 10.2 a node
            // at Y 12 exceeds 11, giving the higher 8.5 jump; a node at Y 11 gets 6.
            if (EnemySoldierAI.IsSolid(WorldManager.GetBlock((uint) this.Position.X, (uint) this.Position.Y - 1u, (uint) this.Position.Z)))
            {
                if (this.PathNodes[this.PathNodes.Count - 1].Position.Y > (uint) this.Position.Y + 1u)
                {
                    this.Velocity.Y = 8.5f;
                }
                else
                {
                    this.Velocity.Y = 6f;
                }
            }
        }

        // Steps aim at the centre of the node's block, hence the +0.5 on X and Z.
        this.moveTarget = new Vector3((float) this.PathNodes[this.PathNodes.Count - 1].Position.X + 0.5f, (float) this.PathNodes[this.PathNodes.Count - 1].Position.Y, (float) this.PathNodes[this.PathNodes.Count - 1].Position.Z + 0.5f);
        this.Yaw = (float) Math.Atan2(Math.Floor((double) this.Position.X) - this.moveTarget.X, Math.Floor((double) this.Position.Z) - this.moveTarget.Z);
    }

    /// <summary>
    /// Handles terrain between the soldier and its target with single actions per call, each
    /// followed by an actionDelay.
    /// </summary>
    private void DigTowardsTarget(GameTime gameTime)
    {
        uint x = (uint) this.Position.X;
        uint z = (uint) this.Position.Z;
        // Standing in the target's column: to rise it places steel under its feet if needed,
        // clears the two blocks above its head, then jumps when grounded. To descend it digs the
        // block below.
        if ((uint) this.Target.Position.X == x && (uint) this.Target.Position.Z == z)
        {
            BlockState below = WorldManager.GetBlock(x, (uint) (this.Position.Y - 1f), z);
            if ((uint) this.Target.Position.Y > (uint) this.Position.Y)
            {
                if (!EnemySoldierAI.IsSolid(below))
                {
                    WorldManager.PlaceBlock(x, (uint) (this.Position.Y - 1f), z, new BlockState(BlockType.XYZ_Steel), BlockFace.None, BlastFlags.None, false);
                    this.actionDelay = 1f;
                    return;
                }

                BlockState head = WorldManager.GetBlock(x, (uint) (this.Position.Y + 2f), z);
                if (EnemySoldierAI.IsSolid(head))
                {
                    this.DigBlock(x, (uint) (this.Position.Y + 2f), z, head);
                    return;
                }

                BlockState aboveHead = WorldManager.GetBlock(x, (uint) (this.Position.Y + 3f), z);
                if (EnemySoldierAI.IsSolid(aboveHead))
                {
                    this.DigBlock(x, (uint) (this.Position.Y + 3f), z, aboveHead);
                    return;
                }

                if (this.Velocity.Y == 0f)
                {
                    this.Velocity.Y = 8.5f;
                }
            }
            else if ((uint) this.Target.Position.Y < (uint) this.Position.Y && EnemySoldierAI.IsSolid(below))
            {
                this.DigBlock(x, (uint) (this.Position.Y - 1f), z, below);
            }

            return;
        }

        // Acts only when grounded, checked 0.01 below the feet.
        if (!EnemySoldierAI.IsSolid(WorldManager.GetBlockAt(this.Position + new Vector3(0f, -0.01f, 0f))))
        {
            return;
        }

        GridPoint next = this.PathNodes[this.PathNodes.Count - 1].Position;
        this.Yaw = (float) Math.Atan2(Math.Floor((double) this.Position.X) - next.X, Math.Floor((double) this.Position.Z) - next.Z);
        BlockState head2 = WorldManager.GetBlock(x, (uint) (this.Position.Y + 2f), z);
        BlockState head3 = WorldManager.GetBlock(x, (uint) (this.Position.Y + 3f), z);
        // ahead0 and ahead1 are the feet and body cells of the next column; ahead2 and ahead3 the
        // two above them.
        BlockState ahead0 = WorldManager.GetBlock(next.X, (uint) this.Position.Y, next.Z);
        BlockState ahead1 = WorldManager.GetBlock(next.X, (uint) (this.Position.Y + 1f), next.Z);
        if (EnemySoldierAI.IsSolid(ahead0) || EnemySoldierAI.IsSolid(ahead1))
        {
            BlockState ahead2 = WorldManager.GetBlock(next.X, (uint) (this.Position.Y + 2f), next.Z);
            BlockState ahead3 = WorldManager.GetBlock(next.X, (uint) (this.Position.Y + 3f), next.Z);
            // When the next column is blocked up to four blocks high, the action depends on the
            // target's height. Higher: clear headroom above self, then above the next column, one
            // block per call. Same level: tunnel through the feet then body cells. Lower: dig
            // down.
            if (EnemySoldierAI.IsSolid(ahead2) || EnemySoldierAI.IsSolid(ahead3))
            {
                if ((uint) this.Target.Position.Y > (uint) this.Position.Y)
                {
                    if (EnemySoldierAI.IsSolid(head2))
                    {
                        this.DigBlock(x, (uint) (this.Position.Y + 2f), z, head2);
                    }
                    else if (EnemySoldierAI.IsSolid(head3))
                    {
                        this.DigBlock(x, (uint) (this.Position.Y + 3f), z, head3);
                    }
                    else if (EnemySoldierAI.IsSolid(ahead2))
                    {
                        this.DigBlock(next.X, (uint) (this.Position.Y + 2f), next.Z, ahead2);
                    }
                    else if (EnemySoldierAI.IsSolid(ahead3))
                    {
                        this.DigBlock(next.X, (uint) (this.Position.Y + 3f), next.Z, ahead3);
                    }

                    return;
                }

                if ((uint) this.Target.Position.Y == (uint) this.Position.Y)
                {
                    if (EnemySoldierAI.IsSolid(ahead0))
                    {
                        this.DigBlock(next.X, (uint) this.Position.Y, next.Z, ahead0);
                    }
                    else if (EnemySoldierAI.IsSolid(ahead1))
                    {
                        this.DigBlock(next.X, (uint) (this.Position.Y + 1f), next.Z, ahead1);
                    }

                    return;
                }

                this.DigBlock(x, (uint) (this.Position.Y - 1f), z, WorldManager.GetBlock(x, (uint) (this.Position.Y - 1f), z));
                return;
            }

            // For a lower obstacle with open space above it, the soldier clears its own headroom
            // first. Once clear, it moves toward the next column.
            if (EnemySoldierAI.IsSolid(head2) || EnemySoldierAI.IsSolid(head3))
            {
                if (EnemySoldierAI.IsSolid(head2))
                {
                    this.DigBlock(x, (uint) (this.Position.Y + 2f), z, head2);
                }
                else if (EnemySoldierAI.IsSolid(head3))
                {
                    this.DigBlock(x, (uint) (this.Position.Y + 3f), z, head3);
                }

                return;
            }
        }

        // The step target keeps the soldier's floored height, and PathReady is cleared so
        // UpdateSpatialIndex steers to it.
        this.moveTarget = new Vector3((float) next.X + 0.5f, (float) Math.Floor((double) this.Position.Y), (float) next.Z + 0.5f);
        this.PathReady = false;
    }

    /// <summary>
    /// Each call is one hit with a 0.1 second pause. The block is removed once hits reach its
    /// tile's SampleCount. Example: SampleCount 5 takes five calls, at least 0.5 seconds.
    /// </summary>
    private void DigBlock(uint x, uint y, uint z, BlockState block)
    {
        this.digProgress++;
        this.actionDelay = 0.1f;
        if (this.digProgress >= TileTable.Tiles[(byte) block.Type].SampleCount)
        {
            WorldManager.PlaceBlock(x, y, z, BlockState.Empty, BlockFace.None, BlastFlags.None, false);
            this.digProgress = 0;
        }
    }

    /// <summary>
    /// Solidity for all movement, digging and line-of-sight checks is the tile table's ShowGrid
    /// flag for the block type.
    /// </summary>
    private static bool IsSolid(BlockState block)
    {
        return TileTable.Tiles[(byte) block.Type].ShowGrid;
    }

    /// <summary>
    /// Adds clearance rules to the base check using the head-height cells at the corners between
    /// the parent and this cell. Diagonal moves at the same height also need solid floor under both
    /// corners, so corners are not cut over gaps. Diagonal moves that change height are always
    /// blocked.
    /// </summary>
    internal override bool IsBlocked(PathfindingService.PathNode node, GridPoint goal)
    {
        if (base.IsBlocked(node, goal))
        {
            return true;
        }

        GridPoint cell = node.Position;
        GridPoint parent = node.Parent.Position;
        if (cell.X == parent.X)
        {
            return EnemySoldierAI.IsSolid(WorldManager.GetBlock(cell.X, cell.Y + 1u, parent.Z)) || EnemySoldierAI.IsSolid(WorldManager.GetBlock(cell.X, parent.Y + 1u, cell.Z));
        }

        if (cell.Y == parent.Y)
        {
            if (cell.Z != parent.Z)
            {
                return EnemySoldierAI.IsSolid(WorldManager.GetBlock(parent.X, cell.Y + 1u, cell.Z)) || EnemySoldierAI.IsSolid(WorldManager.GetBlock(cell.X, cell.Y + 1u, parent.Z)) || !EnemySoldierAI.IsSolid(WorldManager.GetBlock(parent.X, cell.Y - 1u, cell.Z)) || !EnemySoldierAI.IsSolid(WorldManager.GetBlock(cell.X, cell.Y - 1u, parent.Z));
            }

            return EnemySoldierAI.IsSolid(WorldManager.GetBlock(parent.X, cell.Y + 1u, cell.Z)) || EnemySoldierAI.IsSolid(WorldManager.GetBlock(cell.X, cell.Y + 1u, parent.Z));
        }

        return cell.Z != parent.Z || EnemySoldierAI.IsSolid(WorldManager.GetBlock(parent.X, cell.Y + 1u, cell.Z)) || EnemySoldierAI.IsSolid(WorldManager.GetBlock(cell.X, parent.Y + 1u, cell.Z));
    }

    /// <summary>
    /// Records each node's move kind, Up, Down or Flat, which FollowPathNode later uses to jump. It
    /// also rejects steps that need unsupported or too-far movement.
    /// </summary>
    internal override bool CanSee(PathfindingService.PathNode node)
    {
        if (!base.CanSee(node))
        {
            return false;
        }

        if (node.Parent == null)
        {
            return true;
        }

        // An upward node may be at most one horizontal step from the nearest Flat ancestor.
        // Example: Flat at (5,5) and node at (6,6) gives 1+1=2 and is rejected; node at (6,5)
        // gives 1 and passes.
        if (node.Position.Y > node.Parent.Position.Y)
        {
            node.Move = PathfindingService.PathNode.PathMoveKind.XYZ_Up;
            PathfindingService.PathNode ancestor = node.Parent;
            while (ancestor != null && ancestor.Move != PathfindingService.PathNode.PathMoveKind.XYZ_Flat)
            {
                ancestor = ancestor.Parent;
            }

            if (ancestor != null && Math.Abs((long) node.Position.X - (long) ancestor.Position.X) + Math.Abs((long) node.Position.Z - (long) ancestor.Position.Z) >= 2L)
            {
                return false;
            }
        }
        else if (node.Position.Y < node.Parent.Position.Y)
        {
            // Descending is only allowed straight down in the same column.
            node.Move = PathfindingService.PathNode.PathMoveKind.XYZ_Down;
            if (node.Position.X != node.Parent.Position.X || node.Position.Z != node.Parent.Position.Z)
            {
                return false;
            }
        }
        else
        {
            node.Move = PathfindingService.PathNode.PathMoveKind.XYZ_Flat;
        }

        // The cell above the node must be free for the soldier's upper body.
        if (EnemySoldierAI.IsSolid(WorldManager.GetBlock(node.Position.X, node.Position.Y + 1u, node.Position.Z)))
        {
            return false;
        }

        bool canStep = node.CanStepBack();
        bool parentCanStep = node.Parent.CanStepBack();
        bool grandParentCanStep;
        if (node.Parent.Parent == null)
        {
            grandParentCanStep = true;
        }
        else
        {
            grandParentCanStep = node.Parent.Parent.CanStepBack();
        }

        // CanStepBack acts as footing. A supported node entered level from an unsupported parent
        // that was not rising is rejected. Otherwise a node without footing is accepted if its
        // parent or grandparent had footing, or if it is a drop, so only short unsupported
        // stretches are allowed.
        if (canStep)
        {
            if (!parentCanStep && node.Parent.Move != PathfindingService.PathNode.PathMoveKind.XYZ_Up && node.Position.Y == node.Parent.Position.Y)
            {
                return false;
            }

            return true;
        }

        if (parentCanStep)
        {
            return true;
        }

        if (grandParentCanStep)
        {
            return true;
        }

        if (node.Position.Y < node.Parent.Position.Y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Passability is exactly whether the node offers footing.
    /// </summary>
    internal override bool IsPassable(PathfindingService.PathNode node)
    {
        return node.CanStepBack();
    }

    internal override void OnAnimate(float alpha)
    {
        // Draws a red 1 by 2.2 outline billboard facing up.
        this.DrawOutlineBillboard(alpha, 1f, 2.2f, Color.Red, Vector3.Up);
    }

    protected override void SpawnHitEffect(Hitbox hitbox)
    {
        // The hitbox centre is moved into world space with the soldier's world matrix.
        Vector3 center = Vector3.Transform(hitbox.Bounds.Center, this.GetWorldMatrix());
        GameContext.Session.Effects.Emit(new ParticleEmitter(center, EnemySoldierAI.GetSharedTexture()));
        // These loops run once and four times, adding one particle to Lobby and four to Options.
        for (int i = 1; i < 2; i++)
        {
            GameContext.Session.Lobby.AddParticle(center, Vector3.Zero);
        }

        for (int i = 1; i < 5; i++)
        {
            GameContext.Session.Options.AddParticle(center, Vector3.Zero);
        }
    }

    /// <summary>
    /// Repeating the current state is ignored, so calling this every frame does not restart the
    /// model's motion.
    /// </summary>
    internal override void ApplyAnimationState(byte state)
    {
        if (state == this.GetState())
        {
            return;
        }

        this.SetState(state);
        this.model.SetMotionState((Animation) state);
    }

    /// <summary>
    /// Sends the last packed position and angles rather than the live Position, plus the current
    /// state and held weapon type, queued through Camera2.
    /// </summary>
    protected override void SendStateUpdate()
    {
        NetworkState state = default(NetworkState);
        state.ObjectId = this.ObjectId;
        state.PackedX = this.LastPackedX;
        state.PackedY = this.LastPackedY;
        state.PackedZ = this.LastPackedZ;
        state.AngleX = this.LastAngleX;
        state.AngleY = this.LastAngleY;
        state.AngleZ = this.LastAngleZ;
        state.State = this.GetState();
        state.WeaponType = (byte) this.model.GetWeaponType();
        GameContext.Session.Camera2.Queue(state);
    }
}
