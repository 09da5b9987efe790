// Stands in for the Substrate library (Minecraft world files): a world folder with level.dat and region files.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Substrate.Core;

namespace Substrate
{
    public class NbtWorld
    {
        private readonly string regionPath;
        private readonly string extension;

        private NbtWorld(string regionPath, string extension)
        {
            this.regionPath = regionPath;
            this.extension = extension;
        }

        // Null when the folder holds no level.dat or no region folder. level.dat (gzip NBT) gives Data.version:
        // 19133 Anvil (.mca), 19132 MCRegion (.mcr).
        public static NbtWorld Open(string path)
        {
            string levelPath = Path.Combine(path, "level.dat");
            string regionPath = Path.Combine(path, "region");
            if (!File.Exists(levelPath) || !Directory.Exists(regionPath))
                return null;
            Dictionary<string, object> level;
            using (var stream = new GZipStream(File.OpenRead(levelPath), CompressionMode.Decompress))
                level = NbtReader.ReadRoot(stream);
            var data = level == null || !level.ContainsKey("Data") ? null : (Dictionary<string, object>)level["Data"];
            object version = data != null && data.ContainsKey("version") ? data["version"] : null;
            if (version is int && (int)version == 19133)
                return new NbtWorld(regionPath, ".mca");
            if (version is int && (int)version == 19132)
                return new NbtWorld(regionPath, ".mcr");
            return null;
        }

        public IChunkManager GetChunkManager()
        {
            return new RegionChunkManager(this.regionPath, this.extension);
        }
    }
}
