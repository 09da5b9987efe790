// Stands in for the Substrate library (Minecraft world files): a world folder with level.dat and region files.
using System.IO;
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

        // Null when the folder holds no level.dat or no region files (Anvil .mca first, else MCRegion .mcr).
        public static NbtWorld Open(string path)
        {
            string regionPath = Path.Combine(path, "region");
            if (!File.Exists(Path.Combine(path, "level.dat")) || !Directory.Exists(regionPath))
                return null;
            if (Directory.GetFiles(regionPath, "r.*.mca").Length > 0)
                return new NbtWorld(regionPath, ".mca");
            if (Directory.GetFiles(regionPath, "r.*.mcr").Length > 0)
                return new NbtWorld(regionPath, ".mcr");
            return null;
        }

        public IChunkManager GetChunkManager()
        {
            return new RegionChunkManager(this.regionPath, this.extension);
        }
    }
}
