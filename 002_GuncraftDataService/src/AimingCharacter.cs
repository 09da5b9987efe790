/*
 * Runs a unit that aims by turning its Yaw and a pitch value held in Scale. UpdateSpatialIndex
 * applies that pitch to one bone each update and then wraps both angles. FindTarget scans the
 * session's projectiles through caller-supplied filter and selector delegates, checks line of
 * sight to the chosen candidate through the block grid, and stores it in CurrentTarget.
 * TrackTarget must run only after CurrentTarget is set: it re-scores the target, clearing it on
 * rejection, or turns Yaw and Scale toward it at a rate limited by TurnSpeed. The remaining
 * predicates decide eligibility from game mode, spawn owner and team.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class AimingCharacter : Unit
{
    protected float NearestDistance;
    protected float ClosestDistance;
    protected float RotationSpeed;
    protected float TurnSpeed;

    protected SceneObject CurrentTarget;
    protected WeaponInstance Attachment;
    /// <summary>
    /// Reused by GetPositions, so every caller gets the same list instance and its contents are
    /// replaced on each call.
    /// </summary>
    private readonly List<Vector3> positions = new List<Vector3>(3);

    internal AimingCharacter(byte type, short side, bool ap, CreatureKind kind) : base(type, side, ap, kind)
    {
        // A new unit starts frozen, visible and with no target.
        IsFrozen = true;
        IsHidden = false;

        CurrentTarget = null;
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        base.UpdateSpatialIndex(gameTime);

        // Compute bone transforms to point model in proper orientation and position
        Animator.GetBoneTransforms().CopyTo(BoneMatrices, 0);
        // The bone's transform is changed after copying the animator's pose and before
        // UpdateWorldTransforms, so the world and skin transforms computed next include the pitch
        // rotation.
        int nBoneIndex = SkinData.BoneIndices[ResourceStrings.ResolveString(474067850)];
        BoneMatrices[nBoneIndex] = Matrix.CreateRotationY(Scale) * BoneMatrices[nBoneIndex];
        Animator.UpdateWorldTransforms(Matrix.Identity, BoneMatrices);
        Animator.UpdateSkinTransforms();

        // Wrap the bot's look directions
        Yaw = MathHelper.WrapAngle(Yaw);
        Scale = MathHelper.WrapAngle(Scale);
    }

    protected internal bool FindTarget(TargetFilter filter, TargetSelector selector)
    {
        // Proxy instances never search for targets.
        if (IsProxy)
        {
            return false;
        }
        // The look vector is built by applying the negated pitch about X and then the yaw about Y
        // to Vector3.Forward.
        Matrix rotationMatrix = Matrix.CreateRotationX(-Scale) * Matrix.CreateRotationY(Yaw);
        Vector3 relativePos = Vector3.Transform(Vector3.Forward, rotationMatrix);

        SceneObject targetChar = null;
        // The bound starts at ClosestDistance and is replaced by each accepted candidate's
        // distance from the bone point, so the selector can require each later candidate to be
        // nearer; only the last accepted one is kept.
        float maxDelta = ClosestDistance;
        Vector3 vector2 = GetBonePosition(ResourceStrings.ResolveString(474067850));
        foreach (SceneObject element in GameContext.Session.Projectiles)
        {
            if (filter(element))
            {
                Vector3 direction = Vector3.Normalize(element.Position - vector2);
                Vector3 flat = direction;
                flat.Y = 0f;
                // Pitch is the angle above the horizontal; for a direction of (0.6, 0.8, 0) it is
                // atan2(0.8, 0.6) ≈ 0.93 rad.
                float pitch = (float)Math.Atan2(direction.Y, flat.Length());
                if (selector(element, relativePos, direction, pitch, maxDelta))
                {
                    targetChar = element;
                    maxDelta = (element.Position - vector2).Length();
                }
            }
        }
        // Only the single best candidate gets a line-of-sight check; if it is blocked the method
        // returns false without trying others, and CurrentTarget is left unchanged.
        if (targetChar != null)
        {
            if (targetChar.Primitives.Count > 0)
            {
                // One unblocked hitbox sphere centre, moved into world space by the target's world
                // matrix, is enough to accept the target.
                foreach (Hitbox tip in targetChar.Primitives)
                {
                    if (!IsLineOfSightBlocked(tip.Sphere.Transform(targetChar.GetWorldMatrix()).Center - vector2, vector2))
                    {
                        CurrentTarget = targetChar;
                        return true;
                    }
                }
            }
            else
            {
                if (!IsLineOfSightBlocked(targetChar.Position - vector2, vector2))
                {
                    CurrentTarget = targetChar;
                    return true;
                }
            }
        }
        return false;
    }

    protected internal bool TrackTarget(TargetScorer scorer, GameTime gameTime, Vector3 facing)
    {
        Vector3 eye = GetBonePosition(ResourceStrings.ResolveString(474067850));
        Vector3 toTarget = CurrentTarget.Position - eye;
        Vector3 flat = toTarget;
        flat.Y = 0f;
        // Y here is eye height minus target height, so this pitch is positive when the target is
        // below the eye; with a 2-unit drop over 2 units of horizontal distance it is atan2(2, 2)
        // = π/4.
        Vector3 elevation = new Vector3(0f, eye.Y - CurrentTarget.Position.Y, flat.Length());
        // Clamping keeps Acos below in its valid domain when rounding pushes the dot product just
        // past ±1.
        float cosAngle = MathHelper.Clamp(Vector3.Dot(facing, Vector3.Normalize(toTarget)), -1f, 1f);
        float pitch = (float)Math.Atan2(elevation.Y, elevation.Z);
        float distance = (CurrentTarget.Position - eye).Length();
        if (!scorer(CurrentTarget, distance, cosAngle, pitch))
        {
            CurrentTarget = null;
            return false;
        }
        // Maximum turn this frame in radians; TurnSpeed 2 at 1/60 s gives about 0.033.
        float step = TurnSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
        float angle = (float)Math.Acos(cosAngle);
        // The sign of the cross product's Y picks the turn direction; capping by step stops the
        // yaw overshooting the target.
        Vector3 cross = Vector3.Cross(facing, flat);
        if (cross.Y > 0f)
        {
            Yaw += Math.Min(angle, step);
        }
        else
        {
            Yaw -= Math.Min(angle, step);
        }
        // Scale moves toward the target pitch by at most step; from 0.1 toward 0.5 with step 0.033
        // it becomes 0.133.
        float pitchDelta = pitch - Scale;
        if (pitch < Scale)
        {
            Scale += Math.Max(pitchDelta, -step);
        }
        else
        {
            Scale += Math.Min(pitchDelta, step);
        }
        return true;
    }

    protected internal override List<Vector3> GetPositions()
    {
        positions.Clear();
        // Each bone's animated world translation is then moved by the character's yaw-and-position
        // world matrix.
        foreach (string boneName in GetBoneNames())
        {
            int boneIndex = SkinData.BoneIndices[boneName];
            Matrix[] worldTransforms = Animator.GetWorldTransforms();
            Matrix boneWorld = worldTransforms[boneIndex];
            positions.Add(Vector3.Transform(boneWorld.Translation, GetWorldMatrix()));
        }
        return positions;
    }

    /// <summary>
    /// The base version returns one bone; overrides can return more to yield more positions.
    /// </summary>
    protected virtual string[] GetBoneNames()
    {
        return new string[] { ResourceStrings.ResolveString(474069241) };
    }

    /// <summary>
    /// Samples points from origin along direction at t = 0, 1/len, 2/len… below 1, about one per
    /// unit of length, truncating each coordinate to uint to pick a block; with length 4, t is 0,
    /// 0.25, 0.5 and 0.75, so the end point is never tested. Any non-transparent tile blocks the
    /// line.
    /// </summary>
    internal static bool IsLineOfSightBlocked(Vector3 direction, Vector3 origin)
    {
        for (float t = 0f; t < 1f; t += 1f / direction.Length())
        {
            Vector3 sample = new Vector3((uint)(origin.X + direction.X * t), (uint)(origin.Y + direction.Y * t), (uint)(origin.Z + direction.Z * t));
            BlockState block = WorldManager.GetBlockAt(sample);
            if (!TileTable.Tiles[(byte)block.Type].IsTransparent)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Onslaught mode always returns false; otherwise the player must exist, not be the spawn owner
    /// and not be eliminated, and when IsEnabledForMode is true must be on a team other than the
    /// owner's.
    /// </summary>
    protected internal bool CanTargetEntity(PlayerCharacter player)
    {
        if (GameState.Session.Mode != GameMode.Onslaught)
        {
            if (player == null)
            {
                return false;
            }
            if (player.PlayerId == SpawnOwnerId)
            {
                return false;
            }
            if (!player.IsEliminated)
            {
                return !GameState.Session.IsEnabledForMode() || player.Team != GameContext.Session.Players[SpawnOwnerId].Team;
            }
        }
        return false;
    }

    /// <summary>
    /// Same rules as CanTargetEntity applied to a vehicle's driver; a vehicle with no driver is
    /// rejected.
    /// </summary>
    protected internal bool CanAttackOwner(Vehicle vehicle)
    {
        if (GameState.Session.Mode != GameMode.Onslaught)
        {
            if (vehicle == null || vehicle.GetDriver() == null)
            {
                return false;
            }
            if (vehicle.GetDriver().PlayerId == SpawnOwnerId)
            {
                return false;
            }
            if (GameState.Session.IsEnabledForMode())
            {
                return vehicle.GetDriver().Team != GameContext.Session.Players[SpawnOwnerId].Team;
            }
            return true;
        }
        return false;
    }

    protected internal bool IsSpecialUnit(Unit unit)
    {
        if (unit == null)
        {
            return false;
        }
        // True only for the four listed enemy classes.
        return unit is GroundEnemyAI || unit is AerialEnemy || unit is BossEnemy || unit is EnemySoldierAI;
    }

    protected internal bool IsAlive(PlayerCharacter player)
    {
        if (player == null)
        {
            return false;
        }
        return !player.IsEliminated;
    }

    /// <summary>
    /// Unlike CanAttackOwner, there is no Onslaught check and a driverless vehicle returns true.
    /// </summary>
    protected internal bool CanAttackFrom(Vehicle vehicle)
    {
        if (vehicle == null)
        {
            return false;
        }
        if (vehicle.GetDriver() == null)
        {
            return true;
        }
        if (vehicle.GetDriver().PlayerId == SpawnOwnerId)
        {
            return false;
        }
        if (GameState.Session.IsEnabledForMode())
        {
            return vehicle.GetDriver().Team != GameContext.Session.Players[SpawnOwnerId].Team;
        }
        return true;
    }

    internal override Texture2D GetTextureOverride()
    {
        // A per-kind texture, keyed by Kind as a byte, takes precedence over the base texture.
        if (Textures.ContainsKey((byte)Kind))
        {
            return Textures[(byte)Kind];
        }
        return base.GetTextureOverride();
    }

    internal override Vector4 GetTint()
    {
        // Race mode uses the owner's race colour, team 0 falls back to the base tint, and other
        // teams use the owner's name colour; an unknown owner also gets the base tint.
        if (GameContext.Session.Players.TryGetValue(OwnerId, out var p))
        {
            if (GameState.Session.Mode == GameMode.Race)
            {
                return p.GetRaceColor().ToVector4();
            }
            if ((byte)p.Team == 0)
            {
                return base.GetTint();
            }
            return p.GetNameColor().ToVector4();
        }
        return base.GetTint();
    }

    protected internal override Matrix GetWorldMatrix()
    {
        // Only yaw is applied to the body; pitch reaches the model solely through the rotated
        // bone.
        Matrix yRot = Matrix.CreateRotationY(Yaw);
        return yRot * Matrix.CreateTranslation(Position);
    }

    protected internal delegate bool TargetFilter(SceneObject target);

    protected internal delegate bool TargetScorer(SceneObject target, float distance, float cosAngle, float pitch);

    /// <summary>
    /// bestDistance is the current bound from FindTarget, starting at ClosestDistance.
    /// </summary>
    protected internal delegate bool TargetSelector(SceneObject target, Vector3 forward, Vector3 direction, float pitch, float bestDistance);
}
