/*
 * Loads a block structure from a gzip-compressed binary file into a dictionary keyed by block
 * position. While loading, it derives the bounds, the size, a base center, the top height, the
 * block count and a weight from tile durability. The format is a version number, a name string
 * from version 2 on, then records of three int coordinates, a kind byte and, from version 3, a
 * variant byte, read until the stream ends. LoadHeader reads only the version and name, while
 * LoadFromFile reads everything once, guarded by the loaded flag.
 */
using System;
using System.IO;
using Ionic.Zlib;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;
using System.Collections.Generic;

internal sealed class Structure : AssetBase
{
    /// <summary>
    /// Dictionary.Add requires each position to appear only once in the file; a repeat throws and
    /// stops the load.
    /// </summary>
    internal readonly Dictionary<BlockFace, Structure.BlockEntry> blocks = new Dictionary<BlockFace, Structure.BlockEntry>();

    internal double Scale;

    private int minX;

    private int maxX;

    private int minY;

    private int maxY;

    private int minZ;

    private int maxZ;

    private bool loaded;

    /// <summary>
    /// Largest Y read, as uint, reset to 0 at the start of each load.
    /// </summary>
    private uint maxHeight;

    /// <summary>
    /// Holds the sum of tile Durability while loading, then is replaced by a quarter of that sum,
    /// with a floor of 1.
    /// </summary>
    private uint weight;

    private int blockCount;

    private uint sizeX;

    private uint sizeZ;

    private uint sizeY;

    /// <summary>
    /// Midpoint of the X and Z bounds, with Y at the lowest layer.
    /// </summary>
    private BlockFace center;

    internal uint GetMaxHeight()
    {
        return this.maxHeight;
    }

    private void SetMaxHeight(uint value)
    {
        this.maxHeight = value;
    }

    internal uint GetWeight()
    {
        return this.weight;
    }

    private void SetWeight(uint value)
    {
        this.weight = value;
    }

    internal int GetBlockCount()
    {
        return this.blockCount;
    }

    private void SetBlockCount(int value)
    {
        this.blockCount = value;
    }

    internal uint GetSizeX()
    {
        return this.sizeX;
    }

    private void SetSizeX(uint value)
    {
        this.sizeX = value;
    }

    internal uint GetSizeZ()
    {
        return this.sizeZ;
    }

    private void SetSizeZ(uint value)
    {
        this.sizeZ = value;
    }

    internal uint GetSizeY()
    {
        return this.sizeY;
    }

    private void SetSizeY(uint value)
    {
        this.sizeY = value;
    }

    internal BlockFace GetCenter()
    {
        return this.center;
    }

    private void SetCenter(BlockFace value)
    {
        this.center = value;
    }

    /// <summary>
    /// Runs once per instance, since loaded is set only at the end; an exception before that point
    /// leaves loaded false.
    /// </summary>
    internal override void LoadFromFile()
    {
        bool flag = !this.loaded;
        if (flag)
        {
            // The name set here is replaced once the version is read, either from the file or
            // again from the file name.
            this.Name = System.IO.Path.GetFileNameWithoutExtension(this.FilePath);
            this.SetMaxHeight(0u);
            this.SetCenter(BlockFace.Zero);
            using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Level6, false))
                {
                    using (BinaryReader binaryReader = new BinaryReader(gzipStream))
                    {
                        // Version 2 adds a length-prefixed name string after the version, and
                        // version 3 adds a variant byte to each record.
                        uint version = binaryReader.ReadUInt32();
                        bool flag2 = version >= 2u;
                        if (flag2)
                        {
                            this.Name = binaryReader.ReadString();
                        }
                        else
                        {
                            this.Name = System.IO.Path.GetFileNameWithoutExtension(this.FilePath);
                        }
                        bool firstBlock = true;
                        try
                        {
                            // Records carry no count: the loop reads until the decompressed stream
                            // ends and BinaryReader throws EndOfStreamException, which the empty
                            // catch treats as normal completion.
                            for (;;)
                            {
                                BlockFace position = new BlockFace(binaryReader.ReadInt32(), binaryReader.ReadInt32(), binaryReader.ReadInt32());
                                this.SetMaxHeight(Math.Max((uint)position.Y, this.GetMaxHeight()));
                                // The first record seeds all six bounds, so they are not compared
                                // against the fields' starting values.
                                if (firstBlock)
                                {
                                    this.minX = this.maxX = position.X;
                                    this.minY = this.maxY = position.Y;
                                    this.minZ = this.maxZ = position.Z;
                                    firstBlock = false;
                                }
                                this.minX = Math.Min(position.X, this.minX);
                                this.minY = Math.Min(position.Y, this.minY);
                                this.minZ = Math.Min(position.Z, this.minZ);
                                this.maxX = Math.Max(position.X, this.maxX);
                                this.maxY = Math.Max(position.Y, this.maxY);
                                this.maxZ = Math.Max(position.Z, this.maxZ);
                                byte kind = binaryReader.ReadByte();
                                byte variant = 0;
                                bool flag3 = version >= 3u;
                                if (flag3)
                                {
                                    variant = binaryReader.ReadByte();
                                }
                                // The kind byte indexes TileTable.Tiles directly to add that
                                // tile's Durability to the weight.
                                this.SetWeight(this.GetWeight() + TileTable.Tiles[(int)kind].Durability);
                                this.SetBlockCount(this.GetBlockCount() + 1);
                                this.blocks.Add(position, new Structure.BlockEntry
                                {
                                    Kind = (BlockType)kind,
                                    Variant = variant
                                });
                            }
                        }
                        catch (EndOfStreamException)
                        {
                        }
                        binaryReader.Close();
                        gzipStream.Close();
                    }
                }
                fileStream.Close();
                // Sizes are inclusive, so X bounds −2 and 3 give 6; with no records the bounds
                // stay 0 and each size is 1.
                this.SetSizeX((uint)(this.maxX - this.minX + 1));
                this.SetSizeY((uint)(this.maxY - this.minY + 1));
                this.SetSizeZ((uint)(this.maxZ - this.minZ + 1));
                // Integer division truncates toward zero, so X bounds −3 and 4 give center X 0,
                // and bounds 1 and 4 give 2.
                this.SetCenter(new BlockFace((this.maxX + this.minX) / 2, this.minY, (this.maxZ + this.minZ) / 2));
                // A quarter of the durability sum, truncated, with a floor of 1: a sum of 10 gives
                // 2 and a sum of 3 gives 1.
                this.SetWeight((uint)Math.Max(1, (int)((float)this.GetWeight() * 0.25f)));
            }
            this.loaded = true;
        }
    }

    /// <summary>
    /// Reads only the version and name and leaves blocks, bounds and the loaded flag alone; here
    /// the version is read as a signed int, which matches the unsigned read for any value below
    /// 2^31.
    /// </summary>
    internal override void LoadHeader()
    {
        using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Level6, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(gzipStream))
                {
                    int version = binaryReader.ReadInt32();
                    bool flag = version >= 2;
                    if (flag)
                    {
                        this.Name = binaryReader.ReadString();
                    }
                    else
                    {
                        this.Name = System.IO.Path.GetFileNameWithoutExtension(this.FilePath);
                    }
                    gzipStream.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
                    binaryReader.Close();
                    gzipStream.Close();
                }
            }
            fileStream.Close();
        }
    }

    internal struct BlockEntry
    {
        internal BlockType Kind;

        internal byte Variant;
    }
}
