/*
 * Drains the Lidgren client's queue once per call and applies each message to the session:
 * connection status changes, retry and discovery replies, and game data sent by the server. Game
 * data is dispatched on its first byte to one handler per message kind, and each handler reads its
 * fields in the order the sender wrote them. Handlers update shared state: the Players dictionary,
 * the Camera2 table of units keyed by object id, the world blocks, GameState.Session and the local
 * player. A message that is not fully read makes the method throw, so handlers that cannot use a
 * message still move to its end. Custom gun and skin id lists are queued under locks and handed to
 * background workers started here.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Lidgren.Network;
using System.Net;
using System.ComponentModel;

sealed partial class GameSession2
{
    /// <summary>
    /// Called with the frame's GameTime, which is passed on to chat, unit removal effects and
    /// meteor spawning. Reading continues until ReadMessage returns null, so every message queued
    /// so far is handled in one call. Each message goes back to Client.Recycle after its handler.
    /// An exception thrown by a handler, including the unknown-kind and leftover-bits checks at the
    /// end of the Data branch, leaves the method before that Recycle call and ends the drain for
    /// this call.
    /// </summary>
    internal void ProcessIncomingMessages(GameTime gameTime)
    {
        NetIncomingMessage message;
        while ((message = Client.ReadMessage()) != null)
        {
            // Four Lidgren message types are handled: status changes, unconnected data, discovery
            // responses and game data. A message of any other type passes through the switch
            // untouched and is only recycled.
            switch (message.MessageType)
            {
                case NetIncomingMessageType.StatusChanged:
                {
                    // A StatusChanged message carries the new status as a byte followed by a
                    // reason string. Both are read before branching, so every case below can use
                    // the reason.
                    NetConnectionStatus status = (NetConnectionStatus)message.ReadByte();
                    string reason = message.ReadString();
                    switch (status)
                    {
                        case NetConnectionStatus.Connected:
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081014) + Config.ServerName + ResourceStrings.ResolveString(474071618) + Config.Port + ResourceStrings.ResolveString(474080919) + reason);
                            // On Connected, the sender's connection is stored in Connection for
                            // later sends and IsDiscovering is raised. The log line is built from
                            // the server name, port and reason.
                            IsDiscovering = true;
                            Connection = message.SenderConnection;
                            break;
                        case NetConnectionStatus.Disconnected:
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080932) + Config.ServerName + ResourceStrings.ResolveString(474071618) + Config.Port + ResourceStrings.ResolveString(474080919) + reason);
                            // ResetReadyFlags receives the connection that dropped. A ServerDied
                            // data message makes the same call.
                            ResetReadyFlags(message.SenderConnection);
                            // ChatLog is filled only while it is still null or empty, so the first
                            // stored text wins over later disconnect reasons. The reason string is
                            // used as a resource key in the current resource culture, the same
                            // lookup the Kicked case uses.
                            if (string.IsNullOrEmpty(ChatLog))
                            {
                                ChatLog = ResourceStrings2.GetResourceManager().GetString(reason, ResourceStrings2.GetResourceCulture());
                            }
                            break;
                        case NetConnectionStatus.Disconnecting:
                        // Disconnecting and every other status only log the remote peer's unique
                        // identifier, formatted in hex, together with the status.
                        default:
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080947) + NetUtility.ToHexString(message.SenderConnection.RemoteUniqueIdentifier) + ResourceStrings.ResolveString(474080844) + status);
                            break;
                    }
                    break;
                }
                case NetIncomingMessageType.UnconnectedData:
                {
                    // A message exactly one bit long is logged and otherwise ignored. A longer
                    // message is parsed as a MessageType byte followed by a server name string.
                    if (message.LengthBits == 1)
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080869));
                        break;
                    }
                    MessageType response = (MessageType)message.ReadByte();
                    // Only Retry replies are acted on. Any other reply kind is dropped without
                    // reading the name.
                    if (response != MessageType.Retry)
                    {
                        break;
                    }
                    string serverName = message.ReadString();
                    // The reply must name the server this session is configured for. Replies
                    // naming another server are dropped.
                    if (!(Config.ServerName == serverName))
                    {
                        break;
                    }
                    // SetGameState(0) runs for every matching Retry. The retry text is added only
                    // while isSoundEnabled is true, and the flag is then cleared, so repeated
                    // retries show it once until the flag is set again.
                    SetGameState(0);
                    if (!isSoundEnabled)
                    {
                        break;
                    }
                    GameContext.GetGame().AddLogMessage(ResourceStrings2.GetRetryMessage());
                    isSoundEnabled = false;
                    break;
                }
                case NetIncomingMessageType.DiscoveryResponse:
                {
                    // A DiscoveryResponse starts with two strings that this client reads and
                    // discards.
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073731) + GetLocalPlayer().Profile.Name);
                    message.ReadString();
                    message.ReadString();
                    // The fields after the two strings are optional. If the message ends after
                    // them, the version, result and team flag are not read, the version check is
                    // skipped, and IsTeamBased keeps its previous value.
                    if (message.Position != message.LengthBits)
                    {
                        string version = message.ReadString();
                        // A version that differs from GameState2.GetShortVersion, or a RoundResult
                        // other than Accepted, switches to game state 6. Handling of this response
                        // then stops before any connection attempt.
                        if (version != GameState2.GetShortVersion())
                        {
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081201));
                            SetGameState(6);
                            break;
                        }
                        RoundResult result = (RoundResult)message.ReadByte();
                        if (result != RoundResult.Accepted)
                        {
                            GameState2.Log.BufferInfo(result.ToString());
                            SetGameState(6);
                            break;
                        }
                        IsTeamBased = message.ReadBoolean();
                    }
                    // Only a response from exactly the configured address and port leads to
                    // ConnectToServer. Answers from other hosts stop here, even after passing the
                    // checks above.
                    if (!message.SenderEndPoint.Address.Equals(Config.Address) || message.SenderEndPoint.Port != Config.Port)
                    {
                        break;
                    }
                    ConnectToServer(message.SenderEndPoint);
                    // The background login runs at most once. It is skipped for local configs, and
                    // skipped again after the first successful response sets isWatchOnly.
                    if (Config.IsLocal || isWatchOnly)
                    {
                        break;
                    }
                    GameState2.LogInBackground(ResourceStrings.ResolveString(474081028), ResourceStrings.ResolveString(474081043) + GameSession.Profile.Name + ResourceStrings.ResolveString(474081063) + Config.ServerName + ResourceStrings.ResolveString(474080963) + message.SenderEndPoint + ResourceStrings.ResolveString(474080990));
                    isWatchOnly = true;
                    break;
                }
                case NetIncomingMessageType.Data:
                {
                    // For Data messages the first byte selects the handler. Every handler must
                    // read exactly the bits its sender wrote, because the check after this switch
                    // throws if any bits remain.
                    MessageType kind = (MessageType)message.ReadByte();
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080808) + kind);
                    switch (kind)
                    {
                        // ServerDied resets ready flags for the sending connection, as a
                        // Disconnected status does.
                        case MessageType.ServerDied:
                            ResetReadyFlags(message.SenderConnection);
                            break;
                        case MessageType.Index:
                            // Index assigns the local player's id. It is stored before
                            // SendReadyPlayers and SendPlayerScores run, so both calls happen with
                            // the new id in place.
                            SetLocalTeamId(message.ReadByte());
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080824) + GetLocalTeamId());
                            SendReadyPlayers();
                            SendPlayerScores();
                            break;
                        case MessageType.ChooseInitialClass:
                        {
                            // Player handlers share a pattern. An unknown player id is logged and
                            // the read position jumps to the end of the message, which discards
                            // the remaining fields and also passes the leftover-bits check after
                            // the switch.
                            byte playerId = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079705));
                                message.Position = message.LengthBits;
                                break;
                            }
                            // The skin is sent as a union: a boolean, then a 32-bit custom skin id
                            // when it is true or a one-byte AcquisitionMethod when it is false.
                            // SkinChange and ClassOverride decode the same layout.
                            Players[playerId].CurrentClass.HasCustomSkin = message.ReadBoolean();
                            if (Players[playerId].CurrentClass.HasCustomSkin)
                            {
                                Players[playerId].CurrentClass.CustomSkinId = message.ReadUInt32();
                            }
                            else
                            {
                                Players[playerId].CurrentClass.Skin = (AcquisitionMethod)message.ReadByte();
                            }
                            // The player is marked as having chosen a class before SpawnPlayer
                            // runs for it.
                            Players[playerId].HasChosenClass = true;
                            SpawnPlayer(Players[playerId]);
                            break;
                        }
                        case MessageType.Locked:
                        {
                            byte playerId = message.ReadByte();
                            // Both fields are read before the player check, so for an unknown id
                            // the position jump has nothing left to skip.
                            bool locked = message.ReadBoolean();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079624));
                                message.Position = message.LengthBits;
                                break;
                            }
                            Players[playerId].IsLocked = locked;
                            break;
                        }
                        case MessageType.Kicked:
                        {
                            byte playerId = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079666));
                                message.Position = message.LengthBits;
                                break;
                            }
                            // The reason is read only after the player check, so for an unknown
                            // player the position jump skips it.
                            string reason = message.ReadString();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079588) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474079612));
                            // A kicked player is paused rather than removed from Players. When the
                            // kicked id is the local one, IsDebugView is set and the reason, used
                            // as a resource key, becomes ChatLog.
                            Players[playerId].IsPaused = true;
                            if (playerId == GetLocalTeamId())
                            {
                                IsDebugView = true;
                                ChatLog = ResourceStrings2.GetResourceManager().GetString(reason, ResourceStrings2.GetResourceCulture());
                            }
                            // The player's queued custom gun and skin ids are dropped. Both
                            // dictionaries are locked here because CustomGunList and
                            // CustomSkinList fill them under the same locks before starting
                            // background workers. Ghost clears them in the same way.
                            lock (pendingChunks)
                            {
                                pendingChunks.Remove(playerId);
                            }
                            lock (loadedChunks)
                            {
                                loadedChunks.Remove(playerId);
                            }
                            break;
                        }
                        case MessageType.Join:
                        {
                            // Join carries an id, a name, two bytes and four flags. They are
                            // passed to AddPlayerEntry in wire order, and no existence check runs
                            // first.
                            byte playerId = message.ReadByte();
                            string name = message.ReadString();
                            byte first = message.ReadByte();
                            byte second = message.ReadByte();
                            bool flagA = message.ReadBoolean();
                            bool flagB = message.ReadBoolean();
                            bool flagC = message.ReadBoolean();
                            bool flagD = message.ReadBoolean();
                            AddPlayerEntry(playerId, name, first, second, flagA, flagB, flagC, flagD);
                            break;
                        }
                        case MessageType.JoinGameInProgress:
                            // JoinGameInProgress and StartGame both store GameId. A non-host
                            // joining a running game sets IsJoining, turns IsWireframe on for
                            // every mode except Spleef and Race, and calls ResetRound with false
                            // and true. The host skips this but still queues the in-game status.
                            GameId = message.ReadInt64();
                            if (!Config.IsHost)
                            {
                                IsJoining = true;
                                IsWireframe = GameState.Session.Mode != GameMode.Spleef && !(GameState.Session.Mode == GameMode.Race);
                                ResetRound(false, true);
                            }
                            // The status text is the server endpoint, followed by a separator
                            // resource string and the server name. GameOver queues the lobby
                            // status with the same text.
                            AuthenticationService.QueueStatus(GuncraftDataService.UserInfo.GameStatus.InGame, new IPEndPoint(Config.Address, Config.Port) + ResourceStrings.ResolveString(474071252) + Config.ServerName);
                            break;
                        case MessageType.StartGame:
                            GameId = message.ReadInt64();
                            // StartGame only records the id and calls JoinMatch, whatever the host
                            // flag says.
                            JoinMatch();
                            break;
                        case MessageType.DataSyncStart:
                        {
                            // Loading stays on until ReturnToLobby turns it off. The two header
                            // fields choose the map source: IsDead true means an empty generated
                            // map, a Loadout other than None means generated terrain, and both
                            // unset means a stored map id follows.
                            GameContext.GetGame().SetLoading(true);
                            IsDead = message.ReadBoolean();
                            Loadout = (ColorChoice)message.ReadByte();
                            if (IsDead || Loadout != ColorChoice.None)
                            {
                                // A generated map carries two size values and a respawn flag. The
                                // terrain seed follows only when Loadout is set. For example,
                                // IsDead true with Loadout None reads two uints and a boolean,
                                // then stops, with no seed on the wire.
                                MaxPlayers = message.ReadUInt32();
                                MaxTeamSize = message.ReadUInt32();
                                IsRespawning = message.ReadBoolean();
                                if (Loadout != ColorChoice.None)
                                {
                                    WorldManager.Seed = message.ReadInt32();
                                }
                                // LeaveMatch runs in both generated cases before the progress
                                // message is shown. The terrain message names the loadout through
                                // CategoryLabels.Names, indexed by the Loadout value.
                                LeaveMatch();
                                if (IsDead)
                                {
                                    GameContext.GetGame().AddLogMessage(ResourceStrings2.GetGeneratingEmptyMapText());
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079516));
                                }
                                else
                                {
                                    GameContext.GetGame().AddLogMessage(string.Format(ResourceStrings2.GetGeneratingTerrainFormat(), CategoryLabels.Names[(int)Loadout]));
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079540));
                                }
                            }
                            else
                            {
                                // A stored map's id goes into ServerIndex. A map already present
                                // in ModPackages is used at once through LeaveMatch. An unknown id
                                // is queued in Footprints as an IdentifiedRecord, and a download
                                // message is shown instead.
                                uint mapId = message.ReadUInt32();
                                ServerIndex = mapId;
                                if (GameState2.ModPackages.Find(mapId) != null)
                                {
                                    LeaveMatch();
                                    GameContext.GetGame().AddLogMessage(ResourceStrings2.GetMapLoadedText());
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079444) + mapId);
                                }
                                else
                                {
                                    Footprints.Add(new IdentifiedRecord(mapId));
                                    GameContext.GetGame().AddLogMessage(ResourceStrings2.GetDownloadingMapText());
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079457) + mapId);
                                }
                            }
                            // All units in Camera2 are discarded, whichever map source was chosen.
                            Camera2.Clear();
                            break;
                        }
                        case MessageType.DataSyncRequest:
                        {
                            // A file request is only queued in IncomingFiles as an
                            // IdentifiedRecord. The upload itself is not done in this handler.
                            uint fileId = message.ReadUInt32();
                            IncomingFiles.Add(new IdentifiedRecord(fileId));
                            GameContext.GetGame().AddLogMessage(ResourceStrings2.GetUploadingMapText());
                            break;
                        }
                        case MessageType.DataSyncSend:
                            // ReceiveFileChunk reads the chunk payload from the message itself. It
                            // must consume the whole message, or the leftover-bits check throws.
                            ReceiveFileChunk(message);
                            break;
                        case MessageType.Clock:
                        {
                            // A Clock message carries a timer type and an elapsed time in
                            // milliseconds, converted to seconds in elapsed. Each of the four
                            // branches below sets the collision, blur and freeze flags for its
                            // phase.
                            TimerType timerType = (TimerType)message.ReadByte();
                            double elapsedMilliseconds = message.ReadDouble();
                            float elapsed = (float)elapsedMilliseconds / 1000f;
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079380) + elapsedMilliseconds);
                            if (timerType == TimerType.Running)
                            {
                                if (GameState.Session.IsTimed || GameState.Session.Mode == GameMode.LavaSurvival)
                                {
                                    // In timed or LavaSurvival sessions the match clock is
                                    // recomputed from the server value. A 10-minute match with
                                    // 90000 ms elapsed gives 600 - 90 = 510 seconds remaining.
                                    // CheckFrameStall receives the old and new remaining time
                                    // before the assignment.
                                    CheckFrameStall(GetCurrentMatch().TimeRemaining, (float)TimeSpan.FromMinutes(GetCurrentMatch().DurationMinutes).TotalSeconds - elapsed);
                                    GetCurrentMatch().TimeRemaining = (float)(TimeSpan.FromMinutes(GetCurrentMatch().DurationMinutes).TotalSeconds - elapsed);
                                    // Dropping below 120 seconds plays the song once. IsLoaded
                                    // keeps later clock messages from playing it again.
                                    if (GetCurrentMatch().TimeRemaining < 120f && !IsLoaded)
                                    {
                                        IsLoaded = true;
                                        GameContext.Network.PlaySong();
                                    }
                                }
                                // The frame timer starts on the first Running clock and keeps
                                // running after that. GameOver stops and resets it.
                                if (!FrameTimer.IsRunning)
                                {
                                    FrameTimer.Start();
                                }
                                IsCollisionEnabled = false;
                                GameState.Session.IsStarted = true;
                                EnableBlur = false;
                                IsFrozen = false;
                                break;
                            }
                            if (timerType == TimerType.PreGame)
                            {
                                IsCollisionEnabled = false;
                                EnableBlur = true;
                                IsFrozen = false;
                                // Pre-game time left is the prep time in seconds minus elapsed.
                                // For example, 2 prep minutes and 45000 ms elapsed give 120 - 45 =
                                // 75. CheckFrameStall sees the old and new value before it is
                                // stored in Friction.
                                CheckFrameStall(Friction, GameState.Session.PrepTimeMinutes * 60 - elapsed);
                                Friction = GameState.Session.PrepTimeMinutes * 60 - elapsed;
                                break;
                            }
                            if (timerType == TimerType.PostGame)
                            {
                                // Entering post-game while collision is still enabled by the
                                // respawn branch, and while not loading, restores the local
                                // player. Elimination is cleared, the player goes back to spawn,
                                // and the match clock is reset to the full duration in seconds.
                                if (IsCollisionEnabled && !GameContext.GetGame().IsLoading())
                                {
                                    GetLocalPlayer().IsEliminated = false;
                                    ResetToSpawn();
                                    GetCurrentMatch().TimeRemaining = GetCurrentMatch().DurationMinutes * 60;
                                }
                                IsCollisionEnabled = false;
                                EnableBlur = false;
                                IsFrozen = true;
                                // Fov receives 10 minus the elapsed seconds, so 3000 ms gives 7.
                                Fov = 10f - elapsed;
                                break;
                            }
                            // Any other timer type is handled as the respawn countdown:
                            // RespawnTimer becomes RespawnDelay minus elapsed. This branch is the
                            // only one here that enables collision, which the PostGame branch
                            // later tests.
                            CheckFrameStall(RespawnTimer, RespawnDelay - elapsed);
                            RespawnTimer = RespawnDelay - elapsed;
                            IsCollisionEnabled = true;
                            IsFrozen = false;
                            break;
                        }
                        case MessageType.Ready:
                        {
                            byte playerId = message.ReadByte();
                            bool ready = message.ReadBoolean();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079394));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079307) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                            // The Ready flag is stored in the player's IsInvulnerable property.
                            // ForceStart tests that property on the local player to decide whether
                            // to show its prompt.
                            Players[playerId].IsInvulnerable = ready;
                            break;
                        }
                        case MessageType.Team:
                        {
                            byte playerId = message.ReadByte();
                            // Team carries the team byte and a second byte, which is cast to
                            // LoadoutData and stored as TeamIndex. Scores are rebuilt after the
                            // change. Checkpoint compares TeamIndex values to pair race teammates.
                            byte team = message.ReadByte();
                            byte teamIndex = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079348));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079260) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474079292) + (Team)team);
                            Players[playerId].Team = (Team)team;
                            Players[playerId].TeamIndex = (LoadoutData)teamIndex;
                            RebuildPlayerScores();
                            break;
                        }
                        case MessageType.Names:
                        {
                            byte playerId = message.ReadByte();
                            string name = message.ReadString();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080194));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080235) + playerId + ResourceStrings.ResolveString(474080148) + name);
                            Players[playerId].Profile.Name = name;
                            // Clan tags are fetched only for names not yet cached, and never in a
                            // local config. The loader takes an array, here holding the single new
                            // name.
                            if (GameSession.HasCachedClanTag(name) || Config.IsLocal)
                            {
                                break;
                            }
                            string[] names = new string[1];
                            names[0] = name;
                            GameSession.LoadPlayerClanTags(names);
                            break;
                        }
                        case MessageType.Map:
                        {
                            uint mapId = message.ReadUInt32();
                            string mapName = message.ReadString();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080153) + mapId + ResourceStrings.ResolveString(474080181) + mapName + ResourceStrings.ResolveString(474080190));
                            // Map resets the generated-map state by clearing IsDead and setting
                            // Loadout to None, stores the id and name, and raises MapNameChanged.
                            // HasPendingRespawn and IsChatOpen are cleared only when
                            // IsKeyboardEnabled is false.
                            ServerIndex = mapId;
                            LocalPlayerName = mapName;
                            IsDead = false;
                            Loadout = ColorChoice.None;
                            MapNameChanged = true;
                            if (IsKeyboardEnabled)
                            {
                                break;
                            }
                            HasPendingRespawn = false;
                            IsChatOpen = false;
                            break;
                        }
                        case MessageType.GameSettings:
                        {
                            // A fresh settings object is filled in wire order. The per-mode arrays
                            // (time limit, score limit, hidden, team mode, limited, respawn delay)
                            // receive only the slot indexed by the mode byte. For example, mode 3
                            // writes TimeLimits[3] and leaves the other slots as the constructor
                            // set them.
                            GameSettings2 settings = new GameSettings2();
                            settings.Mode = (GameMode)message.ReadByte();
                            settings.MaxPlayers = message.ReadInt32();
                            settings.IsTimed = message.ReadBoolean();
                            settings.TimeLimits[(byte)settings.Mode] = message.ReadInt32();
                            settings.ScoreLimits[(byte)settings.Mode] = message.ReadInt32();
                            settings.PrepTimeMinutes = message.ReadInt32();
                            settings.IsHidden[(byte)settings.Mode] = message.ReadBoolean();
                            settings.RandomizedTeams = message.ReadBoolean();
                            settings.TeamModes[(byte)settings.Mode] = message.ReadBoolean();
                            settings.IsLimited[(byte)settings.Mode] = message.ReadBoolean();
                            settings.RespawnDelays[(byte)settings.Mode] = message.ReadInt32();
                            settings.IsHideMode = message.ReadBoolean();
                            settings.DestructionEnabled = message.ReadBoolean();
                            settings.IsRanked = message.ReadBoolean();
                            settings.AllowReload = message.ReadBoolean();
                            settings.AllowCrouch = message.ReadBoolean();
                            settings.AllowShoot = message.ReadBoolean();
                            settings.AllowMelee = message.ReadBoolean();
                            settings.AllowJump = message.ReadBoolean();
                            settings.ShowNames = message.ReadBoolean();
                            settings.AllowSprint = message.ReadBoolean();
                            settings.BlockStrengthModifier = message.ReadInt32();
                            settings.GravityScale = message.ReadFloat();
                            settings.InvincibilityTime = message.ReadFloat();
                            settings.FriendlyFire = message.ReadBoolean();
                            settings.StartingLives = message.ReadInt32();
                            settings.SpeedScale = message.ReadFloat();
                            settings.ShowHealth = message.ReadBoolean();
                            // Three union pairs follow. Each is a boolean stored in a flag, then a
                            // 32-bit value when it is true or a one-byte AcquisitionMethod when it
                            // is false. The flags go into IsPaused, HasSeed and IsFinished, and
                            // the values into Seed or Rank, ElapsedTicks or SecondaryRank, and
                            // Score or Tier.
                            bool hasCustom = message.ReadBoolean();
                            settings.IsPaused = hasCustom;
                            if (hasCustom)
                            {
                                settings.Seed = message.ReadUInt32();
                            }
                            else
                            {
                                settings.Rank = (AcquisitionMethod)message.ReadByte();
                            }
                            hasCustom = message.ReadBoolean();
                            settings.HasSeed = hasCustom;
                            if (hasCustom)
                            {
                                settings.ElapsedTicks = message.ReadUInt32();
                            }
                            else
                            {
                                settings.SecondaryRank = (AcquisitionMethod)message.ReadByte();
                            }
                            hasCustom = message.ReadBoolean();
                            settings.IsFinished = hasCustom;
                            if (hasCustom)
                            {
                                settings.Score = message.ReadUInt32();
                            }
                            else
                            {
                                settings.Tier = (AcquisitionMethod)message.ReadByte();
                            }
                            // Class overrides are not part of this message. The current list is
                            // copied into a new List so the overrides carry over to the new
                            // settings; ClassOverride messages rebuild that list separately.
                            settings.ClassOverrides = new List<ClassLoadout>(GameState.Session.ClassOverrides);
                            if (!Config.IsHost)
                            {
                                // Only clients adopt the received settings; the host keeps its own
                                // session object. The FreeBuild pause test that follows reads
                                // whichever session is current afterwards.
                                GameState.Session = settings;
                            }
                            GameState.IsPaused = GameState.Session.Mode == GameMode.FreeBuild;
                            break;
                        }
                        case MessageType.Chat:
                        {
                            byte playerId = message.ReadByte();
                            string text = message.ReadString();
                            // Text is censored through FilterBannedWords only when ShowMinimap is
                            // set. All three fields are read before any early exit, so the message
                            // is fully consumed either way.
                            if (GameSession.ShowMinimap)
                            {
                                GameState2.FilterBannedWords(text, GameState2.FilterMode.Censor, out text);
                            }
                            bool teamOnly = message.ReadBoolean();
                            // Sender id 255 is accepted without a Players entry and is logged with
                            // a fixed resource name. Any other unknown id drops the message.
                            if (!Players.ContainsKey(playerId) && playerId != 255)
                            {
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080070) + text + ResourceStrings.ResolveString(474080092) + playerId + ResourceStrings.ResolveString(474075632) + (playerId == 255 ? ResourceStrings.ResolveString(474080104) : Players[playerId].Profile.Name) + ResourceStrings.ResolveString(474080125) + teamOnly);
                            // A message is dropped when the sender's name matches an entry in
                            // BlockedUsers. Both sides are compared after ToUpperInvariant, so
                            // case is ignored. Sender 255 skips this test because it has no player
                            // entry.
                            if (Players.ContainsKey(playerId) && GameSession.BlockedUsers != null)
                            {
                                bool blocked = false;
                                string senderName = Players[playerId].Profile.Name.ToUpperInvariant();
                                foreach (string blockedName in GameSession.BlockedUsers)
                                {
                                    if (blockedName.ToUpperInvariant() == senderName)
                                    {
                                        blocked = true;
                                        break;
                                    }
                                }
                                if (blocked)
                                {
                                    break;
                                }
                            }
                            // Team-only text reaches members of the sender's team and local
                            // spectators only. Everything that passes goes to
                            // GameContext.PlaySound with the sender id and frame time.
                            if (teamOnly && Players[playerId].Team != GetLocalPlayer().Team && GetLocalPlayer().Team != Team.XYZ_Spectator)
                            {
                                break;
                            }
                            GameContext.PlaySound(text, playerId, gameTime);
                            break;
                        }
                        case MessageType.Kill:
                        {
                            byte victimId = message.ReadByte();
                            byte killerId = message.ReadByte();
                            byte assistId = message.ReadByte();
                            // The weapon is another union: a boolean, then either a 32-bit custom
                            // weapon id with weaponKind set to 255, or a WeaponKind byte with
                            // customWeaponId set to 0. Death, Hit, Explode and PlayerState decode
                            // it the same way, and the stats code then uses 255 to mean a custom
                            // weapon.
                            ShotKind shot = (ShotKind)message.ReadByte();
                            uint customWeaponId;
                            byte weaponKind;
                            if (message.ReadBoolean())
                            {
                                customWeaponId = message.ReadUInt32();
                                weaponKind = 255;
                            }
                            else
                            {
                                weaponKind = message.ReadByte();
                                customWeaponId = 0u;
                            }
                            // The killer and the victim must both be known, and the assist id must
                            // be either 255 (no assist) or a known player. Any failed check skips
                            // the rest of the message.
                            if (!Players.ContainsKey(killerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080015));
                                message.Position = message.LengthBits;
                                break;
                            }
                            if (!Players.ContainsKey(victimId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080055));
                                message.Position = message.LengthBits;
                                break;
                            }
                            if (assistId != 255 && !Players.ContainsKey(assistId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079967));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079874) + killerId + ResourceStrings.ResolveString(474075632) + Players[killerId].Profile.Name + ResourceStrings.ResolveString(474079910) + victimId + ResourceStrings.ResolveString(474075632) + Players[victimId].Profile.Name + ResourceStrings.ResolveString(474079926) + shot);
                            // Effects are shown only when someone other than the local player
                            // dies: a death sound, the kill event with an optional assist, and a
                            // headshot or bodyshot marker along the vector from killer to victim.
                            // When the local player made the kill, the victim is also flagged dead
                            // and its DeathTime is set to the current Bounty.
                            if (victimId != GetLocalTeamId())
                            {
                                Players[victimId].Batcher.PlayDeathSound();
                                ShowPlayerEvent(Players[killerId], Players[victimId], assistId == 255 ? null : Players[assistId]);
                                if (shot == ShotKind.FatalHeadShot)
                                {
                                    Players[victimId].ShowHeadshotMarker(Players[victimId].Position - Players[killerId].Position);
                                }
                                if (shot == ShotKind.FatalBodyShot)
                                {
                                    Players[victimId].ShowBodyshotMarker(Players[victimId].Position - Players[killerId].Position);
                                }
                                if (killerId == GetLocalTeamId())
                                {
                                    Players[victimId].IsDeadState = true;
                                    Players[victimId].DeathTime = GetCurrentMatch().Bounty;
                                }
                            }
                            // Kill stats count only when the local player kills someone else.
                            // Custom weapons are keyed by id and built-in weapons by WeaponKind,
                            // with kind 56 skipped. A weapon without an existing stats entry is
                            // not counted.
                            if (killerId == GetLocalTeamId() && victimId != GetLocalTeamId())
                            {
                                if (weaponKind == 255)
                                {
                                    if (GetLocalPlayer().Statistics.WeaponStatsById.ContainsKey(customWeaponId))
                                    {
                                        GetLocalPlayer().Statistics.WeaponStatsById[customWeaponId].kills += 1;
                                    }
                                }
                                else if (weaponKind != 56 && GetLocalPlayer().Statistics.WeaponStatsByType.ContainsKey((WeaponKind)weaponKind))
                                {
                                    GetLocalPlayer().Statistics.WeaponStatsByType[(WeaponKind)weaponKind].kills += 1;
                                }
                            }
                            // In Onslaught every Kill message raises the match Bounty by 1000.
                            // Death messages add the same amount.
                            if (GameState.Session.Mode != GameMode.Onslaught)
                            {
                                break;
                            }
                            GetCurrentMatch().Bounty += 1000;
                            break;
                        }
                        case MessageType.Build:
                        {
                            IsScoreVisible = true;
                            // Build starts with a silence byte, where any non-zero value
                            // suppresses particles. Records then repeat until the message ends:
                            // chunk x and z as Int16, a block count, and four bytes per block.
                            bool silent = !(message.ReadByte() == 0);
                            while (message.Position < message.LengthBits)
                            {
                                short chunkX = message.ReadInt16();
                                short chunkZ = message.ReadInt16();
                                byte count = message.ReadByte();
                                for (int i = 0; i < count; i++)
                                {
                                    byte packed = message.ReadByte();
                                    byte height = message.ReadByte();
                                    byte blockType = message.ReadByte();
                                    byte blockFlags = message.ReadByte();
                                    // The packed byte holds the local x in its high nibble and the
                                    // local z in its low nibble, each 0 to 15. Each is offset by
                                    // the chunk index times Chunk.ChunkSize, and the height is
                                    // used as sent. For example, packed 0x3A in chunk (2, 1) gives
                                    // x = 3 + 2·ChunkSize.X and z = 10 + 1·ChunkSize.Z.
                                    uint x = (uint)((packed >> 4) + chunkX * Chunk.ChunkSize.X);
                                    uint z = (packed & 15u) + (uint)(chunkZ * Chunk.ChunkSize.Z);
                                    GridPoint point = new GridPoint(x, (uint)height, z);
                                    BlockState state = new BlockState((WeldaVo.Guncraft.model.BlockType)blockType) { flags = blockFlags };
                                    // Particles from the replaced block are emitted only when the
                                    // new block's tile has Subtitles set, the previous block's
                                    // tile does not, and the batch is not silent.
                                    if (TileTable.Tiles[(byte)state.Type].Subtitles)
                                    {
                                        BlockState previous = WorldManager.GetBlock(x, height, z);
                                        if (!TileTable.Tiles[(byte)previous.Type].Subtitles && !silent)
                                        {
                                            Effects.Emit(ParticleSpawner.Obtain(new GridPoint(x, (uint)height, z), previous));
                                        }
                                    }
                                    // The point is removed from BlockPositions before the world
                                    // block is written. After all records are applied, the local
                                    // player's target block is refreshed once.
                                    BlockPositions.Remove(point);
                                    WorldManager.SetBlockAt(x, height, z, state);
                                }
                            }
                            GetLocalPlayer().UpdateTargetBlock(true);
                            break;
                        }
                        case MessageType.Fire:
                        {
                            // While the game is loading, fire batches are dropped unless they
                            // arrived on sequence channel 7.
                            if (GameContext.GetGame().IsLoading() && message.SequenceChannel != 7)
                            {
                                message.Position = message.LengthBits;
                                break;
                            }
                            // A fire batch holds shot records until the message ends. A record
                            // that starts with a true stop flag carries nothing more; it ends a
                            // remote player's firing, and the local player is never told to stop
                            // here.
                            while (message.Position != message.LengthBits)
                            {
                                byte playerId = message.ReadByte();
                                bool stopped = message.ReadBoolean();
                                if (stopped)
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079812) + playerId);
                                    if (!Players.ContainsKey(playerId))
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079852) + playerId);
                                    }
                                    else if (playerId != GetLocalTeamId())
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079755));
                                        Players[playerId].SetFiring(false);
                                    }
                                    continue;
                                }
                                float originX = message.ReadFloat();
                                float originY = message.ReadFloat();
                                float originZ = message.ReadFloat();
                                float directionX = message.ReadFloat();
                                float directionY = message.ReadFloat();
                                float directionZ = message.ReadFloat();
                                ItemDefinition weapon;
                                // When the custom weapon id is not found in SkinPackages, or its
                                // entry has no Profile, the rest of the record is read and
                                // dropped: aiming flag, two spread floats, time and shot id. This
                                // keeps the next record aligned on the right bit.
                                if (message.ReadBoolean())
                                {
                                    WeaponModel2 skin = GameState2.SkinPackages.Find(message.ReadUInt32());
                                    if (skin != null && skin.Profile != null)
                                    {
                                        weapon = skin.Profile;
                                    }
                                    else
                                    {
                                        message.ReadBoolean();
                                        message.ReadFloat();
                                        message.ReadFloat();
                                        message.ReadTime(false);
                                        message.ReadUInt16();
                                        continue;
                                    }
                                }
                                else
                                {
                                    weapon = GameState2.WeaponDefinitions[(WeaponKind)message.ReadByte()];
                                }
                                bool aiming = message.ReadBoolean();
                                float spreadX = message.ReadFloat();
                                float spreadY = message.ReadFloat();
                                float time = (float)message.ReadTime(false);
                                ushort shotId = message.ReadUInt16();
                                if (!Players.ContainsKey(playerId))
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082759));
                                }
                                else
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082799) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474079926) + weapon.Kind + ResourceStrings.ResolveString(474082691) + ProjectileManager.GetPoolCount());
                                    // Firing any weapon for which IsHostileThreat returns false,
                                    // other than ItemExplode, marks the shooter as running.
                                    if (!GameState2.IsHostileThreat(weapon.Kind) && weapon.Kind != WeaponKind.ItemExplode)
                                    {
                                        Players[playerId].IsRunning = true;
                                    }
                                    // Shots are replayed through FireShots only for remote
                                    // players. The call receives origin, direction, weapon, aiming
                                    // flag, spread, timestamp, shot id and the shooter's position
                                    // history.
                                    if (playerId != GetLocalTeamId())
                                    {
                                        Players[playerId].GetWeapons().FireShots(new Vector3(originX, originY, originZ), new Vector3(directionX, directionY, directionZ), weapon, aiming, spreadX, spreadY, time, shotId, Players[playerId].GetPositions());
                                    }
                                }
                            }
                            break;
                        }
                        case MessageType.Death:
                        {
                            byte playerId = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082722));
                                message.Position = message.LengthBits;
                                break;
                            }
                            // The cause byte is read only after the player check. Most causes log
                            // the death and, for a remote victim, add a feed line tagged with the
                            // victim's team. Died also plays a fall sound, and Suicide adds the
                            // feed line without logging.
                            DeathCause cause = (DeathCause)message.ReadByte();
                            string victimName = GetPlayerName(playerId);
                            switch (cause)
                            {
                                case DeathCause.Died:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082635) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        Players[playerId].Batcher.PlayFallSound();
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetPlayerDiedFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Killed:
                                {
                                    // Killed carries a killer id, where 255 means no killer,
                                    // followed by a weapon union. The weapon is used only for the
                                    // local kill stats, which are counted as in the Kill case.
                                    byte killerId = message.ReadByte();
                                    uint customWeaponId;
                                    byte weaponKind;
                                    if (message.ReadBoolean())
                                    {
                                        customWeaponId = message.ReadUInt32();
                                        weaponKind = 255;
                                    }
                                    else
                                    {
                                        weaponKind = message.ReadByte();
                                        customWeaponId = 0u;
                                    }
                                    // This break, like the one that ends the case, leaves only the
                                    // inner cause switch. The Onslaught bounty below is therefore
                                    // still added when the killer is unknown.
                                    if (!Players.ContainsKey(killerId) && killerId != 255)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082676));
                                        message.Position = message.LengthBits;
                                        break;
                                    }
                                    if (playerId != GetLocalTeamId())
                                    {
                                        if (killerId != 255)
                                        {
                                            string killerName = GetPlayerName(killerId);
                                            GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetPlayerKilledByFormat(), victimName, killerName), Players[playerId].Team, Players[killerId].Team);
                                        }
                                        else
                                        {
                                            GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetPlayerKilledFormat(), victimName), Players[playerId].Team, null);
                                        }
                                    }
                                    if (killerId == GetLocalTeamId() && playerId != GetLocalTeamId())
                                    {
                                        if (weaponKind == 255)
                                        {
                                            if (GetLocalPlayer().Statistics.WeaponStatsById.ContainsKey(customWeaponId))
                                            {
                                                GetLocalPlayer().Statistics.WeaponStatsById[customWeaponId].kills += 1;
                                            }
                                        }
                                        else if (weaponKind != 56 && GetLocalPlayer().Statistics.WeaponStatsByType.ContainsKey((WeaponKind)weaponKind))
                                        {
                                            GetLocalPlayer().Statistics.WeaponStatsByType[(WeaponKind)weaponKind].kills += 1;
                                        }
                                    }
                                    // The kill event is shown only when the killer is a known
                                    // player, so killer 255 gets a feed line without an event.
                                    if (Players.ContainsKey(killerId))
                                    {
                                        ShowPlayerEvent(Players[killerId], Players[playerId], null);
                                    }
                                    break;
                                }
                                case DeathCause.Fell:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082605) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetPlayerFellFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Lava:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082510) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetLavaDeathFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Drowned:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082539) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetDrownDeathFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Crushed:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082510) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetCrushDeathFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Exploded:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082510) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetExplosionDeathFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Void:
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082449) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetVoidDeathFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                                case DeathCause.Suicide:
                                    if (playerId != GetLocalTeamId())
                                    {
                                        GameContext.Session.GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetSuicideFormat(), victimName), Players[playerId].Team, null);
                                    }
                                    break;
                            }
                            if (GameState.Session.Mode != GameMode.Onslaught)
                            {
                                break;
                            }
                            GetCurrentMatch().Bounty += 1000;
                            break;
                        }
                        case MessageType.Hit:
                        {
                            // A Hit targets either a player, with the Int16 id cast to a byte
                            // Players key, or a unit in Camera2 keyed by the full Int16. An
                            // unknown custom weapon falls back to the CustomGun definition.
                            short targetId = message.ReadInt16();
                            bool isPlayer = message.ReadBoolean();
                            byte attackerId = message.ReadByte();
                            uint customWeaponId;
                            byte weaponKind;
                            ItemDefinition weapon;
                            if (message.ReadBoolean())
                            {
                                customWeaponId = message.ReadUInt32();
                                weaponKind = 255;
                                WeaponModel2 skin = GameState2.SkinPackages.Find(customWeaponId);
                                if (skin != null)
                                {
                                    weapon = skin.Profile;
                                }
                                else
                                {
                                    weapon = GameState2.WeaponDefinitions[WeaponKind.CustomGun];
                                }
                            }
                            else
                            {
                                weaponKind = message.ReadByte();
                                customWeaponId = 0u;
                                weapon = GameState2.WeaponDefinitions[(WeaponKind)weaponKind];
                            }
                            // All fields are read before the target check. A hitbox index beyond
                            // the target's Primitives list gives a null hitbox. TransferParticle
                            // receives it as is, along with the attacker, damage, critical flag
                            // and weapon.
                            byte hitboxIndex = message.ReadByte();
                            int damage = message.ReadInt32();
                            bool critical = message.ReadBoolean();
                            if (isPlayer)
                            {
                                if (!Players.ContainsKey((byte)targetId))
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082492));
                                    message.Position = message.LengthBits;
                                    break;
                                }
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082395) + targetId + ResourceStrings.ResolveString(474075632) + Players[(byte)targetId].Profile.Name + ResourceStrings.ResolveString(474071202));
                                if (targetId != GetLocalTeamId())
                                {
                                    Players[(byte)targetId].Batcher.PlayHitSound();
                                }
                                Hitbox hitbox = Players[(byte)targetId].Primitives.Count > hitboxIndex ? Players[(byte)targetId].Primitives[hitboxIndex] : null;
                                Players[(byte)targetId].TransferParticle(Players[attackerId], damage, hitbox, critical, weapon);
                            }
                            else
                            {
                                if (!Camera2.ContainsKey(targetId))
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082430));
                                    message.Position = message.LengthBits;
                                    break;
                                }
                                Hitbox hitbox = Camera2[targetId].Primitives.Count > hitboxIndex ? Camera2[targetId].Primitives[hitboxIndex] : null;
                                Camera2[targetId].TransferParticle(Players[attackerId], damage, hitbox, critical, weapon);
                            }
                            // Hit stats count for the local attacker unless the target is the
                            // local player; hits on units always count. The custom-id and kind-56
                            // rules of the kill stats apply here too.
                            if (attackerId == GetLocalTeamId())
                            {
                                if (!isPlayer || targetId != GetLocalTeamId())
                                {
                                    if (weaponKind == 255)
                                    {
                                        if (GetLocalPlayer().Statistics.WeaponStatsById.ContainsKey(customWeaponId))
                                        {
                                            GetLocalPlayer().Statistics.WeaponStatsById[customWeaponId].hits += 1;
                                        }
                                    }
                                    else if (weaponKind != 56 && GetLocalPlayer().Statistics.WeaponStatsByType.ContainsKey((WeaponKind)weaponKind))
                                    {
                                        GetLocalPlayer().Statistics.WeaponStatsByType[(WeaponKind)weaponKind].hits += 1;
                                    }
                                }
                            }
                            // HasHitTarget is set only when the local player is the attacker and
                            // IsHostileThreat returns false for the weapon kind.
                            if (attackerId != GetLocalTeamId() || GameState2.IsHostileThreat((WeaponKind)weaponKind))
                            {
                                break;
                            }
                            GetLocalPlayer().HasHitTarget = true;
                            break;
                        }
                        case MessageType.Explode:
                        {
                            byte playerId = message.ReadByte();
                            // Explosion coordinates arrive as Int16 offsets from
                            // WorldManager.WorldCenter. If WorldCenter.X were 512, an offset of -3
                            // would give x = 509. Each sum is computed as a long before it is
                            // narrowed to int.
                            int x = (int)(message.ReadInt16() + (long)(uint)WorldManager.WorldCenter.X);
                            int y = (int)(message.ReadInt16() + (long)(uint)WorldManager.WorldCenter.Y);
                            int z = (int)(message.ReadInt16() + (long)(uint)WorldManager.WorldCenter.Z);
                            byte radius = message.ReadByte();
                            uint customWeaponId;
                            byte weaponKind;
                            if (message.ReadBoolean())
                            {
                                customWeaponId = message.ReadUInt32();
                                weaponKind = 255;
                            }
                            else
                            {
                                weaponKind = message.ReadByte();
                                customWeaponId = 0u;
                            }
                            // Three UInt16 values follow. The middle one is read and discarded,
                            // and the outer two are passed on as firstValue and secondValue.
                            ushort firstValue = message.ReadUInt16();
                            message.ReadUInt16();
                            ushort secondValue = message.ReadUInt16();
                            float time = (float)message.ReadTime(false);
                            ushort shotId = message.ReadUInt16();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082343));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083274) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474083305) + x + ResourceStrings.ResolveString(474083325) + y + ResourceStrings.ResolveString(474083325) + z);
                            // Custom weapons (kind 255) go through ApplyExplosionAt with their id.
                            // Built-in weapons go through ApplyGrenadeDetonation with their
                            // WeaponKind.
                            if (weaponKind == 255)
                            {
                                ProjectileManager.ApplyExplosionAt(x, y, z, playerId, radius, customWeaponId, firstValue, secondValue, time);
                            }
                            else
                            {
                                ProjectileManager.ApplyGrenadeDetonation(x, y, z, playerId, radius, (WeaponKind)weaponKind, firstValue, secondValue, time);
                            }
                            // Hit feedback is shown at the blast point whenever the local player
                            // has a Players entry.
                            if (Players.ContainsKey(GetLocalTeamId()))
                            {
                                Players[GetLocalTeamId()].ShowHitFeedback(new Vector3((float)x, (float)y, (float)z));
                            }
                            // The shot id is recorded under the exploding player's id. That
                            // player's list is created on first use.
                            if (!ProjectileManager.recentShotIds.ContainsKey(playerId))
                            {
                                ProjectileManager.recentShotIds.Add(playerId, new List<ushort>());
                            }
                            ProjectileManager.recentShotIds[playerId].Add(shotId);
                            break;
                        }
                        case MessageType.Ghost:
                        {
                            byte playerId = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083206));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083247) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474071202));
                            // The ghost sound plays for every Ghost message. The rest runs only
                            // for the first Ghost a player gets, because IsEliminated is checked
                            // first.
                            Players[playerId].Batcher.PlayGhostSound();
                            if (Players[playerId].IsEliminated)
                            {
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083148) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474083166));
                            Players[playerId].IsEliminated = true;
                            string playerName = GetPlayerName(playerId);
                            GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetPlayerEliminatedFormat(), playerName), Players[playerId].Team, null);
                            // Units owned by the eliminated player pass to the controlling player
                            // id held in GameState.CurrentStage. Vehicles also dismount the
                            // eliminated player. After that the player's queued gun and skin ids
                            // are cleared and scores are rebuilt.
                            foreach (Unit unit in Camera2.Values)
                            {
                                if (unit.OwnerId == playerId)
                                {
                                    unit.OwnerId = GameState.CurrentStage;
                                    if (unit is Vehicle)
                                    {
                                        ((Vehicle)unit).Dismount(Players[playerId]);
                                    }
                                }
                            }
                            lock (pendingChunks)
                            {
                                pendingChunks.Remove(playerId);
                            }
                            lock (loadedChunks)
                            {
                                loadedChunks.Remove(playerId);
                            }
                            RebuildPlayerScores();
                            break;
                        }
                        case MessageType.ActivatePerk:
                        {
                            byte playerId = message.ReadByte();
                            VehicleKind perk = (VehicleKind)message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083183));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083103) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474078331) + perk);
                            // Perk events about the local player stop after the log line. For
                            // other players, the equipment found at the perk's byte index in
                            // GameSession.Equipments handles the pickup.
                            if (playerId == GetLocalTeamId())
                            {
                                break;
                            }
                            GameSession.Equipments[(byte)perk].SendPickupRequest(Players[playerId], false);
                            // The local player is jammed only by a RadarJammer outside Onslaught,
                            // and only when IsEnabledForMode returns false or the activating
                            // player is on another team.
                            if (perk != VehicleKind.RadarJammer || GameState.Session.Mode == GameMode.Onslaught || GameState.Session.IsEnabledForMode() && Players[playerId].Team == GetLocalPlayer().Team)
                            {
                                break;
                            }
                            GetLocalPlayer().SetJammed(true);
                            break;
                        }
                        case MessageType.DeactivatePerk:
                        {
                            byte playerId = message.ReadByte();
                            VehicleKind perk = (VehicleKind)message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083131));
                                message.Position = message.LengthBits;
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083061) + playerId + ResourceStrings.ResolveString(474075632) + Players[playerId].Profile.Name + ResourceStrings.ResolveString(474078331) + perk);
                            if (playerId == GetLocalTeamId())
                            {
                                break;
                            }
                            // Deactivation mirrors activation with SendDropRequest. Jamming set
                            // during activation is not cleared in this handler.
                            GameSession.Equipments[(byte)perk].SendDropRequest(Players[playerId]);
                            break;
                        }
                        case MessageType.GameOver:
                        {
                            // GameOver carries the outcome, the match duration and a submit flag.
                            // A winner id follows only for IndividualWin; for team results and
                            // ties winnerId stays 255, and that value is what SubmitStatistics
                            // receives.
                            GameOutcome outcome = (GameOutcome)message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082963) + outcome);
                            float duration = message.ReadFloat();
                            bool submitStatistics = message.ReadBoolean();
                            byte winnerId = 255;
                            switch (outcome)
                            {
                                case GameOutcome.IndividualWin:
                                    winnerId = message.ReadByte();
                                    // An unknown winner id is only logged, and the id still
                                    // reaches SubmitStatistics.
                                    if (Players.ContainsKey(winnerId))
                                    {
                                        PlayerCharacter winner = Players[winnerId];
                                        string winnerName = GetPlayerName(winnerId);
                                        GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.GetPlayerWinsFormat(), winnerName), winner.Team, null);
                                    }
                                    else
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082995));
                                    }
                                    break;
                                case GameOutcome.RedWin:
                                    // Team outcomes and ties post fixed feed lines. Ties are
                                    // tagged with the Solo team.
                                    GetRadar().GetFeed().AddMessage(ResourceStrings2.GetRedWinsText(), Team.XYZ_Red, null);
                                    break;
                                case GameOutcome.BlueWin:
                                    GetRadar().GetFeed().AddMessage(ResourceStrings2.GetBlueWinsText(), Team.XYZ_Blue, null);
                                    break;
                                case GameOutcome.Tie:
                                    GetRadar().GetFeed().AddMessage(ResourceStrings2.GetTieText(), Team.XYZ_Solo, null);
                                    break;
                            }
                            // In SiegeMode, when Aim is set and the result is not a tie, slot
                            // sections are cleared: Blue's sections for RedWin and Red's
                            // otherwise. First, DeployTeam runs with true for every index below
                            // ConfigFileNames.Length, for Blue on BlueWin and for Red otherwise.
                            // Each cleared block becomes Empty, with particles only when its tile
                            // lacks Subtitles.
                            if (GameState.Session.Mode == GameMode.SiegeMode && Aim != null && outcome != GameOutcome.Tie)
                            {
                                List<List<GridPoint>> sections = Aim.teamSlots[outcome == GameOutcome.RedWin ? Team.XYZ_Blue : Team.XYZ_Red];
                                for (byte i = 0; i < GameState2.ConfigFileNames.Length; i++)
                                {
                                    Aim.DeployTeam(outcome == GameOutcome.BlueWin ? Team.XYZ_Blue : Team.XYZ_Red, i, true);
                                }
                                foreach (List<GridPoint> section in sections)
                                {
                                    foreach (GridPoint point in section)
                                    {
                                        BlockState block = WorldManager.GetBlockAtPosition(point);
                                        if (!TileTable.Tiles[(byte)block.Type].Subtitles)
                                        {
                                            Effects.Emit(ParticleSpawner.Obtain(point, block));
                                        }
                                        WorldManager.SetBlock(point, BlockState.Empty);
                                    }
                                }
                            }
                            // Teardown order: stop sending on SoundPlayer, close every
                            // RoundScreen, pause, stop the frame timer, submit stats when asked,
                            // then reset the timer. SubmitStatistics therefore runs while the
                            // timer is stopped but not yet reset.
                            if (GameContext.SoundPlayer != null)
                            {
                                GameContext.SoundPlayer.CanSend = false;
                            }
                            Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
                            foreach (Screen screen in screens)
                            {
                                if (screen is RoundScreen)
                                {
                                    screen.ExitScreen();
                                }
                            }
                            IsPaused = true;
                            FrameTimer.Stop();
                            if (submitStatistics)
                            {
                                SubmitStatistics(duration, winnerId);
                            }
                            FrameTimer.Reset();
                            // The status returns to the lobby, SelectedSlot goes back to 0, and
                            // IsRunning copies IsTeamBased from the discovery response. Units, the
                            // starting flag, match membership, graphics settings and chunk
                            // requests are then cleared, and the looping song starts.
                            AuthenticationService.QueueStatus(GuncraftDataService.UserInfo.GameStatus.InGameLobby, new IPEndPoint(Config.Address, Config.Port) + ResourceStrings.ResolveString(474071252) + Config.ServerName);
                            SelectedSlot = 0;
                            IsRunning = IsTeamBased;
                            Camera2.Clear();
                            IsStarting = false;
                            GetLocalPlayer().SetInMatch(false);
                            GraphicsSettings.Reset();
                            GameContext.Network.PlayLoopingSong();
                            ChunkRequests.Clear();
                            break;
                        }
                        case MessageType.Score:
                        {
                            // A Score message sends the mode, the red and blue totals, then a
                            // count of per-player entries. Each entry is a player id followed by a
                            // body whose layout depends on the mode.
                            GameMode mode = (GameMode)message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082924) + mode);
                            SetRedScore(message.ReadInt32());
                            SetBlueScore(message.ReadInt32());
                            byte count = message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082821) + count);
                            for (int i = 0; i < count; i++)
                            {
                                byte playerId = message.ReadByte();
                                // For an unknown player the body is skipped: three Int16 values,
                                // plus an Int32 in Onslaught, Spleef and MeteorSurvival. These
                                // widths must match what ReadScore consumes for the same mode, or
                                // every later entry is misread.
                                if (!Players.ContainsKey(playerId))
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082834) + playerId);
                                    message.ReadInt16();
                                    message.ReadInt16();
                                    message.ReadInt16();
                                    if (mode == GameMode.Onslaught || mode == GameMode.Spleef || mode == GameMode.MeteorSurvival)
                                    {
                                        message.ReadInt32();
                                    }
                                }
                                else
                                {
                                    // ReadScore reads the entry body from the message itself,
                                    // using the mode to pick its layout.
                                    Players[playerId].ReadScore(message, mode);
                                }
                            }
                            break;
                        }
                        case MessageType.Flags:
                        {
                            byte playerId = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082866));
                                message.Position = message.LengthBits;
                                break;
                            }
                            PlayerCharacter player = Players[playerId];
                            // All seven flags are read before the local check, so the local
                            // player's own flags are consumed but never applied.
                            bool dead = message.ReadBoolean();
                            bool crouching = message.ReadBoolean();
                            bool spectating = message.ReadBoolean();
                            bool zoomed = message.ReadBoolean();
                            bool disarmed = message.ReadBoolean();
                            bool invisible = message.ReadBoolean();
                            bool muted = message.ReadBoolean();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081755) + playerId + ResourceStrings.ResolveString(474075632) + player.Profile.Name + ResourceStrings.ResolveString(474081668) + dead + ResourceStrings.ResolveString(474081687) + crouching + ResourceStrings.ResolveString(474081699) + spectating + ResourceStrings.ResolveString(474081724) + zoomed + ResourceStrings.ResolveString(474081613) + disarmed + ResourceStrings.ResolveString(474081637) + invisible);
                            if (playerId == GetLocalTeamId())
                            {
                                break;
                            }
                            // The dead state is set and ResetState is called before the other
                            // flags are applied.
                            player.SetDeadState(dead);
                            player.ResetState();
                            player.IsCrouching = crouching;
                            // IsSpectating is tested before SetSpectating, so this compares the
                            // old state with the new one. A player who stops spectating outside
                            // Race gets a StunTime of 1.5.
                            if (player.IsSpectating() && !spectating && GameState.Session.Mode != GameMode.Race)
                            {
                                player.StunTime = 1.5f;
                            }
                            player.SetSpectating(spectating);
                            player.IsZoomed = zoomed;
                            player.IsDisarmed = disarmed;
                            player.IsInvisible = invisible;
                            player.IsMuted = muted;
                            break;
                        }
                        case MessageType.ItemUpdate:
                        {
                            // ItemUpdate repeats unit records until the message ends, each
                            // starting with an Int16 object id. An unknown id builds a new Unit
                            // from the message and adds it to Camera2. A known id reads a kind
                            // byte and one more byte.
                            while (message.Position != message.LengthBits)
                            {
                                short objectId = message.ReadInt16();
                                bool isNew = false;
                                Unit unit;
                                if (!Camera2.TryGetValue(objectId, out unit))
                                {
                                    // CreateFromMessage must leave the read position at the owner
                                    // byte, as the else branch does after its two bytes, because
                                    // both paths continue there.
                                    unit = Unit.CreateFromMessage(message, objectId);
                                    Camera2.Add(objectId, unit);
                                    isNew = true;
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081650) + objectId);
                                }
                                else
                                {
                                    CreatureKind creatureKind = (CreatureKind)message.ReadByte();
                                    message.ReadByte();
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081556) + objectId + ResourceStrings.ResolveString(474081576) + creatureKind);
                                    // A kind mismatch is only logged. The existing unit is still
                                    // updated as it is.
                                    if (creatureKind != unit.Kind)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081592));
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081501) + (WorldManager.Projectiles.Count != 0));
                                    }
                                }
                                byte ownerId = message.ReadByte();
                                // For an unknown owner the record body is skipped as three UInt16
                                // values, five bytes and a boolean. A known owner goes through
                                // ApplyNetworkUpdate and then the same trailing boolean. Both
                                // paths must consume the same number of bits, or the next object
                                // id is misread.
                                if (!Players.ContainsKey(ownerId))
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081535));
                                    message.ReadUInt16();
                                    message.ReadUInt16();
                                    message.ReadUInt16();
                                    message.ReadByte();
                                    message.ReadByte();
                                    message.ReadByte();
                                    message.ReadByte();
                                    message.ReadByte();
                                    message.ReadBoolean();
                                }
                                else
                                {
                                    unit.ApplyNetworkUpdate(message, isNew, ownerId);
                                    message.ReadBoolean();
                                }
                            }
                            break;
                        }
                        case MessageType.ItemRemove:
                        {
                            short objectId = message.ReadInt16();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081461) + objectId);
                            Unit unit;
                            if (!Camera2.TryGetValue(objectId, out unit))
                            {
                                break;
                            }
                            // A removed unit spawns its damage effects with the frame time before
                            // it leaves Camera2. Unknown ids are ignored.
                            unit.SpawnDamageEffects(gameTime);
                            Camera2.Remove(objectId);
                            break;
                        }
                        case MessageType.Enter:
                        {
                            short objectId = message.ReadInt16();
                            byte playerId = message.ReadByte();
                            bool asDriver = message.ReadBoolean();
                            CreatureKind creatureKind = (CreatureKind)message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081354) + objectId + ResourceStrings.ResolveString(474081576) + creatureKind + ResourceStrings.ResolveString(474081390) + playerId);
                            Unit unit;
                            // Entering needs both a known unit in Camera2 and a known player;
                            // otherwise only a log line is written. A FlagCarrier unit is picked
                            // up by the player instead of being boarded, and a vehicle is boarded
                            // as driver when asDriver is set.
                            if (Camera2.TryGetValue(objectId, out unit) && Players.ContainsKey(playerId))
                            {
                                PlayerCharacter player = Players[playerId];
                                if (unit is FlagCarrier)
                                {
                                    ((FlagCarrier)unit).PickUpFlag(player);
                                    break;
                                }
                                if (!(unit is Vehicle))
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081405) + unit.Kind);
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081501) + (WorldManager.Projectiles.Count != 0));
                                }
                                ((Vehicle)unit).Board(player, asDriver);
                                break;
                            }
                            GameState2.Log.BufferInfo(playerId.ToString() + ResourceStrings.ResolveString(474081305));
                            break;
                        }
                        case MessageType.Exit:
                        {
                            byte playerId = message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081336) + playerId);
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(playerId + ResourceStrings.ResolveString(474082268));
                                message.Position = message.LengthBits;
                                break;
                            }
                            PlayerCharacter player = Players[playerId];
                            // The object id is read only after the player check. Leaving the
                            // player's own vehicle dismounts the player. Otherwise the object must
                            // be a FlagCarrier carried by this same player for the flag to drop,
                            // and anything else is ignored.
                            short objectId = message.ReadInt16();
                            if (player.Vehicle != null && player.Vehicle.ObjectId == objectId)
                            {
                                player.Vehicle.Dismount(player);
                                break;
                            }
                            Unit unit;
                            if (!Camera2.TryGetValue(objectId, out unit) || !(unit is FlagCarrier) || ((FlagCarrier)unit).carrier == null || ((FlagCarrier)unit).carrier.PlayerId != playerId)
                            {
                                break;
                            }
                            ((FlagCarrier)unit).DropFlag();
                            break;
                        }
                        case MessageType.PlayerState:
                        {
                            // PlayerState repeats per-player records until the message ends. Each
                            // record has three optional sections (position, animation, weapon),
                            // each behind a presence boolean. Sections are always read but applied
                            // only to known remote players, so unknown ids still move the stream
                            // forward.
                            while (message.Position != message.LengthBits)
                            {
                                byte playerId = message.ReadByte();
                                bool isKnown = Players.ContainsKey(playerId);
                                if (!isKnown)
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082295) + playerId.ToString());
                                    foreach (PlayerCharacter player in Players.Values)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082209) + player.PlayerId + ResourceStrings.ResolveString(474071252) + player.Profile.Name);
                                    }
                                }
                                else
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082237) + playerId);
                                }
                                bool hasPosition = message.ReadBoolean();
                                if (hasPosition)
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082148));
                                    // Position arrives as three half-precision floats relative to
                                    // WorldManager.WorldCenter, followed by yaw and pitch as one
                                    // byte each. GameState2.ByteToAngle turns each byte into an
                                    // angle.
                                    HalfSingle halfX = new HalfSingle { PackedValue = message.ReadUInt16() };
                                    HalfSingle halfY = new HalfSingle { PackedValue = message.ReadUInt16() };
                                    HalfSingle halfZ = new HalfSingle { PackedValue = message.ReadUInt16() };
                                    byte yaw = message.ReadByte();
                                    byte pitch = message.ReadByte();
                                    if (playerId != GetLocalTeamId() && isKnown)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082167) + playerId + ResourceStrings.ResolveString(474082059));
                                        float positionX = halfX.ToSingle() + WorldManager.WorldCenter.X;
                                        float positionY = halfY.ToSingle() + WorldManager.WorldCenter.Y;
                                        float positionZ = halfZ.ToSingle() + WorldManager.WorldCenter.Z;
                                        Players[playerId].SetRemoteTransform(new Vector3(positionX, positionY, positionZ), GameState2.ByteToAngle(yaw), GameState2.ByteToAngle(pitch));
                                    }
                                }
                                bool hasAnimation = message.ReadBoolean();
                                if (hasAnimation)
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082072));
                                    Animation animation = (Animation)message.ReadByte();
                                    WeldaVo.GunCraft.SkinnedAnimation.Direction direction = (WeldaVo.GunCraft.SkinnedAnimation.Direction)message.ReadByte();
                                    if (playerId != GetLocalTeamId() && isKnown)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082167) + playerId + ResourceStrings.ResolveString(474082096) + animation);
                                        // An animation value outside the Scoreboard.Animations
                                        // table only triggers a log dump of every byte of the
                                        // message buffer, each formatted with a resource format
                                        // string. The value is applied anyway.
                                        if ((byte)animation >= GameContext.Session.Scoreboard.Animations.Length)
                                        {
                                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082005));
                                            string dump = string.Empty;
                                            foreach (byte value in message.Data)
                                            {
                                                dump += string.Format(ResourceStrings.ResolveString(474082031), value);
                                            }
                                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082045) + dump + ResourceStrings.ResolveString(474081932) + message.LengthBits);
                                        }
                                        Players[playerId].Animator.SetDirection(direction);
                                        Players[playerId].Animator.SetMotionState(animation);
                                        Players[playerId].SetAnimationSound();
                                        // The four iron-sights animations put the remote weapon
                                        // into zoom. Any other animation ends zoom if it was on.
                                        if (animation == Animation.CrouchIronsights || animation == Animation.IronSights || animation == Animation.CrouchIronSightsIdle || animation == Animation.IronSightsIdle)
                                        {
                                            Players[playerId].GetWeapons().EnterZoom();
                                        }
                                        else if (Players[playerId].GetWeapons().IsZoomed)
                                        {
                                            Players[playerId].GetWeapons().ExitZoom();
                                        }
                                    }
                                }
                                bool hasWeapon = message.ReadBoolean();
                                if (hasWeapon)
                                {
                                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081939));
                                    uint customWeaponId;
                                    byte weaponKind;
                                    if (message.ReadBoolean())
                                    {
                                        customWeaponId = message.ReadUInt32();
                                        weaponKind = 255;
                                    }
                                    else
                                    {
                                        weaponKind = message.ReadByte();
                                        customWeaponId = 0u;
                                    }
                                    if (playerId != GetLocalTeamId() && isKnown)
                                    {
                                        // In Spleef every remote player is shown holding the
                                        // Drill, whatever weapon was sent. In other modes, custom
                                        // weapons set a model id and built-in weapons set a weapon
                                        // type.
                                        if (GameState.Session.Mode == GameMode.Spleef)
                                        {
                                            Players[playerId].Animator.SetWeaponType(WeaponKind.Drill);
                                        }
                                        else if (weaponKind == 255)
                                        {
                                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082167) + playerId + ResourceStrings.ResolveString(474081960) + customWeaponId);
                                            Players[playerId].Animator.SetModelId(customWeaponId);
                                        }
                                        else
                                        {
                                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474082167) + playerId + ResourceStrings.ResolveString(474081960) + weaponKind);
                                            Players[playerId].Animator.SetWeaponType((WeaponKind)weaponKind);
                                        }
                                    }
                                }
                            }
                            break;
                        }
                        case MessageType.FlagMessage:
                        {
                            FlagEvent flagEvent = (FlagEvent)message.ReadByte();
                            short objectId = message.ReadInt16();
                            // The status panel is updated for every flag event. Any event other
                            // than Taken sends a known FlagCarrier back, telling ReturnFlag
                            // whether it was captured. This is skipped when the flag's OwnerId
                            // equals the local player's id.
                            GetRadar().SetPanelState(FlagCarrier.GetStatusMessage(flagEvent, objectId));
                            if (flagEvent == FlagEvent.Taken || !Camera2.ContainsKey(objectId))
                            {
                                break;
                            }
                            FlagCarrier flag = Camera2[objectId] as FlagCarrier;
                            if (flag == null || flag.OwnerId == GetLocalTeamId())
                            {
                                break;
                            }
                            flag.ReturnFlag(flagEvent == FlagEvent.Captured);
                            break;
                        }
                        case MessageType.GameItemUsed:
                        {
                            // Using an object only calls its Use method. Unknown ids are ignored.
                            short objectId = message.ReadInt16();
                            Unit unit;
                            if (!Camera2.TryGetValue(objectId, out unit))
                            {
                                break;
                            }
                            unit.Use();
                            break;
                        }
                        case MessageType.Ping:
                        {
                            byte playerId = message.ReadByte();
                            // Ping values are stored per player. For an unknown id, the remaining
                            // bits are skipped.
                            float ping = message.ReadFloat();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081858) + playerId);
                            if (!Players.ContainsKey(playerId))
                            {
                                message.Position = message.LengthBits;
                                break;
                            }
                            Players[playerId].Ping = ping;
                            break;
                        }
                        case MessageType.Resources:
                        {
                            GameMode mode = (GameMode)message.ReadByte();
                            // In SiegeMode two Int32 values follow. A local Blue player takes the
                            // first and everyone else takes the second; the other value is
                            // discarded. Onslaught sends a single Int16. Any other mode is logged
                            // and its remaining bits are skipped.
                            if (mode == GameMode.SiegeMode)
                            {
                                if (GameContext.Session.GetLocalPlayer().Team == Team.XYZ_Blue)
                                {
                                    GameContext.Session.GetLocalPlayer().Resources = (uint)message.ReadInt32();
                                    message.ReadInt32();
                                    break;
                                }
                                message.ReadInt32();
                                GameContext.Session.GetLocalPlayer().Resources = (uint)message.ReadInt32();
                                break;
                            }
                            if (mode == GameMode.Onslaught)
                            {
                                GetLocalPlayer().SetResources((uint)message.ReadInt16(), false);
                                break;
                            }
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081883) + mode);
                            message.Position = message.LengthBits;
                            break;
                        }
                        case MessageType.ControllingPlayerIndex:
                        {
                            // Control passes to the new controller id. Every unit owned by the
                            // previous controller is reassigned to it, and each vehicle with a
                            // driver dismounts that driver.
                            byte previousController = GameState.CurrentStage;
                            GameState.CurrentStage = message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081792) + GameState.CurrentStage);
                            foreach (Unit unit in Camera2.Values)
                            {
                                if (unit.OwnerId == previousController)
                                {
                                    unit.OwnerId = GameState.CurrentStage;
                                    if (unit is Vehicle && ((Vehicle)unit).GetDriver() != null)
                                    {
                                        ((Vehicle)unit).Dismount(((Vehicle)unit).GetDriver());
                                    }
                                }
                            }
                            break;
                        }
                        case MessageType.SpawnEnemy:
                        {
                            // Without Onslaught state, or for a local spectator, the whole wave
                            // message is skipped.
                            if (Onslaught == null || GetLocalPlayer().Team == Team.XYZ_Spectator)
                            {
                                message.Position = message.LengthBits;
                                break;
                            }
                            Onslaught.WaveIndex = message.ReadByte();
                            Onslaught.EnemyTier = message.ReadByte();
                            Onslaught.Difficulty = message.ReadByte();
                            Onslaught.Round = message.ReadByte();
                            // The wave values set the damage multiplier and the label. Round 2
                            // gives a multiplier of 1 + 0.2·2 = 1.4. WaveIndex 3 in Round 1 is
                            // labelled wave 1 + 3 + 6·1 = 10. InvulnerableTimer is cleared here,
                            // and NextWave later sets it to 5.
                            Onslaught.DamageMultiplier = 1f + 0.2f * Onslaught.Round;
                            Onslaught.WaveText = string.Format(ResourceStrings2.GetWaveFormat(), 1 + Onslaught.WaveIndex + 6 * Onslaught.Round);
                            InvulnerableTimer = 0f;
                            // Fifteen bytes follow: min and max pairs for bosses, aerial, soldier,
                            // ground, graboid and mini graboid enemies, and fixed counts for
                            // snipers, bazookas and rifles. All of them are read before any
                            // spawning, so the message is consumed even when nothing spawns.
                            byte bossMin = message.ReadByte();
                            byte bossMax = message.ReadByte();
                            byte aerialMin = message.ReadByte();
                            byte aerialMax = message.ReadByte();
                            byte soldierMin = message.ReadByte();
                            byte soldierMax = message.ReadByte();
                            byte sniperCount = message.ReadByte();
                            byte bazookaCount = message.ReadByte();
                            byte rifleCount = message.ReadByte();
                            byte groundMin = message.ReadByte();
                            byte groundMax = message.ReadByte();
                            byte graboidMin = message.ReadByte();
                            byte graboidMax = message.ReadByte();
                            byte miniGraboidMin = message.ReadByte();
                            byte miniGraboidMax = message.ReadByte();
                            // enemyCount starts from the enemies the local player already owns in
                            // Camera2. Spawns of every kind except bosses stop once the total
                            // reaches 30.
                            int enemyCount = 0;
                            foreach (Unit unit in Camera2.Values)
                            {
                                if (unit.OwnerId == GetLocalTeamId())
                                {
                                    if (unit is AerialEnemy || unit is BossEnemy || unit is GroundEnemyAI || unit is EnemySoldierAI)
                                    {
                                        enemyCount++;
                                    }
                                }
                            }
                            // Bosses spawn only when the local player is the controller in
                            // GameState.CurrentStage, and they neither check nor raise enemyCount.
                            // The other kinds spawn on every client that gets this far.
                            if (GameState.CurrentStage == GetLocalTeamId())
                            {
                                // Each range passes max + 1 to rng.Next so that, with an exclusive
                                // upper bound, max itself can be drawn.
                                int bossCount = rng.Next(bossMin, bossMax + 1);
                                for (int i = 0; i < bossCount; i++)
                                {
                                    VehicleSelector.SendSpawnMessage(CreatureKind.BossAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                                }
                            }
                            int graboidCount = rng.Next(graboidMin, graboidMax + 1);
                            // Each loop stops at its drawn count or when enemyCount reaches 30, so
                            // the loop order decides which kinds are cut first. With 25 owned
                            // enemies and 6 graboids drawn, 5 graboids spawn and every later loop
                            // spawns nothing. Every spawn uses PickEdgeSpawn for its position and
                            // Team.XYZ_Red.
                            for (int i = 0; i < graboidCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.GraboidBoss, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            int miniGraboidCount = rng.Next(miniGraboidMin, miniGraboidMax + 1);
                            for (int i = 0; i < miniGraboidCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.MiniGraboid, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            int aerialCount = rng.Next(aerialMin, aerialMax + 1);
                            for (int i = 0; i < aerialCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.AerialAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            int soldierCount = rng.Next(soldierMin, soldierMax + 1);
                            for (int i = 0; i < soldierCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.SoldierAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            for (int i = 0; i < sniperCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.SniperSoldierAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            for (int i = 0; i < bazookaCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.BazookaSoldierAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            for (int i = 0; i < rifleCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.RifleSoldierAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            int groundCount = rng.Next(groundMin, groundMax + 1);
                            for (int i = 0; i < groundCount && enemyCount < 30; enemyCount++, i++)
                            {
                                VehicleSelector.SendSpawnMessage(CreatureKind.GroundAIEnemy, 0f, 0f, 0f, 0, PickEdgeSpawn(), GetLocalPlayer(), 0, 0, Team.XYZ_Red, false);
                            }
                            break;
                        }
                        case MessageType.NextWave:
                        {
                            // NextWave is ignored while loading or for a local spectator.
                            // Otherwise it re-equips the local player, resets movement and view,
                            // and reads the new resource amount, the message's only field.
                            if (GameContext.GetGame().IsLoading() || GetLocalPlayer().Team == Team.XYZ_Spectator)
                            {
                                message.Position = message.LengthBits;
                                break;
                            }
                            PlayerCharacter localPlayer = GetLocalPlayer();
                            bool keepPrimary = true;
                            WeaponInstance keptWeapon = null;
                            // The class is refreshed when ClassIndex is -1 or the current class
                            // differs from the one at ClassIndex. ClassOverrides is used when it
                            // is long enough, and the profile's own classes otherwise. The -1 test
                            // comes first, so the indexed lookup is never evaluated with -1. A -1
                            // index picks a random class from the overrides if there are any, else
                            // from the profile.
                            if (localPlayer.ClassIndex == -1 || localPlayer.CurrentClass != (GameState.Session.ClassOverrides.Count > localPlayer.ClassIndex ? GameState.Session.ClassOverrides[localPlayer.ClassIndex] : localPlayer.Profile.Classes[localPlayer.ClassIndex]))
                            {
                                if (localPlayer.ClassIndex == -1)
                                {
                                    localPlayer.CurrentClass = GameState.Session.ClassOverrides.Count > 0 ? GameState.Session.ClassOverrides[GameState2.RandomSource.Next(GameState.Session.ClassOverrides.Count)] : localPlayer.Profile.Classes[GameState2.RandomSource.Next(localPlayer.Profile.Classes.Count)];
                                }
                                else
                                {
                                    localPlayer.CurrentClass = GameState.Session.ClassOverrides.Count > localPlayer.ClassIndex ? GameState.Session.ClassOverrides[localPlayer.ClassIndex] : localPlayer.Profile.Classes[localPlayer.ClassIndex];
                                }
                                // Slots are replaced up to the shorter of the class equipment
                                // array and the weapon slot array. A jetpack in a slot is dropped,
                                // and its linked effect's RemainingLife is set to zero, before the
                                // slot receives the new item in an inactive state.
                                for (int i = 0; i < localPlayer.CurrentClass.Equipment.Length && i < localPlayer.WeaponSlots.Length; i++)
                                {
                                    if (localPlayer.WeaponSlots[i] == null)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081835));
                                    }
                                    if (localPlayer.WeaponSlots[i].Item.ItemType == VehicleKind.Jetpack)
                                    {
                                        JetpackItem jetpack = (JetpackItem)localPlayer.WeaponSlots[i].Item;
                                        jetpack.SendDropRequest(localPlayer);
                                        if (jetpack.GetLinkedEffect() != null)
                                        {
                                            jetpack.GetLinkedEffect().RemainingLife = 0;
                                        }
                                    }
                                    localPlayer.WeaponSlots[i].Item = localPlayer.CurrentClass.Equipment[i];
                                    localPlayer.WeaponSlots[i].IsActive = false;
                                }
                                localPlayer.HasPendingClass = false;
                            }
                            // A player in a vehicle, or one holding a HomingMissile, keeps that
                            // exact current weapon across re-equipping. For anyone else only
                            // whether the primary was selected is remembered.
                            if (localPlayer.Vehicle != null || localPlayer.GetWeapons().Current.Data.Kind == WeaponKind.HomingMissile)
                            {
                                keptWeapon = localPlayer.GetWeapons().Current;
                            }
                            else
                            {
                                keepPrimary = localPlayer.IsPrimarySelected;
                            }
                            // EquipWeapons rebuilds the loadout. The primary and secondary weapons
                            // then have Rows reset to their model's RowCount.
                            localPlayer.EquipWeapons(false);
                            if (localPlayer.PrimaryWeapon == null)
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084808));
                            }
                            localPlayer.PrimaryWeapon.Rows = localPlayer.PrimaryWeapon.Data.Model.RowCount;
                            if (localPlayer.SecondaryWeapon == null)
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084844));
                            }
                            localPlayer.SecondaryWeapon.Rows = localPlayer.SecondaryWeapon.Data.Model.RowCount;
                            if (localPlayer.GetWeapons().Current == null)
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084738));
                            }
                            // Zoom is entered again at once when binding 14 is held, the current
                            // weapon supports aiming, and the player is on foot in Default mode.
                            if (InputBindings.IsBinding14Pressed() && localPlayer.GetWeapons().Current.Data.Rules.SupportsAim && localPlayer.Vehicle == null && localPlayer.GetMode() == PlayerMode.Default)
                            {
                                localPlayer.GetWeapons().EnterZoom();
                            }
                            localPlayer.IsJumping = false;
                            localPlayer.IsCrouching = false;
                            localPlayer.IsFiring = false;
                            localPlayer.IsSprinting = false;
                            localPlayer.Animator.SetMotionState(Animation.Idle);
                            localPlayer.Animator.SetViewMode(CameraMode.FirstPerson);
                            // Restore order: a kept weapon wins. Otherwise Melee mode selects the
                            // melee weapon, a disarmed player gets new Fists, and a player who had
                            // the secondary selected gets it back. The animator then shows the
                            // melee kind in melee-only sessions, a model id for networked weapons,
                            // or the weapon kind.
                            if (keptWeapon != null)
                            {
                                localPlayer.GetWeapons().Current = keptWeapon;
                                if (keptWeapon.Data.Kind == WeaponKind.HomingMissile)
                                {
                                    localPlayer.Animator.SetWeaponType(WeaponKind.HomingMissile);
                                }
                            }
                            else
                            {
                                if (localPlayer.GetMode() == PlayerMode.Melee)
                                {
                                    localPlayer.GetWeapons().Current = localPlayer.MeleeWeapon;
                                    localPlayer.HasSwitchedWeapon = true;
                                }
                                else if (localPlayer.IsDisarmed)
                                {
                                    localPlayer.GetWeapons().Current = new WeaponInstance(WeaponKind.Fists, localPlayer);
                                }
                                else if (!keepPrimary)
                                {
                                    localPlayer.GetWeapons().Current = localPlayer.SecondaryWeapon;
                                    localPlayer.HasSwitchedWeapon = true;
                                }
                                if (GameState.Session.MeleeOnly)
                                {
                                    localPlayer.Animator.SetWeaponType(localPlayer.MeleeWeapon.Data.Kind);
                                }
                                else if (localPlayer.GetWeapons().Current.Data.IsNetworked)
                                {
                                    localPlayer.Animator.SetModelId(localPlayer.GetWeapons().Current.Data.NetworkId);
                                }
                                else
                                {
                                    localPlayer.Animator.SetWeaponType(localPlayer.GetWeapons().Current.Data.Kind);
                                }
                            }
                            localPlayer.SetResources(message.ReadUInt32(), false);
                            // Five seconds of invulnerability start the wave, and the wave timer
                            // and active flag are reset.
                            InvulnerableTimer = 5f;
                            if (Onslaught == null)
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084774));
                            }
                            Onslaught.WaveTimer = 0f;
                            Onslaught.IsWaveActive = false;
                            break;
                        }
                        case MessageType.Frozen:
                        {
                            byte playerId = message.ReadByte();
                            byte freezerId = message.ReadByte();
                            // Frozen shows an event from the freezer to the frozen player only
                            // when both are known. Both bytes are always read.
                            if (!Players.ContainsKey(freezerId) || !Players.ContainsKey(playerId))
                            {
                                break;
                            }
                            ShowPlayerEvent(Players[freezerId], Players[playerId], null);
                            break;
                        }
                        case MessageType.SkinChange:
                        {
                            byte playerId = message.ReadByte();
                            if (!Players.ContainsKey(playerId))
                            {
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084794) + playerId);
                                message.Position = message.LengthBits;
                                break;
                            }
                            // Only remote players take the skin union. For the local id the
                            // remaining bits are skipped.
                            if (playerId != GetLocalTeamId())
                            {
                                Players[playerId].CurrentClass.HasCustomSkin = message.ReadBoolean();
                                if (Players[playerId].CurrentClass.HasCustomSkin)
                                {
                                    Players[playerId].CurrentClass.CustomSkinId = message.ReadUInt32();
                                    break;
                                }
                                AcquisitionMethod skin = (AcquisitionMethod)message.ReadByte();
                                Players[playerId].CurrentClass.Skin = skin;
                                break;
                            }
                            message.Position = message.LengthBits;
                            break;
                        }
                        case MessageType.TrebuchetSection:
                        {
                            Team team = (Team)message.ReadByte();
                            byte section = message.ReadByte();
                            bool state = message.ReadBoolean();
                            bool destroyed = message.ReadBoolean();
                            // Both flags are read before the Aim check. A destroyed section is
                            // redeployed with false for the given team on every client. A plain
                            // state change is applied with SetSlot only on clients that are not
                            // the controller in GameState.CurrentStage.
                            if (Aim == null)
                            {
                                break;
                            }
                            if (destroyed)
                            {
                                Aim.DeployTeam(team, section, false);
                                break;
                            }
                            if (GameState.CurrentStage == GetLocalTeamId())
                            {
                                break;
                            }
                            Aim.SetSlot(team, section, state);
                            break;
                        }
                        case MessageType.StartSpleefRound:
                            // When the local player is present and not loading, it returns to
                            // spawn. The selected map is also loaded again if a Build message has
                            // set IsScoreVisible. IsFrozen is set in every case.
                            if (Players.ContainsKey(GetLocalTeamId()) && !GameContext.GetGame().IsLoading())
                            {
                                ResetToSpawn();
                                if (IsScoreVisible)
                                {
                                    LoadSelectedMap();
                                }
                            }
                            IsFrozen = true;
                            break;
                        case MessageType.ReturnToLobby:
                        {
                            // Every TitleScreen3 is removed from the screen manager. The match is
                            // then reset, and the loading state set by DataSyncStart is turned
                            // off.
                            Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
                            foreach (Screen screen in screens)
                            {
                                if (screen is TitleScreen3)
                                {
                                    GameContext.GetGame().GetScreenManager().RemoveScreen(screen);
                                }
                            }
                            ResetMatch();
                            GameContext.GetGame().SetLoading(false);
                            break;
                        }
                        case MessageType.SkipMap:
                            // SkipMap carries the selected slot and the running flag. Slot 0 also
                            // turns the scope off.
                            SelectedSlot = message.ReadInt32();
                            if (SelectedSlot == 0)
                            {
                                IsScopeActive = false;
                            }
                            IsRunning = message.ReadBoolean();
                            break;
                        case MessageType.PlayerAdmin:
                            // Admin flags arrive as id and boolean pairs until the message ends.
                            // Unknown ids are read and ignored.
                            while (message.Position != message.LengthBits)
                            {
                                byte playerId = message.ReadByte();
                                bool isAdmin = message.ReadBoolean();
                                if (Players.ContainsKey(playerId))
                                {
                                    Players[playerId].IsAdmin = isAdmin;
                                }
                            }
                            break;
                        case MessageType.EmptyMap:
                            // EmptyMap sets the same empty generated-map state as DataSyncStart
                            // does with IsDead, reads the sizes and flags, and raises
                            // MapNameChanged. Nothing is loaded here.
                            IsDead = true;
                            Loadout = ColorChoice.None;
                            MaxPlayers = message.ReadUInt32();
                            MaxTeamSize = message.ReadUInt32();
                            IsRespawning = message.ReadBoolean();
                            IsChatOpen = message.ReadBoolean();
                            HasPendingRespawn = message.ReadBoolean();
                            MapNameChanged = true;
                            break;
                        case MessageType.ForceStart:
                        {
                            if (GameContext.SoundPlayer != null)
                            {
                                // The force-start text is added with sender id 255 and a new
                                // GameTime.
                                GameContext.SoundPlayer.AddMessage(ResourceStrings2.GetForceStartText(), 255, new GameTime());
                            }
                            // Clients whose local Ready flag is false get a prompt that cannot be
                            // dismissed; Ready messages store that flag in IsInvulnerable. The
                            // prompt's OK item calls BroadcastWorldUpdate, and the host never sees
                            // it. IsStarting is set for everyone, and GameOver clears it.
                            if (!GetLocalPlayer().IsInvulnerable && !Config.IsHost)
                            {
                                MessagePanel panel = new MessagePanel(ResourceStrings2.GetForceStartPrompt());
                                GameContext.GetGame().GetScreenManager().AddScreen(panel, PlayerIndex.One);
                                ItemList menu = panel.Menu;
                                MenuItem item = new MenuItem(ResourceStrings2.GetOkText(), panel.Font);
                                item.IsFocused = false;
                                menu.AddItem(item).AddSelected(new EventHandler<ClickEventArgs>(BroadcastWorldUpdate));
                                panel.IsDismissable = false;
                            }
                            IsStarting = true;
                            break;
                        }
                        case MessageType.Sound:
                        {
                            byte playerId = message.ReadByte();
                            byte eventId = message.ReadByte();
                            bool eventFlag = message.ReadBoolean();
                            // Sound events from the local player or from unknown ids are dropped
                            // after all fields are read. All others go to DispatchItemEvent as a
                            // NetEvent with their flag.
                            if (playerId == GetLocalTeamId() || !Players.ContainsKey(playerId))
                            {
                                break;
                            }
                            Players[playerId].Batcher.DispatchItemEvent((NetEvent)eventId, eventFlag);
                            break;
                        }
                        case MessageType.Checkpoint:
                        {
                            byte playerId = message.ReadByte();
                            int lap = message.ReadInt32();
                            int checkpoint = message.ReadInt32();
                            float time = message.ReadFloat();
                            bool checkpointFlag = message.ReadBoolean();
                            // A checkpoint report is applied only for a known remote player, with
                            // lap in 1..LapLimit and checkpoint in 1..Checkpoints.Count. Both
                            // values are 1-based and are used as 0-based indices below.
                            if (!Players.ContainsKey(playerId) || playerId == GetLocalTeamId())
                            {
                                break;
                            }
                            if (lap < 1 || lap > GetCurrentMatch().LapLimit || checkpoint < 1 || checkpoint > WorldManager.Checkpoints.Count)
                            {
                                break;
                            }
                            PlayerCharacter racer = Players[playerId];
                            // LapTimes is padded until the slot exists. On an empty record, lap 2
                            // checkpoint 3 adds two lap lists and three zeros to the second list,
                            // then stores the time at [1][2]. Passing the last checkpoint opens an
                            // empty list for the next lap.
                            while (racer.LapTimes.Count < lap)
                            {
                                racer.LapTimes.Add(new List<float>());
                            }
                            while (racer.LapTimes[lap - 1].Count < checkpoint)
                            {
                                racer.LapTimes[lap - 1].Add(0f);
                            }
                            racer.LapTimes[lap - 1][checkpoint - 1] = time;
                            if (checkpoint == WorldManager.Checkpoints.Count)
                            {
                                racer.LapTimes.Add(new List<float>());
                            }
                            PlayerCharacter localPlayer = GetLocalPlayer();
                            // Only a teammate with the same non-None TeamIndex, in a team race,
                            // also advances the local player. The time is copied into the local
                            // LapTimes with the same padding, then sent out under header byte 60
                            // on channel 12. The local next checkpoint becomes checkpoint + 1.
                            if (racer == localPlayer || racer.TeamIndex == LoadoutData.None || racer.TeamIndex != localPlayer.TeamIndex || !localPlayer.IsTeamRace())
                            {
                                break;
                            }
                            while (localPlayer.LapTimes.Count < lap)
                            {
                                localPlayer.LapTimes.Add(new List<float>());
                            }
                            while (localPlayer.LapTimes[lap - 1].Count < checkpoint)
                            {
                                localPlayer.LapTimes[lap - 1].Add(0f);
                            }
                            localPlayer.LapTimes[lap - 1][checkpoint - 1] = time;
                            NetOutgoingMessage outgoing = CreateOutgoingMessage();
                            outgoing.Write((byte)60);
                            outgoing.Write(GetLocalTeamId());
                            outgoing.Write(lap);
                            outgoing.Write(checkpoint);
                            outgoing.Write(time);
                            outgoing.Write(checkpointFlag);
                            SendMessage(outgoing, NetDeliveryMethod.ReliableOrdered, 12);
                            localPlayer.NextCheckpoint = checkpoint + 1;
                            // At the last checkpoint the local player opens a new lap list. Once
                            // LapTimes.Count reaches LapLimit the race is over for them:
                            // NextCheckpoint becomes -1, they turn spectator, a team message is
                            // sent and they respawn. Otherwise NextCheckpoint restarts at 0.
                            if (checkpoint != WorldManager.Checkpoints.Count)
                            {
                                break;
                            }
                            localPlayer.LapTimes.Add(new List<float>());
                            if (localPlayer.LapTimes.Count >= GetCurrentMatch().LapLimit)
                            {
                                localPlayer.NextCheckpoint = -1;
                                localPlayer.Team = Team.XYZ_Spectator;
                                NetOutgoingMessage teamMessage = GameContext.Session.CreateOutgoingMessage();
                                // The team message is written under byte 16 and carries the local
                                // id, byte 3, the TeamIndex and true. It is sent reliably
                                // sequenced on channel 31.
                                teamMessage.Write((byte)16);
                                teamMessage.Write(GameContext.Session.GetLocalTeamId());
                                teamMessage.Write((byte)3);
                                teamMessage.Write((byte)(int)GameContext.Session.GetLocalPlayer().TeamIndex);
                                teamMessage.Write(true);
                                GameContext.Session.SendMessage(teamMessage, NetDeliveryMethod.ReliableSequenced, 31);
                                localPlayer.Respawn();
                                break;
                            }
                            localPlayer.NextCheckpoint = 0;
                            break;
                        }
                        case MessageType.CustomGunList:
                        {
                            byte playerId = message.ReadByte();
                            // A list holding only the player id does nothing. Otherwise, ids not
                            // found in SkinPackages are appended under the pendingChunks lock, the
                            // same lock Kicked and Ghost take when they clear this list.
                            if (message.Position == message.LengthBits)
                            {
                                break;
                            }
                            lock (pendingChunks)
                            {
                                if (!pendingChunks.ContainsKey(playerId))
                                {
                                    pendingChunks.Add(playerId, new List<uint>());
                                }
                                while (message.Position != message.LengthBits)
                                {
                                    uint gunId = message.ReadUInt32();
                                    if (GameState2.SkinPackages.Find(gunId) == null)
                                    {
                                        pendingChunks[playerId].Add(gunId);
                                    }
                                }
                            }
                            // Each player has one upload worker entry. If the registered worker is
                            // busy, the new ids simply wait in the list. Otherwise a new
                            // BackgroundWorker runs ProcessUploadQueue on a pool thread, with the
                            // player id as its argument.
                            if (!chunkWorkers.ContainsKey(playerId))
                            {
                                chunkWorkers.Add(playerId, null);
                            }
                            if (chunkWorkers[playerId] != null && chunkWorkers[playerId].IsBusy)
                            {
                                break;
                            }
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.WorkerSupportsCancellation = false;
                            worker.WorkerReportsProgress = false;
                            worker.DoWork += new DoWorkEventHandler(ProcessUploadQueue);
                            worker.RunWorkerAsync(playerId);
                            break;
                        }
                        case MessageType.CustomSkinList:
                        {
                            byte playerId = message.ReadByte();
                            // CustomSkinList works like CustomGunList, using CosmeticPackages,
                            // loadedChunks, loadWorkers and ProcessDownloadQueue.
                            if (message.Position == message.LengthBits)
                            {
                                break;
                            }
                            lock (loadedChunks)
                            {
                                if (!loadedChunks.ContainsKey(playerId))
                                {
                                    loadedChunks.Add(playerId, new List<uint>());
                                }
                                while (message.Position != message.LengthBits)
                                {
                                    uint skinId = message.ReadUInt32();
                                    if (GameState2.CosmeticPackages.Find(skinId) == null)
                                    {
                                        loadedChunks[playerId].Add(skinId);
                                    }
                                }
                            }
                            if (!loadWorkers.ContainsKey(playerId))
                            {
                                loadWorkers.Add(playerId, null);
                            }
                            if (loadWorkers[playerId] != null && loadWorkers[playerId].IsBusy)
                            {
                                break;
                            }
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.WorkerSupportsCancellation = false;
                            worker.WorkerReportsProgress = false;
                            worker.DoWork += new DoWorkEventHandler(ProcessDownloadQueue);
                            worker.RunWorkerAsync(playerId);
                            break;
                        }
                        case MessageType.Ranks:
                            // Ranks arrive as id and Int32 pairs until the message ends. Scores
                            // are rebuilt once, after all ranks are stored.
                            while (message.Position != message.LengthBits)
                            {
                                byte playerId = message.ReadByte();
                                int rank = message.ReadInt32();
                                if (Players.ContainsKey(playerId))
                                {
                                    Players[playerId].Rank = rank;
                                }
                            }
                            RebuildPlayerScores();
                            break;
                        case MessageType.SpawnMeteors:
                            if (IsActive)
                            {
                                // C# evaluates arguments left to right, and the boolean is the
                                // first operand of &&, so the two bytes and the boolean are always
                                // read in wire order. The boolean counts only when the local
                                // player is the controller in GameState.CurrentStage. When
                                // IsActive is false, the message is skipped.
                                SpawnItems(message.ReadByte(), message.ReadByte(), message.ReadBoolean() && GameState.CurrentStage == GetLocalTeamId(), gameTime);
                                break;
                            }
                            message.Position = message.LengthBits;
                            break;
                        case MessageType.RandomTerrain:
                            // RandomTerrain sets the generated-terrain state: Loadout from the
                            // message, IsDead false, the two sizes, the respawn flag and the world
                            // seed.
                            Loadout = (ColorChoice)message.ReadByte();
                            IsDead = false;
                            MaxPlayers = message.ReadUInt32();
                            MaxTeamSize = message.ReadUInt32();
                            IsRespawning = message.ReadBoolean();
                            WorldManager.Seed = message.ReadInt32();
                            MapNameChanged = true;
                            break;
                        case MessageType.Respawn:
                        {
                            PlayerCharacter localPlayer = GetLocalPlayer();
                            Team previousTeam = localPlayer.Team;
                            // Changing teams in SiegeMode resets the build inventory. After
                            // Respawn runs, the position is read as x, y, z, left to right, and
                            // offset by (0.5, 1.5, 0.5), so spawn (10, 20, 30) places the player
                            // at (10.5, 21.5, 30.5).
                            localPlayer.Team = (Team)message.ReadByte();
                            if (GameState.Session.Mode == GameMode.SiegeMode && previousTeam != localPlayer.Team)
                            {
                                localPlayer.GetBuildInventory().ResetWeapons();
                            }
                            localPlayer.SpawnIndex = message.ReadInt32();
                            localPlayer.Respawn();
                            localPlayer.SetPosition(new Vector3(message.ReadFloat() + 0.5f, message.ReadFloat() + 1.5f, message.ReadFloat() + 0.5f));
                            localPlayer.Animator.SetMotionState(Animation.Idle);
                            localPlayer.Animator.SetViewMode(CameraMode.FirstPerson);
                            break;
                        }
                        case MessageType.ClassOverride:
                            // ClassOverride rebuilds the session's override list from scratch.
                            // GameSettings copies this list into new settings, and NextWave picks
                            // classes from it. Each entry starts with a name string passed to the
                            // ClassLoadout constructor.
                            GameState.Session.ClassOverrides.Clear();
                            while (message.Position != message.LengthBits)
                            {
                                ClassLoadout loadout = new ClassLoadout(message.ReadString());
                                // The primary weapon and the skin use the boolean-then-value
                                // unions. Two grenade slots and three equipment slots follow; the
                                // equipment bytes are indices into GameSession.Equipments.
                                bool hasCustomWeapon = message.ReadBoolean();
                                loadout.HasCustomWeapon = hasCustomWeapon;
                                if (hasCustomWeapon)
                                {
                                    loadout.CustomWeaponId = message.ReadUInt32();
                                }
                                else
                                {
                                    loadout.PrimaryWeapon = (WeaponKind)message.ReadByte();
                                }
                                loadout.SecondaryWeapon = (WeaponKind)message.ReadByte();
                                loadout.MeleeWeapon = (WeaponKind)message.ReadByte();
                                loadout.Grenades[0] = (GrenadeKind)message.ReadByte();
                                loadout.Grenades[1] = (GrenadeKind)message.ReadByte();
                                loadout.Gear = (ClassKind)message.ReadByte();
                                loadout.PlayerClass = (ItemDataSource)message.ReadByte();
                                bool hasCustomSkin = message.ReadBoolean();
                                loadout.HasCustomSkin = hasCustomSkin;
                                if (hasCustomSkin)
                                {
                                    loadout.CustomSkinId = message.ReadUInt32();
                                }
                                else
                                {
                                    loadout.Skin = (AcquisitionMethod)message.ReadByte();
                                }
                                loadout.Equipment[0] = GameSession.Equipments[message.ReadByte()];
                                loadout.Equipment[1] = GameSession.Equipments[message.ReadByte()];
                                loadout.Equipment[2] = GameSession.Equipments[message.ReadByte()];
                                GameState.Session.ClassOverrides.Add(loadout);
                            }
                            break;
                        case MessageType.GameSummary:
                            // The summary adds to the local score rather than replacing it.
                            GetLocalPlayer().Statistics.Score += message.ReadInt32();
                            break;
                        default:
                            // An unknown kind throws. So does any handler that leaves bits unread;
                            // that exception names the kind, the read position and the length.
                            throw new ArgumentException(ResourceStrings.ResolveString(474084727) + kind);
                    }
                    if (message.Position != message.LengthBits)
                    {
                        throw new ArgumentException(ResourceStrings.ResolveString(474084628) + kind + ResourceStrings.ResolveString(474084548) + message.Position + ResourceStrings.ResolveString(474075178) + message.LengthBits + ResourceStrings.ResolveString(474084554));
                    }
                    break;
                }
            }
            // Recycle returns the message to the client's pool. The message is not used again
            // after this call.
            Client.Recycle(message);
        }
    }
}
