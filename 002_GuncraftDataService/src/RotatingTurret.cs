/*
 * Implements a vehicle that flies an elliptical loop around the world's centre, above the top of
 * the world bounds. The owning team's client drives its position, heading and weapon choice in
 * each spatial update, while other clients take the base update path. The turret zeroes its own
 * health when its owner changes, when its flight time runs out outside HideAndACeek mode, or when
 * the local driver dismounts. Board must run before GetSeat or weapon switching, because it fills
 * the three attachment slots they index.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lidgren.Network;

using WeldaVo.GunCraft.SkinnedAnimation;

using BitFactory.Logging;

/// <summary>
/// RotatingTurret
/// </summary>
internal sealed class RotatingTurret : Vehicle
{
    /// <summary>
    /// Half the world's X and Z extents, used as the semi-axes of the loop; for example, bounds
    /// from (0,0,0) to (256,64,128) give 128 and 64.
    /// </summary>
    private readonly float ARM_WIDTH;
    private readonly float ARM_LENGTH;

    private float angle;
    private float flightTimeLeft;

    /// <summary>
    /// Index of the attachment in use; the switch key only toggles it between 0 and 2, so slot 1 is
    /// never selected from here.
    /// </summary>
    private int activeWeapon;
    /// <summary>
    /// Kept outside the attachment list, created in Board only in HideAndACeek mode, and fired with
    /// its own key.
    /// </summary>
    private WeaponInstance massiveExplosion;

    internal RotatingTurret(byte uid, short puid, bool drop = false) : base(uid, puid, drop, CreatureKind.XYZ_AC1337)
    {
		IsFrozen = true;
		IsHidden = true;

		InitialLife = 2500;
		RemainingLife = InitialLife;

		SetTimerRunning(false);

		Vector3 armDims = WorldManager.WorldBounds.Max - WorldManager.WorldBounds.Min;
		ARM_WIDTH = armDims.X / 2.0f;
		ARM_LENGTH = armDims.Z / 2.0f;

		if (GameState.Session.Mode == GameMode.HideAndACeek)
		{
			// Spreads turrets evenly by uid: with 4 matching entities, uid 1 starts at π/2 and uid
			// 2 at π.
			angle = uid * (2.0f * (float)Math.PI) / GameContext.Session.CountMatchingEntities();
			IsDestroyed = true;
		}
		else
			angle = RandomExtensions.NextFloat(SceneObject.RandomSource, 0.0f, 2.0f * (float)Math.PI);

		flightTimeLeft = 60.0f;
		activeWeapon = 0;

		SetBehaviour(new CooldownResetter(this));
		SetController(new GameplayScreen(this));

        AddSlot("AC1337", Loop.XYZ_SINALLoop);

        // Six spheres along the Z axis at height 4 form the body, with a smaller one at the rear,
        // and fourteen at height 5 and z = -2 form a symmetric span out to x = ±28, whose last
        // pair shrinks to radius 2; the overlay list repeats the same twenty.
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, 0.0f), 4.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, 4.0f), 4.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, -4.0f), 4.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, 8.0f), 4.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, -8.0f), 4.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, -12.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(4.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-4.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(8.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-8.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(12.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-12.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(16.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-16.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(20.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-20.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(24.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-24.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(28.0f, 5.0f, -2.0f), 2.0f), 1.0f));
		Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-28.0f, 5.0f, -2.0f), 2.0f), 1.0f));

		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, 0.0f), 4.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, 4.0f), 4.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, -4.0f), 4.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, 8.0f), 4.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, -8.0f), 4.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(0.0f, 4.0f, -12.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(4.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-4.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(8.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-8.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(12.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-12.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(16.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-16.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(20.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-20.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(24.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-24.0f, 5.0f, -2.0f), 3.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(28.0f, 5.0f, -2.0f), 2.0f), 1.0f));
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUp, new BoundingSphere(new Vector3(-28.0f, 5.0f, -2.0f), 2.0f), 1.0f));

		UpdateBounds();

		SetIsActive(true);
		SetLocked(true);
	}

	protected internal override void UpdateSpatialIndex(GameTime gameTime)
	{
		// A turret whose owner no longer matches its spawner is zeroed and deactivated at once,
		// and the early return also skips the bone update below.
		if (OwnerId != SpawnOwnerId)
		{
			RemainingLife = 0;
			Deactivate(gameTime);
			return;
		}

        if (GameContext.Session.GetLocalTeamId() == OwnerId)
        {
            foreach (WeaponInstance ac1337 in GetAttachments())
            {
                ac1337.Update(gameTime);
            }

			// Always true outside HideAndACeek mode; in that mode it needs at most two active
			// players.
			bool canFireMassiveWeapon = GameState.Session.Mode != GameMode.HideAndACeek || CanFireMassiveExplosion();

            if (InputBindings.IsBinding23Down())
            {
                if (canFireMassiveWeapon)
                {
                    // The driver's current weapon follows the toggle, so firing uses the newly
                    // selected slot.
                    activeWeapon = (activeWeapon == 0) ? 2 : 0;

                    if (GetDriver() != null)
                        GetDriver().GetWeapons().Current = GetAttachments()[activeWeapon];
                }
            }

            if (massiveExplosion != null)
            {
                massiveExplosion.Update(gameTime);

                if (InputBindings.IsBinding17Down() && GetDriver() != null)
                    GetDriver().GetWeapons().TryFire(massiveExplosion, Position, GameContext.Session.Camera.GetForward(), 0.0f, gameTime, GetDriver().GetPositions());
            }

            // The count check guards index 1; while the massive weapon is allowed, slot 1 is
            // swapped for a MiniGatling with the same owner, and the kind check keeps the swap
            // from repeating.
            if (GameState.Session.Mode == GameMode.HideAndACeek && GetAttachments().Count > 2)
            {
                if (canFireMassiveWeapon && GetAttachments()[1].Data.Kind == WeaponKind.XYZ_AC1337MassiveExplosion)
                {
                    GetAttachments()[1] = new WeaponInstance(WeaponKind.XYZ_MiniGatling, GetAttachments()[1].Owner);
                }
            }

			// Uses the angle from the previous update, because angle only advances below; with the
			// example bounds and angle 0, the centre (128,32,64) plus (128,0,0) gives x 256, z 64.
			Position = (WorldManager.WorldBounds.Max + WorldManager.WorldBounds.Min) / 2.0f + new Vector3(
				ARM_WIDTH * (float)Math.Cos(angle),
				0.0f,
				ARM_LENGTH * (float)Math.Sin(angle));

			// Flies 10 units above the top of the world, but never lower than half a chunk's
			// height.
			Position.Y = Math.Max(WorldManager.WorldBounds.Max.Y + 10.0f, Chunk.ChunkSize.Y / 2.0f);

            // Moves 10 units per second along a circle of radius ARM_WIDTH; with ARM_WIDTH 128 at
            // 60 frames per second, this adds about 0.0013 radians per frame.
            angle += 10.0f * (float)gameTime.ElapsedGameTime.TotalSeconds / ARM_WIDTH;
			if (GameState.Session.Mode != GameMode.HideAndACeek)
			{
				flightTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (flightTimeLeft < 0.0f)
					RemainingLife = 0;
			}

			// The gun angle follows the negated camera yaw, and the body heading follows the
			// negated loop angle.
			Scale = -GameContext.Session.Camera.GetYaw();
			Yaw = -angle;
		}

		base.UpdateSpatialIndex(gameTime);

		//update the gun bone
		Animator.GetBoneTransforms().CopyTo(BoneMatrices, 0);

		//perform the gun rotation using gun pitch
		int gunBoneIdx = SkinData.BoneIndices["Gun"];
		// Runs on every client: the pose is recopied each frame, so the Scale rotation is applied
		// once and does not build up.
		BoneMatrices[gunBoneIdx] = Matrix.CreateRotationY(Scale) * BoneMatrices[gunBoneIdx];

		Animator.UpdateWorldTransforms(Matrix.Identity, BoneMatrices);
		Animator.UpdateSkinTransforms();
	}

	internal override void OnUpdate(GameTime gameTime)
	{
		// Skipped only on the client whose local player is driving, because that client sets
		// position and heading itself in UpdateSpatialIndex.
		if (GetDriver() != GameContext.Session.GetLocalPlayer())
			base.OnUpdate(gameTime);
	}

	protected internal override Vector3 GetSeatOffset()
	{
		if (GetDriver() == null)
			return new Vector3(0.0f, 0.0f, 0.0f);

		// World matrices rotate by Yaw, so rotating by -Yaw brings the driver's offset from the
		// turret into the turret's own frame.
		return Vector3.Transform(GetDriver().Position - Position, Matrix.CreateRotationY(-Yaw));
	}

	protected internal override WeaponInstance GetSeat()
	{
		// Returns slot 0 or 2, whichever the switch key chose, and expects Board to have filled
		// the list.
		return GetAttachments()[activeWeapon];
	}

	internal override void Board(PlayerCharacter other, bool force)
	{
        // Rebuilds the slots in a fixed order, AC1337 at 0, AC1337MassiveExplosion at 1 and
        // AC1337Artillery at 2, each owned by the boarding player; activeWeapon is kept, so
        // reboarding restores the last choice.
        GetAttachments().Clear();
        GetAttachments().Add(new WeaponInstance(WeaponKind.XYZ_AC1337, other));
        GetAttachments().Add(new WeaponInstance(WeaponKind.XYZ_AC1337MassiveExplosion, other));
        GetAttachments().Add(new WeaponInstance(WeaponKind.XYZ_AC1337Artillery, other));

		if (GameState.Session.Mode == GameMode.HideAndACeek)
		{
			massiveExplosion = new WeaponInstance(WeaponKind.XYZ_AC1337MotherLoad, other);
        }

		other.GetWeapons().Current = GetAttachments()[activeWeapon];

		if (other == GameContext.Session.GetLocalPlayer())
		{
			// Snaps the local rider's turret onto the loop at once; atan2 points Yaw from the
			// centre out to the turret, giving 0 when angle is 0, and the next spatial update sets
			// it to -angle.
			Vector3 center = (WorldManager.WorldBounds.Max + WorldManager.WorldBounds.Min) / 2.0f;
			Position = center + new Vector3(
				ARM_WIDTH * (float)Math.Cos(angle),
				0.0f,
				ARM_LENGTH * (float)Math.Sin(angle));
			Position.Y = Math.Max(WorldManager.WorldBounds.Max.Y + 10.0f, Chunk.ChunkSize.Y / 2.0f);

			Yaw = (float)Math.Atan2(Position.Z - center.Z, Position.X - center.X);
			Scale = -0.7853982f;

			other.Animator.SetViewMode(CameraMode.XYZ_ThirdPerson);
		}

		base.Board(other, false);
	}

	internal override void Dismount(PlayerCharacter other)
	{
		// Only the local driver's own dismount destroys the turret; remote players and non-drivers
		// just go through the base dismount.
		if (GetDriver() == GameContext.Session.GetLocalPlayer() && GetDriver() == other)
		{
			GetDriver().Animator.SetViewMode(CameraMode.XYZ_FirstPerson);
			GetDriver().ExitVehicle();
			RemainingLife = 0;
			Deactivate(new GameTime());
		}

		base.Dismount(other);
	}

	internal override void ApplyNetworkUpdate(NetIncomingMessage msg, bool isFromClient, byte senderUid)
	{
		// The base reads the message first; the rest acts only on client updates for a turret
		// spawned by the local team.
		base.ApplyNetworkUpdate(msg, isFromClient, senderUid);

		if (isFromClient && SpawnOwnerId == GameContext.Session.GetLocalTeamId())
		{
			// After re-requesting entry, the first weapon slot holding an AC1337 item is pointed
			// at this turret, and the search stops there.
			GameContext.Session.GetLocalPlayer().RequestVehicleEntry(ObjectId, false);

			foreach (Occupant net in GameContext.Session.GetLocalPlayer().WeaponSlots)
				if (net != null)
					if (net.Item.ItemType == VehicleKind.XYZ_AC1337)
					{
						((TurretSlot)(object)net.Item).turret = this;

						return;
					}
		}
	}

	protected internal override void SpawnDamageEffects(GameTime gameTime)
	{
		// The spawning client notifies others of the driver's exit before dismounting it, then
		// drops every AC1337 item in the local player's slots and marks each one inactive and
		// unowned; other clients only dismount the driver.
		if (SpawnOwnerId == GameContext.Session.GetLocalTeamId())
		{
			if (GetDriver() != null)
			{
				PlayerCharacter.NotifyVehicleExit(ObjectId, GetDriver().PlayerId);
				Dismount(GetDriver());
			}

			foreach (Occupant player in GameContext.Session.GetLocalPlayer().WeaponSlots)
				if (player != null && player.Item.ItemType == VehicleKind.XYZ_AC1337)
				{
					player.Item.SendDropRequest(GameContext.Session.GetLocalPlayer());
					player.IsActive = false;
					player.IsOwned = false;
				}
		}
		else if (GetDriver() != null)
		{
			Dismount(GetDriver());
		}

		base.SpawnDamageEffects(gameTime);
	}

	/// <summary>
	/// Gets the world matrix of the turret
	/// </summary>
	protected internal override Matrix GetWorldMatrix()
	{
		return Matrix.CreateRotationY(Yaw) *
				Matrix.CreateTranslation(Position);
	}

	internal override void OnAnimate(float amount)
	{
		// Draws the spawning player's name colour as an outline at height 4, the centre height of
		// the body spheres.
		DrawOutlineBillboard(amount, 20.0f, 8.0f, GameContext.Session.Players[SpawnOwnerId].GetNameColor(), new Vector3(0.0f, 4.0f, 0.0f));
	}

	private bool CanFireMassiveExplosion()
	{
		// Two or fewer active players counts as allowed; this check only matters in HideAndACeek
		// mode.
		return GameContext.Session.CountActivePlayers() <= 2;
	}

};
