/*
 * Runs the match side of the network session: joining and leaving, the per-frame match update, two
 * file-transfer queues, background batch jobs and submitting end-of-game statistics. UpdateMatch
 * drives each frame by reading incoming messages, then advancing the transfer queues, then running
 * gameplay updates once the round is active. Downloads in Footprints are fed by ReceiveFileChunk,
 * and when the last one finishes ProcessFileQueues calls LeaveMatch. Uploads in IncomingFiles are
 * sent one chunk per frame. The chunk batch dictionaries are locked because background workers
 * read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using Lidgren.Network;
using Microsoft.Xna.Framework;

internal sealed partial class GameSession2
{
	/// <summary>
	/// Runs as a BackgroundWorker DoWork handler with the chunk id as argument. The id's list is
	/// taken and removed under the lock, so each batch is handled once. An unknown id is reported
	/// as success. The loop stops at the first failed download and reports failure, so
	/// IsClanSyncing is set only when every package succeeds.
	/// </summary>
	void ProcessUploadQueue(object sender, DoWorkEventArgs e)
	{
		var chunkId = (byte)e.Argument;
		GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084574) + chunkId);
		List<uint> packages;
		lock (pendingChunks)
		{
			if (!pendingChunks.ContainsKey(chunkId))
			{
				SendChunkStatus(chunkId, true);
				return;
			}
			packages = pendingChunks[chunkId];
			pendingChunks.Remove(chunkId);
		}
		for (var index = 0; index < packages.Count; index++)
		{
			if (!GameState2.DownloadSkinPackage(packages[index]))
			{
				SendChunkStatus(chunkId, false);
				return;
			}
		}
		SendChunkStatus(chunkId, true);
		GameSession.IsClanSyncing = true;
		GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084500) + chunkId);
	}

	/// <summary>
	/// Unlike the upload path, an unknown id returns without sending any status. Each map is loaded
	/// without a per-item failure check before IsFriendSyncing is set.
	/// </summary>
	void ProcessDownloadQueue(object sender, DoWorkEventArgs e)
	{
		var chunkId = (byte)e.Argument;
		GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084531) + chunkId);
		List<uint> maps;
		lock (loadedChunks)
		{
			if (!loadedChunks.ContainsKey(chunkId)) return;
			maps = loadedChunks[chunkId];
			loadedChunks.Remove(chunkId);
		}
		for (var index = 0; index < maps.Count; index++)
		{
			DownloadAndLoadMap(maps[index]);
		}
		GameSession.IsFriendSyncing = true;
		GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084458) + chunkId);
	}

	/// <summary>
	/// Message layout is type byte 63, local team id, chunk id, then the success flag, sent
	/// reliable-ordered on channel 7.
	/// </summary>
	void SendChunkStatus(byte chunkId, bool success)
	{
		var message = CreateOutgoingMessage();
		message.Write((byte)63);
		message.Write(GetLocalTeamId());
		message.Write(chunkId);
		message.Write(success);
		SendMessage(message, NetDeliveryMethod.ReliableOrdered, 7);
	}

	/// <summary>
	/// Layout is type byte 62 and the local team id, followed by the custom weapon id of each
	/// loadout that has one. No count is written before the ids.
	/// </summary>
	void SendReadyPlayers()
	{
		ClassLoadout loadout;
		var message = CreateOutgoingMessage();
		message.Write((byte)62);
		message.Write(GetLocalTeamId());
		foreach (var entry in GameSession.Profile.Loadouts)
		{
			if (!(loadout = entry).HasCustomWeapon) continue;
			message.Write(loadout.CustomWeaponId);
		}
		SendMessage(message, NetDeliveryMethod.ReliableOrdered, 7);
	}

	/// <summary>
	/// Same shape as SendReadyPlayers but with type byte 65, and it writes custom skin ids instead
	/// of weapon ids.
	/// </summary>
	void SendPlayerScores()
	{
		ClassLoadout loadout;
		var message = CreateOutgoingMessage();
		message.Write((byte)65);
		message.Write(GetLocalTeamId());
		foreach (var entry in GameSession.Profile.Loadouts)
		{
			if (!(loadout = entry).HasCustomSkin) continue;
			message.Write(loadout.CustomSkinId);
		}
		SendMessage(message, NetDeliveryMethod.ReliableOrdered, 7);
	}

	void JoinMatch()
	{
		IsJoining = true;
		// Wireframe is on for every mode except Spleef and Race.
		IsWireframe = GameState.Session.Mode != GameMode.Spleef && GameState.Session.Mode != GameMode.Race;
		ResetRound(true, false);
		AuthenticationService.QueueStatus(GuncraftDataService.UserInfo.GameStatus.InGame,
			new IPEndPoint(Config.Address, Config.Port) + ResourceStrings.ResolveString(474071252) + Config.ServerName);
	}

	/// <summary>
	/// Adds a player the first time its id is seen or refreshes an existing entry, then applies the
	/// flags that every call sets. A new id equal to the local team id reuses the local player
	/// object instead of creating one. Only remote players produce a feed message.
	/// </summary>
	void AddPlayerEntry(byte playerId, string name, byte teamId, byte teamIndex, bool eliminated, bool paused, bool invulnerable, bool flag)
	{
		if (!Players.ContainsKey(playerId))
		{
			PlayerCharacter player;
			if (playerId == GetLocalTeamId())
			{
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474085319) + playerId + ResourceStrings.ResolveString(474075632) + name + ResourceStrings.ResolveString(474084407));
				player = GetLocalPlayer();
				player.Team = (Team)teamId;
				player.TeamIndex = (LoadoutData)teamIndex;
				player.PlayerId = playerId;
			}
			else
			{
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084370) + playerId + ResourceStrings.ResolveString(474075632) + name + ResourceStrings.ResolveString(474084407));
				player = new PlayerCharacter(playerId, new ClassDescriptor(name), (Team)teamId) {TeamIndex = (LoadoutData)teamIndex};
				GameContext.Session.GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.ceg(), name), (Team)teamId, null);
			}
			Players.Add(playerId, player);
			player.Spawn();
		}
		else
		{
			Players[playerId].Profile.Name = name;
			Players[playerId].Team = (Team)teamId;
			Players[playerId].ResetRoundCounters();
			Players[playerId].ResetState();
			Players[playerId].ejh = false;
		}
		Players[playerId].IsEliminated = eliminated;
		Players[playerId].IsPaused = paused;
		Players[playerId].IsInvulnerable = invulnerable;
		Players[playerId].emk = flag;
		Players[playerId].emq = 0;
		// Set to four times the chunk width on every add or refresh.
		Players[playerId].enj = Chunk.ChunkSize.X * 4;
		// Clan tags are fetched only for names not already cached, and never in local games.
		if (!GameSession.HasCachedClanTag(Players[playerId].Profile.Name) && !Config.IsLocal)
		{
			var names = new string[1];
			names[0] = Players[playerId].Profile.Name;
			GameSession.LoadPlayerClanTags(names);
		}
		// This can only set IsActive to true; it never clears it.
		if (GameState.IsPaused) IsActive = GameState.IsPaused;
	}

	string GetPlayerName(byte playerId)
	{
		// Local games return the raw profile name, and other games format it through GameSession.
		var name = Players[playerId].Profile.Name;
		if (!Config.IsLocal) name = GameSession.FormatPlayerName(Players[playerId].Profile.Name, true);
		return name;
	}

	const int MaxStallFrames = 6;

	/// <summary>
	/// Counts consecutive frames where the time gap exceeds 2.0, for example previous 10 and
	/// current 12.5. A non-positive previous value or a shorter gap resets the count. Logging
	/// starts on the seventh consecutive stall and repeats on each stall after it.
	/// </summary>
	void CheckFrameStall(float previous, float current)
	{
		if (previous > 0 && current - previous > 2.0)
		{
			frameCounter++;
			if (frameCounter > MaxStallFrames)
			{
				GameState2.LogInBackground(ResourceStrings.ResolveString(474085338), ResourceStrings.ResolveString(474085354) + (current - previous));
			}
		}
		else
		{
			frameCounter = 0;
		}
	}

	void ReceiveFileChunk(NetIncomingMessage message)
	{
		// With no download queued, the rest of the payload is read and dropped.
		if (Footprints.Count == 0)
		{
			message.ReadBytes(message.LengthBytes - message.PositionInBytes);
			return;
		}
		// A zero Stamp means the header has not been read yet. The first message carries the total
		// byte count as a UInt64, and the file is created in a temp subfolder, named after the
		// entry's Id.
		if (Footprints[0].Stamp == 0)
		{
			Footprints[0].Stamp = message.ReadUInt64();
			logFile = new FileStream(Path.Combine(
					Path.Combine(GameState2.GetTempDirectory(), ResourceStrings.ResolveString(474085249)),
					Footprints[0].Id + ResourceStrings.ResolveString(474085268)),
				FileMode.Create, FileAccess.Write
			);
			GameContext.GetGame().AddLogMessage(ResourceStrings2.csi());
		}
		else
		{
			var length = message.LengthBytes - message.PositionInBytes;
			var data = message.ReadBytes(length);
			// Stamp counts down the remaining bytes, so with 1000 left a 400-byte chunk leaves
			// 600. Reaching zero marks the entry Completed, releases the stream and initializes
			// content.
			Footprints[0].Stamp -= (ulong)length;
			logFile.Write(data, 0, data.Length);
			if (Footprints[0].Stamp == 0)
			{
				Footprints[0].Link = JoinState.Completed;
				logFile.Close();
				logFile.Dispose();
				logFile = null;
				GameState2.InitializeContent();
			}
		}
	}

	/// <summary>
	/// Sends type byte 33 with the local team id on channel 15. Only non-host sessions then reload
	/// the world with the current death, chat, respawn, loadout and server values.
	/// </summary>
	void LeaveMatch()
	{
		var message = GameContext.Session.CreateOutgoingMessage();
		message.Write((byte)33);
		message.Write(GetLocalTeamId());
		GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 15);
		GameContext.GetGame().AddLogMessage(ResourceStrings2.cix());

		if (!Config.IsHost)
		{
			if (!IsDead && Loadout == default(ColorChoice))
			{
				GameState2.Log.BufferInfo(LocalPlayerName + ResourceStrings.ResolveString(474071193) + ServerIndex + ResourceStrings.ResolveString(474085273) + (GameState2.ModPackages.Find(ServerIndex) != null));
			}
			WorldManager.LoadWorld(IsDead, IsChatOpen, HasPendingRespawn, Loadout, ServerIndex);
		}
	}

	internal void SubmitStatistics(float elapsed, byte winnerId)
	{
		// Skipped in local games and when GameId is already -1. GameId is reset to -1 after the
		// worker starts, so a game's statistics are queued once.
		if (!Config.IsLocal && GameContext.Session.GameId != -1L)
		{
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474085297));
			var statistics = GetLocalPlayer().GetStatistics();
			statistics.game_id = GameContext.Session.GameId;
			// Play time comes from FrameTimer, in minutes.
			statistics.time_played = (float)FrameTimer.Elapsed.TotalMinutes;
			statistics.game_type = (byte)GameState.Session.Mode;
			if (GameState.Session.Mode == GameMode.Onslaught)
			{
				statistics.onslaught_players = CountLivingPlayers();
			}
			// Wins is set to 1 only when the winner id matches the local team id.
			if (winnerId == GetLocalTeamId())
			{
				statistics.wins = 1;
			}
			// Siege sections are taken from the slot matching the local team. Players on any other
			// team get none.
			if (GameState.Session.Mode == GameMode.SiegeMode && Aim != null)
			{
				if (GetLocalPlayer().Team == Team.XYZ_Red)
				{
					statistics.siege_sections = Aim.RedSlot;
				}
				else if (GetLocalPlayer().Team == Team.XYZ_Blue)
				{
					statistics.siege_sections = Aim.BlueSlot;
				}
			}
			var worker = new BackgroundWorker();
			worker.DoWork += SubmitGameStatsAsync;
			worker.WorkerSupportsCancellation = false;
			worker.WorkerReportsProgress = false;
			worker.RunWorkerAsync(statistics);
			GameContext.Session.GameId = -1L;
		}
	}

	/// <summary>
	/// The stats client is disposed after use. Every exception is swallowed, so a failed submission
	/// leaves no trace here.
	/// </summary>
	void SubmitGameStatsAsync(object sender, DoWorkEventArgs e)
	{
		try
		{
			using (var client = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath()))
			{
				client.SubmitGameStats(GameState2.ClientId, (GuncraftDataService.GameStatistics)e.Argument);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Counts MatchSecondsLeft down one whole second at a time, and only while IsPaused is true.
	/// The accumulator resets to zero rather than subtracting 1000, so for example 1016 ms drops
	/// the extra 16 ms.
	/// </summary>
	internal void UpdateSecondTimer(GameTime gameTime)
	{
		if (IsPaused && MatchSecondsLeft > 0f)
		{
			elapsedMilliseconds += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if (elapsedMilliseconds >= 1000f)
			{
				MatchSecondsLeft--;
				elapsedMilliseconds = 0f;
			}
		}
	}

	/// <summary>
	/// Same whole-second countdown as UpdateSecondTimer, applied to RespawnTimer with ResetTimer as
	/// the accumulator, and it runs regardless of pause.
	/// </summary>
	internal void UpdateDelayTimer(GameTime gameTime)
	{
		if (RespawnTimer > 0f)
		{
			ResetTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if (ResetTimer >= 1000f)
			{
				RespawnTimer--;
				ResetTimer = 0f;
			}
		}
	}

	internal void UpdateMatch(GameTime gameTime, Screen screen)
	{
		// Input is handled only when the match and the game window are active and neither the
		// cursor nor chat is open.
		if (IsActive && GameContext.GetGame().IsActive && !GetLocalPlayer().IsCursorOpen && !GetLocalPlayer().IsChatOpen)
		{
			HandleInput(screen.GetScreenManager());
		}
		if (!IsCollisionEnabled && IsActive)
		{
			SpawnPendingPlayers();
		}
		// While not discovering, every 5000 ms the game state is advanced. The host then connects
		// directly and a client sends peer discovery to the configured endpoint.
		if (!IsDiscovering)
		{
			discoveryTimer += gameTime.ElapsedGameTime.TotalMilliseconds;
			if (discoveryTimer >= 5000d)
			{
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474085231));
				SetGameState(GetGameState() + 1);
				discoveryTimer = 0d;
				if (Config.IsHost)
				{
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474085142));
					ConnectToServer(new IPEndPoint(Config.Address, Config.Port));
				}
				else
				{
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474085164) + GetGameState());
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080538));
					Client.DiscoverKnownPeer(new IPEndPoint(Config.Address, Config.Port));
				}
			}
		}
		ProcessIncomingMessages(gameTime);
		ProcessFileQueues();
		// One-time transition into the active match: it resets the chat or sound panel layout and
		// sets RoundStarted and IsActive, so this block does not run again.
		if (IsJoining && !IsActive)
		{
			if (GameContext.SoundPlayer != null)
			{
				GameContext.SoundPlayer.SetOpen(false);
				GameContext.SoundPlayer.CanSend = true;
				GameContext.SoundPlayer.Position = new Vector2(10f, 10f);
				GameContext.SoundPlayer.InputPosition = new Vector2(10f, GameContext.SoundPlayer.GetSize().Y);
				GameContext.SoundPlayer.InputWidth = GameContext.SoundPlayer.GetSize().X;
				GameContext.SoundPlayer.SetSize(new Vector2(426f, 235f));
				GameContext.SoundPlayer.IsFading = true;
				GameContext.SoundPlayer.ResetScroll();
			}
			if (GetLocalPlayer() != null)
			{
				GetLocalPlayer().IsCursorOpen = false;
			}
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474085085));
			RoundStarted = true;
			IsActive = true;
		}
		if (IsActive)
		{
			if (InvulnerableTimer > 0f)
			{
				InvulnerableTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			// CameraSpeed counts down in seconds. When it reaches zero the loading screen is
			// turned off, and the gated updates below start running.
			if (CameraSpeed > 0f)
			{
				CameraSpeed -= (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (CameraSpeed <= 0f)
				{
					GameContext.GetGame().SetLoading(false);
				}
			}
			if (GameState.Session.Mode == GameMode.LavaSurvival && !IsCollisionEnabled)
			{
				if (!Config.IsHost)
				{
					// The fraction of match time elapsed goes to ComputeFalloff. For a 10-minute
					// match with 150 s left, that is (600 − 150) / 600 = 0.75. The host keeps its
					// existing Volume.
					GameState.Volume = GameState2.ComputeFalloff((GetCurrentMatch().DurationMinutes * 60 - GetCurrentMatch().TimeRemaining) / (GetCurrentMatch().DurationMinutes * 60));
				}
				GetLocalPlayer().Batcher.PlayHitWallSound(new Vector3(GetLocalPlayer().Position.X, GameState.Volume, GetLocalPlayer().GetPosition().Z));
			}
			if (GameState.Session.Mode == GameMode.SiegeMode && !IsPaused && Aim != null && GameState.CurrentStage == GetLocalTeamId())
			{
				Aim.UpdateOccupancy();
			}
			// Rebuilt every frame from all players and all units.
			Projectiles.Clear();
			foreach (PlayerCharacter player in GameContext.Session.Players.Values)
			{
				Projectiles.Add(player);
			}
			foreach (Unit unit in GameContext.Session.Camera2.Values)
			{
				Projectiles.Add(unit);
			}
			if (CameraSpeed <= 0f)
			{
				if (RoundStarted)
				{
					foreach (var player in Players.Values)
					{
						player.UpdateSpatialIndex(gameTime);
					}
					Camera2.UpdateAndReportActive(gameTime);
				}
				// Clients advance projectiles, while the host only clears shot history.
				if (!Config.IsHost)
				{
					ProjectileManager.UpdateProjectiles(gameTime);
				}
				else
				{
					ProjectileManager.ClearShotHistory();
				}
				GetBootstrapper().Update(gameTime);
				Effects.Update(gameTime);
				GetRadar().Update(gameTime);
				GetCurrentMatch().UpdateTimers(gameTime);
				WeaponSelector.UpdateCooldowns(gameTime);
			}
			UpdateTimers(gameTime);
			WorldManager.FlushNetworkBlocks();
			GetLocalPlayer().GetWeapons().SendQueuedShots();
			Camera2.SendQueuedChanges();
			UpdateDelayTimer(gameTime);
			UpdateSecondTimer(gameTime);
			Hud.Update(gameTime);
			// Switches audio to ambient when the camera is in water and back to the map track when
			// it leaves. The return only skips the reverse check.
			if (GameContext.Network.IsTrackPlaying() && WorldManager.GetBlockAt(Camera.GetPosition()).Type == WeldaVo.Guncraft.model.BlockType.XYZ_Water)
			{
				GameContext.Network.PlayAmbient();
				return;
			}
			if (GameContext.Network.IsAmbientPlaying() && WorldManager.GetBlockAt(Camera.GetPosition()).Type != WeldaVo.Guncraft.model.BlockType.XYZ_Water)
			{
				GameContext.Network.PlayTrack(WorldManager.CurrentMap);
			}
		}
	}

	void ProcessFileQueues()
	{
		// Only the head of each queue is handled per frame. A Pending download is requested, a
		// Transferring one waits for ReceiveFileChunk, and a Completed one is removed. Finishing
		// the last download calls LeaveMatch and skips the upload queue for that frame.
		if (Footprints.Count > 0)
		{
			switch (Footprints[0].Link)
			{
				case JoinState.Pending:
					RequestMapDownload();
					break;
				case JoinState.Completed:
					Footprints.RemoveAt(0);
					if (Footprints.Count == 0)
					{
						LeaveMatch();
						return;
					}
					break;
			}
		}
		if (IncomingFiles.Count > 0)
		{
			switch (IncomingFiles[0].Link)
			{
				case JoinState.Completed:
					IncomingFiles.RemoveAt(0);
					return;
				// Sends one chunk per frame until SendNextChunk returns true. The entry is then
				// marked Completed and removed on a later frame.
				case JoinState.Transferring:
					if (activeMapFile.SendNextChunk(GameContext.Session.GetLocalTeamId()))
					{
						IncomingFiles[0].Link = JoinState.Completed;
						GameContext.GetGame().AddLogMessage(ResourceStrings2.cbp());
					}
					return;
				// Opens a sender over the server connection for the mod package's file. The first
				// chunk goes out on the next frame.
				case JoinState.Pending:
					AssetBase asset = GameState2.ModPackages.Find(IncomingFiles[0].Id);
					activeMapFile = new FileTransferSender(Client.ServerConnection, asset.FilePath);
					GameContext.GetGame().AddLogMessage(string.Format(ResourceStrings2.ResourceText070(), Path.GetFileNameWithoutExtension(asset.FilePath)));
					IncomingFiles[0].Link = JoinState.Transferring;
					break;
			}
		}
	}

	void RequestMapDownload()
	{
		// The entry is marked Transferring before sending, so the next frame does not request it
		// again. The message is type byte 35, team id and file id on channel 10.
		Footprints[0].Link = JoinState.Transferring;
		var message = GameContext.Session.CreateOutgoingMessage();
		message.Write((byte)35);
		message.Write(GetLocalTeamId());
		message.Write(Footprints[0].Id);
		GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 10);
	}

	internal void ResetMatch()
	{
		IsActive = false;
		IsChatVisible = true;
		RoundStarted = false;
		IsJoining = false;
		IsCollisionEnabled = false;
		EnableBlur = false;
		IsFrozen = false;
		// Set from prep time in seconds, so 2 prep minutes gives 120.
		Friction = GameState.Session.PrepTimeMinutes * 60;
		MatchSecondsLeft = 10f;
		elapsedMilliseconds = 0f;
		foreach (var player in Players.Values)
		{
			player.ResetRoundCounters();
			player.IsEliminated = false;
			player.ejh = false;
		}
		IsPaused = false;
		AreSpawnsLoaded = false;
		ProjectileManager.ResetProjectiles();
		ProjectileManager.ClearShotHistory();
		IsPlayingIntro = false;
		Camera2.ClearQueue();
		// Race mode always turns hide mode on at reset.
		if (GameState.Session.Mode == GameMode.Race) GameState.Session.IsHideMode = true;
	}
}
