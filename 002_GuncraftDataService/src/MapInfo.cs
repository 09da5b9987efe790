using System.IO;
using Ionic.Zlib;

/// <summary>
/// A map package (gzip file whose first Int32 is the format version, then the name and the map's
/// options, as ChunkMap.SaveMap writes them; the server reads the same header in its Map class).
/// Fields an older file lacks keep their defaults; the player counts stay -1 before version 9.
/// </summary>
internal sealed class MapInfo : AssetBase
{
    internal bool SupportsCaptureTheFlag;
    internal bool AllowsPrepPhase;
    internal bool SupportsSiege;
    internal bool IsSpleefMap;
    internal bool IsRaceMap;
    internal bool VehiclesOnly;
    internal bool HoverDrones;
    internal bool UsesSpecialWeapon;
    internal int MinPlayers = -1;
    internal int MaxPlayers = -1;

    public MapInfo()
    {
    }

    internal string MapFile { get { return this.FilePath; } }

    internal override void ReadHeader()
    {
        using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (GZipStream gzip = new GZipStream(fileStream, CompressionMode.Decompress))
            {
                BinaryReader reader = new BinaryReader(gzip);
                int version = reader.ReadInt32();
                this.Name = version >= 4 ? reader.ReadString() : Path.GetFileNameWithoutExtension(this.FilePath);
                gzip.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
            }
        }
    }

    internal override void LoadFromFile()
    {
        using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (GZipStream gzip = new GZipStream(fileStream, CompressionMode.Decompress))
            {
                BinaryReader reader = new BinaryReader(gzip);
                int version = reader.ReadInt32();
                this.Name = version >= 4 ? reader.ReadString() : Path.GetFileNameWithoutExtension(this.FilePath);
                this.SupportsCaptureTheFlag = version >= 5 && reader.ReadBoolean();
                this.AllowsPrepPhase = version >= 8 && reader.ReadBoolean();
                this.SupportsSiege = version >= 10 && reader.ReadBoolean();
                this.IsSpleefMap = version >= 11 && reader.ReadBoolean();
                if (version >= 9)
                {
                    this.MinPlayers = reader.ReadInt32();
                    this.MaxPlayers = reader.ReadInt32();
                }
                if (version >= 15)
                {
                    this.VehiclesOnly = reader.ReadBoolean();
                    this.HoverDrones = reader.ReadBoolean();
                    this.UsesSpecialWeapon = reader.ReadBoolean();
                }
                if (version >= 24)
                    this.IsRaceMap = reader.ReadBoolean();
                else if (version >= 14)
                    this.IsRaceMap = reader.ReadInt32() > 0;
                gzip.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
            }
        }
    }

    // Spleef maps serve only Spleef (and FreeBuild, which takes any map).
    internal bool IsPlayableIn(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.CaptureTheFlag:
                return this.SupportsCaptureTheFlag && !this.IsSpleefMap;
            case GameMode.Race:
                return this.IsRaceMap && !this.IsSpleefMap;
            case GameMode.SiegeMode:
                return this.SupportsSiege && !this.IsSpleefMap;
            case GameMode.Spleef:
                return this.IsSpleefMap;
            case GameMode.FreeBuild:
                return true;
            default:
                return !this.IsSpleefMap;
        }
    }

    // Read by MapSelectScreen only; the map header holds no such flag.
    internal bool SupportsBots;
}
