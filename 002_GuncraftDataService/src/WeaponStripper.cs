/*
 * Entity that, for the local player, toggles an AttackBike through EquipItem: it equips a new one
 * when the current vehicle is not an AttackBike, and passes null otherwise.
 */
using Microsoft.Xna.Framework;

internal sealed class WeaponStripper : Entity
{
    internal WeaponStripper(VehicleKind kind, string name, int value, string texture, bool enabled) : base(kind, name, value, texture, enabled)
    {
        this.maxStock = 550;
    }

    internal override void SendPickupRequest(PlayerCharacter player, bool spawn)
    {
        // Requests for any other player return without effect.
        bool flag = GameContext.Session.GetLocalPlayer() != player;
        if (!flag)
        {
            bool flag2 = !(player.RangedAbility.GetCurrentVehicle() is AttackBike);
            if (flag2)
            {
                player.EquipItem(new AttackBike(player.PlayerId, 0, true), 0);
            }
            else
            {
                player.EquipItem(null, 0);
            }
        }
    }
}
