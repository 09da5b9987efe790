using System;
using Microsoft.Xna.Framework;
using WeldaVo.GunCraft.SkinnedAnimation;

/// <summary>
/// A drone that seeks targets and fires homing missiles at them.
/// </summary>
internal sealed class SeekerDrone : AimingCharacter
{
    /// <summary>
    /// Time accumulated since the drone was created.
    /// </summary>
    internal float elapsed;

    /// <summary>
    /// Creates a SeekerDrone.
    /// </summary>
    /// <param name="id">Specifies the id of the owning player.</param>
    /// <param name="state">Specifies the id of the entity.</param>
    /// <param name="isPropSite">Passed on to the base character.</param>
    internal SeekerDrone(byte id, short state, bool isPropSite = false)
        : base(id, state, isPropSite, CreatureKind.XYZ_AISAMSite)
    {
        elapsed = 0f;
        RotationSpeed = 2f;
        TurnSpeed = 3f;
        NearestDistance = ViewAngle;
        ClosestDistance = NoLimit;

        AddSlot(ResourceStrings.ResolveString(474067899), Loop.XYZ_PlayOnce);

        OverlayPrimitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 0.7f, 0), 0.3f), 1f));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 1.3f, 0.3f), 0.7f), 1f));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 1.3f, -0.3f), 0.7f), 1f));

        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 0.7f, 0), 0.3f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 1.3f, 0.3f), 0.7f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 1.3f, -0.3f), 0.7f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0.4f, 0.2f, 0), 0.45f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(-0.4f, 0.2f, 0), 0.45f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 0.2f, 0.4f), 0.45f), 1f));
        Primitives.Add(new Hitbox(HitboxKind.NoExplode, new BoundingSphere(new Vector3(0, 0.2f, -0.4f), 0.45f), 1f));
        UpdateBounds();
        SetBehaviour(new CooldownResetter(this));
        RemainingLife = InitialLife = 300;

        if (id == GameContext.Session.GetLocalTeamId())
        {
            Attachment = new WeaponInstance(WeaponKind.XYZ_SeekerLauncher, GameContext.Session.Players[id]);
        }

        if (GameContext.Session.Players.ContainsKey(SpawnOwnerId))
        {
            SetMode(GameContext.Session.Players[SpawnOwnerId].Team);
        }
    }

    /// <summary>
    /// The furthest range the drone can reach.
    /// </summary>
    internal static float NoLimit = float.MaxValue;

    /// <summary>
    /// The field of view of the drone.
    /// </summary>
    internal static float ViewAngle = (float)(Math.PI / 3);

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
        if (OwnerId == GameContext.Session.GetLocalTeamId())
        {
            if (OwnerId != SpawnOwnerId)
            {
                RemainingLife = 0;
                base.UpdateSpatialIndex(gameTime);
                return;
            }

            Matrix absoluteTransform = Matrix.CreateRotationX(-Scale) * Matrix.CreateRotationY(Yaw);
            Vector3 forwardDirection = Vector3.Transform(Vector3.Forward, absoluteTransform);

            if (CurrentTarget == null)
            {
                Yaw += RotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                Scale = (float)(Math.PI / 6 * (-1 + Math.Sin(elapsed)));
                FindTarget(IsCandidate, IsInView);
            }
            else if (TrackTarget(ScoreTarget, gameTime, forwardDirection))
            {
                Vector3 muzzle = GetBonePosition(ResourceStrings.ResolveString(474067850));
                if (Attachment.Cooldown < Attachment.Data.SpawnInfo.InitialCooldown)
                {
                    Attachment.Cooldown += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    VehicleSelector.SendSpawnMessage(CreatureKind.XYZ_HomingMissile, Yaw, Scale, 0f, 0, muzzle,
                        GameContext.Session.Players[SpawnOwnerId], 0, 0, GetMode(), false);
                    Attachment.Cooldown = 0f;
                }
            }

            Attachment.Update(gameTime);
        }

        base.UpdateSpatialIndex(gameTime);
    }

    /// <summary>
    /// Determines whether a vehicle can be attacked by a missile.
    /// </summary>
    /// <param name="vehicle">The vehicle.</param>
    /// <returns>True if the vehicle is a valid missile target.</returns>
    protected internal bool IsMissileTarget(Vehicle vehicle)
    {
        if (vehicle is Crate || vehicle is HoverDroneVehicle || vehicle is RotatingTurret)
        {
            return CanAttackOwner(vehicle);
        }
        return false;
    }

    /// <summary>
    /// Determines whether a jetpack user is an enemy of the drone.
    /// </summary>
    /// <param name="target">The possible target.</param>
    /// <returns>True if the target can be attacked.</returns>
    protected internal bool IsValidTarget(JetpackController2 target)
    {
        if (GameState.Session.Mode != GameMode.Onslaught)
        {
            if (target == null || target.SpawnOwnerId == SpawnOwnerId)
            {
                return false;
            }
            return !GameState.Session.IsEnabledForMode() || target.GetMode() != GameContext.Session.Players[SpawnOwnerId].Team;
        }
        return false;
    }

    /// <summary>
    /// Determines whether a unit is a non-player enemy.
    /// </summary>
    /// <param name="unit">The unit.</param>
    /// <param name="slot">The hit slot.</param>
    /// <returns>True for aerial and boss enemies.</returns>
    protected internal static bool IsNonPlayerTarget(Unit unit, byte slot)
    {
        return unit is AerialEnemy || unit is BossEnemy;
    }

    private bool IsCandidate(SceneObject target)
    {
        if (target.Primitives.Count > 0)
        {
            if (IsMissileTarget(target as Vehicle) || IsSpecialUnit(target as Unit))
            {
                return true;
            }
        }
        return IsValidTarget(target as JetpackController2);
    }

    private bool IsInView(SceneObject target, Vector3 forwardDirection, Vector3 pointing, float distance, float range)
    {
        if (Vector3.Dot(forwardDirection, pointing) >= Math.Cos(NearestDistance))
        {
            return (target.Position - Position).Length() <= range;
        }
        return false;
    }

    private bool ScoreTarget(SceneObject target, float distance, float alignment, float height)
    {
        if (!target.IsActive || !(distance < ClosestDistance))
        {
            return false;
        }
        if (alignment >= Math.Cos(NearestDistance) && !IsLineOfSightBlocked(target.Position - Position, Position) && height < 0f)
        {
            return CanAttackFrom(target as Vehicle) || target is JetpackController2 || target is PathWalker || target is BossEnemy;
        }
        return false;
    }
}
