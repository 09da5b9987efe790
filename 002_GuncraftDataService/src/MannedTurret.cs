/*
 * Defines a vehicle that a player boards to use a grenade launcher. The constructor builds a fixed
 * hitbox layout and sets up the seat, camera and mount helpers. Board replaces the attachment list
 * with one launcher owned by the rider, and GetSeat and UpdateSpatialIndex then read that weapon
 * at index 0. Each spatial update also turns the Gun bone by Scale on top of the animator's pose.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using WeldaVo.GunCraft.SkinnedAnimation;

using BitFactory.Logging;

/// <summary>
/// MannedTurret
/// </summary>
internal sealed class MannedTurret : Vehicle
{
    internal MannedTurret(byte uid, short puid, bool drop = false) : base(uid, puid, drop, CreatureKind.XYZ_MannedTurret)
    {
        FirstFrame = 0;
        LastFrame = 0;
        InitialLife = 250;

        RemainingLife = InitialLife;

        AddSlot("XYZ_AmmoAnimation", Loop.XYZ_SINALNoLoop);

        // One large overlay sphere, radius 1.25 centred at height 1.25, spans heights 0 to 2.5;
        // the eleven small primitives below form two side columns at x = ±0.5 and a centre column,
        // spaced 0.5 apart in height.
        OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.0f, 1.25f, 0.0f), 1.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.5f, 0.25f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(-0.5f, 0.25f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.5f, 0.75f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(-0.5f, 0.75f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.5f, 1.25f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(-0.5f, 1.25f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.5f, 1.75f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(-0.5f, 1.75f, -0.4f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.0f, 0.25f, 0.0f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.0f, 0.75f, 0.0f), 0.25f), 1.0f));
        Primitives.Add(new Hitbox(HitboxKind.XYZ_BST_PowerUpBase, new BoundingSphere(new Vector3(0.0f, 1.25f, 0.0f), 0.25f), 1.0f));

        // Runs after all spheres are added so that none is left out of the bounds.
        UpdateBounds();

        SetSeatIndex(4);
        SetController(new ZoomLimitedScreen(this, -0.3926991f, 0.3926991f));
        SetBehaviour(new MountPoint(this, new Vector3(0.4f, 1.8f, 1.0f), null));
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        // Only the owning team's client advances the weapon, and the count check avoids indexing
        // an empty list before anyone has boarded.
        if (OwnerId == GameContext.Session.GetLocalTeamId() && GetAttachments().Count > 0)
        {
            GetAttachments()[0].Update(gameTime);
        }

        base.UpdateSpatialIndex(gameTime);

        //update the gun bone
        Animator.GetBoneTransforms().CopyTo(BoneMatrices, 0);

        //perform the gun rotation using gun pitch
        int gunBoneIdx = SkinData.BoneIndices["Gun"];
        // BoneMatrices is recopied from the animator every frame, so this rotation is applied once
        // to the fresh pose instead of building up; placed on the left, it acts in the bone's own
        // space before the bone's existing transform.
        BoneMatrices[gunBoneIdx] = Matrix.CreateRotationY(Scale) * BoneMatrices[gunBoneIdx];

        Animator.UpdateWorldTransforms(Matrix.Identity, BoneMatrices);
        Animator.UpdateSkinTransforms();
    }

    protected internal override Matrix GetWorldMatrix()
    {
        return Matrix.CreateRotationY(Yaw) *
                Matrix.CreateTranslation(Position);
    }

    internal override void Board(PlayerCharacter other, bool force)
    {
        base.Board(other, false);

        // Clearing first leaves exactly one weapon, owned by the boarding player, at index 0,
        // where GetSeat and UpdateSpatialIndex expect it.
        GetAttachments().Clear();
        GetAttachments().Add(new WeaponInstance(WeaponKind.XYZ_GrenadeLauncher, other));

        other.GetWeapons().Current = GetAttachments()[0];

        if (other == GameContext.Session.GetLocalPlayer())
        {
            GameContext.Session.Camera.SetYaw(Yaw);
            // Only the local rider's camera is lined up with the turret's current yaw and gun
            // angle.
            GameContext.Session.Camera.SetPitch(-Scale);
        }
    }

    internal override void Dismount(PlayerCharacter other)
    {
        if (GetDriver() == other)
        {
            // The driver leaves the vehicle before the base dismount runs; any other player goes
            // straight to the base logic.
            GetDriver().ExitVehicle();
        }

        base.Dismount(other);
    }

    protected internal override Vector3 GetSeatOffset()
    {
        return new Vector3(0.0f, 2.0f, 2.0f);
    }

    protected internal override WeaponInstance GetSeat()
    {
        // Expects Board to have run, since an empty attachment list has no element 0.
        return GetAttachments()[0];
    }

    internal bool HasCamera()
    {
        return true;
    }

    internal override Vector4 GetTint()
    {
        return Vector4.One;
    }
};
