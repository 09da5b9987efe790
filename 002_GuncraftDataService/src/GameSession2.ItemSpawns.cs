/*
 * Schedules supply drops and beacons for the local client and builds stored structures one layer
 * at a time. SpawnItems works out this client's share of the drops from its place among active
 * players. It aims each drop near a random player who has solid blocks above them, then narrows
 * those players' spread. ChunkRequest holds one structure placement in progress. Each
 * PlaceStructures call places the blocks of one relative Y layer, FrameIndex, then advances it, so
 * repeated calls build the structure upward; a missing structure sets FrameIndex just past Limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class GameSession2
{
	/// <summary>
	/// Both weapon instances are created on the first call and reused on later calls.
	/// </summary>
	internal void SpawnItems(byte interval, byte offset, bool spawnBeacon, Microsoft.Xna.Framework.GameTime gameTime)
	{
		bool flag = this.BonusWeaponOne == null;
		if (flag)
		{
			this.BonusWeaponOne = new WeaponInstance(WeaponKind.SupplyDrop, this.GetLocalPlayer());
		}
		bool flag2 = this.BeaconSpawner == null;
		if (flag2)
		{
			this.BeaconSpawner = new WeaponInstance(WeaponKind.Beacon, this.GetLocalPlayer());
		}
		// localIndex counts the non-eliminated, unpaused players listed before the one whose
		// PlayerId equals GetLocalTeamId; if none matches, it ends as the count of all such
		// players.
		int localIndex = 0;
		foreach (PlayerCharacter current in this.Players.Values)
		{
			bool flag3 = current.IsEliminated;
			if (flag3)
			{
				continue;
			}
			bool flag4 = !current.IsPaused;
			if (flag4)
			{
				bool flag5 = current.PlayerId == this.GetLocalTeamId();
				if (flag5)
				{
					break;
				}
				localIndex++;
			}
		}
		// Each run of interval consecutive indices fires 16 drops in total. Example: interval 6,
		// offset 4 gives num 2 and num2 4. Indices 4 and 5 get an extra drop, and since 4 + 4
		// exceeds 6 the range wraps, so indices 0 and 1 get one too: 3, 3, 3, 3, 2, 2. An interval
		// of 0 throws DivideByZeroException.
		int num = 16 / (int)interval;
		int num2 = 16 % (int)interval;
		bool flag6 = num2 != 0 && ((localIndex >= (int)offset && localIndex < num2 + (int)offset) || (num2 + (int)offset > (int)interval && localIndex < (num2 + (int)offset) % (int)interval));
		if (flag6)
		{
			num++;
		}
		// Candidates are living, active non-spectators whose chunk column has a top solid block
		// above their Y; the column is the position modulo the chunk size.
		this.Candidates.Clear();
		foreach (PlayerCharacter current2 in this.Players.Values)
		{
			bool flag7 = current2.Team != Team.XYZ_Spectator && !WeaponModel.IsDeathState(current2.Animator.GetMotionState()) && !current2.IsEliminated && !current2.IsPaused;
			if (flag7)
			{
				Chunk chunk = WorldManager.GetChunkAt(current2.Position);
				bool flag8 = chunk != null && (float)chunk.GetTopSolidY((byte)((int)current2.Position.X % Chunk.ChunkSize.X), (byte)((int)current2.Position.Z % Chunk.ChunkSize.Z)) > current2.Position.Y;
				if (flag8)
				{
					this.Candidates.Add(current2);
				}
			}
		}
		for (int i = 0; i < num; i++)
		{
			Microsoft.Xna.Framework.Vector3 position;
			bool flag9 = this.Candidates.Count > 0;
			if (flag9)
			{
				PlayerCharacter target = this.Candidates[GameState2.RandomSource.Next(this.Candidates.Count)];
				bool flag10 = !WorldManager.IsPositionLoaded((uint)target.Position.X, 0U, (uint)target.Position.Z);
				if (flag10)
				{
					position = WorldManager.RandomWorldPosition();
				}
				else
				{
					// Next(spread) yields 0 to spread - 1, so with spread 10 the offset runs from
					// -5 to 4 on X and Z, roughly centred on the player.
					position = target.Position + new Microsoft.Xna.Framework.Vector3((float)GameState2.RandomSource.Next(target.SpawnSpread), 0f, (float)GameState2.RandomSource.Next(target.SpawnSpread)) - new Microsoft.Xna.Framework.Vector3((float)(target.SpawnSpread / 2), 0f, (float)(target.SpawnSpread / 2));
				}
			}
			else
			{
				// With no candidates, an inactive or spectating local player gets drops around the
				// camera if its column is loaded; otherwise the drop goes to a random world
				// position.
				bool flag11 = (!this.GetLocalPlayer().IsActive || this.GetLocalPlayer().Team == Team.XYZ_Spectator) && WorldManager.IsPositionLoaded((uint)this.Camera.GetPosition().X, 0U, (uint)this.Camera.GetPosition().Z);
				if (flag11)
				{
					Microsoft.Xna.Framework.Vector3 origin = new Microsoft.Xna.Framework.Vector3(this.Camera.GetPosition().X / Chunk.ChunkSize.X * Chunk.ChunkSize.X, 0f, this.Camera.GetPosition().Z / Chunk.ChunkSize.Z * Chunk.ChunkSize.Z);
					do
					{
						// Retries random points up to two chunk widths past the camera position
						// until one lies in a loaded area.
						position = origin + new Microsoft.Xna.Framework.Vector3((float)GameState2.RandomSource.Next(Chunk.ChunkSize.X * 2), 0f, (float)GameState2.RandomSource.Next(Chunk.ChunkSize.Z * 2));
					}
					while (!WorldManager.IsPositionLoaded((uint)position.X, (uint)position.Y, (uint)position.Z));
				}
				else
				{
					position = WorldManager.RandomWorldPosition();
				}
			}
			// Next(-6, 7) excludes 7, so drops start from 6 below to 6 above the chunk height; X
			// and Z are then clamped inside the world bounds.
			position.Y = Chunk.ChunkSize.Y + GameState2.RandomSource.Next(-6, 7);
			position.X = Microsoft.Xna.Framework.MathHelper.Clamp(position.X, WorldManager.WorldBounds.Min.X, WorldManager.WorldBounds.Max.X - 1f);
			position.Z = Microsoft.Xna.Framework.MathHelper.Clamp(position.Z, WorldManager.WorldBounds.Min.Z, WorldManager.WorldBounds.Max.Z - 1f);
			this.GetLocalPlayer().GetWeapons().TryFire(this.BonusWeaponOne, position, Microsoft.Xna.Framework.Vector3.Down, 0f, gameTime, null);
		}
		// Only clients at an even index fire a beacon, so at most every other client does.
		bool flag12 = spawnBeacon && localIndex % 2 == 0;
		if (flag12)
		{
			Microsoft.Xna.Framework.Vector3 vector2 = WorldManager.RandomWorldPosition();
			vector2.Y = Chunk.ChunkSize.Y;
			this.GetLocalPlayer().GetWeapons().TryFire(this.BeaconSpawner, vector2, Microsoft.Xna.Framework.Vector3.Down, 0f, gameTime, null);
		}
		// Each call shrinks each covered player's spread by one, down to zero, so later drops land
		// closer to them.
		foreach (PlayerCharacter current3 in this.Candidates)
		{
			bool flag13 = current3.SpawnSpread > 0;
			if (flag13)
			{
				current3.SpawnSpread--;
			}
		}
	}

	internal sealed class ChunkRequest
	{
		internal uint SourceId;

		internal uint OriginX;

		internal uint OriginY;

		internal uint OriginZ;

		internal uint Limit;

		internal BlastFlags Context;

		internal double LastTick;

		internal uint FrameIndex;

		internal float CurrentTime;

		internal byte LocalSlot;

		internal void PlaceStructures()
		{
			bool flag = GameState2.ContentPackages.GetStructure(this.SourceId) == null;
			if (flag)
			{
				GameState2.Log.Error(ResourceStrings.ResolveString(474080649));
				// Setting FrameIndex to Limit + 1 puts the layer counter past its limit at once.
				this.FrameIndex = this.Limit + 1;
				return;
			}
			foreach (KeyValuePair<BlockFace, Structure.BlockEntry> entry in GameState2.ContentPackages.GetStructure(this.SourceId).blocks)
			{
				// Only entries whose unrotated Y offset equals the current layer are placed on
				// this call.
				bool flag2 = entry.Key.Y != (long)this.FrameIndex;
				if (flag2)
				{
					continue;
				}
				// Tiles whose EnableSound is false are placed only while GameState.IsPaused.
				bool flag3 = TileTable.Tiles[(byte)entry.Value.Kind].EnableSound || GameState.IsPaused;
				if (!flag3)
				{
					continue;
				}
				BlockFace rotated = GameScreen.RotateOffset(this.Context, entry.Key);
				bool flag4 = !WorldManager.IsPositionLoaded((uint)((long)this.OriginX + rotated.X), (uint)((long)this.OriginY + rotated.Y), (uint)((long)this.OriginZ + rotated.Z));
				if (flag4)
				{
					continue;
				}
				// In siege and capture-the-flag with EnableBlur set, a block may not cross the
				// team anchor. An origin below anchor - 1 keeps the target at or below anchor - 1,
				// checked only when that axis bit is set. An origin above anchor + 1 keeps the
				// target at or above anchor + 1. X follows the same pattern.
				bool flag5 = !GameContext.Session.EnableBlur
					|| (GameState.Session.Mode != GameMode.SiegeMode && GameState.Session.Mode != GameMode.CaptureTheFlag)
					|| (((WorldManager.BoundaryAxes & WorldManager.AxisFlags.Z) == 0 || this.OriginZ >= WorldManager.TeamAnchor.Z - 1U || (long)this.OriginZ + rotated.Z <= (long)(WorldManager.TeamAnchor.Z - 1U))
						&& (this.OriginZ <= WorldManager.TeamAnchor.Z + 1U || (long)this.OriginZ + rotated.Z >= (long)(WorldManager.TeamAnchor.Z + 1U))
						&& ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.X) == 0 || this.OriginX >= WorldManager.TeamAnchor.X - 1U || (long)this.OriginX + rotated.X <= (long)(WorldManager.TeamAnchor.X - 1U))
						&& (this.OriginX <= WorldManager.TeamAnchor.X + 1U || (long)this.OriginX + rotated.X >= (long)(WorldManager.TeamAnchor.X + 1U)));
				if (!flag5)
				{
					continue;
				}
				BlockState current = WorldManager.GetBlockAt(new Microsoft.Xna.Framework.Vector3(this.OriginX, this.OriginY, this.OriginZ) + rotated.ToVector3());
				GridPoint point = new GridPoint((uint)((long)this.OriginX + rotated.X), (uint)((long)this.OriginY + rotated.Y), (uint)((long)this.OriginZ + rotated.Z));
				// Powered blocks are never overwritten; open blocks, points with a flag return
				// timer and points inside the Aim zone are skipped as well.
				bool flag6 = current.IsPowered();
				if (flag6)
				{
					continue;
				}
				bool flag7 = !current.IsOpen() && !WorldManager.FlagReturnTimers.ContainsKey(point) && (GameContext.Session.Aim == null || !GameContext.Session.Aim.IsInsideZone(point));
				if (flag7)
				{
					BlockState state = new BlockState(entry.Value.Kind);
					state.flags = entry.Value.Variant;
					// Outside pause the placed block starts unpowered and closed, whatever its
					// Variant bits say.
					bool flag8 = !GameState.IsPaused;
					if (flag8)
					{
						state.SetPowered(false);
						state.SetOpen(false);
					}
					BlastFlags flags = this.Context;
					WorldManager.PlaceBlockAt(point, state, BlockFace.None, flags, false);
					// Only requests whose LocalSlot matches the local team id add to the local
					// player's BlocksBuilt.
					bool flag9 = this.LocalSlot != GameContext.Session.GetLocalTeamId();
					if (flag9)
					{
						continue;
					}
					GameContext.Session.GetLocalPlayer().Statistics.BlocksBuilt++;
				}
			}
			// FrameIndex advances once after the whole layer, so the next call handles the next Y
			// offset.
			this.FrameIndex++;
			this.LastTick = this.CurrentTime;
		}
	}
}
