/*
 * A placement screen where the local player picks a vehicle from a seven-entry list, previews it
 * at the targeted grid cell, and places it. BlockTypeChanged moves selectedIndex, and
 * SpawnSelected builds a matching local preview unit that AssignVehicle stores. HandleButtons and
 * RenderPreview keep that preview turned toward and positioned at the target. IsActive sends a
 * network spawn message describing the preview, gives up ownership of a matching weapon slot and
 * sets a session flag. HandleButtons and IsActive use the current vehicle without a null check, so
 * a preview must be assigned before they run.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;

internal sealed class VehicleSelector : GameScreen
{
    private readonly CreatureKind[] vehicleKinds;
    private int selectedIndex;
    private GridPoint lastTarget;
    private Unit currentVehicle;

    internal VehicleSelector(PlayerCharacter player)
        : base(player)
    {
        // The order matters: BlockTypeChanged jumps back to indexes 0 and 3 (MannedTurret and
        // Cannon) by position, and the last three entries are the restricted ones.
        vehicleKinds = new CreatureKind[] { CreatureKind.MannedTurret, CreatureKind.Helicopter, CreatureKind.Catapult, CreatureKind.Cannon, CreatureKind.AttackBike, CreatureKind.Tank, CreatureKind.PassengerBike };
    }

    internal Unit GetCurrentVehicle()
    {
        return currentVehicle;
    }

    private void SetCurrentVehicle(Unit vehicle)
    {
        currentVehicle = vehicle;
    }

    internal override bool IsActive()
    {
        // Without a target cell nothing is placed, and the method returns false.
        if (!player.SecondaryTarget.HasValue)
        {
            return false;
        }

        GridPoint target = player.SecondaryTarget.Value.Model;
        GameContext.Session.GetLocalPlayer().Batcher.PlayLandSound(target.ToVector3());

        // While GameState.IsPaused the spawn is sent with zero seats, zero passengers and team
        // XYZ_Solo. Otherwise the seat and passenger counts come from the vehicle kind, and the
        // team is the vehicle's mode.
        if (GameState.IsPaused)
        {
            SendSpawnMessage(GetCurrentVehicle().Kind, GetCurrentVehicle().Yaw, GetCurrentVehicle().Scale, GetCurrentVehicle().Alpha, GetCurrentVehicle().GetState(), target.ToVector3(), player, 0, 0, Team.XYZ_Solo, false);
        }
        else
        {
            SendSpawnMessage(GetCurrentVehicle().Kind, GetCurrentVehicle().Yaw, GetCurrentVehicle().Scale, GetCurrentVehicle().Alpha, GetCurrentVehicle().GetState(), target.ToVector3(), player, Unit.GetSeatCount(GetCurrentVehicle().Kind), Unit.GetPassengerCount(GetCurrentVehicle().Kind), GetCurrentVehicle().GetMode(), false);
        }

        // Maps the placed creature kind to the vehicle kind used by weapon slots; kinds not listed
        // keep XYZ_None. Placing an AI SAM site or AI turret also sets to zero the life of the
        // local team's existing drones or turrets.
        VehicleKind slotKind = VehicleKind.XYZ_None;
        switch (GetCurrentVehicle().Kind)
        {
            case CreatureKind.Helicopter:
                slotKind = VehicleKind.XYZ_Helicopter;
                break;
            case CreatureKind.MannedTurret:
                slotKind = VehicleKind.XYZ_MannedStationaryTurret;
                break;
            case CreatureKind.AISAMSite:
                slotKind = VehicleKind.XYZ_AiSamSite;
                foreach (Unit unit in GameContext.Session.Camera2.Values)
                {
                    if (unit is SeekerDrone && unit.OwnerId == GameContext.Session.GetLocalTeamId())
                    {
                        unit.RemainingLife = 0;
                    }
                }
                break;
            case CreatureKind.AITurret:
                slotKind = VehicleKind.XYZ_AiStationaryTurret;
                foreach (Unit unit in GameContext.Session.Camera2.Values)
                {
                    if (unit is Turret && unit.OwnerId == GameContext.Session.GetLocalTeamId())
                    {
                        unit.RemainingLife = 0;
                    }
                }
                break;
            case CreatureKind.Cannon:
                slotKind = VehicleKind.XYZ_Cannon;
                break;
            case CreatureKind.Catapult:
                slotKind = VehicleKind.XYZ_Catapult;
                break;
            case CreatureKind.AttackBike:
                slotKind = VehicleKind.XYZ_AttackBike;
                break;
            case CreatureKind.Tank:
                slotKind = VehicleKind.XYZ_Tank;
                break;
            case CreatureKind.PassengerBike:
                slotKind = VehicleKind.XYZ_PassengerBike;
                break;
        }

        // Only the first of the three slots holding that vehicle kind loses ownership.
        for (int i = 0; i < 3; i++)
        {
            if (player.WeaponSlots[i] != null && player.WeaponSlots[i].Item.ItemType == slotKind)
            {
                player.WeaponSlots[i].IsOwned = false;
                break;
            }
        }

        GameContext.Session.igq = true;
        return true;
    }

    public static void SendSpawnMessage(CreatureKind kind, float yaw, float scale, float alpha, byte state, Vector3 position, PlayerCharacter player, int seatCount, int passengerCount, Team team, bool extraFlag)
    {
        // Position is sent as half-precision offsets from the world center, which keeps precision
        // near the center but coarsens it farther out. For example, an offset of 1000.3 is stored
        // as 1000.5, because halves between 512 and 1024 step by 0.5.
        HalfSingle offsetX = new HalfSingle(position.X - WorldManager.WorldCenter.X);
        HalfSingle offsetY = new HalfSingle(position.Y - WorldManager.WorldCenter.Y);
        HalfSingle offsetZ = new HalfSingle(position.Z - WorldManager.WorldCenter.Z);
        byte yawByte = GameState2.AngleToByte(yaw);
        byte scaleByte = GameState2.AngleToByte(scale);
        byte alphaByte = GameState2.AngleToByte(alpha);
        // The grid cell is found by truncating each coordinate, and the spawn area around it is
        // cleared before the message is built.
        GridPoint cell = new GridPoint((uint)position.X, (uint)position.Y, (uint)position.Z);

        GameContext.Session.ClearSpawnArea(player, cell, seatCount, passengerCount);

        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        // The message carries: type byte 26, player id, kind byte, three packed half offsets,
        // three angle bytes, state, team byte and the flag. Receivers must read these fields in
        // exactly this order. It is sent reliable and ordered on channel 1.
        message.Write((byte)26);
        message.Write(player.PlayerId);
        message.Write((byte)kind);
        message.Write(offsetX.PackedValue);
        message.Write(offsetY.PackedValue);
        message.Write(offsetZ.PackedValue);
        message.Write(yawByte);
        message.Write(scaleByte);
        message.Write(alphaByte);
        message.Write(state);
        message.Write((byte)team);
        message.Write(extraFlag);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 1);
    }

    internal void AssignVehicle(Unit vehicle, byte animationState)
    {
        SetCurrentVehicle(vehicle);
        if (vehicle != null)
        {
            GetCurrentVehicle().ApplyAnimationState(animationState);
        }
    }

    internal override void HandleButtons(GameTime gt)
    {
        // The yaw is reset to a quarter turn from the player's yaw only when the target cell
        // changes, so rotations made in between last until the next new cell.
        if (player.SecondaryTarget.HasValue && player.SecondaryTarget.Value.Model != lastTarget)
        {
            GetCurrentVehicle().Yaw = player.Yaw + MathHelper.PiOver2;
            lastTarget = player.SecondaryTarget.Value.Model;
        }

        // The spatial index is updated before the base input handling runs.
        GetCurrentVehicle().UpdateSpatialIndex(gt);
        base.HandleButtons(gt);

        // While paused, binding 1 deactivates whatever unit is within the player's reach.
        if (GameState.IsPaused && InputBindings.IsBinding1Active(false) && player.GetUnitInReach() != null)
        {
            player.GetUnitInReach().Deactivate(gt);
        }
    }

    internal override void RenderPreview(GameTime gt)
    {
        if (!player.SecondaryTarget.HasValue || GetCurrentVehicle() == null)
        {
            return;
        }

        GridPoint target = player.SecondaryTarget.Value.Model;
        // The preview is moved to the target every frame, but it is not updated when within 3
        // units of the player.
        GetCurrentVehicle().Position = target.ToVector3();

        if (Vector3.Distance(player.Position, GetCurrentVehicle().Position) < 3f)
        {
            return;
        }

        // The depth state is reset to Default before the preview's update, so it draws with normal
        // depth testing.
        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
        GetCurrentVehicle().OnUpdate(gt);
    }

    internal bool CollidesWith(SceneObject other, Vector3 position)
    {
        foreach (Hitbox otherBox in other.OverlayPrimitives)
        {
            foreach (Hitbox ownBox in GetCurrentVehicle().OverlayPrimitives)
            {
                // Each of this vehicle's spheres is shifted by the offset from the other object's
                // position to the candidate position. Any result that is not disjoint from one of
                // the other object's spheres counts as a collision.
                BoundingSphere moved = new BoundingSphere(ownBox.Sphere.Center + (position - other.Position), ownBox.Sphere.Radius);
                if (otherBox.Sphere.Contains(moved) != ContainmentType.Disjoint)
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal override void BlockTypeChanged(int delta)
    {
        if (GameState.IsPaused && delta != 0)
        {
            selectedIndex += delta;
            // Wrapping examples: index 0 with delta -1 becomes -1, then 6; index 6 with delta +1
            // becomes 7, then 0.
            while (selectedIndex < 0)
            {
                selectedIndex += vehicleKinds.Length;
            }
            if (selectedIndex >= vehicleKinds.Length)
            {
                selectedIndex %= vehicleKinds.Length;
            }

            // Players who are not preorder owners skip the last three entries: moving forward
            // lands on 0 and moving back lands on 3. For example, Cannon (3) plus 1 reaches
            // AttackBike and resets to 0, and 0 minus 1 reaches 6 and resets to 3.
            if (!GameSession.IsPreorderOwner)
            {
                if (vehicleKinds[selectedIndex] == CreatureKind.AttackBike || vehicleKinds[selectedIndex] == CreatureKind.Tank || vehicleKinds[selectedIndex] == CreatureKind.PassengerBike)
                {
                    if (delta > 0)
                    {
                        selectedIndex = 0;
                    }
                    else
                    {
                        selectedIndex = 3;
                    }
                }
            }

            // Each change of selection builds a fresh preview unit.
            SpawnSelected();
        }
    }

    internal override void OnButtonPressed(Buttons button)
    {
        // The button bound at index 46 moves forward one entry, and any other button moves back
        // one.
        BlockTypeChanged(button == InputBindings.Bindings[46].Button ? 1 : -1);
    }

    internal void SpawnSelected()
    {
        // Each entry builds a new preview unit for the local team with animation state 0,
        // replacing the previous preview.
        switch (vehicleKinds[selectedIndex])
        {
            case CreatureKind.MannedTurret:
                AssignVehicle(new MannedTurret(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
            case CreatureKind.Helicopter:
                AssignVehicle(new Crate(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
            case CreatureKind.Catapult:
                AssignVehicle(new Catapult(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
            case CreatureKind.Cannon:
                AssignVehicle(new CannonTurret(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
            case CreatureKind.AttackBike:
                AssignVehicle(new AttackBike(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
            case CreatureKind.Tank:
                AssignVehicle(new TankUnit(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
            case CreatureKind.PassengerBike:
                AssignVehicle(new WeaponMount(GameContext.Session.GetLocalTeamId(), 0, true), 0);
                break;
        }
    }

    internal override void RenderDebugInfo()
    {
        // Rebuilds the preview for the current selection.
        SpawnSelected();
    }
}
