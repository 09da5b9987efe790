using Microsoft.Xna.Framework;

sealed class RespawnAction : Entity
{
	internal RespawnAction(VehicleKind kind, string name, int cost, string description, bool isAvailable) : base(kind, name, cost, description, isAvailable) { maxStock = 300; }

	internal override void SendPickupRequest(PlayerCharacter toCheck, bool setWaitingMessage)
	{
		if (GameContext.Session.iiy() != toCheck)
			return;

		if (toCheck.RangedAbility.fga() is CannonTurret)
		{
			toCheck.esb(null, 0);

			if (GameContext.Session.ija().dwa && setWaitingMessage)
				toCheck.eqb(maxStock, false);
		}
		else if (!(GameContext.Session.ija().dwa) || toCheck.ejf >= maxStock || GameSession.IsPrerelease)
		{ 
			toCheck.esb(new CannonTurret(toCheck.PlayerId, 0, true), 0); 

			if (GameContext.Session.ija().dwa && setWaitingMessage)
				toCheck.eqa(maxStock);
		} 
	}
}
