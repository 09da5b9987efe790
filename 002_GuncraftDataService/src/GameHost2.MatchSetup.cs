/*
 * Server-side match setup over Lidgren networking. It covers disconnecting players, applying a new
 * settings snapshot, switching maps, receiving a map file in chunks, and sending sync, chat, class
 * and item messages. ResetMatch clears per-round buffers, puts the round into Loading and calls
 * SendDataSync, which marks connected players unsynced and broadcasts DataSyncStart. ApplyGameMode
 * and LoadMap both rewrite teams and loadouts for the active mode and then call
 * RegisterWithMasterServer. Each outgoing message starts with a MessageType byte and is sent
 * ReliableOrdered on a fixed channel number for its kind.
 */
#define LOG
using System.Collections.Generic;
using System.IO;
using Lidgren.Network;

internal sealed partial class GameHost2
{
    /// <summary>
    /// Marks the player as no longer connected, sets IsAiming and ghostPending, and removes the
    /// player's name from the alias table. The id must be a key in players, because the indexer is
    /// read before any check.
    /// </summary>
    private void ResetPlayer(byte playerId)
    {
        this.roundManager.players[playerId].StillConnected = false;
        this.roundManager.players[playerId].IsAiming = true;
        this.ghostPending = true;
        this.RemoveFromGroups(this.roundManager.players[playerId].Name);
        // If the departing id equals GameState.CurrentStage, the round manager elects a new
        // controlling player.
        if (playerId == GameState.CurrentStage)
        {
            this.roundManager.ElectControllingPlayer();
        }
    }

    /// <summary>
    /// Drops the name's own group entry, then removes it from every remaining group list. Only list
    /// contents change inside the loop, never the dictionary, so iterating Values stays valid.
    /// List.Remove drops only the first match, so a name listed twice in one group keeps one copy.
    /// </summary>
    private void RemoveFromGroups(string name)
    {
        if (this.aliases.ContainsKey(name))
        {
            this.aliases.Remove(name);
        }
        foreach (List<string> group in this.aliases.Values)
        {
            if (group.Contains(name))
            {
                group.Remove(name);
            }
        }
    }

    private void WriteSlotFlag(byte slot, NetOutgoingMessage message)
    {
        message.Write(slot);
        message.Write(true);
    }

    /// <summary>
    /// Appends to three parallel lists at the same position, so index i in byteListB, names and
    /// flags describes one event. Anything that edits one list must edit the other two the same
    /// way.
    /// </summary>
    private void LogPlayerEvent(byte playerId, string name, bool flag)
    {
        this.byteListB.Add(playerId);
        this.names.Add(name);
        this.flags.Add(flag);
        GameHost2.Log.BufferInfo(name + ResourceStrings.ResolveString(474052218) + playerId + ResourceStrings.ResolveString(474052106) + flag + ResourceStrings.ResolveString(474071202));
    }

    private void SendChatMessage(byte playerId, string text, bool flag, NetConnection connection)
    {
        NetOutgoingMessage message = this.Server.CreateMessage();
        message.Write((byte)MessageType.Chat);
        message.Write(playerId);
        message.Write(text);
        message.Write(flag);
        // A null connection means every current server connection gets the chat line; otherwise
        // only that one peer does.
        if (connection == null)
        {
            this.Broadcast(MessageType.Chat, message, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 13);
            return;
        }
        this.SendTo(MessageType.Chat, message, connection, NetDeliveryMethod.ReliableOrdered, 13);
    }

