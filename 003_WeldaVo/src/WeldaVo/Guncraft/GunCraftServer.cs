/*
 * Holds the weapon and consumable data records and runs server-side projectile explosions.
 * WeaponInfo gathers the cone, projectile, draw, ammo and fire records. A Projectile carries a
 * WeaponInfo and its payloads, counts down ExplosionTimer in Update, and then calls the static
 * GenerateExplode. On the server, GenerateExplode removes blocks in a cube around the truncated
 * impact point and turns shell blocks around meteor impacts into lava or obsidian. It then applies
 * distance falloff damage to players and game items, drops spent C4 and BouncingBetty entries, and
 * broadcasts one REQEXPLODE message. Every block change is queued with AddToBuildCommands and also
 * written to World straight away.
 */
using System;
using System.Collections.Generic;
using WeldaVo.Guncraft.Managers;
using WeldaVo.Guncraft.model.Items;
using WeldaVo.Guncraft.Networking;
using WeldaVo.Guncraft.Networking.PC;
using GuncraftResources;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

namespace WeldaVo.Guncraft {
	/// <summary>
	/// Compares WeaponId values with == and hashes them with the value's own GetHashCode, so it can
	/// be passed to dictionaries or sets keyed by WeaponId.
	/// </summary>
	public class WeaponIdEqualityComparer : IEqualityComparer<WeaponId> {
		static WeaponIdEqualityComparer _defaultInstance;

		/// <summary>
		/// Creates the shared instance on first access and returns the same one afterwards.
		/// </summary>
		public static WeaponIdEqualityComparer Default {
			get { return _defaultInstance ?? (_defaultInstance = new WeaponIdEqualityComparer()); }
		}

		public bool Equals(WeaponId x, WeaponId y) {
			return x == y;
		}

		public int GetHashCode(WeaponId obj) {
			return obj.GetHashCode();
		}
	}
}

namespace WeldaVo.Guncraft {
	/// <summary>
	/// Immutable aiming-cone settings. The constructor takes ironsightMax before ironsightMin,
	/// which is the reverse of the field order, so callers must pass them in that order.
	/// </summary>
	class WeaponCone {
		internal readonly bool HasIronSights;
		internal readonly int ConeGrowRate;
		internal readonly int ConeShrinkRate;
		internal readonly int ConeMax;
		internal readonly int ConeMin;
		internal readonly int IronsightMin;
		internal readonly int IronsightMax;
		internal readonly float ConeTimer;
		internal readonly float ZoomDistance;


		internal WeaponCone(bool hasIronsights, int coneGrowRate, int coneShrinkRate, int coneMax, int coneMin, int ironsightMax, int ironsightMin, float coneTimer, float zoom) {
			HasIronSights = hasIronsights;
			ConeGrowRate = coneGrowRate;
			ConeShrinkRate = coneShrinkRate;
			ConeMax = coneMax;
			ConeMin = coneMin;
			IronsightMin = ironsightMin;
			IronsightMax = ironsightMax;
			ConeTimer = coneTimer;
			ZoomDistance = zoom;
		}
	}

	/// <summary>
	/// Projectile stats shared by every shot of one weapon. Only Id and ProjectileSpeed can change
	/// after construction, and Id is overwritten by the WeaponInfo constructor that receives this
	/// object.
	/// </summary>
	class WeaponProjectile {
		internal readonly int Range;
		internal readonly float ProjectileSize;
		float _projectileSpeed;
		internal WeaponId Id;
		internal readonly int Damage;
		internal readonly float BlockDamage;
		internal readonly int VehicleDamage;
		internal readonly bool DoesDamageOnHit;
		internal readonly bool Explodes;
		internal readonly float ExplosionTime;
		internal readonly int ExplosionRadius;
		internal readonly bool AffectedByGravity;
		internal readonly int Health;


		internal float ProjectileSpeed {
			get { return _projectileSpeed; }
			set { _projectileSpeed = value; }
		}

		internal WeaponProjectile(int range, float size, float speed, int damage, float blockDamage, int vehicleDamage, bool damageOnHit, bool explodes, float explosionTime, int radius, bool gravity, int health) {
			Range = range;
			ProjectileSize = size;
			ProjectileSpeed = speed;
			Damage = damage;
			BlockDamage = blockDamage;
			VehicleDamage = vehicleDamage;
			DoesDamageOnHit = damageOnHit;
			Explodes = explodes;
			ExplosionTime = explosionTime;
			ExplosionRadius = radius;
			AffectedByGravity = gravity;
			Health = health;
		}
	}

