namespace WeldaVo.Guncraft
{
    using WeldaVo.Guncraft.model;
    using System;
    using System.Collections.Generic;

    internal sealed class Chunk
    {
        private static readonly List<WeldaVo.Guncraft.Chunk> Pool;
        internal static int LayerStride;
        internal WeldaVo.Guncraft.BlockState[] Blocks;
        internal WeldaVo.Guncraft.BlockPos Origin;
        internal WeldaVo.Guncraft.BlockPos Coordinate;
        internal WeldaVo.Guncraft.Rgb HighestSolid;
        internal WeldaVo.Guncraft.Rgb LowestSolid;
        internal bool IsDirty;
        internal WeldaVo.Guncraft.Chunk EastChunk;
        internal WeldaVo.Guncraft.Chunk NorthEastChunk;
        internal WeldaVo.Guncraft.Chunk NorthChunk;
        internal WeldaVo.Guncraft.Chunk NorthWestChunk;
        internal WeldaVo.Guncraft.Chunk WestChunk;
        internal WeldaVo.Guncraft.Chunk SouthWestChunk;
        internal WeldaVo.Guncraft.Chunk SouthChunk;
        internal WeldaVo.Guncraft.Chunk SouthEastChunk;
        private static int PoolIndex;
        internal static WeldaVo.Guncraft.Rgb DefaultSize;
        internal static WeldaVo.Guncraft.Rgb MaxLocal;
        private static int PoolReserve;

        static Chunk()
        {
            DefaultSize = new WeldaVo.Guncraft.Rgb(0x10, 0x80, 0x10);
            MaxLocal = new WeldaVo.Guncraft.Rgb(15, 0x7f, 15);
            Pool = new List<WeldaVo.Guncraft.Chunk>(0x226);
            LayerStride = 0x800;
            PoolReserve = 100;
            for (int i = 0; i < 550; i++)
            {
                Pool.Add(new WeldaVo.Guncraft.Chunk());
            }
            PoolIndex = 0;
        }

        private Chunk()
        {
            this.Blocks = new WeldaVo.Guncraft.BlockState[((DefaultSize.Red * DefaultSize.Blue) * DefaultSize.Green)];
            this.IsDirty = true;
        }

        public static WeldaVo.Guncraft.Chunk Acquire(WeldaVo.Guncraft.BlockPos chunkIndex)
        {
            if (PoolIndex >= Pool.Count)
            {
                Pool.Add(new WeldaVo.Guncraft.Chunk());
            }
            WeldaVo.Guncraft.Chunk chunk = Pool[PoolIndex++];
            chunk.Initialize(chunkIndex);
            return chunk;
        }

        internal static void ReleasePool()
        {
            Pool.Clear();
            PoolIndex = 0;
            GC.Collect();
        }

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

        internal static void ResizeAll(byte newMaxHeight)
        {
            DefaultSize = new WeldaVo.Guncraft.Rgb(DefaultSize.Red, newMaxHeight, DefaultSize.Blue);
            MaxLocal = new WeldaVo.Guncraft.Rgb((byte) (DefaultSize.Red - 1), (byte) (DefaultSize.Green - 1), (byte) (DefaultSize.Blue - 1));
            LayerStride = DefaultSize.Blue * DefaultSize.Green;
            for (int i = 0; i < Pool.Count; i++)
            {
                if (i >= PoolIndex)
                {
                    Pool[i].Blocks = new WeldaVo.Guncraft.BlockState[((DefaultSize.Red * DefaultSize.Blue) * DefaultSize.Green)];
                }
                else
                {
                    Pool[i].ResizeHeight(newMaxHeight);
                }
                GC.Collect();
            }
        }

        private void ResizeHeight(byte newMaxHeight)
        {
            WeldaVo.Guncraft.BlockState[] resized = new WeldaVo.Guncraft.BlockState[((DefaultSize.Red * DefaultSize.Blue) * DefaultSize.Green)];
            int oldHeight = (newMaxHeight == 0x80) ? 0xff : 0x80;
            int oldStride = DefaultSize.Blue * oldHeight;
            for (int x = 0; x < DefaultSize.Red; x++)
            {
                for (int z = 0; z < DefaultSize.Blue; z++)
                {
                    int newBase = (x * LayerStride) + (z * DefaultSize.Green);
                    int oldBase = (x * oldStride) + (z * oldHeight);
                    for (int y = 0; y < DefaultSize.Green; y++)
                    {
                        if (y >= 0x80)
                        {
                            resized[newBase + y] = WeldaVo.Guncraft.BlockState.EmptyState;
                        }
                        else
                        {
                            resized[newBase + y] = this.Blocks[oldBase + y];
                        }
                    }
                }
            }
            this.Blocks = resized;
            this.RecalculateBounds();
        }

