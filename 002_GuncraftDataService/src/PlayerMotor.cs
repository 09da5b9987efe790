/*
 * Simulates ground movement for the local team's tank each frame, in either normal movement or a
 * ledge-tracing mode. In normal movement, MoveOnGround runs ApplyGravity (input, gravity, then
 * push-back through ResolveCollisions) and then UpdateCameraTilt. UpdateCameraTilt reads the
 * ground contacts that ResolveCollisions gathered that frame, and MoveOnGround clears them
 * afterwards. Once stuckCounter reaches ten, TraceLedges records the solid cell below each
 * footprint cell in ledgeTargets and switches to tracing. While tracing, only input and
 * ScanLedgeBlocks run, until a scan reports a change or a movement key ends tracing.
 */
using System;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;

/// <summary>
/// Owner and IsEnabled, used below, are members of the ModeRule base.
/// </summary>
internal sealed class PlayerMotor : ModeRule
{

    /// <summary>
    /// Number of hitbox contacts this frame whose normal points mostly downward; ResolveCollisions
    /// adds to it and MoveOnGround resets it after the tilt update.
    /// </summary>
    private int groundContactCount;

    /// <summary>
    /// Counts collision frames with a downward push in ApplyGravity; any movement key resets it,
    /// and reaching 10 starts ledge tracing.
    /// </summary>
    private int stuckCounter;

    private readonly TankUnit tank;

    /// <summary>
    /// While true, Update skips gravity and collision and only runs UpdateTracing.
    /// </summary>
    private bool isTracing;

    /// <summary>
    /// Each of the six offsets holds, in half-unit steps, how far the ground under a sample point
    /// lies from the matching hull point; the tilt is recomputed only when one of them changes.
    /// </summary>
    private int offsetMin;

    private int offsetMaxX;

    private int offsetMaxZ;

    private int offsetMax;

    private int offsetFront;

    private int offsetBack;

    /// <summary>
    /// Movement state from the previous ApplyInput call, so the drop sound starts and stops only on
    /// transitions.
    /// </summary>
    private bool wasMoving;

    /// <summary>
    /// Sum of contact-point offsets from the tank position; UpdateCameraTilt turns it into a
    /// world-space centroid.
    /// </summary>
    private Vector3 contactCenter = Vector3.Zero;

    /// <summary>
    /// Maps each footprint cell to the first solid cell found straight below it when tracing began;
    /// ScanLedgeBlocks watches these cells for changes.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<GridPoint, GridPoint> ledgeTargets = new System.Collections.Generic.Dictionary<GridPoint, GridPoint>();

    internal PlayerMotor(TankUnit unit, PlayerCharacter scene) : base(scene)
    {
      tank = unit;
    }

    internal override void Update(GameTime gameTime, bool receivePlayerInput)
    {
      // Only the tank owned by the local team is simulated here; other tanks are left untouched.
      if (tank.OwnerId == GameContext.Session.GetLocalTeamId())
      {
        if (isTracing)
        {
          // Input is withheld when the game is paused with the owner missing or input-locked, when
          // nobody drives the tank, or when the caller disables it.
          UpdateTracing(gameTime, !(GameState.IsPaused && (this.Owner == null || this.Owner.IsInputLocked)) && tank.GetDriver() != null && receivePlayerInput);
        }
        else
        {
          if (GameState.IsPaused && (this.Owner == null || this.Owner.IsInputLocked) || tank.GetDriver() == null)
          {
            MoveOnGround(gameTime, false);
          }
          else
          {
            MoveOnGround(gameTime, receivePlayerInput);
          }
          // The lava-level kill check runs only outside tracing, after the move.
          if (ModeRule.IsBelowLavaLevel(tank))
          {
            tank.RemainingLife = 0;
          }
        }
      }
    }

    internal void MoveOnGround(GameTime gameTime, bool handleInput)
    {
      // Falling below a height of -30 kills the tank, but the rest of the frame still runs.
      if (tank.Position.Y < -30f)
      {
        tank.RemainingLife = 0;
      }

      TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;

      // ApplyGravity must run before UpdateCameraTilt, because it fills groundContactCount and
      // contactCenter through ResolveCollisions; the two resets after it make the next frame start
      // from zero.
      ApplyGravity((float)elapsedGameTime.TotalSeconds, handleInput);
      UpdateCameraTilt();
      contactCenter = Vector3.Zero;
      groundContactCount = 0;
    }