	class WeaponDraw {
		internal readonly Color ProjectileColor;
		internal readonly bool UseCube;
		internal readonly bool ShowTrail;
		internal readonly string CustomModelName;

		internal WeaponDraw(Color color, bool useCube, bool showTrail, string customName = null) {
			ProjectileColor = color;
			UseCube = useCube;
			ShowTrail = showTrail;
			CustomModelName = customName;
		}
	}

	/// <summary>
	/// Immutable clip size, clip count and firing-mode flags.
	/// </summary>
	class WeaponAmmo {
		internal readonly int AmmoPerClip;
		internal readonly int NumberOfClips;
		internal readonly bool IsAutomatic;
		internal readonly bool IsRayCast;

		internal WeaponAmmo(int ammoPerClip, int clips, bool automatic, bool rayCast) {
			AmmoPerClip = ammoPerClip;
			NumberOfClips = clips;
			IsAutomatic = automatic;
			IsRayCast = rayCast;
		}
	}

	/// <summary>
	/// Immutable firing timings. BurstShotSpacing is derived once in the constructor from
	/// ShotSpacing and SprayCountPerShot.
	/// </summary>
	class WeaponFire {
		internal readonly bool HasInfiniteAmmo;
		internal readonly int ShotSpacing;
		internal readonly int SprayCountPerShot;
		internal readonly int ReloadSpacing;
		internal readonly bool BurstFire;
		internal readonly int BurstShotSpacing;
		internal readonly bool SplitDamage;

		internal WeaponFire(bool infinite, int shotSpacing, int sprayCount, int reloadSpacing, bool burstFire, bool splitDamage) {
			HasInfiniteAmmo = infinite;
			ShotSpacing = shotSpacing;
			SprayCountPerShot = sprayCount;
			ReloadSpacing = reloadSpacing;
			BurstFire = burstFire;
			// A spray count of zero would divide by zero, so in that case the burst spacing falls
			// back to the full shot spacing.
			if (SprayCountPerShot == 0) {
				BurstShotSpacing = ShotSpacing;
			}
			else {
				BurstShotSpacing = ShotSpacing / (SprayCountPerShot * 3);
			}
			SplitDamage = splitDamage;
		}
	}

	/// <summary>
	/// Full description of one weapon. There are two kinds: built-in weapons have a WeaponId and a
	/// localised name, and custom weapons have WeaponId.None and are identified by CustomHash.
	/// SendServerExplodeMessage chooses which identifier to write from IsCustom.
	/// </summary>
	class WeaponInfo {
		internal readonly WeaponId Id;
		internal readonly bool IsCustom;
		internal readonly uint CustomHash;
		readonly string _nameId;
		internal string Name;
		internal readonly WeaponCategory Category;
		internal readonly Guncraft.view.WeaponType WeaponStyle;
		internal readonly WeaponCone Cone;
		internal readonly WeaponProjectile Projectile;
		internal readonly WeaponDraw Draw;
		internal readonly WeaponAmmo Ammo;
		internal readonly WeaponFire Fire;
		internal bool LoopSound;

		/// <summary>
		/// True only for XYZ_Catapult. Every other weapon, custom ones included, reports false.
		/// </summary>
		internal bool FireOnRelease {
			get { return Id == WeaponId.XYZ_Catapult; }
		}

		/// <summary>
		/// Built-in weapon constructor. The name is looked up from resources through _nameId, and
		/// the given projectile record is stamped with this weapon's Id.
		/// </summary>
		internal WeaponInfo(WeaponId id, string nameId, WeaponCategory category, Guncraft.view.WeaponType style, WeaponCone cone, WeaponProjectile projectile, WeaponDraw draw, WeaponAmmo ammo, WeaponFire fire, bool loopSound) {
			Id = id;
			IsCustom = false;
			CustomHash = 0;
			_nameId = nameId;
			RefreshName();
			Category = category;
			WeaponStyle = style;
			Cone = cone;
			Projectile = projectile;
			// This changes the WeaponProjectile passed in, so a projectile record shared between
			// two WeaponInfo objects ends up carrying the Id of whichever was constructed last.
			Projectile.Id = Id;
			Draw = draw;
			Ammo = ammo;
			Fire = fire;
			LoopSound = loopSound;
		}