        private void Initialize(WeldaVo.Guncraft.BlockPos chunkIndex)
        {
            this.Coordinate = chunkIndex;
            this.HighestSolid = new WeldaVo.Guncraft.Rgb(0, 0, 0);
            this.LowestSolid = new WeldaVo.Guncraft.Rgb(0, DefaultSize.Green, 0);
            this.EastChunk = this.WestChunk = (this.NorthChunk = (this.SouthChunk = (this.NorthEastChunk = (this.SouthEastChunk = (this.NorthWestChunk = (this.SouthWestChunk = null))))));
            ((WeldaVo.Guncraft.KeyedChunkMap<WeldaVo.Guncraft.Chunk>) WeldaVo.Guncraft.ChunkQueries.Chunks).RemoveChunkAt(chunkIndex.nb, chunkIndex.nd);
            WeldaVo.Guncraft.ChunkQueries.Chunks.SetChunk(chunkIndex.nb, chunkIndex.nd, this);
            this.Origin = new WeldaVo.Guncraft.BlockPos(chunkIndex.nb * DefaultSize.Red, chunkIndex.nc * DefaultSize.Green, chunkIndex.nd * DefaultSize.Blue);
        }

        internal void SetBlock(byte x, byte y, byte z, WeldaVo.Guncraft.BlockState block)
        {
            this.UpdateBounds(block, x, y, z);
            int index = ((x * LayerStride) + (z * DefaultSize.Green)) + y;
            this.Blocks[index] = block;
        }

        internal void SetLight(byte x, byte y, byte z, byte data)
        {
            byte current = this.Blocks[((x * LayerStride) + (z * DefaultSize.Green)) + y].Bits;
            if (((current ^ data) & 15) != 0)
            {
                this.Blocks[((x * LayerStride) + (z * DefaultSize.Green)) + y].Bits = data;
            }
        }

        internal bool IsOutOfBounds(byte x, byte y, byte z)
        {
            return ((x >= DefaultSize.Red) || ((y >= DefaultSize.Green) || (z >= DefaultSize.Blue)));
        }

        internal WeldaVo.Guncraft.BlockState GetBlockLocal(byte x, byte y, byte z, bool stall)
        {
            return this.GetBlockByIndex((long)(((x * LayerStride) + (z * DefaultSize.Green)) + y), stall);
        }

        internal WeldaVo.Guncraft.BlockState GetBlockByIndex(long i, bool stall)
        {
            return this.Blocks[i];
        }

