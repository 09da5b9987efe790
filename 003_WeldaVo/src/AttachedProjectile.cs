/*
 * A projectile that, once stuck to a player or entity, follows that target each frame by passing
 * its stored local offset through the target's world matrix. It finishes and reports itself for
 * removal when the target is gone, dead or dirty. Before it attaches, an active one finishes as
 * soon as the block at its position is not solid.
 */
using Microsoft.Xna.Framework;

#pragma warning disable 1591

internal sealed class AttachedProjectile : Objective
{
    internal float AttachedAt;

    internal AttachData? Attachment;

    public AttachedProjectile()
    {
    }

    internal override void Initialize(MapInfo weapon)
    {
        base.Initialize(weapon);
    }

    /// <summary>
    /// Returns false right after Finish so the caller flags it for removal; otherwise defers to the
    /// base update.
    /// </summary>
    internal override bool Update(GameTime gameTime,
                                  bool     arg2)
    {
        if (Active)
        {
            if (!Attachment.HasValue &&
                !BlockTable.Blocks[(byte)ChunkQueries.GetBlockAt(ZonePosition).BlockType].IsSolid)
            {
                Finish(arg2, gameTime);
                return false;
            }
            if (Attachment.HasValue)
            {
                if (Attachment.Value.TargetIsBlock)
                {
                    NetworkPlayer author;

                    // With TargetIsBlock true, TargetId is looked up as a player id, cast to byte,
                    // and only a living, clean player keeps the projectile attached.
                    if (GlobalState.Current.Match.players.TryGetValue((byte)Attachment.Value.TargetId, out author) &&
                        author.IsAlive &&
                        !author.IsDirty)
                    {
                        Position = Vector3.Transform(Attachment.Value.LocalPosition, ((Actor)author).GetWorldMatrix());
                    }
                    else
                    {
                        Active = false;
                        Attachment = null;
                        Finish(arg2, gameTime);
                        return false;
                    }
                }
                else
                {
                    Entity entity;
                    if (GlobalState.Current.Match.leaderboard.TryGetValue(Attachment.Value.TargetId, out entity))
                    {
                        Position = Vector3.Transform(Attachment.Value.LocalPosition, ((Actor)entity).GetWorldMatrix());
                    }
                    else
                    {
                        Active = false;
                        Attachment = null;
                        Finish(arg2, gameTime);
                        return false;
                    }
                }
            }
        }
        return base.Update(gameTime, arg2);
    }

    /// <summary>
    /// LocalPosition is in the target's model space; Range holds the target's rotZ at attach time.
    /// </summary>
    internal struct AttachData
    {
        internal bool TargetIsBlock;

        internal short TargetId;

        internal Vector3 LocalPosition;

        internal float Range;
    }
}
