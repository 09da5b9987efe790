/*
 * Loads enemy waves from OnslaughtWaves.xml, each a reward plus timed subwaves, and drives them
 * from Update, which receives total elapsed time every tick. Update tracks time since the last
 * spawn and whether any enemy item is alive, sends the remaining subwaves of the current wave, and
 * once all are out and the field is clear announces the reward and starts the next wave 5 time
 * units later. SpawnSubWave is the one place that moves WaveNum, SubWaveNum and WaveLoops, resets
 * the spawn clock and broadcasts the enemy counts. Each pass through the list raises WaveLoops,
 * which GetStatModifier turns into a multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WeldaVo.Guncraft.Networking;
using Lidgren.Network;
using WeldaVo.Guncraft.Networking.PC;
using WeldaVo.Guncraft.model.Items;

namespace WeldaVo.Guncraft.model
{
    /// <summary>
    /// One wave: its subwaves in file order and the reward announced once all of them are spawned
    /// and cleared.
    /// </summary>
    class OnslaughtModeWave
    {
        internal uint Reward;
        internal List<OnslaughtModeSubWave> Subwaves = new List<OnslaughtModeSubWave>();

        public OnslaughtModeWave()
        {
        }
    }

    /// <summary>
    /// Enemy counts for one spawn; Time is the spawn-clock value at which it goes out even if
    /// enemies remain, and single-count XML tags set both ends of a min/max pair.
    /// </summary>
    class OnslaughtModeSubWave
    {
        internal float Time;
        internal int MinSpiderlings;
        internal int MaxSpiderlings;
        internal int RifleSoldiers;
        internal int BazookaSoldiers;
        internal int SniperSoldiers;
        internal int MinRandomSoldiers;
        internal int MaxRandomSoldiers;
        internal int MinFliers;
        internal int MaxFliers;
        internal int MinBosses;
        internal int MaxBosses;

        internal int MinGraboidBosses;
        internal int MaxGraboidBosses;
        internal int MinMiniGraboids;
        internal int MaxMiniGraboids;

        internal OnslaughtModeSubWave()
        {
            Time = 0;
            // The graboid counts are not listed here but start at 0 as field defaults.
            MinSpiderlings = MaxSpiderlings = RifleSoldiers = BazookaSoldiers = SniperSoldiers = MinRandomSoldiers = MaxRandomSoldiers = MinFliers = MaxFliers = MinBosses = MaxBosses = 0;
        }
    }

    class OnslaughtModeWaveData
    {
        Server _server;
        internal byte WaveNum;
        /// <summary>
        /// Index of the next subwave to spawn in Waves[WaveNum]; equals the subwave count once all
        /// are out.
        /// </summary>
        internal byte SubWaveNum;
        /// <summary>
        /// Completed passes through the wave list, used in the shown wave number and the stat
        /// modifier.
        /// </summary>
        internal byte WaveLoops;
        internal List<OnslaughtModeWave> Waves;
        /// <summary>
        /// Time since the last SpawnSubWave, which resets it.
        /// </summary>
        float _spawnTime;
        /// <summary>
        /// Time the cleared wave has waited before the next one starts.
        /// </summary>
        float _waveTimer;
        /// <summary>
        /// Keeps SendNextWave to one call per cleared wave.
        /// </summary>
        bool _sentNextWave;

        /// <summary>
        /// Previous totalTime; starting at 0, the first delta is the full totalTime passed in.
        /// </summary>
        float _lastTotalTime;
        internal string WaveString;

        internal OnslaughtModeWaveData(Server server)
        {
            this._server = server;
            Waves = new List<OnslaughtModeWave>();

            XmlTextReader fi = new XmlTextReader(GunCraftShared.ShippedContentDir + "/" + "OnslaughtWaves.xml");
            try
            {
                // With no resolver, external resources referenced by the file are not fetched.
                fi.XmlResolver = null;
                if (!fi.EOF)
                {
                    ConstructWaves(fi);
                }
            }
            finally
            {
                fi.Close();
            }

            // Shows wave 1 before anything has spawned.
            WaveString = string.Format(GuncraftResources.GuncraftStrings.Wave, 1);
        }

        internal void Update(float totalTime)
        {
            float _dt = totalTime - _lastTotalTime;
            _lastTotalTime = totalTime;
            _spawnTime += _dt;

            bool enemiesFound = false;
            // Stops at the first live enemy of any of the listed AI types; other items are
            // ignored.
            foreach (ServerGameItem gameItem in _server.Game.GameItems.Values)
            {
                if (gameItem.ItemType == ItemType.XYZ_AerialAIEnemy || gameItem.ItemType == ItemType.XYZ_GroundAIEnemy || gameItem.ItemType == ItemType.XYZ_BossAIEnemy ||
                    gameItem.ItemType == ItemType.XYZ_SoldierAIEnemy || gameItem.ItemType == ItemType.XYZ_SniperSoldierAIEnemy || gameItem.ItemType == ItemType.XYZ_RifleSoldierAIEnemy ||
                    gameItem.ItemType == ItemType.XYZ_BazookaSoldierAIEnemy || gameItem.ItemType == ItemType.XYZ_GraboidBoss || gameItem.ItemType == ItemType.XYZ_MiniGraboid)
                {
                    enemiesFound = true;
                    break;
                }
            }

            // Every subwave of the current wave has been sent.
            if (SubWaveNum >= Waves[WaveNum].Subwaves.Count)
            {
                // Needs more than 5 time units since the last spawn and no enemies left.
                if (_spawnTime > 5 && !enemiesFound)
                {
                    if (!_sentNextWave)
                    {
                        _server.Game.SendNextWave(Waves[WaveNum].Reward);
                        _sentNextWave = true;
                    }

                    _waveTimer += _dt;

                    if (_waveTimer > 5)
                    {
                        // After the last wave the cycle restarts at index 4, not 0, with WaveLoops
                        // one higher.
                        if (WaveNum + 1 >= Waves.Count)
                        {
                            SpawnSubWave(4, 0, (byte)(WaveLoops + 1));
                        }
                        else
                        {
                            SpawnSubWave((byte)(WaveNum + 1), 0, WaveLoops);
                        }

                        // Subwave 0 of the new wave was just sent, so this points at subwave 1.
                        SubWaveNum++;
                        _waveTimer = 0;
                        _sentNextWave = false;
                    }
                }
            }
            else if (_spawnTime > 5)
            {
                // A subwave goes out no sooner than 5 units after the last spawn, and before its
                // Time only if all enemies are dead: with Time 30 it spawns at 30 even while
                // enemies remain, or right after 12 if the last one died at 12.
                if (!enemiesFound || (_spawnTime >= Waves[WaveNum].Subwaves[SubWaveNum].Time))
                {
                    SpawnSubWave(WaveNum, SubWaveNum, WaveLoops);
                    SubWaveNum++;
                }
            }
        }

        /// <summary>
        /// Update increments SubWaveNum after each call, so the state set here decides which
        /// subwave Update sends next.
        /// </summary>
        internal void SpawnSubWave(byte waveNum, byte subWaveNum, byte waveLoops)
        {
            WaveNum = waveNum;
            SubWaveNum = subWaveNum;
            WaveLoops = waveLoops;
            _spawnTime = 0;

            // Loops count as 6 waves each in the shown number: WaveNum 4 with WaveLoops 2 shows 4
            // + 1 + 12 = 17.
            WaveString = string.Format(GuncraftResources.GuncraftStrings.Wave, WaveNum + 1 + (6 * WaveLoops));

            // Packet layout: type, wave index, subwave index, subwave count, loops, then fourteen
            // counts from bosses to mini graboids, each cast to a byte so counts above 255 wrap;
            // the client must read in this order.
            NetOutgoingMessage msg = _server.server.CreateMessage();
            msg.Write((byte)PacketTypes.OnslaughtSendWave);
            msg.Write(WaveNum);
            msg.Write(SubWaveNum);
            msg.Write((byte)Waves[WaveNum].Subwaves.Count);
            msg.Write(WaveLoops);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MinBosses);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MaxBosses);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MinFliers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MaxFliers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MinRandomSoldiers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MaxRandomSoldiers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].SniperSoldiers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].BazookaSoldiers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].RifleSoldiers);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MinSpiderlings);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MaxSpiderlings);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MinGraboidBosses);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MaxGraboidBosses);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MinMiniGraboids);
            msg.Write((byte)Waves[WaveNum].Subwaves[SubWaveNum].MaxMiniGraboids);
            // Sent ReliableOrdered to every connection.
            _server.SendMessage<PacketTypes>(PacketTypes.OnslaughtSendWave, msg, _server.server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
        }

        internal void Reset()
        {
            // Back to the first wave with no loops and a fresh spawn clock; nothing is sent to
            // clients.
            WaveNum = SubWaveNum = WaveLoops = 0;
            _spawnTime = 0;
            _waveTimer = 0;
            _sentNextWave = false;
        }

        internal void EndWave()
        {

        }

        /// <summary>
        /// Scans the whole document; every Wave element adds one wave in file order.
        /// </summary>
        private void ConstructWaves(XmlTextReader waveFile)
        {
            while (waveFile.Read())
            {
                if (waveFile.NodeType == XmlNodeType.Element)
                {
                    if (waveFile.Name == "Wave")
                    {
                        ConstructWave(waveFile);
                    }
                }
            }
        }

        private void ConstructWave(XmlTextReader waveFile)
        {
            // Added first so the Reward and SubWave readers below write into the last list entry.
            Waves.Add(new OnslaughtModeWave());

            do
            {
                waveFile.Read();
                if (waveFile.NodeType == XmlNodeType.Element)
                {
                    if (waveFile.Name == "SubWave")
                    {
                        ConstructSubWave(waveFile);
                    }
                    else if (waveFile.Name == "Reward")
                    {
                        uint num = (uint)waveFile.ReadElementContentAsInt();
                        Waves[Waves.Count - 1].Reward = num;
                    }
                    else
                    {
                        // Unknown elements are skipped along with their children.
                        waveFile.Skip();
                    }
                }
            } while (!(waveFile.NodeType == XmlNodeType.EndElement && waveFile.Name == "Wave"));
        }

        private void ConstructSubWave(XmlTextReader waveFile)
        {
            // Tags apply in file order: Spiderlings 3 followed by MaxSpiderlings 5 gives 3 to 5,
            // while the reverse order gives 3 to 3.
            OnslaughtModeSubWave subWave = new OnslaughtModeSubWave();

            do
            {
                waveFile.Read();
                if (waveFile.NodeType == XmlNodeType.Element)
                {
                    if (waveFile.Name == "Time")
                    {
                        subWave.Time = waveFile.ReadElementContentAsFloat();
                    }
                    else if (waveFile.Name == "Spiderlings")
                    {
                        subWave.MinSpiderlings = subWave.MaxSpiderlings = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "RifleSoldiers")
                    {
                        subWave.RifleSoldiers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "BazookaSoldiers")
                    {
                        subWave.BazookaSoldiers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "SniperSoldiers")
                    {
                        subWave.SniperSoldiers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "Soldiers")
                    {
                        subWave.MinRandomSoldiers = subWave.MaxRandomSoldiers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "Fliers")
                    {
                        subWave.MinFliers = subWave.MaxFliers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "Bosses")
                    {
                        subWave.MinBosses = subWave.MaxBosses = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "GraboidBosses")
                    {
                        subWave.MinGraboidBosses = subWave.MaxGraboidBosses = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MiniGraboids")
                    {
                        subWave.MinMiniGraboids = subWave.MaxMiniGraboids = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MinSpiderlings")
                    {
                        subWave.MinSpiderlings = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MaxSpiderlings")
                    {
                        subWave.MaxSpiderlings = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MinSoldiers")
                    {
                        subWave.MinRandomSoldiers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MaxSoldiers")
                    {
                        subWave.MaxRandomSoldiers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MinFliers")
                    {
                        subWave.MinFliers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MaxFliers")
                    {
                        subWave.MaxFliers = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MinBosses")
                    {
                        subWave.MinBosses = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MaxBosses")
                    {
                        subWave.MaxBosses = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MinGraboidBosses")
                    {
                        subWave.MinGraboidBosses = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MaxGraboidBosses")
                    {
                        subWave.MaxGraboidBosses = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MinMiniGraboids")
                    {
                        subWave.MinMiniGraboids = waveFile.ReadElementContentAsInt();
                    }
                    else if (waveFile.Name == "MaxMiniGraboids")
                    {
                        subWave.MaxMiniGraboids = waveFile.ReadElementContentAsInt();
                    }
                }
            } while (!(waveFile.NodeType == XmlNodeType.EndElement && waveFile.Name == "SubWave"));

            // Attached to the wave most recently added by ConstructWave.
            Waves[Waves.Count - 1].Subwaves.Add(subWave);
        }

        static Random Random = new Random();
        internal float GetStatModifier()
        {
            // Each loop adds 20%: WaveLoops 3 gives 1.6.
            return 1 + (WaveLoops * 0.2f);
        }
    }
}
