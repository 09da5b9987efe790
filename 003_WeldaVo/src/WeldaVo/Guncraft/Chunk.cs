/*
 * Stores one chunk of block states in a flat array and hands out chunk instances from a static
 * pool, so block arrays are reused instead of allocated again. Create takes the next pooled chunk,
 * gives it an index and a world position, and registers it in ChunkQueries.Chunks under its X and
 * Z index. ResetPool rewinds the pool, and SetChunkHeight reshapes every pooled array when the
 * world height changes. Size, Max and FlattenOffset are shared static state that every index
 * computation reads, so they must agree with the length of each Blocks array. Reads past the chunk
 * edge go through eight neighbor links, and HighestSolid and LowestSolid narrow column searches.
 */
namespace WeldaVo.Guncraft
{
    using WeldaVo.Guncraft.model;
    using System;
    using System.Collections.Generic;

    internal sealed class Chunk
    {
        /// <summary>
        /// Pre-built chunks: entries before PoolIndex have been handed out, and the rest are free
        /// for Create.
        /// </summary>
        private static readonly List<WeldaVo.Guncraft.Chunk> Pool;
        /// <summary>
        /// Stride of one X slice in Blocks, equal to Size.Z * Size.Y (16 * 128 = 2048 by default);
        /// a cell's index is x * FlattenOffset + z * Size.Y + y.
        /// </summary>
        internal static int FlattenOffset;
        /// <summary>
        /// Flat cell array of length Size.X * Size.Z * Size.Y, ordered by x, then z, then y.
        /// </summary>
        internal BlockState[] Blocks;
        /// <summary>
        /// World coordinates of local cell (0, 0, 0), computed from Index by Initialize.
        /// </summary>
        internal WeldaVo.Guncraft.Vector3uint Position;
        internal WeldaVo.Guncraft.Vector3uint Index;
        /// <summary>
        /// Position of the topmost non-empty block found, with Y 0 when there is none. UpdateBounds
        /// only raises it, so after blocks are removed it can stay above the real top until
        /// RecalculateBounds runs.
        /// </summary>
        internal WeldaVo.Guncraft.Vector3byte HighestSolid;
        /// <summary>
        /// Position of the lowest water or transparent block found. A Y equal to Size.Y means none
        /// was found. UpdateBounds only lowers it.
        /// </summary>
        internal WeldaVo.Guncraft.Vector3byte LowestSolid;
        internal bool IsDirty;
        /// <summary>
        /// Neighbor links read by GetBlockWorld, which uses the South links for x above 15, North
        /// for x below 0, East for z above 15 and West for z below 0. Initialize and ResetPool set
        /// them all to null.
        /// </summary>
        internal WeldaVo.Guncraft.Chunk EastChunk;
        internal WeldaVo.Guncraft.Chunk NorthEastChunk;
        internal WeldaVo.Guncraft.Chunk NorthChunk;
        internal WeldaVo.Guncraft.Chunk NorthWestChunk;
        internal WeldaVo.Guncraft.Chunk WestChunk;
        internal WeldaVo.Guncraft.Chunk SouthWestChunk;
        internal WeldaVo.Guncraft.Chunk SouthChunk;
        internal WeldaVo.Guncraft.Chunk SouthEastChunk;
        /// <summary>
        /// Index of the next free pooled chunk; Create advances it and ResetPool and ClearChunkPool
        /// set it back to 0.
        /// </summary>
        private static int PoolIndex;
        /// <summary>
        /// Chunk dimensions; X and Z stay 16, while Y changes only through SetChunkHeight.
        /// </summary>
        internal static WeldaVo.Guncraft.Vector3byte Size;
        /// <summary>
        /// Largest valid local coordinate on each axis, one less than Size.
        /// </summary>
        internal static WeldaVo.Guncraft.Vector3byte Max;
        private static int PoolReserve;

        /// <summary>
        /// Pre-builds 550 chunks, each with a full 16 x 128 x 16 array of 32768 cells, so the first
        /// 550 Create calls allocate nothing.
        /// </summary>
        static Chunk()
        {
            Size = new WeldaVo.Guncraft.Vector3byte(0x10, 0x80, 0x10);
            Max = new WeldaVo.Guncraft.Vector3byte(15, 0x7f, 15);
            Pool = new List<WeldaVo.Guncraft.Chunk>(0x226);
            FlattenOffset = 0x800;
            PoolReserve = 100;
            for (int i = 0; i < 550; i++)
            {
                Pool.Add(new WeldaVo.Guncraft.Chunk());
            }
            PoolIndex = 0;
        }

