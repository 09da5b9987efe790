/*
 * Stores one chunk's blocks in a flat array in x-major, then z, then y order, so index = x*XStride
 * + z*ChunkSize.Y + y. Chunks are recycled through a static pool that is filled with 550 instances
 * at type load. Rent hands out the next unused instance and places it in the world grid, and
 * ResetAll frees every instance at once. Block and light writes try to take BlockLock without
 * waiting; if it is busy, they queue the change, which FlushPending replays later, and
 * non-single-mode reads lay queued blocks over the array. On live chunks, writes that change
 * transparency or tint are also recorded per index, and ProcessUpdates later turns those records
 * into sky-light and coloured-light updates through LightSolver.
 */
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed class Chunk
{
    /// <summary>
    /// Block dimensions of a chunk. X and Z stay 16, and only Y can be changed by Resize.
    /// </summary>
    internal static BlockOffset ChunkSize;
    /// <summary>
    /// Highest valid local coordinate on each axis, which is one less than ChunkSize.
    /// </summary>
    internal static BlockOffset MaxLocal;
    /// <summary>
    /// Pool entries before indexPoolUsed are rented, and entries from indexPoolUsed on are free.
    /// </summary>
    private static readonly List<Chunk> pool;
    /// <summary>
    /// Rent increments this counter. Only ResetAll and ClearPool move it back to zero; no single
    /// chunk is ever returned to the pool.
    /// </summary>
    private static int indexPoolUsed;
    /// <summary>
    /// The constructor gives each buffer list one null slot. Disposal sets slots back to null
    /// instead of removing them, so each list keeps its length.
    /// </summary>
    internal readonly List<VertexBuffer> OpaqueVertexBuffers = new List<VertexBuffer>(1);
    internal readonly List<IndexBuffer> OpaqueIndexBuffers = new List<IndexBuffer>(1);
    internal readonly List<VertexBuffer> TransparentVertexBuffers = new List<VertexBuffer>(1);
    internal readonly List<IndexBuffer> TransparentIndexBuffers = new List<IndexBuffer>(1);
    /// <summary>
    /// Held while Blocks is written. A writer that cannot take it at once queues its change in
    /// SetBlockPendingInfo.
    /// </summary>
    internal object BlockLock = new object();
    internal bool IsLoaded;
    internal bool HasLightChanges;
    internal bool HasPendingRelight;
    /// <summary>
    /// Changes queued while BlockLock was busy. The list itself is the lock object for every access
    /// to it.
    /// </summary>
    private readonly List<PendingChange> SetBlockPendingInfo = new List<PendingChange>(25);
    /// <summary>
    /// Keyed by flat block index. Only the first tracked change per index is stored, so Previous is
    /// the state before that first change.
    /// </summary>
    private readonly Dictionary<long, PendingUpdate> SetBlockPendingInfoFaceOnly = new Dictionary<long, PendingUpdate>(100);
    /// <summary>
    /// Sized from ChunkSize when the instance is created. The static constructor assigns ChunkSize
    /// before it creates pooled chunks, so at 16×128×16 each array has 32768 entries.
    /// </summary>
    internal BlockState[] Blocks = new BlockState[ChunkSize.X * ChunkSize.Z * ChunkSize.Y];
    /// <summary>
    /// Distance in Blocks between neighbouring x columns, equal to ChunkSize.Z*ChunkSize.Y. That is
    /// 16*128 = 2048 (0x800) at start.
    /// </summary>
    internal static int XStride;
    /// <summary>
    /// World block coordinate of local (0,0,0), computed as Position times ChunkSize.
    /// </summary>
    internal GridPoint Origin;
    internal GridPoint Position;
    /// <summary>
    /// Highest non-air block. It stays (0,0,0) when none is found.
    /// </summary>
    internal BlockOffset HighestBlock;
    /// <summary>
    /// Lowest rendered or water block. A Y equal to ChunkSize.Y means no such block.
    /// </summary>
    internal BlockOffset LowestBlock;
    /// <summary>
    /// Neighbour links read by GetBlockWithNeighbors. A null link makes those reads return
    /// BlockState.Lit.
    /// </summary>
    internal Chunk NeighborNorth;
    internal Chunk NeighborNorthEast;
    internal Chunk NeighborEast;
    internal Chunk NeighborSouthEast;
    internal Chunk NeighborSouth;
    internal Chunk NeighborSouthWest;
    internal Chunk NeighborWest;
    internal Chunk NeighborNorthWest;
    internal ChunkState State;
    internal object VertexLock = new object();
    internal object TransparentLock = new object();
    internal int ChangeCount;
    private BoundingBox singleChunkBox;
    internal bool NeedsRebuild = true;
    /// <summary>
    /// Largest count seen in SetBlockPendingInfoFaceOnly. It starts at 100 and only grows.
    /// </summary>
    private static int mdContainsMaximo;

    /// <summary>
    /// Sets the starting size to 16×128×16 with stride 2048, then builds all 550 pooled chunks
    /// before any chunk can be rented.
    /// </summary>
    static Chunk()
    {
        ChunkSize = new BlockOffset(0x10, 0x80, 0x10);
        MaxLocal = new BlockOffset(15, 0x7f, 15);
        pool = new List<Chunk>(550);
        XStride = 0x800;
        mdContainsMaximo = 100;
        for (int i = 0; i < 550; i++)
        {
            pool.Add(new Chunk());
        }
        indexPoolUsed = 0;
    }

    /// <summary>
    /// Gives each of the four buffer lists its null slot 0 from the start.
    /// </summary>
    private Chunk()
    {
        this.OpaqueVertexBuffers.Add(null);
        this.OpaqueIndexBuffers.Add(null);
        this.TransparentVertexBuffers.Add(null);
        this.TransparentIndexBuffers.Add(null);
    }

    /// <summary>
    /// Takes the next free pooled chunk, adding one new chunk when all are rented. Initialize does
    /// not clear Blocks, so the rented chunk holds whatever its array last contained.
    /// </summary>
    public static Chunk Rent(GridPoint position)
    {
        if (indexPoolUsed >= pool.Count)
        {
            pool.Add(new Chunk());
        }
        Chunk chunk = pool[indexPoolUsed++];
        chunk.Initialize(position);
        return chunk;
    }

    /// <summary>
    /// Drops every chunk and forces a collection. Rent then creates new chunks one at a time,
    /// because pool.Count is 0.
    /// </summary>
    internal static void ClearPool()
    {
        pool.Clear();
        indexPoolUsed = 0;
        System.GC.Collect();
    }

    /// <summary>
    /// Resets every pooled chunk, rented or free, and marks all of them free again. The instances
    /// stay in the pool.
    /// </summary>
    public static void ResetAll()
    {
        foreach (Chunk chunk in pool)
        {
            chunk.Reset();
        }
        indexPoolUsed = 0;
    }

    /// <summary>
    /// Clears only the light and colour channels of each block and leaves Type as it is. Buffers
    /// are disposed under VertexLock and TransparentLock respectively.
    /// </summary>
    private void Reset()
    {
        for (int v = 0; v < this.Blocks.Length; v++)
        {
            this.Blocks[v].Blue = 0;
            this.Blocks[v].Green = 0;
            this.Blocks[v].Light = this.Blocks[v].Red = 0;
        }
        lock (this.VertexLock)
        {
            DisposeVertexBuffers(this.OpaqueVertexBuffers);
            DisposeIndexBuffers(this.OpaqueIndexBuffers);
        }
        lock (this.TransparentLock)
        {
            DisposeVertexBuffers(this.TransparentVertexBuffers);
            DisposeIndexBuffers(this.TransparentIndexBuffers);
        }
        this.NeighborNorthWest = null;
        // Together with the previous line, this clears all eight neighbour links.
        this.NeighborNorth = this.NeighborNorthEast = this.NeighborEast = this.NeighborSouthEast = this.NeighborSouth = this.NeighborSouthWest = this.NeighborWest = null;
        this.NeedsRebuild = true;
        this.HasLightChanges = false;
        this.HasPendingRelight = false;
        this.State = ChunkState.Unloaded;
        this.ChangeCount = 0;
        // Emptying both queues keeps changes from the chunk's earlier use from being replayed or
        // processed after it is rented again.
        this.SetBlockPendingInfoFaceOnly.Clear();
        lock (this.SetBlockPendingInfo)
        {
            this.SetBlockPendingInfo.Clear();
        }
    }

    /// <summary>
    /// Changes the height of every pooled chunk. Free chunks get a fresh empty array, and rented
    /// chunks keep their columns through ResizeBlocks. For example, a height of 255 gives
    /// MaxLocal.Y 254 and XStride 16*255 = 4080.
    /// </summary>
    internal static void Resize(byte verticalBlockWhole)
    {
        ((ChunkRenderer)GameContext.Session.Hud).StopWorker();
        // Only the height changes; X and Z keep their values.
        ChunkSize = new BlockOffset(ChunkSize.X, verticalBlockWhole, ChunkSize.Z);
        MaxLocal = new BlockOffset((byte)(ChunkSize.X - 1), (byte)(ChunkSize.Y - 1), (byte)(ChunkSize.Z - 1));
        XStride = ChunkSize.Z * ChunkSize.Y;
        for (int i = 0; i < pool.Count; i++)
        {
            // Bounds use the new ChunkSize.Y, so each cached box matches the new height.
            pool[i].UpdateBounds();
            if (i >= indexPoolUsed)
            {
                pool[i].Blocks = new BlockState[ChunkSize.X * ChunkSize.Z * ChunkSize.Y];
            }
            else
            {
                pool[i].ResizeBlocks(verticalBlockWhole);
            }
            // A forced collection runs once per pooled chunk, so a full pool of 550 runs it 550
            // times.
            System.GC.Collect();
        }
        ((ChunkRenderer)GameContext.Session.Hud).StartWorker();
    }

    /// <summary>
    /// Caches the box from Origin to Origin+ChunkSize for GetBounds. It must run again whenever
    /// Origin or ChunkSize changes, which Initialize and Resize do.
    /// </summary>
    private void UpdateBounds()
    {
        this.singleChunkBox = new BoundingBox(new Vector3((float)this.Origin.X, (float)this.Origin.Y, (float)this.Origin.Z), new Vector3((float)(this.Origin.X + ChunkSize.X), (float)(this.Origin.Y + ChunkSize.Y), (float)(this.Origin.Z + ChunkSize.Z)));
    }

    /// <summary>
    /// Copies each x/z column into the new layout. The old height is inferred: 255 when the new
    /// height is 128, and 128 otherwise. Growing to 255 reads column (1,2) from 1*2048+2*128 = 2304
    /// and writes it at 1*4080+2*255 = 4590; y 0 to 127 are copied and y 128 to 254 become Empty.
    /// Shrinking to 128 drops every layer above 127.
    /// </summary>
    private void ResizeBlocks(byte newBlocks)
    {
        BlockState[] blockArray = new BlockState[ChunkSize.X * ChunkSize.Z * ChunkSize.Y];
        int oldHeight = (newBlocks == 0x80) ? 0xff : 0x80;
        int oldStride = ChunkSize.Z * oldHeight;
        for (int x = 0; x < ChunkSize.X; x++)
        {
            for (int z = 0; z < ChunkSize.Z; z++)
            {
                int target = (x * XStride) + (z * ChunkSize.Y);
                int source = (x * oldStride) + (z * oldHeight);
                for (int i = 0; i < ChunkSize.Y; i++)
                {
                    if (i >= 0x80)
                    {
                        blockArray[target + i] = BlockState.Empty;
                    }
                    else
                    {
                        blockArray[target + i] = this.Blocks[source + i];
                    }
                }
            }
        }
        this.Blocks = blockArray;
        // After the copy, the extents are rescanned, the state becomes Generating and sky light is
        // seeded again.
        this.UpdateExtents();
        this.State = ChunkState.Generating;
        LightSolver.SeedSkyLight(this);
    }

    /// <summary>
    /// Places the chunk at a grid position. It replaces any chunk registered in world cell (x,z)
    /// with this one, clears the neighbour links and computes Origin; position (3,0,5) gives Origin
    /// (48,0,80).
    /// </summary>
    private void Initialize(GridPoint position)
    {
        this.Position = position;
        // These sentinels let TrackExtents' comparisons take the first block it sees.
        this.HighestBlock = new BlockOffset(0, 0, 0);
        this.LowestBlock = new BlockOffset(0, ChunkSize.Y, 0);
        this.NeighborSouthWest = null;
        this.NeighborNorth = this.NeighborSouth = this.NeighborEast = this.NeighborWest = this.NeighborNorthEast = this.NeighborNorthWest = this.NeighborSouthEast = null;
        WorldManager.World.RemoveCell(position.X, position.Z);
        WorldManager.World.SetCell(position.X, position.Z, this);
        this.Origin = new GridPoint(position.X * ChunkSize.X, position.Y * ChunkSize.Y, position.Z * ChunkSize.Z);
        this.ChangeCount = 0;
        this.UpdateBounds();
    }

    /// <summary>
    /// Writes one block at local coordinates. The extents are updated first, outside any lock. Then
    /// a tint is chosen. With team colours, layer 0 and every type other than XYZ_SolidColorGC get
    /// white, XYZ_SolidColorGC above layer 0 takes the local player's selected palette colour, and
    /// light is zeroed. Without team colours, the tile's own tint is used.
    /// </summary>
    internal void SetBlockNow(byte x, byte y, byte z, BlockState gb)
    {
        this.TrackExtents(gb, x, y, z);
        if (GameContext.Session.UseTeamColors)
        {
            if (y == 0 || gb.Type != BlockType.XYZ_SolidColorGC)
            {
                gb.SetTint(Color.White);
            }
            else
            {
                gb.SetTint(GameContext.Session.Palette[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()]);
            }
            gb.Light = 0;
        }
        else
        {
            gb.SetTint(TileTable.Tiles[(byte)gb.Type].Tint);
        }
        if (Monitor.TryEnter(this.BlockLock))
        {
            try
            {
                // For example, (x=1,y=10,z=2) at height 128 gives 1*2048+2*128+10 = 2314.
                int num = (x * XStride) + (z * ChunkSize.Y) + y;
                // Face changes are tracked only in live states. Chunks that are Generating,
                // Lighting or Unloaded are written without a record.
                if (this.State != ChunkState.Generating && this.State != ChunkState.Lighting && this.State != ChunkState.Unloaded)
                {
                    this.State = ChunkState.BlocksChanged;
                    BlockState block = this.Blocks[num];
                    // A record is added when transparency flips or the old tint differs from the
                    // new type's default tint, and only if the index has no record yet.
                    if ((TileTable.Tiles[(byte)block.Type].IsTransparent != TileTable.Tiles[(byte)gb.Type].IsTransparent || block.GetTint() != TileTable.Tiles[(byte)gb.Type].Tint) && !this.SetBlockPendingInfoFaceOnly.ContainsKey((long)num))
                    {
                        PendingUpdate info = new PendingUpdate();
                        info.Local = new GridPoint(x, y, z);
                        info.Previous = block;
                        this.SetBlockPendingInfoFaceOnly.Add((long)num, info);
                        mdContainsMaximo = Math.Max(mdContainsMaximo, this.SetBlockPendingInfoFaceOnly.Values.Count);
                    }
                }
                // The array write happens in every state, whether or not a record was made.
                this.Blocks[num] = gb;
            }
            finally
            {
                Monitor.Exit(this.BlockLock);
            }
        }
        else
        {
            // On this queued path, the state change and the face tracking are both left for
            // FlushPending. Replaying calls SetBlockNow again, which repeats the tint and extent
            // work on the already-tinted block.
            lock (this.SetBlockPendingInfo)
            {
                PendingChange item = new PendingChange();
                item.X = x;
                item.Y = y;
                item.Z = z;
                item.Block = new BlockState?(gb);
                item.Light = 0;
                this.SetBlockPendingInfo.Add(item);
            }
        }
    }

    /// <summary>
    /// Replaces the whole flags byte, but only when its low 4 bits differ from newID. Current 0x25
    /// and newID 0x35 differ only above bit 3, so nothing is written. The comparison reads the
    /// array without BlockLock, and a null Block in the queued entry marks it as light-only.
    /// </summary>
    internal void SetLightLevel(byte x, byte y, byte z, byte newID)
    {
        byte current = this.Blocks[(x * XStride) + (z * ChunkSize.Y) + y].flags;
        if (((current ^ newID) & 15) != 0)
        {
            if (Monitor.TryEnter(this.BlockLock))
            {
                try
                {
                    this.Blocks[(x * XStride) + (z * ChunkSize.Y) + y].flags = newID;
                }
                finally
                {
                    Monitor.Exit(this.BlockLock);
                }
                // State is set only on the direct-write path, after the lock is released.
                this.State = ChunkState.LightChanged;
                return;
            }
            lock (this.SetBlockPendingInfo)
            {
                PendingChange item = new PendingChange();
                item.X = x;
                item.Y = y;
                item.Z = z;
                item.Block = null;
                item.Light = newID;
                this.SetBlockPendingInfo.Add(item);
            }
        }
    }

    /// <summary>
    /// Replays a snapshot of the queue in order under the list lock. Monitor locks are re-entrant,
    /// so SetBlockNow and SetLightLevel can lock the list again on the same thread. An entry that
    /// finds BlockLock still busy is appended again, and RemoveRange removes only the snapshot's
    /// count from the front, so re-queued entries remain for the next flush.
    /// </summary>
    internal void FlushPending()
    {
        lock (this.SetBlockPendingInfo)
        {
            PendingChange[] changes = this.SetBlockPendingInfo.ToArray();
            foreach (PendingChange change in changes)
            {
                if (!change.Block.HasValue)
                {
                    this.SetLightLevel(change.X, change.Y, change.Z, change.Light);
                }
                else
                {
                    this.SetBlockNow(change.X, change.Y, change.Z, change.Block.Value);
                }
            }
            this.SetBlockPendingInfo.RemoveRange(0, changes.Length);
        }
    }

    /// <summary>
    /// Returns the box cached by UpdateBounds.
    /// </summary>
    internal BoundingBox GetBounds()
    {
        return this.singleChunkBox;
    }

    /// <summary>
    /// Only upper bounds are checked, because byte coordinates cannot be negative.
    /// </summary>
    internal bool IsOutside(byte x, byte y, byte z)
    {
        return x >= ChunkSize.X || y >= ChunkSize.Y || z >= ChunkSize.Z;
    }

    /// <summary>
    /// No bounds check is made, so coordinates must lie inside the chunk. A z of 16 lands in column
    /// x+1 at z 0 instead of failing.
    /// </summary>
    internal BlockState GetLocalBlock(byte x, byte y, byte z, bool SingleMode)
    {
        return this.GetBlockByIndex((x * XStride) + (z * ChunkSize.Y) + y, SingleMode);
    }

    /// <summary>
    /// When SingleMode is false, the queue is scanned linearly and any queued block for this index
    /// replaces the array value. The last matching entry wins, and light-only entries are ignored.
    /// </summary>
    internal BlockState GetBlockByIndex(long index, bool SingleMode)
    {
        BlockState block = this.Blocks[index];
        if (!SingleMode)
        {
            lock (this.SetBlockPendingInfo)
            {
                foreach (PendingChange change in this.SetBlockPendingInfo)
                {
                    if (change.Block.HasValue && (change.X * XStride) + (change.Z * ChunkSize.Y) + change.Y == index)
                    {
                        block = change.Block.Value;
                    }
                }
            }
        }
        return block;
    }

    /// <summary>
    /// Y outside 0 to MaxLocal.Y returns BlockState.Lit. Outside the x/z range, each coordinate
    /// snaps to the opposite edge of one neighbour. Negative X selects the east-side links and X
    /// above 15 the west-side ones; negative Z selects south and Z above 15 north. For example,
    /// (-1,5,20) reads NeighborNorthEast at (15,5,0). Any distance past the edge reads that same
    /// edge column, and a missing link returns BlockState.Lit.
    /// </summary>
    internal BlockState GetBlockWithNeighbors(int X, int Y, int Z, bool SingleMode)
    {
        if ((Y < 0) || (Y > MaxLocal.Y))
        {
            return BlockState.Lit;
        }
        if ((X >= 0) && (Z >= 0) && (X < ChunkSize.X) && (Z < ChunkSize.Z))
        {
            return this.GetLocalBlock((byte)X, (byte)Y, (byte)Z, SingleMode);
        }
        int num = X;
        int num2 = Z;
        Chunk chunk3 = null;
        if (X < 0)
        {
            num = MaxLocal.X;
        }
        else if (X > 15)
        {
            num = 0;
        }
        if (Z < 0)
        {
            num2 = MaxLocal.Z;
        }
        else if (Z > 15)
        {
            num2 = 0;
        }
        // A coordinate counts as wrapped only when num differs from X, so an in-range 0 or 15 is
        // not taken as a crossing.
        if ((num != X) && (num == 0))
        {
            if ((num2 != Z) && (num2 == 0))
            {
                chunk3 = this.NeighborNorthWest;
            }
            else if ((num2 != Z) && (num2 == 15))
            {
                chunk3 = this.NeighborSouthWest;
            }
            else
            {
                chunk3 = this.NeighborWest;
            }
        }
        else if ((num != X) && (num == 15))
        {
            if ((num2 != Z) && (num2 == 0))
            {
                chunk3 = this.NeighborNorthEast;
            }
            else if ((num2 != Z) && (num2 == 15))
            {
                chunk3 = this.NeighborSouthEast;
            }
            else
            {
                chunk3 = this.NeighborEast;
            }
        }
        else if ((num2 != Z) && (num2 == 0))
        {
            chunk3 = this.NeighborNorth;
        }
        else if ((num2 != Z) && (num2 == 15))
        {
            chunk3 = this.NeighborSouth;
        }
        if (chunk3 == null)
        {
            return BlockState.Lit;
        }
        return chunk3.GetLocalBlock((byte)num, (byte)Y, (byte)num2, SingleMode);
    }

    /// <summary>
    /// Maps one of eight direction values to its link. Any other value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal Chunk GetNeighbor(BlastFlags direction)
    {
        switch (direction)
        {
            case BlastFlags.North:
                return this.NeighborNorth;
            case BlastFlags.South:
                return this.NeighborSouth;
            case BlastFlags.East:
                return this.NeighborEast;
            case BlastFlags.West:
                return this.NeighborWest;
            case BlastFlags.SouthEast:
                return this.NeighborSouthEast;
            case BlastFlags.SouthWest:
                return this.NeighborSouthWest;
            case BlastFlags.NorthEast:
                return this.NeighborNorthEast;
            case BlastFlags.NorthWest:
                return this.NeighborNorthWest;
        }
        throw new ArgumentOutOfRangeException("direction");
    }

    public override string ToString()
    {
        return ResourceStrings.ResolveString(474068512) + this.Position;
    }

    /// <summary>
    /// Rescans the whole array. LowestBlock goes upward by y and takes the first layer holding a
    /// rendered or water block. HighestBlock goes downward and takes the first non-air block.
    /// Within a layer, the stored x and z are those of the first hit in x-then-z order, and if
    /// nothing is found the sentinels from the top of the method remain.
    /// </summary>
    internal void UpdateExtents()
    {
        this.HighestBlock = new BlockOffset(0, 0, 0);
        this.LowestBlock = new BlockOffset(0, ChunkSize.Y, 0);
        bool flag = false;
        for (byte i = 0; (i < ChunkSize.Y) && !flag; i++)
        {
            for (byte j = 0; (j < ChunkSize.X) && !flag; j++)
            {
                // Start of the row at this x and y. Adding z*ChunkSize.Y walks along z.
                int num = (j * XStride) + i;
                for (byte num2 = 0; num2 < ChunkSize.Z; num2++)
                {
                    BlockType type = this.Blocks[num + (num2 * ChunkSize.Y)].Type;
                    if (type == BlockType.XYZ_Water || TileTable.Tiles[(byte)type].IsRendered)
                    {
                        this.LowestBlock = new BlockOffset(j, i, num2);
                        flag = true;
                        break;
                    }
                }
            }
        }
        flag = false;
        for (int k = ChunkSize.Y - 1; (k >= 0) && !flag; k--)
        {
            for (byte m = 0; (m < ChunkSize.X) && !flag; m++)
            {
                int num5 = (m * XStride) + k;
                for (byte n = 0; n < ChunkSize.Z; n++)
                {
                    BlockType type2 = this.Blocks[num5 + (n * ChunkSize.Y)].Type;
                    if (!TileTable.Tiles[(byte)type2].IsAir)
                    {
                        this.HighestBlock = new BlockOffset(m, (byte)k, n);
                        flag = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only lowers LowestBlock or raises HighestBlock, so removing blocks never tightens the
    /// extents; only UpdateExtents does. For example, with LowestBlock.Y 40, water placed at y 12
    /// moves it to (x,12,z).
    /// </summary>
    internal void TrackExtents(BlockState gb, byte x, byte y, byte z)
    {
        if (gb.Type == BlockType.XYZ_Water && this.LowestBlock.Y > y)
        {
            this.LowestBlock = new BlockOffset(x, y, z);
        }
        if (TileTable.Tiles[(byte)gb.Type].IsRendered && this.LowestBlock.Y > y)
        {
            this.LowestBlock = new BlockOffset(x, y, z);
        }
        if (!TileTable.Tiles[(byte)gb.Type].IsAir && this.HighestBlock.Y < y)
        {
            this.HighestBlock = new BlockOffset(x, y, z);
        }
    }

    /// <summary>
    /// Inverts the flat index. Index 2314 at height 128 gives x 2314/2048 = 1, y 2314%128 = 10 and
    /// z (2314/128)%16 = 2, each added to Origin.
    /// </summary>
    internal GridPoint ToWorldPosition(int index)
    {
        int x = (int)this.Origin.X + index / XStride;
        return new GridPoint((uint)x, this.Origin.Y + (uint)(index % ChunkSize.Y), (uint)(this.Origin.Z + index / ChunkSize.Y % ChunkSize.Z));
    }

    /// <summary>
    /// Moves every column by one layer. Direction 1 shifts up, dropping the top block and putting
    /// stone at y 0. Any other value shifts down, dropping y 0 and putting Empty on top. Extents
    /// and light are left unchanged.
    /// </summary>
    internal void ShiftBlocks(int direction)
    {
        for (byte i = 0; i < ChunkSize.X; i++)
        {
            for (byte j = 0; j < ChunkSize.Z; j++)
            {
                int num = (i * XStride) + (j * ChunkSize.Y);
                if (direction == 1)
                {
                    // Copying from the top down moves each block before it is overwritten. Copying
                    // from the bottom up would fill the whole column with the y 0 block.
                    for (int num2 = ChunkSize.Y - 2; num2 >= 0; num2--)
                    {
                        this.Blocks[num + num2 + 1] = this.Blocks[num + num2];
                    }
                    this.Blocks[num] = new BlockState(BlockType.XYZ_Stone);
                }
                else
                {
                    for (int num3 = 1; num3 < ChunkSize.Y; num3++)
                    {
                        this.Blocks[num + num3 - 1] = this.Blocks[num + num3];
                    }
                    this.Blocks[num + ChunkSize.Y - 1] = BlockState.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Scans down from HighestBlock.Y using queue-aware reads. It stops above y 0, so 0 is returned
    /// both for ground at 0 and for no solid block.
    /// </summary>
    internal uint GetTopSolidY(byte x, byte z)
    {
        for (byte y = this.HighestBlock.Y; y > 0; y--)
        {
            if (TileTable.Tiles[(byte)this.GetLocalBlock(x, y, z, false).Type].IsSolid)
            {
                return y;
            }
        }
        return 0;
    }

    /// <summary>
    /// Scans up from y 0, returning ChunkSize.Y when the column holds no solid block.
    /// </summary>
    internal uint GetBottomSolidY(byte x, byte z)
    {
        for (byte i = 0; i < ChunkSize.Y; i++)
        {
            if (TileTable.Tiles[(byte)this.GetLocalBlock(x, i, z, false).Type].IsSolid)
            {
                return i;
            }
        }
        return ChunkSize.Y;
    }

    /// <summary>
    /// Disposes each non-null buffer and nulls its slot. A second call finds only nulls and does
    /// nothing.
    /// </summary>
    internal static void DisposeVertexBuffers(List<VertexBuffer> buff)
    {
        for (int i = 0; i < buff.Count; i++)
        {
            if (buff[i] != null)
            {
                buff[i].Dispose();
                buff[i] = null;
            }
        }
    }

    internal static void DisposeIndexBuffers(List<IndexBuffer> index)
    {
        for (int i = 0; i < index.Count; i++)
        {
            if (index[i] != null)
            {
                index[i].Dispose();
                index[i] = null;
            }
        }
    }

    /// <summary>
    /// Inclusive overlap test in world coordinates against the box from Origin to Origin+ChunkSize.
    /// A region whose Min.X equals Origin.X+16 still counts as touching.
    /// </summary>
    internal bool Intersects(LightSolver.DirtyRegion region)
    {
        if (region.Max.X < this.Origin.X || region.Max.Y < this.Origin.Y || region.Max.Z < this.Origin.Z)
        {
            return false;
        }
        return region.Min.X <= this.Origin.X + ChunkSize.X && region.Min.Y <= this.Origin.Y + ChunkSize.Y && region.Min.Z <= this.Origin.Z + ChunkSize.Z;
    }

    /// <summary>
    /// For each record, compares the recorded previous block with the current queue-aware block,
    /// then writes the current block back and clears all records. Going from opaque to transparent
    /// under full sky light (16) lights the column downward. Going from transparent to lit opaque
    /// removes light below. A previous coloured block whose transparency or tint changed darkens
    /// coloured light in its six neighbours.
    /// </summary>
    internal void ProcessUpdates()
    {
        lock (this.SetBlockPendingInfoFaceOnly)
        {
            foreach (KeyValuePair<long, PendingUpdate> entry in this.SetBlockPendingInfoFaceOnly)
            {
                PendingUpdate update = entry.Value;
                BlockState previous = update.Previous;
                BlockState current = this.GetBlockByIndex(entry.Key, false);
                GridPoint world = new GridPoint(this.Origin.X + update.Local.X, this.Origin.Y + update.Local.Y, this.Origin.Z + update.Local.Z);
                // Start index of this x/z column, so column + y addresses any layer.
                long column = update.Local.X * XStride + update.Local.Z * ChunkSize.Y;
                if (!TileTable.Tiles[(byte)previous.Type].IsTransparent && TileTable.Tiles[(byte)current.Type].IsTransparent && this.GetBlockWithNeighbors((int)update.Local.X, (int)update.Local.Y + 1, (int)update.Local.Z, false).Light == 16)
                {
                    int y = (int)update.Local.Y;
                    current.Light = 16;
                    // The changed cell is always lit, and the loop stops at the next opaque cell
                    // below. Opening y 60 with air from 59 down to 41 and stone at 40 sets cells
                    // 60 to 41 to 16.
                    while (y >= 0)
                    {
                        if (!TileTable.Tiles[(byte)this.Blocks[column + y].Type].IsTransparent && y != update.Local.Y)
                        {
                            break;
                        }
                        this.Blocks[column + y].Light = 16;
                        LightSolver.ExpandDirtyBounds(new GridPoint(world.X, (uint)y, world.Z));
                        y--;
                    }
                    LightSolver.RecordDirtyRegion();
                    this.State = ChunkState.SkyLightChanged;
                }
                else if (TileTable.Tiles[(byte)previous.Type].IsTransparent && !TileTable.Tiles[(byte)current.Type].IsTransparent && previous.Light > 0)
                {
                    // Each lit cell below is darkened in its four horizontal neighbours, then
                    // zeroed. The loop stops at the first cell already at 0.
                    for (int y = (int)update.Local.Y - 1; y >= 0; y--)
                    {
                        if (this.Blocks[column + y].Light == 0)
                        {
                            break;
                        }
                        LightSolver.DarkenLight(new GridPoint(world.X + 1u, (uint)y, world.Z), this.Blocks[column + y].Light);
                        LightSolver.DarkenLight(new GridPoint(world.X - 1u, (uint)y, world.Z), this.Blocks[column + y].Light);
                        LightSolver.DarkenLight(new GridPoint(world.X, (uint)y, world.Z + 1u), this.Blocks[column + y].Light);
                        LightSolver.DarkenLight(new GridPoint(world.X, (uint)y, world.Z - 1u), this.Blocks[column + y].Light);
                        this.Blocks[column + y].Light = 0;
                    }
                    current.Light = 0;
                    LightSolver.RecordDirtyRegion();
                }
                // Resets the dirty bounds to this cell before the coloured-light step, which is
                // recorded at the end.
                LightSolver.DirtyMin = LightSolver.DirtyMax = world;
                if (previous.Red > 1 || previous.Green > 1 || previous.Blue > 1)
                {
                    if (TileTable.Tiles[(byte)previous.Type].IsTransparent != TileTable.Tiles[(byte)current.Type].IsTransparent || current.GetTint() != TileTable.Tiles[(byte)previous.Type].Tint)
                    {
                        // Strength is the largest channel, so Red 3, Green 7 and Blue 1 give 7.
                        int strength = Math.Max(previous.Red, Math.Max(previous.Green, previous.Blue));
                        LightSolver.DarkenColoredLight(new GridPoint(world.X + 1u, world.Y, world.Z), previous.GetTint(), strength);
                        LightSolver.DarkenColoredLight(new GridPoint(world.X - 1u, world.Y, world.Z), previous.GetTint(), strength);
                        LightSolver.DarkenColoredLight(new GridPoint(world.X, world.Y + 1u, world.Z), previous.GetTint(), strength);
                        LightSolver.DarkenColoredLight(new GridPoint(world.X, world.Y - 1u, world.Z), previous.GetTint(), strength);
                        LightSolver.DarkenColoredLight(new GridPoint(world.X, world.Y, world.Z + 1u), previous.GetTint(), strength);
                        LightSolver.DarkenColoredLight(new GridPoint(world.X, world.Y, world.Z - 1u), previous.GetTint(), strength);
                    }
                }
                LightSolver.RecordDirtyRegion();
                // Writes back the queue-aware block, including any Light value set above.
                this.Blocks[column + update.Local.Y] = current;
            }
            this.SetBlockPendingInfoFaceOnly.Clear();
        }
    }

    /// <summary>
    /// A null Block marks a light-only entry that carries Light; otherwise the entry replaces the
    /// whole block.
    /// </summary>
    private struct PendingChange
    {
        internal byte X;
        internal byte Y;
        internal byte Z;
        internal byte Light;
        internal BlockState? Block;
    }

    /// <summary>
    /// The block state before the first tracked change at this index, together with its local
    /// coordinates.
    /// </summary>
    private struct PendingUpdate
    {
        internal BlockState Previous;
        internal GridPoint Local;
    }
}
