/*
 * Base for creatures that path through the chunked voxel world toward a target player. Planning
 * works at two levels: BuildPath keeps a coarse list of chunk indices toward the target's chunk,
 * and UpdatePath turns the next chunk hop into per-cell steps. Those steps end at a border
 * waypoint from NextWaypoint, or at the target when both share a chunk. As built here, both lists
 * are ordered goal-first, so the last entry is nearest the walker. UpdatePath and SetPath write
 * PathNodes and its flags only while holding pathLock, and accumulated time scales the score given
 * when the walker dies.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;

internal abstract class PathWalker : Unit
{
    /// <summary>
    /// Chunk index where the walker stood when PathCells was last kept; BuildPath discards the
    /// route whenever the walker's chunk differs from it.
    /// </summary>
    protected GridPoint CurrentCell;

    /// <summary>
    /// Coarse route as chunk indices, with the target's chunk first and the chunk next to the
    /// walker last; the walker's own chunk is not in it.
    /// </summary>
    internal List<GridPoint> PathCells;

    /// <summary>
    /// Per-cell steps for the current hop, with the goal first and the walker's start cell last,
    /// each at Y 0.
    /// </summary>
    internal List<PathfindingService.PathStep> PathNodes;

    /// <summary>
    /// Seconds accumulated since BuildPath last rebuilt the route.
    /// </summary>
    protected float MoveTimer;

    /// <summary>
    /// Holds the walker's chunk ChangeCount when UpdatePath builds a path, or the index passed to
    /// SetPath.
    /// </summary>
    protected int PathIndex;

    protected PlayerCharacter Target;

    /// <summary>
    /// Seconds accumulated from construction; TransferParticle uses it to shrink the kill reward.
    /// </summary>
    protected float ElapsedTime;

    internal bool PathReady;

    protected WeaponInstance Settings;

    internal bool PathDirty;

    protected bool PathRequested;

    protected byte DamageType;

    /// <summary>
    /// UpdatePath and SetPath hold this for the whole write, so a holder sees PathNodes and the
    /// path flags as one consistent set.
    /// </summary>
    internal object pathLock = new object();

    /// <summary>
    /// Set on the first qualifying death hit, so the score is awarded at most once.
    /// </summary>
    private bool rewardGiven;

    protected float Speed;

    internal PathWalker(byte variant, short id, bool active, CreatureKind kind) : base(variant, id, active, kind)
    {
        this.IsFrozen = true;
        this.PathCells = new List<GridPoint>();
        this.PathNodes = new List<PathfindingService.PathStep>();
        this.MoveTimer = 0f;
        this.PathIndex = 0;
        this.ElapsedTime = 0f;
        this.SetMode(Team.XYZ_Red);
    }

    internal PlayerCharacter GetTarget()
    {
        return this.Target;
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        base.UpdateSpatialIndex(gameTime);
        // Both timers advance by the same frame delta; BuildPath resets MoveTimer when it rebuilds
        // the route.
        this.ElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
        this.MoveTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
    }

    /// <summary>
    /// If the target's chunk is already on the route, the entries before it are dropped and the
    /// route is kept. Otherwise a new random staircase is built from the target's chunk back toward
    /// the walker, and MoveTimer is reset.
    /// </summary>
    protected internal void BuildPath()
    {
        bool flag = this.Target == null;
        if (!flag)
        {
            GridPoint current = WorldManager.GetChunkIndex(this.Position);
            GridPoint destination = WorldManager.GetChunkIndex(this.Target.Position);
            // A route built from another chunk would start from the wrong place, so it is
            // discarded when the walker changes chunk.
            if (this.CurrentCell != current)
            {
                this.PathCells.Clear();
            }
            this.CurrentCell = current;
            int num;
            for (num = 0; num < this.PathCells.Count; num++)
            {
                // If the target moved into a chunk already on the route, the farther entries are
                // removed so that chunk becomes first; when it is still at index 0 nothing is
                // removed and MoveTimer keeps running.
                if (this.PathCells[num] == destination)
                {
                    this.PathCells.RemoveRange(0, num);
                    return;
                }
            }
            this.PathCells.Clear();
            // Each pass adds current+offset and then shrinks X or Z by one, so the target chunk is
            // added first and the chunk adjacent to the walker last, one entry per step.
            BlockFace offset = destination - current;
            while (offset != BlockFace.Zero)
            {
                this.PathCells.Add(current + offset);
                bool flag2;
                if (offset.X != 0 && offset.Z != 0)
                {
                    // When both axes remain, X is shrunk with probability |x|/(|x|+|z|); for an
                    // offset of (3,0,1), Next(0,4) is below 3 in three cases of four, giving a
                    // random but monotone staircase.
                    flag2 = (SceneObject.RandomSource.Next(0, Math.Abs(offset.X) + Math.Abs(offset.Z)) < Math.Abs(offset.X));
                }
                else if (offset.X != 0)
                {
                    flag2 = true;
                }
                else
                {
                    flag2 = false;
                }
                if (flag2)
                {
                    if (offset.X > 0)
                    {
                        offset = new BlockFace(offset.X - 1, offset.Y, offset.Z);
                    }
                    else
                    {
                        offset = new BlockFace(offset.X + 1, offset.Y, offset.Z);
                    }
                }
                else
                {
                    if (offset.Z > 0)
                    {
                        offset = new BlockFace(offset.X, offset.Y, offset.Z - 1);
                    }
                    else
                    {
                        offset = new BlockFace(offset.X, offset.Y, offset.Z + 1);
                    }
                }
            }
            this.MoveTimer = 0f;
        }
    }

    /// <summary>
    /// Rebuilds PathNodes under pathLock, toward a border waypoint when the target is in another
    /// chunk or straight toward the target otherwise, and then marks the path ready and clean.
    /// </summary>
    protected internal virtual void UpdatePath()
    {
        bool flag = this.Target == null;
        if (!flag)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.pathLock, ref lockTaken);
                this.PathNodes.Clear();
                GridPoint currentChunk = WorldManager.GetChunkIndex(this.Position);
                GridPoint currentOrigin = WorldManager.GetChunkOrigin(this.Position);
                GridPoint targetOrigin = WorldManager.GetChunkOrigin(this.Target.Position);
                Chunk chunk = WorldManager.GetChunkAt(this.Position);
                GridPoint start = new GridPoint(this.Position);
                BlockFace offset;
                // Chunks are compared by origin here; when they differ, the hop heads for the
                // chunk at the end of PathCells, and the route is built first if it is empty.
                bool flag2 = currentOrigin != targetOrigin;
                if (flag2)
                {
                    bool flag3 = this.PathCells.Count == 0;
                    if (flag3)
                    {
                        this.BuildPath();
                    }
                    GridPoint chunkCorner = new GridPoint(this.PathCells[this.PathCells.Count - 1].X * Chunk.ChunkSize.X, 0u, this.PathCells[this.PathCells.Count - 1].Z * Chunk.ChunkSize.Z);
                    WorldManager.GetChunkAt(chunkCorner.ToVector3());
                    // The crossing axis is X when the next chunk's X index differs, otherwise Z;
                    // NextWaypoint makes the same choice, so the waypoint lies on that border.
                    bool flag4 = this.PathCells[this.PathCells.Count - 1].X != currentChunk.X;
                    if (flag4)
                    {
                        bool flag5 = this.PathCells[this.PathCells.Count - 1].X < currentChunk.X;
                        if (flag5)
                        {
                            GridPoint waypoint = this.NextWaypoint();
                            offset = waypoint - start;
                            this.PathNodes.Add(new PathfindingService.PathStep
                            {
                                Position = new GridPoint((uint)((long)start.X + offset.X), 0u, (uint)((long)start.Z + offset.Z))
                            });
                            // Here and in the three branches below, the offset is pulled back one
                            // cell toward the start on the crossing axis, so the border is crossed
                            // by one straight step. With start X 20 and waypoint X 15, the offset
                            // X goes from −5 to −4, and the nodes run X 15, 16, 17 … 20.
                            offset = new BlockFace(offset.X + 1, 0, offset.Z);
                        }
                        else
                        {
                            GridPoint waypoint = this.NextWaypoint();
                            offset = waypoint - start;
                            this.PathNodes.Add(new PathfindingService.PathStep
                            {
                                Position = new GridPoint((uint)((long)start.X + offset.X), 0u, (uint)((long)start.Z + offset.Z))
                            });
                            offset = new BlockFace(offset.X - 1, 0, offset.Z);
                        }
                    }
                    else
                    {
                        bool flag6 = this.PathCells[this.PathCells.Count - 1].Z < currentChunk.Z;
                        if (flag6)
                        {
                            GridPoint waypoint = this.NextWaypoint();
                            offset = waypoint - start;
                            this.PathNodes.Add(new PathfindingService.PathStep
                            {
                                Position = new GridPoint((uint)((long)start.X + offset.X), 0u, (uint)((long)start.Z + offset.Z))
                            });
                            offset = new BlockFace(offset.X, 0, offset.Z + 1);
                        }
                        else
                        {
                            GridPoint waypoint = this.NextWaypoint();
                            offset = waypoint - start;
                            this.PathNodes.Add(new PathfindingService.PathStep
                            {
                                Position = new GridPoint((uint)((long)start.X + offset.X), 0u, (uint)((long)start.Z + offset.Z))
                            });
                            offset = new BlockFace(offset.X, 0, offset.Z - 1);
                        }
                    }
                }
                else
                {
                    // Same chunk: the goal is the target's own cell, and no border node is added.
                    GridPoint waypoint = new GridPoint(this.Target.Position);
                    offset = waypoint - start;
                }
                // Adds the cell where the walk begins; in the same-chunk case this is the target
                // cell itself.
                this.PathNodes.Add(new PathfindingService.PathStep
                {
                    Position = new GridPoint((uint)((long)start.X + offset.X), 0u, (uint)((long)start.Z + offset.Z))
                });
                // Only X and Z are stepped, with the same weighted choice as BuildPath, one cell
                // toward the start per pass; the loop stops at a zero offset, so the last node
                // added is the start cell.
                while (offset.X != 0 || offset.Z != 0)
                {
                    bool flag7;
                    if (offset.X != 0 && offset.Z != 0)
                    {
                        flag7 = (SceneObject.RandomSource.Next(0, Math.Abs(offset.X) + Math.Abs(offset.Z)) < Math.Abs(offset.X));
                    }
                    else if (offset.X != 0)
                    {
                        flag7 = true;
                    }
                    else
                    {
                        flag7 = false;
                    }
                    if (flag7)
                    {
                        if (offset.X > 0)
                        {
                            offset = new BlockFace(offset.X - 1, offset.Y, offset.Z);
                        }
                        else
                        {
                            offset = new BlockFace(offset.X + 1, offset.Y, offset.Z);
                        }
                    }
                    else
                    {
                        if (offset.Z > 0)
                        {
                            offset = new BlockFace(offset.X, offset.Y, offset.Z - 1);
                        }
                        else
                        {
                            offset = new BlockFace(offset.X, offset.Y, offset.Z + 1);
                        }
                    }
                    GridPoint cell = start + offset;
                    this.PathNodes.Add(new PathfindingService.PathStep
                    {
                        Position = new GridPoint(cell.X, 0u, cell.Z)
                    });
                }
                // Records the ChangeCount of the walker's chunk together with the new path.
                this.PathIndex = chunk.ChangeCount;
                this.PathReady = true;
                this.PathDirty = false;
                this.PathRequested = false;
            }
            finally
            {
                bool flag8 = lockTaken;
                if (flag8)
                {
                    Monitor.Exit(this.pathLock);
                }
            }
        }
    }

    /// <summary>
    /// Installs a path built elsewhere. The caller's list becomes PathNodes by reference, so later
    /// changes to that list show up here. Unlike UpdatePath, this sets PathDirty and leaves
    /// PathReady as it was.
    /// </summary>
    internal void SetPath(List<PathfindingService.PathStep> steps, int index)
    {
        bool flag = false;
        try
        {
            Monitor.Enter(this.pathLock, ref flag);
            this.PathNodes = steps;
            this.PathDirty = true;
            this.PathRequested = false;
            this.PathIndex = index;
        }
        finally
        {
            bool flag2 = flag;
            if (flag2)
            {
                Monitor.Exit(this.pathLock);
            }
        }
    }

    internal override void TransferParticle(SceneObject source, int amount, Hitbox hitbox, bool option, ItemDefinition item)
    {
        base.TransferParticle(source, amount, hitbox, option, item);
        // The reward applies only when OwnerId equals the local team id, no life remains,
        // GameState2 does not class the item kind as a hostile threat, and no reward was given
        // yet.
        bool flag2 = this.OwnerId == GameContext.Session.GetLocalTeamId() && this.RemainingLife <= 0 && !GameState2.IsHostileThreat(item.Kind) && !this.rewardGiven;
        if (flag2)
        {
            this.rewardGiven = true;
            // The reward falls linearly over 300 seconds of ElapsedTime, plus one, and is capped
            // at InitialLife with a floor of 0. With InitialLife 100: at 0 s the 101 is capped to
            // 100, at 150 s it is 51, at 300 s it is 1, and at 400 s it is 0.
            int num = Math.Min((int)this.InitialLife, Math.Max(0, (int)((float)this.InitialLife * (300f - this.ElapsedTime) / 300f) + 1));
            // A player source is paid only when the reward is positive; for a vehicle source, its
            // driver is paid if it has one.
            bool flag3 = source is PlayerCharacter;
            if (flag3)
            {
                bool flag4 = num > 0;
                if (flag4)
                {
                    ((PlayerCharacter)source).AddScore(num, this.DamageType);
                }
            }
            else
            {
                bool flag5 = source is Vehicle;
                if (flag5)
                {
                    Vehicle vehicle = (Vehicle)source;
                    bool flag6 = vehicle.GetDriver() != null;
                    if (flag6)
                    {
                        vehicle.GetDriver().AddScore(num, this.DamageType);
                    }
                }
            }
        }
    }

    internal Vector3 Jitter(Vector3 from, Vector3 to)
    {
        // Spread is half of Settings.Ammo, truncated, so Ammo 10 gives 5 and Ammo 1 gives 0; the
        // base direction points from 'to' toward 'from'.
        int spread = this.Settings.Ammo / 2;
        return GameState2.OffsetOnSphere(Vector3.Normalize(from - to), GameSession2.rng.Next(-spread, spread), GameSession2.rng.Next(-spread, spread));
    }

    internal virtual bool CanSee(PathfindingService.PathNode node)
    {
        return node.Position.Y < Chunk.ChunkSize.Y && !node.IsWalkable();
    }

    /// <summary>
    /// Picks the cell where the walker crosses into the chunk at the end of PathCells. On the
    /// crossing axis this is the first cell of that chunk, or the walker's own edge cell when the
    /// world has no cell at the target's chunk. On the other axis the target's coordinate is
    /// clamped to the chunk span. With no target it returns the walker's position, and in the
    /// target's chunk the target's position.
    /// </summary>
    internal GridPoint NextWaypoint()
    {
        bool flag = this.Target == null;
        GridPoint result;
        if (flag)
        {
            result = new GridPoint(this.Position);
        }
        else
        {
            GridPoint currentChunk = WorldManager.GetChunkIndex(this.Position);
            GridPoint origin = WorldManager.GetChunkOrigin(this.Position);
            GridPoint targetChunk = WorldManager.GetChunkIndex(this.Target.Position);
            bool flag2 = this.PathCells.Count == 0;
            if (flag2)
            {
                // Pushing the current chunk keeps the last-entry index valid; that entry then
                // matches the walker's own X and Z, so the +Z border is chosen.
                this.PathCells.Add(currentChunk);
            }
            bool flag3 = currentChunk == targetChunk;
            if (flag3)
            {
                result = new GridPoint(this.Target.Position);
            }
            else
            {
                bool flag4 = WorldManager.World.GetCell(targetChunk.X, targetChunk.Z) == null;
                if (this.PathCells[this.PathCells.Count - 1].X != currentChunk.X)
                {
                    bool flag5 = this.PathCells[this.PathCells.Count - 1].X < currentChunk.X;
                    if (flag5)
                    {
                        // Clamps the target's Z into origin.Z−1 to origin.Z+size, one cell past
                        // each side; Max(origin.Z,1)−1 keeps the uint from wrapping at origin 0.
                        // With origin.Z 32 and a size of 16, target Z 100 gives 48 and target Z 10
                        // gives 31.
                        uint val = Math.Min(origin.Z + Chunk.ChunkSize.Z, Math.Max(Math.Max(origin.Z, 1u) - 1u, (uint)this.Target.Position.Z));
                        bool flag6 = flag4;
                        if (flag6)
                        {
                            result = new GridPoint(origin.X, 0u, val);
                        }
                        else
                        {
                            result = new GridPoint(origin.X - 1u, 0u, val);
                        }
                    }
                    else
                    {
                        uint val2 = Math.Min(origin.Z + Chunk.ChunkSize.Z, Math.Max(Math.Max(origin.Z, 1u) - 1u, (uint)this.Target.Position.Z));
                        bool flag7 = flag4;
                        if (flag7)
                        {
                            result = new GridPoint(origin.X + Chunk.ChunkSize.X - 1u, 0u, val2);
                        }
                        else
                        {
                            result = new GridPoint(origin.X + Chunk.ChunkSize.X, 0u, val2);
                        }
                    }
                }
                else
                {
                    bool flag8 = this.PathCells[this.PathCells.Count - 1].Z < currentChunk.Z;
                    if (flag8)
                    {
                        uint val3 = Math.Min(origin.X + Chunk.ChunkSize.X, Math.Max(Math.Max(origin.X, 1u) - 1u, (uint)this.Target.Position.X));
                        bool flag9 = flag4;
                        if (flag9)
                        {
                            result = new GridPoint(val3, 0u, origin.Z);
                        }
                        else
                        {
                            result = new GridPoint(val3, 0u, origin.Z - 1u);
                        }
                    }
                    else
                    {
                        uint val4 = Math.Min(origin.X + Chunk.ChunkSize.X, Math.Max(Math.Max(origin.X, 1u) - 1u, (uint)this.Target.Position.X));
                        bool flag10 = flag4;
                        if (flag10)
                        {
                            result = new GridPoint(val4, 0u, origin.Z + Chunk.ChunkSize.Z - 1u);
                        }
                        else
                        {
                            result = new GridPoint(val4, 0u, origin.Z + Chunk.ChunkSize.Z);
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Judges the step from node.Parent to node. Entering another chunk is allowed only onto the
    /// target's X-Z column, and a three-axis diagonal is always rejected. A two-axis diagonal is
    /// rejected when either of its two corner blocks has a tile with ShowGrid set. A node with no
    /// parent, or a single-axis step, is not blocked.
    /// </summary>
    internal virtual bool IsBlocked(PathfindingService.PathNode node, GridPoint target)
    {
        if (node.Parent == null)
        {
            return false;
        }
        GridPoint position = node.Position;
        GridPoint parentPosition = node.Parent.Position;
        bool flag = WorldManager.GetChunkIndex(position.ToVector3()) != WorldManager.GetChunkIndex(parentPosition.ToVector3());
        if (flag)
        {
            if (node.Position.X != target.X || node.Position.Z != target.Z)
            {
                return true;
            }
        }
        if (node.Position.X == node.Parent.Position.X)
        {
            if (node.Position.Y == node.Parent.Position.Y || node.Position.Z == node.Parent.Position.Z)
            {
                return false;
            }
            return TileTable.Tiles[(int)(byte)WorldManager.GetBlock(node.Position.X, node.Position.Y, node.Parent.Position.Z).Type].ShowGrid || TileTable.Tiles[(int)(byte)WorldManager.GetBlock(node.Position.X, node.Parent.Position.Y, node.Position.Z).Type].ShowGrid;
        }
        if (node.Position.Y == node.Parent.Position.Y)
        {
            if (node.Position.Z == node.Parent.Position.Z)
            {
                return false;
            }
            return TileTable.Tiles[(int)(byte)WorldManager.GetBlock(node.Parent.Position.X, node.Position.Y, node.Position.Z).Type].ShowGrid || TileTable.Tiles[(int)(byte)WorldManager.GetBlock(node.Position.X, node.Position.Y, node.Parent.Position.Z).Type].ShowGrid;
        }
        // X and Y both differ here: any Z change makes a three-axis step, which is rejected;
        // otherwise the two X-Y corner blocks are tested.
        return node.Position.Z != node.Parent.Position.Z || (TileTable.Tiles[(int)(byte)WorldManager.GetBlock(node.Parent.Position.X, node.Position.Y, node.Position.Z).Type].ShowGrid || TileTable.Tiles[(int)(byte)WorldManager.GetBlock(node.Position.X, node.Parent.Position.Y, node.Position.Z).Type].ShowGrid);
    }

    internal virtual bool IsPassable(PathfindingService.PathNode node)
    {
        return true;
    }

    /// <summary>
    /// Returns the closest player that is not a spectator, paused, eliminated or dying and stands
    /// in a loaded position, or null when none qualifies. Only a strictly smaller distance replaces
    /// the best, so on a tie the player met first is kept.
    /// </summary>
    internal PlayerCharacter FindNearestTarget()
    {
        float num = 3.40282347E+38f;
        PlayerCharacter nearest = null;
        foreach (PlayerCharacter player in GameContext.Session.Players.Values)
        {
            bool flag = player.Team != Team.XYZ_Spectator && !player.IsPaused && !player.IsEliminated;
            if (flag)
            {
                bool flag2 = WorldManager.IsPositionLoaded((uint)player.Position.X, (uint)player.Position.Y, (uint)player.Position.Z);
                if (flag2)
                {
                    bool flag3 = !player.IsDeadState && !WeaponModel.IsDeathState(player.Animator.GetMotionState());
                    if (flag3)
                    {
                        // Squared length ranks distances the same way as length and avoids the
                        // square root.
                        float num2 = (this.Position - player.Position).LengthSquared();
                        bool flag4 = num2 < num;
                        if (flag4)
                        {
                            num = num2;
                            nearest = player;
                        }
                    }
                }
            }
        }
        return nearest;
    }

    internal override void Deactivate(GameTime gameTime)
    {
        base.Deactivate(gameTime);
        // ReportCell is virtual; by default it plays a debris sound at the walker's position
        // through the local player's batcher.
        this.ReportCell();
    }

    internal virtual void ReportCell()
    {
        GameContext.Session.GetLocalPlayer().Batcher.PlayDebrisSound(this.Position);
    }
}
