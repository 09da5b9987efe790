/*
 * Reuses ParticleBatch objects. Emit takes a batch from the pool or allocates one, lets the source
 * fill it, and keeps it active only if it got particles. Update advances active batches, sums
 * their visible particles and returns empty batches to the pool. The 20000 limit in Emit checks
 * the total from the last Update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

internal sealed class ParticleSystem {
    private int particleCount;
    private readonly List<ParticleBatch> active = new List<ParticleBatch>(100);
    private readonly List<ParticleBatch> pool = new List<ParticleBatch>(100);

    internal ParticleSystem() {
        // Fifty batches are allocated up front so early emits need no allocation.
        for (int i = 0; i < 50; i++)
            pool.Add(new ParticleBatch());
    }
    internal void Emit(IParticleSource source) {
        // The source is disposed on both the rejected path and the accepted path.
        if (particleCount > 20000) {
            source.Dispose();
            return;
        }
        ParticleBatch batch;
        if (pool.Count > 0) {
            batch = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        } else
            batch = new ParticleBatch();
        source.Send(batch);
        source.Dispose();
        if (batch.ParticleCount > 0) {
            active.Add(batch);
            return;
        }
        pool.Add(batch);
    }
    internal void Update(GameTime gameTime) {
        particleCount = 0;
        // The loop runs backward so RemoveAt does not skip the batch that shifts into the removed
        // slot.
        for (int i = active.Count - 1; i >= 0; i--) {
            active[i].UpdateBounds(gameTime);
            particleCount += active[i].GetVisibleCount();
            if (active[i].GetVisibleCount() == 0) {
                pool.Add(active[i]);
                active.RemoveAt(i);
            }
        }
    }
    internal void Draw(GameTime gameTime) {
        foreach (ParticleBatch batch in active)
            batch.Render(gameTime);
        ParticleBatch.FlushBatch();
    }
}
