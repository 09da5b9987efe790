internal sealed class HomingMissileAbility : Entity
{
    internal HomingMissileAbility(VehicleKind kind, string name, int amount, string text, bool enabled)
        : base(kind, name, amount, text, enabled)
    {
        maxStock = 250u;
        SetEnabled(false);
    }

    internal override void SendPickupRequest(PlayerCharacter player, bool charge)
    {
        player.GetWeapons().isy = new WeaponInstance(WeaponKind.XYZ_HomingMissile, player);
        player.Animator.acf(WeaponKind.XYZ_HomingMissile);
        if (GameContext.Session.ija().dwa)
        {
            if (charge)
            {
                player.eqa(maxStock);
            }
        }
        for (int slot = 0; slot < 3; slot++)
        {
            if (player.WeaponSlots[slot].fzm.ItemType == ItemType)
            {
                if (player.WeaponSlots[slot].fzo || GameSession.IsPrerelease)
                {
                    player.WeaponSlots[slot].fzp = true;
                    return;
                }
            }
        }
    }

    internal override void __n3b24adaa1757236d1478ee9a(PlayerCharacter player)
    {
        player.erb();
        for (int slot = 0; slot < 3; slot++)
        {
            if (player.WeaponSlots[slot].fzm.ItemType == ItemType)
            {
                player.WeaponSlots[slot].fzp = false;
                break;
            }
        }

        if (GameContext.Session.ija().dwa)
        {
            player.eqb(maxStock, false);
        }
    }
}