    /// <summary>
    /// Clears all per-round queues and per-player send flags, then sets the round to Loading before
    /// broadcasting the sync start, so players are told to resync only after the old round's state
    /// is gone.
    /// </summary>
    private void ResetMatch(long gameId, byte mapIndex, uint numbertoset)
    {
        this.TimerPending = false;
        this.frozenPlayers.Clear();
        this.kills.Clear();
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            player.SendExtendedInfo = false;
            player.SendClassData = false;
            player.SendWeaponData = false;
            player.SkinChangePending = false;
            player.IsFrozen = false;
            // In Race and Spleef every player must pick a class again when the next round starts.
            if (GameState.Session.Mode == GameMode.Race || GameState.Session.Mode == GameMode.Spleef)
            {
                player.ChooseInitialClass = true;
            }
        }
        this.deaths.Clear();
        this.buildQueues.Clear();
        this.shots.Clear();
        this.hits.Clear();
        this.pendingFlush = false;
        this.payloadA.Clear();
        this.byteListC.Clear();
        this.deactivatedPlayers.Clear();
        this.deactivatedPerkIds.Clear();
        this.roundManager.Ticker.ClearPending();
        this.roundManager.Ticker.Clear();
        this.deferredCalls.Clear();
        this.roundManager.GameId = gameId;
        this.roundManager.MapIndex = mapIndex;
        // numbertoset reaches the wire only when SendDataSync takes its last branch, with
        // AllowWeapons false and Options None.
        uint blockstogo = numbertoset;
        this.roundManager.State = MatchPhase.Loading;
        this.SpawnSlots.Clear();
        this.PlayerLimit = 0;
        this.SendDataSync(blockstogo);
        // waitingForPlayers, abandonClock and countdownSeconds are reset after the sync message
        // goes out.
        this.waitingForPlayers = false;
        this.abandonClock.Reset();
        this.countdownSeconds = 0;
    }

    /// <summary>
    /// Builds a new GameSettings2 and makes it the session. The per-mode arrays are indexed by
    /// (int)Mode, so only the slot for the new mode receives the given value.
    /// </summary>
    private void ApplyGameMode(GameMode mode, int setting1, bool setting2, int setting3, int setting4, int setting5, bool setting6, bool setting7, bool setting8, bool setting9, int setting10, bool setting11, bool setting12, bool setting13, bool setting14, bool setting15, bool setting16, bool setting17, bool setting18, bool setting19, bool setting20, int setting21, float setting22, float setting23, bool setting24, int setting25, float setting26, bool setting27)
    {
        GameSettings2 settings;
        GameSettings2 created = new GameSettings2();
        created.Mode = mode;
        created.MaxPlayers = setting1;
        created.IsTimed = setting2;
        settings = created;
        settings.TimeLimits[(int)settings.Mode] = setting3;
        settings.ScoreLimits[(int)settings.Mode] = setting4;
        settings.PrepTimeMinutes = setting5;
        settings.IsHidden[(int)settings.Mode] = setting6;
        settings.RandomizedTeams = setting7;
        settings.TeamModes[(int)settings.Mode] = setting8;
        settings.IsLimited[(int)settings.Mode] = setting9;
        settings.RespawnDelays[(int)settings.Mode] = setting10;
        settings.IsHideMode = setting11;
        settings.DestructionEnabled = setting12;
        settings.IsRanked = setting13;
        settings.AllowReload = setting14;
        settings.AllowCrouch = setting15;
        settings.AllowShoot = setting16;
        settings.AllowMelee = setting17;
        settings.AllowJump = setting18;
        settings.ShowNames = setting19;
        settings.AllowSprint = setting20;
        settings.BlockStrengthModifier = setting21;
        settings.GravityScale = setting22;
        settings.InvincibilityTime = setting23;
        settings.FriendlyFire = setting24;
        settings.StartingLives = setting25;
        settings.SpeedScale = setting26;
        settings.ShowHealth = setting27;
        // Class overrides are copied into a new list from the outgoing session before it is
        // replaced.
        settings.ClassOverrides = new List<ClassLoadout>(GameState.Session.ClassOverrides);
        this.pendingSettings.Add(settings);
        // Captured before the session is swapped so the check further down can detect
        // RandomizedTeams going from off to on.
        bool hadFlag = GameState.Session.RandomizedTeams;
        GameState.Session = settings;
        // When the session reports it is not enabled for this mode, Blue and Red players go to
        // Solo with the default loadout, and isRunning records this. A later call where the mode
        // is enabled again reassigns teams once and clears isRunning.
        if (!GameState.Session.IsEnabledForMode())
        {
            this.isRunning = true;
            foreach (RemotePlayer player in this.roundManager.players.Values)
            {
                if (player.CurrentTeam == Team.XYZ_Blue || player.CurrentTeam == Team.XYZ_Red)
                {
                    player.CurrentTeam = Team.XYZ_Solo;
                    player.PendingTeam = Team.XYZ_Solo;
                    player.Loadout = LoadoutData.XYZ_Default;
                    this.TeamsAssigned = true;
                }
            }
        }
        else if (this.isRunning)
        {
            this.AssignTeams();
            this.isRunning = false;
        }
        // Example: the old session had RandomizedTeams false and the new one true, so AssignTeams
        // runs here. That can be its second run in this call if the branch above also fired.
        if (!hadFlag && settings.RandomizedTeams)
        {
            this.AssignTeams();
        }
        // In Onslaught each player with IsVisible false goes through ResetPlayer, which can also
        // trigger a new controller election.
        if (GameState.Session.Mode == GameMode.Onslaught)
        {
            foreach (RemotePlayer player in this.roundManager.players.Values)
            {
                if (!player.IsVisible)
                {
                    this.ResetPlayer(player.PlayerId);
                }
            }
        }
        // In Race outside hide mode, any player without the Racing loadout is forced to Solo with
        // the default loadout. TeamsAssigned is set even if no player changed.
        if (GameState.Session.Mode == GameMode.Race && !GameState.Session.IsHideMode)
        {
            foreach (RemotePlayer player in this.roundManager.players.Values)
            {
                if (player.Loadout != LoadoutData.Racing)
                {
                    player.Loadout = LoadoutData.XYZ_Default;
                    player.CurrentTeam = Team.XYZ_Solo;
                    player.PendingTeam = Team.XYZ_Solo;
                }
            }
            this.TeamsAssigned = true;
        }
        this.RegisterWithMasterServer();
    }

    private void LoadMap(uint mapId, string mapName)
    {
        // Clearing AllowWeapons and Options makes the next SendDataSync write the block-count
        // tail.
        this.AllowWeapons = false;
        this.Options = ColorChoice.None;
        this.MapId = mapId;
        GameState2.NextId = mapId;
        this.MapName = mapName;
        this.MapChanged = true;
        this.RegisterWithMasterServer();
        MapInfo info = GameState2.ModPackages.GetByNumber(mapId);
        // Loadouts are forced when the map info is missing, when it is not vehicles-only, or when
        // it has hover drones. Only a vehicles-only map without hover drones leaves them alone.
        if (GameState.Session.Mode == GameMode.Race && (info == null || !info.VehiclesOnly || info.HoverDrones))
        {
            foreach (RemotePlayer player in this.roundManager.players.Values)
            {
                if (player.Loadout != LoadoutData.Racing)
                {
                    player.Loadout = LoadoutData.XYZ_Default;
                    player.CurrentTeam = Team.XYZ_Solo;
                    player.PendingTeam = Team.XYZ_Solo;
                }
            }
            this.TeamsAssigned = true;
        }
    }

    /// <summary>
    /// Receives the file for the head of joinQueue, so the queue must not be empty. While Stamp is
    /// zero, the message is read as a header holding the total byte count, and a file named by the
    /// entry's Id is created in dataDirectory. Later messages append data and count Stamp down.
    /// </summary>
    private void ReceiveMapChunk(NetIncomingMessage message)
    {
        if (this.joinQueue[0].Stamp == 0uL)
        {
            this.joinQueue[0].Stamp = message.ReadUInt64();
            GameHost2 host = this;
            string directory = this.dataDirectory;
            uint id = this.joinQueue[0].Id;
            host.logStream = new FileStream(Path.Combine(directory, id.ToString()), FileMode.Create, FileAccess.Write);
        }
        else
        {
            // Payload size is the message length less two, floored at zero and capped at the bytes
            // still expected. Example: Stamp 1000 and a 602-byte message give 600 bytes and Stamp
            // 400. The next 602-byte message is capped to 400, which brings Stamp to 0.
            int length = message.LengthBytes - 2;
            if (length < 0)
            {
                length = 0;
            }
            if ((ulong)length > this.joinQueue[0].Stamp)
            {
                length = (int)this.joinQueue[0].Stamp;
            }
            byte[] array = message.ReadBytes(length);
            this.joinQueue[0].Stamp -= (ulong)((long)length);
            this.logStream.Write(array, 0, array.Length);
            // Once every byte has arrived, the entry is marked Completed and its path is recorded
            // in mapNames unless the Id is already there. Then the stream is closed.
            if (this.joinQueue[0].Stamp == 0uL)
            {
                this.joinQueue[0].Link = JoinState.Completed;
                if (!this.mapNames.ContainsKey(this.joinQueue[0].Id))
                {
                    this.mapNames.Add(this.joinQueue[0].Id, Path.Combine(this.dataDirectory, this.joinQueue[0].Id.ToString()));
                }
                this.logStream.Close();
                this.logStream.Dispose();
            }
        }
    }

    private void SendDataSync(uint blockstogo)
    {
        GameHost2.Log.BufferInfo(ResourceStrings.ResolveString(474052123));
        // Disconnected players count as already synced; connected ones must sync again.
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            if (!player.StillConnected)
            {
                player.DataIsSyncd = true;
                continue;
            }
            player.DataIsSyncd = false;
        }
        // Layout: type byte, AllowWeapons, Options as a byte, then one of three tails. With
        // AllowWeapons set, the tail is width, version and HasPlayers. With an option chosen,
        // optionIndex is added after those three. Otherwise the tail is the block count alone.
        NetOutgoingMessage message = this.Server.CreateMessage();
        message.Write((byte)MessageType.DataSyncStart);
        message.Write(this.AllowWeapons);
        message.Write((byte)this.Options);
        if (this.AllowWeapons)
        {
            message.Write(this.MapWidth);
            message.Write(this.CurrentVersion);
            message.Write(this.HasPlayers);
        }
        else if (this.Options != ColorChoice.None)
        {
            message.Write(this.MapWidth);
            message.Write(this.CurrentVersion);
            message.Write(this.HasPlayers);
            message.Write(this.optionIndex);
        }
        else
        {
            message.Write(blockstogo);
        }
        this.Broadcast(MessageType.DataSyncStart, message, this.Server.Connections, NetDeliveryMethod.ReliableOrdered, 15);
    }

    private void ClearStatCache()
    {
        // Empties buildQueues only; ResetMatch clears it too as part of its full reset.
        this.buildQueues.Clear();
    }

    /// <summary>
    /// Sends one message to every player, the subject included. Each carries the subject's id, the
    /// custom-skin flag, and then CustomSkinId or SkinId depending on that flag, so receivers read
    /// the flag to know which id follows.
    /// </summary>
    private void SendClassChoices(byte playerId)
    {
        NetOutgoingMessage message;
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            message = this.Server.CreateMessage();
            message.Write((byte)MessageType.ChooseInitialClass);
            message.Write(playerId);
            message.Write(this.roundManager.players[playerId].HasCustomSkin);
            if (!this.roundManager.players[playerId].HasCustomSkin)
            {
                message.Write(this.roundManager.players[playerId].SkinId);
            }
            else
            {
                message.Write(this.roundManager.players[playerId].CustomSkinId);
            }
            this.SendTo(MessageType.ChooseInitialClass, message, player.Connection, NetDeliveryMethod.ReliableOrdered, 3);
        }
    }

    private void SendIndexReply(byte index, NetIncomingMessage request)
    {
        // Goes back only to the connection that sent the request, on channel 7.
        NetOutgoingMessage message = this.Server.CreateMessage();
        message.Write((byte)MessageType.Index);
        message.Write(index);
        this.SendTo(MessageType.Index, message, request.SenderConnection, NetDeliveryMethod.ReliableOrdered, 7);
    }

    private void SendFlagMessage(byte flagId, short value)
    {
        NetOutgoingMessage message;
        // Sends a separate message to each player's connection rather than one broadcast, all on
        // channel 12.
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            message = this.Server.CreateMessage();
            message.Write((byte)MessageType.FlagMessage);
            message.Write(flagId);
            message.Write(value);
            this.SendTo(MessageType.FlagMessage, message, player.Connection, NetDeliveryMethod.ReliableOrdered, 12);
        }
    }

    private void RelayItemUse(NetIncomingMessage request)
    {
        // The Int16 item id is relayed to every player in players, the sender included, on channel
        // 30.
        short itemId = request.ReadInt16();
        foreach (RemotePlayer player in this.roundManager.players.Values)
        {
            NetOutgoingMessage message = this.Server.CreateMessage();
            message.Write((byte)MessageType.GameItemUsed);
            message.Write(itemId);
            this.SendTo(MessageType.GameItemUsed, message, player.Connection, NetDeliveryMethod.ReliableOrdered, 30);
        }
    }
}
