/*
 * Holds one fired shot's state and resolves its explosion. UpdateLifetime counts the fuse down and
 * calls Detonate, which passes the shot's fields to the static Explode. On the server, Explode
 * clears breakable blocks, lays a lava and obsidian shell for meteor kinds, applies
 * distance-scaled damage to players and monsters, then broadcasts the result. On a client with
 * notifyServer set, it only sends the explosion to the server. GetWorldMatrix and GetRenderScale
 * supply the drawing transform and the light tint.
 */
#define LOG
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;

class Projectile
{
	/// <summary>
	/// Shared by every instance; each constructor takes the next value, so ids repeat once the
	/// ushort wraps past 65535.
	/// </summary>
	internal static ushort IdCounter;
	internal int Range;
	internal Vector3 Position;
	internal Vector3 Velocity;
	internal Vector3 Direction;
	internal float Speed;
	internal Color Tint;
	internal ItemDefinition Definition;
	internal int Damage;
	internal int Force;
	internal int SplashDamage;
	internal byte OwnerSlot;
	internal double Lifetime;
	internal bool IsGrounded;
	internal bool IsEnabled;
	internal Vector3 Offset;
	internal int Count;
	internal bool IsTriggered;
	internal ushort Id;
	internal bool IsRemoved;
	internal float Weight;
	internal WeaponController.Tracer Target;
	internal ushort Index;
	internal Matrix Transform = Matrix.Identity;

	public Projectile() { Id = IdCounter++; }

	/// <summary>
	/// Resets only the per-shot flags and the target, with IsEnabled following the item's homing
	/// stat; Position, damage and the other fields must be set by the caller.
	/// </summary>
	internal virtual void Initialize(ItemDefinition item)
	{
		IsRemoved = false; 
		IsEnabled = item.Stats.IsHoming; 
		IsTriggered = false; 
		Target = null; 
	}

	internal virtual bool UpdateLifetime(GameTime gameTime, bool isServer)
	{
		// A Lifetime of zero or less means no fuse. Otherwise the shot detonates once the
		// countdown goes negative, or in LavaSurvival once it drops below GameState.Volume, and
		// returns false so the caller stops updating it.
		if (Lifetime > 0) 
		{ 
			Lifetime -= gameTime.ElapsedGameTime.TotalSeconds; 

			if (Lifetime < 0 || (GameState.Session.Mode == GameMode.LavaSurvival && Position.Y < GameState.Volume)) 
			{ 
				Detonate(isServer, gameTime); 
				return false; 
			} 
		} 

		return true;
	}

	internal virtual void Detonate(bool isServer, GameTime gameTime)
	{
		// Passes NetTime.Now and notifyServer false, so with isServer false Explode only runs its
		// two logging checks.
		Explode(Position, OwnerSlot, Range, Definition, Damage, Force, SplashDamage, Id, Index, (float)NetTime.Now, isServer, false, gameTime);
	}

