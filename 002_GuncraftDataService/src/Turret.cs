/*
 * Drives an automated gun that searches for, tracks and fires at targets, but only on the machine
 * whose local team id matches its owner id; elsewhere it runs just the base update.
 * UpdateSpatialIndex searches with IsCandidate and a cone filter while CurrentTarget is null, then
 * keeps the target with IsValidTarget. The fireTime and canFire fields together form the
 * burst-and-cooldown cycle.
 */
using System;
using Microsoft.Xna.Framework;

internal sealed class Turret : AimingCharacter
{
	float sweepTime;

	float fireTime;

	bool canFire;

	static float maxBurstTime = 3.0f;

	internal Turret(byte ownerId, short id, bool net = false)
      : base(ownerId, id, net, CreatureKind.XYZ_AITurret)
	{
		this.SetBehaviour(new CooldownResetter(this));
		this.AddSlot(ResourceStrings.ResolveString(474067800), WeldaVo.GunCraft.SkinnedAnimation.Loop.Repeat);
		this.InitialLife = this.RemainingLife = 400;

		// The firing path in UpdateSpatialIndex uses Attachment and is reached only when OwnerId
		// matches the local team id, the same condition checked here.
		if (ownerId == GameContext.Session.GetLocalTeamId())
		{
			this.Attachment = new WeaponInstance(WeaponKind.Mg42, GameContext.Session.Players[ownerId]);
		}

		this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Torso, new BoundingSphere(new Vector3(0, 0.5f, 0), 0.75f), 1));
		this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Torso, new BoundingSphere(new Vector3(0, 1.5f, 0), 0.75f), 1));
		this.Primitives.Add(new Hitbox(HitboxKind.Torso, new BoundingSphere(new Vector3(0, 0.5f, 0), 0.7f), 1));
		this.Primitives.Add(new Hitbox(HitboxKind.Torso, new BoundingSphere(new Vector3(0, 1.5f, 0), 0.7f), 1));
		this.UpdateBounds();
		this.fireTime = 0.0f;
		this.canFire = true;

		// NearestDistance serves as the aim cone half-angle (45 degrees, compared as a dot product
		// against its cosine), and ClosestDistance as the tracking range.
		this.NearestDistance = MathHelper.PiOver4;
		this.ClosestDistance = 40.0f;
		this.RotationSpeed = 2.0f;
		this.TurnSpeed = 3.0f;

		if (GameContext.Session.Players.ContainsKey(this.SpawnOwnerId))
		{
			this.SetMode(GameContext.Session.Players[this.SpawnOwnerId].Team);
		}
	}

	protected internal override void UpdateSpatialIndex(GameTime gameTime)
	{
		this.sweepTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		// When the owner matches the local team but not the spawn owner, the turret is removed by
		// zeroing its life instead of running its logic.
		if (this.OwnerId == GameContext.Session.GetLocalTeamId() && this.OwnerId != this.SpawnOwnerId)
		{
			this.RemainingLife = 0;
			base.UpdateSpatialIndex(gameTime);
			return;
		}

		if (this.OwnerId != GameContext.Session.GetLocalTeamId())
		{
			base.UpdateSpatialIndex(gameTime);
			return;
		}

		Vector3 forward;
		Matrix rotation = Matrix.CreateRotationX(-this.Scale) * Matrix.CreateRotationY(this.Yaw);
		forward = Vector3.Transform(Vector3.Forward, rotation);

		if (this.CurrentTarget == null)
		{
			// With no target it spins at RotationSpeed radians per second while pitch swings
			// between -pi/12 and +pi/12 (15 degrees) with sweepTime.
			this.Yaw += this.RotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
			this.Scale = (float)(Math.PI * 1 / 12 * Math.Sin(this.sweepTime));

			if (
			  this.FindTarget(
					this.IsCandidate,
					(SceneObject obj, Vector3 direction, Vector3 facing, float angle, float range) =>
						{
							if (Vector3.Dot(direction, facing) < Math.Cos(this.NearestDistance))
							{
								return false;
							}

							if ((obj.Position - this.Position).Length() > range)
							{
								return false;
							}

							// A match needs the direction inside the 45-degree cone, the object no
							// farther than range, and angle strictly within plus or minus pi/8
							// (22.5 degrees).
							return angle > -(Math.PI * 1.0 / 8.0) && angle < Math.PI * 1.0 / 8.0;
						}))
			{
				this.fireTime = 0.0f;
				this.canFire = true;
			}
		}
		else
		{
			if (!this.TrackTarget(this.IsValidTarget, gameTime, forward))
			{
				this.fireTime = 0.0f;
				this.canFire = true;
			}
			else
			{
				this.GetBonePosition(ResourceStrings.ResolveString(474067850));
				if (this.fireTime < maxBurstTime && this.canFire)
				{
					GameContext.Session.GetLocalPlayer().GetWeapons().TryFire(this.Attachment, this.GetPositions()[0], forward, 0.0f, gameTime, this.GetPositions());
					this.fireTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
				}
				else
				{
					// Once a burst reaches maxBurstTime, fireTime drains at twice real time and
					// firing stays blocked until it is back to zero, so a full 3-second burst
					// gives 1.5 seconds of cooldown.
					this.fireTime -= (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
					if (this.fireTime > 0.0f)
					{
						this.canFire = false;
					}
					else
					{
						this.canFire = true;
					}
				}
			}
		}

		this.Attachment.Update(gameTime);

		base.UpdateSpatialIndex(gameTime);
	}

	bool IsCandidate(SceneObject obj)
	{
		if (obj.Primitives.Count <= 0)
		{
			return false;
		}

		if (this.CanTargetEntity(obj as PlayerCharacter))
		{
			return true;
		}

		if (this.CanAttackOwner(obj as Vehicle))
		{
			return true;
		}

		return this.IsSpecialUnit(obj as Unit);
	}

	bool IsValidTarget(SceneObject obj, float distance, float dot, float angle)
	{
		if (!obj.IsActive)
		{
			return false;
		}

		// Written as a negation so the distance must be strictly under ClosestDistance (40).
		if (!(distance < this.ClosestDistance))
		{
			return false;
		}

		if (dot < Math.Cos(this.NearestDistance))
		{
			return false;
		}

		if (angle <= -(Math.PI * 1.0 / 8.0))
		{
			return false;
		}

		if (angle >= Math.PI * 1.0 / 8.0)
		{
			return false;
		}

		if (AimingCharacter.IsLineOfSightBlocked(obj.Position - this.Position, this.Position))
		{
			return false;
		}

		return this.IsAlive(obj as PlayerCharacter) || this.CanAttackFrom(obj as Vehicle) || obj is Unit;
	}
}