        /// <summary>
        /// Private so that instances come only through the pool; a new chunk starts with IsDirty
        /// set.
        /// </summary>
        private Chunk()
        {
            this.Blocks = new BlockState[((Size.X * Size.Z) * Size.Y)];
            this.IsDirty = true;
        }

        /// <summary>
        /// Reuses the next pooled chunk and appends a new one only after every pooled chunk has
        /// been handed out. The returned chunk keeps the block contents it last held, because
        /// Initialize does not touch Blocks.
        /// </summary>
        public static WeldaVo.Guncraft.Chunk Create(WeldaVo.Guncraft.Vector3uint chunkIndex)
        {
            if (PoolIndex >= Pool.Count)
            {
                Pool.Add(new WeldaVo.Guncraft.Chunk());
            }
            WeldaVo.Guncraft.Chunk chunk = Pool[PoolIndex++];
            chunk.Initialize(chunkIndex);
            return chunk;
        }

        /// <summary>
        /// Drops every pooled chunk so that its array can be collected; after this the pool is
        /// empty, so each Create allocates a new chunk.
        /// </summary>
        internal static void ClearChunkPool()
        {
            Pool.Clear();
            PoolIndex = 0;
            GC.Collect();
        }

        /// <summary>
        /// Marks every pooled chunk as free again without freeing any array, and breaks its
        /// neighbor links and sets IsDirty, so a reused chunk does not keep links to older chunks.
        /// ChunkQueries.Chunks is left unchanged here; Initialize replaces an entry when the same X
        /// and Z are created again.
        /// </summary>
        public static void ResetPool()
        {
            foreach (WeldaVo.Guncraft.Chunk chunk in Pool)
            {
                chunk.ClearNeighbors();
            }
            PoolIndex = 0;
        }

        private void ClearNeighbors()
        {
            this.EastChunk = this.NorthEastChunk = this.NorthChunk = this.NorthWestChunk = (this.WestChunk = (this.SouthWestChunk = (this.SouthChunk = (this.SouthEastChunk = null))));
            this.IsDirty = true;
        }

        /// <summary>
        /// Changes the shared height and reshapes every pooled array to match. Size, Max and
        /// FlattenOffset are updated before the loop because ResizeHeight and the new arrays read
        /// them. Free chunks (at or after PoolIndex) get a new empty array, while chunks in use
        /// keep their lower blocks through ResizeHeight. For a height of 255, FlattenOffset becomes
        /// 16 * 255 = 4080.
        /// </summary>
        internal static void SetChunkHeight(byte newMaxHeight)
        {
            Size = new WeldaVo.Guncraft.Vector3byte(Size.X, newMaxHeight, Size.Z);
            Max = new WeldaVo.Guncraft.Vector3byte((byte) (Size.X - 1), (byte) (Size.Y - 1), (byte) (Size.Z - 1));
            FlattenOffset = Size.Z * Size.Y;
            for (int i = 0; i < Pool.Count; i++)
            {
                if (i >= PoolIndex)
                {
                    Pool[i].Blocks = new BlockState[((Size.X * Size.Z) * Size.Y)];
                }
                else
                {
                    Pool[i].ResizeHeight(newMaxHeight);
                }
                // Runs a garbage collection once for each pooled chunk, after that chunk's array
                // has been replaced.
                GC.Collect();
            }
        }

        /// <summary>
        /// Copies the blocks from the old layout into an array of the new height. The old height is
        /// inferred, not stored: it is taken as 255 when the new height is 128 and as 128
        /// otherwise, so the copy matches the data only when the height switches between those two
        /// values.
        /// </summary>
        private void ResizeHeight(byte newMaxHeight)
        {
            BlockState[] resized = new BlockState[((Size.X * Size.Z) * Size.Y)];
            int oldHeight = (newMaxHeight == 0x80) ? 0xff : 0x80;
            // Stride of the old layout; when switching from 128 to 255 it is 16 * 128 = 2048,
            // while the new FlattenOffset is 4080.
            int oldStride = Size.Z * oldHeight;
            for (int x = 0; x < Size.X; x++)
            {
                for (int z = 0; z < Size.Z; z++)
                {
                    int newBase = (x * FlattenOffset) + (z * Size.Y);
                    int oldBase = (x * oldStride) + (z * oldHeight);
                    for (int y = 0; y < Size.Y; y++)
                    {
                        // Only the lower 128 cells of each column are carried over. When growing,
                        // the cells above are filled with EmptyState; when shrinking from 255 to
                        // 128, the cells above are dropped.
                        if (y >= 0x80)
                        {
                            resized[newBase + y] = BlockState.EmptyState;
                        }
                        else
                        {
                            resized[newBase + y] = this.Blocks[oldBase + y];
                        }
                    }
                }
            }
            this.Blocks = resized;
            // The bounds are rebuilt because cells above 128 may have been dropped and every
            // position has moved in the array.
            this.RecalculateBounds();
        }

