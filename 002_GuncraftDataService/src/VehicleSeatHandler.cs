/// <summary>
/// Entity with a stock limit of 1000 whose pickup request acts only for the local player, equipping
/// null when the current vehicle is a TankUnit and a new TankUnit otherwise, so repeated requests
/// toggle it.
/// </summary>
sealed class VehicleSeatHandler : Entity
{
    internal VehicleSeatHandler( VehicleKind Kind, string Name, int MinLvl, string Description, bool IsRanked )
        : base( Kind, Name, MinLvl, Description, IsRanked )
    {
        maxStock = 1000u;
    }
    
    internal override void SendPickupRequest( PlayerCharacter Player, bool Flag )
    {
        if( GameContext.Session.GetLocalPlayer() != Player )
            return;

        if (Player.RangedAbility.GetCurrentVehicle() is TankUnit)
            Player.EquipItem(null, 0);
        else
            Player.EquipItem(new TankUnit(Player.PlayerId, 0, true), 0);
    }
}
