/*
 * A drivable catapult vehicle. The local driver holds a binding to build charge, which scales
 * launch speed. Fire starts a short delay, after which the owning client spawns and queues one
 * projectile from a bone position along the camera's forward direction. Fire and SendCatapultSync
 * each set a six-second cooldown, which UpdateSpatialIndex counts down before charge can build
 * again. While no cooldown runs, DrawAimIndicator steps a ballistic path through the block world
 * and draws a textured quad where it lands, turned to face the side it hits.
 */
using WeldaVo.GunCraft;
using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed class Catapult : Vehicle
{
	/// <summary>
	/// Set by Fire and cleared by UpdateSpatialIndex once launchTimer passes 0.1 seconds. While it
	/// is true, the cooldown does not count down and no charge is added.
	/// </summary>
	private bool launchPending;

	private float launchTimer;

	/// <summary>
	/// Sampled path points, rebuilt on each TraceTrajectory call. DrawAimIndicator places the
	/// marker at the last one.
	/// </summary>
	private readonly List<Vector3> trajectory = new List<Vector3>();

	private BasicEffect indicatorEffect;

	private VertexBuffer indicatorVertices;

	private FieldInfo listItemsField;

	/// <summary>
	/// Seconds until the catapult can charge and show its aim marker again. Fire and
	/// SendCatapultSync set it to 6.
	/// </summary>
	private float cooldown;

	/// <summary>
	/// Seconds the charge binding has been held, capped at FullChargeTime. It is reset to zero on
	/// boarding, on dismounting and when a cooldown ends.
	/// </summary>
	private float charge;

	/// <summary>
	/// Mutable static tuning shared by every catapult; GetLaunchPower reads these values on each
	/// call.
	/// </summary>
	internal static float MinPowerScale = 0.5f;

	internal static float MaxPowerScale = 1f;

	internal static float FullChargeTime = 2f;

	internal Catapult(byte ownerId, short objectId, bool isRemote = false) : base(ownerId, objectId, isRemote, CreatureKind.XYZ_Catapult)
	{
		this.RemainingLife = 500;
		this.InitialLife = 500;
		this.SetSeatIndex(4);
		this.AddSlot(ResourceStrings.ResolveString(474070168), WeldaVo.GunCraft.SkinnedAnimation.Loop.None);
		this.AddSlot(ResourceStrings.ResolveString(474070201), WeldaVo.GunCraft.SkinnedAnimation.Loop.None);
		this.AddSlot(ResourceStrings.ResolveString(474070107), WeldaVo.GunCraft.SkinnedAnimation.Loop.None);
		this.SetBehaviour(new MountPoint(this, new Vector3(1.7f, 1.8f, 1f), null));
		// The same two spheres, one ahead of and one behind the origin along Z, go into both the
		// overlay and the regular primitive lists. UpdateBounds runs afterwards so the bounds
		// cover them.
		this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1f, 0.7f), 1.2f), 1f));
		this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1f, -1.5f), 1.2f), 1f));
		this.Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1f, 0.7f), 1.2f), 1f));
		this.Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1f, -1.5f), 1.2f), 1f));
		this.UpdateBounds();
		this.SetController(new ZoomLimitedScreen(this, 0.19634955f, 0.3926991f));
		this.SetCharge(0f);
		this.launchPending = false;
		this.launchTimer = 0f;
		// Creates the indicator's effect and vertex buffer from the device, so a graphics device
		// must exist when a catapult is built.
		this.InitializeIndicator();
	}

	internal float GetCooldown()
	{
		return this.cooldown;
	}

	private void SetCooldown(float value)
	{
		this.cooldown = value;
	}

	internal float GetCharge()
	{
		return this.charge;
	}

	private void SetCharge(float value)
	{
		this.charge = value;
	}

	internal float GetLaunchPower()
	{
		// Maps charge linearly onto the power scale. With the default statics, 0 s gives 0.5, 1 s
		// gives 0.5 + 0.5 × 1 / 2 = 0.75, and a full 2 s gives 1.0.
		float minimum = Catapult.MinPowerScale;
		float range = Catapult.MaxPowerScale - Catapult.MinPowerScale;
		return minimum + range * this.GetCharge() / Catapult.FullChargeTime;
	}

	private void InitializeIndicator()
	{
		this.indicatorEffect = new BasicEffect(GameContext.GetDevice());
		this.indicatorVertices = new VertexBuffer(GameContext.GetDevice(), typeof(VertexPositionTexture), 8, BufferUsage.WriteOnly);
		List<VertexPositionTexture> vertices = new List<VertexPositionTexture>();
		this.listItemsField = typeof(List<VertexPositionTexture>).GetField(ResourceStrings.ResolveString(474080562), BindingFlags.Instance | BindingFlags.NonPublic);
		// Six vertices form a unit square in the XZ plane as two triangles. Each texture
		// coordinate is an AimMarker edge divided by the secondary texture's size, so the quad
		// shows only that sprite.
		vertices.Add(new VertexPositionTexture(new Vector3(-0.5f, 0f, -0.5f), new Vector2((float)SpriteAtlas.AimMarker.X / (float)SpriteHelper.secondaryTexture.Width, (float)SpriteAtlas.AimMarker.Y / (float)SpriteHelper.secondaryTexture.Height)));
		List<VertexPositionTexture> target = vertices;
		Vector3 corner = new Vector3(0.5f, 0f, -0.5f);
		Rectangle source = SpriteAtlas.AimMarker;
		target.Add(new VertexPositionTexture(corner, new Vector2((float)source.Right / (float)SpriteHelper.secondaryTexture.Width, (float)SpriteAtlas.AimMarker.Y / (float)SpriteHelper.secondaryTexture.Height)));
		vertices.Add(new VertexPositionTexture(new Vector3(-0.5f, 0f, 0.5f), new Vector2((float)SpriteAtlas.AimMarker.X / (float)SpriteHelper.secondaryTexture.Width, (float)SpriteAtlas.AimMarker.Bottom / (float)SpriteHelper.secondaryTexture.Height)));
		vertices.Add(new VertexPositionTexture(new Vector3(0.5f, 0f, -0.5f), new Vector2((float)SpriteAtlas.AimMarker.Right / (float)SpriteHelper.secondaryTexture.Width, (float)SpriteAtlas.AimMarker.Y / (float)SpriteHelper.secondaryTexture.Height)));
		vertices.Add(new VertexPositionTexture(new Vector3(0.5f, 0f, 0.5f), new Vector2((float)SpriteAtlas.AimMarker.Right / (float)SpriteHelper.secondaryTexture.Width, (float)SpriteAtlas.AimMarker.Bottom / (float)SpriteHelper.secondaryTexture.Height)));
		vertices.Add(new VertexPositionTexture(new Vector3(-0.5f, 0f, 0.5f), new Vector2((float)SpriteAtlas.AimMarker.X / (float)SpriteHelper.secondaryTexture.Width, (float)SpriteAtlas.AimMarker.Bottom / (float)SpriteHelper.secondaryTexture.Height)));
		// The list's own array is read by a field name that is a hidden string; ToArray gives the same items.
		VertexPositionTexture[] items = vertices.ToArray();
		this.indicatorVertices.SetData<VertexPositionTexture>(items, 0, 6);
	}

	protected internal override void UpdateSpatialIndex(GameTime gameTime)
	{
		// Three exclusive stages: a pending launch waits out its delay, otherwise a running
		// cooldown counts down, otherwise the local driver may charge.
		if (this.launchPending)
		{
			this.launchTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
			// Charge is left untouched during this 0.1 s wait, so the shot uses the power that had
			// been reached when Fire was called.
			if (this.launchTimer > 0.1f)
			{
				this.launchPending = false;
				// Only the owning client creates the projectile; other clients just clear the
				// pending flag.
				if (OwnerId == GameContext.Session.GetLocalTeamId())
				{
					Vector3 origin = this.GetBonePosition(ResourceStrings.ResolveString(474073507));
					Vector3 direction = GameContext.Session.Camera.GetForward();
					// Speed is launch power times the weapon stats' base size, the same product
					// TraceTrajectory uses for its path.
					float speed = this.GetLaunchPower() * this.GetAttachments()[0].Data.Stats.GetBaseSize();
					Projectile projectile = GameContext.Session.GetLocalPlayer().GetWeapons().FireShots(origin, direction, this.GetAttachments()[0].Data, false, speed, 0f, (float)NetTime.Now, 0, this.GetPositions());
					// When FireShots returns null, nothing is queued. Otherwise the shot is queued
					// under the projectile's Id.
					if (projectile != null)
					{
						GameContext.Session.GetLocalPlayer().GetWeapons().QueueShot(origin, direction, this.GetAttachments()[0].Data, false, projectile.Id, speed, 0f, this.GetPositions());
						projectile.Index = projectile.Id;
					}
				}
			}
		}
		else if (this.GetCooldown() > 0f)
		{
			this.SetCooldown(this.GetCooldown() - (float)gameTime.ElapsedGameTime.TotalSeconds);
			// When the countdown crosses zero, animation state 2 is applied and charge is cleared,
			// so charging can start again.
			if (this.GetCooldown() <= 0f)
			{
				this.ApplyAnimationState(2);
				this.SetCharge(0f);
			}
		}
		else if (this.GetDriver() == GameContext.Session.GetLocalPlayer() && InputBindings.IsBinding13Active(true))
		{
			// Charge grows by frame time while the binding is held. At 60 frames per second it
			// reaches the 2 s cap after about 120 frames.
			this.SetCharge(Math.Min(this.GetCharge() + (float)gameTime.ElapsedGameTime.TotalSeconds, Catapult.FullChargeTime));
		}
		// GetSeat, the firing path and TraceTrajectory index attachment 0 directly and rely on
		// Board having added it.
		if (this.GetAttachments().Count > 0)
		{
			this.GetAttachments()[0].Update(gameTime);
		}
		base.UpdateSpatialIndex(gameTime);
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override WeaponInstance GetSeat()
	{
		return this.GetAttachments()[0];
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected internal override Vector3 GetSeatOffset()
	{
		return new Vector3(1f, 1.5f, 1f);
	}

	internal override void Board(PlayerCharacter player, bool isRemote)
	{
		// Clearing the list first leaves exactly one catapult weapon at index 0, owned by the
		// player who boards.
		this.GetAttachments().Clear();
		this.GetAttachments().Add(new WeaponInstance(WeaponKind.Catapult, player));
		player.GetWeapons().Current = this.GetAttachments()[0];
		this.SetCharge(0f);
		if (player == GameContext.Session.GetLocalPlayer())
		{
			// The local camera starts aimed where the catapult points. Its pitch is taken as
			// -Scale, the same tilt TraceTrajectory gives its launch direction.
			GameContext.Session.Camera.SetYaw(this.Yaw);
			GameContext.Session.Camera.SetPitch(-this.Scale);
		}
		base.Board(player, false);
	}

	internal override void Dismount(PlayerCharacter player)
	{
		// Only the driver's weapon is reset; charge is cleared whoever leaves.
		if (this.GetDriver() == player)
		{
			this.GetDriver().ResetWeapon();
		}
		this.SetCharge(0f);
		base.Dismount(player);
	}

	internal void SendCatapultSync()
	{
		// Only the owning client sends the sync, reliably ordered on channel 30, carrying a byte
		// tag, the local team id and this object's id. The cooldown is set on every client
		// regardless.
		if (OwnerId == GameContext.Session.GetLocalTeamId())
		{
			NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
			message.Write((byte)42);
			message.Write(GameContext.Session.GetLocalTeamId());
			message.Write(this.ObjectId);
			GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 30);
		}
		this.SetCooldown(6f);
	}

	internal void Fire()
	{
		// The cooldown starts here but only begins counting down once UpdateSpatialIndex has
		// resolved the pending launch.
		this.launchPending = true;
		this.launchTimer = 0f;
		this.ApplyAnimationState(1);
		this.SetCooldown(6f);
	}

	internal override void OnUpdate(GameTime gameTime)
	{
		base.OnUpdate(gameTime);
	}

	internal void DrawAimIndicator()
	{
		if (this.GetDriver() == GameContext.Session.GetLocalPlayer() && this.GetCooldown() <= 0f)
		{
			Vector3 surfaceNormal = this.TraceTrajectory();
			// Depth and blend states are saved here and restored after drawing, so the marker's
			// alpha blending does not carry into later draws.
			DepthStencilState previousDepth = GameContext.GetDevice().DepthStencilState;
			BlendState previousBlend = GameContext.GetDevice().BlendState;
			GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
			GameContext.GetDevice().BlendState = BlendState.AlphaBlend;
			this.indicatorEffect.Projection = GameContext.Session.Camera.GetProjection();
			this.indicatorEffect.View = GameContext.Session.Camera.GetView();
			Matrix orientation = Matrix.Identity;
			// The quad lies flat facing up, and each rotation turns that face toward the returned
			// normal. For example, RotationZ(-π/2) maps Up (0,1,0) to Right (1,0,0).
			if (surfaceNormal == Vector3.Up)
			{
				orientation = Matrix.Identity;
			}
			else if (surfaceNormal == Vector3.Down)
			{
				orientation = Matrix.CreateRotationX(3.1415927f);
			}
			else if (surfaceNormal == Vector3.Right)
			{
				orientation = Matrix.CreateRotationZ(-1.5707964f);
			}
			else if (surfaceNormal == Vector3.Left)
			{
				orientation = Matrix.CreateRotationZ(1.5707964f);
			}
			else if (surfaceNormal == Vector3.Backward)
			{
				orientation = Matrix.CreateRotationX(1.5707964f);
			}
			else if (surfaceNormal == Vector3.Forward)
			{
				orientation = Matrix.CreateRotationX(-1.5707964f);
			}
			// The quad is scaled to 3 units wide, then oriented, then moved to the landing point.
			this.indicatorEffect.World = Matrix.CreateScale(3f) * orientation * Matrix.CreateTranslation(this.trajectory[this.trajectory.Count - 1]);
			this.indicatorEffect.TextureEnabled = true;
			this.indicatorEffect.Texture = SpriteHelper.secondaryTexture;
			GameContext.GetDevice().SetVertexBuffer(this.indicatorVertices);
			this.indicatorEffect.CurrentTechnique.Passes[0].Apply();
			GameContext.GetDevice().DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
			GameContext.GetDevice().DepthStencilState = previousDepth;
			GameContext.GetDevice().BlendState = previousBlend;
		}
	}

	protected internal override Matrix GetWorldMatrix()
	{
		// Uses yaw and position only, so the launch offset in TraceTrajectory turns with yaw
		// alone.
		return Matrix.CreateRotationY(this.Yaw) * Matrix.CreateTranslation(this.Position);
	}

	private Vector3 TraceTrajectory()
	{
		this.trajectory.Clear();
		Vector3 origin = Vector3.Transform(new Vector3(0f, 3.24712f, 0.805027f), this.GetWorldMatrix());
		Vector3 direction = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationX(-this.Scale) * Matrix.CreateRotationY(this.Yaw));
		// This is the launch speed, multiplied onto the unit direction to give the velocity.
		float deltaT = this.GetLaunchPower() * this.GetAttachments()[0].Data.Stats.GetBaseSize();
		Vector3 velocity = deltaT * Vector3.Normalize(direction);
		float time = 0f;
		Vector3 point;
		do
		{
			// Position at time t under a downward gravity of 9.8, hence the -4.9 t² term. For
			// example, an upward speed of 10 gives a rise of 10 - 4.9 = 5.1 after one second.
			point = origin + velocity * time + new Vector3(0f, -4.9f, 0f) * time * time;
			// The Count check records the first sample even inside a solid block, so trajectory is
			// never empty when DrawAimIndicator reads its last point.
			if (TileTable.Tiles[(int)WorldManager.GetBlockAt(point).Type].IsSolid && this.trajectory.Count > 0)
			{
				Vector3 impactVelocity = velocity + new Vector3(0f, -9.8f, 0f) * time;
				// The dominant axis of the impact velocity picks the face that was hit, and the
				// returned normal points against the motion. Velocity (0,-3,8) has Z dominant and
				// positive, so the result is Forward, which is (0,0,-1). Ties fall through: Y wins
				// only when strictly larger than Z.
				Vector3 magnitude = new Vector3(Math.Abs(impactVelocity.X), Math.Abs(impactVelocity.Y), Math.Abs(impactVelocity.Z));
				bool mostlyX = magnitude.X > magnitude.Y && magnitude.X > magnitude.Z;
				if (mostlyX)
				{
					bool positiveX = impactVelocity.X > 0f;
					Vector3 result;
					if (positiveX)
					{
						result = Vector3.Left;
						return result;
					}
					result = Vector3.Right;
					return result;
				}
				else
				{
					if (magnitude.Y > magnitude.Z)
					{
						bool positiveY = impactVelocity.Y > 0f;
						Vector3 result;
						if (positiveY)
						{
							result = Vector3.Down;
							return result;
						}
						result = Vector3.Up;
						return result;
					}
					else
					{
						bool positiveZ = impactVelocity.Z > 0f;
						Vector3 result;
						if (positiveZ)
						{
							result = Vector3.Forward;
							return result;
						}
						result = Vector3.Backward;
						return result;
					}
				}
			}
			else
			{
				this.trajectory.Add(point);
				time += 0.016f;
			}
		}
		while (point.Y > -10f);
		return Vector3.Up;
	}

	internal bool IsSiegeWeapon()
	{
		return true;
	}

	internal override Vector4 GetTint()
	{
		return Vector4.One;
	}
}