        /// <summary>
        /// Prepares a pooled chunk for a new index. It resets both bounds to their "none found"
        /// values, clears the neighbor links and replaces any chunk stored at the same X and Z in
        /// ChunkQueries.Chunks. Y is not part of that key, so chunks that differ only in Y replace
        /// each other there. Position is Index scaled by Size; for example, index (2, 0, 3) gives
        /// (32, 0, 48).
        /// </summary>
        private void Initialize(WeldaVo.Guncraft.Vector3uint chunkIndex)
        {
            this.Index = chunkIndex;
            this.HighestSolid = new WeldaVo.Guncraft.Vector3byte(0, 0, 0);
            this.LowestSolid = new WeldaVo.Guncraft.Vector3byte(0, Size.Y, 0);
            this.EastChunk = this.WestChunk = (this.NorthChunk = (this.SouthChunk = (this.NorthEastChunk = (this.SouthEastChunk = (this.NorthWestChunk = (this.SouthWestChunk = null))))));
            ((WeldaVo.Guncraft.KeyedChunkMap<WeldaVo.Guncraft.Chunk>) ChunkQueries.Chunks).RemoveChunkAt(chunkIndex.X, chunkIndex.Z);
            ChunkQueries.Chunks.SetChunk(chunkIndex.X, chunkIndex.Z, this);
            this.Position = new WeldaVo.Guncraft.Vector3uint(chunkIndex.X * Size.X, chunkIndex.Y * Size.Y, chunkIndex.Z * Size.Z);
        }

        /// <summary>
        /// The bounds are updated before the cell is written. Callers must pass coordinates inside
        /// Size, because the only range check is the array's own, so an out-of-range x, y or z can
        /// land on a different cell.
        /// </summary>
        internal void SetBlock(byte x, byte y, byte z, BlockState block)
        {
            this.UpdateBounds(block, x, y, z);
            int index = ((x * FlattenOffset) + (z * Size.Y)) + y;
            this.Blocks[index] = block;
        }

        /// <summary>
        /// Overwrites the whole Bits byte, but only when its low four bits differ from data.
        /// Example: current 0x12 and data 0x32 differ only in bit 5, so (0x12 ^ 0x32) &amp; 15 is 0
        /// and nothing is written.
        /// </summary>
        internal void SetBlockAttributes(byte x, byte y, byte z, byte data)
        {
            byte current = this.Blocks[((x * FlattenOffset) + (z * Size.Y)) + y].Bits;
            if (((current ^ data) & 15) != 0)
            {
                this.Blocks[((x * FlattenOffset) + (z * Size.Y)) + y].Bits = data;
            }
        }

        /// <summary>
        /// The coordinates are bytes and cannot be negative, so only the upper limits need
        /// checking.
        /// </summary>
        internal bool IsOutOfBounds(byte x, byte y, byte z)
        {
            return ((x >= Size.X) || ((y >= Size.Y) || (z >= Size.Z)));
        }

        /// <summary>
        /// Reads a local cell through the flat layout; with the default size, (1, 3, 2) gives 1 *
        /// 2048 + 2 * 128 + 3 = 2307.
        /// </summary>
        internal BlockState BlockAt(byte x, byte y, byte z, bool stall)
        {
            return this.GetBlockByIndex((long)(((x * FlattenOffset) + (z * Size.Y)) + y), stall);
        }

        internal BlockState GetBlockByIndex(long i, bool stall)
        {
            return this.Blocks[i];
        }

