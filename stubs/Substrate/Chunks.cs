// Stands in for the Substrate library (Minecraft world files): chunks, their blocks and the chunk manager over region files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Substrate.Core;

namespace Substrate
{
    public interface IChunk
    {
        AlphaBlockCollection Blocks { get; }
    }

    public class AlphaBlock
    {
        public int ID;

        public AlphaBlock(int id)
        {
            this.ID = id;
        }
    }

    // Block ids of one chunk, indexed [x, y, z].
    public class AlphaBlockCollection
    {
        private readonly int[,,] ids;

        public AlphaBlockCollection(int[,,] ids)
        {
            this.ids = ids;
        }

        public int XDim { get { return this.ids.GetLength(0); } }
        public int YDim { get { return this.ids.GetLength(1); } }
        public int ZDim { get { return this.ids.GetLength(2); } }

        public AlphaBlock GetBlock(int x, int y, int z)
        {
            return new AlphaBlock(this.ids[x, y, z]);
        }
    }

    // A chunk in a region file; its blocks are read on first use.
    public class ChunkRef : IChunk
    {
        private readonly string regionFile;
        private readonly int index;
        private AlphaBlockCollection blocks;

        internal ChunkRef(string regionFile, int index, int x, int z)
        {
            this.regionFile = regionFile;
            this.index = index;
            this.X = x;
            this.Z = z;
        }

        public int X { get; private set; }
        public int Z { get; private set; }

        public AlphaBlockCollection Blocks
        {
            get
            {
                if (this.blocks == null)
                    this.blocks = new AlphaBlockCollection(ReadBlocks(RegionChunkManager.ReadChunk(this.regionFile, this.index)));
                return this.blocks;
            }
        }

        private static int[,,] ReadBlocks(Dictionary<string, object> root)
        {
            var level = root.ContainsKey("Level") ? (Dictionary<string, object>)root["Level"] : root;
            if (level.ContainsKey("Sections"))
            {
                // Anvil: 16 sections of 16x16x16, index y * 256 + z * 16 + x, optional high nibbles in "Add".
                var ids = new int[16, 256, 16];
                foreach (Dictionary<string, object> section in (List<object>)level["Sections"])
                {
                    if (!section.ContainsKey("Blocks"))
                        continue;
                    int baseY = Convert.ToInt32(section["Y"]) * 16;
                    var low = (byte[])section["Blocks"];
                    var add = section.ContainsKey("Add") ? (byte[])section["Add"] : null;
                    for (int i = 0; i < low.Length && baseY >= 0 && baseY < 256; i++)
                    {
                        int high = add == null ? 0 : ((i & 1) == 0 ? add[i >> 1] & 15 : add[i >> 1] >> 4);
                        ids[i & 15, baseY + (i >> 8), (i >> 4) & 15] = low[i] | (high << 8);
                    }
                }
                return ids;
            }
            // MCRegion: 16x128x16, index y + z * 128 + x * 2048.
            var old = new int[16, 128, 16];
            var bytes = (byte[])level["Blocks"];
            for (int i = 0; i < bytes.Length && i < 32768; i++)
                old[i >> 11, i & 127, (i >> 7) & 15] = bytes[i];
            return old;
        }
    }
}

namespace Substrate.Core
{
    public interface IChunkManager : IEnumerable<ChunkRef>
    {
        IChunk GetChunk(int cx, int cz);
    }

    public struct Vector3
    {
        public double X;
        public double Y;
        public double Z;
    }

    // Region files r.<rx>.<rz>.mca/.mcr: 1024 chunk locations (sector offset, sector count) then the chunks,
    // each a big-endian length, a compression byte (1 gzip, 2 zlib) and the NBT data.
    internal class RegionChunkManager : IChunkManager
    {
        private readonly string regionPath;
        private readonly string extension;

        public RegionChunkManager(string regionPath, string extension)
        {
            this.regionPath = regionPath;
            this.extension = extension;
        }

        public IChunk GetChunk(int cx, int cz)
        {
            string file = Path.Combine(this.regionPath, "r." + (cx >> 5) + "." + (cz >> 5) + this.extension);
            int index = (cx & 31) + (cz & 31) * 32;
            if (!File.Exists(file) || ReadLocations(file)[index] == 0)
                return null;
            return new ChunkRef(file, index, cx, cz);
        }

        public IEnumerator<ChunkRef> GetEnumerator()
        {
            foreach (string file in Directory.GetFiles(this.regionPath, "r.*" + this.extension))
            {
                string[] parts = Path.GetFileName(file).Split('.');
                int rx, rz;
                if (parts.Length != 4 || !int.TryParse(parts[1], out rx) || !int.TryParse(parts[2], out rz))
                    continue;
                int[] locations = ReadLocations(file);
                for (int i = 0; i < 1024; i++)
                {
                    if (locations[i] != 0)
                        yield return new ChunkRef(file, i, rx * 32 + (i & 31), rz * 32 + (i >> 5));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private static int[] ReadLocations(string file)
        {
            var locations = new int[1024];
            using (var stream = File.OpenRead(file))
            {
                var header = new byte[4096];
                int read = stream.Read(header, 0, header.Length);
                for (int i = 0; i < 1024 && i * 4 + 3 < read; i++)
                    locations[i] = (header[i * 4] << 24) | (header[i * 4 + 1] << 16) | (header[i * 4 + 2] << 8) | header[i * 4 + 3];
            }
            return locations;
        }

        internal static Dictionary<string, object> ReadChunk(string file, int index)
        {
            int location = ReadLocations(file)[index];
            using (var stream = File.OpenRead(file))
            {
                stream.Position = (long)(location >> 8) * 4096;
                var head = new byte[5];
                if (stream.Read(head, 0, 5) != 5)
                    throw new EndOfStreamException();
                int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                var data = new byte[length - 1];
                if (stream.Read(data, 0, data.Length) != data.Length)
                    throw new EndOfStreamException();
                Stream payload = head[4] == 1
                    ? (Stream)new GZipStream(new MemoryStream(data), CompressionMode.Decompress)
                    : new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress);
                using (payload)
                    return NbtReader.ReadRoot(payload);
            }
        }
    }
}
