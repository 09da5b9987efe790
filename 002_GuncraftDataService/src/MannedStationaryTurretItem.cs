/// <summary>
/// Equipment that sets down a manned turret where the local player stands.
/// </summary>
internal sealed class MannedStationaryTurretItem : Entity
{
	internal MannedStationaryTurretItem(VehicleKind kind, string name, int value, string assetName, bool flag)
		: base(kind, name, value, assetName, flag)
	{
	}

	internal override void SendPickupRequest(PlayerCharacter player, bool refill)
	{
		if (player == GameContext.Session.GetLocalPlayer())
		{
			VehicleSelector.SendSpawnMessage(CreatureKind.XYZ_MannedTurret, player.Yaw, 0f, 0f, 0, player.GetPosition(), player,
				Unit.GetSeatCount(CreatureKind.XYZ_MannedTurret), Unit.GetPassengerCount(CreatureKind.XYZ_MannedTurret), player.Team, false);
		}
		ClearSlot(player);
	}
}
