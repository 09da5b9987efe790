using Microsoft.Xna.Framework;

/// <summary>
/// Equipment that puts the local player in a hover drone: using it spawns the drone, which
/// links itself back here (AttachVehicle); dropping it destroys the drone.
/// </summary>
internal sealed class HoverDrone : Entity
{
	private HoverDroneVehicle vehicle;

	internal HoverDrone(VehicleKind kind, string name, int value, string assetName, bool flag)
		: base(kind, name, value, assetName, flag)
	{
		SetEnabled(false);
	}

	internal void AttachVehicle(HoverDroneVehicle drone)
	{
		vehicle = drone;
	}

	internal override void SendPickupRequest(PlayerCharacter player, bool flag)
	{
		if (player == GameContext.Session.GetLocalPlayer() && vehicle == null)
		{
			VehicleSelector.SendSpawnMessage(CreatureKind.XYZ_HoverDrone, player.Yaw, 0f, 0f, 0, Vector3.Zero, player,
				Unit.GetSeatCount(CreatureKind.XYZ_HoverDrone), Unit.GetPassengerCount(CreatureKind.XYZ_HoverDrone), player.Team, false);
		}
		base.SendPickupRequest(player, flag);
	}

	internal override void SendDropRequest(PlayerCharacter player)
	{
		if (player == GameContext.Session.GetLocalPlayer() && vehicle != null)
		{
			vehicle.RemainingLife = 0;
			vehicle = null;
		}
		base.SendDropRequest(player);
	}

	internal override void OnDeployed()
	{
		vehicle = null;
	}
}