    internal void UpdateTracing(GameTime gameTime, bool handleInput)
    {
      // ApplyInput clears isTracing when a movement key is down, but the scan below still runs
      // this frame.
      if (handleInput)
      {
        TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;

        ApplyInput((float)elapsedGameTime.TotalSeconds);
      }

      TimeSpan elapsedGameTime2 = gameTime.ElapsedGameTime;

      // Tracing ends once a watched cell changes; the stuck count and targets are reset so a later
      // TraceLedges starts fresh.
      if (ScanLedgeBlocks((float)elapsedGameTime2.TotalSeconds))
      {
        isTracing = false;
        stuckCounter = 0;
        ledgeTargets.Clear();
      }
    }

    /// <summary>
    /// Returns true if any target cell is no longer solid, or if a solid cell lies on the ray from
    /// the cell above the target to the footprint cell's centre. Every entry is checked, and lava
    /// damage is applied at most once per call: 100 × 0.016 s truncates to 1 life.
    /// </summary>
    internal bool ScanLedgeBlocks(float elapsed)
    {
      bool lavaApplied = false;
      bool result = false;

      foreach (System.Collections.Generic.KeyValuePair<GridPoint, GridPoint> current in ledgeTargets)
      {
        BlockType type = WorldManager.GetBlockAtPosition(current.Value).Type;
        if (!TileTable.Tiles[(int)type].IsSolid)
        {
          result = true;
        }
        if (!lavaApplied && type == BlockType.XYZ_Lava)
        {
          tank.RemainingLife -= (int)(100f * elapsed);
          lavaApplied = true;
        }
        // An entry whose footprint cell is itself the solid cell has no gap to check.
        if (current.Key != current.Value)
        {
          GridPoint position = current.Value;

          foreach (TargetPair pair in WorldManager.EnumerateRayCells(position.ToVector3() + new Vector3(0.5f, 1.5f, 0.5f), current.Key.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f)))
          {
            if (TileTable.Tiles[(int)pair.Target.Type].IsSolid)
            {
              result = true;
            }
          }
        }
      }

