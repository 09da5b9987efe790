/*
 * Handles the owner's ground contact. Each call either launches the owner off a bouncy tile,
 * applies a charged upward push, or clears the owner's dead state. The trigger is binding 12 held,
 * unless binding 14 is also held while the owner's mode is 0. Bots trigger instead on a random
 * roll.
 */
using System;
using Microsoft.Xna.Framework;

internal sealed class BouncePad : PlayerController {
    /// <summary>
    /// Jump charge stored through SetJumpCharge; any value above zero enables the extra upward push
    /// in HandleGroundContact.
    /// </summary>
    private float accu;
    internal BouncePad(PlayerCharacter owner) : base(owner) { }
    internal float GetJumpCharge() { return accu; }
    internal void SetJumpCharge(float value) { accu = value; }
    protected internal override void HandleGroundContact(Vector3 interpPos) {
        // For a bot, each call has a 0.8% chance to trigger.
        if (InputBindings.IsBinding12Pressed() && (!InputBindings.IsBinding14Pressed() || Owner.GetMode() != 0) || Owner.IsBot && RandomSource.NextDouble() < 0.008) {
            // When the owner was on the ground and climbing, execution falls through to
            // SetDeadState below.
            if (!Owner.WasOnGround || !Owner.IsClimbing) {
                // A bounce needs a bouncy tile under the owner and vertical speed under 0.01, so
                // it cannot chain mid-flight.
                if (TileTable.Tiles[(byte)WorldManager.GetBlockAt(interpPos).Type].IsBouncy && Math.Abs(Owner.Velocity.Y) < 0.01f) {

                    ModifierSet modifiers = Owner.FireRate;
                    Owner.WasOnGround = false;

                    Owner.Batcher.Burst();
                    if (!Owner.IsGliding && GameState.Session.Mode != GameMode.Spleef) {
                        Owner.Velocity.Y = 4.25f;
                    }
                    else {
                        Owner.Velocity.Y = 2.8333333f;
                    }
                    if (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.HighJump)) {
                        Owner.Velocity.Y *= 1.25f;
                    }
                    // The cast truncates Y to the block floor, so this is the distance to the
                    // block top: Y 5.3 gives 5 + 1 - 5.3 = 0.7, then 0.01 is added to lift the
                    // owner clear.
                    float hingeHeight = (ushort) interpPos.Y + 1 - interpPos.Y;
                    Owner.Position.Y += hingeHeight + 0.01f;
                    return;
                }
                if (GetJumpCharge() > 0f || GameSession.IsPrerelease) {
                    Owner.WasOnGround = false;
                    Owner.IsSprinting = false;
                    Owner.Batcher.Burst();
                    extraVelocity.Y += 20.0f;
                }
                return;
            }
        }
        Owner.SetDeadState(false);
    }
}
