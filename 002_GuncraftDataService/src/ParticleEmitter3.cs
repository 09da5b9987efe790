/*
 * Emits a one-shot burst of 50 particles around a fixed point, filling the first 50 slots of a
 * ParticleBatch. Each particle gets a randomised lifetime, offset, velocity, colour and size, with
 * a texture tile chosen from the texture passed in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class ParticleEmitter3 : IDisposable, IParticleSource
{
    internal ParticleEmitter3(Vector3 position, Texture2D texture)
    {
        this.texture = texture;
        this.position = position;
    }

    public void Send(ParticleBatch batch)
    {
        // Overwrites slots 0 to 49 in place, so batch.particles must have at least 50 entries. The
        // colour is white when NextDouble exceeds 0.75 and red otherwise. The tile origin is
        // picked from a 70x64 region of the texture.
        for (int i = 0; i < 50; i++)
        {
            ref Particle particle = ref batch.particles[i];
            particle = new Particle(1.5 + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom), this.position + RandomExtensions.NextVector3(SimulationDefaults.SharedRandom, -0.5f, 0.5f), RandomExtensions.NextDirection(SimulationDefaults.SharedRandom) * RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 5f, SimulationDefaults.Gravity, (SimulationDefaults.SharedRandom.NextDouble() > 0.75) ? SimulationDefaults.WhiteColor : SimulationDefaults.RedColor, 0.1f + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 0.1f, 1f, batch.GetRandomTileOrigin(this.texture, new Rectangle(0, 0, 70, 64), 5));
        }
        batch.ParticleCount = 50;
    }

    /// <summary>
    /// Only suppresses finalization; the texture is not disposed here.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    private readonly Texture2D texture;

    private readonly Vector3 position;
}
