/*
 * Aim controller for a player character. Each rotation update clears roll, checks whether a hook
 * shot could reach something, and turns to face the last target if there is one. MoveFromInput
 * moves the rig freely while the session's free camera is on.
 */
using System;
using Microsoft.Xna.Framework;

internal sealed class HookShotAimer : AimControllerBase
{
    internal HookShotAimer(SceneObject owner)
        : base(owner)
    {
    }

    internal override void UpdateRotation(GameTime gameTime, Boolean obscure)
    {
        base.UpdateRotation(gameTime, obscure);

        PlayerCharacter player = (PlayerCharacter)ownerScreen;
        GetRotation().SetRoll(0f);
        // CanHook is reset on every update and set true only if a cell along the forward ray, as
        // long as the current weapon's Stats.Level, has a tile with ShowBorders.
        player.CanHook = false;
        if (player.GetWeapons().Current.Data.Kind == WeaponKind.XYZ_HookShot)
        {
            foreach (TargetPair cell in WorldManager.EnumerateRayCells(GetRotation().GetPosition(), GetRotation().GetPosition() + GetRotation().GetForward() * (float)player.GetWeapons().Current.Data.Stats.Level))
            {
                if (TileTable.Tiles[(byte)cell.Target.Type].ShowBorders)
                {
                    player.CanHook = true;
                    break;
                }
            }
        }

        SceneObject target = player.LastTarget;
        if (target != null)
        {
            // With XNA's forward along -Z, taking atan2 of the own-minus-target X and Z
            // differences turns the forward vector toward the target.
            GetRotation().SetYaw((float)Math.Atan2(ownerScreen.Position.X - target.Position.X, ownerScreen.Position.Z - target.Position.Z));
            // Pitch is positive when the target is higher: a target 3 units above at a horizontal
            // distance of 4 gives atan2(3, 4), about 0.64 radians.
            GetRotation().SetPitch((float)Math.Atan2(target.Position.Y - ownerScreen.Position.Y, new Vector3(ownerScreen.Position.X - target.Position.X, 0f, ownerScreen.Position.Z - target.Position.Z).Length()));
        }
    }

    internal void MoveFromInput(GameTime gameTime)
    {
        if (GameContext.Session.FreeCamEnabled)
        {
            Vector3 direction = new Vector3(0f, 0f, 0f);
            if (InputBindings.IsBinding6PressedAlt())
            {
                direction += Vector3.Forward;
            }
            if (InputBindings.IsBinding9PressedAlt())
            {
                direction += Vector3.Backward;
            }
            if (InputBindings.IsBinding7Pressed())
            {
                direction += Vector3.Left;
            }
            if (InputBindings.IsBinding8Pressed())
            {
                direction += Vector3.Right;
            }
            if (InputBindings.IsBinding58Pressed())
            {
                direction += Vector3.Up;
            }
            if (InputBindings.IsBinding59Pressed())
            {
                direction += Vector3.Down;
            }
            // Opposite keys cancel to zero and skip movement. The direction is not normalized, so
            // forward plus left moves about 1.41 times the speed.
            if (direction != Vector3.Zero)
            {
                // Applying pitch and then yaw makes movement follow where the rig is looking.
                Matrix rotation = Matrix.CreateRotationX(GetRotation().GetPitch()) * Matrix.CreateRotationY(GetRotation().GetYaw());
                Vector3 moved = Vector3.Transform(direction, rotation);
                float speed;
                // Binding 10 picks the fast step of 1 unit per call instead of 0.25.
                if (InputBindings.IsBinding10Pressed())
                {
                    speed = 1f;
                }
                else
                {
                    speed = 0.25f;
                }
                CameraRig2 rig = GetRotation();
                rig.SetPosition(rig.GetPosition() + moved * speed);
            }
        }
    }
}
