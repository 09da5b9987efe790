/*
 * A pickup entity with a stock amount of 400 that toggles a SeekerDrone for the local player. If
 * the player's current vehicle is not a drone, it creates one for the player's team and equips it
 * in slot 0; otherwise it empties slot 0. In matches that use stock, with award true, equipping
 * consumes the 400 and unequipping restores it. Calls for any player other than the local one do
 * nothing.
 */
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class PlayerSeatBehavior : Entity
{
    internal PlayerSeatBehavior(VehicleKind jcType, string animationPath, int team, string playerTeamParticleFileName, bool zLockAtUpdate) : base(jcType, animationPath, team, playerTeamParticleFileName, zLockAtUpdate)
    {
        maxStock = 400u;
    }

    internal override void SendPickupRequest(PlayerCharacter player, bool award)
    {
        if (GameContext.Session.GetLocalPlayer() == player)
        {
            // `is` is false for null, so a player with no current vehicle also gets a new drone.
            if (!(player.RangedAbility.GetCurrentVehicle() is SeekerDrone))
            {
                SeekerDrone drone = new SeekerDrone(player.PlayerId, 0, true);
                drone.SetMode(player.Team);
                player.EquipItem(drone, 0);

                if (GameContext.Session.GetCurrentMatch().UsesStock)
                {
                    if (award)
                    {
                        player.ConsumeStock(maxStock);
                    }
                }
            }
            else
            {
                player.EquipItem(null, 0);

                if (GameContext.Session.GetCurrentMatch().UsesStock)
                {
                    if (award)
                    {
                        player.RestoreStock(maxStock, false);
                    }
                }
            }
        }
    }
}