        /// <summary>
        /// Reads a block by coordinates relative to this chunk and allows x or z to go past either
        /// edge. A height outside 0 to Max.Y, or a cell whose neighbor link is null, yields
        /// NullState.
        /// </summary>
        internal BlockState GetBlockWorld(int x, int y, int z, bool stall)
        {
            if ((y < 0) || (y > Max.Y))
            {
                return BlockState.NullState;
            }

            if ((x >= 0) && ((z >= 0) && ((x < Size.X) && (z < Size.Z))))
            {
                return this.BlockAt((byte) x, (byte) y, (byte) z, stall);
            }
            
            // Coordinates past an edge are wrapped to the opposite edge of the neighbor: a
            // negative value becomes Max and any value above 15 becomes 0. A value far past the
            // edge therefore still reads only the neighbor's edge cell.
            int localX = x;
            int localZ = z;
            WeldaVo.Guncraft.Chunk neighbor = null;
            if (x < 0)
            {
                localX = Max.X;
            }
            else if (x > 15)
            {
                localX = 0;
            }
            if (z < 0)
            {
                localZ = Max.Z;
            }
            else if (z > 15)
            {
                localZ = 0;
            }
            // A coordinate counts as wrapped when it differs from the input. Example: (16, 10, -1)
            // wraps to (0, 10, 15) and selects SouthWestChunk.
            if ((localX != x) && (localX == 0))
            {
                if ((localZ != z) && (localZ == 0))
                {
                    neighbor = this.SouthEastChunk;
                }
                else if ((localZ != z) && (localZ == 15))
                {
                    neighbor = this.SouthWestChunk;
                }
                else
                {
                    neighbor = this.SouthChunk;
                }
            }
            else if ((localX != x) && (localX == 15))
            {
                if ((localZ != z) && (localZ == 0))
                {
                    neighbor = this.NorthEastChunk;
                }
                else if ((localZ != z) && (localZ == 15))
                {
                    neighbor = this.NorthWestChunk;
                }
                else
                {
                    neighbor = this.NorthChunk;
                }
            }
            else if ((localZ != z) && (localZ == 0))
            {
                neighbor = this.EastChunk;
            }
            else if ((localZ != z) && (localZ == 15))
            {
                neighbor = this.WestChunk;
            }
            if (neighbor == null)
            {
                return BlockState.NullState;
            }
            return neighbor.BlockAt((byte) localX, (byte) y, (byte) localZ, stall);
        }

        /// <summary>
        /// Maps one of the eight horizontal directions to its neighbor link; any other Direction
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        internal WeldaVo.Guncraft.Chunk GetNeighbor(Direction face)
        {
            switch (face)
            {
                case Direction.East:
                    return this.EastChunk;

                case Direction.West:
                    return this.WestChunk;

                case Direction.North:
                    return this.NorthChunk;

                case Direction.South:
                    return this.SouthChunk;

                case Direction.NorthWest:
                    return this.NorthWestChunk;

                case Direction.SouthWest:
                    return this.SouthWestChunk;

                case Direction.NorthEast:
                    return this.NorthEastChunk;

                case Direction.SouthEast:
                    return this.SouthEastChunk;
            }
            throw new ArgumentOutOfRangeException("face");
        }

        public override string ToString()
        {
            // Puts a prefix from StringTable in front of Index.
            return (StringTable.ckg(-916700276) + this.Index);
        }

