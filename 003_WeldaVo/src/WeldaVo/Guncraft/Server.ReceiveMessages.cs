#define LOG

#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using System.IO;
using System.Diagnostics;

using Microsoft.Xna.Framework;

using WeldaVo.Guncraft.Networking;
using WeldaVo.Guncraft.Networking.PC;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.model.File;
using WeldaVo.Guncraft.model.Items;
using WeldaVo.Guncraft.model.weapons;
using WeldaVo.Guncraft.model.Perks;
using WeldaVo.Guncraft.GuncraftResources;
using WeldaVo.Guncraft.Managers;
using WeldaVo.Guncraft.System;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics.PackedVector;

using System.Threading;

#endregion

namespace WeldaVo.Guncraft
{
    internal partial class Server
    {
		#region Methods

        internal void ReceiveMessages()
        {
            NetIncomingMessage message;
            byte index;
            while ((message = server.ReadMessage()) != null && !_endServer)
            {
                switch (message.MessageType)
                {
                    case NetIncomingMessageType.DiscoveryRequest:
                        {
                            Log("Discovery Request Received");

                            NetOutgoingMessage response = server.CreateMessage();
                            response.Write(Name);
                            if (String.IsNullOrEmpty(Nsi.Password))
                            {
                                response.Write("");
                            }
                            else
                            {
                                response.Write("Protected");
                            }
                            response.Write(GunCraftShared.ShortVersion);

                            if (!_serverContentCache.ContainsKey(MapId) && Game.State == ServerGameState.XYZ_MatchStarted)
                            {
                                Log("Current Level no longer exists in cache");
                                response.Write((byte)1);    //1 server currently playing, 0 lobby, for Development
                            }
                            else
                            {
                                response.Write((byte)0);    //1 server currently playing, 0 lobby, for Development
                            }

                            response.Write(IsStandalone);

                            server.SendDiscoveryResponse(response, message.SenderEndPoint);
                        }
                        break;
                    case NetIncomingMessageType.ConnectionApproval:
                        {

                            HostLogger.LogInfo("NetIncomingMessageType.ConnectionApproval");
                            if (_hostIndex != 255 && LocalServerGameState != LocalServerState.XYZ_Running)
                            {
                                message.SenderConnection.Deny();
                                SendClientRetry(message.SenderConnection);
                            }
                            else
                            {
                                AuthenticateConnection(message.SenderConnection);
                            }
                        } break;

                    case NetIncomingMessageType.VerboseDebugMessage:
                    case NetIncomingMessageType.DebugMessage:
                    case NetIncomingMessageType.WarningMessage:
                    case NetIncomingMessageType.ErrorMessage:
                        Log("Debug/Warning/Error Message Packet");

                    {
                        String debugMessage = message.ReadString();
                        Log(debugMessage);
                    } break;
                    case NetIncomingMessageType.StatusChanged:
                        {
                            var status = (NetConnectionStatus)message.ReadByte();
                            switch (status)
                            {
                                case NetConnectionStatus.Connected:
                                    HostLogger.LogInfo("NetConnectionStatus.Connected");
                                    if (message.SenderConnection.RemoteHailMessage != null)
                                    {
                                        Log("HailMessage: " + message.SenderConnection.RemoteHailMessage.Position + "/" + message.SenderConnection.RemoteHailMessage.LengthBits);
                                        HostLogger.LogInfo(NetUtility.ToHexString(message.SenderConnection.RemoteUniqueIdentifier) + " connected!");

                                        message.SenderConnection.RemoteHailMessage.Position = 0;
                                        String name = message.SenderConnection.RemoteHailMessage.ReadString();
                                        bool isFirstPlayer = message.SenderConnection.RemoteHailMessage.ReadBoolean();
                                        bool isHost = message.SenderConnection.RemoteHailMessage.ReadBoolean();

                                        //Check for ghost user
                                        bool isExistingPlayer = false;

                                        foreach (byte i in Game.Players.Keys)
                                        {
                                            if (message.SenderConnection.RemoteEndPoint.Address.ToString() == Game.Players[i].Connection.RemoteEndPoint.Address.ToString() &&
                                                name == Game.Players[i].Name)
                                            {
                                                isExistingPlayer = true;
                                                break;
                                            }
                                        }

                                        if (!isExistingPlayer)
                                        {
                                            index = PlayerJoined(name, isFirstPlayer, message);

                                            if (_playerCounter < config.MaximumConnections)
                                            {
                                                _playerCounter += 1;
                                            }
                                        }
                                        else
                                        {
                                            index = PlayerJoined(name, isFirstPlayer, message); //rejoining - so who cares
                                        }

                                        ChangedSettings();

                                        if (isHost)
                                        {
                                            _hostIndex = index;
                                        }

                                        _playerJoinOrder.Add(index);
                                    }
                                    break;

                                case NetConnectionStatus.Disconnected:
                                    HostLogger.LogInfo("NetConnectionStatus.Disconnected");
                                    Log(NetUtility.ToHexString(message.SenderConnection.RemoteUniqueIdentifier) + "disconnected :(");
                                    HostLogger.LogInfo(NetUtility.ToHexString(message.SenderConnection.RemoteUniqueIdentifier) + "disconnected :(");

                                    String disconnectMessage = message.ReadString();

                                    int playersInNextGame = 0;

                                    foreach (byte i in Game.Players.Keys)
                                    {
                                        playersInNextGame++;

                                        if (message.SenderConnection.RemoteUniqueIdentifier == Game.Players[i].Connection.RemoteUniqueIdentifier)
                                        {
                                            //Drop resources and flags
                                            Game.Players[i].StillConnected = false;
                                            Game.Players[i].ChooseInitialClass = false;
                                            Game.Players[i].DataIsSyncd = true;
                                            Game.Players[i].LeftRankedMatchEarly = true;
                                            Game.Players[i].OccupiedItem = -1;

                                            Game.GameItems.DestroyOwnedItems(Game.Players[i].Index);


                                            RemoveKickVotes(Game.Players[i].Name);

                                            if (SkipMapVotes.Contains(i))
                                            {
                                                SkipMapVotes.Remove(i);
                                            }

                                            if (CheaterList.Contains(message.SenderConnection))
                                            {
                                                CheaterList.Remove(message.SenderConnection);
                                            }

                                            if (i == CurrentGame.ControllingPlayerIndex)
                                            {
                                                Game.FindNewControllingPlayer();
                                            }

                                            //Exit vehicles; in a race the first passenger takes over
                                            foreach (ServerGameItem item in Game.GameItems.Values)
                                            {
                                                if (item.CurrentOccupyingIndex == i)
                                                {
                                                    item.Exit(i);
                                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race &&
                                                        item.CurrentPassengers.Count > 0)
                                                    {
                                                        byte newIndex = item.CurrentPassengers[0];
                                                        item.Exit(newIndex);
                                                        item.Enter(newIndex, false);
                                                    }
                                                }
                                                else if (item.CurrentPassengers.Contains(i))
                                                {
                                                    item.Exit(i);
                                                }
                                            }

                                            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Spleef)
                                            {
                                                Game.SpleefPlayers.Remove(i);
                                            }

                                            lock (PlayerCustomGuns)
                                            {
                                                PlayerCustomGuns.Remove(i);
                                            }

                                            PlayerGunDownloads.Remove(i);
                                            PlayerCustomSkins.Remove(i);
                                            PlayerSkinDownloads.Remove(i);
                                            foreach (byte key in PlayerGunDownloads.Keys)
                                            {
                                                PlayerGunDownloads[key].Remove(i);
                                            }
                                            foreach (byte key in PlayerSkinDownloads.Keys)
                                            {
                                                PlayerSkinDownloads[key].Remove(i);
                                            }

                                            Game.Players[i].GunsSyncd = true;

                                            int counter = 0;
                                            // Remove player from PlayerJoinOrder
                                            while (counter < _playerJoinOrder.Count)
                                            {
                                                if (_playerJoinOrder[counter] == i)
                                                {
                                                    _playerJoinOrder.RemoveAt(counter);
                                                }
                                                else
                                                {
                                                    counter++;
                                                }
                                            }
                                        }
                                    }

                                    if (playersInNextGame > 0 && MapsSkipped < 2 && SkipMapVotes.Count >= (int)((playersInNextGame * 0.5f) + 1) &&
                                        Game.State == ServerGameState.XYZ_LevelStarting)
                                    {
                                        SkipMap = true;
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival ||
                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek ||
                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                    {
                                        if (Game.State == ServerGameState.XYZ_MatchStarted && !Game.InPregame && !Game.InBuildPhase && CheckForAllPlayersDead())
                                        {
                                            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                            {
                                                foreach (ServerPlayer p in Game.Players.Values)
                                                {
                                                    if (!Game.PlayerDeathOrder.Contains(p.Index) && p.StillConnected &&
                                                        p.Team != Team.XYZ_Spectator && p.ChooseInitialClass)
                                                    {
                                                        p.Score += _meteorLastManStandingPoints;
                                                    }
                                                }
                                            }

                                            Game.GameOver(true);
                                        }
                                    }

                                    if (CurrentGame.Gmmi.PlayerLives > 0) //Lives
                                    {
                                        int alivePlayers = 0;
                                        int aliveRedPlayers = 0;
                                        int aliveBluePlayers = 0;
                                        foreach (ServerPlayer player in Game.Players.Values)
                                        {
                                            if (player.LivesRemaining <= 0 || !player.StillConnected || player.Team == Team.XYZ_Spectator)
                                            {
                                                continue;
                                            }
                                            switch (player.Team)
                                            {
                                                case Team.XYZ_Solo:
                                                    alivePlayers++;
                                                    break;
                                                case Team.XYZ_Red:
                                                    aliveRedPlayers++;
                                                    break;
                                                case Team.XYZ_Blue:
                                                    aliveBluePlayers++;
                                                    break;
                                            }
                                        }

                                        if ((CurrentGame.Gmmi.CurrentGameModeHasTeams() &&
                                             (aliveBluePlayers == 0 || aliveRedPlayers == 0)) ||
                                            (!CurrentGame.Gmmi.CurrentGameModeHasTeams() && alivePlayers <= 1))
                                        {
                                            Game.GameOver(true);
                                        }
                                    }

                                    SendSkipMap();

                                    isGhostCheck = true;
                                    _clientWhiteList.Remove(message.SenderConnection.RemoteEndPoint);

                                    Log("Current Player Count: " + _playerCounter);

                                    ChangedSettings();

                                    if (CurrentGame.Gmmi.RankedMatch)
                                    {
                                        int numRedPlayers = 0;
                                        int numBluePlayers = 0;
                                        int numNoPlayers = 0;

                                        foreach (ServerPlayer p in Game.Players.Values)
                                        {
                                            if (p.StillConnected)
                                            {
                                                if (p.Team == Team.XYZ_Red)
                                                {
                                                    numRedPlayers++;
                                                }
                                                else if (p.Team == Team.XYZ_Blue)
                                                {
                                                    numBluePlayers++;
                                                }
                                                else if (p.Team == Team.XYZ_Solo)
                                                {
                                                    numNoPlayers++;
                                                }
                                            }
                                        }

                                        if ((CurrentGame.Gmmi.CurrentGameModeHasTeams() && (numRedPlayers == 0 || numBluePlayers == 0)) ||
                                            (!CurrentGame.Gmmi.CurrentGameModeHasTeams() && numNoPlayers <= 1))
                                        {
                                            Game.GameOver(true);
                                        }
                                    }

                                    if (server.ConnectionsCount == 0)
                                    {
                                        Game.State = ServerGameState.XYZ_InLobby;
                                        Game.StartupClock.Stop();
                                        Game.StartupClock.Reset();

                                        Game.BuildPhaseClock.Stop();
                                        Game.BuildPhaseClock.Reset();

                                        Game.GameClock.Stop();
                                        Game.GameClock.Reset();
                                    }

                                    break;

                                default:
                                    HostLogger.LogInfo("UNEXPECTED" + NetUtility.ToHexString(message.SenderConnection.RemoteUniqueIdentifier) + "status changed to " + status.ToString());

                                    break;
                            }
                        }
                        break;
                    case NetIncomingMessageType.ConnectionLatencyUpdated:
                        {
                            foreach (ServerPlayer p in Game.Players.Values)
                            {
                                if (p.Connection == message.SenderConnection)
                                {
                                    Game.SendIndividualPing(p);
                                }
                            }
                        }
                        break;
                    case NetIncomingMessageType.UnconnectedData:
                        {
                            byte type = message.ReadByte();
                            if (type == (byte)PacketType.Password)
                            {
                                Log("UnconnectedData Packet");
                                Log("RemoteEndPoint: " + message.SenderEndPoint);
                                Log("Message Length: " + message.LengthBits);

                                if (Nsi.Password != "")
                                {
                                    String password = message.ReadString();

                                    NetOutgoingMessage response = server.CreateMessage();

                                    if (password == Nsi.Password)
                                    {
                                        response.Write(true);
                                        // Whitelist the endpoint
                                        if (!Nsi.IsLan)
                                        {
                                            _clientWhiteList.Add(message.SenderEndPoint);
                                        }
                                    }
                                    else
                                    {
                                        response.Write(false);
                                    }

                                    server.SendUnconnectedMessage(response, message.SenderEndPoint);
                                }
                            }
                        } break;
                    case NetIncomingMessageType.Data:
                        {
                            if (CheaterList.Contains(message.SenderConnection))
                            {
                                message.Position = message.LengthBits;
                                break;
                            }

                            var type = (PacketTypes)message.ReadByte();
                            index = message.ReadByte();

                            HostLogger.LogInfo("Received PacketType: " + type + " from " + index);
                            if (!Game.Players.ContainsKey(index) || Game.Players[index].Connection != message.SenderConnection)
                            {
                                HostLogger.LogInfo("Invalid playerIndex");
                                message.Position = message.LengthBits;
                                break;
                            }
                            ServerPlayer player = Game.Players[index];
                            CheckIn(index);

                            switch (type)
                            {
                                case PacketTypes.XYZ_PlayerState:
                                    {
                                        var x = message.ReadUInt16();
                                        var y = message.ReadUInt16();
                                        var z = message.ReadUInt16();
                                        var orientation = message.ReadByte();
                                        var elevation = message.ReadByte();

                                        if (player.XPos != x || player.YPos != y || player.ZPos != z || player.PackedOrientation != orientation || player.PackedElevation != elevation)
                                        {
                                            player.XPos = x;
                                            player.YPos = y;
                                            player.ZPos = z;

                                            player.Position = new Vector3(new HalfSingle { PackedValue = x }.ToSingle() + World.Center.X,
                                                                          new HalfSingle { PackedValue = y }.ToSingle() + World.Center.Y,
                                                                          new HalfSingle { PackedValue = z }.ToSingle() + World.Center.Z);

                                            player.PackedOrientation = orientation;
                                            player.PackedElevation = elevation;

                                            player.Orientation = GunCraftShared.ConvertByteToAngle(orientation);
                                            player.Elevation = GunCraftShared.ConvertByteToAngle(elevation);
                                            player.PlayerMoved = true;
                                            player.UpdateZoneBuffer((float)NetTime.Now);
                                        }

                                        var animationId = message.ReadByte();
                                        var direction = message.ReadByte();
                                        if (player.AnimationId != animationId || player.Direction != direction)
                                        {
                                            player.AnimationId = animationId;
                                            player.Direction = direction;
                                            player.AnimationChanged = true;

                                            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught &&
                                                Game.AllPlayersDead()) //AI Team reaching the truck
                                            {
                                                Game.GameOver(true);
                                            }
                                        }

                                        var customFlag = message.ReadBoolean();

                                        if (customFlag)
                                        {
                                            var customId = message.ReadUInt32();
                                            if (player.WeaponIsCustom && player.CustomWeapon == customId)
                                            {
                                                //Do Nothing
                                            }
                                            else
                                            {
                                                player.CustomWeapon = customId;
                                                player.WeaponIsCustom = true;
                                                player.WeaponChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            var weapon = message.ReadByte();
                                            if (!player.WeaponIsCustom && player.WeaponId == weapon)
                                            {
                                                //Do Nothing
                                            }
                                            else
                                            {
                                                player.WeaponId = weapon;
                                                player.WeaponChanged = true;
                                                player.WeaponIsCustom = false;
                                            }
                                        }
                                    } break;

                                case PacketTypes.XYZ_ServerDied:
                                    _serverDied = true;
                                    break;

                                case PacketTypes.XYZ_Names:
                                    var name = message.ReadString();
                                    player.Name = name;
                                    break;

                                case PacketTypes.XYZ_ChooseInitialClass:
                                    player.ChooseInitialClass = true;

                                    player.SkinIsCustom = message.ReadBoolean();
                                    if (player.SkinIsCustom)
                                    {
                                        player.CustomSkin = message.ReadUInt32();
                                    }
                                    else
                                    {
                                        player.SkinId = message.ReadByte();
                                    }

                                    SendInitialClass(index);

                                    break;

                                case PacketTypes.XYZ_ActivatePerk:
                                    byte activationId = message.ReadByte();
                                    perkActivationPlayer.Add(index);
                                    perkActivation.Add(activationId);
                                    player.ActivePerks.Add(activationId);
                                    break;
                                case PacketTypes.XYZ_DeactivatePerk:
                                    byte deactivationId = message.ReadByte();
                                    perkDeactivationPlayer.Add(index);
                                    perkDeactivation.Add(deactivationId);
                                    player.ActivePerks.Remove(deactivationId);
                                    break;
                                case PacketTypes.XYZ_Kicked:
                                    byte kickedPlayerIndex = message.ReadByte();

                                    if (!IsAdmin(Game.Players[index].Name.ToUpperInvariant()))
                                    {
                                        break;
                                    }

                                    KickPlayer(kickedPlayerIndex);

                                    break;

                                case PacketTypes.XYZ_Build:
                                    while (message.Position < message.LengthBits)
                                    {
                                        short chunkPositionX = message.ReadInt16();
                                        short chunkPositionZ = message.ReadInt16();
                                        byte totalCount = message.ReadByte();

                                        uint chunkId = (uint)((chunkPositionX << 16) + chunkPositionZ);

                                        if (!_buildCommands.ContainsKey(chunkId))
                                        {
                                            _buildCommands.Add(chunkId, new ChunkBuildCommands(chunkPositionX, chunkPositionZ));
                                        }

                                        for (int i = 0; i < totalCount; i++)
                                        {
                                            byte position = message.ReadByte();
                                            byte sectionY = message.ReadByte();
                                            byte blockType = message.ReadByte();
                                            byte attr = message.ReadByte();

                                            if (blockType < 255)
                                            {
                                                _buildCommands[chunkId].BuildCommands.Add(new BuildCommand(position, sectionY, 0, blockType, attr));

                                                // If the block was respawnable, add it to respawnable
                                                Vector3uint loc = new Vector3uint((uint)((position >> 4) + (chunkPositionX * Chunk.Size.X)), sectionY, (uint)((position & 0xF) + (chunkPositionZ * Chunk.Size.Z)));
                                                var block = World.BlockAt(loc);

                                                if (block.Respawnable && CurrentGame.Gmmi.CurrentGameMode != GameTypes.FreeBuild && !World.RespawnBlockLocations.ContainsKey(loc))
                                                {
                                                    World.RespawnBlockLocations.Add(loc, new World.BlockRespawnInfo(block) { Timer = (float)_timer.Elapsed.TotalSeconds + 3 });
                                                }

                                                lock (World.PowerUpLocations)
                                                {
                                                    if (block.Type == BlockType.XYZ_RacePowerUp && blockType != (byte)BlockType.XYZ_Air &&
                                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race)
                                                    {
                                                        if (World.PowerUpLocations.ContainsKey(loc))
                                                        {
                                                            World.PowerUpLocations[loc] = (float)_timer.Elapsed.TotalSeconds + 5;
                                                        }
                                                    }
                                                }

                                                World.SetBlock((uint)(chunkPositionX * Chunk.Size.X + (byte)(position >> 4)),
                                                    (uint)sectionY, (uint)(chunkPositionZ * Chunk.Size.Z + (byte)(position & 0xF)), new Block((BlockType)blockType) { Attributes = attr });
                                            }
                                        }

                                    } break;
                                case PacketTypes.XYZ_Chat:
                                    string words = message.ReadString();
                                    bool teamChat = message.ReadBoolean();
                                    Chat(index, words, teamChat);
                                    break;

                                case PacketTypes.XYZ_Map:
                                    uint mapId = message.ReadUInt32();
                                    string mapName = message.ReadString();

                                    ChangeMap(mapId, mapName);

                                    break;

                                case PacketTypes.XYZ_Ready:
                                    var hostReady = message.ReadBoolean();
                                    if (!_forceStart || hostReady)
                                    {
                                        Game.Players[index].Ready = hostReady;
                                        readyPlayerIndex.Add(index);
                                    }

                                    if (_forceStart)
                                    {
                                        bool startGame = true;
                                        foreach (ServerPlayer p in Game.Players.Values)
                                        {
                                            if (!p.Ready)
                                            {
                                                startGame = false;
                                            }
                                        }

                                        if (startGame)
                                        {
                                            HostRequestsStart(Game.GameId, _hostIndex, _map);
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_GameSettings:
                                    ChangeGameSettings(
                                        (GameTypes)message.ReadByte(),
                                        message.ReadInt32(),
                                        message.ReadBoolean(),
                                        message.ReadInt32(),     //starttime
                               message.ReadInt32(),     //maxTimePlayed
                               message.ReadInt32(),     //maxTimePlayedVictory
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadInt32(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(), 
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),
                               message.ReadBoolean(),                                                                
                               message.ReadBoolean(),
                               message.ReadInt32(),
                               message.ReadFloat(),
                               message.ReadFloat(),
                               message.ReadBoolean(),
                               message.ReadInt32(),
                               message.ReadFloat(),
                               message.ReadBoolean(),
                               message.ReadInt32(),
                               message.ReadInt32());

                                    CurrentGame.Gmmi.SoloSkinIsCustom = message.ReadBoolean();
                                    if (CurrentGame.Gmmi.SoloSkinIsCustom)
                                    {
                                        CurrentGame.Gmmi.CustomSolo = message.ReadUInt32();
                                    }
                                    else
                                    {
                                        CurrentGame.Gmmi.SoloSkin = (SkinId)message.ReadByte();
                                    }

                                    CurrentGame.Gmmi.RedSkinIsCustom = message.ReadBoolean();
                                    if (CurrentGame.Gmmi.RedSkinIsCustom)
                                    {
                                        CurrentGame.Gmmi.CustomRed = message.ReadUInt32();
                                    }
                                    else
                                    {
                                        CurrentGame.Gmmi.RedSkin = (SkinId)message.ReadByte();
                                    }

                                    CurrentGame.Gmmi.BlueSkinIsCustom = message.ReadBoolean();
                                    if (CurrentGame.Gmmi.BlueSkinIsCustom)
                                    {
                                        CurrentGame.Gmmi.CustomBlue = message.ReadUInt32();
                                    }
                                    else
                                    {
                                        CurrentGame.Gmmi.BlueSkin = (SkinId)message.ReadByte();
                                    }

                                    SendCustomSkinOverrides();
                                    break;

                                case PacketTypes.XYZ_Death:
                                {
                                    var deathType = message.ReadByte();
                                    byte killerPlayerIndex = 255;

                                    byte weaponId = 255;                //custom:255
                                    uint customWeaponId = 0;                //built-in: 0
                                    bool isCustomWeapon;

                                    if (message.Position != message.LengthBits)
                                    {
                                        killerPlayerIndex = message.ReadByte();
                                        isCustomWeapon = message.ReadBoolean();
                                        if (isCustomWeapon)
                                        {
                                            customWeaponId = message.ReadUInt32();
                                            weaponId = 255;
                                        }
                                        else
                                        {
                                            weaponId = message.ReadByte();

                                            customWeaponId = 0;
                                        }
                                    }

                                    DeathList.Add(new DeathStruct { PlayerIndex = index, Type = deathType, KillerIndex = killerPlayerIndex, Weapon = weaponId, IsCustom = (weaponId == 255), CustomWeapon = customWeaponId });

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.FreeBuild)
                                    {
                                        Game.Players[index].Respawn((float)_timer.Elapsed.TotalSeconds);
                                    }
                                    else
                                    {
                                        Game.Players[index].RespawnTime = (float)_timer.Elapsed.TotalSeconds + (CurrentGame.Gmmi.timeToRespawn[(byte)CurrentGame.Gmmi.CurrentGameMode] / 1000.0f);
                                        Game.Players[index].IsRespawning = true;
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught)
                                    {
                                        CurrentGame.Gmmi.timeToRespawn[6] += 1000;
                                    }

                                    if (Game.SpleefPlayers.Contains(index))
                                    {
                                        Game.SpleefPlayers.Remove(index);
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival ||
                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek ||
                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                    {
                                        if (!Game.InBuildPhase && !Game.PlayerDeathOrder.Contains(index))
                                        {
                                            Game.PlayerDeathOrder.Add(index);
                                        }
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                    {
                                        // 5 points times the number of players already dead
                                        Game.Players[index].Score += 5 * (Game.PlayerDeathOrder.Count - 1);
                                        ScoreChanged = true;
                                    }

                                    Game.Score((killerPlayerIndex != 255 && Game.Players.ContainsKey(killerPlayerIndex) ? Game.Players[killerPlayerIndex] : null), Game.Players[index]);

                                    if (CurrentGame.Gmmi.PlayerLives > 0) //Lives
                                    {
                                        player.LivesRemaining--;
                                        if (player.LivesRemaining == 0)
                                        {
                                            int alivePlayers = 0;
                                            int aliveRedPlayers = 0;
                                            int aliveBluePlayers = 0;
                                            foreach (ServerPlayer p in Game.Players.Values)
                                            {
                                                if (p.LivesRemaining <= 0 || !p.StillConnected || p.Team == Team.XYZ_Spectator)
                                                {
                                                    continue;
                                                }
                                                switch (p.Team)
                                                {
                                                    case Team.XYZ_Solo:
                                                        alivePlayers++;
                                                        break;
                                                    case Team.XYZ_Red:
                                                        aliveRedPlayers++;
                                                        break;
                                                    case Team.XYZ_Blue:
                                                        aliveBluePlayers++;
                                                        break;
                                                }
                                            }

                                            if ((CurrentGame.Gmmi.CurrentGameModeHasTeams() &&
                                                 (aliveBluePlayers == 0 || aliveRedPlayers == 0)) ||
                                                (!CurrentGame.Gmmi.CurrentGameModeHasTeams() && alivePlayers <= 1))
                                            {
                                                Game.GameOver(true);
                                            }
                                        }
                                    }
                                    break;
                                }

                                case PacketTypes.XYZ_Kill:      //Killing other player
                                {
                                    byte killerIndex = message.ReadByte();
                                    byte assistIndex = message.ReadByte();
                                    byte deathType = message.ReadByte();

                                    if (!Game.Players.ContainsKey(killerIndex))
                                    {
                                        HostLogger.LogInfo("Invalid killerPlayerIndex " + killerIndex.ToString());
                                    }

                                    if (assistIndex != 255 && !Game.Players.ContainsKey(assistIndex))
                                    {
                                        HostLogger.LogInfo("Invalid assistedPlayerIndex " + assistIndex.ToString());
                                    }

                                    bool isCustomWeapon;
                                    uint customWeaponId = 0;
                                    byte weaponId = 255;
                                    isCustomWeapon = message.ReadBoolean();
                                    if (isCustomWeapon)
                                    {
                                        customWeaponId = message.ReadUInt32();
                                        weaponId = 255;
                                    }
                                    else
                                    {
                                        weaponId = message.ReadByte();
                                        customWeaponId = 0;
                                    }

                                    killInfoList.Add(new KillInfo
                                    {
                                        killedIndex = index,
                                        killerIndex = killerIndex,
                                        assistIndex = assistIndex,
                                        deathType = deathType,
                                        weapon = weaponId,
                                        isCustom = (weaponId == 255),
                                        customWeapon = customWeaponId
                                    });

                                    Game.Score((Game.Players.ContainsKey(killerIndex) ? Game.Players[killerIndex] : null), Game.Players[index],
                                               (assistIndex == 255 || !Game.Players.ContainsKey(assistIndex) ? null : Game.Players[assistIndex]));

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.FreeBuild)
                                    {
                                        Game.Players[index].Respawn((float)_timer.Elapsed.TotalSeconds);
                                    }
                                    else
                                    {
                                        Game.Players[index].RespawnTime = (float)_timer.Elapsed.TotalSeconds +
                                                                          (CurrentGame.Gmmi.timeToRespawn[
                                                                              (byte)
                                                                              CurrentGame.Gmmi.
                                                                                  CurrentGameMode] / 1000.0f);
                                        Game.Players[index].IsRespawning = true;
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught)
                                    {
                                        CurrentGame.Gmmi.timeToRespawn[6] += 1000;
                                    }

                                    if (Game.SpleefPlayers.Contains(index))
                                    {
                                        Game.SpleefPlayers.Remove(index);
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival ||
                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek ||
                                        CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                    {
                                        if (!Game.InBuildPhase && !Game.PlayerDeathOrder.Contains(index))
                                        {
                                            Game.PlayerDeathOrder.Add(index);
                                        }
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                    {
                                        // 5 points times the number of players already dead
                                        Game.Players[index].Score += 5 * (Game.PlayerDeathOrder.Count - 1);
                                        ScoreChanged = true;
                                    }

                                    if (CurrentGame.Gmmi.PlayerLives > 0) //Lives
                                    {
                                        player.LivesRemaining--;
                                        if (player.LivesRemaining == 0)
                                        {
                                            int alivePlayers = 0;
                                            int aliveRedPlayers = 0;
                                            int aliveBluePlayers = 0;
                                            foreach (ServerPlayer p in Game.Players.Values)
                                            {
                                                if (p.LivesRemaining <= 0 || !p.StillConnected || p.Team == Team.XYZ_Spectator)
                                                {
                                                    continue;
                                                }
                                                switch (p.Team)
                                                {
                                                    case Team.XYZ_Solo:
                                                        alivePlayers++;
                                                        break;
                                                    case Team.XYZ_Red:
                                                        aliveRedPlayers++;
                                                        break;
                                                    case Team.XYZ_Blue:
                                                        aliveBluePlayers++;
                                                        break;
                                                }
                                            }

                                            if ((CurrentGame.Gmmi.CurrentGameModeHasTeams() &&
                                                 (aliveBluePlayers == 0 || aliveRedPlayers == 0)) ||
                                                (!CurrentGame.Gmmi.CurrentGameModeHasTeams() && alivePlayers <= 1))
                                            {
                                                Game.GameOver(true);
                                            }
                                        }
                                    }

                                    break;
                                }
                                case PacketTypes.XYZ_Explode:
                                {
                                    ExplodeData data = new ExplodeData();
                                    data.PlayerIndex = index;
                                    data.X = message.ReadInt16();
                                    data.Y = message.ReadInt16();
                                    data.Z = message.ReadInt16();
                                    data.ExplosionRadius = message.ReadByte();
                                    data.IsCustom = message.ReadBoolean();

                                    if (data.IsCustom)
                                    {
                                        data.CustomWeapon = message.ReadUInt32();
                                        data.Id = 255;
                                    }
                                    else
                                    {
                                        data.Id = message.ReadByte();
                                        data.CustomWeapon = 0;
                                    }

                                    data.Damage = message.ReadUInt16();
                                    data.BlockDamage = message.ReadUInt16();
                                    data.VehicleDamage = message.ReadUInt16();
                                    data.ExplodeTime = (float)message.ReadTime(false) - (message.SenderConnection.AverageRoundtripTime / 2f);

                                    WeaponInfo wpn = null;

                                    if (data.IsCustom)
                                    {
                                        var customWeapon = GunCraftShared.CustomGuns.GetContent(data.CustomWeapon);
                                        if (customWeapon != null)
                                        {
                                            wpn = customWeapon.Info;
                                        }
                                        else
                                        {
                                            wpn = GunCraftShared.Weapons[WeaponId.XYZ_Assault];
                                        }
                                    }
                                    else
                                    {
                                        wpn = GunCraftShared.Weapons[(WeaponId)data.Id];
                                    }

                                    data.RemoteIndex = message.ReadUInt16();

                                    if (wpn.Id == WeaponId.XYZ_C4)
                                    {
                                        ProjectileManager.ExplodeC4(index, data, new GameTime(_timer.Elapsed, new TimeSpan()));
                                    }
                                    else
                                    {
                                        Projectile.GenerateExplode(new Vector3(data.X + World.Center.X, data.Y + World.Center.Y, data.Z + World.Center.Z), index, data.ExplosionRadius, wpn, data.Damage, data.BlockDamage, data.VehicleDamage, data.RemoteIndex, 0xFFFF, data.ExplodeTime, true, false, new GameTime(_timer.Elapsed, new TimeSpan()));
                                    }
                                }
                                    break;

                                case PacketTypes.XYZ_Team:
                                {
                                    var newTeam = message.ReadByte();
                                    var newRaceTeam = (RaceTeam)message.ReadByte();

                                    bool forceJoin = message.ReadBoolean();

                                    if (!Game.Players.ContainsKey(index) ||
                                        (CurrentGame.Gmmi.CurrentGameModeHasTeams() && newTeam == (byte)Team.XYZ_Solo) ||
                                        (!CurrentGame.Gmmi.CurrentGameModeHasTeams() && (newTeam == (byte)Team.XYZ_Red || newTeam == (byte)Team.XYZ_Blue)) ||
                                        Game.Players[index].Locked ||
                                        (CurrentGame.Gmmi.randomizedTeams && CurrentGame.Gmmi.CurrentGameModeHasTeams() && Game.Players[index].Team != Team.XYZ_Spectator))
                                    {
                                        break;
                                    }

                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race)
                                    {
                                        var gameMap = GunCraftShared.Maps.GetContent(MapId);

                                        if (gameMap != null && gameMap.VehiclesOnly && !gameMap.HoverDrones &&
                                            CurrentGame.Gmmi.infiniteResources && newRaceTeam != RaceTeam.XYZ_None &&
                                            newRaceTeam != RaceTeam.XYZ_Spectator && newTeam != (byte)Team.XYZ_Spectator)
                                        {
                                            int numPlayers = 0;
                                            foreach (ServerPlayer p in Game.Players.Values)
                                            {
                                                if (p.StillConnected && p.RaceTeam == newRaceTeam)
                                                {
                                                    numPlayers++;

                                                    if (numPlayers >= 2)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }

                                            if (numPlayers >= 2)
                                            {
                                                break;
                                            }

                                            if (newRaceTeam == RaceTeam.XYZ_Spectator)
                                            {
                                                newTeam = (byte)Team.XYZ_Spectator;
                                            }
                                            else
                                            {
                                                newTeam = (byte)Team.XYZ_Solo;
                                            }
                                        }
                                    }
                                    else if (CurrentGame.Gmmi.CurrentGameModeHasTeams() && newTeam != (byte)Team.XYZ_Spectator)
                                    {
                                        int numPlayers = 0;
                                        foreach (ServerPlayer p in Game.Players.Values)
                                        {
                                            if (p.StillConnected && (byte)p.Team == newTeam)
                                            {
                                                numPlayers++;
                                            }
                                        }

                                        if (numPlayers >= 8)
                                        {
                                            break;
                                        }
                                    }

                                    //Update player team - unless game has started and the player is spectating
                                    if (Game.State == ServerGameState.XYZ_LevelStarting || forceJoin)
                                    {
                                        Game.Players[index].Team = (Team)newTeam;
                                        TeamChanged = true;
                                    }
                                    else if (Game.Players[index].Team == Team.XYZ_Spectator)
                                    {
                                        Game.Players[index].IsRespawning = true;
                                        Game.Players[index].RespawnTime = (float)_timer.Elapsed.TotalSeconds;
                                    }

                                    Game.Players[index].SelectedTeam = (Team)newTeam;
                                    Game.Players[index].RaceTeam = newRaceTeam;
                                    break;
                                }
                                case PacketTypes.XYZ_Locked:
                                    bool locked = message.ReadBoolean();
                                    Game.Players[index].Locked = locked;
                                    lockedChanged = true;
                                    break;

                                case PacketTypes.XYZ_Fire:
                                    float clientFireTime = (float)message.ReadTime(false);

                                    if (clientFireTime - Lidgren.Network.NetTime.Now > 10)
                                    {
                                        ServerPlayer cheater = Game.Players[index];
                                        ushort necromancyfix = new HalfSingle(0).PackedValue;
                                        cheater.XPos = necromancyfix;
                                        cheater.YPos = necromancyfix;
                                        cheater.ZPos = necromancyfix;
                                        cheater.PlayerMoved = true;

                                        CheaterList.Add(message.SenderConnection);
                                        if (index == CurrentGame.ControllingPlayerIndex)
                                        {
                                            Game.FindNewControllingPlayer();
                                        }
                                        cheater.DataIsSyncd = true;

                                        if (!Nsi.IsLan)
                                        {
                                            GunCraftShared.LogThis("ServerClockSync", Game.Players[index].Name + ": ClockSync delta=" +
                                                                   (clientFireTime - Lidgren.Network.NetTime.Now));
                                        }

                                        foreach (ServerGameItem item in Game.GameItems.Values)
                                        {
                                            if (item.ControllingPlayerIndex == index)
                                            {
                                                item.ControllingPlayerIndex = CurrentGame.ControllingPlayerIndex;
                                                item.YPos++;
                                            }
                                        }

                                        message.Position = message.LengthBits;
                                        break;
                                    }

                                    while (message.Position != message.LengthBits)
                                    {
                                        FireInfo info;

                                        float x = message.ReadFloat();
                                        float y = message.ReadFloat();
                                        float z = message.ReadFloat();

                                        float dirX = message.ReadFloat();
                                        float dirY = message.ReadFloat();
                                        float dirZ = message.ReadFloat();

                                        byte projectileType;

                                        uint customId = 0;

                                        if (message.ReadBoolean())
                                        {
                                            customId = message.ReadUInt32();
                                            projectileType = 0xFF;
                                        }
                                        else
                                        {
                                            projectileType = message.ReadByte();
                                        }

                                        bool instantKill = message.ReadBoolean();

                                        ushort remoteIndex = message.ReadUInt16();
                                        float velocity = message.ReadFloat();

                                        float primeTime = message.ReadFloat();
                                        float fireTime = (float)message.ReadTime(false) - (message.SenderConnection.AverageRoundtripTime / 2f);

                                        info = new FireInfo
                                        {
                                            instantKill = instantKill,
                                            velocity = velocity,
                                            primeTime = primeTime,
                                            fireTime = fireTime,
                                            direction = new Vector3(dirX, dirY, dirZ),
                                            position = new Vector3(x, y, z),
                                            projectilePlayerIndex = index,
                                            projectileType = projectileType,
                                            killHookshot = false,
                                            isCustom = (projectileType == 0xFF),
                                            customWeapon = customId,
                                            index = remoteIndex
                                        };

                                        projectileInfo.Add(info);

                                        if (projectileType == (byte)WeaponId.XYZ_C4 || projectileType == (byte)WeaponId.XYZ_GrenadeLauncher)
                                        {
                                            if (!Game.Grenades.ContainsKey(index))
                                            {
                                                Game.Grenades.Add(index, new Dictionary<ushort, FireInfo>());
                                            }

                                            if (!Game.Grenades[index].ContainsKey(remoteIndex))
                                            {
                                                Game.Grenades[index].Add(remoteIndex, info);
                                            }
                                        }

                                        WeaponInfo wpn = null;

                                        if (info.isCustom)
                                        {
                                            var customWeapon = GunCraftShared.CustomGuns.GetContent(info.customWeapon);
                                            if (customWeapon != null)
                                            {
                                                wpn = customWeapon.Info;
                                            }
                                            else
                                            {
                                                wpn = GunCraftShared.Weapons[WeaponId.XYZ_Assault];
                                            }
                                        }
                                        else
                                        {
                                            wpn = GunCraftShared.Weapons[(WeaponId)info.projectileType];
                                        }

                                        //Check for Burst or Scatter weapons
                                        int numIterations = wpn.Fire.BurstFire ? 1 : wpn.Fire.SprayCountPerShot;
                                        for (int i = 0; i < numIterations; i++)
                                        {
                                            var shotDirection = GunCraftShared.GetFireDirection(i, numIterations,
                                                                                                info.direction);

                                            ProjectileManager.AddProjectile(info.position, shotDirection, wpn, info.instantKill,
                                                                            info.velocity, info.primeTime, info.fireTime, Game.Players[info.projectilePlayerIndex], remoteIndex);
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_KillHookshot:
                                    projectileInfo.Add(new FireInfo
                                    {
                                        projectilePlayerIndex = index,
                                        killHookshot = true,
                                    });
                                    player.HookShotState = HookShotState.XYZ_None;
                                    break;

                                case PacketTypes.XYZ_Flags:
                                    player.IsGliding = message.ReadBoolean();
                                    player.IsCrouching = message.ReadBoolean();
                                    var newFrozen = message.ReadBoolean();
                                    if (!newFrozen && player.IsFrozen)
                                    {
                                        player.InvincibleUntil = (float)_timer.Elapsed.TotalSeconds + 1.5f;
                                    }
                                    player.IsFrozen = newFrozen;
                                    player.IsOnFire = message.ReadBoolean();
                                    player.WearingMegabloxSuit = message.ReadBoolean();
                                    player.WearingArmorPack = message.ReadBoolean();
                                    player.SpectatingPlayers = message.ReadBoolean();

                                    player.FlagsChanged = true;
                                    break;

                                case PacketTypes.XYZ_ItemAdd:

                                    ServerGameItem newItem = new ServerGameItem((byte)index, message, this);
                                    newItem.Respawnable = message.ReadBoolean();

                                    if (Game.State != ServerGameState.XYZ_MatchStarted && !IsSinglePlayer)
                                    {
                                        break;
                                    }

                                    Game.GameItems.Add(newItem);
                                    break;

                                case PacketTypes.XYZ_ItemRemove:
                                    short itemToRemove = message.ReadInt16();
                                    if (!Game.GameItems.ContainsKey(itemToRemove))
                                    {
                                        HostLogger.LogInfo("Invalid itemId");
                                    }

                                    Game.GameItems.Remove(itemToRemove);
                                    foreach (KeyValuePair<Vector3uint, World.GameItemRespawnInfo> s in
                                        World.RespawnItemLocations)
                                    {
                                        if (s.Value.ItemId == itemToRemove)
                                        {
                                            World.DestroyedRespawnItems.Add(
                                                Tuple.Create(s.Key, (float)_timer.Elapsed.TotalSeconds + 30.0f));
                                            break; //Can only occur once
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_ItemUpdate:
                                    while (message.Position != message.LengthBits)
                                    {
                                        var itemToUpdate = message.ReadInt16();

                                        if (Game.GameItems.ContainsKey(itemToUpdate))
                                        {
                                            Game.GameItems[itemToUpdate].UpdateGameItem(message);
#if (LOG)
                                            HostLogger.LogInfo("Updating " + itemToUpdate);
#endif
                                        }
                                        else
                                        {
                                            message.ReadUInt16();
                                            message.ReadUInt16();
                                            message.ReadUInt16();
                                            message.ReadByte();

                                            message.ReadByte();
                                            message.ReadByte();
                                            message.ReadByte();

#if (LOG)
                                            message.ReadByte();

                                            HostLogger.LogInfo("Invalid Item Id: " + itemToUpdate);
#endif
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_Enter:
                                    short itemIdToEnter = message.ReadInt16();
                                    bool changeController = message.ReadBoolean();

                                    if (Game.GameItems.ContainsKey(itemIdToEnter))
                                    {
                                        ServerGameItem item = Game.GameItems[itemIdToEnter];

                                        bool alreadyInItem = false;
                                        foreach (ServerGameItem vehicle in Game.GameItems.Values)
                                        {
                                            if (vehicle.CurrentOccupyingIndex == index || vehicle.CurrentPassengers.Contains(index))
                                            {
                                                if (vehicle.ItemType != ItemType.XYZ_Flag || !changeController)
                                                {
                                                    alreadyInItem = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!alreadyInItem)
                                        {
                                            Game.GameItems[itemIdToEnter].Enter(index, changeController);
                                        }
                                    }
                                    else
                                    {
                                        HostLogger.LogInfo("Invalid itemIdToEnter: " + itemIdToEnter);
                                    }
                                    break;

                                case PacketTypes.XYZ_Exit:
                                    short itemIdToExit = message.ReadInt16();

                                    if (Game.GameItems.ContainsKey(itemIdToExit))
                                    {
                                        Game.GameItems[itemIdToExit].Exit(index);
                                    }
                                    else
                                    {
                                        HostLogger.LogInfo("Invalid itemIdToExit: " + itemIdToExit);
                                        ServerGameItem.SendExit(itemIdToExit, index, this);
                                    }
                                    break;

                                case PacketTypes.XYZ_HostRequestsStart:

                                    HostRequestsStart(message.ReadInt64(), index, message.ReadUInt32());
                                    break;

                                case PacketTypes.XYZ_DataSyncEnd:
                                    HostLogger.LogInfo("Recieved DATASYNCEND for player " + index + "[" + Game.Players[index].Name + "]");
                                    Game.Players[index].DataIsSyncd = true;

                                    if (Game.State == ServerGameState.XYZ_MatchStarted && Game.Players[index].GunsSyncd)
                                    {
                                        if (index != _hostIndex)
                                        {
                                            FinishJoinInProgress(index);
                                            HostLogger.LogInfo("Game is in progress - so complete JoinInProgress for this player");
                                        }
                                        else
                                        {
                                            HostLogger.LogInfo("Player is host so don't complete JoinInProgress");
                                        }
                                    }
                                    else if (Game.State == ServerGameState.XYZ_LevelStarting)
                                    {
                                        NetOutgoingMessage response = server.CreateMessage();
                                        response.Write((byte)PacketTypes.XYZ_CustomGunList);
                                        SendMessage(PacketTypes.XYZ_CustomGunList, response,
                                                      message.SenderConnection, NetDeliveryMethod.ReliableOrdered, 7);
                                    }
                                    break;

                                case PacketTypes.XYZ_DataSyncRequest:
                                    uint requestId = message.ReadUInt32();
                                    HostLogger.LogInfo("Recieved DATASYNCREQUEST for " + requestId + " for player " + index + "[" + Game.Players[index].Name + "]");

                                    _serverSendRequests.Add(new DataRequest(index, requestId));
                                    break;

                                case PacketTypes.XYZ_DataSyncSend:
                                    ReceiveDataSync(message);
                                    break;

                                case PacketTypes.XYZ_FlagCapture:
                                    Game.Score(Game.Players[index], null);
                                    break;

                                case PacketTypes.XYZ_FlagMessage:
                                    byte msgType = message.ReadByte();
                                    short id = message.ReadInt16();
                                    SendFlagMessage(msgType, id);
                                    break;

                                case PacketTypes.XYZ_GameItemUsed:
                                    SendGameItemUsed(message);
                                    break;

                                case PacketTypes.XYZ_Score:
                                    var newGameMode = (GameTypes)message.ReadByte();
                                    if (newGameMode == GameTypes.Onslaught)
                                    {
                                        Game.Players[index].Score += message.ReadInt32();
                                        Game.Players[index].Resources += message.ReadByte();
                                        ScoreChanged = true;
                                    }
                                    else
                                    {
                                        Log("Score sent for non-Onslaught mode");
                                        message.Position = message.LengthBits;
                                    }
                                    break;

                                case PacketTypes.XYZ_Resources:
                                    if (Game.Players[index].Team == Team.XYZ_Blue)
                                    {
                                        Game.BlueResources += message.ReadInt32();
                                        Game.BlueResources = (Game.BlueResources >= 0 ? Game.BlueResources : 0);
                                    }
                                    else
                                    {
                                        Game.RedResources += message.ReadInt32();
                                        Game.RedResources = (Game.RedResources >= 0 ? Game.RedResources : 0);
                                    }

                                    _sendResources = true;
                                    break;

                                case PacketTypes.XYZ_Frozen:
                                    var freezerIndex = message.ReadByte();
                                    player.IsFrozen = true;
                                    player.FlagsChanged = true;

                                    if (!Game.Players.ContainsKey(freezerIndex))
                                    {
                                        HostLogger.LogInfo("Invalid freezerIndex " + freezerIndex);
                                    }

                                    if (freezerIndex != index && freezerIndex != 255 && Game.Players.ContainsKey(freezerIndex))
                                    {
                                        Game.Players[freezerIndex].Kills += 1;
                                        freezerPlayerIndex.Add(new Tuple<byte, byte>(index, freezerIndex));

                                        if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                        {
                                            if (Game.PlayerDeathOrder.Contains(freezerIndex) || Game.Players[freezerIndex].Team == Team.XYZ_Spectator)
                                            {
                                                Game.Players[freezerIndex].Score += 2;
                                            }
                                            else
                                            {
                                                Game.Players[freezerIndex].Score += 10;
                                            }
                                        }
                                    }
                                    ScoreChanged = true;
                                    break;

                                case PacketTypes.XYZ_Sound:
                                {
                                    Game.SendSound(index, message.ReadByte(), message.ReadBoolean());
                                    break;
                                }
                                case PacketTypes.XYZ_SkinChange:
                                {
                                    Game.Players[index].SkinIsCustom = message.ReadBoolean();
                                    if (Game.Players[index].SkinIsCustom)
                                    {
                                        Game.Players[index].CustomSkin = message.ReadUInt32();
                                    }
                                    else
                                    {
                                        Game.Players[index].SkinId = message.ReadByte();
                                    }

                                    Game.Players[index].SkinChanged = true;
                                    break;
                                }
                                case PacketTypes.XYZ_AdminCommand:
                                {
                                    var adminCommand = (AdminCommands)message.ReadByte();
                                    var name2 = message.ReadString().ToUpperInvariant();

                                    String hostName = Game.Players[index].Name.ToUpperInvariant();

                                    switch (adminCommand)
                                    {
                                        case AdminCommands.XYZ_Ban:
                                            if (IsAdmin(hostName) && !IsAdmin(name2))
                                            {
                                                if (!IsBanned(name2))
                                                {
                                                    GunCraftShared.BannedUsers.Add(name2);
                                                }
                                                SendChat(255, String.Format(GuncraftStrings.HasBeenBanned, name2), false,
                                                         message.SenderConnection);
                                            }
                                            goto case AdminCommands.XYZ_Kick;
                                        case AdminCommands.XYZ_Kick:
                                            if (IsAdmin(hostName) && !IsAdmin(name2))
                                            {
                                                foreach (ServerPlayer p in Game.Players.Values)
                                                {
                                                    if (p.Name.ToUpperInvariant() == name2)
                                                    {
                                                        KickPlayer(p.Index);
                                                    }
                                                }
                                            }
                                            break;
                                        case AdminCommands.XYZ_Promote:
                                            if (IsAdmin(hostName) && !IsAdmin(name2))
                                            {
                                                AddAdmin(name2);

                                                Chat(255, String.Format(GuncraftStrings.PromoteToAdmin, name2), false);
                                            }
                                            break;
                                        case AdminCommands.XYZ_VoteKick:
                                            if (IsAdmin(name2))
                                            {
                                                break;
                                            }

                                            int total = 0;
                                            ServerPlayer kicked = null;
                                            foreach (ServerPlayer p in Game.Players.Values)
                                            {
                                                if (p.StillConnected)
                                                {
                                                    total += 1;
                                                    if (p.Name.ToUpperInvariant() == name2)
                                                    {
                                                        kicked = p;
                                                    }
                                                }
                                            }

                                            if (kicked == null)
                                            {
                                                break;
                                            }

                                            if (!KickVotes.ContainsKey(name2))
                                            {
                                                KickVotes.Add(name2, new List<String>());
                                            }

                                            if (!KickVotes[name2].Contains(hostName))
                                            {
                                                KickVotes[name2].Add(hostName);
                                                Chat(255, String.Format(GuncraftStrings.VotedToKick + " ({2}/{3})", hostName, name2, KickVotes[name2].Count, (int)Math.Ceiling(total * 0.51f)), false);
                                            }

                                            if (KickVotes[name2].Count >= total * 0.51f)
                                            {
                                                KickPlayer(kicked.Index);
                                            }
                                            break;
                                        case AdminCommands.XYZ_ListAdmins:
                                            String adminList = GuncraftStrings.Admins + ": ";
                                            if (GunCraftShared.Admins.Count > 0)
                                            {
                                                adminList += GunCraftShared.Admins[0];
                                                for (int i = 1; i < GunCraftShared.Admins.Count; i++)
                                                {
                                                    adminList += ", " + GunCraftShared.Admins[i];
                                                }
                                            }
                                            SendChat(255, adminList, false, message.SenderConnection);
                                            break;
                                        case AdminCommands.XYZ_ListBans:
                                            if (!IsAdmin(hostName))
                                            {
                                                break;
                                            }

                                            String banList = GuncraftStrings.Bans + ": ";
                                            if (GunCraftShared.BannedUsers.Count > 0)
                                            {
                                                banList += GunCraftShared.BannedUsers[0];
                                                for (int i = 1; i < GunCraftShared.BannedUsers.Count; i++)
                                                {
                                                    banList += ", " + GunCraftShared.BannedUsers[i];
                                                }
                                            }
                                            SendChat(255, banList, false, message.SenderConnection);
                                            break;
                                        case AdminCommands.XYZ_Demote:
                                            if (IsAdmin(hostName) && GunCraftShared.Admins.Contains(name2))
                                            {
                                                RemoveAdmin(name2);
                                                Chat(255, String.Format(GuncraftStrings.HasBeenDemoted, name2), false);
                                            }
                                            break;
                                        case AdminCommands.XYZ_Unban:
                                            if (IsAdmin(hostName) && GunCraftShared.BannedUsers.Contains(name2))
                                            {
                                                GunCraftShared.BannedUsers.Remove(name2);
                                                Chat(255, String.Format(GuncraftStrings.HasBeenUnbanned, name2), false);
                                            }
                                            break;
                                        case AdminCommands.XYZ_Status:
                                            SendStatus(message.SenderConnection);
                                            break;
                                    }
                                }
                                break;

                                case PacketTypes.XYZ_TrebuchetSection:
                                {
                                    var trebuchetTeam = (Team)message.ReadByte();
                                    var isFinished = message.ReadBoolean();

                                    if (trebuchetTeam == Team.XYZ_Red)
                                    {
                                        Game.RedTeamTrebuchetSection.IsComplete = isFinished;
                                        if (isFinished)
                                        {
                                            SendSectionComplete(Team.XYZ_Red, Game.RedTeamTrebuchetSection.Section, true, true);
                                            Game.RedTeamTrebuchetSection.Section++;
                                            Game.RedTeamTrebuchetSection.IsComplete = false;
                                            if (Game.RedTeamTrebuchetSection.Section >=
                                                GunCraftShared.TrebuchetSections.Length)
                                            {
                                                //The next section would be a new one and doesn't exist yet.
                                                Game.GameOver(true);
                                            }
                                        }

                                        SendSectionComplete(trebuchetTeam, Game.RedTeamTrebuchetSection.Section, isFinished);
                                    }
                                    else
                                    {
                                        Game.BlueTeamTrebuchetSection.IsComplete = isFinished;
                                        if (isFinished)
                                        {
                                            SendSectionComplete(Team.XYZ_Blue, Game.BlueTeamTrebuchetSection.Section, true, true);
                                            Game.BlueTeamTrebuchetSection.Section++;
                                            Game.BlueTeamTrebuchetSection.IsComplete = false;
                                            if (Game.BlueTeamTrebuchetSection.Section >=
                                                GunCraftShared.TrebuchetSections.Length)
                                            {
                                                Game.GameOver(true);
                                            }
                                        }

                                        SendSectionComplete(trebuchetTeam, Game.BlueTeamTrebuchetSection.Section, isFinished);
                                    }
                                } break;

                                case PacketTypes.XYZ_SkipMap:
                                    if (IsStandalone && !SkipMapVotes.Contains(index) && (MapsSkipped < 2) &&
                                        (Game.State == ServerGameState.XYZ_LevelStarting))
                                    {
                                        SkipMapVotes.Add(index);

                                        int playersInNextGame = 0;

                                        foreach (ServerPlayer p in Game.Players.Values)
                                        {
                                            if (p.StillConnected)
                                            {
                                                playersInNextGame += 1;
                                            }
                                        }

                                        if (SkipMapVotes.Count >= (int)((playersInNextGame * 0.5) + 1))
                                        {
                                            SkipMap = true;
                                        }

                                        SendSkipMap();
                                    }
                                    break;

                                case PacketTypes.XYZ_EmptyMap:
                                    {
                                        EmptyMap = true;
                                        MapSizeX = message.ReadUInt32();
                                        MapSizeZ = message.ReadUInt32();
                                        MapTall = message.ReadBoolean();

                                        PrefabMode = message.ReadBoolean();
                                        GunCraftingMode = message.ReadBoolean();

                                        MapName = GuncraftStrings.NewMap;
                                        MapChanged = true;

                                        RandomTerrain = RandomTerrainType.XYZ_None;
                                    }
                                    break;

                                case PacketTypes.XYZ_ForceStart:
                                    {
                                        _hostIndex = index;
                                        Game.GameId = message.ReadInt64();
                                        _map = message.ReadUInt32();

                                        _forceStart = true;
                                        _forceStartSecond = 0;
                                        _forceStartTimer.Reset();
                                        _forceStartTimer.Start();
                                        NetOutgoingMessage response = server.CreateMessage();
                                        response.Write((byte)PacketTypes.XYZ_ForceStart);
                                        SendMessage(PacketTypes.XYZ_ForceStart, response,
                                                      server.Connections, NetDeliveryMethod.ReliableOrdered, 5);
                                    }
                                    break;

                                case PacketTypes.XYZ_Checkpoint:
                                    {
                                        var checkpointLap = message.ReadInt32();
                                        var checkpointId = message.ReadInt32();
                                        var checkpointFinished = message.ReadBoolean();
                                        float time;
                                        if (message.ReadBoolean())
                                        {
                                            time = message.ReadFloat();
                                        }
                                        else
                                        {
                                            time = (float)GameLengthStopwatch.Elapsed.TotalSeconds;
                                        }

                                        if (Game.Players.ContainsKey(index))
                                        {
                                            Game.Players[index].Lap = checkpointLap;
                                            Game.Players[index].Checkpoint = checkpointId;
                                            Game.Players[index].CheckpointTime = time;
                                            Game.Players[index].Finished = checkpointFinished;
                                        }

                                        NetOutgoingMessage response = server.CreateMessage();
                                        response.Write((byte)PacketTypes.XYZ_Checkpoint);

                                        response.Write(index);
                                        response.Write(checkpointLap);
                                        response.Write(checkpointId);

                                        response.Write(time);

                                        response.Write(checkpointFinished);

                                        SendMessage(PacketTypes.XYZ_Checkpoint, response,
                                                      server.Connections, NetDeliveryMethod.ReliableOrdered, 12);

                                        if (checkpointFinished && _raceEndTime < 0)
                                        {
                                            _raceEndTime = time + 60;
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_PlayerSpawned:
                                    //Check whether in Race, as other modes might override with vehicle based spawning (such as Vehicle Onslaught)
                                    var gameMap2 = GunCraftShared.Maps.GetContent(MapId);
                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race && gameMap2 != null && gameMap2.VehiclesOnly)
                                    {
                                        //Check to see if the player is on a team
                                        if (player.RaceTeam != RaceTeam.XYZ_None && !gameMap2.HoverDrones)
                                        {
                                            bool vehicleAssigned = false;

                                            //Check for a vehicle with passengers
                                            foreach (ServerGameItem itm in Game.GameItems.Values)
                                            {
                                                if (Game.Players.ContainsKey(itm.CurrentOccupyingIndex))
                                                {
                                                    ServerPlayer driver = Game.Players[itm.CurrentOccupyingIndex];

                                                    if (driver.RaceTeam == player.RaceTeam)
                                                    {
                                                        RaceVehiclesEnter.Add(new RaceEnterStruct { ItemId = itm.Id, PlayerIndex = index, Passenger = true });
                                                        message.Position = message.LengthBits;
                                                        vehicleAssigned = true;
                                                        break;
                                                    }
                                                }
                                                else if (itm.CurrentPassengers.Count > 0 && Game.Players.ContainsKey(itm.CurrentPassengers[0]))
                                                {
                                                    if (Game.Players[itm.CurrentPassengers[0]].RaceTeam == player.RaceTeam)
                                                    {
                                                        itm.CurrentOccupyingIndex = index;
                                                        player.OccupiedItem = itm.Id;
                                                        RaceVehiclesEnter.Add(new RaceEnterStruct { ItemId = itm.Id, PlayerIndex = index, Passenger = false });
                                                        message.Position = message.LengthBits;
                                                        vehicleAssigned = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (vehicleAssigned)
                                            {
                                                break;
                                            }

                                            //Check for no vehicle - but driver on team
                                            foreach (ServerPlayer p in Game.Players.Values)
                                            {
                                                if (p != player && p.RaceTeam == player.RaceTeam)
                                                {
                                                    ServerGameItem item = new ServerGameItem(index, message.ReadUInt16(),
                                                                                             message.ReadUInt16(),
                                                                                             message.ReadUInt16(),
                                                                                             ItemType.XYZ_Mech, this);
                                                    Game.GameItems.Add(item);

                                                    item.CurrentOccupyingIndex = index;
                                                    player.OccupiedItem = item.Id;
                                                    RaceVehiclesEnter.Add(new RaceEnterStruct { ItemId = item.Id, PlayerIndex = index, Passenger = false });
                                                    vehicleAssigned = true;
                                                    break;
                                                }
                                            }

                                            if (vehicleAssigned)
                                            {
                                                break;
                                            }
                                        }
                                        else if (gameMap2.HoverDrones)
                                        {
                                            ServerGameItem item = new ServerGameItem(index, message.ReadUInt16(),
                                                                                     message.ReadUInt16(),
                                                                                     message.ReadUInt16(),
                                                                                     ItemType.XYZ_Scout, this);
                                            Game.GameItems.Add(item);

                                            item.CurrentOccupyingIndex = index;
                                            player.OccupiedItem = item.Id;
                                            RaceVehiclesEnter.Add(new RaceEnterStruct { ItemId = item.Id, PlayerIndex = index, Passenger = false });

                                            break;
                                        }

                                        ServerGameItem newVehicle = new ServerGameItem(index, message.ReadUInt16(),
                                                                                       message.ReadUInt16(),
                                                                                       message.ReadUInt16(),
                                                                                       ItemType.XYZ_Hoverboard, this);
                                        Game.GameItems.Add(newVehicle);

                                        newVehicle.CurrentOccupyingIndex = index;
                                        player.OccupiedItem = newVehicle.Id;
                                        RaceVehiclesEnter.Add(new RaceEnterStruct { ItemId = newVehicle.Id, PlayerIndex = index, Passenger = false });
                                        break;
                                    }
                                    else
                                    {
                                        message.Position = message.LengthBits;
                                        break;
                                    }

                                case PacketTypes.XYZ_CustomGunList:
                                {
                                    if (message.Position != message.LengthBits)
                                    {
                                        lock (PlayerCustomGuns)
                                        {
                                            if (!PlayerCustomGuns.ContainsKey(index))
                                            {
                                                PlayerCustomGuns.Add(index, new List<uint>());
                                            }
                                            else
                                            {
                                                PlayerCustomGuns[index].Clear();
                                            }

                                            while (message.Position != message.LengthBits)
                                            {
                                                PlayerCustomGuns[index].Add(message.ReadUInt32());
                                            }
                                        }

                                        foreach (ServerPlayer p in Game.Players.Values)
                                        {
                                            if (p.StillConnected && p.Index != index)
                                            {
                                                if (!PlayerGunDownloads.ContainsKey(p.Index))
                                                {
                                                    PlayerGunDownloads.Add(p.Index, new List<byte>());
                                                }

                                                PlayerGunDownloads[p.Index].Add(index);
                                            }
                                        }
                                        NetOutgoingMessage response = server.CreateMessage();
                                        response.Write(message);
                                        SendMessage(PacketTypes.XYZ_CustomGunListReply, response,
                                                      server.Connections, NetDeliveryMethod.ReliableOrdered, 7);

                                        BackgroundWorker bw = new BackgroundWorker();
                                        bw.WorkerSupportsCancellation = false;
                                        bw.WorkerReportsProgress = false;
                                        bw.DoWork += DownloadGuns;
                                        bw.RunWorkerAsync(index);
                                    }
                                    else if (PlayerGunDownloads[index].Count == 0)
                                    //already recieved all gun data
                                    {
                                        player.GunsSyncd = true;

                                        if (Game.State == ServerGameState.XYZ_MatchStarted && player.DataIsSyncd)
                                        {
                                            FinishJoinInProgress(index);
                                            HostLogger.LogInfo("Game is in progress - so complete JoinInProgress for this player");
                                        }
                                    }
                                }break;

                                case PacketTypes.XYZ_CustomSkinList:
                                    {
                                        if (message.Position != message.LengthBits)
                                        {
                                            if (!PlayerCustomSkins.ContainsKey(index))
                                            {
                                                PlayerCustomSkins.Add(index, new List<uint>());
                                            }
                                            else
                                            {
                                                PlayerCustomSkins[index].Clear();
                                            }

                                            while (message.Position != message.LengthBits)
                                            {
                                                PlayerCustomSkins[index].Add(message.ReadUInt32());
                                            }

                                            foreach (ServerPlayer p in Game.Players.Values)
                                            {
                                                if (p.StillConnected && p.Index != index)
                                                {
                                                    if (!PlayerSkinDownloads.ContainsKey(p.Index))
                                                    {
                                                        PlayerSkinDownloads.Add(p.Index, new List<byte>());
                                                    }

                                                    PlayerSkinDownloads[p.Index].Add(index);
                                                }
                                            }

                                            NetOutgoingMessage response = server.CreateMessage();
                                            response.Write(message);
                                            SendMessage(PacketTypes.XYZ_CustomSkinListReply, response,
                                                          server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_ConfirmGunDownload:
                                    byte gunDownloadIndex = message.ReadByte();
                                    bool passed = message.ReadBoolean();

                                    PlayerGunDownloads[index].Remove(gunDownloadIndex);
                                    if (!passed)
                                    {
                                        int newPlayerIndex = _totalMeteors; //Max
                                        int existingPlayerIndex = _totalMeteors;

                                        for (int i = 0; i < _playerJoinOrder.Count; i++)
                                        {
                                            if (_playerJoinOrder[i] == index)
                                            {
                                                newPlayerIndex = i;
                                            }

                                            if (_playerJoinOrder[i] == gunDownloadIndex)
                                            {
                                                existingPlayerIndex = i;
                                            }
                                        }

                                        if (index == _hostIndex || existingPlayerIndex > newPlayerIndex)
                                        {
                                            //If the host can't download - no one gets it
                                            //If someone who joined after you can't download - you get it
                                            Game.Players[gunDownloadIndex].Connection.Disconnect("OneOfYourGunsFailedToDownload");
                                        }
                                        else
                                        {
                                            //You join after the player who's gun download had failed
                                            Game.Players[index].Connection.Disconnect("FailedToDownloadGun");
                                        }
                                    }

                                    if (!player.GunsSyncd && PlayerGunDownloads[index].Count == 0)
                                    {
                                        bool allSynced = true;

                                        //Check for any downloads for this player
                                        foreach (List<byte> i in PlayerGunDownloads.Values)
                                        {
                                            if (i.Contains(index))
                                            {
                                                allSynced = false;
                                                break;
                                            }
                                        }

                                        if (allSynced)
                                        {
                                            player.GunsSyncd = true;

                                            if (Game.State == ServerGameState.XYZ_MatchStarted && player.DataIsSyncd)
                                            {
                                                FinishJoinInProgress(index);
                                                HostLogger.LogInfo("Game is in progress - so complete JoinInProgress for this player");
                                            }
                                        }
                                    }

                                    if (Game.Players[gunDownloadIndex].GunsSyncd || PlayerGunDownloads[gunDownloadIndex].Count != 0)
                                    {
                                        break;
                                    }

                                    bool allSynced2 = true;

                                    //Check for any downloads for this player
                                    foreach (List<byte> i in PlayerGunDownloads.Values)
                                    {
                                        if (i.Contains(gunDownloadIndex))
                                        {
                                            allSynced2 = false;
                                            break;
                                        }
                                    }

                                    if (allSynced2)
                                    {
                                        Game.Players[gunDownloadIndex].GunsSyncd = true;

                                        if (Game.State == ServerGameState.XYZ_MatchStarted && Game.Players[gunDownloadIndex].DataIsSyncd)
                                        {
                                            FinishJoinInProgress(gunDownloadIndex);
                                            HostLogger.LogInfo("Game is in progress - so complete JoinInProgress for this player");
                                        }
                                    }
                                    break;

                                case PacketTypes.XYZ_RandomTerrain:
                                {
                                    RandomTerrain = (RandomTerrainType)message.ReadByte();
                                    EmptyMap = false;
                                    MapSizeX = message.ReadUInt32();
                                    MapSizeZ = message.ReadUInt32();
                                    MapTall = message.ReadBoolean();
                                    RandomTerrainSeed = message.ReadInt32();

                                    MapChanged = true;
                                } break;

                                case PacketTypes.XYZ_ClassOverride:
                                {
                                    CurrentGame.Gmmi.ForcedClass.Clear();

                                    while (message.Position != message.LengthBits)
                                    {
                                        ServerClass next = new ServerClass(message.ReadString());
                                        if (next.PrimaryIsCustom = message.ReadBoolean())
                                        {
                                            next.CustomPrimary = message.ReadUInt32();
                                        }
                                        else
                                        {
                                            next.PrimaryWeapon = (WeaponId)message.ReadByte();
                                        }

                                        next.SecondaryWeapon = (WeaponId)message.ReadByte();
                                        next.MeleeWeapon = (WeaponId)message.ReadByte();
                                        next.Consumables[0] = (ConsumableId)message.ReadByte();
                                        next.Consumables[1] = (ConsumableId)message.ReadByte();
                                        next.CombatClass = (CombatClassId) message.ReadByte();
                                        next.ConstructionClass = (ConstructionClassId) message.ReadByte();

                                        if (next.SkinIsCustom = message.ReadBoolean())
                                        {
                                            next.CustomSkin = message.ReadUInt32();
                                        }
                                        else
                                        {
                                            next.PlayerSkin = (SkinId)message.ReadByte();
                                        }

                                        next.Perks[0] = (PerkId)message.ReadByte();
                                        next.Perks[1] = (PerkId)message.ReadByte();
                                        next.Perks[2] = (PerkId)message.ReadByte();

                                        CurrentGame.Gmmi.ForcedClass.Add(next);
                                    }
                                } break;

                                case PacketTypes.XYZ_PlayerClass:
                                {
                                    player.CombatClass = GunCraftShared.CombatClasses[message.ReadByte()];
                                    player.ConstructionClass = GunCraftShared.ConstructionClasses[message.ReadByte()];
                                } break;

                                default:
                                    throw new ArgumentException("Unexpected PacketType:" + type);
                            }

                            if (message.Position != message.LengthBits)
                            {
                                throw new ArgumentException("Server: Still Data To read in PacketType:" + type + ". Read " + message.Position + "/" + message.LengthBits + " bits");
                            }
                        } break;
                    default:
                        Log("Received Packet of type " + message.MessageType);

                        break;
                }

                server.Recycle(message);
            }
        }
#endregion Methods
    }
}