      return result;
    }

    internal void TraceLedges()
    {
      // targetPitch and targetTurretYaw take tank.Scale and tank.Alpha here; UpdateCameraTilt,
      // which would otherwise set them, is skipped while tracing.
      isTracing = true;
      tank.targetPitch = tank.Scale;
      tank.targetTurretYaw = tank.Alpha;

      // The outer ray walks cells along the hull edge from boundsCornerMin to boundsCornerMaxZ.
      // For each cell, the inner ray runs parallel to the edge from boundsCornerMin to
      // boundsCornerMaxX, shifted by the same offset, so together they sweep the footprint cell by
      // cell.
      WorldManager.RayState state = new WorldManager.RayState(tank.boundsCornerMin, tank.boundsCornerMaxZ);

      while (true)
      {
        GridPoint cell = WorldManager.StepRay(ref state);
        // The cell returned after Finished is set is not used, so the check comes first.
        if (state.Finished)
        {
          return;
        }

        Vector3 start = cell.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f);
        WorldManager.RayState state2 = new WorldManager.RayState(start, tank.boundsCornerMaxX + (start - tank.boundsCornerMin));

        while (true)
        {
          GridPoint position = WorldManager.StepRay(ref state2);
          if (state2.Finished)
          {
            break;
          }

          // Casts straight down from the cell's centre to height 0 in the same column and stores
          // the first solid cell it meets; a footprint cell already present keeps its first entry.
          foreach (TargetPair pair in WorldManager.EnumerateRayCells(position.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f), new Vector3((float)position.X + 0.5f, 0f, (float)position.Z + 0.5f)))
          {
            if (!ledgeTargets.ContainsKey(position) && TileTable.Tiles[(int)pair.Target.Type].IsSolid)
            {
              ledgeTargets.Add(position, pair.Model);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Turn keys add ∓0.4 rad/s and movement keys move at 3 units/s, both scaled by elapsed
    /// seconds; any movement key resets stuckCounter and leaves tracing.
    /// </summary>
    internal void ApplyInput(float elapsed)
    {
      float angle;

      bool moving = false;
      Vector3 direction = Vector3.Zero;
      angle = 0f;
      if (InputBindings.IsBinding8Pressed())
      {
        angle -= 0.4f;
        stuckCounter = 0;
        isTracing = false;
        moving = true;
      }
      if (InputBindings.IsBinding7Pressed())
      {
        angle += 0.4f;
        stuckCounter = 0;
        isTracing = false;
        moving = true;
      }
      if (InputBindings.IsBinding6PressedAlt())
      {
        direction += Vector3.Forward;
        stuckCounter = 0;
        isTracing = false;
        moving = true;
      }
      if (InputBindings.IsBinding9PressedAlt())
      {
        direction -= Vector3.Forward;
        stuckCounter = 0;
        isTracing = false;
        moving = true;
        // Backing up negates the turn accumulated so far, so the same turn key turns the other way
        // while reversing.
        angle *= -1f;
      }
      if (moving && !wasMoving)
      {
        Owner.Batcher.PlayDropSound();
      }
      else if (wasMoving && !moving)
      {
        Owner.Batcher.StopDropSound();
      }
      wasMoving = moving;
      if (direction != Vector3.Zero)
      {
        if (angle != 0f)
        {
          tank.Yaw = MathHelper.WrapAngle(tank.Yaw + angle * elapsed);
        }
        else if (GameContext.Session.Camera.GetYaw() != 0f)
        {
          float smoothed = TankUnit.SmoothAngle(GameContext.Session.Camera.GetYaw(), 0f, 0.4f, elapsed);
          float delta = GameContext.Session.Camera.GetYaw() - smoothed;
          if (angle == 0f || (delta + 1E-05f > angle * elapsed && delta - 1E-05f < angle * elapsed))
          {
            tank.Yaw += delta;
            GameContext.Session.Camera.SetYaw(smoothed);
            tank.yaw = GameContext.Session.Camera.GetYaw();
          }
        }

        // The local direction is rotated by the tank's yaw; moving forward for 0.5 s moves 1.5
        // units.
        tank.Position += Vector3.Transform(direction, Matrix.CreateRotationY(tank.Yaw)) * 3f * elapsed;
      }
      else
      {
        if (!isTracing)
        {
          tank.Yaw = MathHelper.WrapAngle(tank.Yaw + angle * elapsed);
        }
      }
    }

    /// <summary>
    /// Position and yaw are saved first, so a frame whose collision cannot be resolved leaves the
    /// tank as it was, including any turn made by input.
    /// </summary>
    internal void ApplyGravity(float elapsed, bool handleInput)
    {
      bool resolved;
      int attempt;

      Vector3 startPosition = tank.Position;
      float startYaw = tank.Yaw;
      if (handleInput)
      {
        ApplyInput(elapsed);
      }
      Vector3 gravity = Vector3.Zero;
      gravity.Y += -15f * GameState.Session.GravityScale;
      // Velocity decays by 0.5% per call regardless of elapsed time, then gravity of 15 ×
      // GravityScale units/s² is added.
      tank.Velocity = tank.Velocity * 0.995f + gravity * elapsed;
      tank.Position += tank.Velocity * elapsed;

      Vector3 push;
      // This first pass detects ground, breaks soft blocks and applies lava damage; the retries
      // below pass false so they only measure overlap.
      if (ResolveCollisions(out push, elapsed, true))
      {
        // push is subtracted from the position, so a negative Y component lifts the tank: it rests
        // on something, its vertical speed is dropped, and the frame counts toward ledge tracing.
        if (push.Y < 0f)
        {
          tank.Velocity.Y = 0f;
          stuckCounter++;
          if (stuckCounter >= 10)
          {
            TraceLedges();
          }
        }

        Vector3 corrected = tank.Position - push;
        resolved = false;
        attempt = 0;
        // Up to four push-outs are tried; if overlap remains after them, the whole frame's move
        // and turn are undone.
        while (attempt < 4 && !resolved)
        {
          tank.Position -= push;
          corrected = tank.Position;
          resolved = !ResolveCollisions(out push, elapsed, false);
          attempt++;
        }
        if (!resolved)
        {
          tank.Position = startPosition;
          tank.Yaw = startYaw;
          return;
        }

        tank.Position = corrected;
      }
    }

    /// <summary>
    /// For each axis, push gets the signed contact-normal component with the largest magnitude over
    /// all overlapping hitboxes: normals (0,-0.3,0) and (0.2,-0.5,0.1) give (0.2,-0.5,0.1). Returns
    /// true if any hitbox still collides after block removal.
    /// </summary>
    internal bool ResolveCollisions(out Vector3 push, float elapsed, bool detectGround)
    {
      Vector3 contact, facing;
      bool destroy;
      bool lavaApplied = false;
      bool result = false;
      push = Vector3.Zero;
      Vector3 normal;
      Matrix transform = tank.GetWorldMatrix();
      // This is the lowest hull corner height, truncated through uint; blocks with hardness at
      // most 2 at or above it are broken.
      uint minY = Math.Min((uint)tank.boundsCornerMin.Y, Math.Min((uint)tank.boundsCornerMaxX.Y, Math.Min((uint)tank.boundsCornerMaxZ.Y, (uint)tank.boundsCornerMax.Y)));

      foreach (Hitbox current in tank.OverlayPrimitives)
      {
        BoundingSphere sphere = current.Bounds.Transform(transform);
        Vector3? contactNormal = WorldManager.GetSphereContactNormal(sphere, IsEnabled);
        if (!contactNormal.HasValue)
          continue;

        // A normal with every component at or below 0.001 in magnitude counts as no contact.
        if (Math.Abs(contactNormal.Value.X) > 0.001f || Math.Abs(contactNormal.Value.Y) > 0.001f || Math.Abs(contactNormal.Value.Z) > 0.001f)
        {
          if (detectGround)
          {
            normal = Vector3.Normalize(contactNormal.Value);

            float dot = Vector3.Dot(Vector3.Down, normal);

            // The contact point lies on the sphere's surface in the direction of the normal.
            contact = sphere.Center + normal * sphere.Radius;

            // A dot product of at least 0.75 with Down puts the normal within about 41° of
            // straight down, so the contact counts as ground.
            if (dot >= 0.75f)
            {
              groundContactCount++;
              contactCenter += contact - tank.Position;
            }

            destroy = false;

            BlockState block = WorldManager.GetBlockAt(contact);
            if (!lavaApplied && block.Type == BlockType.XYZ_Lava)
            {
              tank.RemainingLife -= (int)(100f * elapsed);
              lavaApplied = true;
            }
            if (TileTable.Tiles[(int)block.Type].Hardness <= 2u && contact.Y >= (float)minY)
            {
              destroy = true;
            }
            else if ((uint)contact.Y == (uint)tank.Position.Y)
            {
              // A harder block at the tank's own integer height is broken only if at most one
              // solid block lies 1 to 3 units ahead and behind along the facing direction.
              facing = tank.GetFacingDirection();

              if (TankUnit.CountSolidBlocks(contact + facing, contact + 3f * facing, true) + TankUnit.CountSolidBlocks(contact - facing, contact - 3f * facing, true) <= 1)
              {
                destroy = true;
              }
            }

            // A removed block adds nothing to push and does not count as a collision.
            if (destroy)
            {
              WorldManager.PlaceBlockAt(new GridPoint(contact), new BlockState(BlockType.XYZ_None), BlockFace.None, BlastFlags.None, false);
              continue;
            }
          }

          result = true;

          if (Math.Abs(push.X) < Math.Abs(contactNormal.Value.X))
          {
            push.X = contactNormal.Value.X;
          }

          if (Math.Abs(push.Y) < Math.Abs(contactNormal.Value.Y))
          {
            push.Y = contactNormal.Value.Y;
          }

          if (Math.Abs(push.Z) < Math.Abs(contactNormal.Value.Z))
          {
            push.Z = contactNormal.Value.Z;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// A solid block with free space above returns pos.Y + 1 (5.3 gives 6.3). A solid block with
    /// another solid block above sets pos to zero and returns 0, and callers treat a zero vector as
    /// an unusable sample.
    /// </summary>
    private float FindSurfaceHeight(ref Vector3 pos, BlockState block, uint minY)
    {
      if (TileTable.Tiles[(int)block.Type].IsSolid)
      {
        if (!TileTable.Tiles[(int)WorldManager.GetBlock((uint)pos.X, (uint)pos.Y + 1u, (uint)pos.Z).Type].IsSolid)
        {
          return pos.Y + 1f;
        }

        pos = Vector3.Zero;
        return 0f;
      }

      // A non-solid block scans down from one below its floor: with pos.Y 7.6 and minY 4 it checks
      // 6, 5, 4, 3 and returns the first solid height, or 2 if none is solid. With minY 0, minY -
      // 1u wraps to uint.MaxValue, so the loop never runs and the result is (int)pos.Y - 1.
      int height = (int)pos.Y - 1;
      for (; height >= (long)(ulong)(minY - 1u) && height >= 0; height--)
      {
        if (TileTable.Tiles[(int)WorldManager.GetBlock((uint)pos.X, (uint)height, (uint)pos.Z).Type].IsSolid)
        {
          break;
        }
      }

      return (float)height;
    }

    /// <summary>
    /// Sets the tank's target pitch and target turret yaw from ground heights under six hull
    /// points: the four corners plus the midpoints of the Min–MaxX edge and the MaxZ–Max edge.
    /// </summary>
    internal void UpdateCameraTilt()
    {
      if (!isTracing)
      {
        // Turns the summed contact offsets into a world-space centroid; with no contacts, it is
        // just the tank position.
        if (groundContactCount > 0)
        {
          contactCenter /= (float)groundContactCount;
        }
        contactCenter += tank.Position;

        uint minY = Math.Min((uint)tank.boundsCornerMin.Y, Math.Min((uint)tank.boundsCornerMaxX.Y, Math.Min((uint)tank.boundsCornerMaxZ.Y, (uint)tank.boundsCornerMax.Y)));
        Vector3 cornerMin = tank.boundsCornerMin;
        Vector3 cornerMaxX = tank.boundsCornerMaxX;
        Vector3 cornerMaxZ = tank.boundsCornerMaxZ;
        Vector3 cornerMax = tank.boundsCornerMax;
        Vector3 front = (cornerMin + cornerMaxX) / 2f;
        Vector3 back = (cornerMaxZ + cornerMax) / 2f;
        cornerMin.Y = FindSurfaceHeight(ref cornerMin, WorldManager.GetBlockAt(cornerMin), minY);
        cornerMaxX.Y = FindSurfaceHeight(ref cornerMaxX, WorldManager.GetBlockAt(cornerMaxX), minY);
        cornerMaxZ.Y = FindSurfaceHeight(ref cornerMaxZ, WorldManager.GetBlockAt(cornerMaxZ), minY);
        cornerMax.Y = FindSurfaceHeight(ref cornerMax, WorldManager.GetBlockAt(cornerMax), minY);
        front.Y = FindSurfaceHeight(ref front, WorldManager.GetBlockAt(front), minY);
        back.Y = FindSurfaceHeight(ref back, WorldManager.GetBlockAt(back), minY);

        // Offsets are in half units, truncated: ground at 10.0 under a corner at 9.3 gives
        // (int)1.4 = 1. A zero sample keeps its previous offset.
        int newMin = (cornerMin != Vector3.Zero) ? ((int)((cornerMin.Y - tank.boundsCornerMin.Y) * 2f)) : offsetMin;
        int newMaxX = (cornerMaxX != Vector3.Zero) ? ((int)((cornerMaxX.Y - tank.boundsCornerMaxX.Y) * 2f)) : offsetMaxX;
        int newMaxZ = (cornerMaxZ != Vector3.Zero) ? ((int)((cornerMaxZ.Y - tank.boundsCornerMaxZ.Y) * 2f)) : offsetMaxZ;
        int newMax = (cornerMax != Vector3.Zero) ? ((int)((cornerMax.Y - tank.boundsCornerMax.Y) * 2f)) : offsetMax;
        int newFront = (front != Vector3.Zero) ? ((int)((front.Y - (tank.boundsCornerMin.Y + tank.boundsCornerMaxX.Y) / 2f) * 2f)) : offsetFront;
        int newBack = (back != Vector3.Zero) ? ((int)((back.Y - (tank.boundsCornerMaxZ.Y + tank.boundsCornerMax.Y) / 2f) * 2f)) : offsetBack;

        // The tilt is recomputed only when some offset changes, so height changes within the same
        // half-unit step leave the targets as they were.
        if (newMin != offsetMin || newMaxX != offsetMaxX || newMaxZ != offsetMaxZ || newMax != offsetMax || newFront != offsetFront || newBack != offsetBack)
        {
          offsetMin = newMin;
          offsetMaxX = newMaxX;
          offsetMaxZ = newMaxZ;
          offsetMax = newMax;
          offsetFront = newFront;
          offsetBack = newBack;

          // Weights are distances from the contact centroid, divided by the largest corner
          // distance; the two midpoints are not part of that maximum, so their weights can exceed
          // 1. Zero samples get weight 0.
          float weightMin = (cornerMin == Vector3.Zero) ? 0f : Vector3.Distance(cornerMin, contactCenter);
          float weightMaxX = (cornerMaxX == Vector3.Zero) ? 0f : Vector3.Distance(cornerMaxX, contactCenter);
          float weightMaxZ = (cornerMaxZ == Vector3.Zero) ? 0f : Vector3.Distance(cornerMaxZ, contactCenter);
          float weightMax = (cornerMax == Vector3.Zero) ? 0f : Vector3.Distance(cornerMax, contactCenter);
          float weightFront = (front == Vector3.Zero) ? 0f : Vector3.Distance(front, contactCenter);
          float weightBack = (back == Vector3.Zero) ? 0f : Vector3.Distance(back, contactCenter);
          float largest = Math.Max(weightMin, Math.Max(weightMaxX, Math.Max(weightMaxZ, weightMax)));
          if (largest != 0f)
          {
            weightMin /= largest;
            weightMaxX /= largest;
            weightMaxZ /= largest;
            weightMax /= largest;
            weightFront /= largest;
            weightBack /= largest;
          }

          // Each height is taken relative to the tank, scaled by its weight and floored, so points
          // near the centroid move toward the tank's height: tank Y 10, ground 12 and weight 0.5
          // give 11. A zero-weight sample lands exactly at the tank's height.
          cornerMin.Y = (float)Math.Floor((cornerMin.Y - tank.Position.Y) * weightMin) + tank.Position.Y;
          cornerMaxX.Y = (float)Math.Floor((cornerMaxX.Y - tank.Position.Y) * weightMaxX) + tank.Position.Y;
          cornerMaxZ.Y = (float)Math.Floor((cornerMaxZ.Y - tank.Position.Y) * weightMaxZ) + tank.Position.Y;
          cornerMax.Y = (float)Math.Floor((cornerMax.Y - tank.Position.Y) * weightMax) + tank.Position.Y;
          front.Y = (float)Math.Floor((front.Y - tank.Position.Y) * weightFront) + tank.Position.Y;
          back.Y = (float)Math.Floor((back.Y - tank.Position.Y) * weightBack) + tank.Position.Y;

          // Each slope is the arcsine of the rise over the distance, along the two side edges and
          // along the line between the midpoints.
          float slopeA = (float)Math.Asin((cornerMaxZ.Y - cornerMin.Y) / (cornerMaxZ - cornerMin).Length());
          float slopeB = (float)Math.Asin((cornerMax.Y - cornerMaxX.Y) / (cornerMax - cornerMaxX).Length());
          float slopeCenter = (float)Math.Asin((back.Y - front.Y) / (back - front).Length());

          // The centre slope wins only when it exceeds both side slopes as signed values;
          // otherwise the side slope with the larger magnitude is used.
          if (slopeCenter > slopeA && slopeCenter > slopeB)
          {
            tank.targetPitch = slopeCenter;
          }
          else if (Math.Abs(slopeA) > Math.Abs(slopeB))
          {
            tank.targetPitch = slopeA;
          }
          else
          {
            tank.targetPitch = slopeB;
          }

          // Roll is measured along the two edges that the midpoints lie on, and the larger
          // magnitude wins.
          float rollA = (float)Math.Asin((cornerMax.Y - cornerMaxZ.Y) / (cornerMax - cornerMaxZ).Length());
          float rollB = (float)Math.Asin((cornerMaxX.Y - cornerMin.Y) / (cornerMaxX - cornerMin).Length());
          if (Math.Abs(rollA) > Math.Abs(rollB))
          {
            tank.targetTurretYaw = rollA;
          }
          else
          {
            tank.targetTurretYaw = rollB;
          }
          // Both targets are clamped to ±π/4.
          tank.targetPitch = MathHelper.Clamp(tank.targetPitch, -0.7853982f, 0.7853982f);
          tank.targetTurretYaw = MathHelper.Clamp(tank.targetTurretYaw, -0.7853982f, 0.7853982f);
        }
      }
    }
}