		/// <summary>
		/// Looks the name up again under the current GuncraftStrings.Culture, so calling it after
		/// the culture changes updates Name. Custom weapons keep the name they were given, because
		/// their _nameId is never set.
		/// </summary>
		internal void RefreshName() {
			Name = GuncraftStrings.ResourceManager.GetString(_nameId, GuncraftStrings.Culture);
		}

		/// <summary>
		/// Custom weapon constructor. The name is taken as given rather than looked up, and the
		/// projectile record is stamped with WeaponId.None.
		/// </summary>
		internal WeaponInfo(uint hash, string name, WeaponCategory category, Guncraft.view.WeaponType style, WeaponCone cone, WeaponProjectile projectile, WeaponDraw draw, WeaponAmmo ammo, WeaponFire fire, bool loopSound) {
			CustomHash = hash;
			IsCustom = true;
			Id = WeaponId.None;
			Name = name;
			Category = category;
			WeaponStyle = style;
			Cone = cone;
			Projectile = projectile;
			Projectile.Id = Id;
			Draw = draw;
			Ammo = ammo;
			Fire = fire;
			LoopSound = loopSound;
		}
	}

	/// <summary>
	/// Describes a consumable item and the WeaponId it uses. Name is resolved from resources in the
	/// same way as WeaponInfo.RefreshName.
	/// </summary>
	class ConsumableInfo {
		internal readonly ConsumableId Id;
		internal string Name;
		readonly string _nameId;
		internal readonly ConsumableCategory Category;
		internal readonly WeaponId WeaponId;
		internal readonly bool Primeable;

		internal ConsumableInfo(ConsumableId id, string nameId, ConsumableCategory category, WeaponId weaponId, bool primeable) {
			Id = id;
			_nameId = nameId;
			RefreshDescription();
			Category = category;
			WeaponId = weaponId;
			Primeable = primeable;
		}

		internal void RefreshDescription() {
			Name = GuncraftStrings.ResourceManager.GetString(_nameId, GuncraftStrings.Culture);
		}
	}
}

namespace WeldaVo.Guncraft.model.weapons {
	/// <summary>
	/// One live projectile in flight. It holds position, motion and payload state, and its
	/// explosion is worked out through the static GenerateExplode.
	/// </summary>
	class Projectile {
		/// <summary>
		/// Source of instance Ids. Being a ushort, it wraps from 65535 back to 0, so Ids repeat
		/// after 65536 projectiles.
		/// </summary>
		internal static ushort NextId;

		internal int MissileExplosionRadius;
		internal Vector3 Position;
		internal Vector3 PreviousPosition;
		internal Matrix RotationMatrix = Matrix.Identity;
		internal Vector3 Velocity;
		internal float Size;
		internal Color Color;
		internal WeaponInfo WeaponInfo;
		internal int Payload;
		internal int BlockPayload;
		internal int VehiclePayload;
		internal byte OwnerIndex;
		internal double ExplosionTimer;
		internal bool InstantKill;
		internal bool AffectedByGravity;
		internal Vector3 CollidedBlockPos;
		internal int Health;
		internal bool Stopped;
		internal ushort Id;
		internal bool Released;
		internal float FireTime;
		internal ushort RemoteIndex;

		public Projectile() {
			Id = NextId++;
		}

		/// <summary>
		/// Resets the release and stop flags and copies the gravity setting from the weapon's
		/// projectile record. It does not assign WeaponInfo itself.
		/// </summary>
		internal virtual void Initialize(WeaponInfo weaponInfo) {
			Released = false;
			AffectedByGravity = weaponInfo.Projectile.AffectedByGravity;
			Stopped = false;
		}

