/*
 * Keeps the loaded voxel world in static shared state and answers block and chunk queries against
 * it. A world coordinate is divided by Chunk.Size to get the chunk index looked up in Chunks, and
 * the remainder gives the offset inside that chunk. On top of this it indexes game-mode markers
 * (spawns, flags, capture pads, trebuchets, race power-ups) by scanning every chunk's blocks. It
 * derives map bounds, centre, spawn anchor and spawn axis from the loaded chunks, and timer
 * methods driven by a Stopwatch apply delayed block changes, respawn power-ups and spawn scheduled
 * effect entities. LoadMap resets chunks, picks the generator held in Partitioner, fills the
 * chunks, places mode markers and rebuilds the indexes; ResetState creates Chunks and the keyed
 * lists that this indexing adds to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System.Reflection;
using WeldaVo.Guncraft;

static partial class ChunkQueries
{
    /// <summary>
    /// Chunk map keyed by Chunks.ComputeKey(chunkX, chunkZ). Lookups cast it to
    /// KeyedChunkMap&lt;Chunk&gt; to call GetChunk. ResetState replaces it with a new instance.
    /// </summary>
    internal static ChunkCache Chunks;
    /// <summary>
    /// Spawn positions grouped by marker type. ResetState adds the four keys, so later code can
    /// call SpawnPoints[type].Add without a ContainsKey check; ClearCollections empties the lists
    /// but keeps the keys.
    /// </summary>
    internal static readonly Dictionary<BlockType, List<BlockPos>> SpawnPoints = new Dictionary<BlockType, List<BlockPos>>();
    /// <summary>
    /// One position per flag colour. Later flags of the same colour are removed from the world or
    /// ignored during the scans below.
    /// </summary>
    internal static readonly Dictionary<BlockType, BlockPos> FlagPoints = new Dictionary<BlockType, BlockPos>();
    /// <summary>
    /// Capture-pad cells keyed by the flag type (XYZ_RedFlag / XYZ_BlueFlag), not by the capture
    /// block type. RestoreSpecialBlocks maps each key back to the matching capture block.
    /// </summary>
    internal static readonly Dictionary<BlockType, List<BlockPos>> FlagCapturePoints = new Dictionary<BlockType, List<BlockPos>>();
    /// <summary>
    /// At most one trebuchet position per colour; the scans keep the first one found.
    /// </summary>
    internal static readonly Dictionary<BlockType, BlockPos> TrebuchetPoints = new Dictionary<BlockType, BlockPos>();
    /// <summary>
    /// Block states waiting to be written. Countdown is compared with the stopwatch's total elapsed
    /// seconds, so it is an absolute due time; a value of 0 keeps the entry pending without ever
    /// firing.
    /// </summary>
    internal static readonly Dictionary<BlockPos, TimedBlockChange> DelayedBlocks = new Dictionary<BlockPos, TimedBlockChange>();
    /// <summary>
    /// Per position, the source and variant that UpdateScheduledEffects uses when an effect at that
    /// position comes due.
    /// </summary>
    internal static readonly Dictionary<BlockPos, EffectSlot> EffectSlots = new Dictionary<BlockPos, EffectSlot>();
    /// <summary>
    /// Pairs of position and due time in stopwatch seconds. Every position queued here needs an
    /// entry in EffectSlots, because UpdateScheduledEffects reads it with the dictionary indexer.
    /// </summary>
    internal static readonly List<Tuple<BlockPos, float>> ScheduledEffects = new List<Tuple<BlockPos, float>>();
    internal static readonly Dictionary<BlockType, List<BlockPos>> SpecialBlocks = new Dictionary<BlockType, List<BlockPos>>();
    internal static readonly List<Tuple<BlockPos, CellData>> PendingCells = new List<Tuple<BlockPos, CellData>>();
    /// <summary>
    /// Race power-up positions. A value of 0 means the block is present and idle; a positive value
    /// is the stopwatch time at which the block is written back.
    /// </summary>
    internal static readonly Dictionary<BlockPos, float> RacePowerUpTimers = new Dictionary<BlockPos, float>();
    internal static readonly List<Tuple<List<BlockPos>, List<BlockPos>>> ScheduledRegions = new List<Tuple<List<BlockPos>, List<BlockPos>>>();
    internal static readonly List<Tuple<List<BlockPos>, List<BlockPos>>> CompletedRegions = new List<Tuple<List<BlockPos>, List<BlockPos>>>();
    /// <summary>
    /// Cleared by ClearCollections, and in LoadMap when the mode is MeteorSurvival.
    /// </summary>
    internal static List<BoundsRegion> BoundsRegions = new List<BoundsRegion>();
    /// <summary>
    /// Created with an initial capacity of 250 entries and cleared by ResetState.
    /// </summary>
    static readonly Dictionary<uint, ChunkBuffer> ChunkCache = new Dictionary<uint, ChunkBuffer>(250);
    internal static int RandomSeed = AppState.RandomSource.Next();
    internal static Vector4 AmbientColor = Color.White.ToVector4();
    internal static string MapName = string.Empty;
    /// <summary>
    /// Receives each newly created chunk through HandleMessage. LoadMap swaps it for a different
    /// generator depending on how the map is built.
    /// </summary>
    internal static IMessageHandler Partitioner = new LayeredStrataGenerator(2, 3, 4, 5);
    /// <summary>
    /// Set by RecalculateMapBounds. X and Z span the loaded chunks, and Y runs from 0 to the chunk
    /// height.
    /// </summary>
    internal static BoundingBox MapBounds;
    /// <summary>
    /// Midpoint of MapBounds. It is subtracted from positions before they are packed into
    /// half-precision entity coordinates.
    /// </summary>
    internal static Vector3 MapCenter = Vector3.Zero;
    /// <summary>
    /// Axis along which red and blue spawns must be on opposite sides of SpawnAnchor;
    /// ComputeSpawnAnchor sets it.
    /// </summary>
    internal static Axis SpawnAxis;
    /// <summary>
    /// Centre of MapBounds at Y 1. AreSpawnsSeparated compares spawn X or Z against it.
    /// </summary>
    internal static BlockPos SpawnAnchor;
    static FieldInfo reflectedField;
    internal static SetupStatus TrebuchetStatus = SetupStatus.Ready;
    internal static SetupStatus SpawnStatus = SetupStatus.Ready;
    internal static int ChunkLoadCursor = 0;
    internal static int ChunkUnloadCursor = 0;
    /// <summary>
    /// Reused buffer of positions to remove from DelayedBlocks. A Dictionary cannot have entries
    /// removed while its Keys collection is being enumerated, so removals wait until the loop ends.
    /// </summary>
    static List<BlockPos> scratchPositions = new List<BlockPos>();
    /// <summary>
    /// Incremental state for walking a ray from RayOrigin to RayTarget one unit voxel at a time.
    /// TMax holds, per axis, the ray distance at which the next cell boundary is crossed. TDelta is
    /// the distance needed to cross one whole cell on that axis. StepDirection is -1, 0 or 1.
    /// </summary>
    internal struct Segment
    {
        internal Vector3 RayOrigin;
        internal Vector3 RayTarget;
        internal Ray VoxelRay;
        internal Vector3 CurrentVoxel;
        internal Vector3 NextBoundary;
        internal Vector3 NextBoundaryMax;
        internal Vector3 TMax;
        internal Vector3 StepDirection;
        internal Vector3 TDelta;
        internal bool Started;
        internal bool Finished;
        /// <summary>
        /// Only the endpoints are kept. StepVoxelRay computes the ray, voxel and step values on its
        /// first call, which Started marks.
        /// </summary>
        public Segment(Vector3 from, Vector3 to)
        {
            this.RayOrigin = from;
            this.RayTarget = to;
            this.CurrentVoxel = this.TMax = this.NextBoundary = this.NextBoundaryMax = this.StepDirection = this.TDelta = Vector3.Zero;
            this.Started = this.Finished = false;
            this.VoxelRay = default(Ray);
        }
    }
    /// <summary>
    /// A target block state plus the due time at which UpdateDelayedBlocks writes it.
    /// </summary>
    internal sealed class TimedBlockChange
    {
        internal readonly BlockState BlockState;
        internal float Countdown;
        internal TimedBlockChange(BlockState expectedState)
        {
            this.BlockState = expectedState;
            this.Countdown = 0f;
        }
    }
    /// <summary>
    /// Axis-aligned box given by its two corners.
    /// </summary>
    internal sealed class BoundsRegion
    {
        internal Vector3 Min = default(Vector3);
        internal Vector3 Max = default(Vector3);
    }
    /// <summary>
    /// ElapsedFrames starts at -1 and is overwritten with the Id of the entity spawned for this
    /// slot. Variant becomes that entity's rotation byte.
    /// </summary>
    internal sealed class EffectSlot
    {
        internal short ElapsedFrames = -1;
        internal readonly EffectSource Source;
        internal byte Variant;
        internal EffectSlot(EffectSource runner, byte mobType)
        {
            this.Source = runner;
            this.Variant = mobType;
        }
    }
    /// <summary>
    /// Starts a new chunk map and empties every index. The four spawn keys and two capture keys are
    /// re-added because other methods index them directly. FlagPoints and TrebuchetPoints stay
    /// empty because every reader checks them with ContainsKey.
    /// </summary>
    internal static void ResetState()
    {
        Chunks = new ChunkCache();
        SpawnPoints.Clear();
        SpawnPoints.Add(BlockType.XYZ_RedSpawn, new List<BlockPos>());
        SpawnPoints.Add(BlockType.XYZ_BlueSpawn, new List<BlockPos>());
        SpawnPoints.Add(BlockType.XYZ_MonsterSpawn, new List<BlockPos>());
        SpawnPoints.Add(BlockType.XYZ_Spleef, new List<BlockPos>());
        FlagCapturePoints.Clear();
        FlagCapturePoints.Add(BlockType.XYZ_RedFlag, new List<BlockPos>());
        FlagCapturePoints.Add(BlockType.XYZ_BlueFlag, new List<BlockPos>());
        FlagPoints.Clear();
        TrebuchetPoints.Clear();
        DelayedBlocks.Clear();
        EffectSlots.Clear();
        ScheduledEffects.Clear();
        SpecialBlocks.Clear();
        PendingCells.Clear();
        RacePowerUpTimers.Clear();
        ScheduledRegions.Clear();
        CompletedRegions.Clear();
        ChunkCache.Clear();
    }


    /// <summary>
    /// Calls the callback for every chunk index in a (2k+1) by (2k+1) square centred on chunk
    /// (1000, 0, 1000); the returned chunk is discarded. For k = 1, x and z run from 999 to 1001,
    /// giving nine calls. Centring at 1000 keeps the unsigned indices above zero for any k up to
    /// 1000.
    /// </summary>
    internal static void VisitSquare(Func<BlockPos, Chunk> argument, uint k)
    {
        for (uint x = 1000 - k; x < 1000 + k + 1; ++x)
        {
            for(uint z=1000-k;z<1000+k+1;++z)
            {
                argument.Invoke(new BlockPos(x, 0, z));
            }
        }
    }
    /// <summary>
    /// Visits m columns along X and k along Z around chunk 1000, with odd counts extending one
    /// further on the low side. For m = 4, x runs from 998 to 1001 (four values). For m = 3, x runs
    /// from 998 to 1000 (three values). A count of 0 visits nothing.
    /// </summary>
    internal static void VisitRectangle(Func<BlockPos, Chunk> argument, uint m, uint k)
    {
        for (uint x = 1000 - (m + 1) / 2; x < 1000 + (m) / 2; ++x)
        {
            for (uint z = 1000 - (k + 1) / 2; z < 1000 + k / 2; ++z)
            {
                argument.Invoke(new BlockPos(x, 0, z));
            }
        }
    }
    /// <summary>
    /// Finds the smallest and largest loaded chunk index on X and Z, then visits every index in
    /// that rectangle, including holes where no chunk is loaded. With no chunks, the minimum stays
    /// uint.MaxValue and the maximum 0, so the loops do not run.
    /// </summary>
    internal static void VisitLoadedChunkBounds(Func<BlockPos, Chunk> argument)
    {
        uint x1, z;
        uint xMin = uint.MaxValue;
        uint zMin = uint.MaxValue;
        uint xMax = 0;
        uint zMax = 0;
        foreach (Chunk block in Chunks.Values)
        {
            if (xMax < block.Index.X)
                xMax = block.Index.X;
            if (zMax < block.Index.Z)
                zMax = block.Index.Z;
            if (xMin > block.Index.X)
                xMin = block.Index.X;
            if (zMin > block.Index.Z)
                zMin = block.Index.Z;
        }
        for (x1 = xMin; x1 <= xMax; ++x1)
        {
            for (z = zMin; z <= zMax; ++z)
            {
                argument.Invoke(new BlockPos(x1, 0, z));
            }
        }
    }
    /// <summary>
    /// Computes the same rectangle of loaded chunk indices and visits each index inside it,
    /// including unloaded gaps.
    /// </summary>
    internal static void VisitLoadedArea(Func<BlockPos, Chunk> argument, int step)
    {
        uint minX = uint.MaxValue, maxX = 0, minZ = uint.MaxValue, maxZ = 0, tempMinX, tempMinZ;
        foreach (Chunk block in Chunks.Values)
        {
            if (block.Index.X > maxX)
                maxX = block.Index.X;
            if (block.Index.Z > maxZ)
                maxZ = block.Index.Z;
            if (block.Index.X < minX)
                minX = block.Index.X;
            if (block.Index.Z < minZ)
                minZ = block.Index.Z;
        }
        tempMinX = minX;
        tempMinZ = minZ;
        for (uint x = tempMinX; x <= maxX; ++x)
        {
            for (uint z = tempMinZ; z <= maxZ; ++z)
            {
                argument.Invoke(new BlockPos(x, 0, z));
            }
        }
    }
    /// <summary>
    /// Each coordinate is truncated to uint before the lookup, so 3.9 reads block 3.
    /// </summary>
    internal static BlockState GetBlockAt(Vector3 position)
    {
        return GetBlockState((uint)position.X, (uint)position.Y, (uint)position.Z);
    }
    internal static BlockState GetBlockAtPosition(BlockPos position)
    {
        return GetBlockState(position.X, position.Y, position.Z);
    }
    /// <summary>
    /// Writes fill and returns true only when the position falls in a loaded chunk and below the
    /// chunk height. Otherwise fill is left unchanged and the result is false.
    /// </summary>
    internal static bool TryGetBlockAt(Vector3 position, ref BlockState fill)
    {
        uint x = (uint)position.X;
        uint y = (uint)position.Y;
        uint z = (uint)position.Z;
        if (IsInsideLoadedChunk(x, y, z))
        {
            // X and Z are divided by the chunk size to find the chunk; the remainders below give
            // the cell inside it.
            Chunk chunk = ((KeyedChunkMap<Chunk>)Chunks).GetChunk(x / Chunk.Size.X, z / Chunk.Size.Z);
            fill = chunk.BlockAt((byte)(x % Chunk.Size.X), (byte)(y % Chunk.Size.Y), (byte)(z % Chunk.Size.Z), false);
            return true;
        }
        return false;
    }
    internal static Chunk GetChunkAt(Vector3 position)
    {
        uint x = (uint)position.X;
        uint z = (uint)position.Z;
        return GetChunkByXZ(x, z);
    }
    internal static Chunk GetChunkForPosition(BlockPos position)
    {
        return GetChunkByXZ(position.X, position.Z);
    }
    /// <summary>
    /// Maps a world column to its chunk by integer division. EnsureChunksLoaded treats a null
    /// result from GetChunk as a chunk that is not loaded.
    /// </summary>
    internal static Chunk GetChunkByXZ(uint x, uint z)
    {
        uint cX = x / Chunk.Size.X;
        uint cZ = z / Chunk.Size.Z;
        Chunk chunk = ((KeyedChunkMap<Chunk>)Chunks).GetChunk(cX, cZ);
        return chunk;
    }
    /// <summary>
    /// Returns the chunk index, with Y always 0. With a chunk width of 16, X = 35.7 truncates to 35
    /// and gives index 2.
    /// </summary>
    internal static BlockPos GetChunkCoordinates(Vector3 position)
    {
        return new BlockPos((uint)position.X / Chunk.Size.X, 0, (uint)position.Z / Chunk.Size.Z);
    }
    /// <summary>
    /// Multiplies the chunk index back by the chunk size to get the chunk's world corner; for width
    /// 16, X = 35.7 becomes 32. Y is always 0 because the index's Y is 0.
    /// </summary>
    internal static BlockPos SnapToChunkOrigin(Vector3 position)
    {
        var chunk = GetChunkCoordinates(position);
        return new BlockPos(chunk.X * Chunk.Size.X, chunk.Y * Chunk.Size.Y, chunk.Z * Chunk.Size.Z);
    }
    /// <summary>
    /// Returns BlockState.NullState for any position outside loaded chunks or at or above the chunk
    /// height.
    /// </summary>
    internal static BlockState GetBlockState(uint x, uint y, uint z)
    {
        if (IsInsideLoadedChunk(x, y, z))
        {
            Chunk chunk = ((KeyedChunkMap<Chunk>)Chunks).GetChunk(x / Chunk.Size.X, z / Chunk.Size.Z);
            // Y is passed without a remainder because IsInsideLoadedChunk has already required y
            // to be below Chunk.Size.Y.
            return chunk.BlockAt((byte)(x % Chunk.Size.X), (byte)y, (byte)(z % Chunk.Size.Z), false);
        }
        else
            return BlockState.NullState;
    }
    /// <summary>
    /// Offset of a world position inside its chunk, taking the remainder per axis after truncating
    /// to uint.
    /// </summary>
    internal static Vector3byte GetLocalBlockIndex(Vector3 position)
    {
        return new Vector3byte((byte)((uint)position.X % Chunk.Size.X), (byte)((uint)position.Y % Chunk.Size.Y), (byte)((uint)position.Z % Chunk.Size.Z));
    }
    internal static void SetBlockState(BlockPos position, BlockState block)
    {
        SetBlockStateAt(position.X, position.Y, position.Z, block);
    }
    /// <summary>
    /// Writes a block only when the target is inside a loaded chunk; other positions are ignored
    /// without error.
    /// </summary>
    internal static void SetBlockStateAt(uint x, uint y, uint z, BlockState block)
    {
        if (IsInsideLoadedChunk(x, y, z))
        {
            Chunk chunk = ((KeyedChunkMap<Chunk>)Chunks).GetChunk(x / Chunk.Size.X, z / Chunk.Size.Z);
            byte lX = (byte)(x % Chunk.Size.X);
            byte lY = (byte)(y % Chunk.Size.Y);
            byte lZ = (byte)(z % Chunk.Size.Z);
            GetBlockState(x, y, z);
            // Stores a new state built from the block type and a copy of Bits, rather than the
            // caller's instance.
            chunk.SetBlock(lX, lY, lZ, new BlockState(block.BlockType) { Bits = block.Bits });
            // If the new block is not ray-castable and the block above needs support, that block
            // is cleared through a recursive call. The recursive call checks the block above it in
            // turn, so a stack of such blocks is cleared when the written empty state is not
            // ray-castable either.
            if (!BlockTable.Blocks[(int)block.BlockType].IsRayCastable)
            {
                if (BlockTable.Blocks[(int)GetBlockState(x, y + 1, z).BlockType].NeedsSupport)
                {
                    SetBlockStateAt(x, y + 1, z, BlockState.EmptyState);
                }
            }
        }
    }
    internal static void SetBlockByte(BlockPos position, byte blockId)
    {
        SetBlockByteAt(position.X, position.Y, position.Z, blockId);
    }
    /// <summary>
    /// Passes the raw byte to SetBlockAttributes. Unlike SetBlockStateAt, it does not check the
    /// block above.
    /// </summary>
    internal static void SetBlockByteAt(uint x, uint y, uint z, byte blockId)
    {
        if (IsInsideLoadedChunk(x, y, z))
        {
            Chunk chunk = ((KeyedChunkMap<Chunk>)Chunks).GetChunk(x / Chunk.Size.X, z / Chunk.Size.Z);
            byte lX = (byte)(x % Chunk.Size.X);
            byte lY = (byte)(y % Chunk.Size.Y);
            byte lZ = (byte)(z % Chunk.Size.Z);
            chunk.SetBlockAttributes(lX, lY, lZ, blockId);
        }
    }
    /// <summary>
    /// Y is checked against the chunk height; X and Z only need their chunk to be in the map, so
    /// there is no separate world-size limit.
    /// </summary>
    internal static bool IsInsideLoadedChunk(uint x, uint y, uint z)
    {
        return y < Chunk.Size.Y && Chunks.ContainsKey(Chunks.ComputeKey(x / Chunk.Size.X, z / Chunk.Size.Z));
    }
    /// <summary>
    /// Adds up how far the position lies beyond the bounds on each axis separately, giving a sum of
    /// axis overshoots rather than a straight-line distance. With bounds Y 0 to 64 and X from 0,
    /// the position (-2, 70, 10) gives 2 + 6 = 8.
    /// </summary>
    internal static float GetDistanceOutsideBounds(Vector3 position)
    {
        float distance = 0f;
        if (position.X < MapBounds.Min.X)
            distance += MapBounds.Min.X - position.X;
        else if (position.X > MapBounds.Max.X)
            distance += position.X - MapBounds.Max.X;
        if (position.Y < MapBounds.Min.Y)
            distance += MapBounds.Min.Y - position.Y;
        else if (position.Y > MapBounds.Max.Y)
            distance += position.Y - MapBounds.Max.Y;
        if (position.Z < MapBounds.Min.Z)
            distance += MapBounds.Min.Z - position.Z;
        else if (position.Z > MapBounds.Max.Z)
            distance += position.Z - MapBounds.Max.Z;
        // Every comparison with NaN is false, so a NaN coordinate would otherwise report 0;
        // infinity is returned instead.
        if (float.IsNaN(position.X) || float.IsNaN(position.Y) || float.IsNaN(position.Z))
            distance = float.PositiveInfinity;
        return distance;
    }

    /// <summary>
    /// Writes each recorded marker back into the world at its stored position: spawns of every key,
    /// capture pads mapped from the flag key, and each flag and trebuchet that has a recorded
    /// position.
    /// </summary>
    internal static void RestoreSpecialBlocks()
    {
        foreach (KeyValuePair<BlockType, List<BlockPos>> blockList in SpawnPoints)
        {
            foreach (BlockPos position in blockList.Value)
            {
                SetBlockState(position, new BlockState(blockList.Key));
            }
        }
        foreach (KeyValuePair<BlockType, List<BlockPos>> blockList in FlagCapturePoints)
        {
            foreach (BlockPos position in blockList.Value)
            {
                SetBlockState(position, new BlockState(blockList.Key == BlockType.XYZ_RedFlag ? BlockType.XYZ_RedFlagCapture : BlockType.XYZ_BlueFlagCapture));
            }
        }
        if (FlagPoints.ContainsKey(BlockType.XYZ_RedFlag))
            SetBlockState(FlagPoints[BlockType.XYZ_RedFlag], new BlockState(BlockType.XYZ_RedFlag));
        if (FlagPoints.ContainsKey(BlockType.XYZ_BlueFlag))
            SetBlockState(FlagPoints[BlockType.XYZ_BlueFlag], new BlockState(BlockType.XYZ_BlueFlag));
        if (TrebuchetPoints.ContainsKey(BlockType.XYZ_RedTrebuchet))
            SetBlockState(TrebuchetPoints[BlockType.XYZ_RedTrebuchet], new BlockState(BlockType.XYZ_RedTrebuchet));
        if (TrebuchetPoints.ContainsKey(BlockType.XYZ_BlueTrebuchet))
            SetBlockState(TrebuchetPoints[BlockType.XYZ_BlueTrebuchet], new BlockState(BlockType.XYZ_BlueTrebuchet));
    }
    /// <summary>
    /// Reads the block before the caller overwrites it, and keeps the position only if it is a red
    /// or blue spawn. That way a spawn that sits where a capture pad is laid stays in SpawnPoints.
    /// </summary>
    static void RegisterSpawnPoint(Vector3 position)
    {
        BlockState block = GetBlockAt(position);
        if (block.BlockType == BlockType.XYZ_BlueSpawn || block.BlockType == BlockType.XYZ_RedSpawn)
        {
            SpawnPoints[block.BlockType].Add(new BlockPos((uint)position.X, (uint)position.Y, (uint)position.Z));
        }
    }
    /// <summary>
    /// Clears the marker indexes, then visits every block of every loaded chunk. It records the
    /// markers that the current game mode uses and removes or hides them in the world. Which
    /// markers are kept, cleared or rewritten depends on GlobalState.DefaultInput.Mode, as traced
    /// in each branch below.
    /// </summary>
    internal static void RebuildSpecialBlockLists()
    {
        foreach (var list in SpawnPoints.Values)
            list.Clear();
        FlagPoints.Clear();
        foreach (var list in FlagCapturePoints.Values)
            list.Clear();
        TrebuchetPoints.Clear();
        // Pending delayed block changes are dropped only in Onslaught; in other modes they survive
        // the rebuild.
        if (GlobalState.DefaultInput.Mode == GameMode.Onslaught)
            DelayedBlocks.Clear();
        RacePowerUpTimers.Clear();
        foreach (Chunk block in Chunks.Values)
        {
            for (int i = 0; i < block.Blocks.Length; ++i)
            {
                if (block.Blocks[i].BlockType == BlockType.XYZ_BlueSpawn ||
                    block.Blocks[i].BlockType == BlockType.XYZ_RedSpawn)
                {
                    // The spawn position is recorded, and the block is replaced by XYZ_None with
                    // its level copied over, so the marker disappears but the level value stays.
                    SpawnPoints[block.Blocks[i].BlockType].Add(block.GetWorldBlockPosition(i));
                    BlockPos a = block.GetWorldBlockPosition(i);
                    BlockState block1 = new BlockState(BlockType.XYZ_None);
                    block1.SetLevel(block.Blocks[i].GetLevel());
                    SetBlockState(a, block1);
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_BlueFlag ||
                    block.Blocks[i].BlockType == BlockType.XYZ_RedFlag)
                {
                    // Only the first flag of each colour found during the scan is kept. Later ones
                    // go to the branch that empties their cell.
                    if (!FlagPoints.ContainsKey(block.Blocks[i].BlockType))
                    {
                        BlockType t = block.Blocks[i].BlockType;
                        FlagPoints.Add(t, block.GetWorldBlockPosition(i));
                        if (GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag)
                        {
                            var flagPos = block.GetWorldBlockPosition(i);
                            // Lays a 4 by 4 capture pad at the flag's height using offsets -2 to 1
                            // on X and Z. Cells that would fall below 0 are skipped. A flag at X =
                            // 1 therefore gets only three pad columns, because offset -2 would
                            // give -1.
                            for (int j = -2; j <= 1; ++j)
                            {
                                if ((long)flagPos.X + j >= 0)
                                {
                                    for (int k = -2; k <= 1; ++k)
                                    {
                                        if ((long)flagPos.Z + k >= 0)
                                        {
                                            BlockPos pos = new BlockPos((uint)((long)flagPos.X + j), flagPos.Y, (uint)((long)flagPos.Z + k));
                                            FlagCapturePoints[t].Add(pos);
                                            BlockState cblock = t == BlockType.XYZ_RedFlag ? new BlockState(BlockType.XYZ_RedFlagCapture) : new BlockState(BlockType.XYZ_BlueFlagCapture);
                                            cblock.SetVisible(true);
                                            RegisterSpawnPoint(pos.asVector3());
                                            SetBlockState(pos, cblock);
                                            // The cell at Y - 1, under each pad cell, becomes a
                                            // visible flag platform. The Y > 0 check keeps the
                                            // unsigned Y from wrapping.
                                            if (pos.Y > 0)
                                            {
                                                var posUp = new BlockPos(pos.X, pos.Y - 1, pos.Z);
                                                var upBlock = GetBlockState(posUp.X, posUp.Y, posUp.Z);
                                                upBlock.SetVisible(true);
                                                upBlock.BlockType = BlockType.XYZ_FlagPlatform;
                                                RegisterSpawnPoint(posUp.asVector3());
                                                SetBlockState(posUp, upBlock);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside capture-the-flag the flag position is still stored in
                            // FlagPoints, but the block is emptied.
                            SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                        }
                    }
                    else
                    {
                        SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                    }
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_RedFlagCapture ||
                    block.Blocks[i].BlockType == BlockType.XYZ_BlueFlagCapture)
                {
                    // Capture blocks already placed in the map are added to the list of the
                    // matching flag colour in capture-the-flag. They are made visible by writing
                    // to the chunk's array directly rather than through SetBlockState.
                    if (GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag)
                    {
                        FlagCapturePoints[block.Blocks[i].BlockType == BlockType.XYZ_RedFlagCapture ? BlockType.XYZ_RedFlag : BlockType.XYZ_BlueFlag].Add(block.GetWorldBlockPosition(i));
                        block.Blocks[i].SetVisible(true);
                    }
                    else
                    {
                        SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                    }
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_MonsterSpawn)
                {
                    // Monster spawn markers are always removed from the world but are recorded
                    // only in Onslaught.
                    if (GlobalState.DefaultInput.Mode == GameMode.Onslaught)
                    {
                        SpawnPoints[BlockType.XYZ_MonsterSpawn].Add(block.GetWorldBlockPosition(i));
                    }
                    SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_RedTrebuchet ||
                    block.Blocks[i].BlockType == BlockType.XYZ_BlueTrebuchet)
                {
                    // Only the first trebuchet of each colour is recorded, and only in siege mode.
                    // Every trebuchet marker is emptied.
                    if (GlobalState.DefaultInput.Mode == GameMode.SiegeMode)
                    {
                        if (!TrebuchetPoints.ContainsKey(block.Blocks[i].BlockType))
                            TrebuchetPoints.Add(block.Blocks[i].BlockType, block.GetWorldBlockPosition(i));
                    }
                    SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_Spleef)
                {
                    // Spleef markers are recorded only in Spleef mode and are always removed.
                    if (GlobalState.DefaultInput.Mode == GameMode.Spleef)
                    {
                        SpawnPoints[BlockType.XYZ_Spleef].Add(block.GetWorldBlockPosition(i));
                    }
                    SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                }
                else if (GlobalState.DefaultInput.Mode == GameMode.Onslaught)
                {
                    if (block.Blocks[i].IsVisible() || block.Blocks[i].IsLocked())
                        SetBlockState(block.GetWorldBlockPosition(i), new BlockState(block.Blocks[i].BlockType));
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_Checkpoint)
                {
                    SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_RacePowerUp)
                {
                    // Power-ups stay in the world only in team-based races, where they get an idle
                    // timer of 0. In every other case they are emptied.
                    if (GlobalState.DefaultInput.Mode == GameMode.Race)
                    {
                        if (GlobalState.DefaultInput.IsTeamBased)
                            RacePowerUpTimers.Add(block.GetWorldBlockPosition(i), 0f);
                        else
                            SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                    }
                    else
                    {
                        SetBlockState(block.GetWorldBlockPosition(i), BlockState.EmptyState);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Tests the sphere against every unit cell its bounding cube touches. For each ray-castable
    /// cell within the radius, it builds a vector from the centre toward the closest point, whose
    /// length is the overlap depth. The longest such vector is returned, or null if nothing
    /// overlaps. For centre (5.5, 3.2, 5.5), radius 0.5 and a solid cell at y = 2: closest point
    /// (5.5, 3, 5.5), result (0, -0.3, 0).
    /// </summary>
    public static Vector3? ResolveSphereCollision(BoundingSphere largeBox, bool notSmall)
    {
        // Negative centres return null before the coordinates are cast to uint.
        if (largeBox.Center.X < 0 || largeBox.Center.Y < 0 || largeBox.Center.Z < 0)
            return null;
        uint x, y, z;
        Vector3 s;
        Vector3 av = Vector3.Zero;
        bool hitSmth = false;
        var min = new BlockPos((uint)Math.Floor(largeBox.Center.X - largeBox.Radius), (uint)Math.Floor(largeBox.Center.Y - largeBox.Radius), (uint)Math.Floor(largeBox.Center.Z - largeBox.Radius));
        var max = new BlockPos((uint)Math.Floor(largeBox.Center.X + largeBox.Radius), (uint)Math.Floor(largeBox.Center.Y + largeBox.Radius), (uint)Math.Floor(largeBox.Center.Z + largeBox.Radius));
        float radiusSq = largeBox.Radius * largeBox.Radius;
        for (x = min.X; x <= max.X; ++x)
        {
            for (y = min.Y; y <= max.Y; ++y)
            {
                for (z = min.Z; z <= max.Z; ++z)
                {
                    // Clamping the centre into the cell's unit cube gives the closest point of
                    // that cell to the centre.
                    var vecAAA = new Vector3(MathHelper.Clamp(largeBox.Center.X, x, x + 1), MathHelper.Clamp(largeBox.Center.Y, y, y + 1), MathHelper.Clamp(largeBox.Center.Z, z, z + 1));
                    var dif = largeBox.Center - vecAAA;
                    if (dif.LengthSquared() <= radiusSq)
                    {
                        var bt = GetBlockState(x, y, z);
                        var type = bt.BlockType;
                        if (BlockTable.Blocks[(int)type].IsRayCastable)
                        {
                            s = vecAAA - largeBox.Center;
                            s = Vector3.Normalize(s) * (largeBox.Radius - s.Length());
                            if (s.LengthSquared() > av.LengthSquared())
                                av = s;
                            hitSmth = true;
                        }
                    }
                }
            }
        }
        if (!hitSmth)
            return null;
        return av;
    }
    /// <summary>
    /// Rescans the loaded chunks and records red and blue spawns, spleef spawns, flags and
    /// trebuchets, leaving the spawn markers in place. A second flag or trebuchet of a colour is
    /// set to XYZ_None directly in the block array, which skips SetBlockState's support check.
    /// Capture and monster spawn lists are emptied and not refilled here.
    /// </summary>
    internal static void RebuildFlagAndSpawnIndex()
    {
        FlagPoints.Clear();
        TrebuchetPoints.Clear();
        foreach (var list in FlagCapturePoints.Values)
            list.Clear();
        foreach (var list in SpawnPoints.Values)
            list.Clear();
        TrebuchetPoints.Clear();
        foreach (Chunk block in Chunks.Values)
        {
            for (int i = 0; i < block.Blocks.Length; ++i)
            {
                if (block.Blocks[i].BlockType == BlockType.XYZ_RedFlag)
                {
                    if (!FlagPoints.ContainsKey(BlockType.XYZ_RedFlag))
                        FlagPoints.Add(BlockType.XYZ_RedFlag, block.GetWorldBlockPosition(i));
                    else
                        block.Blocks[i].BlockType = BlockType.XYZ_None;
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_BlueFlag)
                {
                    if (!FlagPoints.ContainsKey(BlockType.XYZ_BlueFlag))
                        FlagPoints.Add(BlockType.XYZ_BlueFlag, block.GetWorldBlockPosition(i));
                    else
                        block.Blocks[i].BlockType = BlockType.XYZ_None;
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_RedSpawn)
                {
                    SpawnPoints[BlockType.XYZ_RedSpawn].Add(block.GetWorldBlockPosition(i));
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_BlueSpawn)
                {
                    SpawnPoints[BlockType.XYZ_BlueSpawn].Add(block.GetWorldBlockPosition(i));
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_RedTrebuchet)
                {
                    if (!TrebuchetPoints.ContainsKey(BlockType.XYZ_RedTrebuchet))
                        TrebuchetPoints.Add(BlockType.XYZ_RedTrebuchet, block.GetWorldBlockPosition(i));
                    else
                        block.Blocks[i].BlockType = BlockType.XYZ_None;
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_BlueTrebuchet)
                {
                    if (!TrebuchetPoints.ContainsKey(BlockType.XYZ_BlueTrebuchet))
                        TrebuchetPoints.Add(BlockType.XYZ_BlueTrebuchet, block.GetWorldBlockPosition(i));
                    else
                        block.Blocks[i].BlockType = BlockType.XYZ_None;
                }
                else if (block.Blocks[i].BlockType == BlockType.XYZ_Spleef)
                {
                    SpawnPoints[BlockType.XYZ_Spleef].Add(block.GetWorldBlockPosition(i));
                }
            }
        }
    }
    /// <summary>
    /// Applies every armed entry whose due time has passed: for example, Countdown 12.5 fires on
    /// the first call after the stopwatch passes 12.5 s. Each applied change is written, passed to
    /// RecordBlockChange, and removed from DelayedBlocks after the enumeration ends.
    /// </summary>
    internal static void UpdateDelayedBlocks(Stopwatch sw)
    {
        scratchPositions.Clear();
        TimedBlockChange fb;
        foreach (BlockPos lockedBlockPos in DelayedBlocks.Keys)
        {
            fb = DelayedBlocks[lockedBlockPos];
            if (fb.Countdown > 0.0f)
            {
                if (fb.Countdown <= sw.Elapsed.TotalSeconds)
                {
                    SetBlockState(lockedBlockPos, fb.BlockState);
                    GlobalState.Current.RecordBlockChange(fb.BlockState, lockedBlockPos);
                    scratchPositions.Add(lockedBlockPos);
                }
            }
        }
        foreach (BlockPos temppos in scratchPositions)
        {
            DelayedBlocks.Remove(temppos);
        }
    }
    /// <summary>
    /// Collects the armed timers first, so the second loop can assign to RacePowerUpTimers without
    /// enumerating it at the same time. Each timer that is due writes the power-up block back,
    /// records the change, and returns to the idle value 0.
    /// </summary>
    internal static void UpdateRacePowerUps(Stopwatch sw)
    {
        List<BlockPos> powerUps = new List<BlockPos>();
        foreach (BlockPos powerUpAc in RacePowerUpTimers.Keys)
        {
            if (RacePowerUpTimers[powerUpAc] > 0.0f)
                powerUps.Add(powerUpAc);
        }
        BlockState block;
        foreach (BlockPos powerUpPos in powerUps)
        {
            if (RacePowerUpTimers[powerUpPos] <= sw.Elapsed.TotalSeconds)
            {
                block = new BlockState(BlockType.XYZ_RacePowerUp);
                SetBlockState(powerUpPos, block);
                GlobalState.Current.RecordBlockChange(block, powerUpPos);
                RacePowerUpTimers[powerUpPos] = 0.0f;
            }
        }
    }
    internal static void UpdateScheduledEffects(Stopwatch sw)
    {
        // i advances only when an entry is kept. RemoveAt shifts the next entry into slot i, so no
        // entry is skipped.
        int i = 0;
        while (i < ScheduledEffects.Count)
        {
            Entity gd;
            EffectSlot runner;
            if (sw.Elapsed.TotalSeconds >= ScheduledEffects[i].Item2)
            {
                runner = EffectSlots[ScheduledEffects[i].Item1];
                // Each coordinate is stored relative to MapCenter as a 16-bit half float. Half
                // precision represents whole numbers exactly only up to 2048, so the offset from
                // the centre is what the entity receives.
                HalfSingle x = new HalfSingle(((float)ScheduledEffects[i].Item1.X) - MapCenter.X);
                HalfSingle y = new HalfSingle(((float)ScheduledEffects[i].Item1.Y) - MapCenter.Y);
                HalfSingle z = new HalfSingle(((float)ScheduledEffects[i].Item1.Z) - MapCenter.Z);
                gd = new Entity(GlobalState.Mode, x.PackedValue, y.PackedValue, z.PackedValue, runner.Source, GlobalState.Current);
                gd.newRotX = runner.Variant;
                gd.rotZ = AppState.DecodeAngle(gd.newRotX);
                // Links the effect slot to the entity just created by storing its Id.
                runner.ElapsedFrames = gd.Id;
                // The entity is added to the leaderboard only after the match has started or when
                // ForceBroadcast is set.
                if (GlobalState.Current.Match.phase == GamePhase.XYZ_MatchStarted || GlobalState.Current.ForceBroadcast)
                {
                    GlobalState.Current.Match.leaderboard.AddEntity(gd);
                }
                ScheduledEffects.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    /// <summary>
    /// Runs the timers in a fixed order: delayed blocks, then scheduled effects, then race
    /// power-ups only in Race mode.
    /// </summary>
    internal static void UpdateTimers(Stopwatch sw)
    {
        UpdateDelayedBlocks(sw);
        UpdateScheduledEffects(sw);
        if (GlobalState.DefaultInput.Mode == GameMode.Race)
            UpdateRacePowerUps(sw);
    }
    /// <summary>
    /// Builds MapBounds from each chunk's world Position and Chunk.Size. For two chunks at X 0 and
    /// 16 with width 16, X spans 0 to 32. If no chunks are loaded, Min stays at uint.MaxValue and
    /// Max at 0, giving an inverted box.
    /// </summary>
    internal static void RecalculateMapBounds()
    {
        uint minX = uint.MaxValue;
        uint minZ = uint.MaxValue;
        uint maxX = 0;
        uint maxZ = 0;
        foreach (Chunk chunk in Chunks.Values)
        {
            if (chunk.Position.X < minX)
                minX = chunk.Position.X;
            if (chunk.Position.X + Chunk.Size.X > maxX)
                maxX = chunk.Position.X + Chunk.Size.X;
            if (chunk.Position.Z < minZ)
                minZ = chunk.Position.Z;
            if (chunk.Position.Z + Chunk.Size.Z > maxZ)
                maxZ = chunk.Position.Z + Chunk.Size.Z;
        }
        MapBounds = new BoundingBox(new Vector3(minX, 0, minZ), new Vector3(maxX, Chunk.Size.Y, maxZ));
        MapCenter = (MapBounds.Max + MapBounds.Min) / 2.0f;
    }
    /// <summary>
    /// Clamps the position into MapBounds and returns false when it is already inside. Otherwise
    /// returns whether forward points further away from the box. With Max.X 64 and X = 70 the
    /// offset is (6, 0, 0): forward (1, 0, 0) gives true, and (-1, 0, 0) gives false.
    /// </summary>
    internal static bool IsOutsideBoundsFacing(Vector3 position, Vector3 forward)
    {
        Vector3 boundsPosition = new Vector3(MathHelper.Clamp(position.X, MapBounds.Min.X, MapBounds.Max.X), MathHelper.Clamp(position.Y, MapBounds.Min.Y, MapBounds.Max.Y), MathHelper.Clamp(position.Z, MapBounds.Min.Z, MapBounds.Max.Z));
        if (boundsPosition == position)
            return false;
        return Vector3.Dot(position - boundsPosition, forward) > 0;
    }
    /// <summary>
    /// Anchors spawns at the map centre and picks the longer horizontal side as the axis; a 128 by
    /// 64 map gives Axis.X. On a tie the axis is first Z, and it changes to X if the spawns are not
    /// separated along Z. That check can also set SpawnStatus to Misplaced.
    /// </summary>
    internal static void ComputeSpawnAnchor()
    {
        Vector3 center = (MapBounds.Max + MapBounds.Min) / 2.0f;
        ChunkQueries.SpawnAnchor = new BlockPos((uint)center.X, 1, (uint)center.Z);
        uint diffX = (uint)MapBounds.Max.X - (uint)MapBounds.Min.X;
        uint diffZ = (uint)MapBounds.Max.Z - (uint)MapBounds.Min.Z;
        ChunkQueries.SpawnAxis = diffX > diffZ ? Axis.X : Axis.Z;
        if (diffX == diffZ && !AreSpawnsSeparated())
            ChunkQueries.SpawnAxis = Axis.X;
    }
    internal static void UpdateTrebuchetStatus()
    {
        if (!TrebuchetPoints.ContainsKey(BlockType.XYZ_RedTrebuchet) || !TrebuchetPoints.ContainsKey(BlockType.XYZ_BlueTrebuchet))
        {
            ChunkQueries.TrebuchetStatus = SetupStatus.Missing;
            return;
        }
        ChunkQueries.TrebuchetStatus = SetupStatus.Ready;
    }
    /// <summary>
    /// Bounds and anchor are recomputed first because the separation test depends on them. The
    /// status becomes Missing when either colour has no spawn, Misplaced when they share a side,
    /// and Ready otherwise.
    /// </summary>
    internal static void UpdateSpawnStatus()
    {
        RecalculateMapBounds();
        ComputeSpawnAnchor();
        if (!ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) || !ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn) ||
            ChunkQueries.SpawnPoints[BlockType.XYZ_RedSpawn].Count == 0 || ChunkQueries.SpawnPoints[BlockType.XYZ_BlueSpawn].Count == 0)
        {
            ChunkQueries.SpawnStatus = SetupStatus.Missing;
            return;
        }
        if (!AreSpawnsSeparated())
        {
            ChunkQueries.SpawnStatus = SetupStatus.Misplaced;
            return;
        }
        ChunkQueries.SpawnStatus = SetupStatus.Ready;
    }
    /// <summary>
    /// The first red spawn decides red's side: true if its coordinate on SpawnAxis is greater than
    /// the anchor's. Every other red spawn must not lie strictly on the other side, and every blue
    /// spawn must not lie strictly on red's side. With axis X and anchor 64: red at 70, blue at 60
    /// passes; blue at 66 fails. Spawns exactly on the anchor coordinate always pass.
    /// </summary>
    internal static bool AreSpawnsSeparated()
    {
        if (!ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) || !ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn) ||
ChunkQueries.SpawnPoints[BlockType.XYZ_RedSpawn].Count == 0 || ChunkQueries.SpawnPoints[BlockType.XYZ_BlueSpawn].Count == 0)
        {
            return false;
        }

        bool? redbigger = null;

        foreach (BlockPos spawn in ChunkQueries.SpawnPoints[BlockType.XYZ_RedSpawn])
        {
            if (redbigger == null)
            {
                redbigger = ChunkQueries.SpawnAxis == Axis.Z && spawn.Z > ChunkQueries.SpawnAnchor.Z ||
                    ChunkQueries.SpawnAxis != Axis.Z && spawn.X > ChunkQueries.SpawnAnchor.X;
            }
            else if ((redbigger == true && (ChunkQueries.SpawnAxis == Axis.Z && spawn.Z < ChunkQueries.SpawnAnchor.Z ||
                ChunkQueries.SpawnAxis != Axis.Z && spawn.X < ChunkQueries.SpawnAnchor.X)) || (redbigger == false && (ChunkQueries.SpawnAxis == Axis.Z && spawn.Z > ChunkQueries.SpawnAnchor.Z ||
                ChunkQueries.SpawnAxis != Axis.Z && spawn.X > ChunkQueries.SpawnAnchor.X)))
            {
                // Besides returning false, the status is set to Misplaced here. When the spawn
                // lists are empty or missing, SpawnStatus is not changed.
                ChunkQueries.SpawnStatus = SetupStatus.Misplaced;
                return false;
            }
        }
        foreach (BlockPos spawn in ChunkQueries.SpawnPoints[BlockType.XYZ_BlueSpawn])
        {
            if ((redbigger == true && (ChunkQueries.SpawnAxis == Axis.Z && spawn.Z > ChunkQueries.SpawnAnchor.Z ||
                ChunkQueries.SpawnAxis != Axis.Z && spawn.X > ChunkQueries.SpawnAnchor.X)) || (redbigger == false && (ChunkQueries.SpawnAxis == Axis.Z && spawn.Z < ChunkQueries.SpawnAnchor.Z ||
                ChunkQueries.SpawnAxis != Axis.Z && spawn.X < ChunkQueries.SpawnAnchor.X)))
            {
                ChunkQueries.SpawnStatus = SetupStatus.Misplaced;
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Walks every chunk index covering MapBounds, creating and generating any chunk not yet in the
    /// map. The upper limit is a ceiling division used as an exclusive bound. For width 16 and
    /// Max.X 32: (32 + 15) / 16 = 2, so indices 0 and 1 are visited.
    /// </summary>
    internal static void EnsureChunksLoaded()
    {
        for (uint x = (uint)MapBounds.Min.X / Chunk.Size.X; x < (uint)(MapBounds.Max.X + Chunk.Size.X - 1) / Chunk.Size.X; ++x)
        {
            for (uint z = (uint)MapBounds.Min.Z / Chunk.Size.Z; z < (uint)(MapBounds.Max.Z + Chunk.Size.Z - 1) / Chunk.Size.Z; ++z)
            {
                Chunk chunk = ((KeyedChunkMap<Chunk>)ChunkQueries.Chunks).GetChunk(x, z);
                if (chunk == null)
                {
                    chunk = Chunk.Create(new BlockPos(x, 0, z));
                    Chunks.SetChunk(chunk.Index.X, chunk.Index.Z, chunk);
                    Partitioner.HandleMessage(chunk);
                }
            }
        }
    }
    /// <summary>
    /// Empties the marker and scheduling collections but keeps the spawn and capture keys, so
    /// indexer lookups still work. Chunks, RacePowerUpTimers and SpecialBlocks are not touched.
    /// </summary>
    internal static void ClearCollections()
    {
        foreach (var list in SpawnPoints.Values)
            list.Clear();
        foreach (var list in FlagCapturePoints.Values)
            list.Clear();
        FlagPoints.Clear();
        DelayedBlocks.Clear();
        EffectSlots.Clear();
        ScheduledEffects.Clear();
        TrebuchetPoints.Clear();
        PendingCells.Clear();
        ScheduledRegions.Clear();
        CompletedRegions.Clear();
        BoundsRegions.Clear();
    }
    /// <summary>
    /// The first call sets up the walk and returns the origin's cell. Each later call moves one
    /// cell across whichever boundary the ray reaches first. The caller keeps calling until
    /// Finished is set; calls that set Finished return a default BlockPos rather than a cell.
    /// </summary>
    internal static BlockPos StepVoxelRay(ref Segment t)
    {
        if (!t.Started)
        {
            t.Started = true;
            // An origin below the world floor ends the walk at once.
            if (t.RayOrigin.Y < 0.0f)
            {
                t.Finished = true;
                return new BlockPos();
            }
            // When both endpoints are equal, no direction is computed, and the next call sets
            // Finished.
            if (t.RayOrigin == t.RayTarget)
            {
                return new BlockPos(t.RayOrigin);
            }
            t.VoxelRay = new Ray(t.RayOrigin, Vector3.Normalize(t.RayTarget - t.RayOrigin));
            t.CurrentVoxel = new Vector3((float)Math.Floor((double)t.RayOrigin.X), (float)Math.Floor((double)t.RayOrigin.Y), (float)Math.Floor((double)t.RayOrigin.Z));
            // A direction component of 0 gives an infinite TMax and TDelta on that axis, because
            // floor(p) + 1 - p is always positive. The comparisons below never pick an infinite
            // axis.
            t.NextBoundary = (t.CurrentVoxel - t.VoxelRay.Position) / t.VoxelRay.Direction;
            t.NextBoundaryMax = (t.CurrentVoxel + Vector3.One - t.VoxelRay.Position) / t.VoxelRay.Direction;
            t.TMax = new Vector3((t.VoxelRay.Direction.X < 0f) ? t.NextBoundary.X : t.NextBoundaryMax.X, (t.VoxelRay.Direction.Y < 0f) ? t.NextBoundary.Y : t.NextBoundaryMax.Y, (t.VoxelRay.Direction.Z < 0f) ? t.NextBoundary.Z : t.NextBoundaryMax.Z);
            t.StepDirection = new Vector3((float)Math.Sign(t.VoxelRay.Direction.X), (float)Math.Sign(t.VoxelRay.Direction.Y), (float)Math.Sign(t.VoxelRay.Direction.Z));
            t.TDelta = new Vector3((float)Math.Abs(1.0 / t.VoxelRay.Direction.X), (float)Math.Abs(1.0 / t.VoxelRay.Direction.Y), (float)Math.Abs(1.0 / t.VoxelRay.Direction.Z));
            return new BlockPos(t.CurrentVoxel);
        }
        else
        {
            if (t.RayOrigin == t.RayTarget || t.CurrentVoxel.Y < 0f)
            {
                t.Finished = true;return new BlockPos();
            }

            // Stops once the current cell contains the target, with both cell faces counted as
            // inside. From (0.5, 0.5, 0.5) toward (2.5, 0.5, 0.5), the calls return cells (0, 0,
            // 0), (1, 0, 0) and (2, 0, 0), and the fourth call sets Finished.
            if (t.RayTarget.X >= t.CurrentVoxel.X && t.RayTarget.X <= t.CurrentVoxel.X + 1.0f && t.RayTarget.Y >= t.CurrentVoxel.Y && t.RayTarget.Y <= t.CurrentVoxel.Y + 1 && t.RayTarget.Z >= t.CurrentVoxel.Z && t.RayTarget.Z <= t.CurrentVoxel.Z + 1)
            {
                t.Finished = true;return new BlockPos();
            }

            // Steps along the axis with the smallest TMax. When X and Y are equal, Y or Z is
            // chosen. When Y and Z are equal, Z is chosen.
            if (t.TMax.X < t.TMax.Y)
            {
                if (t.TMax.X < t.TMax.Z)
                {
                    t.TMax.X += t.TDelta.X;
                    t.CurrentVoxel.X += t.StepDirection.X;
                }
                else
                {
                    t.TMax.Z += t.TDelta.Z;
                    t.CurrentVoxel.Z += t.StepDirection.Z;
                }
            }
            else if (t.TMax.Y < t.TMax.Z)
            {
                t.TMax.Y += t.TDelta.Y;
                t.CurrentVoxel.Y += t.StepDirection.Y;
            }
            else
            {
                t.TMax.Z += t.TDelta.Z;
                t.CurrentVoxel.Z += t.StepDirection.Z;
            }
            return new BlockPos(t.CurrentVoxel);
        }
    }

    /// <summary>
    /// Each axis is drawn separately with NextFloatRange between the matching MapBounds corners, Y
    /// included.
    /// </summary>
    internal static Vector3 RandomPointInBounds()
    {
        return new Vector3(RandomExtensions.NextFloatRange(AppState.RandomSource, MapBounds.Min.X, MapBounds.Max.X), RandomExtensions.NextFloatRange(AppState.RandomSource, MapBounds.Min.Y, MapBounds.Max.Y), RandomExtensions.NextFloatRange(AppState.RandomSource, MapBounds.Min.Z, MapBounds.Max.Z));
    }
    /// <summary>
    /// Builds the map in one of three ways. When eF is set, it regenerates with the default
    /// generator. When Id is not EndReason.Whole, it regenerates with a generator chosen by Id and
    /// places mode markers. Otherwise it loads a level from the archive selected by rand. Every
    /// path ends by recomputing MapBounds.
    /// </summary>
    internal static void LoadMap(bool eF, bool eG, bool eH, EndReason Id, uint rand)
    {
        if (eF)
        {
            Chunks.ResetChunks();
            Partitioner = new LayeredStrataGenerator(2, 3, 4, 5);
            GenerateChunks();
            // Collections are cleared and the registry rebuilt only when eG or eH is also set.
            if (eG || eH)
            {
                ClearCollections();
                Chunks.BuildRegistry();
            }
        }
        else if (Id != EndReason.Whole)
        {
            Chunks.ResetChunks();
            switch (Id)
            {
                case EndReason.LeftTop:
                    {
                        Partitioner = new TerrainGeneratorBase();
                    }
                    break;
                case EndReason.Left:
                    {
                        Partitioner = new ForestBiomeGenerator();
                    }
                    break;
                case EndReason.BottomLeft:
                    {
                        Partitioner = new TerrainGenerator();
                    }
                    break;
                case EndReason.TopRight:
                    {
                        Partitioner = new SandBiomeGenerator();
                    }
                    break;
                case EndReason.Right:
                    {
                        Partitioner = new GrassBiomeGenerator();
                    }
                    break;
                case EndReason.BottomRight:
                    {
                        Partitioner = new SnowBiomeGenerator();
                    }
                    break;
                default:
                    Partitioner = new LayeredStrataGenerator(2, 3, 4, 5);
                    break;
            }
            // Collections are cleared before generation so the rebuild at the end of this branch
            // starts from empty indexes.
            ClearCollections();
            GenerateChunks();
            RecalculateMapBounds();
            if (GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag)
            {
                // Flags go near opposite corners, inset by 4 on the low side and 5 on the high
                // side. With bounds 0 to 64, red goes at column (4, 4) and blue at (59, 59). Y is
                // replaced by one above the highest solid block, so the 10 subtracted from Y does
                // not affect where the flags go.
                Vector3 max = ChunkQueries.MapBounds.Max - new Vector3(5, 10, 5);
                Vector3 min = ChunkQueries.MapBounds.Min + new Vector3(4, 10, 4);
                var minCk = ChunkQueries.GetChunkAt(min);
                var maxCk = ChunkQueries.GetChunkAt(max);
                ChunkQueries.SetBlockStateAt((uint)min.X, minCk.HighestSolidBlockInColumn((byte)((uint)min.X % Chunk.Size.X), (byte)((uint)min.Z % Chunk.Size.Z)) + 1u, (uint)min.Z, new BlockState(BlockType.XYZ_RedFlag));
                ChunkQueries.SetBlockStateAt((uint)max.X, maxCk.HighestSolidBlockInColumn((byte)((uint)max.X % Chunk.Size.X), (byte)((uint)max.Z % Chunk.Size.Z)) + 1u, (uint)max.Z, new BlockState(BlockType.XYZ_BlueFlag));
            }
            else if (GlobalState.DefaultInput.Mode == GameMode.SiegeMode)
            {
                // Trebuchets use a wider inset of 15 and 16. On a 0 to 64 map they go at columns
                // (15, 15) and (48, 48), again one above the highest solid block.
                Vector3 max = ChunkQueries.MapBounds.Max - new Vector3(16, 10, 16);
                Vector3 min = ChunkQueries.MapBounds.Min + new Vector3(15, 10, 15);
                var minCk = ChunkQueries.GetChunkAt(min);
                var maxCk = ChunkQueries.GetChunkAt(max);
                ChunkQueries.SetBlockStateAt((uint)min.X, minCk.HighestSolidBlockInColumn((byte)((uint)min.X % Chunk.Size.X), (byte)((uint)min.Z % Chunk.Size.Z)) + 1u, (uint)min.Z, new BlockState(BlockType.XYZ_RedTrebuchet));
                ChunkQueries.SetBlockStateAt((uint)max.X, maxCk.HighestSolidBlockInColumn((byte)((uint)max.X % Chunk.Size.X), (byte)((uint)max.Z % Chunk.Size.Z)) + 1u, (uint)max.Z, new BlockState(BlockType.XYZ_BlueTrebuchet));
            }
            // Records and removes the markers just placed, together with any produced by
            // generation.
            RebuildSpecialBlockLists();
        }
        else
        {
            // Loads the level from the path of the TempArchives entry selected by rand, with no
            // generator and no marker placement.
            Chunks.LoadLevel(AppState.TempArchives.Get(rand).Path);
        }
        if (GlobalState.DefaultInput.Mode == GameMode.MeteorSurvival)
            BoundsRegions.Clear();
        // With a starting kit chosen, siege and capture-the-flag also recompute the spawn anchor
        // and axis from fresh bounds.
        if (GlobalState.DefaultInput.StartingKitIndex > 0)
        {
            if (GlobalState.DefaultInput.Mode == GameMode.SiegeMode || GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag)
            {
                RecalculateMapBounds();
                ComputeSpawnAnchor();
            }
        }
        RecalculateMapBounds();
    }
    static void GenerateChunks()
    {
        // The chunk height is 255 when ShowScores is set and 128 otherwise. The chunk pool is
        // cleared only when the height actually changes.
        int chunkHeight = GlobalState.Current.ShowScores ? 255 : 128;
        if (Chunk.Size.Y != chunkHeight)
        {
            Chunk.ClearChunkPool();
            Chunk.SetChunkHeight((byte)chunkHeight);
        }
        // Creates a rectangle of xb by xc chunks centred on index 1000, then links neighbours once
        // all of them exist.
        VisitRectangle(new Func<BlockPos, Chunk>(CreateChunkAt), GlobalState.Current.xb, GlobalState.Current.xc);
        Chunks.LinkNeighbours();
    }
    /// <summary>
    /// Stores the chunk first, then hands it to Partitioner, so the chunk is already in Chunks when
    /// the generator receives it.
    /// </summary>
    static Chunk RegisterChunk(Chunk argument)
    {
        Chunks.SetChunk(argument.Index.X, argument.Index.Z, argument);
        Partitioner.HandleMessage(argument);
        return argument;
    }
    /// <summary>
    /// Used as the VisitRectangle callback. The returned chunk is ignored by the caller;
    /// registration is the effect that matters.
    /// </summary>
    static Chunk CreateChunkAt(BlockPos argument)
    {
        Chunk b = Chunk.Create(argument);
        return RegisterChunk(b);
    }
}
