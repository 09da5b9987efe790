/*
 * Item rule that toggles a Catapult in the local player's slot 0. The host charges or refunds
 * maxStock (400) on notifying requests.
 */
using Microsoft.Xna.Framework;

internal sealed class SpectateRule : Entity
{

    internal SpectateRule(VehicleKind assets, string name, int amount, string iconName, bool enabled) : base(assets, name, amount, iconName, enabled)
    {
        this.maxStock = 400;
    }

    internal override void SendPickupRequest(PlayerCharacter assets, bool notify)
    {
        // Requests for any player but the local one are ignored.
        if (GameContext.Session.GetLocalPlayer() != assets)
            return;

        if (assets.RangedAbility.GetCurrentVehicle() is Catapult)
        {
            assets.EquipItem(null, 0);
            if (GameContext.Session.Config.IsHost && notify)
            {
                assets.RestoreStock(this.maxStock, false);
            }
            return;
        }

        // Hosts need at least maxStock resources unless the session is prerelease. Non-hosts equip
        // without this check.
        if (GameContext.Session.Config.IsHost && assets.Resources < this.maxStock && !GameSession.IsPrerelease)
            return;

        assets.EquipItem(new Catapult(assets.PlayerId, 0, true), 0);
        if (GameContext.Session.Config.IsHost && notify)
        {
            assets.ConsumeStock(this.maxStock);
        }
    }
}
