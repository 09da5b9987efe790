/*
 * Models a fixed cannon that one player boards in order to fire. The constructor sets 500 life,
 * two animation slots, a mount point, two sphere hitboxes and a damped controller. Each update
 * counts down a firing cooldown and updates the attached weapon. It then rebuilds the skinned
 * pose, rotating one named bone by the Scale field, and moves the mount point to match. Boarding
 * puts a fresh cannon weapon in the player's hands, and both firing entry points start a 5-second
 * cooldown.
 */
using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;
using Microsoft.Xna.Framework;

internal sealed class CannonTurret : Vehicle
{
    /// <summary>
    /// Seconds left before the cannon is ready again. It is above zero only after a shot and is
    /// counted down in each update.
    /// </summary>
    private float cooldownRemaining;

    internal static float TurnRateScale = 0.5f;

    internal static float FireDelayScale = 1f;

    internal static float AimScale = 1f;

    internal CannonTurret(byte ownerId, short objectId, bool isRemote = false)
        : base(ownerId, objectId, isRemote, CreatureKind.Cannon)
    {
        InitialLife = 500;
        RemainingLife = 500;
        SetSeatIndex(4);
        AddSlot(ResourceStrings.ResolveString(474070232), default(Loop));
        AddSlot(ResourceStrings.ResolveString(474070271), default(Loop));
        SetBehaviour(new MountPoint(this, new Vector3(0.4f, 1.8f, 1.5f), null));
        // The same two spheres go into both hitbox lists: one of radius 1.25 at the base and one
        // of radius 0.7 placed 1.9 units along -Z. UpdateBounds runs after them so the bounds
        // include both.
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1f, 0f), 1.25f), 1f));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1.2f, -1.9f), 0.7f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1f, 0f), 1.25f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0f, 1.2f, -1.9f), 0.7f), 1f));
        UpdateBounds();
        // 0.2617994 radians is 15 degrees.
        SetController(new DampedEntity(this, 0f, 0.2617994f));
    }

    internal float GetCooldownRemaining()
    {
        return cooldownRemaining;
    }

    private void SetCooldownRemaining(float value)
    {
        cooldownRemaining = value;
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        // The countdown only runs while the value is positive, so animation state 0 is applied
        // once, on the frame the value crosses zero. With 0.01 s left and a 0.016 s frame, the
        // value drops to -0.006 and the state resets.
        if (GetCooldownRemaining() > 0f)
        {
            SetCooldownRemaining(GetCooldownRemaining() - (float)gameTime.ElapsedGameTime.TotalSeconds);
            if (GetCooldownRemaining() <= 0f)
            {
                ApplyAnimationState(0);
            }
        }

        // Attachments stay empty until someone boards, so an empty turret skips the weapon update.
        if (GetAttachments().Count > 0)
        {
            GetAttachments()[0].Update(gameTime);
        }

        base.UpdateSpatialIndex(gameTime);
        // The animator's pose is copied into BoneMatrices, and the named bone gets a Y rotation by
        // Scale, premultiplied. World and skin transforms are then rebuilt from that array, so the
        // rotation must come before those two calls.
        Animator.GetBoneTransforms().CopyTo(BoneMatrices, 0);
        int boneIndex = SkinData.BoneIndices[ResourceStrings.ResolveString(474067850)];
        BoneMatrices[boneIndex] = Matrix.CreateRotationY(Scale) * BoneMatrices[boneIndex];
        Animator.UpdateWorldTransforms(Matrix.Identity, BoneMatrices);
        Animator.UpdateSkinTransforms();
        ((MountPoint)GetBehaviour()).SetOffset(new Vector3(0f, 2.7f, 0f) + Vector3.Transform(new Vector3(0f, 0f, 1.55f), Matrix.CreateRotationX(-Scale)));
    }

    /// <summary>
    /// Expects at least one attachment, which Board supplies.
    /// </summary>
    protected internal override WeaponInstance GetSeat()
    {
        return GetAttachments()[0];
    }

    protected internal override Vector3 GetSeatOffset()
    {
        return new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Clearing first keeps exactly one cannon weapon, owned by the boarding player and made their
    /// current weapon. For the local player, the camera takes the turret's yaw and -Scale as pitch.
    /// The base call always gets force false.
    /// </summary>
    internal override void Board(PlayerCharacter player, bool force)
    {
        GetAttachments().Clear();
        GetAttachments().Add(new WeaponInstance(WeaponKind.Cannon, player));
        player.GetWeapons().Current = GetAttachments()[0];
        if (player == GameContext.Session.GetLocalPlayer())
        {
            GameContext.Session.Camera.SetYaw(Yaw);
            GameContext.Session.Camera.SetPitch(-Scale);
        }
        base.Board(player, false);
    }

    /// <summary>
    /// Only the driver's weapon is reset, which reverses the swap Board made, before the base
    /// dismount runs.
    /// </summary>
    internal override void Dismount(PlayerCharacter player)
    {
        if (GetDriver() == player)
        {
            GetDriver().ResetWeapon();
        }
        base.Dismount(player);
    }

    /// <summary>
    /// A message is sent only when OwnerId equals the local team id: type byte 42, then that team
    /// id and ObjectId, reliably ordered on channel 30. The 5-second cooldown starts in either
    /// case.
    /// </summary>
    internal void SendOwnerState()
    {
        if (OwnerId == GameContext.Session.GetLocalTeamId())
        {
            NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
            message.Write((byte)42);
            message.Write(GameContext.Session.GetLocalTeamId());
            message.Write(ObjectId);
            GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 30);
        }
        SetCooldownRemaining(5f);
    }

    /// <summary>
    /// Starts the same cooldown with animation state 1 and sends nothing. The update returns to
    /// state 0 when the cooldown expires.
    /// </summary>
    internal void PlayFireEffect()
    {
        SetCooldownRemaining(5f);
        ApplyAnimationState(1);
    }

    /// <summary>
    /// Uses only yaw and position. The Scale rotation is applied to the bone in the update, not to
    /// the whole model.
    /// </summary>
    protected internal override Matrix GetWorldMatrix()
    {
        return Matrix.CreateRotationY(Yaw) * Matrix.CreateTranslation(Position);
    }

    internal bool IsStatic()
    {
        return true;
    }

    internal override Vector4 GetTint()
    {
        return Vector4.One;
    }
}
