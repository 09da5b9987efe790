using System;
using System.Collections.Generic;
using Lidgren.Network;

internal sealed partial class GameHost2
{
	private byte AddPlayer(string name, bool isVisible, NetIncomingMessage msg)
	{
		byte playerId = 0;
		bool isReconnect = false;
		NetConnection connection = null;
		if (dns.players.Count > 0)
		{
			foreach (byte key in dns.players.Keys)
			{
				if (msg.SenderConnection.RemoteEndPoint.Address.ToString() != dns.players[key].Connection.RemoteEndPoint.Address.ToString())
				{
					continue;
				}
				if (name == dns.players[key].Name)
				{
					isReconnect = true;
					playerId = key;
					break;
				}
			}
		}
		if (GameState.CurrentStage == 255 || dns.players.Count == 0)
		{
			dns.ElectControllingPlayer();
		}
		Team team = Team.XYZ_Solo;
		if ((GameState.Session.currentGameMode == GameMode.LavaSurvival || GameState.Session.currentGameMode == GameMode.Race || GameState.Session.canRespawn || GameState.Session.currentGameMode == GameMode.HideAndACeek || GameState.Session.currentGameMode == GameMode.MeteorSurvival) && dns.State == MatchPhase.Playing)
		{
			team = Team.XYZ_Spectator;
		}
		else if (GameState.Session.IsTeamMode())
		{
			int redCount = 0;
			int blueCount = 0;
			RemotePlayer firstPlayer = null;
			foreach (RemotePlayer value in dns.players.Values)
			{
				if (value.IsBot)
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
		if (isReconnect)
		{
			AppendLog(string.Concat(dns.players[playerId].Connection.RemoteEndPoint.Address, ResourceStrings.ResolveString(474052159)));
			AppendLog(string.Concat(ResourceStrings.ResolveString(474051024), lastMessageKind));
			foreach (RemotePlayer value2 in dns.players.Values)
			{
				AppendLog(string.Concat(new object[] { value2.PlayerId, ResourceStrings.ResolveString(474048696), value2.Level, ResourceStrings.ResolveString(474083325), value2.Tier, ResourceStrings.ResolveString(474083325), value2.Rank }));
			}
			dns.players[playerId].IsSpectator = false;
			dns.players[playerId].IsBot = true;
			dns.players[playerId].Level = (dns.players[playerId].Tier = (dns.players[playerId].Rank = 0));
			dns.players[playerId].Connection = msg.SenderConnection;
			dns.players[playerId].IsAiming = false;
			dns.players[playerId].IsDown = false;
			dns.players[playerId].IsVisible = isVisible;
			dns.players[playerId].CurrentTeam = team;
			dns.players[playerId].PendingTeam = team;
			dns.players[playerId].Loadout = ((team != Team.XYZ_Spectator) ? LoadoutData.Default : LoadoutData.Spectator);
			dns.players[playerId].IsRespawning = false;
			dns.players[playerId].IsHidden = false;
			connection = msg.SenderConnection;
			SendIndexReply(playerId, msg);
		}
		else
		{
			RemotePlayer player = null;
			if (lastMessageKind < networkConfig.MaximumConnections)
			{
				RemotePlayer newPlayer = new RemotePlayer(lastMessageKind, this);
				newPlayer.CurrentTeam = team;
				newPlayer.PendingTeam = team;
				newPlayer.Loadout = ((team != Team.XYZ_Spectator) ? LoadoutData.Default : LoadoutData.Spectator);
				newPlayer.Level = 0;
				newPlayer.Tier = 0;
				newPlayer.Rank = 0;
				newPlayer.Connection = msg.SenderConnection;
				newPlayer.Name = name;
				newPlayer.IsBot = true;
				newPlayer.IsDown = false;
				newPlayer.IsVisible = isVisible;
				newPlayer.IsHidden = false;
				newPlayer.SpawnPointIndex = GameState.Session.defaultSpawnPoint;
				player = newPlayer;
				playerId = lastMessageKind;
				dns.players.Add(playerId, player);
			}
			else if (dns.players.Count > 1)
			{
				foreach (byte key2 in dns.players.Keys)
				{
					if (!dns.players[key2].IsBot)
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
						replacement.IsBot = true;
						replacement.IsDown = false;
						replacement.IsSpectator = false;
						replacement.IsVisible = isVisible;
						replacement.IsHidden = false;
						player = replacement;
						dns.players[key2] = player;
						break;
					}
				}
			}
			AppendLog(string.Concat(new object[] { player.Connection.RemoteUniqueIdentifier, ResourceStrings.ResolveString(474051060), player.Connection.RemoteEndPoint.Address, ResourceStrings.ResolveString(474052089) }));
			AppendLog(string.Concat(ResourceStrings.ResolveString(474051024), lastMessageKind));
			foreach (RemotePlayer value3 in dns.players.Values)
			{
				AppendLog(string.Concat(new object[] { value3.PlayerId, ResourceStrings.ResolveString(474048696), value3.Level, ResourceStrings.ResolveString(474083325), value3.Tier, ResourceStrings.ResolveString(474083325), value3.Rank }));
			}
			connection = player.Connection;
			SendIndexReply(playerId, msg);
		}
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
		lock (gunIdsByPlayer)
		{
			foreach (byte key3 in gunIdsByPlayer.Keys)
			{
				if (gunIdsByPlayer[key3].Count > 0)
				{
					NetOutgoingMessage gunListMessage = Server.CreateMessage();
					gunListMessage.Write((byte)62);
					gunListMessage.Write(key3);
					foreach (uint item in gunIdsByPlayer[key3])
					{
						gunListMessage.Write(item);
					}
					Broadcast(MessageType.XYZ_CustomGunList, gunListMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
					sentGunKeys[playerId].Add(key3);
				}
			}
		}
		foreach (byte key4 in skinIdsByPlayer.Keys)
		{
			if (skinIdsByPlayer[key4].Count > 0)
			{
				NetOutgoingMessage skinListMessage = Server.CreateMessage();
				skinListMessage.Write((byte)65);
				skinListMessage.Write(key4);
				foreach (uint item2 in skinIdsByPlayer[key4])
				{
					skinListMessage.Write(item2);
				}
				Broadcast(MessageType.XYZ_CustomSkinList, skinListMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
				sentSkinKeys[playerId].Add(key4);
			}
		}
		SendCustomSkins(connection);
		foreach (byte key5 in dns.players.Keys)
		{
			if (key5 != playerId)
			{
				NetOutgoingMessage joinMessage = Server.CreateMessage();
				joinMessage.Write((byte)13);
				joinMessage.Write(key5);
				joinMessage.Write(dns.players[key5].Name);
				joinMessage.Write((byte)dns.players[key5].CurrentTeam);
				joinMessage.Write((byte)dns.players[key5].Loadout);
				joinMessage.Write(!dns.players[key5].IsBot);
				joinMessage.Write(dns.players[key5].IsAiming);
				joinMessage.Write(dns.players[key5].IsPerkActive);
				joinMessage.Write(dns.players[key5].IsVisible);
				SendTo(MessageType.XYZ_Join, joinMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
			else
			{
				NetOutgoingMessage ownJoinMessage = Server.CreateMessage();
				ownJoinMessage.Write((byte)13);
				ownJoinMessage.Write(key5);
				ownJoinMessage.Write(dns.players[key5].Name);
				ownJoinMessage.Write((byte)dns.players[key5].CurrentTeam);
				ownJoinMessage.Write((byte)dns.players[key5].Loadout);
				ownJoinMessage.Write(!dns.players[key5].IsBot);
				ownJoinMessage.Write(dns.players[key5].IsAiming);
				ownJoinMessage.Write(dns.players[key5].IsPerkActive);
				ownJoinMessage.Write(dns.players[key5].IsVisible);
				Broadcast(MessageType.XYZ_Join, ownJoinMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
			}
		}
		foreach (byte key6 in dns.players.Keys)
		{
			NetOutgoingMessage lockedMessage = Server.CreateMessage();
			lockedMessage.Write((byte)29);
			lockedMessage.Write(key6);
			lockedMessage.Write(dns.players[key6].IsSprinting);
			SendTo(MessageType.XYZ_Locked, lockedMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
		}
		foreach (byte key7 in dns.players.Keys)
		{
			if (dns.players[key7].IsSpectator)
			{
				NetOutgoingMessage classMessage = Server.CreateMessage();
				classMessage.Write((byte)22);
				classMessage.Write(dns.players[key7].PlayerId);
				classMessage.Write(dns.players[key7].HasCustomSkin);
				if (dns.players[key7].HasCustomSkin)
				{
					classMessage.Write(dns.players[key7].CustomSkinId);
				}
				else
				{
					classMessage.Write(dns.players[key7].SkinId);
				}
				SendTo(MessageType.XYZ_ChooseInitialClass, classMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
		}
		if (GameState.Session != null)
		{
			NetOutgoingMessage settingsMessage = Server.CreateMessage();
			settingsMessage.Write((byte)6);
			settingsMessage.Write((byte)GameState.Session.currentGameMode);
			settingsMessage.Write(GameState.Session.maxTileSetY);
			settingsMessage.Write(GameState.Session.defaultTileSetY);
			settingsMessage.Write(GameState.Session.WaterCounts[(int)GameState.Session.currentGameMode]);
			settingsMessage.Write(GameState.Session.TotalBlueBlockBuffS[(int)GameState.Session.currentGameMode]);
			settingsMessage.Write(GameState.Session.fog);
			settingsMessage.Write(GameState.Session.TotalRedBlockBuffS[(int)GameState.Session.currentGameMode]);
			settingsMessage.Write(GameState.Session.daytimeLength);
			settingsMessage.Write(GameState.Session.TotalGreenBlockBuffS[(int)GameState.Session.currentGameMode]);
			settingsMessage.Write(GameState.Session.BlueSecondaryCounts[(int)GameState.Session.currentGameMode]);
			settingsMessage.Write(GameState.Session.RedSecondaryCounts[(int)GameState.Session.currentGameMode]);
			settingsMessage.Write(GameState.Session.numGreenInitialBlocks);
			settingsMessage.Write(GameState.Session.numBlueInitialBlocks);
			settingsMessage.Write(GameState.Session.canRespawn);
			settingsMessage.Write(GameState.Session.eNoStomp);
			settingsMessage.Write(GameState.Session.rMACases);
			settingsMessage.Write(GameState.Session.startDaylight);
			settingsMessage.Write(GameState.Session.aTF);
			settingsMessage.Write(GameState.Session.damageFactor);
			settingsMessage.Write(GameState.Session.startDaylightTime);
			settingsMessage.Write(GameState.Session.moonSizeMultiplier);
			settingsMessage.Write(GameState.Session.spectatorModeAllowed);
			settingsMessage.Write(GameState.Session.buildingAllowed);
			settingsMessage.Write(GameState.Session.canZoom);
			settingsMessage.Write(GameState.Session.hasStamina);
			settingsMessage.Write(GameState.Session.defaultSpawnPoint);
			settingsMessage.Write(GameState.Session.spawnTimer);
			settingsMessage.Write(GameState.Session.hasDefaultKit);
			settingsMessage.Write(GameState.Session.userDefinedName);
			if (GameState.Session.userDefinedName)
			{
				settingsMessage.Write(GameState.Session.userDefinedRedName);
			}
			else
			{
				settingsMessage.Write((byte)GameState.Session.userDefinedRedUnit);
			}
			settingsMessage.Write(GameState.Session.userDefinedBlue);
			if (GameState.Session.userDefinedBlue)
			{
				settingsMessage.Write(GameState.Session.userDefinedBlueName);
			}
			else
			{
				settingsMessage.Write((byte)GameState.Session.userDefinedBlueUnit);
			}
			settingsMessage.Write(GameState.Session.userDefinedMap);
			if (GameState.Session.userDefinedMap)
			{
				settingsMessage.Write(GameState.Session.mapId);
			}
			else
			{
				settingsMessage.Write((byte)GameState.Session.predefinedMap);
			}
			SendTo(MessageType.XYZ_GameSettings, settingsMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
			NetOutgoingMessage overrideMessage = Server.CreateMessage();
			overrideMessage.Write((byte)70);
			foreach (ClassLoadout classOverride in GameState.Session.classOverrides)
			{
				overrideMessage.Write(classOverride.uniqueId);
				overrideMessage.Write(classOverride.usesDisplayName);
				if (classOverride.usesDisplayName)
				{
					overrideMessage.Write(classOverride.displayNameId);
				}
				else
				{
					overrideMessage.Write((byte)classOverride.displayName);
				}
				overrideMessage.Write((byte)classOverride.originalClassType);
				overrideMessage.Write((byte)classOverride.texture);
				overrideMessage.Write((byte)classOverride.skinColors[0]);
				overrideMessage.Write((byte)classOverride.skinColors[1]);
				overrideMessage.Write((byte)classOverride.shirtColor);
				overrideMessage.Write((byte)classOverride.pantsColor);
				overrideMessage.Write(classOverride.usesCapName);
				if (classOverride.usesCapName)
				{
					overrideMessage.Write(classOverride.capNameId);
				}
				else
				{
					overrideMessage.Write((byte)classOverride.hatType);
				}
				overrideMessage.Write((byte)classOverride.accessories[0].AssocItemIndex);
				overrideMessage.Write((byte)classOverride.accessories[1].AssocItemIndex);
				overrideMessage.Write((byte)classOverride.accessories[2].AssocItemIndex);
			}
			SendTo(MessageType.XYZ_ClassOverride, overrideMessage, connection, NetDeliveryMethod.ReliableOrdered, 3);
		}
		dns.SendAllPings();
		if (doc != 0 || AllowWeapons || Options != ColorChoice.None)
		{
			NetOutgoingMessage mapMessage = Server.CreateMessage();
			if (AllowWeapons)
			{
				mapMessage = Server.CreateMessage();
				mapMessage.Write((byte)57);
				mapMessage.Write(MapWidth);
				mapMessage.Write(CurrentVersion);
				mapMessage.Write(HasPlayers);
				mapMessage.Write(AllowBuilds);
				mapMessage.Write(AllowVehicles);
				SendTo(MessageType.XYZ_EmptyMap, mapMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
			else if (Options != ColorChoice.None)
			{
				mapMessage = Server.CreateMessage();
				mapMessage.Write((byte)68);
				mapMessage.Write((byte)Options);
				mapMessage.Write(MapWidth);
				mapMessage.Write(CurrentVersion);
				mapMessage.Write(HasPlayers);
				mapMessage.Write(dom);
				SendTo(MessageType.XYZ_EmptyMap, mapMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
			}
			else
			{
				mapMessage = Server.CreateMessage();
				mapMessage.Write((byte)11);
				mapMessage.Write(doc);
				mapMessage.Write(MapName);
				SendTo(MessageType.XYZ_Map, mapMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
			}
		}
		if (dns.State != MatchPhase.Lobby)
		{
			dns.players[playerId].IsDown = false;
			NetOutgoingMessage syncMessage = Server.CreateMessage();
			syncMessage.Write((byte)34);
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
				syncMessage.Write(dom);
			}
			else
			{
				syncMessage.Write(doc);
			}
			SendTo(MessageType.XYZ_DataSyncStart, syncMessage, connection, NetDeliveryMethod.ReliableOrdered, 1);
			SendChunkData(connection);
		}
		else
		{
			SendMapInfo(msg.SenderConnection);
		}
		if (IsAdmin(name.ToUpperInvariant()))
		{
			SendAdminList();
		}
		if (!Access.LaunchDisabled)
		{
			UpdateRanks();
		}
		return playerId;
	}

	private void SyncJoiningPlayer(byte playerId)
	{
		dns.players[playerId].Respawn(0f);
		NetConnection connection = dns.players[playerId].Connection;
		Log.BufferInfo(string.Concat(ResourceStrings.ResolveString(474051070), connection));
		dns.Ticker.HandleNewConnection(connection);
		NetOutgoingMessage stateMessage = null;
		foreach (byte key in dns.players.Keys)
		{
			if (key == playerId)
			{
				continue;
			}
			if (stateMessage == null)
			{
				stateMessage = Server.CreateMessage();
				stateMessage.Write((byte)39);
			}
			dns.players[key].WriteExtendedState(stateMessage, true);
			dns.players[key].SendPerks(NetDeliveryMethod.ReliableOrdered, connection);
			dns.players[key].SendState(NetDeliveryMethod.ReliableSequenced, connection);
			dns.players[key].SendSkinChange(NetDeliveryMethod.ReliableSequenced, connection);
			if (stateMessage.LengthBits > connection.Peer.Configuration.MaximumTransmissionUnit - 16)
			{
				SendTo(MessageType.XYZ_PlayerState, stateMessage, connection, NetDeliveryMethod.ReliableOrdered, 20);
				stateMessage = null;
			}
		}
		if (stateMessage != null)
		{
			SendTo(MessageType.XYZ_PlayerState, stateMessage, connection, NetDeliveryMethod.ReliableOrdered, 20);
		}
		dns.SendScoreboard();
		dns.SendControllingPlayerIndex(connection);
		Dictionary<byte, RemotePlayer>.Enumerator enumerator = dns.players.GetEnumerator();
		enumerator.MoveNext();
		byte firstPlayerId = enumerator.Current.Key;
		if (connection == dns.players[firstPlayerId].Connection || playerId == dns.players[firstPlayerId].PlayerId)
		{
			Log.BufferInfo(string.Concat(new object[] { ResourceStrings.ResolveString(474050976), playerId, ResourceStrings.ResolveString(474079204), connection }));
			Log.BufferInfo(string.Concat(new object[] { ResourceStrings.ResolveString(474050891), dns.players[firstPlayerId].PlayerId, ResourceStrings.ResolveString(474079204), dns.players[firstPlayerId].Connection }));
			Log.BufferInfo(ResourceStrings.ResolveString(474050921));
		}
		NetOutgoingMessage joinMessage = Server.CreateMessage();
		joinMessage.Write((byte)9);
		joinMessage.Write(dns.GameId);
		SendTo(MessageType.XYZ_JoinGameInProgress, joinMessage, connection, NetDeliveryMethod.ReliableOrdered, 7);
		SendBuildData(connection);
		if (GameState.Session.currentGameMode == GameMode.SiegeMode)
		{
			for (int i = 0; i < dns.RedSiege.FlagCount; i++)
			{
				SendTrebuchetStatus(Team.XYZ_Red, (byte)i, true, true, connection);
			}
			for (int j = 0; j < dns.BlueSiege.FlagCount; j++)
			{
				SendTrebuchetStatus(Team.XYZ_Blue, (byte)j, true, true, connection);
			}
		}
		Log.BufferInfo(ResourceStrings.ResolveString(474050798));
		dns.Tick();
	}

	private void SendBuildData(NetConnection connection)
	{
		NetOutgoingMessage buildMessage = null;
		foreach (uint key in buildQueues.Keys)
		{
			ListPoolHandle build = buildQueues[key];
			int offset = 0;
			while (offset < build.Items.Count)
			{
				if (buildMessage == null)
				{
					buildMessage = Server.CreateMessage();
					buildMessage.Write((byte)0);
					buildMessage.Write((byte)1);
				}
				byte blocksToWrite = (byte)Math.Min(Math.Min(255, build.Items.Count - offset), (connection.Peer.Configuration.MaximumTransmissionUnit - 7 - buildMessage.LengthBytes) / 4);
				buildMessage.Write(build.CellX);
				buildMessage.Write(build.CellY);
				buildMessage.Write(blocksToWrite);
				for (int i = 0; i < blocksToWrite; i++)
				{
					buildMessage.Write(build.Items[i + offset].X);
					buildMessage.Write(build.Items[i + offset].Y);
					buildMessage.Write(build.Items[i + offset].Z);
					buildMessage.Write(build.Items[i + offset].Block);
				}
				offset += blocksToWrite;
				if (buildMessage.LengthBytes > connection.Peer.Configuration.MaximumTransmissionUnit - 10)
				{
					Broadcast(MessageType.XYZ_Build, buildMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 1);
					buildMessage = null;
				}
			}
		}
		if (buildMessage != null)
		{
			Broadcast(MessageType.XYZ_Build, buildMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 1);
		}
	}

	private void UpdateLastSeen(byte playerId)
	{
		dns.players[playerId].LastUpdateTime = NetTime.Now;
	}
}
