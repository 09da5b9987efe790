/*
 * Drains the change flags and queues that the rest of GameHost2 fills during a frame, turning each
 * into Lidgren messages broadcast to every current connection, and also draws a server overlay of
 * status and log text. SendUpdates runs in a fixed order: shutdown and lock notices, map change,
 * dropped players, settings and class overrides, ready and chat, teams, and then, only while a
 * round is running or a sync is forced, the high-volume gameplay batches. Most sources are cleared
 * or reset once sent, so each queued item goes out on one call. AppendLog feeds the log list that
 * DrawStatsPanel shows. LoadContent has to run before DrawOverlay because it loads the font the
 * panel draws with.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class GameHost2
{
    #region Methods

    /// <summary>
    /// Each message starts with its MessageType byte, and the fields after it are written in the
    /// order a client must read them back. Conditional fields depend on a bool written just before
    /// them, so any change here must also be made on the reading side.
    /// </summary>
    internal void SendUpdates()
    {
        // The early return comes before any Clear call, so with no clients every flag and queue
        // keeps its contents for a later call instead of being dropped.
        if (this.Server.ConnectionsCount == 0)
        {
            return;
        }

        // This message variable is reused by the small single-purpose messages; each send creates
        // a fresh message before writing to it.
        NetOutgoingMessage netOutgoingMessage0 = null;
        if (this.isClosing)
        {
            netOutgoingMessage0 = this.Server.CreateMessage();
            netOutgoingMessage0.Write((byte)MessageType.ServerDied);
            this.Broadcast(MessageType.ServerDied, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 15);
            // The flag is reset after one broadcast, so the ServerDied notice goes out once even
            // if this method keeps running.
            this.isClosing = false;

            // Only non-persistent servers send SendServerInfo(false) as part of closing.
            if (!this.Persistent)
            {
                this.SendServerInfo(false);
            }
        }

        if (this.isDisposed)
        {
            // Sends one Locked message per known player, carrying its id and IsSprinting, whether
            // or not that player is still connected.
            foreach (byte key0 in this.roundManager.players.Keys)
            {
                netOutgoingMessage0 = this.Server.CreateMessage();
                netOutgoingMessage0.Write((byte)MessageType.Locked);
                netOutgoingMessage0.Write(key0);
                netOutgoingMessage0.Write(this.roundManager.players[key0].IsSprinting);
                this.Broadcast(MessageType.Locked, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 8);
            }

            this.isDisposed = false;
        }

        NetOutgoingMessage netOutgoingMessage1;

        // Only one of three map messages is sent. AllowWeapons wins, then a non-None Options
        // value, and otherwise a plain Map message naming MapId and MapName.
        if (this.MapChanged)
        {
            netOutgoingMessage1 = this.Server.CreateMessage();

            if (this.AllowWeapons)
            {
                netOutgoingMessage1.Write((byte)MessageType.EmptyMap);
                netOutgoingMessage1.Write(this.MapWidth);
                netOutgoingMessage1.Write(this.CurrentVersion);
                netOutgoingMessage1.Write(this.HasPlayers);
                netOutgoingMessage1.Write(this.AllowBuilds);
                netOutgoingMessage1.Write(this.AllowVehicles);
                this.Broadcast(MessageType.EmptyMap, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
            }
            else if (this.Options != ColorChoice.None)
            {
                // This branch creates a new message in place of the one made when the map change
                // was first seen, and writes only to the new one.
                netOutgoingMessage1 = this.Server.CreateMessage();
                netOutgoingMessage1.Write((byte)MessageType.RandomTerrain);
                netOutgoingMessage1.Write((byte)this.Options);
                netOutgoingMessage1.Write(this.MapWidth);
                netOutgoingMessage1.Write(this.CurrentVersion);
                netOutgoingMessage1.Write(this.HasPlayers);
                // RandomTerrain carries optionIndex where EmptyMap carries the AllowBuilds and
                // AllowVehicles flags, so the two layouts differ after HasPlayers.
                netOutgoingMessage1.Write(this.optionIndex);
                this.Broadcast(MessageType.RandomTerrain, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
            }
            else
            {
                netOutgoingMessage1.Write((byte)MessageType.Map);
                netOutgoingMessage1.Write(this.MapId);
                netOutgoingMessage1.Write(this.MapName);
                this.Broadcast(MessageType.Map, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
            }

            this.MapChanged = false;
        }

        // Every player whose StillConnected is false gets a Ghost broadcast on each pass that
        // ghostPending is set. Such players are not removed from roundManager.players here.
        if (this.ghostPending)
        {
            foreach (byte key1 in this.roundManager.players.Keys)
            {
                if (!this.roundManager.players[key1].StillConnected)
                {
                    netOutgoingMessage1 = this.Server.CreateMessage();
                    netOutgoingMessage1.Write((byte)MessageType.Ghost);
                    netOutgoingMessage1.Write(key1);
                    this.Broadcast(MessageType.Ghost, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 4);

                    // An extra Kicked message with a text reason follows only for dropped players
                    // flagged IsAiming. One reason string is used outside Onslaught or for visible
                    // players, and the other only for hidden players in Onslaught.
                    if (this.roundManager.players[key1].IsAiming)
                    {
                        netOutgoingMessage1 = this.Server.CreateMessage();
                        netOutgoingMessage1.Write((byte)MessageType.Kicked);
                        netOutgoingMessage1.Write(key1);
                        netOutgoingMessage1.Write((GameState.Session.Mode != GameMode.Onslaught || this.roundManager.players[key1].IsVisible) ? ResourceStrings.ResolveString(474050689) : ResourceStrings.ResolveString(474050712));
                        this.Broadcast(MessageType.Kicked, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 4);
                    }

                    // The player's connection is removed from Server.Connections, so the later
                    // broadcasts in this call already leave it out.
                    this.Server.Connections.Remove(this.roundManager.players[key1].Connection);
                }
            }

            this.ghostPending = false;
        }

        int index;
        // Each queued settings snapshot produces a GameSettings message and then a ClassOverride
        // message. The per-mode arrays are indexed by the snapshot's own Mode cast to int, so only
        // the values for that mode are sent.
        for (index = 0; index < this.pendingSettings.Count; index++)
        {
            netOutgoingMessage1 = this.Server.CreateMessage();
            netOutgoingMessage1.Write((byte)MessageType.GameSettings);
            netOutgoingMessage1.Write((byte)this.pendingSettings[index].Mode);
            netOutgoingMessage1.Write(this.pendingSettings[index].MaxPlayers);
            netOutgoingMessage1.Write(this.pendingSettings[index].IsTimed);
            netOutgoingMessage1.Write(this.pendingSettings[index].TimeLimits[(int)this.pendingSettings[index].Mode]);
            netOutgoingMessage1.Write(this.pendingSettings[index].ScoreLimits[(int)this.pendingSettings[index].Mode]);
            netOutgoingMessage1.Write(this.pendingSettings[index].PrepTimeMinutes);
            netOutgoingMessage1.Write(this.pendingSettings[index].IsHidden[(int)this.pendingSettings[index].Mode]);
            netOutgoingMessage1.Write(this.pendingSettings[index].RandomizedTeams);
            netOutgoingMessage1.Write(this.pendingSettings[index].TeamModes[(int)this.pendingSettings[index].Mode]);
            netOutgoingMessage1.Write(this.pendingSettings[index].IsLimited[(int)this.pendingSettings[index].Mode]);
            netOutgoingMessage1.Write(this.pendingSettings[index].RespawnDelays[(int)this.pendingSettings[index].Mode]);
            netOutgoingMessage1.Write(this.pendingSettings[index].IsHideMode);
            netOutgoingMessage1.Write(this.pendingSettings[index].DestructionEnabled);
            netOutgoingMessage1.Write(this.pendingSettings[index].IsRanked);
            netOutgoingMessage1.Write(this.pendingSettings[index].AllowReload);
            netOutgoingMessage1.Write(this.pendingSettings[index].AllowCrouch);
            netOutgoingMessage1.Write(this.pendingSettings[index].AllowShoot);
            netOutgoingMessage1.Write(this.pendingSettings[index].AllowMelee);
            netOutgoingMessage1.Write(this.pendingSettings[index].AllowJump);
            netOutgoingMessage1.Write(this.pendingSettings[index].ShowNames);
            netOutgoingMessage1.Write(this.pendingSettings[index].AllowSprint);
            netOutgoingMessage1.Write(this.pendingSettings[index].BlockStrengthModifier);
            netOutgoingMessage1.Write(this.pendingSettings[index].GravityScale);
            netOutgoingMessage1.Write(this.pendingSettings[index].InvincibilityTime);
            netOutgoingMessage1.Write(this.pendingSettings[index].FriendlyFire);
            netOutgoingMessage1.Write(this.pendingSettings[index].StartingLives);
            netOutgoingMessage1.Write(this.pendingSettings[index].SpeedScale);
            netOutgoingMessage1.Write(this.pendingSettings[index].ShowHealth);
            netOutgoingMessage1.Write(this.pendingSettings[index].IsPaused);

            // These three pairs share one pattern: a bool is written, and then either a value or a
            // byte fallback. For example, IsPaused true writes Seed, and false writes the Rank
            // byte.
            if (this.pendingSettings[index].IsPaused)
            {
                netOutgoingMessage1.Write(this.pendingSettings[index].Seed);
            }
            else
            {
                netOutgoingMessage1.Write((byte)this.pendingSettings[index].Rank);
            }

            netOutgoingMessage1.Write(this.pendingSettings[index].HasSeed);

            if (this.pendingSettings[index].HasSeed)
            {
                netOutgoingMessage1.Write(this.pendingSettings[index].ElapsedTicks);
            }
            else
            {
                netOutgoingMessage1.Write((byte)this.pendingSettings[index].SecondaryRank);
            }

            netOutgoingMessage1.Write(this.pendingSettings[index].IsFinished);

            if (this.pendingSettings[index].IsFinished)
            {
                netOutgoingMessage1.Write(this.pendingSettings[index].Score);
            }
            else
            {
                netOutgoingMessage1.Write((byte)this.pendingSettings[index].Tier);
            }

            // Settings go UnreliableSequenced, unlike almost every other message in this method,
            // which uses ReliableOrdered.
            this.Broadcast(MessageType.GameSettings, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.UnreliableSequenced, 29);
            netOutgoingMessage1 = this.Server.CreateMessage();
            netOutgoingMessage1.Write((byte)MessageType.ClassOverride);

            // All loadouts go into one ClassOverride message with no count written, so the reader
            // has to rely on the message length or a known number of entries.
            foreach (ClassLoadout current in this.pendingSettings[index].ClassOverrides)
            {
                netOutgoingMessage1.Write(current.Name);
                netOutgoingMessage1.Write(current.HasCustomWeapon);
                if (current.HasCustomWeapon)
                {
                    netOutgoingMessage1.Write(current.CustomWeaponId);
                }
                else
                {
                    netOutgoingMessage1.Write((byte)current.PrimaryWeapon);
                }
                netOutgoingMessage1.Write((byte)current.SecondaryWeapon);
                netOutgoingMessage1.Write((byte)current.MeleeWeapon);
                // The fixed indexes expect Grenades to hold at least two entries and Equipment at
                // least three.
                netOutgoingMessage1.Write((byte)current.Grenades[0]);
                netOutgoingMessage1.Write((byte)current.Grenades[1]);
                netOutgoingMessage1.Write((byte)current.Gear);
                netOutgoingMessage1.Write((byte)current.PlayerClass);
                netOutgoingMessage1.Write(current.HasCustomSkin);
                if (current.HasCustomSkin)
                {
                    netOutgoingMessage1.Write(current.CustomSkinId);
                }
                else
                {
                    netOutgoingMessage1.Write((byte)current.Skin);
                }
                netOutgoingMessage1.Write((byte)current.Equipment[0].ItemType);
                netOutgoingMessage1.Write((byte)current.Equipment[1].ItemType);
                netOutgoingMessage1.Write((byte)current.Equipment[2].ItemType);
            }

            this.Broadcast(MessageType.ClassOverride, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 3);
        }

        // All snapshots are sent before this single Clear, so snapshots queued since the last call
        // are each sent once, in queue order.
        this.pendingSettings.Clear();

        // Each id in byteListA must still be a key in roundManager.players, because its
        // IsPerkActive is looked up by that key.
        foreach (byte key2 in this.byteListA)
        {
            netOutgoingMessage0 = this.Server.CreateMessage();
            netOutgoingMessage0.Write((byte)MessageType.Ready);
            netOutgoingMessage0.Write(key2);
            netOutgoingMessage0.Write(this.roundManager.players[key2].IsPerkActive);
            this.Broadcast(MessageType.Ready, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 5);
        }

        this.byteListA.Clear();
        // byteListB, names and flags are parallel lists indexed together, with names driving the
        // count, so they must be added to in step and are cleared together.
        for (index = 0; index < this.names.Count; index++)
        {
            this.SendChatMessage(this.byteListB[index], this.names[index], this.flags[index], null);
        }

        this.names.Clear();
        this.byteListB.Clear();
        this.flags.Clear();

        // When set, the team and loadout of every known player are broadcast, and the flag is then
        // reset whether or not any players existed.
        if (this.TeamsAssigned)
        {
            foreach (byte current2 in this.roundManager.players.Keys)
            {
                netOutgoingMessage1 = this.Server.CreateMessage();
                netOutgoingMessage1.Write((byte)MessageType.Team);
                netOutgoingMessage1.Write(current2);
                netOutgoingMessage1.Write((byte)this.roundManager.players[current2].CurrentTeam);
                netOutgoingMessage1.Write((byte)this.roundManager.players[current2].Loadout);
                this.Broadcast(MessageType.Team, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
            }
        }

        this.TeamsAssigned = false;

        // Everything below runs only while the round State is nonzero or ForceSync is set.
        // Otherwise these queues are neither sent nor cleared and keep growing until a later call
        // reaches them.
        if (this.roundManager.State != 0 || this.ForceSync)
        {
            // num0 becomes the smallest MaximumTransmissionUnit among the connections, and the
            // batched messages below compare their length against it before flushing. It stays
            // int.MaxValue only if no connections remain.
            int num0 = 2147483647;

            foreach (NetConnection current3 in this.Server.Connections)
            {
                if (current3.Peer.Configuration.MaximumTransmissionUnit < num0)
                {
                    num0 = current3.Peer.Configuration.MaximumTransmissionUnit;
                }
            }

            for (int lap = 0; lap < this.kills.Count; lap++)
            {
                // An entry is skipped when its Red and Green match the entry right before it. For
                // example, (1,2), (1,2), (1,3) sends the first and third entries.
                if (lap <= 0 || this.kills[lap].Red != this.kills[lap - 1].Red || this.kills[lap].Green != this.kills[lap - 1].Green)
                {
                    netOutgoingMessage1 = this.Server.CreateMessage();
                    netOutgoingMessage1.Write((byte)MessageType.Kill);
                    netOutgoingMessage1.Write(this.kills[lap].Red);
                    netOutgoingMessage1.Write(this.kills[lap].Green);
                    netOutgoingMessage1.Write(this.kills[lap].Blue);
                    netOutgoingMessage1.Write(this.kills[lap].Flags);
                    netOutgoingMessage1.Write(this.kills[lap].IsSet);

                    if (this.kills[lap].IsSet)
                    {
                        netOutgoingMessage1.Write(this.kills[lap].Stamp);
                    }
                    else
                    {
                        netOutgoingMessage1.Write(this.kills[lap].Alpha);
                    }

                    this.Broadcast(MessageType.Kill, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 2);
                }
            }

            this.kills.Clear();
            NetOutgoingMessage netOutgoingMessage2 = null;

            // Players with any of the three Send flags share PlayerState messages. Each player's
            // extended state is appended, its flags are cleared, and the batch is flushed once
            // LengthBits passes num0 - 16, with a new one started lazily.
            foreach (RemotePlayer current4 in this.roundManager.players.Values)
            {
                if (current4.StillConnected)
                {
                    if (current4.SendExtendedInfo || current4.SendClassData || current4.SendWeaponData)
                    {
                        if (netOutgoingMessage2 == null)
                        {
                            netOutgoingMessage2 = this.Server.CreateMessage();
                            netOutgoingMessage2.Write((byte)MessageType.PlayerState);
                        }

                        current4.WriteExtendedState(netOutgoingMessage2, false);

                        if (current4.SendExtendedInfo)
                        {
                            current4.SendExtendedInfo = false;
                        }

                        if (current4.SendClassData)
                        {
                            current4.SendClassData = false;
                        }

                        if (current4.SendWeaponData)
                        {
                            current4.SendWeaponData = false;
                        }

                        if (netOutgoingMessage2.LengthBits > num0 - 16)
                        {
                            this.Broadcast(MessageType.PlayerState, netOutgoingMessage2, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 20);
                            netOutgoingMessage2 = null;
                        }
                    }
                }

                // Skin changes and frozen state are checked for every player, connected or not,
                // and each is sent through that player's own send methods.
                if (current4.SkinChangePending)
                {
                    current4.SendSkinChange(NetDeliveryMethod.ReliableSequenced, null);
                }

                if (current4.IsFrozen)
                {
                    current4.SendState(NetDeliveryMethod.ReliableSequenced, null);
                    current4.IsFrozen = false;
                }
            }

            // Flushes the last partly filled PlayerState batch, which the in-loop size check did
            // not send.
            if (netOutgoingMessage2 != null)
            {
                this.Broadcast(MessageType.PlayerState, netOutgoingMessage2, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 20);
            }

            // Pending ticker updates are sent before the deferred calls are applied. A deferred
            // call is applied only if its Offset still exists in Ticker and that entry's Group is
            // still a known player; otherwise it is dropped by the Clear below.
            this.roundManager.Ticker.SendPendingUpdates();
            foreach (DeferredCall userCommand in this.deferredCalls)
            {
                if (this.roundManager.Ticker.ContainsKey(userCommand.Offset) && this.roundManager.players.ContainsKey(this.roundManager.Ticker[userCommand.Offset].Group))
                {
                    this.roundManager.Ticker[userCommand.Offset].Claim(userCommand.Length, userCommand.IsEnabled);
                }
            }

            this.deferredCalls.Clear();
            foreach (DeathEvent current5 in this.deaths)
            {
                netOutgoingMessage1 = this.Server.CreateMessage();
                netOutgoingMessage1.Write((byte)MessageType.Death);
                netOutgoingMessage1.Write(current5.Major);
                netOutgoingMessage1.Write(current5.Minor);

                // Patch, IsStable and Revision or Build follow only when Minor equals 1; any other
                // Minor sends just the two leading fields.
                if (current5.Minor == 1)
                {
                    netOutgoingMessage1.Write(current5.Patch);
                    netOutgoingMessage1.Write(current5.IsStable);

                    if (current5.IsStable)
                    {
                        netOutgoingMessage1.Write(current5.Revision);
                    }
                    else
                    {
                        netOutgoingMessage1.Write(current5.Build);
                    }
                }

                this.Broadcast(MessageType.Death, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 2);
            }

            this.deaths.Clear();
            NetOutgoingMessage netOutgoingMessage3 = null;

            // Every Build message starts with the type byte and a zero byte. Each queue then adds
            // chunks of CellX, CellY, a count byte and that many four-field items, and one message
            // can hold chunks from several queues.
            foreach (uint current6 in this.buildQueues.Keys)
            {
                ListPoolHandle current7 = this.buildQueues[current6];
                // UseCount marks how many items of this queue have already been sent. The loop
                // keeps writing chunks until it reaches Items.Count, and the items themselves are
                // not removed here.
                while (current7.UseCount < current7.Items.Count)
                {
                    if (netOutgoingMessage3 == null)
                    {
                        netOutgoingMessage3 = this.Server.CreateMessage();
                        netOutgoingMessage3.Write((byte)MessageType.Build);
                        netOutgoingMessage3.Write((byte)0);
                    }

                    // The chunk size is the smallest of 255, the items left, and the room left
                    // divided by 4 per item. For example, with num0 = 1408 and a 2-byte message,
                    // (1408 - 7 - 2) / 4 = 349, so 300 items left gives a chunk of 255.
                    byte b = (byte)System.Math.Min(
                        System.Math.Min(255, current7.Items.Count - current7.UseCount),
                        (num0 - 7 - netOutgoingMessage3.LengthBytes) / 4);
                    netOutgoingMessage3.Write(current7.CellX);
                    netOutgoingMessage3.Write(current7.CellY);
                    netOutgoingMessage3.Write(b);

                    for (int i = 0; i < (int)b; i++)
                    {
                        netOutgoingMessage3.Write(current7.Items[i + current7.UseCount].Component1);
                        netOutgoingMessage3.Write(current7.Items[i + current7.UseCount].Component2);
                        netOutgoingMessage3.Write(current7.Items[i + current7.UseCount].Component4);
                        netOutgoingMessage3.Write(current7.Items[i + current7.UseCount].Component5);
                    }

                    current7.UseCount += (int)b;

                    // The message is flushed once it passes num0 - 10 bytes, and a fresh one is
                    // started for the rest of the queue on the next pass.
                    if (netOutgoingMessage3.LengthBytes > num0 - 10)
                    {
                        this.Broadcast(MessageType.Build, netOutgoingMessage3, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 1);
                        netOutgoingMessage3 = null;
                    }
                }
            }

            if (netOutgoingMessage3 != null)
            {
                this.Broadcast(MessageType.Build, netOutgoingMessage3, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 1);
            }

            NetOutgoingMessage netOutgoingMessage4 = null;
            // Shots are packed into Fire messages. Locked shots write only a slot flag for their
            // Kind, and the others write the whole entity. A batch is flushed when LengthBits
            // passes num0 - 64.
            for (int j = 0; j < this.shots.Count; j++)
            {
                if (netOutgoingMessage4 == null)
                {
                    netOutgoingMessage4 = this.Server.CreateMessage();
                    netOutgoingMessage4.Write((byte)MessageType.Fire);
                }

                if (this.shots[j].IsLocked)
                {
                    this.WriteSlotFlag(this.shots[j].Kind, netOutgoingMessage4);
                }
                else
                {
                    this.WriteEntity(this.shots[j], netOutgoingMessage4);
                }

                if (netOutgoingMessage4.LengthBits > num0 - 64)
                {
                    this.Broadcast(MessageType.Fire, netOutgoingMessage4, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 0);
                    netOutgoingMessage4 = null;
                }
            }

            if (netOutgoingMessage4 != null)
            {
                this.Broadcast(MessageType.Fire, netOutgoingMessage4, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 0);
            }

            this.shots.Clear();
            // Each hit gets its own Unreliable message, so a hit can be lost without being resent.
            // IsHidden picks between writing Tick and writing Slot.
            for (int k = 0; k < this.hits.Count; k++)
            {
                netOutgoingMessage1 = this.Server.CreateMessage();
                netOutgoingMessage1.Write((byte)MessageType.Hit);
                netOutgoingMessage1.Write(this.hits[k].Angle);
                netOutgoingMessage1.Write(this.hits[k].IsFlipped);
                netOutgoingMessage1.Write(this.hits[k].Direction);
                netOutgoingMessage1.Write(this.hits[k].IsHidden);

                if (this.hits[k].IsHidden)
                {
                    netOutgoingMessage1.Write(this.hits[k].Tick);
                }
                else
                {
                    netOutgoingMessage1.Write(this.hits[k].Slot);
                }

                netOutgoingMessage1.Write(this.hits[k].Team);
                netOutgoingMessage1.Write(this.hits[k].Score);
                netOutgoingMessage1.Write(this.hits[k].IsDefault);
                this.Broadcast(MessageType.Hit, netOutgoingMessage1, this.Server.Connections, NetDeliveryMethod.Unreliable, 0);
            }

            this.hits.Clear();
            // payloadA and byteListC are parallel lists, with payloadA setting the count. They are
            // cleared together after sending.
            for (int l = 0; l < this.payloadA.Count; l++)
            {
                netOutgoingMessage0 = this.Server.CreateMessage();
                netOutgoingMessage0.Write((byte)MessageType.ActivatePerk);
                netOutgoingMessage0.Write(this.payloadA[l]);
                netOutgoingMessage0.Write(this.byteListC[l]);
                this.Broadcast(MessageType.ActivatePerk, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 16);
            }

            this.payloadA.Clear();
            this.byteListC.Clear();
            // deactivatedPlayers and deactivatedPerkIds are also paired by index and cleared
            // together.
            if (this.deactivatedPlayers.Count > 0)
            {
                for (int m = 0; m < this.deactivatedPlayers.Count; m++)
                {
                    netOutgoingMessage0 = this.Server.CreateMessage();
                    netOutgoingMessage0.Write((byte)MessageType.DeactivatePerk);
                    netOutgoingMessage0.Write(this.deactivatedPlayers[m]);
                    netOutgoingMessage0.Write(this.deactivatedPerkIds[m]);
                    this.Broadcast(MessageType.DeactivatePerk, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 16);
                }

                this.deactivatedPlayers.Clear();
                this.deactivatedPerkIds.Clear();
            }

            // SendSiegeState runs at most once per call, and only after something set
            // pendingFlush.
            if (this.pendingFlush)
            {
                this.roundManager.SendSiegeState();
                this.pendingFlush = false;
            }

            foreach (Tuple<byte, byte> current8 in this.frozenPlayers)
            {
                netOutgoingMessage0 = this.Server.CreateMessage();
                netOutgoingMessage0.Write((byte)MessageType.Frozen);
                netOutgoingMessage0.Write(current8.Item1);
                netOutgoingMessage0.Write(current8.Item2);
                this.Broadcast(MessageType.Frozen, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
            }

            this.frozenPlayers.Clear();

            // The scoreboard is sent only once NextTimerTime has passed on frameClock. The next
            // due time is then set one second past the FreeBuildTimer reading.
            if (this.TimerPending && this.NextTimerTime <= this.frameClock.Elapsed.TotalSeconds)
            {
                this.roundManager.SendScoreboard();
                this.TimerPending = false;
                this.NextTimerTime = (float)this.roundManager.FreeBuildTimer.Elapsed.TotalSeconds + 1f;
            }

            // Meteor waves are only scheduled in MeteorSurvival outside the preparing phase, once
            // the game clock reaches elapsedTime.
            if (GameState.Session.Mode == GameMode.MeteorSurvival && !this.roundManager.IsPreparing)
            {
                TimeSpan elapsed = this.roundManager.GameClock.Elapsed;
                if (elapsed.TotalSeconds >= (double)this.elapsedTime)
                {
                    int b2 = 0;
                    foreach (RemotePlayer current9 in this.roundManager.players.Values)
                    {
                        if (current9.StillConnected)
                        {
                            b2++;
                        }
                    }

                    // With no connected players nothing is sent and elapsedTime is not advanced,
                    // so the wave is tried again on the next call.
                    if (b2 == 0)
                    {
                        return;
                    }

                    // The value sent is kept below the player count, then shifted by 16 mod the
                    // count. For example, with 3 connected players and maxTeamSize 7: b3 = 1, the
                    // value sent is 7 % 3 = 1, and it is stored as 2 for the next wave.
                    byte b3 = (byte)(16 % b2);
                    this.maxTeamSize = (byte)((int)this.maxTeamSize % b2);
                    netOutgoingMessage0 = this.Server.CreateMessage();
                    netOutgoingMessage0.Write((byte)MessageType.SpawnMeteors);
                    netOutgoingMessage0.Write((byte)b2);
                    netOutgoingMessage0.Write(this.maxTeamSize);
                    // The bool tells clients whether meteorLockTime has passed. When it has, the
                    // lock is pushed 30 seconds ahead below, so it is true at most once per 30
                    // seconds of game time.
                    netOutgoingMessage0.Write((double)this.meteorLockTime <= this.roundManager.GameClock.Elapsed.TotalSeconds);
                    this.Broadcast(MessageType.SpawnMeteors, netOutgoingMessage0, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
                    this.maxTeamSize += b3;
                    this.elapsedTime = (float)this.roundManager.GameClock.Elapsed.TotalSeconds + this.GetMeteorInterval();
                    if ((double)this.meteorLockTime <= this.roundManager.GameClock.Elapsed.TotalSeconds)
                    {
                        this.meteorLockTime = (float)this.roundManager.GameClock.Elapsed.TotalSeconds + 30f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives the seconds until the next meteor wave. The interval shrinks in a straight line from 5
    /// toward 1 as the game clock moves through TimeLimits[11] minutes. For example, with a
    /// 10-minute limit at 4 minutes the result is 5 × 0.6 = 3, and from 8 minutes on it is held at
    /// 1.
    /// </summary>
    internal float GetMeteorInterval()
    {
        TimeSpan elapsed = this.roundManager.GameClock.Elapsed;
        return (float)System.Math.Max(1.0, 5.0 * (1.0 - elapsed.TotalMinutes / (double)GameState.Session.TimeLimits[11]));
    }

    /// <summary>
    /// Lines added here are shown by DrawStatsPanel. The first two entries act as fixed header
    /// lines, and the rest scroll.
    /// </summary>
    internal void AppendLog(string text)
    {
        this.logLines.Add(text);
        Log.BufferInfo(text);
    }

    /// <summary>
    /// Must run before DrawOverlay, since DrawStatsPanel draws with debugFont and lays out from
    /// panelBounds. The panel is set 32 pixels in from the top-left corner.
    /// </summary>
    internal void LoadContent()
    {
        this.debugFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474080264));
        this.panelBounds.X = 32;
        this.panelBounds.Y = 32;
        this.panelBounds.Width = 1216;
        this.panelBounds.Height = 656;
    }

    /// <summary>
    /// Wraps all panel drawing in one SpriteBatch Begin/End pair. The gt0 parameter is not used.
    /// </summary>
    internal void DrawOverlay(GameTime gt0, SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();
        this.DrawPanel(spriteBatch);
        spriteBatch.End();
    }

    /// <summary>
    /// Draws the stats panel first and then DrawHud, in that order.
    /// </summary>
    private void DrawPanel(SpriteBatch spriteBatch)
    {
        this.DrawStatsPanel(spriteBatch);
        this.DrawHud(spriteBatch);
    }

    /// <summary>
    /// Draws a 75% black box on the left half of the panel, then the two header log lines, a line
    /// with the player total and the disconnected count, a 2-pixel divider, and the newest log
    /// lines.
    /// </summary>
    private void DrawStatsPanel(SpriteBatch spriteBatch)
    {
        this.bannerArea.X = this.panelBounds.X;
        this.bannerArea.Y = this.panelBounds.Y;
        // With the panel width of 1216 this gives 1216 / 2 - 16 = 592 pixels.
        this.bannerArea.Width = this.panelBounds.Width / 2 - 16;
        this.bannerArea.Height = this.panelBounds.Height;
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), this.bannerArea, Microsoft.Xna.Framework.Color.Black * 0.75f);

        // Counts the players whose StillConnected is false, shown next to the total player count.
        int num0 = 0;

        foreach (RemotePlayer current0 in this.roundManager.players.Values)
        {
            if (current0.StillConnected)
            {
                continue;
            }
            num0++;
        }

        // Needs logLines to already hold at least two entries, because indexes 0 and 1 are read
        // without a check.
        spriteBatch.DrawString(this.debugFont, this.logLines[0], new Vector2((float)(this.bannerArea.X + 32), (float)(this.bannerArea.Y + 24)), Microsoft.Xna.Framework.Color.White);
        spriteBatch.DrawString(this.debugFont, this.logLines[1], new Vector2((float)(this.bannerArea.X + 32), (float)(this.bannerArea.Y + 48)), Microsoft.Xna.Framework.Color.White);
        spriteBatch.DrawString(this.debugFont, ResourceStrings.ResolveString(474050744) + this.roundManager.players.Count + ResourceStrings.ResolveString(474050645) + num0, new Vector2((float)(this.bannerArea.X + 32), (float)(this.bannerArea.Y + 72)), Microsoft.Xna.Framework.Color.White);
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(this.bannerArea.X + 32, this.bannerArea.Y + 96, this.bannerArea.Width - 64, 2), Microsoft.Xna.Framework.Color.White);
        // Log text starts 100 pixels down, with 24 pixels per line. At most the newest 23 lines
        // after the header are drawn. For example, with 30 lines the start index is 7 and indexes
        // 7 to 29 are drawn, the last one at y + 628, inside the 656-pixel height.
        int num1 = 100;
        int num2 = 2;
        if (this.logLines.Count > 24)
        {
            num2 = this.logLines.Count - 23;
        }
        for (int index = num2; index < this.logLines.Count; index++)
        {
            spriteBatch.DrawString(this.debugFont, this.logLines[index], new Vector2((float)(this.bannerArea.X + 32), (float)(this.bannerArea.Y + num1)), Microsoft.Xna.Framework.Color.White * 0.75f);
            num1 += 24;
        }
    }

    #endregion

}
