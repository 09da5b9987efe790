/*
 * Chooses where players spawn, clears room around a chosen spawn, and handles this session's
 * outgoing network traffic and disconnect. ChooseSpawnPoint, ResetToSpawn and PickEdgeSpawn read
 * the block-type spawn lists in WorldManager.SpawnPoints and fall back on FindFallbackSpawn or
 * random world positions. ChooseSpawnPoint then hands its result to ClearSpawnArea. Every send
 * goes through CreateOutgoingMessage and SendMessage, which drops messages while the local team id
 * is 255. The rest rebuilds per-player score ranges, builds a marker mesh around the map's centre,
 * and downloads and extracts map archives into the cosmetic package cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class GameSession2
{
	/// <summary>
	/// Starts at the world centre column at height 15 and finds the player nearest that point by
	/// squared distance. If that player is within 2 blocks (squared 4), the spawn moves 3 blocks
	/// horizontally away from them. Example: a player one block east gives a direction of (1,0,0),
	/// so the spawn ends up 3 blocks west of centre.
	/// </summary>
	private GridPoint FindFallbackSpawn()
	{
		GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084885));
		GridPoint managedSpawnBlock = new GridPoint((uint)WorldManager.WorldCenter.X, 15u, (uint)WorldManager.WorldCenter.Z);
		Vector3 center = managedSpawnBlock.ToVector3();
		// Starts at float.MaxValue, so with no players the distance test at the end fails and the
		// centre point is returned unchanged.
		float closestDistance = 3.40282347E+38f;
		GridPoint nearest = GridPoint.Zero;
		foreach (PlayerCharacter playerInfo in this.Players.Values) {
			if ((playerInfo.Position - center).LengthSquared() < closestDistance) {
				closestDistance = (playerInfo.Position - center).LengthSquared();
				nearest = new GridPoint((uint)playerInfo.Position.X, (uint)playerInfo.Position.Y, (uint)playerInfo.Position.Z);
			}
		}
		if (closestDistance <= 4f) {
			Vector3 direction = nearest.ToVector3() - managedSpawnBlock.ToVector3();
			direction.Y = 0f;
			// A player straight above or below the centre gives a zero vector, which cannot be
			// normalized, so XNA's Forward (0,0,-1) is used instead.
			if (direction == Vector3.Zero) {
				direction = Vector3.Forward;
			}
			direction.Normalize();
			managedSpawnBlock = new GridPoint(managedSpawnBlock.ToVector3() - direction * 3f);
		}
		return managedSpawnBlock;
	}

	/// <summary>
	/// Prefers spawn blocks of types 111 and 112. If neither exists, it uses a random surface point
	/// when Loadout is set, or the centre fallback otherwise. The returned point is the block
	/// corner plus (0.5,1.5,0.5), which centres the player in the block and lifts them above it.
	/// </summary>
	internal Vector3 ChooseSpawnPoint(PlayerCharacter player)
	{
		GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083782));
		GridPoint spawn;
		if (WorldManager.SpawnPoints.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)111) || WorldManager.SpawnPoints.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)112)) {
			List<GridPoint> candidates = new List<GridPoint>();
			// When the current mode's TeamSpawnModes entry is false, both lists are pooled for
			// every player. When it is true, a player only gets the list matching their team.
			if (WorldManager.SpawnPoints.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)111) && (!GameState.Session.TeamSpawnModes[(int)(byte)GameState.Session.Mode] || player.Team == Team.XYZ_Red)) {
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083801));
				candidates.AddRange(WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)111]);
			}
			if (WorldManager.SpawnPoints.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)112) && (!GameState.Session.TeamSpawnModes[(int)(byte)GameState.Session.Mode] || player.Team == Team.XYZ_Blue)) {
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083838));
				candidates.AddRange(WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)112]);
			}
			GameState2.Log.BufferInfo(candidates.Count + ResourceStrings.ResolveString(474083740));
			if (candidates.Count == 0) {
				if (this.IsChatOpen || this.HasPendingRespawn) {
					// Fixed column at the centre of chunk 1000 on each axis, at height 1. If
					// ChunkSize.X were 16, x would be 16000 + 8 = 16008.
					spawn = new GridPoint((uint)((long)(uint)(1000 * Chunk.ChunkSize.X) + Chunk.ChunkSize.X / 2), 1u, (uint)((long)(uint)(1000 * Chunk.ChunkSize.Z) + Chunk.ChunkSize.Z / 2));
				} else if (this.Loadout != 0) {
					Vector3 randomPosition = WorldManager.RandomWorldPosition();
					Chunk surfaceChunk = WorldManager.GetChunkAt(randomPosition);
					if (surfaceChunk == null) {
						spawn = new GridPoint((uint)randomPosition.X, 15u, (uint)randomPosition.Z);
					} else {
						// The world coordinate modulo chunk size gives the column inside the
						// chunk. Adding 1 stands the spawn on top of the highest solid block.
						spawn = new GridPoint((uint)randomPosition.X, surfaceChunk.GetTopSolidY((byte)((uint)randomPosition.X % Chunk.ChunkSize.X), (byte)((uint)randomPosition.Z % Chunk.ChunkSize.Z)) + 1u, (uint)randomPosition.Z);
					}
				} else {
					spawn = this.FindFallbackSpawn();
				}
				// While paused the spawn is returned as found, and no blocks or units are touched.
				if (!GameState.IsPaused) {
					this.ClearSpawnArea(player, spawn, 2, 3);
				}
				return spawn.ToVector3() + new Vector3(0.5f, 1.5f, 0.5f);
			}
			if (GameState.Session.Mode == GameMode.Race || this.IsCollisionEnabled) {
				// Deterministic spread with no distance checks. Example: PlayerId 3 with 5
				// candidates gives 291 % 5 = 1, so candidates[1] is used.
				return candidates[player.PlayerId * 97 % candidates.Count].ToVector3() + new Vector3(0.5f, 1.5f, 0.5f);
			}
			GridPoint best = candidates[0];
			float bestMinDistance = float.MinValue;
			float bestNearestDistance = float.MinValue;
			GridPoint bestNearest = GridPoint.Zero;
			// Samples candidates at random without replacement and stops at the first one with no
			// considered player within 20 blocks (squared 400). If every candidate is crowded, it
			// keeps the one whose nearest considered player is farthest away.
			while (candidates.Count > 0) {
				GridPoint candidate = candidates[rng.Next(candidates.Count)];
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083652) + candidate);
				float minDistance = float.MaxValue;
				float nearestDistance = float.MaxValue;
				GridPoint nearestPlayer = GridPoint.Zero;
				bool isCrowded = false;
				foreach (PlayerCharacter playerInfo in this.Players.Values) {
					// The player being spawned is never counted. Teammates are only counted when
					// IsEnabledForMode is false.
					if (player != playerInfo && (!GameState.Session.IsEnabledForMode() || player.Team != playerInfo.Team)) {
						float distance = Vector3.DistanceSquared(candidate.ToVector3(), playerInfo.Position);
						if (distance < nearestDistance) {
							nearestDistance = distance;
							nearestPlayer = new GridPoint((uint)playerInfo.Position.X, (uint)playerInfo.Position.Y, (uint)playerInfo.Position.Z);
						}
						if (distance < minDistance) {
							minDistance = distance;
						}
						if (distance < 400f) {
							isCrowded = true;
						}
					}
				}
				// With no players to consider, nearestDistance stays at float.MaxValue, so the
				// first sampled candidate is taken.
				if (!isCrowded) {
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083678));
					best = candidate;
					bestNearestDistance = nearestDistance;
					bestNearest = nearestPlayer;
					break;
				}
				// Removing each crowded candidate makes the loop end once the list is empty.
				candidates.Remove(candidate);
				// The first crowded candidate always beats float.MinValue, so best always comes
				// from a real measurement.
				if (minDistance > bestMinDistance) {
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083584));
					best = candidate;
					bestMinDistance = minDistance;
					bestNearestDistance = nearestDistance;
					bestNearest = nearestPlayer;
				} else {
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083645));
				}
			}
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083542));
			// Only the all-crowded path can reach this, since an accepted uncrowded candidate has
			// its nearest player at least 20 blocks away.
			if (bestNearestDistance <= 4f) {
				Vector3 direction = bestNearest.ToVector3() - best.ToVector3();
				direction.Y = 0f;
				if (direction == Vector3.Zero) {
					direction = Vector3.Forward;
				}
				direction.Normalize();
				GridPoint origin = best;
				int step = 3;
				// Tries 3, 2, 1, then 0 blocks away from the nearest player and stops at the first
				// loaded position. If none is loaded, the last try (step 0) leaves the spawn at
				// the original block.
				do {
					best = new GridPoint(origin.ToVector3() - direction * (float)step);
					step--;
				} while (!WorldManager.IsPositionLoaded(best.X, best.Y, best.Z) && step >= 0);
			}
			spawn = best;
		} else if (this.Loadout != 0) {
			Vector3 randomPosition = WorldManager.RandomWorldPosition();
			Chunk surfaceChunk = WorldManager.GetChunkAt(randomPosition);
			if (surfaceChunk == null) {
				spawn = new GridPoint((uint)randomPosition.X, 15u, (uint)randomPosition.Z);
			} else {
				spawn = new GridPoint((uint)randomPosition.X, surfaceChunk.GetTopSolidY((byte)((uint)randomPosition.X % Chunk.ChunkSize.X), (byte)((uint)randomPosition.Z % Chunk.ChunkSize.Z)) + 1u, (uint)randomPosition.Z);
			}
		} else {
			spawn = this.FindFallbackSpawn();
		}
		if (!GameState.IsPaused) {
			this.ClearSpawnArea(player, spawn, 2, 3);
		}
		return spawn.ToVector3() + new Vector3(0.5f, 1.5f, 0.5f);
	}

	/// <summary>
	/// Does nothing before the round starts or when both radii are zero. Covers a square of side
	/// 2*spaceRadius-1 around the location; spaceRadius 2 gives offsets -1..1, a 3x3 area. Any
	/// non-solid floor cell one block below is filled with stone. Non-passable blocks in the
	/// oxygenRadius layers from the spawn height up are removed, except spawn and flag-capture
	/// blocks.
	/// </summary>
	internal void ClearSpawnArea(PlayerCharacter player, GridPoint location, int spaceRadius, int oxygenRadius)
	{
		if (!this.RoundStarted || (spaceRadius == 0 && oxygenRadius == 0)) {
			return;
		}
		BlockState blockData = new BlockState(WeldaVo.Guncraft.model.BlockType.XYZ_Stone);
		for (int offsetX = -(spaceRadius - 1); offsetX < spaceRadius; offsetX++) {
			for (int offsetZ = -(spaceRadius - 1); offsetZ < spaceRadius; offsetZ++) {
				// Offsets are added in long and cast back to uint, so negative offsets can be
				// applied to unsigned grid coordinates.
				if (!TileTable.Tiles[(int)(byte)WorldManager.GetBlock((uint)((long)location.X + (long)offsetX), location.Y - 1u, (uint)((long)location.Z + (long)offsetZ)).Type].IsSolid) {
					WorldManager.PlaceBlock((uint)((long)location.X + (long)offsetX), location.Y - 1u, (uint)((long)location.Z + (long)offsetZ), blockData, BlockFace.None, BlastFlags.None, false);
				}
				for (int offsetY = 0; offsetY < oxygenRadius; offsetY++) {
					BlockState blockData2 = WorldManager.GetBlock((uint)((long)location.X + (long)offsetX), (uint)((long)location.Y + (long)offsetY), (uint)((long)location.Z + (long)offsetZ));
					WeldaVo.Guncraft.model.BlockType blockType = blockData2.Type;
					if (!blockData2.IsOpen() && !TileTable.Tiles[(int)(byte)blockType].IsPassable && blockType != WeldaVo.Guncraft.model.BlockType.XYZ_RedSpawn && blockType != WeldaVo.Guncraft.model.BlockType.XYZ_BlueSpawn && blockType != WeldaVo.Guncraft.model.BlockType.XYZ_RedFlagCapture && blockType != WeldaVo.Guncraft.model.BlockType.XYZ_BlueFlagCapture) {
						WorldManager.PlaceBlock((uint)((long)location.X + (long)offsetX), (uint)((long)location.Y + (long)offsetY), (uint)((long)location.Z + (long)offsetZ), BlockState.Empty, BlockFace.None, BlastFlags.None, false);
					}
				}
			}
		}
		// After the blocks are handled, any active unit with a hitbox reaching within spaceRadius
		// of the spawn is deactivated.
		Vector3 center = new Vector3((float)location.X, (float)location.Y, (float)location.Z);
		foreach (Unit entityData in this.Camera2.Values) {
			if (!entityData.IsActive) {
				continue;
			}
			foreach (Hitbox entityCollider in entityData.OverlayPrimitives) {
				Vector3 colliderCenter = entityData.Position + entityCollider.Bounds.Center;
				if ((center - colliderCenter).Length() <= entityCollider.Bounds.Radius + (float)spaceRadius) {
					entityData.Deactivate(new GameTime());
					// One overlapping hitbox is enough to deactivate the unit, so the rest of its
					// hitboxes are skipped.
					break;
				}
			}
		}
	}

	internal NetOutgoingMessage CreateOutgoingMessage()
	{
		return this.Client.CreateMessage();
	}

	/// <summary>
	/// While the local team id is 255, the message is logged and discarded. A result other than
	/// Sent is only logged as a warning; it is not retried.
	/// </summary>
	internal void SendMessage(NetOutgoingMessage message, NetDeliveryMethod method, int channel)
	{
		if (this.GetLocalTeamId() == 255) {
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083569));
			return;
		}
		NetSendResult netSendResult = this.Client.SendMessage(message, method, channel);
		if (netSendResult != NetSendResult.Sent) {
			GameState2.Log.BufferWarning(ResourceStrings.ResolveString(474083396) + netSendResult + ResourceStrings.ResolveString(474083409) + channel);
		}
	}

	/// <summary>
	/// Order matters. The chunk worker stops first. Message type 18 goes out reliably on channel
	/// 15, and the 500 ms sleep gives it time to leave before the input host stops and the client
	/// shuts down.
	/// </summary>
	internal void Disconnect(string reason)
	{
		((ChunkRenderer)this.Hud).StopWorker();
		if (GameState.CurrentInput != null) {
			GameState2.FlushPlayTime(ResourceStrings.ResolveString(474083439));
			NetOutgoingMessage netOutgoingMessage = this.CreateOutgoingMessage();
			netOutgoingMessage.Write((byte)18);
			netOutgoingMessage.Write(this.GetLocalTeamId());
			this.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 15);
			Thread.Sleep(500);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083331));
			GameState.CurrentInput.RequestStop();
		}
		if (this.Client != null) {
			// The reason is treated as a resource key. Its localized text goes into ChatLog only
			// while still connected and only if ChatLog is empty, so an earlier message is not
			// overwritten.
			if (this.Client.ConnectionStatus != NetConnectionStatus.Disconnected && string.IsNullOrEmpty(this.ChatLog)) {
				this.ChatLog = ResourceStrings2.GetResourceManager().GetString(reason, ResourceStrings2.GetResourceCulture());
			}
			this.Client.Disconnect(reason);
			this.Client.Shutdown(reason);
			// The global network reference is cleared. This instance's Client is kept so the
			// statistics below can still be read.
			GameSession.GameNetwork = null;
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083352) + reason);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474083388) + this.Client.Statistics.SentMessages);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084296) + this.Client.Statistics.SentPackets);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084315) + this.Client.Statistics.SentBytes);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084340) + this.Client.Statistics.ReceivedMessages);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084236) + this.Client.Statistics.ReceivedPackets);
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084251) + this.Client.Statistics.ReceivedBytes);
		}
		if (this.logFile != null) {
			this.logFile.Close();
			this.logFile.Dispose();
		}
	}

	/// <summary>
	/// Acts only when the dropped connection is the host connection, or when no host connection is
	/// set. It posts the host-left notice, marks every player except the local one as eliminated,
	/// and reloads the map state.
	/// </summary>
	private void ResetReadyFlags(NetConnection connection)
	{
		if (connection == this.Connection || this.Connection == null) {
			this.GetRadar().GetFeed().AddMessage(ResourceStrings2.HostLeftMessage(), Team.XYZ_Spectator, null);
			foreach (PlayerCharacter playerInfo in Players.Values) {
				playerInfo.IsEliminated = (playerInfo != this.GetLocalPlayer());
			}
			this.ShowMessage = true;
			GameContext.Session.ReloadMapState();
		}
	}

	/// <summary>
	/// Names go through FormatPlayerName only when Config.IsLocal is false. A suicide with no
	/// assister gets its own message and returns without scoring.
	/// </summary>
	internal void ShowPlayerEvent(PlayerCharacter player, PlayerCharacter killer, PlayerCharacter assister)
	{
		string victimName = player.Profile.Name;
		string killerName = killer.Profile.Name;
		if (!this.Config.IsLocal) {
			victimName = GameSession.FormatPlayerName(player.Profile.Name, true);
			killerName = GameSession.FormatPlayerName(killer.Profile.Name, true);
		}
		if (player == killer && assister == null) {
			this.GetRadar().GetFeed().AddMessage(string.Format(ResourceStrings2.SuicideMessage(), victimName), player.Team, null);
			return;
		}
		// Outside Spleef, a death from an enemy, or from anyone when team checks are off, calls
		// UpdateSpawn and adds 50 points on the player passed as the victim.
		if (!GameState.Session.IsEnabledForMode() || player.Team != killer.Team) {
			if (GameState.Session.Mode != GameMode.Spleef) {
				player.UpdateSpawn();
				player.AddScore(50u, true);
			}
		}
		// Lava and meteor survival use the survival death wording; every other mode uses the kill
		// wording.
		this.GetRadar().GetFeed().AddMessage(string.Format((GameState.Session.Mode != GameMode.LavaSurvival && GameState.Session.Mode != GameMode.MeteorSurvival) ? ResourceStrings2.KillMessage() : ResourceStrings2.SurvivalDeathMessage(), victimName, killerName), player.Team, killer.Team);
	}

	/// <summary>
	/// Counts units whose Kind passes Unit.IsManned, active or not.
	/// </summary>
	internal int CountMatchingEntities()
	{
		int count = 0;
		foreach (Unit enityData in this.Camera2.Values) {
			if (!Unit.IsManned(enityData.Kind)) {
				continue;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// Resets the field of view and the local player's state. The player is then placed on a block
	/// of type 178 chosen by PlayerId modulo the list size, or on FindFallbackSpawn when that list
	/// is missing or empty.
	/// </summary>
	internal void ResetToSpawn()
	{
		this.Fov = 10f;
		this.GetLocalPlayer().ResetState();
		GridPoint spawnBlock = (WorldManager.SpawnPoints.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)178) && WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)178].Count != 0) ? WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)178][this.GetLocalPlayer().PlayerId % WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)178].Count] : this.FindFallbackSpawn();
		this.GetLocalPlayer().Position = spawnBlock.ToVector3() + new Vector3(0.5f, 1.5f, 0.5f);
	}

	internal void LoadSelectedMap()
	{
		WorldManager.World.LoadMap(GameState2.ModPackages.Find(this.ServerIndex).FilePath);
		this.IsScoreVisible = false;
	}

	internal void ReloadMapState()
	{
		GraphicsSettings.Apply();
		GameContext.Network.PlayLoopingSong();
	}

	internal void ResetSessionFlags()
	{
		GameContext.Network.PlayTrack(MusicPlayer.MusicTrack.ForestOne);
		GameHost2 host = GameState.CurrentInput;
		this.IsKeyboardEnabled = true;
		host.ForceSync = true;
	}

	/// <summary>
	/// When spawn blocks of type 170 exist, picks one at random. X and Z are shifted by -3..2
	/// (Random.Next excludes the upper bound) and clamped to the world bounds; no height offset is
	/// added.
	/// </summary>
	internal Vector3 PickEdgeSpawn()
	{
		if (WorldManager.SpawnPoints.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)170) && WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)170].Count > 0) {
			Vector3 spawnPoint = WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)170][rng.Next(WorldManager.SpawnPoints[(WeldaVo.Guncraft.model.BlockType)(byte)170].Count)].ToVector3() + new Vector3(0.5f, 0f, 0.5f);
			return new Vector3(MathHelper.Clamp(spawnPoint.X + (float)rng.Next(-3, 3), WorldManager.WorldBounds.Min.X, WorldManager.WorldBounds.Max.X), spawnPoint.Y, MathHelper.Clamp(spawnPoint.Z + (float)rng.Next(-3, 3), WorldManager.WorldBounds.Min.Z, WorldManager.WorldBounds.Max.Z));
		}
		Vector3 center = (WorldManager.WorldBounds.Max + WorldManager.WorldBounds.Min) / 2f;
		// Otherwise picks one of the four world edges at random, with the other axis jittered
		// around the world centre. The Max edges subtract 1 to stay inside the bounds; for
		// example, Max.X 256 gives x 255.
		switch (rng.Next(4)) {
		case 0:
		{
			uint x = (uint)WorldManager.WorldBounds.Min.X;
			uint z = (uint)(center.Z + (float)rng.Next(-3, 3));
			uint y = WorldManager.GetChunkAt(new Vector3((float)x, 0f, (float)z)).GetTopSolidY((byte)(x % Chunk.ChunkSize.X), (byte)(z % Chunk.ChunkSize.Z)) + 1u;
			return new Vector3((float)x + 0.5f, (float)y, (float)z + 0.5f);
		}
		case 1:
		{
			uint x = (uint)(center.X + (float)rng.Next(-3, 3));
			uint z = (uint)WorldManager.WorldBounds.Min.Z;
			uint y = WorldManager.GetChunkAt(new Vector3((float)x, 0f, (float)z)).GetTopSolidY((byte)(x % Chunk.ChunkSize.X), (byte)(z % Chunk.ChunkSize.Z)) + 1u;
			return new Vector3((float)x + 0.5f, (float)y, (float)z + 0.5f);
		}
		case 2:
		{
			uint x = (uint)WorldManager.WorldBounds.Max.X - 1u;
			uint z = (uint)(center.Z + (float)rng.Next(-3, 3));
			uint y = WorldManager.GetChunkAt(new Vector3((float)x, 0f, (float)z)).GetTopSolidY((byte)(x % Chunk.ChunkSize.X), (byte)(z % Chunk.ChunkSize.Z)) + 1u;
			return new Vector3((float)x + 0.5f, (float)y, (float)z + 0.5f);
		}
		default:
		{
			uint x = (uint)(center.X + (float)rng.Next(-3, 3));
			uint z = (uint)WorldManager.WorldBounds.Max.Z - 1u;
			uint y = WorldManager.GetChunkAt(new Vector3((float)x, 0f, (float)z)).GetTopSolidY((byte)(x % Chunk.ChunkSize.X), (byte)(z % Chunk.ChunkSize.Z)) + 1u;
			return new Vector3((float)x + 0.5f, (float)y, (float)z + 0.5f);
		}
		}
	}

	/// <summary>
	/// Scores only players who are not eliminated, not paused, not spectators, and whose score is
	/// not -1. ChunkOffsets receives the team payouts from ComputeTeamPayouts. ChunkSizes receives
	/// a per-player pair of values built from the WeightCurves entry for the number of scored
	/// players.
	/// </summary>
	internal void RebuildPlayerScores()
	{
		this.ChunkSizes.Clear();
		this.ChunkOffsets.Clear();
		int count = 0;
		int total = 0;
		int highest = 0;
		// Starts at int.MaxValue so the first scored player sets it; with nobody scored it stays
		// there, but no range is built either.
		int lowest = 2147483647;
		List<GameState2.ScoredEntry> entries = new List<GameState2.ScoredEntry>();
		foreach (PlayerCharacter value in this.Players.Values) {
			if (!value.IsEliminated && !value.IsPaused && value.Score != -1 && value.Team != Team.XYZ_Spectator) {
				count++;
				total += value.Score;
				if (value.Score > highest) {
					highest = value.Score;
				}
				if (value.Score < lowest) {
					lowest = value.Score;
				}
				entries.Add(new GameState2.ScoredEntry {
					Id = value.PlayerId,
					Color = value.Team,
					Value = value.Score
				});
			}
		}
		this.ChunkOffsets = GameState2.ComputeTeamPayouts(entries);
		// Math.Max(total, 1) avoids dividing by zero when every score is 0 or no one is scored.
		float highestShare = (float)highest / (float)Math.Max(total, 1);
		float lowestShare = (float)lowest / (float)Math.Max(total, 1);
		// With no curve for this player count, ChunkSizes stays empty. The curve must hold at
		// least count entries, because the last index read is count-1.
		if (GameState2.WeightCurves.ContainsKey(count)) {
			foreach (PlayerCharacter value2 in this.Players.Values) {
				if (!value2.IsEliminated && !value2.IsPaused && value2.Score != -1 && value2.Team != Team.XYZ_Spectator) {
					float share = (float)value2.Score / (float)Math.Max(total, 1);
					float highGap = 3f * (share - highestShare);
					float lowGap = 3f * (share - lowestShare);
					// Each share is taken relative to the lowest and highest shares. Example with
					// two players scoring 30 and 10 (total 40): the 30-point player has share
					// 0.75, so lowGap = 3*(0.75-0.25) = 1.5 and highGap = 0, giving
					// (50*(curve[0]-1.5), 50*curve[1]).
					this.ChunkSizes.Add(value2.PlayerId, Tuple.Create<int, int>((int)(25 * count * (GameState2.WeightCurves[count][0] - lowGap)), (int)(25 * count * (GameState2.WeightCurves[count][count - 1] - highGap))));
				}
			}
		}
	}

	/// <summary>
	/// Click handler. Sends message type 14 with the team id and true, reliably on channel 5, then
	/// closes title and message screens. A title screen resets the match before it is removed.
	/// </summary>
	internal void BroadcastWorldUpdate(object sender, ClickEventArgs e)
	{
		NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
		netOutgoingMessage.Write((byte)14);
		netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
		netOutgoingMessage.Write(true);
		GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 5);
		// Loops over a snapshot array, so removing screens inside the loop does not change the
		// collection being walked.
		Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
		foreach (Screen screen in screens) {
			if (screen is TitleScreen3) {
				this.ResetMatch();
				GameContext.GetGame().GetScreenManager().RemoveScreen(screen);
			} else if (screen is MessagePanel) {
				GameContext.GetGame().GetScreenManager().RemoveScreen(screen);
			}
		}
	}

	/// <summary>
	/// The marker mesh centre is the first position stored for block type 180 if there is one.
	/// Otherwise it is the middle of the bounding box of every non-passable block above layer 0,
	/// skipping chunks whose HighestBlock.Y is 0.
	/// </summary>
	internal void CreateWorldMesh()
	{
		ChunkMeshBuilder meshBuilder = new ChunkMeshBuilder(GameContext.GetDevice());
		meshBuilder.minLayer = 1;
		if (WorldManager.GunHandlePositions.ContainsKey((WeldaVo.Guncraft.model.BlockType)(byte)180)) {
			this.SpawnOffset = WorldManager.GunHandlePositions[(WeldaVo.Guncraft.model.BlockType)(byte)180][0].ToVector3();
		} else {
			Vector3 min = new Vector3(float.MaxValue);
			Vector3 max = new Vector3(float.MinValue);
			foreach (Chunk chunk in WorldManager.World.Values) {
				if (chunk.HighestBlock.Y == 0) {
					continue;
				}
				for (byte x = 0; x < Chunk.ChunkSize.X; x = (byte)(x + 1)) {
					for (byte z = 0; z < Chunk.ChunkSize.Z; z = (byte)(z + 1)) {
						for (byte height = 1; height < Chunk.ChunkSize.Y; height = (byte)(height + 1)) {
							if (!TileTable.Tiles[(int)(byte)chunk.GetLocalBlock(x, height, z, false).Type].IsPassable) {
								if ((float)(x + chunk.Origin.X) > max.X) {
									max.X = x + chunk.Origin.X;
								}
								if ((float)(x + chunk.Origin.X) < min.X) {
									min.X = x + chunk.Origin.X;
								}
								if ((float)(z + chunk.Origin.Z) > max.Z) {
									max.Z = z + chunk.Origin.Z;
								}
								if ((float)(z + chunk.Origin.Z) < min.Z) {
									min.Z = z + chunk.Origin.Z;
								}
								if ((float)(height + chunk.Origin.Y) > max.Y) {
									max.Y = height + chunk.Origin.Y;
								}
								if ((float)(height + chunk.Origin.Y) < min.Y) {
									min.Y = height + chunk.Origin.Y;
								}
							}
						}
					}
				}
			}
			this.SpawnOffset = (min + max) / 2f;
		}
		// Rebuilds the mesh around SpawnOffset at scale 0.1 into the marker buffers. A fresh
		// BasicEffect is created to draw them.
		meshBuilder.RebuildWorldMesh(this.SpawnOffset, 0.1f, ref this.MarkerVertices, ref this.MarkerIndices);
		this.MarkerEffect = new BasicEffect(GameContext.GetDevice());
	}

	/// <summary>
	/// Counts each request's timer down by the frame's elapsed seconds and calls PlaceStructures
	/// once the timer runs out. A request is removed once FrameIndex passes Limit.
	/// </summary>
	internal void UpdateTimers(GameTime gameTime)
	{
		for (int i = 0; i < this.ChunkRequests.Count; i++) {
			ChunkRequest request = this.ChunkRequests[i];
			request.LastTick -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (this.ChunkRequests[i].LastTick <= 0.0) {
				this.ChunkRequests[i].PlaceStructures();
				if (this.ChunkRequests[i].FrameIndex > this.ChunkRequests[i].Limit) {
					this.ChunkRequests.RemoveAt(i);
					// Stepping i back after RemoveAt keeps the element that shifted into slot i
					// from being skipped.
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Both paths are made absolute, so ".." parts are resolved before comparing. The trailing
	/// separator stops a sibling such as "maps2" from matching "maps". Example: entry "..\x" under
	/// "C:\tmp\maps" resolves to "C:\tmp\x" and is rejected.
	/// </summary>
	private static bool IsInsideDirectory(string directory, string relativePath)
	{
		string basePath = Path.GetFullPath(directory);
		if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
			basePath += Path.DirectorySeparatorChar;
		}
		string fullPath = Path.GetFullPath(Path.Combine(directory, relativePath));
		return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Returns true at once, after logging, when the id is already in CosmeticPackages. Otherwise
	/// it downloads the archive to the temp directory, returning false only on WebException; other
	/// exceptions propagate. Each entry is then extracted, loaded as a TextureAsset and cached
	/// under the id, and the archive is deleted.
	/// </summary>
	internal static bool DownloadAndLoadMap(uint mapId)
	{
		if (GameState2.CosmeticPackages.Find(mapId) == null) {
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084272) + mapId);
			string archivePath = Path.Combine(GameState2.GetTempDirectory(), Path.Combine(ResourceStrings.ResolveString(474084169), mapId + ResourceStrings.ResolveString(474084189)));
			using (WebClient webClient = new WebClient()) {
				try {
					webClient.DownloadFile(GameState2.GetBaseInstallPath() + ResourceStrings.ResolveString(474084192) + mapId + ResourceStrings.ResolveString(474084189), archivePath);
				} catch (WebException) {
					return false;
				}
			}
			Ionic.Zip.ZipFile zipFile = Ionic.Zip.ZipFile.Read(archivePath);
			try {
				foreach (Ionic.Zip.ZipEntry entry in zipFile) {
					// Entries whose path would resolve outside the archive's folder are skipped,
					// so they are neither extracted nor loaded.
					if (!IsInsideDirectory(Path.GetDirectoryName(archivePath), entry.FileName)) {
						continue;
					}
					// Existing files are overwritten without asking, so downloading the same id
					// again replaces earlier extractions.
					entry.Extract(Path.GetDirectoryName(archivePath), Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
					TextureAsset asset = new TextureAsset
					{
						FilePath = Path.Combine(Path.GetDirectoryName(archivePath), entry.FileName)
					};
					asset.Load();
					GameState2.CosmeticPackages.Add(mapId, asset);
				}
			} finally {
				if (zipFile != null) {
					((IDisposable)zipFile).Dispose();
				}
			}
			File.Delete(archivePath);
		} else {
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474084223) + mapId);
		}
		return true;
	}

	/// <summary>
	/// Writes one of three layouts, chosen by state, and sends it reliably sequenced on channel 30.
	/// Type 57 is used when IsDead is set, type 68 with the loadout byte and world seed when
	/// Loadout is nonzero, and type 11 with ServerIndex and the map name otherwise. Fields are
	/// written in the order the receiver must read them.
	/// </summary>
	internal void SendStatusUpdate()
	{
		NetOutgoingMessage netOutgoingMessage = this.CreateOutgoingMessage();
		if (this.IsDead) {
			netOutgoingMessage.Write((byte)57);
			netOutgoingMessage.Write(this.GetLocalTeamId());
			netOutgoingMessage.Write(this.MaxPlayers);
			netOutgoingMessage.Write(this.MaxTeamSize);
			netOutgoingMessage.Write(this.IsRespawning);
			netOutgoingMessage.Write(this.IsChatOpen);
			netOutgoingMessage.Write(this.HasPendingRespawn);
			this.LocalPlayerName = ResourceStrings2.CustomGameName();
		} else if (this.Loadout != 0) {
			netOutgoingMessage.Write((byte)68);
			netOutgoingMessage.Write(this.GetLocalTeamId());
			netOutgoingMessage.Write((byte)this.Loadout);
			netOutgoingMessage.Write(this.MaxPlayers);
			netOutgoingMessage.Write(this.MaxTeamSize);
			netOutgoingMessage.Write(this.IsRespawning);
			netOutgoingMessage.Write(WorldManager.Seed);
			this.LocalPlayerName = ResourceStrings2.GeneratedWorldName();
		} else {
			GameState2.NextId = this.ServerIndex;
			netOutgoingMessage.Write((byte)11);
			netOutgoingMessage.Write(this.GetLocalTeamId());
			netOutgoingMessage.Write(this.ServerIndex);
			MapInfo mapInfo = GameState2.ModPackages.Find(this.ServerIndex);
			// A ServerIndex with no matching package sends an empty name rather than failing.
			this.LocalPlayerName = ((mapInfo == null) ? string.Empty : GameState2.ModPackages.Find(this.ServerIndex).Name);
			netOutgoingMessage.Write(this.LocalPlayerName);
		}
		this.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableSequenced, 30);
	}

	internal void ApplyPendingSettings()
	{
		// Only a local configuration with an active input host has its overlay turned off;
		// otherwise nothing changes.
		if (GameState.CurrentInput != null && this.Config.IsLocal) {
			GameState.CurrentInput.Overlay.SetEnabled(false);
		}
	}
}
