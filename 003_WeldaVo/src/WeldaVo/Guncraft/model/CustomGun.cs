/*
 * Reads a player-made gun file, a gzip stream of binary fields, into a WeaponInfo used by the
 * server. ReadName reads only past the leading version number to the name. Load first computes the
 * file's hash, then reads the whole record in a fixed order, taking fields added in later formats
 * only when the file's version is high enough. Graphics data at the end, point lights and model
 * blocks, is read and discarded so the stream is consumed in full.
 */
using System.Collections.Generic;
using System.IO;
using WeldaVo.Guncraft.view;
using Ionic.Zlib;
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft.model
{
    internal class CustomGun : HashedContent
    {
        internal WeaponInfo Info;
        private int _gunLength;
        private int _gunHeight;
        private bool _hasScope;

        /// <summary>
        /// Each constant is the first file version that holds a feature; Load compares the file's
        /// version against them to decide which fields are present.
        /// </summary>
        internal const int WeaponSoundVersion = 2;
        internal const int BurstFireVersion = 3;
        internal const int SplitDamageVersion = 4;
        internal const int MultipleMuzzleFlashVersion = 5;
        internal const int ArchetypeVersion = 6;
        internal const int SmallIronsightsVersion = 7;
        /// <summary>
        /// Newest format this code reads; Load rejects any file with a higher version by throwing
        /// an IOException.
        /// </summary>
        internal const int FileVersion = 7;

        internal List<Vector3> MuzzlePositions = new List<Vector3>();

        private Vector3 _middle = Vector3.Zero;
        internal bool HasSmallIronsights;
        internal bool IsInvalid;
        internal CustomGunArchetype Archetype = CustomGunArchetype.XYZ_None;

        /// <summary>
        /// Files from WeaponSoundVersion on store an index into this array; an index outside 0–6
        /// throws during Load.
        /// </summary>
        internal static readonly WeaponId[] WeaponSoundSets =
            new[]
                {
                    WeaponId.XYZ_AssaultRifle, WeaponId.XYZ_LightMachineGun, WeaponId.XYZ_BlockBuster, WeaponId.XYZ_Pistol,
                    WeaponId.XYZ_Shotgun, WeaponId.XYZ_SubmachineGun, WeaponId.XYZ_SniperRifle
                };

        internal WeaponId WeaponSoundId;

        internal override void ReadName()
        {
            using (var filestream = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var decompression = new GZipStream(filestream, CompressionMode.Decompress, CompressionLevel.Default, false, false))
                {
                    var container = new BinaryReader(decompression);
                    // Skips the version number; the name follows it in every format.
                    container.ReadInt32();                    
                    Name = container.ReadString();
                    container.Close();
                    decompression.Close();
                }
            }
        }

        internal override void Load()
        {
            // Must run first: Hash is passed into the WeaponInfo built below.
            CalculateHash();
            using (var filestream = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var decompression = new GZipStream(filestream, CompressionMode.Decompress, CompressionLevel.Default, false, true))
                {
                    var container = new BinaryReader(decompression);
                    int fileVersion = container.ReadInt32();
                    if (fileVersion > FileVersion) throw new IOException("File was created with a newer version of Guncraft");
                    // Files older than version 7 get no small ironsights.
                    HasSmallIronsights = fileVersion >= SmallIronsightsVersion;

                    Name = container.ReadString();

                    var maxMagAmmo = container.ReadInt32();
                    var maxStorageAmmo = container.ReadInt32();                    
                    var infiniteAmmo = container.ReadBoolean();

                    var weaponType = (WeaponType) container.ReadByte();
                    var propulsion = container.ReadInt32();
                    var ammoType = container.ReadInt32();
                    var spread = container.ReadInt32();
                    var recoil = container.ReadInt32();
                    var cooldownRate = container.ReadInt32();
                    var pullbackTime = container.ReadInt32();
                    var reloadTime = container.ReadInt32();
                    var range = container.ReadInt32();
                    var damage = container.ReadSingle();
                    var randomPenalty = container.ReadBoolean();
                    var muzzleFlashTime = container.ReadInt32();

                    var hasSights = container.ReadBoolean();
                    var sightOrientation = container.ReadSingle();
                    var sightPositionX = container.ReadInt32();
                    var sightPositionY = container.ReadInt32();
                    var sightPositionZ = container.ReadInt32();
                    var sightPadding = container.ReadInt32();
                    var projectileRange = container.ReadSingle();

                    var isNotRocket = container.ReadBoolean();
                    var burstFire = false;
                    var splitDamageEnabled = false;

                    // Example: a version 4 file reads both the burst-fire and split-damage flags,
                    // while a version 2 file reads neither and both stay false.
                    if (fileVersion >= BurstFireVersion)
                    {
                        burstFire = container.ReadBoolean();
                    }

                    if (fileVersion >= SplitDamageVersion)
                    {
                        splitDamageEnabled = container.ReadBoolean();
                    }
                    // If any of these four values is negative, all four are replaced with fixed
                    // values (cooldown and pullback 30000, range 2, reload 20) and the gun is
                    // marked invalid instead of the load failing.
                    if (pullbackTime < 0 || cooldownRate < 0 || range < 0 || reloadTime < 0)
                    {
                        pullbackTime = cooldownRate = 30000;                        
                        range = 2;
                        reloadTime = 20;
                        IsInvalid = true;
                    }

                    // Built before the archetype, muzzle and sound fields are read, so none of
                    // those values goes into Info.
                    Info =
                        new WeaponInfo
                            (
                            Hash, Name, WeaponCategory.XYZ_Custom, weaponType,
                            new WeaponCone
                                (
                                randomPenalty, spread, recoil, cooldownRate, pullbackTime, reloadTime,
                                range, damage, sightOrientation
                                ),
                            new WeaponProjectile
                                (
                                ammoType, 0.2f, projectileRange, muzzleFlashTime, sightPositionX, sightPositionZ, true,
                                hasSights, 0f, sightPadding, isNotRocket, 1
                                ),
                            new WeaponDraw
                                (
                                Color.Gray, hasSights, false, null
                                ),
                            new WeaponAmmo(maxMagAmmo, maxStorageAmmo, infiniteAmmo, !hasSights),
                            new WeaponFire(false, propulsion, sightPositionY, 0, burstFire, splitDamageEnabled),
                            false
                            );
                    if (fileVersion >= ArchetypeVersion)
                    {
                        Archetype = (CustomGunArchetype) container.ReadByte();
                    }
                    // Before version 5 a file holds exactly one muzzle position with no count;
                    // later files give a count first, and each position is three floats.
                    var muzzlePositionNumber = fileVersion < MultipleMuzzleFlashVersion?1:container.ReadInt32();
                    for (var i = 0; i < muzzlePositionNumber; i++)
                    {
                        MuzzlePositions.Add(
                            new Vector3(container.ReadSingle(), container.ReadSingle(), container.ReadSingle()));
                    }

                    _hasScope = container.ReadBoolean();

                    if (fileVersion >= WeaponSoundVersion)
                        WeaponSoundId = WeaponSoundSets[container.ReadInt32()];
                    else
                        WeaponSoundId = WeaponId.XYZ_AssaultRifle;

                    // Both counts come before either list, so the light data follows the
                    // model-block count directly.
                    var pointLightCount = container.ReadInt32();
                    var modelBlocksLength = container.ReadInt32();
                    // Each point light is three floats and three bytes; the lights and the model
                    // blocks are skipped, not stored.
                    for (var x = 0; x < pointLightCount; x++)
                    {
                        container.ReadSingle();
                        container.ReadSingle();
                        container.ReadSingle();
                        container.ReadByte();
                        container.ReadByte();
                        container.ReadByte();
                    }
                    for (var i = 0; i < modelBlocksLength; i++)
                    {
                        container.ReadUInt16();
                    }
                    container.Close();
                    decompression.Close();
                }
            }
            // Set only after every field has been read; a failed read or the version check throws
            // before this point.
            IsLoaded = true;
        }
    }
}
