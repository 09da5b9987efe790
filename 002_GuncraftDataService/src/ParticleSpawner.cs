/*
 * Produces a burst of debris particles around one block, reusing instances from a shared pool
 * sized 16. Obtain rents a spawner and sets its position and block. Send fills a particle batch
 * whose particle count falls off with the squared distance to the camera. Dispose hands the
 * spawner back to the pool, so it must not be used after disposal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class ParticleSpawner: IDisposable, IParticleSource
{
    #region Fields

    private GridPoint position;
    private BlockState block;
    private static readonly ObjectPool<ParticleSpawner> pool = new ObjectPool<ParticleSpawner>(16);

    #endregion

    #region Static methods

    internal static ParticleSpawner Obtain(GridPoint position, BlockState block)
    {
        if (pool == null)
        {
            GameState2.Log.BufferError(ResourceStrings.ResolveString(474072827));
        }
       
        ParticleSpawner spawner = pool.Rent();

        if (spawner == null)
        {
            GameState2.Log.BufferError(ResourceStrings.ResolveString(474072723));
        }

        spawner.position = position;
        spawner.block = block;

        return spawner;
    }
    #endregion

    #region Public methods

    public void Send(ParticleBatch batch)
    {
        float distanceSquared = Vector3.DistanceSquared(position.ToVector3(), GameContext.Session.Camera.GetPosition());
        // Density is the expected number of particles per cell of the 3x3x3 grid around the block.
        // Squared distance 100 gives 3, and squared distance 300 gives 1. A camera on the block
        // gives infinite density.
        float density = 300f / distanceSquared;
        int count = 0;
        float accumulator = 0f;

        for (int x = -1; x < 2; x++)
        {
            for (int y = -1; y < 2; y++)
            {
                for (int z = -1; z < 2; z++)
                {
                    accumulator += density;
                    // Each of the 27 cells adds density to the accumulator and emits at most one
                    // particle once it passes 1. With density of 1 or more, every cell emits; at
                    // 0.75, roughly three in four do.
                    if (accumulator > 1f)
                    {
                        accumulator--;
                        // Each particle starts at a cell center offset by half a block and lives
                        // 1.5 to 2.5. It moves in a random direction at up to speed 3 plus a small
                        // upward push, under half gravity. It is white half the time, otherwise
                        // gray or dark gray.
                        batch.particles[count++] = new Particle(
                            1.5 + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom),
                            new Vector3(position.X + 0.5f + x / 2f, position.Y + 0.5f + y / 2f, position.Z + 0.5f + z / 2f),
                            RandomExtensions.NextDirection(SimulationDefaults.SharedRandom) * RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 3f + new Vector3(0f, 0.4f, 0f),
                            SimulationDefaults.Gravity / 2f,
                            SimulationDefaults.SharedRandom.NextDouble() > 0.5 ? SimulationDefaults.WhiteColor : SimulationDefaults.SharedRandom.NextDouble() > 0.5 ? SimulationDefaults.GrayColor : SimulationDefaults.DarkGrayColor,
                            0.3f,
                            1f,
                            batch.GetBlockTileOrigin(block));
                    }
                }
            }
        }

        // The count is set only after filling, so the batch's particle array must hold at least 27
        // entries.
        batch.ParticleCount = count;
    }

    public void Dispose()
    {
        // Fields keep their old values while pooled until the next Obtain overwrites them.
        pool.Return(this);
        GC.SuppressFinalize(this);
    }

    #endregion

}
