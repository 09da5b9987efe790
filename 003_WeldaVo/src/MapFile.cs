/*
 * Reads a custom map file stored as a gzip stream containing a version, a name, a run of match and
 * rule settings, spawn points, a weapon index and trailing marker data. ReadHeader reads only the
 * name. Load first hashes the file through ComputeHash, then parses the whole stream into a
 * MapInfo that carries that hash, and fills Difficulty, SpawnPoints and Weapon. Fields introduced
 * in later versions are read only when the stored version is high enough; otherwise defaults are
 * used. Field order in Load must match the file exactly, since each read continues where the
 * previous one stopped.
 */
using System.Collections.Generic;
using System.IO;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;
using Ionic.Zlib;
using Microsoft.Xna.Framework;

sealed class MapFile : FileEntry
{
    public MapFile() { }
    internal MapInfo Info;
    internal WeaponKind Weapon;
    internal List<Vector3> SpawnPoints = new List<Vector3>();

    int reserved;
    int reservedCount;
    Vector3 origin = Vector3.Zero;
    bool flag;
    internal bool IsLoaded;
    internal bool HasLatestFormat;
    /// <summary>
    /// Kept as this value unless a file of version 6 or later stores its own byte.
    /// </summary>
    internal Difficulty Difficulty = (Difficulty)7;

    /// <summary>
    /// The weapon number in version 2 and later files is a position in this array, so the order
    /// matters. A stored number outside 0..6 throws IndexOutOfRangeException.
    /// </summary>
    internal static readonly WeaponKind[] WeaponList =
    {
        WeaponKind.XYZ_AssaultRifle,
        WeaponKind.XYZ_LightMachineGun,
        WeaponKind.XYZ_BlockBuster,
        WeaponKind.XYZ_Pistol,
        WeaponKind.XYZ_Shotgun,
        WeaponKind.XYZ_SubmachineGun,
        WeaponKind.XYZ_SniperRifle
    };

    internal override void ReadHeader()
    {
        using var stream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        var gzip = new GZipStream(stream, CompressionMode.Decompress, CompressionLevel.Default, false);
        try
        {
            var reader = new BinaryReader(gzip);
            // The version is skipped unchecked, so ReadHeader accepts files that Load would
            // reject.
            reader.ReadInt32();

            Name = reader.ReadString();

            gzip.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
            reader.Close();

            gzip.Close();
        }
        finally
        {
            gzip?.Dispose();
        }
    }

    internal override void Load()
    {
        // Hashing runs before parsing so Hash is already set when it is passed into MapInfo.
        // ComputeHash opens and decompresses the file on its own.
        ComputeHash();

        using var stream = File.Open(Path, FileMode.Open, FileAccess.Read,
                                              FileShare.Read);
        var gzip = new GZipStream(stream, CompressionMode.Decompress,
                                             CompressionLevel.Default, false);
        try
        {
            var reader = new BinaryReader(gzip);
            var version = reader.ReadInt32();
            // Versions above 7 are refused with an IOException. Every version up to 7 is parsed,
            // with the version checks below supplying defaults for older files.
            if (version > 7)
            {
                throw new IOException(StringTable.ckg(-916700195));
            }

            HasLatestFormat = version >= 7;
            Name = reader.ReadString();
            var spawnFirst = reader.ReadInt32();
            var spawnSecond = reader.ReadInt32();
            var spawnFlag = reader.ReadBoolean();
            var mode = (AttackMode)reader.ReadByte();
            var roundValue = reader.ReadInt32();
            var health = reader.ReadInt32();
            var setting1 = reader.ReadInt32();
            var setting2 = reader.ReadInt32();
            var setting3 = reader.ReadInt32();
            var setting4 = reader.ReadInt32();
            var setting5 = reader.ReadInt32();
            var setting6 = reader.ReadInt32();
            var settingFactor = reader.ReadSingle();
            var settingFlag = reader.ReadBoolean();
            var ammo = reader.ReadInt32();
            var respawns = reader.ReadBoolean();
            var settingScale = reader.ReadSingle();
            var spread = reader.ReadInt32();
            var roundLimit = reader.ReadInt32();
            var delay = reader.ReadInt32();
            var reload = reader.ReadInt32();
            var speed = reader.ReadSingle();
            var silent = reader.ReadBoolean();
            var roundOption1 = false;
            if (version >= 3)
            {
                roundOption1 = reader.ReadBoolean();
            }

            var roundOption2 = false;
            if (version >= 4)
            {
                roundOption2 = reader.ReadBoolean();
            }

            // Uses the custom-map MapInfo constructor with the file hash as its id, so Weapon
            // there becomes None and the team is the default ItemCategory. Fixed values such as
            // the 0.2 multiplier, friendly set to true and limit 1 are supplied here rather than
            // read from the file.
            Info = new MapInfo(Hash, Name, default(ItemCategory), mode, new MatchSettings(settingFlag,
                                                                         setting1,
                                                                         setting2,
                                                                         setting3,
                                                                         setting4,
                                                                         setting5,
                                                                         setting6,
                                                                         settingFactor,
                                                                         settingScale),
                         new RuleSet(health, 0.2f, speed, ammo, spread, delay, true, respawns,
                                         0f, reload, silent, 1),
                         new TeamStyle(Color.Gray, respawns, false, null),
                         new SpawnSlot(spawnFirst, spawnSecond, spawnFlag,
                                         !respawns),
                         new RoundRules(false, roundValue, roundLimit, 0, roundOption1, roundOption2), false);

            if (version >= 6)
            {
                Difficulty = (Difficulty)reader.ReadByte();
            }
            // Files older than version 5 contain exactly one spawn point with no count before it.
            var spawnCount = version >= 5
                                 ? reader.ReadInt32()
                                 : 1;
            for (var i = 0; i < spawnCount; i++)
            {
                // C# evaluates arguments left to right, so the three floats are read as X, Y and Z
                // in stream order.
                SpawnPoints.Add(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
            }

            flag = reader.ReadBoolean();
            if (version >= 2)
            {
                Weapon = WeaponList[reader.ReadInt32()];
            }
            else
            {
                Weapon = WeaponKind.XYZ_AssaultRifle;
            }
            // Both counts are read before either list. Each marker takes three floats and three
            // bytes (15 bytes), and each value takes two bytes. All of them are read and discarded
            // just to advance the stream.
            var markerCount = reader.ReadInt32();
            var valueCount = reader.ReadInt32();

            for (var j = 0; j < markerCount; j++)
            {
                reader.ReadSingle();
                reader.ReadSingle();
                reader.ReadSingle();
                reader.ReadByte();
                reader.ReadByte();
                reader.ReadByte();
            }

            for (var k = 0; k < valueCount; k++)
            {
                reader.ReadUInt16();
            }

            reader.Close();

            gzip.Close();
        }
        finally
        {
            gzip?.Dispose();
        }
        // Only reached when parsing completes without an exception.
        IsLoaded = true;
    }
}
