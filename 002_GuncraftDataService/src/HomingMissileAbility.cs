/// <summary>
/// Equips the homing missile on pickup and puts it away on drop, marking the matching weapon slot
/// active or inactive. In matches that use stock, a charged pickup consumes maxStock and a drop
/// restores it.
/// </summary>
internal sealed class HomingMissileAbility : Entity
{
    internal HomingMissileAbility(VehicleKind kind, string name, int amount, string text, bool enabled)
        : base(kind, name, amount, text, enabled)
    {
        maxStock = 250u;
        // Starts disabled even when the enabled argument passed to the base constructor is true.
        SetEnabled(false);
    }

    internal override void SendPickupRequest(PlayerCharacter player, bool charge)
    {
        player.GetWeapons().Current = new WeaponInstance(WeaponKind.XYZ_HomingMissile, player);
        player.Animator.SetWeaponType(WeaponKind.XYZ_HomingMissile);
        if (GameContext.Session.GetCurrentMatch().UsesStock)
        {
            if (charge)
            {
                player.ConsumeStock(maxStock);
            }
        }
        // Activates only the first of the three slots whose item type matches and that is owned,
        // or is in prerelease, then returns.
        for (int slot = 0; slot < 3; slot++)
        {
            if (player.WeaponSlots[slot].Item.ItemType == ItemType)
            {
                if (player.WeaponSlots[slot].IsOwned || GameSession.IsPrerelease)
                {
                    player.WeaponSlots[slot].IsActive = true;
                    return;
                }
            }
        }
    }

    internal override void SendDropRequest(PlayerCharacter player)
    {
        player.PutAwayHomingMissile();
        for (int slot = 0; slot < 3; slot++)
        {
            if (player.WeaponSlots[slot].Item.ItemType == ItemType)
            {
                player.WeaponSlots[slot].IsActive = false;
                // Deactivates only the first matching slot, whether or not it is owned.
                break;
            }
        }

        if (GameContext.Session.GetCurrentMatch().UsesStock)
        {
            player.RestoreStock(maxStock, false);
        }
    }
}
