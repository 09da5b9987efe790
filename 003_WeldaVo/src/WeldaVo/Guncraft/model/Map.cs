/*
 * Reads map settings from a gzip-compressed binary map file whose first Int32 is a format version.
 * Load and ReadHeader both open the file and read that version; each later field exists only from a
 * given version on, so Load reads the fields strictly in their stored order and falls back to
 * defaults for the ones an older file lacks. PlayableOnGameMode then turns the loaded flags into a
 * yes or no for each game type.
 */
using System;
using System.IO;
using WeldaVo.Guncraft.Managers;
using Ionic.Zlib;
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft.model
{
    class Map : FileEntry
    {
        /// <summary>
        /// File format versions at which each optional field first appears; Load compares the
        /// stored version against them.
        /// </summary>
        internal const int NameVersion = 4;
        internal const int CTFVersion = 5;
        internal const int RespawnableItemsVersion = 6; // Not used since 0.9.3 (but not removed to maintain backwards compatibility)
        internal const int OldSiegeModeVersion = 8; // Not used since 0.9.8, but required for backwards compatibility
        internal const int SuggestedPlayersVersion = 9;
        internal const int NewSiegeModeVersion = 10;
        internal const int SpleefModeVersion = 11;
        internal const int PrepPhaseVersion = 12;
        internal const int CheckpointVersion = 14; // Not used since 0.9.8, but required for backwards compatibility
        internal const int RaceOptionsVersion = 15;
        internal const int VariableCheckpointSizeVersion = 16;
        internal const int AllowRaceModeVersion = 24;

        internal bool CanBeCTF;
        internal bool AllowsPrepPhase;
        internal bool CanBeSiegeMode;
        internal bool CanBeSpleefMode;
        internal bool CanBeRaceMode;

        internal bool VehiclesOnly;
        internal bool HoverDrones;    // Not Used
        internal bool ForceHookshot;  // Not Used

        /// <summary>
        /// Both stay -1 when the file is older than version 9 and stores no suggested player
        /// counts.
        /// </summary>
        internal int SuggestedPlayersMin;
        internal int SuggestedPlayersMax;

        internal override void Load()
        {
            using (FileStream fileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (GZipStream gzip = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Default, false))
                {
                    BinaryReader binaryReader = new BinaryReader(gzip);

                    // Every read below depends on the ones before it, since the stream has no
                    // field markers: a version 10 file holds, in order, the name, the CTF, prep
                    // phase and siege flags, then the two player counts, and nothing after them.
                    int version = binaryReader.ReadInt32();
                    // The catalogue (PersistentCache) calls only Load, so the name is read here
                    // as ReadHeader reads it.
                    if (version >= 4)
                        Name = binaryReader.ReadString();
                    else
                        Name = System.IO.Path.GetFileNameWithoutExtension(Path);

                    if (version >= 5)
                        CanBeCTF = binaryReader.ReadBoolean();
                    else
                        CanBeCTF = false;

                    // Because OldSiegeModeVersion is below PrepPhaseVersion, this flag is read for
                    // every file of version 8 or above.
                    if ((version >= OldSiegeModeVersion) || (version >= PrepPhaseVersion))
                        AllowsPrepPhase = binaryReader.ReadBoolean();
                    else
                        AllowsPrepPhase = false;

                    if (version >= NewSiegeModeVersion)
                        CanBeSiegeMode = binaryReader.ReadBoolean();
                    else
                        CanBeSiegeMode = false;

                    if (version >= SpleefModeVersion)
                        CanBeSpleefMode = binaryReader.ReadBoolean();
                    else
                        CanBeSpleefMode = false;

                    if (version >= 9)
                    {
                        SuggestedPlayersMin = binaryReader.ReadInt32();
                        SuggestedPlayersMax = binaryReader.ReadInt32();
                    }
                    else
                    {
                        SuggestedPlayersMin = -1;
                        SuggestedPlayersMax = -1;
                    }

                    // Race options come as three booleans from version 15 on; after them, versions
                    // 14 to 23 store a checkpoint count that enables race mode when above zero,
                    // and version 24 onwards stores a single flag.
                    if (version >= RaceOptionsVersion)
                    {
                        VehiclesOnly = binaryReader.ReadBoolean();
                        HoverDrones = binaryReader.ReadBoolean();
                        ForceHookshot = binaryReader.ReadBoolean();
                    }
                    else
                    {
                        VehiclesOnly = false;
                        HoverDrones = false;
                        ForceHookshot = false;
                    }

                    // Race mode used to be enabled if there is at least one checkpoint. Having a AllowRaceMode option older versions
                    // than 24 is somewhat pointless, but lets not change it.
                    if (version >= AllowRaceModeVersion)
                        CanBeRaceMode = binaryReader.ReadBoolean();
                    else if (version >= CheckpointVersion)
                        CanBeRaceMode = binaryReader.ReadInt32() > 0;
                    else
                        CanBeRaceMode = false;

                    // Closing the reader also closes the stream beneath it.
                    gzip.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
                    binaryReader.Close();
                    gzip.Close();
                }
            }
        }

        internal override void ReadHeader()
        {
            using (FileStream fileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (GZipStream gzip = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Default, false))
                {
                    BinaryReader binaryReader = new BinaryReader(gzip);
                    Int32 version = binaryReader.ReadInt32();

                    // Only the header is read here, so getting a map's name does not parse the
                    // rest of the file; files before version 4 store no name and use the file name
                    // without its extension instead.
                    if (version >= 4)
                        Name = binaryReader.ReadString();
                    else
                        Name = System.IO.Path.GetFileNameWithoutExtension(Path);

                    gzip.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
                    binaryReader.Close();
                    gzip.Close();
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A spleef map is excluded from every mode except Spleef and FreeBuild: a map with both
        /// CanBeCTF and CanBeSpleefMode set returns false for CaptureTheFlag and true for Spleef.
        /// FreeBuild accepts any map, and all other modes accept any non-spleef map.
        /// </summary>
        internal bool PlayableOnGameMode(GameTypes mode)
        {
            switch (mode)
            {
                case GameTypes.CaptureTheFlag:
                    return (CanBeCTF) && (!CanBeSpleefMode);
                case GameTypes.Race:
                    return (CanBeRaceMode) && (!CanBeSpleefMode);
                case GameTypes.SiegeMode:
                    return (CanBeSiegeMode) && (!CanBeSpleefMode);
                case GameTypes.Spleef:
                    return CanBeSpleefMode;
                case GameTypes.FreeBuild:
                    return true;
                default:
                    return (!CanBeSpleefMode);
            }
        }
    }
}
