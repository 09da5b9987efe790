/*
 * A segmented worm boss that starts with 200 life. During Initialize it may call in ground or
 * soldier enemies by an aerial attack. This happens only when its chunk column is loaded, the boss
 * is at or above that column's bottom solid block, and its owner has fewer than 30 path walkers.
 */
using Microsoft.Xna.Framework;

sealed class GraboidBoss : SegmentedWorm
{
    internal GraboidBoss(byte id, short teamId, bool sentForWeb = false)
        : base(id, teamId, sentForWeb, CreatureKind.XYZ_GraboidBoss)
    {
        InitialLife = 200;
        RemainingLife = 200;
        textureIndex = 0;
    }

    internal override void Initialize()
    {
        Chunk chunk = WorldManager.GetChunkAt(Position);

        // The column is found from Position X and Z modulo the chunk size; with a chunk width of
        // 16, X = 37 gives column 5. The method returns early when no chunk is loaded there, or
        // when the bottom solid Y is above the boss.
        if (chunk == null || (float)chunk.GetBottomSolidY((byte)((uint)Position.X % Chunk.ChunkSize.X), (byte)((uint)Position.Z % Chunk.ChunkSize.Z)) > Position.Y)
        {
            return;
        }

        int walkers = 0;

        foreach (Unit unit in GameContext.Session.Camera2.Values)
        {
            if (unit is PathWalker && unit.OwnerId == OwnerId)
            {
                walkers++;
            }
        }

        // There is a 50% chance of any attack, and then a coin flip picks the ground or the
        // soldier enemy kind.
        if (walkers < 30 && RandomExtensions.NextFloat01(GameState2.RandomSource) < 0.5f)
        {
            if (GameState2.RandomSource.Next(2) == 0)
            {
                BossEnemy.FireAerialAttack(CreatureKind.XYZ_GroundAIEnemy, Position);
            }
            else
            {
                BossEnemy.FireAerialAttack(CreatureKind.XYZ_SoldierAIEnemy, Position);
            }
        }
    }
}
