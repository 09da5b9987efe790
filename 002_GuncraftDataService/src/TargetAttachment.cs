/*
 * A spinning model that, once triggered, either sits on a block or rides on a player or unit
 * described by AttachmentInfo. Each lifetime update moves it to the attachment offset in the
 * target's world space. It detonates when the block under it stops being solid or the target is
 * gone, eliminated, dead or respawning, and which collections it searches depends on whether the
 * session is local.
 */
using System;
using Microsoft.Xna.Framework;


sealed class TargetAttachment : SpinningModel
{
    internal float spinAngle;
    internal AttachmentInfo? attachment;

    internal override bool UpdateLifetime(GameTime gameTime, bool broadcast)
    {
        if (IsTriggered)
        {
            // Triggered with no attachment means it is stuck to the block at Offset; once that
            // block is no longer solid, the model detonates.
            if (!attachment.HasValue && !TileTable.Tiles[(byte)WorldManager.GetBlockAt(Offset).Type].IsSolid)
            {
                Detonate(broadcast, gameTime);
                return false;
            }
            if (attachment.HasValue)
            {
                if (attachment.Value.isEntity)
                {
                    PlayerCharacter player;
                    RemotePlayer bot;
                    // Online games look up the player in the session; local games use the round
                    // manager's bots instead.
                    if (!GameContext.Session.Config.IsLocal && GameContext.Session.Players.TryGetValue((byte)attachment.Value.targetId, out player) && !player.IsEliminated && !WeaponModel.IsDeathState(player.Animator.GetMotionState()))
                    {
                        Position = Vector3.Transform(attachment.Value.offset, player.GetWorldMatrix());
                    }
                    else if (GameContext.Session.Config.IsLocal && GameState.CurrentInput.roundManager.players.TryGetValue((byte)attachment.Value.targetId, out bot) && bot.StillConnected && !bot.RespawnPending)
                    {
                        Position = Vector3.Transform(attachment.Value.offset, bot.GetWorldMatrix());
                    }
                    else
                    {
                        // Clears the trigger and attachment before detonating, so later updates
                        // and GetWorldMatrix fall back to the base behaviour.
                        IsTriggered = false;
                        attachment = null;
                        Detonate(broadcast, gameTime);
                        return false;
                    }
                }
                else
                {
                    MonsterActor monster;
                    Unit unit;
                    // Non-player targets come from the session's Camera2 map online, or from the
                    // round manager's Ticker in local games.
                    if (!GameContext.Session.Config.IsLocal && GameContext.Session.Camera2.TryGetValue(attachment.Value.targetId, out unit))
                    {
                        Position = Vector3.Transform(attachment.Value.offset, unit.GetWorldMatrix());
                    }
                    else if (GameContext.Session.Config.IsLocal && GameState.CurrentInput.roundManager.Ticker.TryGetValue(attachment.Value.targetId, out monster))
                    {
                        Position = Vector3.Transform(attachment.Value.offset, monster.GetWorldMatrix());
                    }
                    else
                    {
                        IsTriggered = false;
                        attachment = null;
                        Detonate(broadcast, gameTime);
                        return false;
                    }
                }
            }
        }
        return base.UpdateLifetime(gameTime, broadcast);
    }

    internal override Matrix GetWorldMatrix(GameTime gameTime)
    {
        if (IsTriggered)
        {
            float yaw;
            if (attachment.HasValue)
            {
                // Yaw is read only from the session's Players and Camera2 maps; a target missing
                // there gives a yaw of 0.
                if (attachment.Value.isEntity && GameContext.Session.Players.ContainsKey((byte)attachment.Value.targetId))
                {
                    yaw = GameContext.Session.Players[(byte)attachment.Value.targetId].Yaw - attachment.Value.yawOffset;
                }
                else if (!attachment.Value.isEntity && GameContext.Session.Camera2.ContainsKey(attachment.Value.targetId))
                {
                    yaw = GameContext.Session.Camera2[attachment.Value.targetId].Yaw - attachment.Value.yawOffset;
                }
                else
                {
                    yaw = 0f;
                }
            }
            else
            {
                yaw = 0f;
            }
            // Spins on yaw, pitch and roll at 1, 1.7 and 0.9 times spinAngle, then turns by the
            // target's yaw and moves to Position.
            return Matrix.CreateFromYawPitchRoll(spinAngle, spinAngle * 1.7f, spinAngle * 0.9f) * Matrix.CreateRotationY(yaw) * Matrix.CreateTranslation(Position);
        }
        return base.GetWorldMatrix(gameTime);
    }

    /// <summary>
    /// isEntity chooses players over units, and targetId is the key, cast to byte for players.
    /// offset is in the target's local space, and yawOffset is subtracted from the target's yaw.
    /// </summary>
    internal struct AttachmentInfo
    {
        internal bool isEntity;
        internal short targetId;
        internal Vector3 offset;
        internal float yawOffset;
    }
}
