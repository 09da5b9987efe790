/*
 * Keeps a stopped grenade-type projectile attached to whatever it struck, and detonates it once
 * that anchor is gone. On each update a projectile stuck to a block explodes when that block no
 * longer stops projectiles. One stuck to a player or game item is moved with that target's world
 * transform, and explodes when the target is missing, disconnected or respawning. Every other case
 * falls through to the Grenade update.
 */
using WeldaVo.Guncraft.Networking.PC;
using WeldaVo.Guncraft.view;
using Microsoft.Xna.Framework; 

namespace WeldaVo.Guncraft.model.weapons
{
    internal class StickyProjectile : Grenade
    {         
        internal float StopTime;
        /// <summary>
        /// Set only while stuck to a player or item; null together with Stopped means the
        /// projectile rests against the block at CollidedBlockPos.
        /// </summary>
        internal HitItem? hitItem;
        internal struct HitItem
        {
            internal bool IsPlayer;
            internal short Id;
            /// <summary>
            /// Offset in the target's own space; Update turns it back into a world position with
            /// the target's current transform, so the projectile rides along as the target moves or
            /// turns.
            /// </summary>
            internal Vector3 Position;
            internal float Orientation;
        }

        internal override void Initialize(WeaponInfo weaponInfo)
        {
            base.Initialize(weaponInfo);                         
        }

        internal override bool Update(GameTime gameTime, bool isServer)
        {
            if (Stopped)
            {
                if (!hitItem.HasValue && !BlockAttributeList.Attributes[(int)World.BlockAt(CollidedBlockPos).Type].ProjectilesCollide)
                {
                    GenerateExplode(isServer, gameTime);
                    return false;
                }

                if (hitItem.HasValue)
                {
                    if (hitItem.Value.IsPlayer)
                    {
                        ServerPlayer hitPlayer;
                        // Player ids are keyed by byte, so the stored short is narrowed; a player
                        // who is disconnected or respawning counts as gone.
                        if (CurrentGame.Server.Game.Players.TryGetValue((byte)hitItem.Value.Id, out hitPlayer) && hitPlayer.StillConnected && !hitPlayer.IsRespawning)
                        {                            
                            Position = Vector3.Transform(hitItem.Value.Position, hitPlayer.GetWorldTransform());
                            // No need to update orientation, it SHOULD be implicit
                        }
                        else
                        {
                            // Projectile should stick to a dead player BUT it's much neater to animate OnHit after it dies.
                            Stopped = false;
                            // Detaching first leaves the projectile unanchored before it explodes,
                            // and returning false skips the base Grenade update for this call.
                            hitItem = null;
                            GenerateExplode(isServer, gameTime);
                            return false;
                        }
                    }
                    else
                    {
                        ServerGameItem hitItemInItems;
                        if (CurrentGame.Server.Game.GameItems.TryGetValue(hitItem.Value.Id, out hitItemInItems))
                        {                            
                            Position = Vector3.Transform(hitItem.Value.Position, hitItemInItems.GetWorldTransform());
                            // No need to update orientation, it SHOULD be implicit
                        }
                        else
                        {
                            Stopped = false;
                            hitItem = null;
                            GenerateExplode(isServer, gameTime);
                            return false;
                        }
                    }
                }
            }
            return base.Update(gameTime, isServer);
        }
    }
}
