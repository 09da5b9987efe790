/*
 * Handles a client joining the host. AddPlayer either reattaches a returning player whose IP
 * address and name both match an existing entry, or gives the sender a fresh or recycled byte id.
 * It then picks a team and sends the joiner the roster, the custom gun and skin lists, the session
 * settings, the class overrides and the map or chunk data, while announcing the joiner to every
 * connection. SyncJoiningPlayer takes an id already in roundManager.players and brings that player
 * into a running round with full state, other players' state in MTU-bounded batches, build data
 * and siege status. SendBuildData splits the queued builds into messages that fit the connection's
 * MTU.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;

internal sealed partial class GameHost2
{
	/// <summary>
	/// Returns the id given to the sender. When no slot can be found, the connection is dropped and
	/// 0 is returned with none of the later sends done.
	/// </summary>
	private byte AddPlayer(string name, bool isVisible, NetIncomingMessage msg)
	{
		byte playerId = 0;
		bool isReconnect = false;
		NetConnection connection = null;
		// A reconnect needs both the same remote IP address, compared as a string, and the same
		// name. Another player from the same address with a different name gets a new slot.
		if (roundManager.players.Count > 0)
		{
			foreach (byte key in roundManager.players.Keys)
			{
				if (msg.SenderConnection.RemoteEndPoint.Address.ToString() != roundManager.players[key].Connection.RemoteEndPoint.Address.ToString())
				{
					continue;
				}
				if (name == roundManager.players[key].Name)
				{
					isReconnect = true;
					playerId = key;
					break;
				}
			}
		}
		// When the dictionary is empty, the election runs before the first joiner has been added.
		if (GameState.CurrentStage == 255 || roundManager.players.Count == 0)
		{
			roundManager.ElectControllingPlayer();
		}
		Team team = Team.XYZ_Solo;
		// In these modes, anyone joining while the match is Playing can only watch. Outside
		// Playing, they fall through to the normal team choice.
		if ((GameState.Session.Mode == GameMode.LavaSurvival || GameState.Session.Mode == GameMode.Race || GameState.Session.IsRanked || GameState.Session.Mode == GameMode.HideAndACeek || GameState.Session.Mode == GameMode.MeteorSurvival) && roundManager.State == MatchPhase.Playing)
		{
			team = Team.XYZ_Spectator;
		}
		else if (GameState.Session.IsEnabledForMode())
		{
			// Only connected players are counted, so disconnected entries still in the dictionary
			// do not tilt the balance.
			int redCount = 0;
			int blueCount = 0;
			RemotePlayer firstPlayer = null;
			foreach (RemotePlayer value in roundManager.players.Values)
			{
				if (value.StillConnected)
				{
					if (firstPlayer == null && value.CurrentTeam != Team.XYZ_Spectator)
					{
						firstPlayer = value;
					}
					if (value.CurrentTeam == Team.XYZ_Red)
					{
						redCount++;
					}
					else if (value.CurrentTeam == Team.XYZ_Blue)
					{
						blueCount++;
					}
				}
			}
			// The joiner goes to the smaller team: with red 3 and blue 2 it gets Blue. On a 2–2
			// tie it takes the side opposite the first connected non-spectator found while
			// enumerating. With no such player it gets Blue.
			if (redCount != blueCount)
			{
				team = ((redCount > blueCount) ? Team.XYZ_Blue : Team.XYZ_Red);
			}
			else if (firstPlayer != null)
			{
				team = ((firstPlayer.CurrentTeam != Team.XYZ_Red) ? Team.XYZ_Red : Team.XYZ_Blue);
			}
			else
			{
				team = Team.XYZ_Blue;
			}
		}
		// Reconnect keeps the existing id and name, resets progression and sync flags, and swaps
		// in the new connection, so the old RemotePlayer object is reused.
		if (isReconnect)
		{
			AppendLog(string.Concat(roundManager.players[playerId].Connection.RemoteEndPoint.Address, ResourceStrings.ResolveString(474052159)));
			AppendLog(string.Concat(ResourceStrings.ResolveString(474051024), nextPlayerId));
			foreach (RemotePlayer value2 in roundManager.players.Values)
			{
				AppendLog(string.Concat(new object[] { value2.PlayerId, ResourceStrings.ResolveString(474048696), value2.Level, ResourceStrings.ResolveString(474083325), value2.Tier, ResourceStrings.ResolveString(474083325), value2.Rank }));
			}
			roundManager.players[playerId].ChooseInitialClass = false;
			roundManager.players[playerId].StillConnected = true;
			// The chained assignment sets Rank, Tier and Level all to 0.
			roundManager.players[playerId].Level = (roundManager.players[playerId].Tier = (roundManager.players[playerId].Rank = 0));
			roundManager.players[playerId].Connection = msg.SenderConnection;
			roundManager.players[playerId].IsAiming = false;
			roundManager.players[playerId].DataIsSyncd = false;
			roundManager.players[playerId].IsVisible = isVisible;
			roundManager.players[playerId].CurrentTeam = team;
			roundManager.players[playerId].PendingTeam = team;
			roundManager.players[playerId].Loadout = ((team != Team.XYZ_Spectator) ? LoadoutData.Default : LoadoutData.Spectator);
			roundManager.players[playerId].IsRespawning = false;
			roundManager.players[playerId].GunsSyncd = false;
			connection = msg.SenderConnection;
			SendIndexReply(playerId, msg);
		}
		else
		{
			RemotePlayer player = null;
			// Fresh ids are handed out one after another until nextPlayerId reaches
			// MaximumConnections. After that, a joiner only gets in by taking the slot of a
			// disconnected player, and only when more than one entry exists.
			if (nextPlayerId < networkConfig.MaximumConnections)
			{
				RemotePlayer newPlayer = new RemotePlayer(nextPlayerId, this);
				newPlayer.CurrentTeam = team;
				newPlayer.PendingTeam = team;
				newPlayer.Loadout = ((team != Team.XYZ_Spectator) ? LoadoutData.Default : LoadoutData.Spectator);
				newPlayer.Level = 0;
				newPlayer.Tier = 0;
				newPlayer.Rank = 0;
				newPlayer.Connection = msg.SenderConnection;
				newPlayer.Name = name;
				newPlayer.StillConnected = true;
				newPlayer.DataIsSyncd = false;
				newPlayer.IsVisible = isVisible;
				newPlayer.GunsSyncd = false;
				newPlayer.SpawnPointIndex = GameState.Session.StartingLives;
				player = newPlayer;
				playerId = nextPlayerId;
				roundManager.players.Add(playerId, player);
				nextPlayerId++;
			}
			else if (roundManager.players.Count > 1)
			{
				foreach (byte key2 in roundManager.players.Keys)
				{
					// The first disconnected entry found is replaced by a new object under the
					// same key. The loop breaks right after the write, so enumeration does not
					// continue over the changed dictionary.
					if (!roundManager.players[key2].StillConnected)
					{
						playerId = key2;
						RemotePlayer replacement = new RemotePlayer(playerId, this);
						replacement.CurrentTeam = team;
						replacement.PendingTeam = team;
						replacement.Loadout = ((team != Team.XYZ_Spectator) ? LoadoutData.Default : LoadoutData.Spectator);
						replacement.Level = 0;
						replacement.Tier = 0;
						replacement.Rank = 0;
						replacement.Connection = msg.SenderConnection;
						replacement.Name = name;
						replacement.StillConnected = true;
						replacement.DataIsSyncd = false;
						replacement.ChooseInitialClass = false;
						replacement.IsVisible = isVisible;
						replacement.GunsSyncd = false;
						player = replacement;
						roundManager.players[key2] = player;
						break;
					}
				}
			}
			// Neither a fresh id nor a free slot was found. The sender is disconnected with an
			// empty reason and playerId is still 0.
			if (player == null)
			{
				msg.SenderConnection.Disconnect(string.Empty);
				return playerId;
			}
			AppendLog(string.Concat(new object[] { player.Connection.RemoteUniqueIdentifier, ResourceStrings.ResolveString(474051060), player.Connection.RemoteEndPoint.Address, ResourceStrings.ResolveString(474052089) }));
			AppendLog(string.Concat(ResourceStrings.ResolveString(474051024), nextPlayerId));
			foreach (RemotePlayer value3 in roundManager.players.Values)
			{
				AppendLog(string.Concat(new object[] { value3.PlayerId, ResourceStrings.ResolveString(474048696), value3.Level, ResourceStrings.ResolveString(474083325), value3.Tier, ResourceStrings.ResolveString(474083325), value3.Rank }));
			}
			connection = player.Connection;
			SendIndexReply(playerId, msg);
		}
		// sentGunKeys and sentSkinKeys record, for each receiving player, which owners' lists have
		// gone to it. They are reset here so the loops below rebuild them for this id.
		if (sentGunKeys.ContainsKey(playerId))
		{
			sentGunKeys[playerId].Clear();
		}
		else
		{
			sentGunKeys.Add(playerId, new List<byte>());
		}
		if (sentSkinKeys.ContainsKey(playerId))
		{
			sentSkinKeys[playerId].Clear();
		}
		else
		{
			sentSkinKeys.Add(playerId, new List<byte>());
		}
		// The gun loop holds a lock on gunIdsByPlayer while reading it. The skin loop below reads
		// skinIdsByPlayer without one.
		lock (gunIdsByPlayer)
		{
			foreach (byte key3 in gunIdsByPlayer.Keys)
			{
				if (gunIdsByPlayer[key3].Count > 0)
				{
					// Layout is type byte, owner id, then every uint id with no count ahead of
					// them. It is broadcast to all connections, yet only the joiner's sent list
					// records the owner.
					NetOutgoingMessage gunListMessage = Server.CreateMessage();
					gunListMessage.Write((byte)MessageType.CustomGunList);
					gunListMessage.Write(key3);
					foreach (uint item in gunIdsByPlayer[key3])
					{
						gunListMessage.Write(item);
					}
					Broadcast(MessageType.CustomGunList, gunListMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
					sentGunKeys[playerId].Add(key3);
				}
			}
		}
		foreach (byte key4 in skinIdsByPlayer.Keys)
		{
			if (skinIdsByPlayer[key4].Count > 0)
			{
				NetOutgoingMessage skinListMessage = Server.CreateMessage();
				skinListMessage.Write((byte)MessageType.CustomSkinList);
				skinListMessage.Write(key4);
				foreach (uint item2 in skinIdsByPlayer[key4])
				{
					skinListMessage.Write(item2);
				}
				Broadcast(MessageType.CustomSkinList, skinListMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
				sentSkinKeys[playerId].Add(key4);
			}
		}
		// connection is the sender's connection in every path that reaches here. Both branches
		// above assign it.
		SendCustomSkins(connection);
		// Each other player's entry goes to the joiner only. The joiner's own entry is broadcast
		// to everyone so existing clients learn of it. Both messages share one layout, and the
		// fifth field is true when the player is no longer connected.
		foreach (byte key5 in roundManager.players.Keys)
		{
			if (key5 != playerId)
			{
				NetOutgoingMessage joinMessage = Server.CreateMessage();
				joinMessage.Write((byte)MessageType.Join);
				joinMessage.Write(key5);
				joinMessage.Write(roundManager.players[key5].Name);
				joinMessage.Write((byte)roundManager.players[key5].CurrentTeam);
				joinMessage.Write((byte)roundManager.players[key5].Loadout);
				joinMessage.Write(!roundManager.players[key5].StillConnected);
				joinMessage.Write(roundManager.players[key5].IsAiming);
				joinMessage.Write(roundManager.players[key5].IsPerkActive);
				joinMessage.Write(roundManager.players[key5].IsVisible);
				SendTo(MessageType.Join, joinMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
			else
			{
				NetOutgoingMessage ownJoinMessage = Server.CreateMessage();
				ownJoinMessage.Write((byte)MessageType.Join);
				ownJoinMessage.Write(key5);
				ownJoinMessage.Write(roundManager.players[key5].Name);
				ownJoinMessage.Write((byte)roundManager.players[key5].CurrentTeam);
				ownJoinMessage.Write((byte)roundManager.players[key5].Loadout);
				ownJoinMessage.Write(!roundManager.players[key5].StillConnected);
				ownJoinMessage.Write(roundManager.players[key5].IsAiming);
				ownJoinMessage.Write(roundManager.players[key5].IsPerkActive);
				ownJoinMessage.Write(roundManager.players[key5].IsVisible);
				Broadcast(MessageType.Join, ownJoinMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
			}
		}
		// Every player's IsSprinting, the joiner's included, is sent to the joiner alone.
		foreach (byte key6 in roundManager.players.Keys)
		{
			NetOutgoingMessage lockedMessage = Server.CreateMessage();
			lockedMessage.Write((byte)MessageType.Locked);
			lockedMessage.Write(key6);
			lockedMessage.Write(roundManager.players[key6].IsSprinting);
			SendTo(MessageType.Locked, lockedMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
		}
		foreach (byte key7 in roundManager.players.Keys)
		{
			// Only players still flagged ChooseInitialClass are sent. Reconnected and recycled
			// entries have the flag cleared, so they never appear here.
			if (roundManager.players[key7].ChooseInitialClass)
			{
				NetOutgoingMessage classMessage = Server.CreateMessage();
				classMessage.Write((byte)MessageType.ChooseInitialClass);
				classMessage.Write(roundManager.players[key7].PlayerId);
				classMessage.Write(roundManager.players[key7].HasCustomSkin);
				// The reader must branch on the HasCustomSkin flag to know whether CustomSkinId or
				// SkinId follows.
				if (roundManager.players[key7].HasCustomSkin)
				{
					classMessage.Write(roundManager.players[key7].CustomSkinId);
				}
				else
				{
					classMessage.Write(roundManager.players[key7].SkinId);
				}
				SendTo(MessageType.ChooseInitialClass, classMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
		}
		// The field order must match the client's reader exactly. The per-mode arrays are indexed
		// by (int)Mode, so each needs an entry for every mode value that can be active.
		if (GameState.Session != null)
		{
			NetOutgoingMessage settingsMessage = Server.CreateMessage();
			settingsMessage.Write((byte)MessageType.GameSettings);
			settingsMessage.Write((byte)GameState.Session.Mode);
			settingsMessage.Write(GameState.Session.MaxPlayers);
			settingsMessage.Write(GameState.Session.IsTimed);
			settingsMessage.Write(GameState.Session.TimeLimits[(int)GameState.Session.Mode]);
			settingsMessage.Write(GameState.Session.ScoreLimits[(int)GameState.Session.Mode]);
			settingsMessage.Write(GameState.Session.PrepTimeMinutes);
			settingsMessage.Write(GameState.Session.IsHidden[(int)GameState.Session.Mode]);
			settingsMessage.Write(GameState.Session.RandomizedTeams);
			settingsMessage.Write(GameState.Session.TeamModes[(int)GameState.Session.Mode]);
			settingsMessage.Write(GameState.Session.IsLimited[(int)GameState.Session.Mode]);
			settingsMessage.Write(GameState.Session.RespawnDelays[(int)GameState.Session.Mode]);
			settingsMessage.Write(GameState.Session.IsHideMode);
			settingsMessage.Write(GameState.Session.DestructionEnabled);
			settingsMessage.Write(GameState.Session.IsRanked);
			settingsMessage.Write(GameState.Session.AllowReload);
			settingsMessage.Write(GameState.Session.AllowCrouch);
			settingsMessage.Write(GameState.Session.AllowShoot);
			settingsMessage.Write(GameState.Session.AllowMelee);
			settingsMessage.Write(GameState.Session.AllowJump);
			settingsMessage.Write(GameState.Session.ShowNames);
			settingsMessage.Write(GameState.Session.AllowSprint);
			settingsMessage.Write(GameState.Session.BlockStrengthModifier);
			settingsMessage.Write(GameState.Session.GravityScale);
			settingsMessage.Write(GameState.Session.InvincibilityTime);
			settingsMessage.Write(GameState.Session.FriendlyFire);
			settingsMessage.Write(GameState.Session.StartingLives);
			settingsMessage.Write(GameState.Session.SpeedScale);
			settingsMessage.Write(GameState.Session.ShowHealth);
			settingsMessage.Write(GameState.Session.IsPaused);
			// Each of the three flags below picks which value follows it. For example, with
			// IsPaused true the Seed follows, and with it false the Rank follows as a single byte.
			if (GameState.Session.IsPaused)
			{
				settingsMessage.Write(GameState.Session.Seed);
			}
			else
			{
				settingsMessage.Write((byte)GameState.Session.Rank);
			}
			settingsMessage.Write(GameState.Session.HasSeed);
			if (GameState.Session.HasSeed)
			{
				settingsMessage.Write(GameState.Session.ElapsedTicks);
			}
			else
			{
				settingsMessage.Write((byte)GameState.Session.SecondaryRank);
			}
			settingsMessage.Write(GameState.Session.IsFinished);
			if (GameState.Session.IsFinished)
			{
				settingsMessage.Write(GameState.Session.Score);
			}
			else
			{
				settingsMessage.Write((byte)GameState.Session.Tier);
			}
			SendTo(MessageType.GameSettings, settingsMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
			// No count comes before the entries, so the reader has to consume entries until the
			// message ends. Each override needs at least two Grenades and three Equipment items,
			// or the indexing throws.
			NetOutgoingMessage overrideMessage = Server.CreateMessage();
			overrideMessage.Write((byte)MessageType.ClassOverride);
			foreach (ClassLoadout classOverride in GameState.Session.ClassOverrides)
			{
				overrideMessage.Write(classOverride.Name);
				overrideMessage.Write(classOverride.HasCustomWeapon);
				if (classOverride.HasCustomWeapon)
				{
					overrideMessage.Write(classOverride.CustomWeaponId);
				}
				else
				{
					overrideMessage.Write((byte)classOverride.PrimaryWeapon);
				}
				overrideMessage.Write((byte)classOverride.SecondaryWeapon);
				overrideMessage.Write((byte)classOverride.MeleeWeapon);
				overrideMessage.Write((byte)classOverride.Grenades[0]);
				overrideMessage.Write((byte)classOverride.Grenades[1]);
				overrideMessage.Write((byte)classOverride.Gear);
				overrideMessage.Write((byte)classOverride.PlayerClass);
				overrideMessage.Write(classOverride.HasCustomSkin);
				if (classOverride.HasCustomSkin)
				{
					overrideMessage.Write(classOverride.CustomSkinId);
				}
				else
				{
					overrideMessage.Write((byte)classOverride.Skin);
				}
				overrideMessage.Write((byte)classOverride.Equipment[0].ItemType);
				overrideMessage.Write((byte)classOverride.Equipment[1].ItemType);
				overrideMessage.Write((byte)classOverride.Equipment[2].ItemType);
			}
			SendTo(MessageType.ClassOverride, overrideMessage, connection, NetDeliveryMethod.ReliableOrdered, 3);
		}
		roundManager.SendAllPings();
		// A map message is sent only when there is something to describe. AllowWeapons wins over
		// Options, which wins over MapId and MapName.
		if (MapId != 0 || AllowWeapons || Options != ColorChoice.None)
		{
			NetOutgoingMessage mapMessage = Server.CreateMessage();
			if (AllowWeapons)
			{
				mapMessage = Server.CreateMessage();
				mapMessage.Write((byte)MessageType.EmptyMap);
				mapMessage.Write(MapWidth);
				mapMessage.Write(CurrentVersion);
				mapMessage.Write(HasPlayers);
				mapMessage.Write(AllowBuilds);
				mapMessage.Write(AllowVehicles);
				SendTo(MessageType.EmptyMap, mapMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
			else if (Options != ColorChoice.None)
			{
				mapMessage = Server.CreateMessage();
				mapMessage.Write((byte)68);
				mapMessage.Write((byte)Options);
				mapMessage.Write(MapWidth);
				mapMessage.Write(CurrentVersion);
				mapMessage.Write(HasPlayers);
				mapMessage.Write(optionIndex);
				SendTo(MessageType.EmptyMap, mapMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
			else
			{
				mapMessage = Server.CreateMessage();
				mapMessage.Write((byte)MessageType.Map);
				mapMessage.Write(MapId);
				mapMessage.Write(MapName);
				SendTo(MessageType.Map, mapMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
			}
		}
		// Outside the lobby, the joiner gets a DataSyncStart header that repeats the same
		// three-way choice, followed by the chunk data. In the lobby it gets SendMapInfo instead.
		// DataIsSyncd is cleared again because this id might not have come through either reset
		// above.
		if (roundManager.State != MatchPhase.Lobby)
		{
			roundManager.players[playerId].DataIsSyncd = false;
			NetOutgoingMessage syncMessage = Server.CreateMessage();
			syncMessage.Write((byte)MessageType.DataSyncStart);
			syncMessage.Write(AllowWeapons);
			syncMessage.Write((byte)Options);
			if (AllowWeapons)
			{
				syncMessage.Write(MapWidth);
				syncMessage.Write(CurrentVersion);
				syncMessage.Write(HasPlayers);
			}
			else if (Options != ColorChoice.None)
			{
				syncMessage.Write(MapWidth);
				syncMessage.Write(CurrentVersion);
				syncMessage.Write(HasPlayers);
				syncMessage.Write(optionIndex);
			}
			else
			{
				syncMessage.Write(MapId);
			}
			SendTo(MessageType.DataSyncStart, syncMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
			SendChunkData(connection);
		}
		else
		{
			SendMapInfo(msg.SenderConnection);
		}
		// The name is upper-cased before the lookup. On a match, SendAdminList is called.
		if (IsAdmin(name.ToUpperInvariant()))
		{
			SendAdminList();
		}
		// Ranks are refreshed only when Access.IsLocal is false.
		if (!Access.IsLocal)
		{
			UpdateRanks();
		}
		return playerId;
	}

	/// <summary>
	/// Brings playerId into a round in progress. The id must already be in roundManager.players, or
	/// the first line throws KeyNotFoundException.
	/// </summary>
	private void SyncJoiningPlayer(byte playerId)
	{
		roundManager.players[playerId].Respawn(0f);
		NetConnection connection = roundManager.players[playerId].Connection;
		Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474051070), connection));
		roundManager.Ticker.SendFullSync(connection);
		NetOutgoingMessage stateMessage = null;
		// Extended states of all other players are packed into shared PlayerState messages. Perks,
		// state and skin are sent as separate messages per player.
		foreach (byte key in roundManager.players.Keys)
		{
			if (key == playerId)
			{
				continue;
			}
			if (stateMessage == null)
			{
				stateMessage = Server.CreateMessage();
				stateMessage.Write((byte)MessageType.PlayerState);
			}
			roundManager.players[key].WriteExtendedState(stateMessage, true);
			roundManager.players[key].SendPerks(NetDeliveryMethod.ReliableOrdered, connection);
			roundManager.players[key].SendState(NetDeliveryMethod.ReliableSequenced, connection);
			roundManager.players[key].SendSkinChange(NetDeliveryMethod.ReliableSequenced, connection);
			// The batch is flushed once LengthBits exceeds the MTU setting less 16, and a new
			// message starts on the next player.
			if (stateMessage.LengthBits > connection.Peer.Configuration.MaximumTransmissionUnit - 16)
			{
				SendTo(MessageType.PlayerState, stateMessage, connection, NetDeliveryMethod.ReliableOrdered, 20);
				stateMessage = null;
			}
		}
		// The last partial batch is sent here. It stays null when the joiner is the only player.
		if (stateMessage != null)
		{
			SendTo(MessageType.PlayerState, stateMessage, connection, NetDeliveryMethod.ReliableOrdered, 20);
		}
		roundManager.SendScoreboard();
		roundManager.SendControllingPlayerIndex(connection);
		// The dictionary holds at least the joiner, so MoveNext succeeds. The match against the
		// first entry only writes log lines.
		Dictionary<byte, RemotePlayer>.Enumerator enumerator = roundManager.players.GetEnumerator();
		enumerator.MoveNext();
		byte firstPlayerId = enumerator.Current.Key;
		if (connection == roundManager.players[firstPlayerId].Connection || playerId == roundManager.players[firstPlayerId].PlayerId)
		{
			Log.BufferInfo(string.Concat(new object[] { ResourceStrings.ResolveString(474050976), playerId, ResourceStrings.ResolveString(474079204), connection }));
			Log.BufferInfo(string.Concat(new object[] { ResourceStrings.ResolveString(474050891), roundManager.players[firstPlayerId].PlayerId, ResourceStrings.ResolveString(474079204), roundManager.players[firstPlayerId].Connection }));
			Log.BufferInfo(ResourceStrings.ResolveString(474050921));
		}
		NetOutgoingMessage joinMessage = Server.CreateMessage();
		joinMessage.Write((byte)MessageType.JoinGameInProgress);
		joinMessage.Write(roundManager.GameId);
		SendTo(MessageType.JoinGameInProgress, joinMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
		SendBuildData(connection);
		// In siege mode, one status is sent for each point index from 0 up to each team's Points.
		if (GameState.Session.Mode == GameMode.SiegeMode)
		{
			for (int i = 0; i < roundManager.RedSiege.Points; i++)
			{
				SendTrebuchetStatus(Team.XYZ_Red, (byte)i, true, true, connection);
			}
			for (int j = 0; j < roundManager.BlueSiege.Points; j++)
			{
				SendTrebuchetStatus(Team.XYZ_Blue, (byte)j, true, true, connection);
			}
		}
		Log.BufferInfo(ResourceStrings.ResolveString(474050798));
		// Tick runs only after every message above has been queued for the joiner.
		roundManager.Tick();
	}

	/// <summary>
	/// Walks every build queue and packs its items into Build messages. A message keeps filling
	/// across queues and is flushed when near the MTU, with a final partial message sent at the
	/// end.
	/// </summary>
	private void SendBuildData(NetConnection connection)
	{
		NetOutgoingMessage buildMessage = null;
		foreach (uint key in buildQueues.Keys)
		{
			ListPoolHandle build = buildQueues[key];
			int offset = 0;
			while (offset < build.Items.Count)
			{
				// The type byte and the constant 1 header are written once per message, not once
				// per chunk.
				if (buildMessage == null)
				{
					buildMessage = Server.CreateMessage();
					buildMessage.Write((byte)MessageType.Build);
					buildMessage.Write((byte)1);
				}
				// Each chunk is capped at 255 items, the items left, and the room left divided by
				// 4. With an MTU of 1000, a 2-byte message and 600 items left, that is min(255,
				// 600, 991/4 = 247) = 247.
				byte blocksToWrite = (byte)Math.Min(Math.Min(255, build.Items.Count - offset), (connection.Peer.Configuration.MaximumTransmissionUnit - 7 - buildMessage.LengthBytes) / 4);
				buildMessage.Write(build.CellX);
				buildMessage.Write(build.CellY);
				buildMessage.Write(blocksToWrite);
				for (int i = 0; i < blocksToWrite; i++)
				{
					buildMessage.Write(build.Items[i + offset].Component1);
					buildMessage.Write(build.Items[i + offset].Component2);
					buildMessage.Write(build.Items[i + offset].Component4);
					buildMessage.Write(build.Items[i + offset].Component5);
				}
				// A queue longer than one chunk loops again from the new offset and writes another
				// CellX/CellY header for its next chunk.
				offset += blocksToWrite;
				// The message is sent once it passes MTU less 10 bytes, and the next chunk starts
				// a new one.
				if (buildMessage.LengthBytes > connection.Peer.Configuration.MaximumTransmissionUnit - 10)
				{
					SendTo(MessageType.Build, buildMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
					buildMessage = null;
				}
			}
		}
		if (buildMessage != null)
		{
			SendTo(MessageType.Build, buildMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
		}
	}

	/// <summary>
	/// Stamps the player's LastUpdateTime with NetTime.Now. An id missing from roundManager.players
	/// throws KeyNotFoundException.
	/// </summary>
	private void UpdateLastSeen(byte playerId)
	{
		roundManager.players[playerId].LastUpdateTime = NetTime.Now;
	}
}
