/// <summary>
/// Entity whose pickup request toggles a WeaponMount for the local player only: if one is already
/// the current vehicle, slot 0 is cleared, otherwise a new mount is equipped there.
/// </summary>
internal sealed class RootNodeSync : Entity
{
	internal RootNodeSync(VehicleKind kind, string id, int ticksUntilRemoval, string modelName, bool renderFromFront) : base(kind, id, ticksUntilRemoval, modelName, renderFromFront)
	{
		this.maxStock = 400u;
	}

	internal override void SendPickupRequest(PlayerCharacter player, bool isServerPlayer)
	{
		if (GameContext.Session.GetLocalPlayer() != player)
		{
			return;
		}
		if (player.RangedAbility.GetCurrentVehicle() is WeaponMount)
		{
			player.EquipItem(null, 0);
			return;
		}
		player.EquipItem(new WeaponMount(player.PlayerId, 0, true), 0);
	}
}