        internal WeldaVo.Guncraft.BlockState GetBlockWorld(int x, int y, int z, bool stall)
        {
            if ((y < 0) || (y > MaxLocal.Green))
            {
                return WeldaVo.Guncraft.BlockState.NullState;
            }

            if ((x >= 0) && ((z >= 0) && ((x < DefaultSize.Red) && (z < DefaultSize.Blue))))
            {
                return this.GetBlockLocal((byte) x, (byte) y, (byte) z, stall);
            }
            
            int localX = x;
            int localZ = z;
            WeldaVo.Guncraft.Chunk neighbor = null;
            if (x < 0)
            {
                localX = MaxLocal.Red;
            }
            else if (x > 15)
            {
                localX = 0;
            }
            if (z < 0)
            {
                localZ = MaxLocal.Blue;
            }
            else if (z > 15)
            {
                localZ = 0;
            }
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
                return WeldaVo.Guncraft.BlockState.NullState;
            }
            return neighbor.GetBlockLocal((byte) localX, (byte) y, (byte) localZ, stall);
        }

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
            return (WeldaVo.Guncraft.StringTable.ckg(-916700276) + this.Coordinate);
        }

        internal void RecalculateBounds()
        {
            this.HighestSolid = new WeldaVo.Guncraft.Rgb(0, 0, 0);
            this.LowestSolid = new WeldaVo.Guncraft.Rgb(0, DefaultSize.Green, 0);
            bool found = false;
            for (byte y = 0; (y < DefaultSize.Green) && !found; y = (byte) (y + 1))
            {
                for (byte x = 0; (x < DefaultSize.Red) && !found; x = (byte) (x + 1))
                {
                    int rowBase = (x * LayerStride) + y;
                    for (byte z = 0; z < DefaultSize.Blue; z = (byte) (z + 1))
                    {
                        WeldaVo.Guncraft.model.BlockType type = this.Blocks[rowBase + (z * DefaultSize.Green)].BlockType;
                        if ((type == WeldaVo.Guncraft.model.BlockType.XYZ_Water) || WeldaVo.Guncraft.BlockTable.pc[(int) type].ph)
                        {
                            this.LowestSolid = new WeldaVo.Guncraft.Rgb(x, y, z);
                            found = true;
                            break;
                        }
                    }
                }
            }
            found = false;
            for (int top = DefaultSize.Green - 1; (top >= 0) && !found; top--)
            {
                for (byte x = 0; (x < DefaultSize.Red) && !found; x = (byte) (x + 1))
                {
                    int rowBase = (x * LayerStride) + top;
                    for (byte z = 0; z < DefaultSize.Blue; z = (byte) (z + 1))
                    {
                        WeldaVo.Guncraft.model.BlockType type = this.Blocks[rowBase + (z * DefaultSize.Green)].BlockType;
                        if (!WeldaVo.Guncraft.BlockTable.pc[(int) type].pz)
                        {
                            this.HighestSolid = new WeldaVo.Guncraft.Rgb(x, (byte) top, z);
                            found = true;
                            break;
                        }
                    }
                }
            }
        }

        internal void UpdateBounds(WeldaVo.Guncraft.BlockState block, byte x, byte y, byte z)
        {
            if ((block.BlockType == WeldaVo.Guncraft.model.BlockType.XYZ_Water) && (this.LowestSolid.Green > y))
            {
                this.LowestSolid = new WeldaVo.Guncraft.Rgb(x, y, z);
            }
            if (WeldaVo.Guncraft.BlockTable.pc[(int) block.BlockType].ph && (this.LowestSolid.Green > y))
            {
                this.LowestSolid = new WeldaVo.Guncraft.Rgb(x, y, z);
            }
            if (!WeldaVo.Guncraft.BlockTable.pc[(int) block.BlockType].pz && (this.HighestSolid.Green < y))
            {
                this.HighestSolid = new WeldaVo.Guncraft.Rgb(x, y, z);
            }
        }

        internal WeldaVo.Guncraft.BlockPos WorldCoordinateOf(int i)
        {
            return new WeldaVo.Guncraft.BlockPos(this.Origin.nb + (uint) (i / LayerStride), this.Origin.nc + (uint) (i % DefaultSize.Green), (uint) (this.Origin.nd + ((i / DefaultSize.Green) % DefaultSize.Blue)));
        }

        internal void ShiftBlocks(int type)
        {
            if (type == 1)
            {
                for (int x = 0; x < DefaultSize.Red; x++)
                {
                    for (int z = 0; z < DefaultSize.Blue; z++)
                    {
                        int column = (x * LayerStride) + (z * DefaultSize.Green);
                        for (int y = DefaultSize.Green - 2; y >= 0; y--)
                        {
                            this.Blocks[column + y + 1] = this.Blocks[column + y];
                        }
                        this.Blocks[column] = new WeldaVo.Guncraft.BlockState(WeldaVo.Guncraft.model.BlockType.XYZ_Stone);
                    }
                }
            }
            else
            {
                for (int x = 0; x < DefaultSize.Red; x++)
                {
                    for (int z = 0; z < DefaultSize.Blue; z++)
                    {
                        int column = (x * LayerStride) + (z * DefaultSize.Green);
                        for (int y = 1; y < DefaultSize.Green; y++)
                        {
                            this.Blocks[(column + y) - 1] = this.Blocks[column + y];
                        }
                        this.Blocks[(column + DefaultSize.Green) - 1] = WeldaVo.Guncraft.BlockState.EmptyState;
                    }
                }
            }
        }

        internal uint FindHighestSolid(byte x, byte z)
        {
            for (byte y = this.HighestSolid.Green; y > 0; y = (byte) (y - 1))
            {
                if (WeldaVo.Guncraft.BlockTable.pc[(int) this.GetBlockLocal(x, y, z, false).BlockType].pe)
                {
                    return y;
                }
            }
            return 0;
        }

        internal uint FindLowestSolid(byte x, byte z)
        {
            for (byte y = 0; y < DefaultSize.Green; y = (byte) (y + 1))
            {
                if (WeldaVo.Guncraft.BlockTable.pc[(int) this.GetBlockLocal(x, y, z, false).BlockType].pe)
                {
                    return y;
                }
            }
            return DefaultSize.Green;
        }
    }
}
