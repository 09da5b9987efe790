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
        if (GameContext.Session.iiy() == player)
        {
            if (!(player.RangedAbility.GetCurrentVehicle() is SeekerDrone))
            {
                SeekerDrone drone = new SeekerDrone(player.PlayerId, 0, true);
                drone.SetMode(player.Team);
                player.esb(drone, 0);

                if (GameContext.Session.ija().dwa)
                {
                    if (award)
                    {
                        player.eqa(maxStock);
                    }
                }
            }
            else
            {
                player.esb(null, 0);

                if (GameContext.Session.ija().dwa)
                {
                    if (award)
                    {
                        player.eqb(maxStock, false);
                    }
                }
            }
        }
    }
}
