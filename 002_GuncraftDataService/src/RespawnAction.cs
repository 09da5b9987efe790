/*
 * For the local player only, toggles a CannonTurret: a held turret is unequipped and maxStock
 * refunded. Otherwise a new turret is equipped when stock is off, resources reach maxStock, or
 * IsPrerelease is set, and maxStock is charged.
 */
using Microsoft.Xna.Framework;

sealed class RespawnAction : Entity
{
	/// <summary>
	/// The refund and the charge are both 300 and apply only when the match uses stock and
	/// setWaitingMessage is true.
	/// </summary>
	internal RespawnAction(VehicleKind kind, string name, int cost, string description, bool isAvailable) : base(kind, name, cost, description, isAvailable) { maxStock = 300; }

	internal override void SendPickupRequest(PlayerCharacter toCheck, bool setWaitingMessage)
	{
		if (GameContext.Session.GetLocalPlayer() != toCheck)
			return;

		if (toCheck.RangedAbility.GetCurrentVehicle() is CannonTurret)
		{
			toCheck.EquipItem(null, 0);

			if (GameContext.Session.GetCurrentMatch().UsesStock && setWaitingMessage)
				toCheck.RestoreStock(maxStock, false);
		}
		else if (!(GameContext.Session.GetCurrentMatch().UsesStock) || toCheck.Resources >= maxStock || GameSession.IsPrerelease)
		{ 
			toCheck.EquipItem(new CannonTurret(toCheck.PlayerId, 0, true), 0); 

			if (GameContext.Session.GetCurrentMatch().UsesStock && setWaitingMessage)
				toCheck.ConsumeStock(maxStock);
		} 
	}
}
