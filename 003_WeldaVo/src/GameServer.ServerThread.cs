using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.GuncraftResources;
using System;
using System.Collections.Generic;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

// The server thread and its receive loop (copy B Server.Update and Server.ReceiveMessages, pointed at copy A's members).
internal sealed partial class GameServer
{
  private byte hostIndex = byte.MaxValue; // _hostIndex
  private float raceEndTime = -1f; // _raceEndTime
  private readonly List<byte> joinOrder = new List<byte>(); // _playerJoinOrder
  // Admins promoted (true) or demoted by chat command. The window redraws its admin list through a synchronous
  // Invoke while its timer waits on SyncRoot, so the list changes after the pass has left the lock.
  private readonly List<KeyValuePair<string, bool>> adminChanges = new List<KeyValuePair<string, bool>>();

  internal void Run(object data) // Update
  {
    SharedClock.LogInfo("Server thread started");
    Thread.CurrentThread.Name = "ServerThread";
    double previous = 0;
    ye.Reset();
    ye.Start();
    TimeSpan delta = TimeSpan.Zero;
    while (!restartRequested)
    {
      lock (SyncRoot)
      {
        previous = ye.Elapsed.TotalSeconds;
        Thread.Sleep(10);
        if (filesReady)
        {
          AppState.CleanModArchives();
          filesReady = false;
        }
        ReceiveMessages();
        if (restartRequested)
          break;
        UpdateFileTransfers();
        GameMode mode = GlobalState.DefaultInput.Mode;
        if (Match.warmupTimer != null && Match.warmupTimer.Elapsed.TotalMilliseconds >= Match.reconnectSeconds * 1000 && Match.isWarmup)
        {
          Match.freeBuildTimer.Reset();
          if (mode == GameMode.Onslaught || mode == GameMode.HideAndACeek || GlobalState.DefaultInput.StartingKitIndex > 0 && (mode == GameMode.SiegeMode || mode == GameMode.CaptureTheFlag))
          {
            Match.isIntermission = true;
            Match.isWarmup = false;
            Match.overtimeTimer.Reset();
            Match.overtimeTimer.Start();
          }
          else
          {
            Match.isWarmup = false;
            if (mode == GameMode.Spleef)
            {
              Match.isCountingDown = true;
              Match.pauseTimer.Start();
              Match.alivePlayerIds.Clear();
              foreach (NetworkPlayer p in Match.players.Values)
              {
                if (p.IsReady && p.IsAlive && p.CurrentClass == TeamSide.XYZ_Solo)
                  Match.alivePlayerIds.Add(p.PlayerId);
              }
            }
            else if (GlobalState.DefaultInput.HasRoundTimer)
              Match.freeBuildTimer.Start();
          }
          Match.SendTimerTick();
          Match.warmupTimer.Stop();
          Match.warmupTimer.Reset();
          Match.matchTimer.Reset();
          Match.matchTimer.Start();
        }
        else if (Match.isIntermission && Match.overtimeTimer != null && Match.overtimeTimer.Elapsed.TotalMinutes >= GlobalState.DefaultInput.StartingKitIndex)
        {
          Match.freeBuildTimer.Reset();
          if (GlobalState.DefaultInput.HasRoundTimer || mode == GameMode.Onslaught)
            Match.freeBuildTimer.Start();
          Match.isIntermission = false;
          Match.SendTimerTick();
          Match.overtimeTimer.Stop();
          Match.matchTimer.Reset();
          Match.matchTimer.Start();
        }
        else if (Match.isCountingDown && Match.pauseTimer.Elapsed.TotalSeconds >= 10)
        {
          Match.isCountingDown = false;
          Match.pauseTimer.Reset();
          Match.freeBuildTimer.Start();
          Match.SendTimerTick();
        }
        if ((GlobalState.DefaultInput.HasRoundTimer || Match.isIntermission) && Match.warmupTimer.IsRunning && Match.warmupTimer.Elapsed.TotalMilliseconds > Match.secondaryTime)
        {
          Match.SendTimerTick();
          Match.secondaryTime += Match.intermissionMs;
        }
        if (GlobalState.DefaultInput.HasRoundTimer && Match.freeBuildTimer.IsRunning)
        {
          if (Match.freeBuildTimer.Elapsed.TotalMilliseconds < GlobalState.DefaultInput.RespawnLimits[(byte) mode] * 60 * 1000)
          {
            if (Match.freeBuildTimer.Elapsed.TotalMilliseconds > Match.phaseTime)
            {
              Match.SendTimerTick();
              Match.phaseTime += Match.roundEndMs;
            }
          }
          else if (mode == GameMode.Spleef && !Match.isCountingDown)
          {
            Match.PauseRound();
            Match.freeBuildTimer.Reset();
          }
          else
          {
            Match.freeBuildTimer.Stop();
            Match.EndRound(true);
          }
        }
        if (Match.overtimeTimer.IsRunning && Match.overtimeTimer.Elapsed.TotalMilliseconds > Match.tertiaryTime)
        {
          Match.SendTimerTick();
          Match.tertiaryTime += Match.roundEndMs;
        }
        if (ye.Elapsed.TotalMilliseconds > counter2)
        {
          Update();
          counter2 += 33;
        }
        if (!IsLocalOnly && ye.Elapsed.TotalSeconds > counter1)
        {
          SendMasterRegistration(true);
          counter1 += 30;
        }
        if (Match.isGameFinished)
        {
          playersLeft = true;
          Match.isGameFinished = false;
        }
        if (Match.phase == GamePhase.XYZ_MatchStarted || ForceBroadcast)
        {
          if ((!Match.isWarmup || ForceBroadcast) && mode != GameMode.LavaSurvival && (mode != GameMode.HideAndACeek || Match.isIntermission) && mode != GameMode.MeteorSurvival)
          {
            foreach (NetworkPlayer p in Match.players.Values)
            {
              if (p.IsDirty && (p.IsReady && (GlobalState.DefaultInput.RoundCount == 0 || p.TeamIndex > 0) || ForceBroadcast) && ye.Elapsed.TotalSeconds >= p.Velocity)
                p.SendPosition((float) ye.Elapsed.TotalSeconds);
            }
          }
          if ((mode == GameMode.LavaSurvival || mode == GameMode.HideAndACeek || mode == GameMode.MeteorSurvival) && !Match.isWarmup && !Match.isIntermission)
          {
            if (ShouldEndRound())
            {
              if (mode == GameMode.MeteorSurvival)
                AddLastManStandingPoints();
              Match.EndRound(true);
            }
            if (mode == GameMode.LavaSurvival)
              GlobalState.Volume = AppState.ComputeCurveValue((float) Match.freeBuildTimer.Elapsed.TotalMinutes / GlobalState.DefaultInput.RespawnLimits[(byte) mode]);
          }
          if (mode == GameMode.Spleef && !Match.isWarmup && !Match.isCountingDown)
          {
            int alive = 0;
            for (int i = 0; i < Match.alivePlayerIds.Count; i++)
            {
              if (Match.players.ContainsKey(Match.alivePlayerIds[i]) && Match.players[Match.alivePlayerIds[i]].IsAlive && Match.players[Match.alivePlayerIds[i]].CurrentClass == TeamSide.XYZ_Solo)
              {
                alive++;
                continue;
              }
              Match.alivePlayerIds.RemoveAt(i);
              i--;
            }
            if (alive <= 1)
            {
              if (alive == 1)
              {
                Match.players[Match.alivePlayerIds[0]].BonusPoints++;
                IsTimerPending = true;
                if (Match.players[Match.alivePlayerIds[0]].BonusPoints >= GlobalState.DefaultInput.KillLimits[(byte) mode])
                  Match.EndRound(true);
              }
              wo.Clear();
              Match.PauseRound();
            }
          }
          else if (mode == GameMode.Race && !Match.isWarmup && Match.phase == GamePhase.XYZ_MatchStarted)
          {
            bool gameOver = true;
            foreach (NetworkPlayer p in Match.players.Values)
            {
              if (p.CurrentClass != TeamSide.XYZ_Spectator && p.IsReady && p.IsAlive)
              {
                gameOver = false;
                break;
              }
            }
            if (!gameOver)
              gameOver = raceEndTime > 0 && (float) GameTimer.Elapsed.TotalSeconds >= raceEndTime;
            if (gameOver)
              Match.EndRound(true);
          }
          else if (mode == GameMode.Onslaught && Scores != null)
            Scores.Tick((float) Match.freeBuildTimer.Elapsed.TotalSeconds);
          ChunkQueries.UpdateTimers(ye);
          ProjectileSystem.UpdateAll(new GameTime(ye.Elapsed, delta));
        }
        else if (Match.phase == GamePhase.XYZ_Countdown && roundFlag)
        {
          if (za.Elapsed.TotalSeconds > 10)
          {
            foreach (NetworkPlayer p in Match.players.Values)
            {
              if (!p.IsStunned)
              {
                DisconnectPlayer(p.PlayerId);
                NetOutgoingMessage om = Server.CreateMessage();
                om.Write((byte) 30);
                om.Write(p.PlayerId);
                om.Write("HostForcedStart");
                SendToConnections((MessageType) 30, om, Server.Connections, NetDeliveryMethod.ReliableOrdered, 4);
              }
            }
            StartNewMatch(Match.gameId, hostIndex, storedValue);
          }
          else if ((int) za.Elapsed.TotalSeconds > roundCounter && roundCounter < 10)
          {
            roundCounter = (int) za.Elapsed.TotalSeconds;
            zn(byte.MaxValue, string.Format(GuncraftStrings.ForcingStart, 10 - roundCounter), false);
          }
        }
      }
      if (AppState.ChangesDetected)
      {
        AppState.CleanTempArchives();
        wi.Clear();
        foreach (uint key in AppState.TempArchives.GetKeys())
          if (AppState.TempArchives.Get(key) != null)
            wi.Add(key, AppState.TempArchives.Get(key).Path);
        AppState.ChangesDetected = false;
      }
      if (MapId != AppState.NextFileId)
      {
        MapId = AppState.NextFileId;
        wo.Clear();
      }
      lock (zl)
      {
        foreach (byte i in zl)
          DisconnectPlayer(i);
        zl.Clear();
      }
      foreach (KeyValuePair<string, bool> change in adminChanges)
      {
        if (change.Value)
          AddAdmin(change.Key);
        else
          RemoveAdmin(change.Key);
      }
      adminChanges.Clear();
      delta = TimeSpan.FromSeconds(ye.Elapsed.TotalSeconds - previous);
    }
    if (!IsLocalOnly)
      SendMasterPing();
    if (fileSender != null)
      fileSender.Dispose();
    Server.Shutdown("Server shutdown");
    SharedClock.LogStatus("Server thread stopped");
  }

