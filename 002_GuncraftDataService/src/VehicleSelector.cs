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
        if (!gen.SecondaryTarget.HasValue)
        {
            return false;
        }

        GridPoint target = gen.SecondaryTarget.Value.awy;
        GameContext.Session.iiy().Batcher.fuk(target.ToVector3());

        if (GameState.IsPaused)
        {
            SendSpawnMessage(GetCurrentVehicle().Kind, GetCurrentVehicle().Yaw, GetCurrentVehicle().Scale, GetCurrentVehicle().Alpha, GetCurrentVehicle().GetState(), target.ToVector3(), gen, 0, 0, Team.XYZ_Solo, false);
        }
        else
        {
            SendSpawnMessage(GetCurrentVehicle().Kind, GetCurrentVehicle().Yaw, GetCurrentVehicle().Scale, GetCurrentVehicle().Alpha, GetCurrentVehicle().GetState(), target.ToVector3(), gen, Unit.GetSeatCount(GetCurrentVehicle().Kind), Unit.GetPassengerCount(GetCurrentVehicle().Kind), GetCurrentVehicle().GetMode(), false);
        }

        VehicleKind slotKind = VehicleKind.XYZ_None;
        switch (GetCurrentVehicle().Kind)
        {
            case CreatureKind.XYZ_Helicopter:
                slotKind = VehicleKind.XYZ_Helicopter;
                break;
            case CreatureKind.XYZ_MannedTurret:
                slotKind = VehicleKind.XYZ_MannedStationaryTurret;
                break;
            case CreatureKind.XYZ_AISAMSite:
                slotKind = VehicleKind.XYZ_AiSamSite;
                foreach (Unit unit in GameContext.Session.iem.Values)
                {
                    if (unit is SeekerDrone && unit.OwnerId == GameContext.Session.iiw())
                    {
                        unit.RemainingLife = 0;
                    }
                }
                break;
            case CreatureKind.XYZ_AITurret:
                slotKind = VehicleKind.XYZ_AiStationaryTurret;
                foreach (Unit unit in GameContext.Session.iem.Values)
                {
                    if (unit is Turret && unit.OwnerId == GameContext.Session.iiw())
                    {
                        unit.RemainingLife = 0;
                    }
                }
                break;
            case CreatureKind.XYZ_Cannon:
                slotKind = VehicleKind.XYZ_Cannon;
                break;
            case CreatureKind.XYZ_Catapult:
                slotKind = VehicleKind.XYZ_Catapult;
                break;
            case CreatureKind.XYZ_AttackBike:
                slotKind = VehicleKind.XYZ_AttackBike;
                break;
            case CreatureKind.XYZ_Tank:
                slotKind = VehicleKind.XYZ_Tank;
                break;
            case CreatureKind.XYZ_PassengerBike:
                slotKind = VehicleKind.XYZ_PassengerBike;
                break;
        }

        for (int i = 0; i < 3; i++)
        {
            if (gen.WeaponSlots[i] != null && gen.WeaponSlots[i].fzm.ItemType == slotKind)
            {
                gen.WeaponSlots[i].fzo = false;
                break;
            }
        }

        GameContext.Session.igq = true;
        return true;
    }

    public static void SendSpawnMessage(CreatureKind kind, float yaw, float scale, float alpha, byte state, Vector3 position, PlayerCharacter player, int seatCount, int passengerCount, Team team, bool extraFlag)
    {
        HalfSingle offsetX = new HalfSingle(position.X - WorldManager.WorldCenter.X);
        HalfSingle offsetY = new HalfSingle(position.Y - WorldManager.WorldCenter.Y);
        HalfSingle offsetZ = new HalfSingle(position.Z - WorldManager.WorldCenter.Z);
        byte yawByte = GameState2.AngleToByte(yaw);
        byte scaleByte = GameState2.AngleToByte(scale);
        byte alphaByte = GameState2.AngleToByte(alpha);
        GridPoint cell = new GridPoint((uint)position.X, (uint)position.Y, (uint)position.Z);

        GameContext.Session.ili(player, cell, seatCount, passengerCount);

        NetOutgoingMessage message = GameContext.Session.ilj();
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
        GameContext.Session.ilk(message, NetDeliveryMethod.ReliableOrdered, 1);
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
        if (gen.SecondaryTarget.HasValue && gen.SecondaryTarget.Value.awy != lastTarget)
        {
            GetCurrentVehicle().Yaw = gen.Yaw + MathHelper.PiOver2;
            lastTarget = gen.SecondaryTarget.Value.awy;
        }

        GetCurrentVehicle().UpdateSpatialIndex(gt);
        base.HandleButtons(gt);

        if (GameState.IsPaused && InputBindings.IsBinding1Active(false) && gen.epg() != null)
        {
            gen.epg().Deactivate(gt);
        }
    }

    internal override void RenderPreview(GameTime gt)
    {
        if (!gen.SecondaryTarget.HasValue || GetCurrentVehicle() == null)
        {
            return;
        }

        GridPoint target = gen.SecondaryTarget.Value.awy;
        GetCurrentVehicle().Position = target.ToVector3();

        if (Vector3.Distance(gen.Position, GetCurrentVehicle().Position) < 3f)
        {
            return;
        }

        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
        GetCurrentVehicle().OnUpdate(gt);
    }

    internal bool CollidesWith(SceneObject other, Vector3 position)
    {
        foreach (Hitbox otherBox in other.OverlayPrimitives)
        {
            foreach (Hitbox ownBox in GetCurrentVehicle().OverlayPrimitives)
            {
                BoundingSphere moved = new BoundingSphere(ownBox.fdl.Center + (position - other.Position), ownBox.fdl.Radius);
                if (otherBox.fdl.Contains(moved) != ContainmentType.Disjoint)
                {
                    return true;
                }
            }
        }
        return false;
    }

    internal override void __n78bf3f0fcaf36a6cde62bf8c(int delta)
    {
        if (GameState.IsPaused && delta != 0)
        {
            selectedIndex += delta;
            while (selectedIndex < 0)
            {
                selectedIndex += vehicleKinds.Length;
            }
            if (selectedIndex >= vehicleKinds.Length)
            {
                selectedIndex %= vehicleKinds.Length;
            }

            if (!GameSession.IsPreorderOwner)
            {
                if (vehicleKinds[selectedIndex] == CreatureKind.XYZ_AttackBike || vehicleKinds[selectedIndex] == CreatureKind.XYZ_Tank || vehicleKinds[selectedIndex] == CreatureKind.XYZ_PassengerBike)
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

            SpawnSelected();
        }
    }

    internal override void OnButtonPressed(Buttons button)
    {
        __n78bf3f0fcaf36a6cde62bf8c(button == InputBindings.Bindings[46].gzc ? 1 : -1);
    }

    internal void SpawnSelected()
    {
        switch (vehicleKinds[selectedIndex])
        {
            case CreatureKind.XYZ_MannedTurret:
                AssignVehicle(new MannedTurret(GameContext.Session.iiw(), 0, true), 0);
                break;
            case CreatureKind.XYZ_Helicopter:
                AssignVehicle(new Crate(GameContext.Session.iiw(), 0, true), 0);
                break;
            case CreatureKind.XYZ_Catapult:
                AssignVehicle(new Catapult(GameContext.Session.iiw(), 0, true), 0);
                break;
            case CreatureKind.XYZ_Cannon:
                AssignVehicle(new CannonTurret(GameContext.Session.iiw(), 0, true), 0);
                break;
            case CreatureKind.XYZ_AttackBike:
                AssignVehicle(new AttackBike(GameContext.Session.iiw(), 0, true), 0);
                break;
            case CreatureKind.XYZ_Tank:
                AssignVehicle(new TankUnit(GameContext.Session.iiw(), 0, true), 0);
                break;
            case CreatureKind.XYZ_PassengerBike:
                AssignVehicle(new WeaponMount(GameContext.Session.iiw(), 0, true), 0);
                break;
        }
    }

    internal override void __nb17d9f1032bedd04aa1b47a8()
    {
        SpawnSelected();
    }
}
