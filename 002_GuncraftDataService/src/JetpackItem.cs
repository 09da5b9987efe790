/*
 * Switches the local player between a jetpack behaviour and normal control. A pickup puts a
 * BouncePad behaviour on the player and spawns a jetpack creature when no effect is linked. It
 * then marks the item active and turns on the matching weapon slot. A drop restores a
 * PlayerController and turns the slot off. When the player has no life left, the drop also ends
 * the linked effect and removes ownership. Both requests do nothing at all for any player other
 * than the local one, and the base request is skipped too.
 */
using Microsoft.Xna.Framework;

internal sealed class JetpackItem : Entity
{
    internal bool JetpackActive;
    /// <summary>
    /// Holds the jetpack controller this item drives; OnDeployed and a cleanup after death clear
    /// it.
    /// </summary>
    private JetpackController2 linkedEffect;

    internal JetpackItem(VehicleKind kind, string name, int id, string description, bool flag)
        : base(kind, name, id, description, flag)
    {
        SetEnabled(false);
        SetSelectable(true);
        SetLinkedEffect(null);
        JetpackActive = false;
        // Raises the stock limit to 500 for this item.
        maxStock = 500u;
    }

    internal JetpackController2 GetLinkedEffect()
    {
        return linkedEffect;
    }

    internal void SetLinkedEffect(JetpackController2 effect)
    {
        linkedEffect = effect;
    }

    internal override void SendPickupRequest(PlayerCharacter player, bool notify)
    {
        if (player == GameContext.Session.GetLocalPlayer())
        {
            // A repeat pickup while the jetpack is already active suppresses the notify flag that
            // is passed on to the base request.
            notify = notify && !JetpackActive;
            player.SetBehaviour(new BouncePad(player));
            if (GetLinkedEffect() == null)
            {
                // Spawns only when no effect is linked, so a repeat pickup does not spawn a second
                // creature; this call does not set linkedEffect.
                VehicleSelector.SendSpawnMessage(CreatureKind.XYZ_Jetpack, player.Yaw, 0f, 0f, 0, Vector3.Zero, player, 0, 0, player.Team, false);
            }
            JetpackActive = true;
            foreach (Occupant slot in player.WeaponSlots)
            {
                if (slot.Item.ItemType == ItemType)
                {
                    // Only the first matching slot that is owned is activated, or any matching
                    // slot in a prerelease session; the break stops the search at one slot.
                    if (slot.IsOwned || GameSession.IsPrerelease)
                    {
                        slot.IsActive = true;
                        break;
                    }
                }
            }
            base.SendPickupRequest(player, notify);
        }
    }

    internal override void SendDropRequest(PlayerCharacter player)
    {
        if (player == GameContext.Session.GetLocalPlayer())
        {
            player.SetBehaviour(new PlayerController(player));
            // Resets the player's elapsed time to 0 each time the jetpack is dropped.
            player.ElapsedMilliseconds = 0d;
            foreach (Occupant slot in player.WeaponSlots)
            {
                if (slot.Item.ItemType == ItemType)
                {
                    slot.IsActive = false;
                    if (JetpackActive)
                    {
                        // Full cleanup happens only on death. A living player who drops keeps
                        // JetpackActive true and the slot owned, so the next pickup does not
                        // notify.
                        if (player.RemainingLife == 0 || player.IsDeadState)
                        {
                            if (GetLinkedEffect() != null)
                            {
                                // Sets the linked effect's life to 0 before unlinking it, so the
                                // spawned effect ends along with the player.
                                GetLinkedEffect().RemainingLife = 0;
                                SetLinkedEffect(null);
                            }
                            slot.IsOwned = false;
                            JetpackActive = false;
                        }
                    }
                }
            }
            base.SendDropRequest(player);
        }
    }

    internal override void OnDeployed()
    {
        SetLinkedEffect(null);
    }
}