		/// <summary>
		/// Returns false once the projectile has exploded, and true otherwise. A timer that starts
		/// at zero or below is never counted down, so such a projectile never explodes here.
		/// </summary>
		internal virtual bool Update(GameTime gameTime, bool isServer) {
			if(ExplosionTimer > 0) {
				ExplosionTimer -= gameTime.ElapsedGameTime.TotalSeconds;
				// Because && binds tighter than ||, this explodes when the timer runs out, or
				// early in LavaSurvival as soon as the projectile is below LavaLocation while its
				// timer is still running.
				if(ExplosionTimer < 0 || CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival && Position.Y < CurrentGame.LavaLocation) {
					GenerateExplode(isServer, gameTime);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the projectile's own fields, stamps the explosion with the current NetTime, and
		/// passes false for sendClient.
		/// </summary>
		internal virtual void GenerateExplode(bool isServer, GameTime gameTime) {
			GenerateExplode(Position, OwnerIndex, MissileExplosionRadius, WeaponInfo, Payload, BlockPayload, VehiclePayload, Id, RemoteIndex, (float)NetTime.Now, isServer, false, gameTime);
		}


		/// <summary>
		/// Does all of its work only when isServer is true; otherwise it returns without doing
		/// anything. The impact point is truncated toward zero on each axis, so a position of
		/// (10.7, 4.2, -0.5) becomes (10, 4, 0) for all block work, while player and item distances
		/// use the untruncated position.
		/// </summary>
		internal static void GenerateExplode(Vector3 position, int controllingPlayerIndex, int explosionRadius, WeaponInfo weaponInfo, int playerDamage, int blockDamage, int vehicleDamage, ushort Id, ushort remoteIndex, float explodeTime, bool isServer, bool sendClient, GameTime gameTime) {
			int xPosition = (int)position.X;
			int yPosition = (int)position.Y;
			int zPosition = (int)position.Z;
			Vector3 thisPosition = new Vector3(xPosition, yPosition, zPosition);

			if(weaponInfo == null) { GunCraftShared.Logger.LogInfo("weaponInfo == null"); }
			if(CurrentGame.Server == null) { GunCraftShared.Logger.LogInfo("CurrentGame.Server == null"); }
			if(isServer) {
				// The owner is looked up in Players by index, because its combat class
				// multiplier scales block damage and its team drives the friendly-fire checks
				// further down. It is null when the owner is no longer in Players.
				ServerPlayer owner;
				CurrentGame.Server.Game.Players.TryGetValue((byte)controllingPlayerIndex, out owner);
				// The loops cover from centre - radius + 1 to centre + radius - 1 on each axis, a
				// cube 2r - 1 blocks wide. For example, radius 3 at x = 10 visits x = 8 to 12.
				for(int i = xPosition - explosionRadius + 1; i < xPosition + explosionRadius; i++) {
					for(int j = yPosition - explosionRadius + 1; j < yPosition + explosionRadius; j++) {
						for(int k = zPosition - explosionRadius + 1; k < zPosition + explosionRadius; k++) {
							if(!ExplosionCrossesSiegeBarrier(thisPosition, new Vector3(i, j, k))) {
								// Block damage is scaled by the owner's
								// ExplosiveBlockDamageMultiplier before the falloff test.
								if(ShouldBlockBeDestroyed(new Vector3(i, j, k), blockDamage * (owner != null ? owner.CombatClass.ExplosiveBlockDamageMultiplier : 1f), thisPosition, weaponInfo.Id)) {
									CurrentGame.Server.AddToBuildCommands(Block.None, new Vector3uint((uint)i, (uint)j, (uint)k));
									// Destroyed-block statistics count only for player weapons. In
									// SiegeMode, blocks that are part of the opposing team's
									// trebuchet also count toward SiegeBlocksDestroyed.
									if(owner != null && GunCraftShared.IsPlayerWeapon(weaponInfo.Id)) {
										owner.BlocksDestroyed++;
										if(CurrentGame.Gmmi.CurrentGameMode == GameTypes.SiegeMode && CurrentGame.TrebuchetSections != null) {
											Team victimTeam = owner.Team == Team.XYZ_Red ? Team.XYZ_Blue : Team.XYZ_Red;
											if(CurrentGame.TrebuchetSections.IsTrebuchetBlockLocation(new Vector3uint((uint)i, (uint)j, (uint)k), victimTeam)) {
												owner.SiegeBlocksDestroyed++;
											}
										}
									}
									World.SetBlock(new Vector3uint((uint)i, (uint)j, (uint)k), Block.None);
								}
							}
						}
					}
				}

				// Meteor impacts roll each solid block on the six faces of the cube one step
				// beyond the blast, at centre ± radius. Each roll turns the block into lava if it
				// is below the lava chance, into obsidian if it is below lava plus obsidian, and
				// leaves it alone otherwise. Edge and corner blocks lie on more than one face, so
				// they are rolled more than once.
				if(weaponInfo.Id == WeaponId.XYZ_SuperMeteor || weaponInfo.Id == WeaponId.XYZ_Meteor) {
					float lavaBlock = GetLavaChangePercent();
					// This is a cumulative threshold. For example, halfway through the match the
					// lava chance is 0.6 and the obsidian chance 0.2, so a roll below 0.6 gives
					// lava, a roll from 0.6 up to 0.8 gives obsidian, and anything higher changes
					// nothing.
					float obsidianBlock = GetObsidianChangePercent() + lavaBlock;
					for(int i = xPosition - explosionRadius; i <= xPosition + explosionRadius; i++) {
						for(int j = yPosition - explosionRadius; j <= yPosition + explosionRadius; j++) {
							//Z-
							if(BlockAttributeList.Attributes[(int)World.BlockAt(new Vector3(i, j, zPosition - explosionRadius)).Type].IsSolidBlock) {
								double scale = GunCraftShared.Rng.NextDouble();
								if(scale < lavaBlock) {
									Block lava = new Block(BlockType.XYZ_Lava);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)j, (uint)(zPosition - explosionRadius));
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
								else if(scale < obsidianBlock) {
									Block lava = new Block(BlockType.XYZ_Obsidian);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)j, (uint)(zPosition - explosionRadius));
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
							}
							//Z+
							if(BlockAttributeList.Attributes[(int)World.BlockAt(new Vector3(i, j, zPosition + explosionRadius)).Type].IsSolidBlock) {
								double scale = GunCraftShared.Rng.NextDouble();
								if(scale < lavaBlock) {
									Block lava = new Block(BlockType.XYZ_Lava);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)j, (uint)(zPosition + explosionRadius));
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
								else if(scale < obsidianBlock) {
									Block lava = new Block(BlockType.XYZ_Obsidian);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)j, (uint)(zPosition + explosionRadius));
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
							}
						}
						for(int k = zPosition - explosionRadius; k <= zPosition + explosionRadius; k++) {
							//Y-
							if(BlockAttributeList.Attributes[(int)World.BlockAt(new Vector3(i, yPosition - explosionRadius, k)).Type].IsSolidBlock) {
								double scale = GunCraftShared.Rng.NextDouble();
								if(scale < lavaBlock) {
									Block lava = new Block(BlockType.XYZ_Lava);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)(yPosition - explosionRadius), (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
								else if(scale < obsidianBlock) {
									Block lava = new Block(BlockType.XYZ_Obsidian);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)(yPosition - explosionRadius), (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
							}
							//Y+
							if(BlockAttributeList.Attributes[(int)World.BlockAt(new Vector3(i, yPosition + explosionRadius, k)).Type].IsSolidBlock) {
								double scale = GunCraftShared.Rng.NextDouble();
								if(scale < lavaBlock) {
									Block lava = new Block(BlockType.XYZ_Lava);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)(yPosition + explosionRadius), (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
								else if(scale < obsidianBlock) {
									Block lava = new Block(BlockType.XYZ_Obsidian);
									Vector3uint lavaPos = new Vector3uint((uint)i, (uint)(yPosition + explosionRadius), (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
							}
						}
					}
					for(int j = yPosition - explosionRadius; j <= yPosition + explosionRadius; j++) {
						for(int k = zPosition - explosionRadius; k <= zPosition + explosionRadius; k++) {
							//X-
							if(BlockAttributeList.Attributes[(int)World.BlockAt(new Vector3(xPosition - explosionRadius, j, k)).Type].IsSolidBlock) {
								double scale = GunCraftShared.Rng.NextDouble();
								if(scale < lavaBlock) {
									Block lava = new Block(BlockType.XYZ_Lava);
									Vector3uint lavaPos = new Vector3uint((uint)(xPosition - explosionRadius), (uint)j, (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
								else if(scale < obsidianBlock) {
									Block lava = new Block(BlockType.XYZ_Obsidian);
									Vector3uint lavaPos = new Vector3uint((uint)(xPosition - explosionRadius), (uint)j, (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
							}
							//X+
							if(BlockAttributeList.Attributes[(int)World.BlockAt(new Vector3(xPosition + explosionRadius, j, k)).Type].IsSolidBlock) {
								double scale = GunCraftShared.Rng.NextDouble();
								if(scale < lavaBlock) {
									Block lava = new Block(BlockType.XYZ_Lava);
									Vector3uint lavaPos = new Vector3uint((uint)(xPosition + explosionRadius), (uint)j, (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
								else if(scale < obsidianBlock) {
									Block lava = new Block(BlockType.XYZ_Obsidian);
									Vector3uint lavaPos = new Vector3uint((uint)(xPosition + explosionRadius), (uint)j, (uint)k);
									CurrentGame.Server.AddToBuildCommands(lava, lavaPos);
									World.SetBlock(lavaPos, lava);
								}
							}
						}
					}
				}

				// Player damage pass. A player is skipped if respawning, disconnected, inside a
				// truck or tank (those take damage through the item pass), a spectator, or across
				// the siege barrier. Teammates are spared unless they are the owner, and racers on
				// the same race team are spared likewise. In Onslaught, only AI weapons hurt
				// anyone other than the owner, and in Race, hover drone occupants are skipped.
				foreach(ServerPlayer sp in CurrentGame.Server.Game.Players.Values) {
					if(!sp.IsRespawning && sp.StillConnected) {
						if(!CurrentGame.Server.Game.GameItems.ContainsKey(sp.OccupiedItem) ||
						   (CurrentGame.Server.Game.GameItems[sp.OccupiedItem].ItemType != ItemType.XYZ_Truck && CurrentGame.Server.Game.GameItems[sp.OccupiedItem].ItemType != ItemType.XYZ_Tank)) {
							if(sp.Team != Team.XYZ_Spectator) {
								if(!ExplosionCrossesSiegeBarrier(position, sp.Position)) {
									if(CurrentGame.Server.Game.Players.ContainsKey((byte)controllingPlayerIndex)) {
										if(!CurrentGame.Gmmi.CurrentGameModeHasTeams() || sp.Team != owner.Team || sp.Index == controllingPlayerIndex) {
											if(CurrentGame.Gmmi.CurrentGameMode != GameTypes.Race || sp.RaceTeam != owner.RaceTeam || sp.Index == controllingPlayerIndex || sp.RaceTeam == Team.XYZ_Spectator) {
												if(CurrentGame.Gmmi.CurrentGameMode != GameTypes.Onslaught || GunCraftShared.IsAIWeapon(weaponInfo.Id) || sp.Index == controllingPlayerIndex) {
													if ((CurrentGame.Gmmi.CurrentGameMode != GameTypes.Race) || (!CurrentGame.Server.Game.GameItems.ContainsKey(sp.OccupiedItem)) || (CurrentGame.Server.Game.GameItems[sp.OccupiedItem].ItemType != ItemType.XYZ_HoverDrone)){
														Zone[] zones = sp.GetBestZones(explodeTime);
														if(zones == null) { GunCraftShared.Logger.LogInfo("zones == null"); }
														// Distance is the gap from the blast to the nearest
														// zone sphere surface, clamped at 0. For example, a
														// zone centred 3 away with radius 1 gives 2, and a
														// blast inside any sphere gives 0.
														float distance = float.MaxValue;
														foreach(Zone zone in zones) {
															distance = Math.Max(Math.Min(Vector3.Distance(zone.BoundingSphere.Center, position) - zone.BoundingSphere.Radius, distance), 0f);
														}
														// This strict less-than means a player exactly at
														// the radius takes nothing. The weapon's base Damage
														// must be non-zero, but the amount dealt comes from
														// playerDamage.
														if(distance < explosionRadius && weaponInfo.Projectile.Damage != 0) {
															if(sp.InvincibleUntil < gameTime.TotalGameTime.TotalSeconds && sp.IsFrozen == false) {
																// Damage falls off linearly. For example,
																// playerDamage 100 with radius 5 and distance 2
																// gives (int)(100 * 0.6) = 60. Invincible or frozen
																// players take no hit.
																CurrentGame.Server.AddHit(sp, 0, (byte)controllingPlayerIndex, weaponInfo, (int)(playerDamage * (1 - distance / explosionRadius)));
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				// Game-item damage pass, skipped entirely for XYZ_ItemExplode. An item is hit if
				// the owner or the item's occupant is not in Players, or if neither the team check
				// nor the race team check shields it. In Onslaught, only unoccupied items (index
				// 255) or AI weapons qualify, and AI weapons never hurt the AI enemy item types
				// listed.
				if(weaponInfo.Id != WeaponId.XYZ_ItemExplode) {
					foreach(ServerGameItem sgi in CurrentGame.Server.Game.GameItems.Values) {
						if(!ExplosionCrossesSiegeBarrier(position, sgi.Position)) {
							if(!CurrentGame.Server.Game.Players.ContainsKey((byte)controllingPlayerIndex) || !CurrentGame.Server.Game.Players.ContainsKey(sgi.CurrentOccupyingIndex) || ((!CurrentGame.Gmmi.CurrentGameModeHasTeams() || CurrentGame.Server.Game.Players[sgi.CurrentOccupyingIndex].Team != CurrentGame.Server.Game.Players[(byte)controllingPlayerIndex].Team)
								&& (CurrentGame.Gmmi.CurrentGameMode != GameTypes.Race || CurrentGame.Server.Game.Players[sgi.CurrentOccupyingIndex].RaceTeam != CurrentGame.Server.Game.Players[(byte)controllingPlayerIndex].RaceTeam || CurrentGame.Server.Game.Players[sgi.CurrentOccupyingIndex].RaceTeam == Team.XYZ_Spectator))){
								if(sgi.CurrentOccupyingIndex == 255 || CurrentGame.Gmmi.CurrentGameMode != GameTypes.Onslaught || GunCraftShared.IsAIWeapon(weaponInfo.Id)) {
									if(!GunCraftShared.IsAIWeapon(weaponInfo.Id) || sgi == null || (sgi.ItemType != ItemType.XYZ_GroundAIEnemy && sgi.ItemType != ItemType.XYZ_AerialAIEnemy &&
									      sgi.ItemType != ItemType.XYZ_BazookaSoldierAIEnemy &&
									      sgi.ItemType != ItemType.XYZ_BossAIEnemy &&
									      sgi.ItemType != ItemType.XYZ_GraboidBoss &&
									      sgi.ItemType != ItemType.XYZ_GroundAIEnemy &&
									      sgi.ItemType != ItemType.XYZ_MiniGraboid &&
									      sgi.ItemType != ItemType.XYZ_RifleSoldierAIEnemy &&
									      sgi.ItemType != ItemType.XYZ_SniperSoldierAIEnemy &&
									      sgi.ItemType != ItemType.XYZ_SoldierAIEnemy)) {
										Zone[] zones = sgi.GetBestZones(explodeTime);
										if(zones == null) { GunCraftShared.Logger.LogInfo("zones == null"); }
										float distance = float.MaxValue;
										foreach(Zone zone in zones) {
											distance = Math.Max(Math.Min(Vector3.Distance(zone.BoundingSphere.Center, position) - zone.BoundingSphere.Radius, distance), 0f);
										}
										// Uses less-than-or-equal, unlike the player pass, but an
										// item exactly at the radius still gets
										// (int)(vehicleDamage * 0) = 0.
										if(distance <= explosionRadius) {
											CurrentGame.Server.AddHit(sgi, 0, (byte)controllingPlayerIndex, weaponInfo, (int)(vehicleDamage * (1 - distance / explosionRadius)));
										}
									}
								}
							}
						}
					}
				}

				// A detonated C4 or BouncingBetty is removed from the owner's grenade table by its
				// Id, so it cannot be triggered a second time.
				if(weaponInfo.Id == WeaponId.XYZ_C4 || weaponInfo.Id == WeaponId.XYZ_BouncingBetty) {
					if(CurrentGame.Server.Game.Grenades.ContainsKey((byte)controllingPlayerIndex) &&
					   CurrentGame.Server.Game.Grenades[(byte)controllingPlayerIndex].ContainsKey(Id)) {
						CurrentGame.Server.Game.Grenades[(byte)controllingPlayerIndex].Remove(Id);
					}
				}
				// The broadcast is sent only after all block and damage changes have been applied.
				// The payloads are cast to ushort, which wraps any value outside 0 to 65535.
				SendServerExplodeMessage(controllingPlayerIndex, position, (byte)explosionRadius, weaponInfo, (ushort)playerDamage, (ushort)blockDamage, (ushort)vehicleDamage, explodeTime, Id, remoteIndex);
			}
		}

		/// <summary>
		/// The lava chance falls linearly as the match clock runs, where T is matchLength[11] * 60.
		/// It is capped at 0.8, so it stays at 0.8 for the first quarter of T: at elapsed 0 the
		/// formula gives 1.0, capped to 0.8, and at T it gives 0.2.
		/// </summary>
		static float GetLavaChangePercent() {
			return Math.Min(0.8f, 0.2f + 0.8f * (1-((float)CurrentGame.Server.Game.GameClock.Elapsed.TotalSeconds / (CurrentGame.Gmmi.matchLength[11] * 60))));
		}
		
		/// <summary>
		/// The obsidian chance rises linearly from 0 at elapsed 0 to 0.4 at T, using the same T as
		/// GetLavaChangePercent. Past T it keeps growing.
		/// </summary>
		static float GetObsidianChangePercent() {
			return 0.4f * ((float)CurrentGame.Server.Game.GameClock.Elapsed.TotalSeconds / (CurrentGame.Gmmi.matchLength[11] * 60));
		}

		/// <summary>
		/// Returns true only in SiegeMode or CaptureTheFlag during the build phase, when the two
		/// points lie on opposite sides of the barrier. A point exactly on the barrier counts as
		/// crossing. For example, with the barrier at Z 100, a blast at Z 98 and an item at Z 100
		/// are treated as separated.
		/// </summary>
		internal static bool ExplosionCrossesSiegeBarrier(Vector3 explodePosition, Vector3 itemPosition) {
			if(CurrentGame.Gmmi.CurrentGameMode == GameTypes.SiegeMode || CurrentGame.Gmmi.CurrentGameMode == GameTypes.CaptureTheFlag) {
				if(CurrentGame.Server.Game.InBuildPhase) {
					// An XYZ_XAxis barrier is compared on Z, and any other axis setting is
					// compared on X.
					if(World.BarrierAxis == World.SiegeModeBarrierAxis.XYZ_XAxis) {
						if((explodePosition.Z <= World.BarrierPosition.Z && itemPosition.Z >= World.BarrierPosition.Z) || 
						   	(explodePosition.Z >= World.BarrierPosition.Z && itemPosition.Z <= World.BarrierPosition.Z)) {	        		
							return true;
						}
					}
					else {
						if((explodePosition.X <= World.BarrierPosition.X && itemPosition.X >= World.BarrierPosition.X) ||
						   (explodePosition.X >= World.BarrierPosition.X && itemPosition.X <= World.BarrierPosition.X)) {	        		
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds one REQEXPLODE packet and sends it to every connection reliably and in order on
		/// channel 19. Positions are sent as shorts relative to World.Center. The weapon is
		/// identified either by CustomHash or by a one-byte Id, chosen by the IsCustom flag written
		/// just before it.
		/// </summary>
		internal static void SendServerExplodeMessage(int playerIndex, Vector3 position, byte missileExplosionRadius, WeaponInfo info, ushort payload, ushort blockPayload, ushort vehiclePayload, float explodeTime, ushort myIndex, ushort remoteIndex) {
			NetOutgoingMessage om = CurrentGame.Server.server.CreateMessage();
			om.Write((byte)PacketTypes.REQEXPLODE);
			om.Write((byte)playerIndex);
			om.Write((short)(position.X - World.Center.X));
			om.Write((short)(position.Y - World.Center.Y));
			om.Write((short)(position.Z - World.Center.Z));
			om.Write(missileExplosionRadius);
			om.Write(info.IsCustom);
			if(info.IsCustom) {
				om.Write(info.CustomHash);
			}
			else {
				om.Write((byte)info.Id);
			}
			om.Write(payload);
			om.Write(blockPayload);
			om.Write(vehiclePayload);
			om.Write(explodeTime);
			om.Write(remoteIndex);
			CurrentGame.Server.SendMessage(PacketTypes.REQEXPLODE, om, CurrentGame.Server.server.Connections, NetDeliveryMethod.ReliableOrdered, 19);
		}

		/// <summary>
		/// A block breaks when blockDamage divided by its squared distance from the centre reaches
		/// its strength times BlockStrengthModifier. For example, damage 50 at distance 2 gives 50
		/// / 4 = 12.5, which breaks strength 10 but not strength 15.
		/// </summary>
		internal static bool ShouldBlockBeDestroyed(Vector3 currentBlockPosition, float blockDamage, Vector3 centerExplosionPosition, WeaponId weapon) {
			// When the game mode disables destroyable blocks, no block is ever removed.
			if(!CurrentGame.Gmmi.destroyableBlocks) { return false; }
			Block currentBlock = World.BlockAt(currentBlockPosition);
			if(BlockAttributeList.Attributes[(byte)currentBlock.Type].IsNone || currentBlock.Invincibility)
				return false;
			float blockStrength = BlockAttributeList.Attributes[(byte)currentBlock.Type].Strength * CurrentGame.Gmmi.BlockStrengthModifier;
			float distanceSquared = Vector3.DistanceSquared(centerExplosionPosition, currentBlockPosition);
			// At the centre block the squared distance is 0, so 1 / 0 gives float infinity and any
			// positive damage breaks it. A damage of 0 there gives NaN, which fails the
			// comparison, so the block survives.
			if(blockDamage * (1f / distanceSquared) >= blockStrength)
				return true;
			return false;
		}
	}

	/// <summary>
	/// Adds nothing to Projectile, but takes its Id from the same shared NextId counter.
	/// </summary>
	class Grenade : Projectile { }


}