  internal void ReceiveMessages()
  {
    NetIncomingMessage message;
    byte index;
    while ((message = Server.ReadMessage()) != null && !restartRequested)
    {
      switch (message.MessageType)
      {
        case NetIncomingMessageType.DiscoveryRequest:
        {
          NetOutgoingMessage response = Server.CreateMessage();
          response.Write(yf);
          response.Write(string.IsNullOrEmpty(Listing.GameVersion) ? "" : "Protected");
          response.Write(AppState.GetMajorMinorVersion());
          response.Write((byte) (!wi.ContainsKey(MapId) && Match.phase == GamePhase.XYZ_MatchStarted ? 1 : 0));
          response.Write(IsStarted);
          Server.SendDiscoveryResponse(response, message.SenderEndPoint);
          break;
        }
        case NetIncomingMessageType.ConnectionApproval:
          if (hostIndex != byte.MaxValue && Room != LocalServerState.XYZ_Running)
          {
            message.SenderConnection.Deny();
            SendUnconnectedInfo(message.SenderConnection);
          }
          else
            HandleConnectionApproval(message.SenderConnection);
          break;
        case NetIncomingMessageType.VerboseDebugMessage:
        case NetIncomingMessageType.DebugMessage:
        case NetIncomingMessageType.WarningMessage:
        case NetIncomingMessageType.ErrorMessage:
          zo(message.ReadString());
          break;
        case NetIncomingMessageType.StatusChanged:
        {
          NetConnectionStatus status = (NetConnectionStatus) message.ReadByte();
          if (status == NetConnectionStatus.Connected && message.SenderConnection.RemoteHailMessage != null)
          {
            message.SenderConnection.RemoteHailMessage.Position = 0;
            string name = message.SenderConnection.RemoteHailMessage.ReadString();
            bool isFirstPlayer = message.SenderConnection.RemoteHailMessage.ReadBoolean();
            bool isHost = message.SenderConnection.RemoteHailMessage.ReadBoolean();
            bool isExistingPlayer = false;
            foreach (NetworkPlayer p in Match.players.Values)
            {
              if (message.SenderConnection.RemoteEndPoint.Address.ToString() == p.Connection.RemoteEndPoint.Address.ToString() && name == p.DisplayName)
              {
                isExistingPlayer = true;
                break;
              }
            }
            index = AddPlayer(name, isFirstPlayer, message);
            if (!isExistingPlayer && nextPlayerId < config.MaximumConnections)
              nextPlayerId += 1;
            SendServerAdvertisement();
            if (isHost)
              hostIndex = index;
            joinOrder.Add(index);
          }
          else if (status == NetConnectionStatus.Disconnected)
          {
            int playersInNextGame = 0;
            foreach (byte i in Match.players.Keys)
            {
              playersInNextGame++;
              if (message.SenderConnection.RemoteUniqueIdentifier != Match.players[i].Connection.RemoteUniqueIdentifier)
                continue;
              NetworkPlayer p = Match.players[i];
              p.IsAlive = false;
              p.IsReady = false;
              p.IsBoosting = true;
              p.NeedsSpawn = true;
              p.PendingAckId = -1;
              Match.leaderboard.DestroyOwnedItems(i);
              RemoveFromGroups(p.DisplayName);
              PendingClients.Remove(i);
              PendingDisconnects.Remove(message.SenderConnection);
              if (i == GlobalState.Mode)
                Match.BroadcastRoundLevel();
              foreach (Entity item in Match.leaderboard.Values)
              {
                if (item.Owner == i)
                {
                  item.ReleaseControl(i);
                  if (mode() == GameMode.Race && item.Queue.Count > 0)
                  {
                    byte newIndex = item.Queue[0];
                    item.ReleaseControl(newIndex);
                    item.RequestControl(newIndex, false);
                  }
                }
                else if (item.Queue.Contains(i))
                  item.ReleaseControl(i);
              }
              if (mode() == GameMode.Spleef)
                Match.alivePlayerIds.Remove(i);
              lock (ze)
                ze.Remove(i);
              zf.Remove(i);
              zg.Remove(i);
              zh.Remove(i);
              foreach (List<byte> downloads in zf.Values)
                downloads.Remove(i);
              foreach (List<byte> downloads in zh.Values)
                downloads.Remove(i);
              p.IsMarked = true;
              joinOrder.RemoveAll(id => id == i);
            }
            if (playersInNextGame > 0 && RoundIndex < 2 && PendingClients.Count >= (int) (playersInNextGame * 0.5f + 1) && Match.phase == GamePhase.XYZ_InLobby)
              IsBusy = true;
            if ((mode() == GameMode.LavaSurvival || mode() == GameMode.HideAndACeek || mode() == GameMode.MeteorSurvival) && Match.phase == GamePhase.XYZ_MatchStarted && !Match.isWarmup && !Match.isIntermission && ShouldEndRound())
            {
              if (mode() == GameMode.MeteorSurvival)
                AddLastManStandingPoints();
              Match.EndRound(true);
            }
            if (GlobalState.DefaultInput.RoundCount > 0 && !SidesLeft(p => p.TeamIndex > 0 && p.CurrentClass != TeamSide.XYZ_Spectator))
              Match.EndRound(true);
            SendRoundInfo(null);
            playersLeft = true;
            yv.Remove(message.SenderConnection.RemoteEndPoint);
            SendServerAdvertisement();
            if (GlobalState.DefaultInput.AllowDrops && !SidesLeft(p => true))
              Match.EndRound(true);
            if (Server.ConnectionsCount == 0)
            {
              Match.phase = GamePhase.XYZ_InLobby;
              Match.warmupTimer.Stop();
              Match.warmupTimer.Reset();
              Match.overtimeTimer.Stop();
              Match.overtimeTimer.Reset();
              Match.freeBuildTimer.Stop();
              Match.freeBuildTimer.Reset();
            }
          }
          break;
        }
        case NetIncomingMessageType.ConnectionLatencyUpdated:
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (p.Connection == message.SenderConnection)
              Match.SendPlayerPing(p);
          }
          break;
        case NetIncomingMessageType.UnconnectedData:
          if (message.ReadByte() == 1 && Listing.GameVersion != "")
          {
            string password = message.ReadString();
            NetOutgoingMessage response = Server.CreateMessage();
            response.Write(password == Listing.GameVersion);
            if (password == Listing.GameVersion && !Listing.IsPasswordProtected)
              yv.Add(message.SenderEndPoint);
            Server.SendUnconnectedMessage(response, message.SenderEndPoint);
          }
          break;
        case NetIncomingMessageType.Data:
          if (PendingDisconnects.Contains(message.SenderConnection))
          {
            message.Position = message.LengthBits;
            break;
          }
          MessageType type = (MessageType) message.ReadByte();
          index = message.ReadByte();
          if (!Match.players.ContainsKey(index) || Match.players[index].Connection != message.SenderConnection)
          {
            message.Position = message.LengthBits;
            break;
          }
          NetworkPlayer player = Match.players[index];
          TouchPlayer(index);
          ReceiveData(type, index, player, message);
          break;
      }
      Server.Recycle(message);
    }
  }

  private static GameMode mode()
  {
    return GlobalState.DefaultInput.Mode;
  }

  private void ReceiveData(MessageType type, byte index, NetworkPlayer player, NetIncomingMessage message)
  {
    switch (type)
    {
      case MessageType.PlayerState:
      {
        ushort x = message.ReadUInt16();
        ushort y = message.ReadUInt16();
        ushort z = message.ReadUInt16();
        byte orientation = message.ReadByte();
        byte elevation = message.ReadByte();
        if (player.newX1 != x || player.newY1 != y || player.newZ1 != z || player.newRotX != orientation || player.newRotY != elevation)
        {
          player.newX1 = x;
          player.newY1 = y;
          player.newZ1 = z;
          player.Position = new Vector3(new HalfSingle { PackedValue = x }.ToSingle() + ChunkQueries.MapCenter.X, new HalfSingle { PackedValue = y }.ToSingle() + ChunkQueries.MapCenter.Y, new HalfSingle { PackedValue = z }.ToSingle() + ChunkQueries.MapCenter.Z);
          player.newRotX = orientation;
          player.newRotY = elevation;
          player.rotZ = AppState.DecodeAngle(orientation);
          player.rotX = AppState.DecodeAngle(elevation);
          player.HasLoadout = true;
          player.markUpdated((float) NetTime.Now);
        }
        byte stance = message.ReadByte();
        byte variant = message.ReadByte();
        if (player.GetStance() != stance || player.StanceVariant != variant)
        {
          player.SetStance(stance);
          player.StanceVariant = variant;
          player.HasStance = true;
          if (mode() == GameMode.Onslaught && Match.CanEndRoundEarly())
            Match.EndRound(true);
        }
        if (message.ReadBoolean())
        {
          uint customId = message.ReadUInt32();
          if (!player.HasTargetLock || player.TargetId != customId)
          {
            player.TargetId = customId;
            player.HasTargetLock = true;
            player.HasRespawnInfo = true;
          }
        }
        else
        {
          byte weapon = message.ReadByte();
          if (player.HasTargetLock || player.LastWeaponId != weapon)
          {
            player.LastWeaponId = weapon;
            player.HasRespawnInfo = true;
            player.HasTargetLock = false;
          }
        }
        break;
      }
      case MessageType.ServerDied:
        statusChanged = true;
        break;
      case MessageType.Names:
        player.DisplayName = message.ReadString();
        break;
      case MessageType.ChooseInitialClass:
        player.IsReady = true;
        player.AmmoIsExact = message.ReadBoolean();
        if (player.AmmoIsExact)
          player.ExactAmmo = message.ReadUInt32();
        else
          player.AmmoCount = message.ReadByte();
        BroadcastAmmo(index);
        break;
      case MessageType.ActivatePerk:
      {
        byte id = message.ReadByte();
        xm.Add(index);
        xo.Add(id);
        player.PendingFlags.Add(id);
        break;
      }
      case MessageType.DeactivatePerk:
      {
        byte id = message.ReadByte();
        xn.Add(index);
        xp.Add(id);
        player.PendingFlags.Remove(id);
        break;
      }
      case MessageType.Kicked:
      {
        byte kicked = message.ReadByte();
        if (IsAdmin(player.DisplayName.ToUpperInvariant()))
          DisconnectPlayer(kicked);
        break;
      }
      case MessageType.Build:
        while (message.Position < message.LengthBits)
        {
          short chunkX = message.ReadInt16();
          short chunkZ = message.ReadInt16();
          byte count = message.ReadByte();
          uint chunkId = (uint) ((chunkX << 16) + chunkZ);
          if (!wo.ContainsKey(chunkId))
            wo.Add(chunkId, new ChunkBuffer(chunkX, chunkZ));
          for (int i = 0; i < count; i++)
          {
            byte position = message.ReadByte();
            byte sectionY = message.ReadByte();
            byte blockType = message.ReadByte();
            byte attr = message.ReadByte();
            if (blockType >= 255)
              continue;
            wo[chunkId].Items.Add(new ByteQuintet(position, sectionY, 0, blockType, attr));
            BlockPos loc = new BlockPos((uint) ((position >> 4) + chunkX * Chunk.Size.X), sectionY, (uint) ((position & 0xF) + chunkZ * Chunk.Size.Z));
            BlockState block = ChunkQueries.GetBlockAtPosition(loc);
            if (block.IsLocked() && mode() != GameMode.FreeBuild && !ChunkQueries.DelayedBlocks.ContainsKey(loc))
              ChunkQueries.DelayedBlocks.Add(loc, new ChunkQueries.TimedBlockChange(block) { Countdown = (float) ye.Elapsed.TotalSeconds + 3 });
            lock (ChunkQueries.RacePowerUpTimers)
            {
              if (block.BlockType == BlockType.XYZ_RacePowerUp && blockType != (byte) BlockType.XYZ_None && mode() == GameMode.Race && ChunkQueries.RacePowerUpTimers.ContainsKey(loc))
                ChunkQueries.RacePowerUpTimers[loc] = (float) ye.Elapsed.TotalSeconds + 5;
            }
            ChunkQueries.SetBlockStateAt((uint) (chunkX * Chunk.Size.X + (byte) (position >> 4)), sectionY, (uint) (chunkZ * Chunk.Size.Z + (byte) (position & 0xF)), new BlockState((BlockType) blockType) { Bits = attr });
          }
        }
        break;
      case MessageType.Chat:
      {
        string words = message.ReadString();
        bool teamChat = message.ReadBoolean();
        zn(index, words, teamChat);
        break;
      }
      case MessageType.Map:
      {
        uint mapId = message.ReadUInt32();
        SetMap(mapId, message.ReadString());
        break;
      }
      case MessageType.Ready:
      {
        bool ready = message.ReadBoolean();
        if (!roundFlag || ready)
        {
          player.IsStunned = ready;
          wr.Add(index);
        }
        if (roundFlag)
        {
          bool startGame = true;
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (!p.IsStunned)
              startGame = false;
          }
          if (startGame)
            StartNewMatch(Match.gameId, hostIndex, storedValue);
        }
        break;
      }
      case MessageType.GameSettings:
      {
        ApplyGameSettings((GameMode) message.ReadByte(), message.ReadInt32(), message.ReadBoolean(), message.ReadInt32(), message.ReadInt32(), message.ReadInt32(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadInt32(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadInt32(), message.ReadFloat(), message.ReadFloat(), message.ReadBoolean(), message.ReadInt32(), message.ReadFloat(), message.ReadBoolean());
        GameSettings2 settings = GlobalState.DefaultInput;
        settings.AutoBalance = message.ReadBoolean();
        if (settings.AutoBalance)
          settings.TimeLimitTicks = message.ReadUInt32();
        else
          settings.PrimaryWeapon = (SkinId) message.ReadByte();
        settings.ShowScoreboard = message.ReadBoolean();
        if (settings.ShowScoreboard)
          settings.ScoreLimit = message.ReadUInt32();
        else
          settings.SecondaryWeapon = (SkinId) message.ReadByte();
        settings.IsLocked = message.ReadBoolean();
        if (settings.IsLocked)
          settings.RespawnDelay = message.ReadUInt32();
        else
          settings.MeleeWeapon = (SkinId) message.ReadByte();
        SendExtraSettings(null);
        break;
      }
      case MessageType.Explode:
      {
        BlockSnapshot data = new BlockSnapshot { Flags = index, X = message.ReadInt16(), Y = message.ReadInt16(), Z = message.ReadInt16(), Count = message.ReadByte(), Visible = message.ReadBoolean() };
        if (data.Visible)
        {
          data.Stamp = message.ReadUInt32();
          data.Index = byte.MaxValue;
        }
        else
          data.Index = message.ReadByte();
        data.Width = message.ReadUInt16();
        data.Height = message.ReadUInt16();
        data.Depth = message.ReadUInt16();
        data.Scale = (float) message.ReadTime(false) - message.SenderConnection.AverageRoundtripTime / 2f;
        MapInfo weapon = WeaponFor(data.Visible, data.Stamp, data.Index);
        data.Version = message.ReadUInt16();
        if (weapon.Weapon == WeaponKind.C4)
          ProjectileSystem.DetonateById(index, data, new GameTime(ye.Elapsed, new TimeSpan()));
        else
          ExplosionHelper.Explode(new Vector3(data.X + ChunkQueries.MapCenter.X, data.Y + ChunkQueries.MapCenter.Y, data.Z + ChunkQueries.MapCenter.Z), index, data.Count, weapon, data.Width, data.Height, data.Depth, data.Version, 0xFFFF, data.Scale, true, false, new GameTime(ye.Elapsed, new TimeSpan()));
        break;
      }
      case MessageType.ItemAdd:
      {
        Entity entity = new Entity(index, message, this);
        entity.Reserved = message.ReadBoolean();
        if (Match.phase == GamePhase.XYZ_MatchStarted || ForceBroadcast)
          Match.leaderboard.AddEntity(entity);
        break;
      }
      case MessageType.ItemRemove:
      {
        short id = message.ReadInt16();
        if (Match.leaderboard.ContainsKey(id))
        {
          Match.leaderboard[id].SendPayload();
          Match.leaderboard.Remove(id);
        }
        foreach (KeyValuePair<BlockPos, ChunkQueries.EffectSlot> slot in ChunkQueries.EffectSlots)
        {
          if (slot.Value.ElapsedFrames == id)
          {
            ChunkQueries.ScheduledEffects.Add(Tuple.Create(slot.Key, (float) ye.Elapsed.TotalSeconds + 30.0f));
            break;
          }
        }
        break;
      }
      case MessageType.ItemUpdate:
        while (message.Position != message.LengthBits)
        {
          short id = message.ReadInt16();
          if (Match.leaderboard.ContainsKey(id))
            Match.leaderboard[id].ReadState(message);
          else
          {
            message.ReadUInt16();
            message.ReadUInt16();
            message.ReadUInt16();
            message.ReadByte();
            message.ReadByte();
            message.ReadByte();
            message.ReadByte();
            message.ReadByte();
          }
        }
        break;
      case MessageType.Enter:
      {
        short id = message.ReadInt16();
        bool changeController = message.ReadBoolean();
        if (!Match.leaderboard.ContainsKey(id))
          break;
        bool alreadyInItem = false;
        foreach (Entity vehicle in Match.leaderboard.Values)
        {
          if ((vehicle.Owner == index || vehicle.Queue.Contains(index)) && (vehicle.Kind != EffectSource.Dropped || !changeController))
          {
            alreadyInItem = true;
            break;
          }
        }
        if (!alreadyInItem)
          Match.leaderboard[id].RequestControl(index, changeController);
        break;
      }
      case MessageType.Exit:
      {
        short id = message.ReadInt16();
        if (Match.leaderboard.ContainsKey(id))
          Match.leaderboard[id].ReleaseControl(index);
        else
          Entity.SendRelease(id, index, this);
        break;
      }
      case MessageType.Checkpoint:
      {
        int lap = message.ReadInt32();
        int checkpoint = message.ReadInt32();
        bool finished = message.ReadBoolean();
        float time = message.ReadBoolean() ? message.ReadFloat() : (float) GameTimer.Elapsed.TotalSeconds;
        player.SpawnCount = lap;
        player.KillStreak = checkpoint;
        player.Momentum = time;
        player.IsRolling = finished;
        NetOutgoingMessage response = Server.CreateMessage();
        response.Write((byte) 60);
        response.Write(index);
        response.Write(lap);
        response.Write(checkpoint);
        response.Write(time);
        response.Write(finished);
        SendToConnections((MessageType) 60, response, Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
        if (finished && raceEndTime < 0)
          raceEndTime = time + 60;
        break;
      }
      case MessageType.PlayerSpawned:
        PlayerSpawned(index, player, message);
        break;
      case MessageType.Team:
      {
        byte newTeam = message.ReadByte();
        Equipment newRaceTeam = (Equipment) message.ReadByte();
        bool forceJoin = message.ReadBoolean();
        GameSettings2 settings = GlobalState.DefaultInput;
        if (settings.IsModeEnabled() && newTeam == (byte) TeamSide.XYZ_Solo || !settings.IsModeEnabled() && (newTeam == (byte) TeamSide.XYZ_Red || newTeam == (byte) TeamSide.XYZ_Blue) || player.IsDead || settings.RespawnEnabled && settings.IsModeEnabled() && player.CurrentClass != TeamSide.XYZ_Spectator)
          break;
        if (mode() == GameMode.Race)
        {
          MapInfo2 map = AppState.TempArchives.Get(MapId);
          if (map != null && map.VehiclesOnly && !map.HoverDrones && settings.IsTeamBased && newRaceTeam != Equipment.XYZ_None && newRaceTeam != Equipment.XYZ_Spectator && newTeam != (byte) TeamSide.XYZ_Spectator)
          {
            int count = 0;
            foreach (NetworkPlayer p in Match.players.Values)
            {
              if (p.IsAlive && p.CurrentEquipment == newRaceTeam && ++count >= 2)
                break;
            }
            if (count >= 2)
              break;
            newTeam = newRaceTeam == Equipment.XYZ_Spectator ? (byte) TeamSide.XYZ_Spectator : (byte) TeamSide.XYZ_Solo;
          }
        }
        else if (settings.IsModeEnabled() && newTeam != (byte) TeamSide.XYZ_Spectator)
        {
          int count = 0;
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (p.IsAlive && (byte) p.CurrentClass == newTeam)
              count++;
          }
          if (count >= 8)
            break;
        }
        if (Match.phase == GamePhase.XYZ_InLobby || forceJoin)
        {
          player.CurrentClass = (TeamSide) newTeam;
          TeamsDirty = true;
        }
        else if (player.CurrentClass == TeamSide.XYZ_Spectator)
        {
          player.IsDirty = true;
          player.Velocity = (float) ye.Elapsed.TotalSeconds;
        }
        player.RequestedClass = (TeamSide) newTeam;
        player.CurrentEquipment = newRaceTeam;
        break;
      }
      case MessageType.Locked:
        player.IsDead = message.ReadBoolean();
        deathStatesDirty = true;
        break;
      case MessageType.Fire:
        ReceiveFire(index, player, message);
        break;
      case MessageType.HostRequestsStart:
        StartNewMatch(message.ReadInt64(), index, message.ReadUInt32());
        break;
      case MessageType.DataSyncEnd:
        player.IsBoosting = true;
        if (Match.phase == GamePhase.XYZ_MatchStarted && player.IsMarked)
        {
          if (index != hostIndex)
            FinishJoinInProgress(index);
        }
        else if (Match.phase == GamePhase.XYZ_InLobby)
        {
          NetOutgoingMessage response = Server.CreateMessage();
          response.Write((byte) 62);
          SendToConnection((MessageType) 62, response, message.SenderConnection, NetDeliveryMethod.ReliableOrdered, 7);
        }
        break;
      case MessageType.DataSyncRequest:
        wg.Add(new DataRequest(index, message.ReadUInt32()));
        break;
      case MessageType.DataSyncSend:
        ReceiveFileChunk(message);
        break;
      case MessageType.CustomGunList:
        if (message.Position != message.LengthBits)
        {
          lock (ze)
          {
            if (!ze.ContainsKey(index))
              ze.Add(index, new List<uint>());
            else
              ze[index].Clear();
            while (message.Position != message.LengthBits)
              ze[index].Add(message.ReadUInt32());
          }
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (p.IsAlive && p.PlayerId != index)
            {
              if (!zf.ContainsKey(p.PlayerId))
                zf.Add(p.PlayerId, new List<byte>());
              zf[p.PlayerId].Add(index);
            }
          }
          NetOutgoingMessage response = Server.CreateMessage();
          response.Write(message);
          SendToConnections((MessageType) 62, response, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
          System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
          worker.DoWork += CheckFilesReady;
          worker.RunWorkerAsync(index);
        }
        else if (zf[index].Count == 0)
        {
          player.IsMarked = true;
          if (Match.phase == GamePhase.XYZ_MatchStarted && player.IsBoosting)
            FinishJoinInProgress(index);
        }
        break;
      case MessageType.Death:
      {
        byte deathType = message.ReadByte();
        byte killer = byte.MaxValue;
        byte weapon = byte.MaxValue;
        uint customWeapon = 0;
        if (message.Position != message.LengthBits)
        {
          killer = message.ReadByte();
          if (message.ReadBoolean())
            customWeapon = message.ReadUInt32();
          else
            weapon = message.ReadByte();
        }
        wm.Add(new StatusUpdate { PlayerId = index, Action = deathType, Slot = killer, Team = weapon, HasValue = weapon == byte.MaxValue, Value = customWeapon });
        PlayerDied(index, player);
        Match.RegisterKill(killer != byte.MaxValue ? Match.players[killer] : null, player, null);
        CheckLives(player);
        break;
      }
      case MessageType.Kill:
      {
        byte killer = message.ReadByte();
        byte assist = message.ReadByte();
        byte deathType = message.ReadByte();
        byte weapon = byte.MaxValue;
        uint customWeapon = 0;
        if (message.ReadBoolean())
          customWeapon = message.ReadUInt32();
        else
          weapon = message.ReadByte();
        wp.Add(new ChunkUpdate { CellX = index, CellZ = killer, Layer = assist, Value = deathType, Count = weapon, HasExtra = weapon == byte.MaxValue, Extra = customWeapon });
        Match.RegisterKill(Match.players[killer], player, assist == byte.MaxValue ? null : Match.players[assist]);
        PlayerDied(index, player);
        CheckLives(player);
        break;
      }
      case MessageType.KillHookshot:
        wl.Add(new PhysicsState { Id = index, IsSpecial = true });
        player.Loadout = HookShotState.XYZ_None;
        break;
      case MessageType.Flags:
      {
        player.IsCrouched = message.ReadBoolean();
        player.IsProne = message.ReadBoolean();
        bool frozen = message.ReadBoolean();
        if (!frozen && player.IsSprinting)
          player.NextSyncTime = (float) ye.Elapsed.TotalSeconds + 1.5f;
        player.IsSprinting = frozen;
        player.IsAiming = message.ReadBoolean();
        player.IsReloading = message.ReadBoolean();
        player.IsSwimming = message.ReadBoolean();
        player.IsGrounded = message.ReadBoolean();
        player.IsJumping = true;
        break;
      }
      case MessageType.FlagCapture:
        Match.RegisterKill(player, null, null);
        break;
      case MessageType.FlagMessage:
      {
        byte msgType = message.ReadByte();
        BroadcastPlayerValue(msgType, message.ReadInt16());
        break;
      }
      case MessageType.GameItemUsed:
        RelayShortValue(message);
        break;
      case MessageType.Score:
        if ((GameMode) message.ReadByte() == GameMode.Onslaught)
        {
          player.BonusPoints += message.ReadInt32();
          player.RespawnTimer += message.ReadByte();
          IsTimerPending = true;
        }
        else
          message.Position = message.LengthBits;
        break;
      case MessageType.Resources:
        if (player.CurrentClass == TeamSide.XYZ_Blue)
          Match.mapRound = Math.Max(0, Match.mapRound + message.ReadInt32());
        else
          Match.mapSubRound = Math.Max(0, Match.mapSubRound + message.ReadInt32());
        siegeStateDirty = true;
        break;
      case MessageType.Frozen:
      {
        byte freezer = message.ReadByte();
        player.IsSprinting = true;
        player.IsJumping = true;
        if (freezer != index && freezer != byte.MaxValue)
        {
          Match.players[freezer].Deaths += 1;
          wq.Add(new Tuple<byte, byte>(index, freezer));
          if (mode() == GameMode.MeteorSurvival)
            Match.players[freezer].BonusPoints += Match.eliminatedIds.Contains(freezer) || Match.players[freezer].CurrentClass == TeamSide.XYZ_Spectator ? 2 : 10;
        }
        IsTimerPending = true;
        break;
      }
      case MessageType.Sound:
      {
        byte sound = message.ReadByte();
        Match.SendZoneEvent(index, sound, message.ReadBoolean());
        break;
      }
      case MessageType.SkinChange:
        player.AmmoIsExact = message.ReadBoolean();
        if (player.AmmoIsExact)
          player.ExactAmmo = message.ReadUInt32();
        else
          player.AmmoCount = message.ReadByte();
        player.PendingAmmoSync = true;
        break;
      case MessageType.SkipMap:
        if (IsStarted && !PendingClients.Contains(index) && RoundIndex < 2 && Match.phase == GamePhase.XYZ_InLobby)
        {
          PendingClients.Add(index);
          int playersInNextGame = 0;
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (p.IsAlive)
              playersInNextGame += 1;
          }
          if (PendingClients.Count >= (int) (playersInNextGame * 0.5 + 1))
            IsBusy = true;
          SendRoundInfo(null);
        }
        break;
      case MessageType.EmptyMap:
        IsCustomMap = true;
        xb = message.ReadUInt32();
        xc = message.ReadUInt32();
        ShowScores = message.ReadBoolean();
        AllowSpectators = message.ReadBoolean();
        Locked = message.ReadBoolean();
        MapName = GuncraftStrings.NewMap;
        MapPending = true;
        ModeKind = EndReason.XYZ_Unknown;
        break;
      case MessageType.ForceStart:
      {
        hostIndex = index;
        Match.gameId = message.ReadInt64();
        storedValue = message.ReadUInt32();
        roundFlag = true;
        roundCounter = 0;
        za.Reset();
        za.Start();
        NetOutgoingMessage response = Server.CreateMessage();
        response.Write((byte) 58);
        SendToConnections((MessageType) 58, response, Server.Connections, NetDeliveryMethod.ReliableOrdered, 5);
        break;
      }
      case MessageType.RandomTerrain:
        ModeKind = (EndReason) message.ReadByte();
        IsCustomMap = false;
        xb = message.ReadUInt32();
        xc = message.ReadUInt32();
        ShowScores = message.ReadBoolean();
        ModeIndex = message.ReadInt32();
        MapPending = true;
        break;
      case MessageType.ConfirmGunDownload:
      {
        byte owner = message.ReadByte();
        bool passed = message.ReadBoolean();
        zf[index].Remove(owner);
        if (!passed)
        {
          int ownerJoined = joinOrder.Contains(owner) ? joinOrder.LastIndexOf(owner) : 16;
          int joined = joinOrder.Contains(index) ? joinOrder.LastIndexOf(index) : 16;
          if (index == hostIndex || ownerJoined > joined)
            Match.players[owner].Connection.Disconnect("OneOfYourGunsFailedToDownload");
          else
            player.Connection.Disconnect("FailedToDownloadGun");
        }
        GunsSynced(index);
        GunsSynced(owner);
        break;
      }
      case MessageType.CustomSkinList:
        if (message.Position != message.LengthBits)
        {
          if (!zg.ContainsKey(index))
            zg.Add(index, new List<uint>());
          else
            zg[index].Clear();
          while (message.Position != message.LengthBits)
            zg[index].Add(message.ReadUInt32());
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (p.IsAlive && p.PlayerId != index)
            {
              if (!zh.ContainsKey(p.PlayerId))
                zh.Add(p.PlayerId, new List<byte>());
              zh[p.PlayerId].Add(index);
            }
          }
          NetOutgoingMessage response = Server.CreateMessage();
          response.Write(message);
          SendToConnections((MessageType) 65, response, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
        }
        break;
      case MessageType.TrebuchetSection:
      {
        TeamSide team = (TeamSide) message.ReadByte();
        bool finished = message.ReadBoolean();
        if (team == TeamSide.XYZ_Red)
          Match.redSiegeState = SectionDone(team, Match.redSiegeState, finished);
        else
          Match.blueSiegeState = SectionDone(team, Match.blueSiegeState, finished);
        break;
      }
      case MessageType.ClassOverride:
        GlobalState.DefaultInput.Spawns.Clear();
        while (message.Position != message.LengthBits)
        {
          PlayerLoadout next = new PlayerLoadout(message.ReadString());
          if (next.IsDefault = message.ReadBoolean())
            next.Cost = message.ReadUInt32();
          else
            next.PrimaryWeapon = (WeaponKind) message.ReadByte();
          next.Category = (WeaponKind) message.ReadByte();
          next.MeleeWeapon = (WeaponKind) message.ReadByte();
          next.Slots[0] = (GameContext) message.ReadByte();
          next.Slots[1] = (GameContext) message.ReadByte();
          next.Item = (TierKind) message.ReadByte();
          next.Skin = (ClassKind) message.ReadByte();
          if (next.IsEquipped = message.ReadBoolean())
            next.Rank = message.ReadUInt32();
          else
            next.Emblem = (SkinId) message.ReadByte();
          next.Perks[0] = (WeldaVo.Guncraft.model.Perks.PerkId) message.ReadByte();
          next.Perks[1] = (WeldaVo.Guncraft.model.Perks.PerkId) message.ReadByte();
          next.Perks[2] = (WeldaVo.Guncraft.model.Perks.PerkId) message.ReadByte();
          GlobalState.DefaultInput.Spawns.Add(next);
        }
        break;
      case MessageType.PlayerClass:
        player.MoveAction = AppState.TierDefinitions[message.ReadByte()];
        player.ActionStateValue = AppState.ClassDefinitions[message.ReadByte()];
        break;
      case MessageType.AdminCommand:
        ReceiveAdminCommand(index, player, message);
        break;
      default:
        throw new ArgumentException("Unexpected PacketType:" + type);
    }
    if (message.Position != message.LengthBits)
      throw new ArgumentException("Server: Still Data To read in PacketType:" + type + ". Read " + message.Position + "/" + message.LengthBits + " bits");
  }

  // TrebuchetSection: a finished section is announced and the next one begins; past the last one the game is over.
  private RoundController.SiegeScore SectionDone(TeamSide team, RoundController.SiegeScore state, bool finished)
  {
    state.Captured = finished;
    if (finished)
    {
      SendTeamEvent(team, state.Points, true, true, null);
      state.Points++;
      state.Captured = false;
      if (state.Points >= GunCraftShared.TrebuchetSections.Length)
        Match.EndRound(true);
    }
    SendTeamEvent(team, state.Points, finished, false, null);
    return state;
  }

  // A custom gun from the mod archives (the assault rifle when it is gone), else a built-in weapon.
  private static MapInfo WeaponFor(bool isCustom, uint customId, byte id)
  {
    if (!isCustom)
      return AppState.EntityDefinitions[(WeaponKind) id];
    MapFile custom = AppState.ModArchives.Get(customId);
    return custom != null ? custom.Info : AppState.EntityDefinitions[WeaponKind.XYZ_AssaultRifle];
  }

  // PlayerSpawned: in a vehicle-only race the player rides with the team mate, takes the free driver seat or gets a vehicle.
  private void PlayerSpawned(byte index, NetworkPlayer player, NetIncomingMessage message)
  {
    MapInfo2 map = AppState.TempArchives.Get(MapId);
    if (mode() != GameMode.Race || map == null || !map.VehiclesOnly)
    {
      message.Position = message.LengthBits;
      return;
    }
    if (player.CurrentEquipment != Equipment.XYZ_None && !map.HoverDrones)
    {
      foreach (Entity item in Match.leaderboard.Values)
      {
        if (Match.players.ContainsKey(item.Owner))
        {
          if (Match.players[item.Owner].CurrentEquipment == player.CurrentEquipment)
          {
            wv.Add(new PendingInteraction { PlayerId = item.Id, Code = index, Flag = true });
            message.Position = message.LengthBits;
            return;
          }
        }
        else if (item.Queue.Count > 0 && Match.players.ContainsKey(item.Queue[0]) && Match.players[item.Queue[0]].CurrentEquipment == player.CurrentEquipment)
        {
          item.Owner = index;
          player.PendingAckId = item.Id;
          wv.Add(new PendingInteraction { PlayerId = item.Id, Code = index, Flag = false });
          message.Position = message.LengthBits;
          return;
        }
      }
      foreach (NetworkPlayer p in Match.players.Values)
      {
        if (p != player && p.CurrentEquipment == player.CurrentEquipment)
        {
          AddVehicle(index, player, message, WeldaVo.Guncraft.model.Items.ItemType.XYZ_Mech);
          return;
        }
      }
    }
    else if (map.HoverDrones)
    {
      AddVehicle(index, player, message, WeldaVo.Guncraft.model.Items.ItemType.XYZ_Scout);
      return;
    }
    AddVehicle(index, player, message, WeldaVo.Guncraft.model.Items.ItemType.XYZ_Hoverboard);
  }

  private void AddVehicle(byte index, NetworkPlayer player, NetIncomingMessage message, WeldaVo.Guncraft.model.Items.ItemType type)
  {
    Entity item = new Entity(index, message.ReadUInt16(), message.ReadUInt16(), message.ReadUInt16(), (EffectSource) type, this);
    Match.leaderboard.AddEntity(item);
    item.Owner = index;
    player.PendingAckId = item.Id;
    wv.Add(new PendingInteraction { PlayerId = item.Id, Code = index, Flag = false });
  }

  // A player who joined a running match has the map and the guns: send the match as it stands and let them in
  // (missing in copy B; the client's in-process host does it in SyncJoiningPlayer).
  private void FinishJoinInProgress(byte index)
  {
    Match.players[index].SendPosition(0f);
    NetConnection connection = Match.players[index].Connection;
    Match.leaderboard.SendJoinInProgress(connection);
    NetOutgoingMessage state = null;
    foreach (byte key in Match.players.Keys)
    {
      if (key == index)
        continue;
      if (state == null)
      {
        state = Server.CreateMessage();
        state.Write((byte)MessageType.PlayerState);
      }
      Match.players[key].WriteState(state, true);
      Match.players[key].SendPendingFlags(NetDeliveryMethod.ReliableOrdered, connection);
      Match.players[key].SendFlags(NetDeliveryMethod.ReliableSequenced, connection);
      Match.players[key].SendAmmo(NetDeliveryMethod.ReliableSequenced, connection);
      if (state.LengthBits > connection.Peer.Configuration.MaximumTransmissionUnit - 16)
      {
        SendToConnection(MessageType.PlayerState, state, connection, NetDeliveryMethod.ReliableOrdered, 20);
        state = null;
      }
    }
    if (state != null)
      SendToConnection(MessageType.PlayerState, state, connection, NetDeliveryMethod.ReliableOrdered, 20);
    Match.SendRoundState();
    Match.SendHostId(connection);
    NetOutgoingMessage join = Server.CreateMessage();
    join.Write((byte)MessageType.JoinGameInProgress);
    join.Write(Match.gameId);
    SendToConnection(MessageType.JoinGameInProgress, join, connection, NetDeliveryMethod.ReliableOrdered, 7);
    SendAllChunkBuffers(connection);
    if (mode() == GameMode.SiegeMode)
    {
      for (int i = 0; i < Match.redSiegeState.Points; i++)
        SendTeamEvent(TeamSide.XYZ_Red, (byte) i, true, true, connection);
      for (int i = 0; i < Match.blueSiegeState.Points; i++)
        SendTeamEvent(TeamSide.XYZ_Blue, (byte) i, true, true, connection);
    }
    Match.SendTimerTick();
  }

  // ConfirmGunDownload: a player whose guns everyone has (and who has all guns) is synced.
  private void GunsSynced(byte index)
  {
    NetworkPlayer player = Match.players[index];
    if (player.IsMarked || zf[index].Count != 0 || IsDownloading(index))
      return;
    player.IsMarked = true;
    if (Match.phase == GamePhase.XYZ_MatchStarted && player.IsBoosting)
      FinishJoinInProgress(index);
  }

  // Whether someone still downloads a custom gun of this player.
  private bool IsDownloading(byte owner)
  {
    foreach (List<byte> downloads in zf.Values)
    {
      if (downloads.Contains(owner))
        return true;
    }
    return false;
  }

  // Death and Kill: respawn timer, Onslaught's growing delay, survival death order and Meteor score.
  private void PlayerDied(byte index, NetworkPlayer player)
  {
    GameSettings2 settings = GlobalState.DefaultInput;
    if (mode() == GameMode.FreeBuild)
      player.SendPosition((float) ye.Elapsed.TotalSeconds);
    else
    {
      player.Velocity = (float) ye.Elapsed.TotalSeconds + settings.TimeLimits[(byte) mode()] / 1000.0f;
      player.IsDirty = true;
    }
    if (mode() == GameMode.Onslaught)
      settings.TimeLimits[6] += 1000;
    Match.alivePlayerIds.Remove(index);
    if ((mode() == GameMode.LavaSurvival || mode() == GameMode.HideAndACeek || mode() == GameMode.MeteorSurvival) && !Match.isIntermission && !Match.eliminatedIds.Contains(index))
      Match.eliminatedIds.Add(index);
    if (mode() == GameMode.MeteorSurvival)
    {
      player.BonusPoints += 5 * (Match.eliminatedIds.Count - 1);
      IsTimerPending = true;
    }
  }

  // With lives, the game is over when one side (or one player) is left.
  private void CheckLives(NetworkPlayer player)
  {
    if (GlobalState.DefaultInput.RoundCount <= 0 || --player.TeamIndex != 0)
      return;
    if (!SidesLeft(p => p.TeamIndex > 0 && p.CurrentClass != TeamSide.XYZ_Spectator))
      Match.EndRound(true);
  }

  // Whether the connected players that count still make a match: both teams, or two solo players.
  private bool SidesLeft(Func<NetworkPlayer, bool> counts)
  {
    int alive = 0, aliveRed = 0, aliveBlue = 0;
    foreach (NetworkPlayer p in Match.players.Values)
    {
      if (!p.IsAlive || !counts(p))
        continue;
      if (p.CurrentClass == TeamSide.XYZ_Solo)
        alive++;
      else if (p.CurrentClass == TeamSide.XYZ_Red)
        aliveRed++;
      else if (p.CurrentClass == TeamSide.XYZ_Blue)
        aliveBlue++;
    }
    return GlobalState.DefaultInput.IsModeEnabled() ? aliveBlue > 0 && aliveRed > 0 : alive > 1;
  }

  // Meteor survival: every player never killed gets the last-man-standing bonus.
  private void AddLastManStandingPoints()
  {
    foreach (NetworkPlayer p in Match.players.Values)
    {
      if (!Match.eliminatedIds.Contains(p.PlayerId) && p.IsAlive && p.CurrentClass != TeamSide.XYZ_Spectator && p.IsReady)
        p.BonusPoints += 100;
    }
  }

  private void ReceiveFire(byte index, NetworkPlayer player, NetIncomingMessage message)
  {
    float clientFireTime = (float) message.ReadTime(false);
    if (clientFireTime - NetTime.Now > 10)
    {
      ushort zero = new HalfSingle(0).PackedValue;
      player.newX1 = zero;
      player.newY1 = zero;
      player.newZ1 = zero;
      player.HasLoadout = true;
      PendingDisconnects.Add(message.SenderConnection);
      if (index == GlobalState.Mode)
        Match.BroadcastRoundLevel();
      player.IsBoosting = true;
      if (!Listing.IsPasswordProtected)
        AppState.LogInBackground("ServerClockSync", player.DisplayName + ": ClockSync delta=" + (clientFireTime - NetTime.Now));
      message.Position = message.LengthBits;
      return;
    }
    while (message.Position != message.LengthBits)
    {
      Vector3 position = new Vector3(message.ReadFloat(), message.ReadFloat(), message.ReadFloat());
      Vector3 direction = new Vector3(message.ReadFloat(), message.ReadFloat(), message.ReadFloat());
      byte projectileType;
      uint customId = 0;
      if (message.ReadBoolean())
      {
        customId = message.ReadUInt32();
        projectileType = 0xFF;
      }
      else
        projectileType = message.ReadByte();
      bool instantKill = message.ReadBoolean();
      ushort remoteIndex = message.ReadUInt16();
      float velocity = message.ReadFloat();
      float primeTime = message.ReadFloat();
      float fireTime = (float) message.ReadTime(false) - message.SenderConnection.AverageRoundtripTime / 2f;
      PhysicsState info = new PhysicsState { IsActive = instantKill, Yaw = velocity, Pitch = primeTime, Time = fireTime, Position = position, Velocity = direction, Id = index, SmallValue = projectileType, UseLarge = projectileType == 0xFF, LargeValue = customId, Tag = remoteIndex };
      wl.Add(info);
      if (projectileType == (byte) WeaponKind.C4)
      {
        if (!Match.playerChannels.ContainsKey(index))
          Match.playerChannels.Add(index, new Dictionary<ushort, PhysicsState>());
        if (!Match.playerChannels[index].ContainsKey(remoteIndex))
          Match.playerChannels[index].Add(remoteIndex, info);
      }
      MapInfo weapon = WeaponFor(info.UseLarge, customId, projectileType);
      int shots = weapon.Round.IsTimed ? 1 : weapon.Round.TeamCount;
      for (int i = 0; i < shots; i++)
        ProjectileSystem.SpawnProjectile(position, AppState.GetRingPosition(i, shots, direction), weapon, instantKill, velocity, primeTime, fireTime, player, remoteIndex);
    }
  }

  private void ReceiveAdminCommand(byte index, NetworkPlayer player, NetIncomingMessage message)
  {
    AdminCommands command = (AdminCommands) message.ReadByte();
    string name = message.ReadString().ToUpperInvariant();
    string hostName = player.DisplayName.ToUpperInvariant();
    switch (command)
    {
      case AdminCommands.XYZ_Ban:
        if (IsAdmin(hostName) && !IsAdmin(name))
        {
          if (!IsBanned(name))
            AppState.FlaggedNames.Add(name);
          SendChatMessage(byte.MaxValue, string.Format(GuncraftStrings.HasBeenBanned, name), false, message.SenderConnection);
        }
        goto case AdminCommands.XYZ_Kick;
      case AdminCommands.XYZ_Kick:
        if (IsAdmin(hostName) && !IsAdmin(name))
        {
          foreach (NetworkPlayer p in Match.players.Values)
          {
            if (p.DisplayName.ToUpperInvariant() == name)
              DisconnectPlayer(p.PlayerId);
          }
        }
        break;
      case AdminCommands.XYZ_Promote:
        if (IsAdmin(hostName) && !IsAdmin(name))
        {
          adminChanges.Add(new KeyValuePair<string, bool>(name, true));
          zn(byte.MaxValue, string.Format(GuncraftStrings.PromoteToAdmin, name), false);
        }
        break;
      case AdminCommands.XYZ_VoteKick:
      {
        if (IsAdmin(name))
          break;
        int total = 0;
        NetworkPlayer kicked = null;
        foreach (NetworkPlayer p in Match.players.Values)
        {
          if (p.IsAlive)
          {
            total += 1;
            if (p.DisplayName.ToUpperInvariant() == name)
              kicked = p;
          }
        }
        if (kicked == null)
          break;
        if (!yt.ContainsKey(name))
          yt.Add(name, new List<string>());
        if (!yt[name].Contains(hostName))
        {
          yt[name].Add(hostName);
          zn(byte.MaxValue, string.Format(GuncraftStrings.VotedToKick + " ({2}/{3})", hostName, name, yt[name].Count, (int) Math.Ceiling(total * 0.51f)), false);
        }
        if (yt[name].Count >= total * 0.51f)
          DisconnectPlayer(kicked.PlayerId);
        break;
      }
      case AdminCommands.XYZ_ListAdmins:
        SendChatMessage(byte.MaxValue, GuncraftStrings.Admins + ": " + string.Join(", ", AppState.ApprovedNames), false, message.SenderConnection);
        break;
      case AdminCommands.XYZ_ListBans:
        if (IsAdmin(hostName))
          SendChatMessage(byte.MaxValue, GuncraftStrings.Bans + ": " + string.Join(", ", AppState.FlaggedNames), false, message.SenderConnection);
        break;
      case AdminCommands.XYZ_Demote:
        if (IsAdmin(hostName) && AppState.ApprovedNames.Contains(name))
        {
          adminChanges.Add(new KeyValuePair<string, bool>(name, false));
          zn(byte.MaxValue, string.Format(GuncraftStrings.HasBeenDemoted, name), false);
        }
        break;
      case AdminCommands.XYZ_Unban:
        if (IsAdmin(hostName) && AppState.FlaggedNames.Contains(name))
        {
          AppState.FlaggedNames.Remove(name);
          zn(byte.MaxValue, string.Format(GuncraftStrings.HasBeenUnbanned, name), false);
        }
        break;
      case AdminCommands.XYZ_Status:
        SendPlayerDump(message.SenderConnection);
        break;
    }
  }
}