	internal static void Explode(Vector3 position, int ownerSlot, int range, ItemDefinition item, int damage, int force, int splashDamage, ushort id, ushort index, float time, bool isServer, bool notifyServer, GameTime gameTime)
	{
		int x = (int)position.X;
		int y = (int)position.Y;
		int z = (int)position.Z;
		Vector3 center = new Vector3(x, y, z);

		if (item == null)
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042255));

		if (GameState.CurrentInput == null)
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042272));

		if (isServer)
		{
			var players = GameState.CurrentInput.roundManager.players;
			var monsters = GameState.CurrentInput.roundManager.Ticker;
			RemotePlayer owner = players[(byte)ownerSlot];

			// Bounds run from x-range+1 to x+range-1, giving 2*range-1 cells per axis; range 3
			// covers x-2..x+2, 125 cells in all, around the truncated position.
			for (int blockX = x - range + 1; blockX < x + range; blockX++)
			{
				for (int blockY = y - range + 1; blockY < y + range; blockY++)
				{
					for (int blockZ = z - range + 1; blockZ < z + range; blockZ++)
					{
						Vector3 block = new Vector3(blockX, blockY, blockZ);

						// A cell is cleared only on the center's side of the team boundary and
						// when the owner's scaled force beats its strength; neutral-hazard kinds
						// score one point per cleared cell.
						if (!IsInSpawnSafeZone(center, block) && CanReachTarget(block, force * owner.Body.GetCombinedRate(), center, item.Kind))
						{
							GameState.CurrentInput.RecordBlockChange(BlockState.Empty, new GridPoint((uint)blockX, (uint)blockY, (uint)blockZ));

							if (GameState2.IsNeutralHazard(item.Kind))
								owner.RoundScore++;
						}
					}
				}
			}

			if (item.Kind == WeaponKind.XYZ_SuperMeteor || item.Kind == WeaponKind.XYZ_Meteor)
			{
				// These are cumulative bands for a single roll in PlaceMagma: below
				// lavaProbability gives lava, below the sum gives obsidian, and anything above
				// leaves the block.
				float lavaProbability = GetLavaProbability();
				float obsidianThreshold = GetObsidianProbability() + lavaProbability;

				// Visits the six cube faces at exactly range from the center; edge and corner
				// cells lie on several faces and are rolled again on each visit.
				for (int shellX = x - range; shellX <= x + range; shellX++)
				{
					for (int shellY = y - range; shellY <= y + range; shellY++)
					{
						PlaceMagma(shellX, shellY, z - range, lavaProbability, obsidianThreshold);
						PlaceMagma(shellX, shellY, z + range, lavaProbability, obsidianThreshold);
					}

					for (int shellZ = z - range; shellZ <= z + range; shellZ++)
					{
						PlaceMagma(shellX, y - range, shellZ, lavaProbability, obsidianThreshold);
						PlaceMagma(shellX, y + range, shellZ, lavaProbability, obsidianThreshold);
					}
				}

				for (int shellY = y - range; shellY <= y + range; shellY++)
				{
					for (int shellZ = z - range; shellZ <= z + range; shellZ++)
					{
						PlaceMagma(x - range, shellY, shellZ, lavaProbability, obsidianThreshold);
						PlaceMagma(x + range, shellY, shellZ, lavaProbability, obsidianThreshold);
					}
				}
			}

			foreach (RemotePlayer player in players.Values)
			{
				// Besides respawning, disconnected, spectating and cross-boundary players, and
				// those mapped to a monster of kind 0 or Tank, the team, race and Onslaught
				// exclusions all exempt the owner's own PlayerId, so the owner can be hit.
				if (player.RespawnPending || !player.StillConnected)
					continue;

				if (monsters.ContainsKey(player.SequenceNumber) && (monsters[player.SequenceNumber].Kind == 0 || monsters[player.SequenceNumber].Kind == CreatureKind.XYZ_Tank))
					continue;

				if (player.CurrentTeam == Team.XYZ_Spectator || IsInSpawnSafeZone(position, player.Position) || !players.ContainsKey((byte)ownerSlot))
					continue;

				if (GameState.Session.IsEnabledForMode() && player.CurrentTeam == owner.CurrentTeam && player.PlayerId != ownerSlot)
					continue;

				if (GameState.Session.Mode == GameMode.Race && player.Loadout == owner.Loadout && player.PlayerId != ownerSlot && (int)player.Loadout != 0)
					continue;

				if (GameState.Session.Mode == GameMode.Onslaught && !GameState2.IsHostileThreat(item.Kind) && player.PlayerId != ownerSlot)
					continue;

				if (GameState.Session.Mode == GameMode.Race && monsters.ContainsKey(player.SequenceNumber) && monsters[player.SequenceNumber].Kind == CreatureKind.XYZ_HoverDrone)
					continue;

				Hitbox[] hitboxes = player.QueryNearby(time);

				if (hitboxes == null)
					GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042177));

				float distance = float.MaxValue;

				// Distance is the gap from the blast to the nearest hit sphere's surface, clamped
				// at 0 inside one; a center 3 away with radius 0.5 gives 2.5.
				foreach (Hitbox hitbox in hitboxes)
					distance = Math.Max(Math.Min(Vector3.Distance(hitbox.Sphere.Center, position) - hitbox.Sphere.Radius, distance), 0f);

				// Falloff is linear and truncated: damage 100, range 4 and distance 1 give 75. A
				// hit needs distance strictly below range, a nonzero item cost, an elapsed respawn
				// time and no radar.
				if (distance < range && item.Stats.cost != 0 && player.RespawnTime < gameTime.TotalGameTime.TotalSeconds && !player.HasRadar)
					GameState.CurrentInput.AddSimpleRecord(player, (byte)ownerSlot, 0, item, (int)(damage * (1f - distance / range)));
			}

			if (item.Kind != WeaponKind.XYZ_ItemExplode)
			{
				// Monsters take splashDamage with the same falloff, but distance equal to range is
				// included and yields 0; the whole pass is skipped for ItemExplode.
				foreach (MonsterActor monster in monsters.Values)
				{
					if (IsInSpawnSafeZone(position, monster.Position))
						continue;

					if (players.ContainsKey((byte)ownerSlot) && players.ContainsKey(monster.Seat))
					{
						RemotePlayer rider = players[monster.Seat];
						RemotePlayer shooter = players[(byte)ownerSlot];

						if (GameState.Session.IsEnabledForMode() && rider.CurrentTeam == shooter.CurrentTeam)
							continue;

						if (GameState.Session.Mode == GameMode.Race && rider.Loadout == shooter.Loadout && (int)rider.Loadout != 0)
							continue;
					}

					// In Onslaught, non-hostile items skip any monster whose Seat is not 255,
					// while hostile-threat items never hurt AI enemy kinds.
					if (monster.Seat != 255 && GameState.Session.Mode == GameMode.Onslaught && !GameState2.IsHostileThreat(item.Kind))
						continue;

					if (GameState2.IsHostileThreat(item.Kind) && monster != null && IsAiEnemy(monster.Kind))
						continue;

					Hitbox[] hitboxes = monster.QueryNearby(time);

					if (hitboxes == null)
						GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474042177));

					float distance = float.MaxValue;

					foreach (Hitbox hitbox in hitboxes)
						distance = Math.Max(Math.Min(Vector3.Distance(hitbox.Sphere.Center, position) - hitbox.Sphere.Radius, distance), 0f);

					if (distance <= range)
						GameState.CurrentInput.AddSimpleRecord(monster, (byte)ownerSlot, 0, item, (int)(splashDamage * (1f - distance / range)));
				}
			}

			if (item.Kind == WeaponKind.XYZ_C4 || item.Kind == WeaponKind.XYZ_BouncingBetty)
			{
				if (GameState.CurrentInput.roundManager.loadouts.ContainsKey((byte)ownerSlot) && GameState.CurrentInput.roundManager.loadouts[(byte)ownerSlot].ContainsKey(id))
					GameState.CurrentInput.roundManager.loadouts[(byte)ownerSlot].Remove(id);
			}

			BroadcastExplosion(ownerSlot, position, (byte)range, item, (ushort)damage, (ushort)force, (ushort)splashDamage, time, id, index);
			return;
		}

		if (notifyServer)
			SendExplosionToServer(ownerSlot, position, (byte)range, item, (ushort)damage, (ushort)force, (ushort)splashDamage, id);
	}

	static void PlaceMagma(int x, int y, int z, float lavaProbability, float obsidianThreshold)
	{
		// Only tiles with ShowGrid set are replaced, and each call makes a fresh roll.
		if (!TileTable.Tiles[(int)WorldManager.GetBlockAt(new Vector3(x, y, z)).Type].ShowGrid)
			return;

		double roll = GameState2.RandomSource.NextDouble();

		if (roll < lavaProbability)
			GameState.CurrentInput.RecordBlockChange(new BlockState(BlockType.XYZ_Lava), new GridPoint((uint)x, (uint)y, (uint)z));
		else if (roll < obsidianThreshold)
			GameState.CurrentInput.RecordBlockChange(new BlockState(BlockType.XYZ_Obsidian), new GridPoint((uint)x, (uint)y, (uint)z));
	}

	static bool IsAiEnemy(CreatureKind kind)
	{
		return kind == CreatureKind.XYZ_GroundAIEnemy
			|| kind == CreatureKind.XYZ_AerialAIEnemy
			|| kind == CreatureKind.XYZ_BazookaSoldierAIEnemy
			|| kind == CreatureKind.XYZ_BossAIEnemy
			|| kind == CreatureKind.XYZ_GraboidBoss
			|| kind == CreatureKind.XYZ_MiniGraboid
			|| kind == CreatureKind.XYZ_RifleSoldierAIEnemy
			|| kind == CreatureKind.XYZ_SniperSoldierAIEnemy
			|| kind == CreatureKind.XYZ_SoldierAIEnemy;
	}

	static float GetLavaProbability()
	{
		// t is elapsed FreeBuildTimer seconds over TimeLimits[11] times 60; the result is min(0.8,
		// 0.2 + 0.8(1 - t)). So t=0 gives 0.8, t=0.5 gives 0.6 and t=1 gives 0.2.
		float t = (float)GameState.CurrentInput.roundManager.FreeBuildTimer.Elapsed.TotalSeconds / (GameState.Session.TimeLimits[11] * 60); 

		float obsidianProbability = 0.8f; 

		float lavaProbabilityStart = 0.2f; 

		float lavaProbabilityIncrement = 0.8f; 

		float lavaProbabilityPercentage = 1f; 

		return Math.Min(obsidianProbability, lavaProbabilityStart + lavaProbabilityIncrement * (lavaProbabilityPercentage - t)); 
	}

	static float GetObsidianProbability()
	{
		float obsidianProbability = 0.4f; 

		// Grows as 0.4t: at t=0.5 it is 0.2, which makes the obsidian band 0.6 to 0.8.
		return obsidianProbability * (float)GameState.CurrentInput.roundManager.FreeBuildTimer.Elapsed.TotalSeconds / (GameState.Session.TimeLimits[11] * 60); 
	}

	/// <summary>
	/// Always false outside SiegeMode and CaptureTheFlag or with EnableBlur off. Otherwise it is
	/// true when the two points lie on opposite sides of TeamAnchor, along Z for YZ_Iron and along
	/// X for other axes, with the anchor itself counting as either side. Example: anchor Z 64 and
	/// points at Z 60 and 70 give true.
	/// </summary>
	internal static bool IsInSpawnSafeZone(Vector3 position, Vector3 direction)
	{
		if (GameState.Session.Mode == GameMode.SiegeMode || GameState.Session.Mode == GameMode.CaptureTheFlag)
		{
			if (GameContext.Session.EnableBlur) 
			{ 
				if (WorldManager.BoundaryAxes == WorldManager.AxisFlags.YZ_Iron) 
				{ 
					if ((position.Z <= (float)WorldManager.TeamAnchor.Z && direction.Z >= (float)WorldManager.TeamAnchor.Z) || 
						(position.Z >= (float)WorldManager.TeamAnchor.Z && direction.Z <= (float)WorldManager.TeamAnchor.Z)) 
					return true; 
				} 
				else 
				{ 
					if ((position.X <= (float)WorldManager.TeamAnchor.X && direction.X >= (float)WorldManager.TeamAnchor.X) || 
						(position.X >= (float)WorldManager.TeamAnchor.X && direction.X <= (float)WorldManager.TeamAnchor.X)) 
					return true; 
				} 
			} 
		}
		return false;
	}

	internal static void BroadcastExplosion(int explodedByNetID, Vector3 explodePosition, byte radius, ItemDefinition item, ushort baseDamage, ushort pushback, ushort criticalDamage, float criticalChance, ushort seed, ushort id)
	{
		NetOutgoingMessage message = GameState.CurrentInput.Server.CreateMessage() as NetOutgoingMessage; 

		// Receivers must read in this order: type, owner byte, three shorts truncated relative to
		// WorldCenter, radius byte, the networked flag, NetworkId or kind byte, three ushorts, a
		// float and a ushort.
		message.Write((byte)MessageType.Explode); 
		message.Write(( byte ) explodedByNetID); 
		message.Write((short)(explodePosition.X - WorldManager.WorldCenter.X)); 
		message.Write((short)(explodePosition.Y - WorldManager.WorldCenter.Y)); 
		message.Write((short)(explodePosition.Z - WorldManager.WorldCenter.Z)); 
		message.Write(radius); 

		message.Write(item.IsNetworked); 

		if (item.IsNetworked) 
		{ 
			message.Write(item.NetworkId); 
		} 
		else 
		{ 
			message.Write((byte)item.Kind); 
		} 

		message.Write(baseDamage); 
		message.Write(pushback); 
		message.Write(criticalDamage); 
		message.Write(criticalChance); 
		message.Write(id); 

		GameState.CurrentInput.Broadcast(MessageType.Explode, message, GameState.CurrentInput.Server.Connections, NetDeliveryMethod.ReliableOrdered, 19); 
	}

	internal static void SendExplosionToServer(int explodedByNetID, Vector3 explodePosition, byte radius, ItemDefinition item, ushort baseDamage, ushort pushback, ushort criticalDamage, ushort id)
	{
		// Same layout as BroadcastExplosion up to the three ushorts, followed by a WriteTime value
		// and a single trailing id.
		NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage(); 

		message.Write((byte)MessageType.Explode); 
		message.Write(( byte ) explodedByNetID); 
		message.Write((short)(explodePosition.X - WorldManager.WorldCenter.X)); 
		message.Write((short)(explodePosition.Y - WorldManager.WorldCenter.Y)); 
		message.Write((short)(explodePosition.Z - WorldManager.WorldCenter.Z)); 
		message.Write(radius); 
		message.Write(item.IsNetworked); 

		if (item.IsNetworked) 
			message.Write(item.NetworkId); 
		else 
			message.Write((byte) item.Kind); 

		message.Write(baseDamage); 
		message.Write(pushback); 
		message.Write(criticalDamage); 
		message.WriteTime(false); 
		message.Write(id); 

		GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 19); 
	}

	internal static bool CanReachTarget(Vector3 position, float radius, Vector3 at, WeaponKind type)
	{
		if (!GameState.Session.DestructionEnabled)
			return false; 

		BlockState block = WorldManager.GetBlockAt(position); 

		if (TileTable.Tiles[(int)block.Type].IsEmpty || block.IsOpen()) 
			return false; 

		// A block breaks when radius over the squared distance reaches Durability times
		// BlockStrengthModifier. Example: radius 50 at distance 2 gives 12.5; at distance 0 the
		// quotient is infinite for any positive radius.
		float explodeRadius = TileTable.Tiles[(int)block.Type].Durability * GameState.Session.BlockStrengthModifier; 
		float distance = Vector3.DistanceSquared(at, position); 

		if (radius * (1f / distance) >= explodeRadius) 
			return true; 

		return false; 
	}

	internal virtual Matrix GetWorldMatrix(GameTime gameTime)
	{
		if (Definition.Kind == WeaponKind.XYZ_HookShot)
		{
			Vector3 anchor = GameContext.Session.Players[OwnerSlot].GetPosition() + new Vector3(0f, 1f, 0f);
			Vector3 forward = Position - anchor;

			// A purely vertical forward is parallel to Vector3.Up, so Forward serves as the up
			// vector; the -90° X rotation is applied before the world orientation.
			if (forward.X == 0f && forward.Z == 0f && forward.Y != 0f)
				return Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateWorld(Position, forward, Vector3.Forward);

			return Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateWorld(Position, forward, Vector3.Up);
		}

		return Transform * Matrix.CreateTranslation(Position);
	}

	internal virtual Vector3 GetRenderScale()
	{
		if (!WorldManager.IsPositionLoaded((uint)Position.X, (uint)Position.Y, (uint)Position.Z))
			return new Vector3(0.8f, 0.8f, 0.8f);

		BlockState block = WorldManager.GetBlockAt(Position);

		// Each channel is (Light + 1.5 × color) / 32 with a floor of 0.1, so Light 10 and Red 4
		// give 0.5; unloaded positions get a flat 0.8.
		return new Vector3(
			Math.Max((block.Light + block.Red * 1.5f) / 32f, 0.1f),
			Math.Max((block.Light + block.Green * 1.5f) / 32f, 0.1f),
			Math.Max((block.Light + block.Blue * 1.5f) / 32f, 0.1f));
	}
}