        /// <summary>
        /// Rebuilds both bounds with a full scan, which UpdateBounds cannot do because it only
        /// widens them. The first pass goes upward by y, then x, then z, and stops at the first
        /// water or transparent block. The second pass goes downward from the top and stops at the
        /// first non-empty block. When a pass finds nothing, the reset value stays.
        /// </summary>
        internal void RecalculateBounds()
        {
            this.HighestSolid = new WeldaVo.Guncraft.Vector3byte(0, 0, 0);
            this.LowestSolid = new WeldaVo.Guncraft.Vector3byte(0, Size.Y, 0);
            bool found = false;
            for (byte y = 0; (y < Size.Y) && !found; y = (byte) (y + 1))
            {
                for (byte x = 0; (x < Size.X) && !found; x = (byte) (x + 1))
                {
                    // rowBase fixes x and y, and adding z * Size.Y steps along z.
                    int rowBase = (x * FlattenOffset) + y;
                    for (byte z = 0; z < Size.Z; z = (byte) (z + 1))
                    {
                        WeldaVo.Guncraft.model.BlockType type = this.Blocks[rowBase + (z * Size.Y)].BlockType;
                        if ((type == WeldaVo.Guncraft.model.BlockType.XYZ_Water) || BlockTable.Blocks[(int) type].IsTransparent)
                        {
                            this.LowestSolid = new WeldaVo.Guncraft.Vector3byte(x, y, z);
                            found = true;
                            break;
                        }
                    }
                }
            }
            found = false;
            for (int top = Size.Y - 1; (top >= 0) && !found; top--)
            {
                for (byte x = 0; (x < Size.X) && !found; x = (byte) (x + 1))
                {
                    int rowBase = (x * FlattenOffset) + top;
                    for (byte z = 0; z < Size.Z; z = (byte) (z + 1))
                    {
                        WeldaVo.Guncraft.model.BlockType type = this.Blocks[rowBase + (z * Size.Y)].BlockType;
                        if (!BlockTable.Blocks[(int) type].IsEmpty)
                        {
                            this.HighestSolid = new WeldaVo.Guncraft.Vector3byte(x, (byte) top, z);
                            found = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widens the bounds for one written block: a water or transparent block lowers
        /// LowestSolid, and a non-empty block raises HighestSolid. Writing an empty block never
        /// narrows them.
        /// </summary>
        internal void UpdateBounds(BlockState block, byte x, byte y, byte z)
        {
            if ((block.BlockType == WeldaVo.Guncraft.model.BlockType.XYZ_Water) && (this.LowestSolid.Y > y))
            {
                this.LowestSolid = new WeldaVo.Guncraft.Vector3byte(x, y, z);
            }
            if (BlockTable.Blocks[(int) block.BlockType].IsTransparent && (this.LowestSolid.Y > y))
            {
                this.LowestSolid = new WeldaVo.Guncraft.Vector3byte(x, y, z);
            }
            if (!BlockTable.Blocks[(int) block.BlockType].IsEmpty && (this.HighestSolid.Y < y))
            {
                this.HighestSolid = new WeldaVo.Guncraft.Vector3byte(x, y, z);
            }
        }

        /// <summary>
        /// Inverts the flat layout and adds the chunk's Position. Example with the default size: i
        /// = 2307 gives x = 2307 / 2048 = 1, y = 2307 % 128 = 3 and z = (2307 / 128) % 16 = 18 % 16
        /// = 2.
        /// </summary>
        internal WeldaVo.Guncraft.Vector3uint GetWorldBlockPosition(int i)
        {
            return new WeldaVo.Guncraft.Vector3uint(this.Position.X + (uint) (i / FlattenOffset), this.Position.Y + (uint) (i % Size.Y), (uint) (this.Position.Z + ((i / Size.Y) % Size.Z)));
        }

        /// <summary>
        /// Moves every column by one cell. Type 1 shifts up, drops the top cell and puts Stone at y
        /// = 0. Any other value shifts down, drops y = 0 and puts EmptyState at the top. The bounds
        /// are not updated here, so they match the blocks again only after RecalculateBounds.
        /// </summary>
        internal void ShiftBlocks(int type)
        {
            if (type == 1)
            {
                for (int x = 0; x < Size.X; x++)
                {
                    for (int z = 0; z < Size.Z; z++)
                    {
                        int column = (x * FlattenOffset) + (z * Size.Y);
                        // The loop goes downward so that each cell is copied before it is
                        // overwritten; an upward loop would copy y = 0 into the whole column.
                        for (int y = Size.Y - 2; y >= 0; y--)
                        {
                            this.Blocks[column + y + 1] = this.Blocks[column + y];
                        }
                        this.Blocks[column] = new BlockState(WeldaVo.Guncraft.model.BlockType.XYZ_Stone);
                    }
                }
            }
            else
            {
                for (int x = 0; x < Size.X; x++)
                {
                    for (int z = 0; z < Size.Z; z++)
                    {
                        int column = (x * FlattenOffset) + (z * Size.Y);
                        // The loop goes upward so that each cell is read before the copy from the
                        // cell above replaces it.
                        for (int y = 1; y < Size.Y; y++)
                        {
                            this.Blocks[(column + y) - 1] = this.Blocks[column + y];
                        }
                        this.Blocks[(column + Size.Y) - 1] = BlockState.EmptyState;
                    }
                }
            }
        }

        /// <summary>
        /// Scans down from HighestSolid.Y for the first ray-castable block, so the result is
        /// correct only while HighestSolid is at or above the real top. y = 0 is never tested, so a
        /// column whose only ray-castable block is at the bottom also returns 0, the same as a
        /// column with none.
        /// </summary>
        internal uint HighestSolidBlockInColumn(byte x, byte z)
        {
            for (byte y = this.HighestSolid.Y; y > 0; y = (byte) (y - 1))
            {
                if (BlockTable.Blocks[(int) this.BlockAt(x, y, z, false).BlockType].IsRayCastable)
                {
                    return y;
                }
            }
            return 0;
        }

        /// <summary>
        /// Scans up from y = 0 and returns Size.Y, one past the last valid height, when the column
        /// holds no ray-castable block.
        /// </summary>
        internal uint FindLowestSolid(byte x, byte z)
        {
            for (byte y = 0; y < Size.Y; y = (byte) (y + 1))
            {
                if (BlockTable.Blocks[(int) this.BlockAt(x, y, z, false).BlockType].IsRayCastable)
                {
                    return y;
                }
            }
            return Size.Y;
        }
    }
}
