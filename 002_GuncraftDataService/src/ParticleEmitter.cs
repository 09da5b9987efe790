/*
 * Particle source that emits one burst of 20 particles at a fixed point. Each particle has a
 * jittered start and a random direction and speed, and uses a texture tile from the batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.CompilerServices;

internal sealed class ParticleEmitter : IDisposable, IParticleSource
{
    private readonly Texture2D texture;

    private readonly Vector3 position;

    internal ParticleEmitter(Vector3 assets, Texture2D texture)
    {
        this.texture = texture;
        this.position = assets;
    }

    public void Send(ParticleBatch batch)
    {
        // Writes slots 0 to 19 and then sets ParticleCount to 20, replacing whatever the batch
        // held. The array needs at least 20 slots.
        for (int i = 0; i < 20; i++)
        {
            // Velocity is a random direction times five times a NextFloat01 draw. The start is
            // offset by -0.5 to 0.5 on each axis.
            var particle = new Particle(
                0.5f + (1.0 + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom)),

                this.position + RandomExtensions.NextVector3(SimulationDefaults.SharedRandom, -0.5f, 0.5f),

                RandomExtensions.NextDirection(SimulationDefaults.SharedRandom) * RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 5.0f, 
                SimulationDefaults.Gravity, 
                SimulationDefaults.WhiteColor, 
                0.1f + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 0.1f, 
                1f + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 0.01f, 
                batch.GetTileOrigin(this.texture, 10)
            );

            batch.particles[i] = particle;
        }

        batch.ParticleCount = 20;
    }

    /// <summary>
    /// Only suppresses finalization; the texture is not disposed here.
    /// </summary>
    public void Dispose()
    {
        System.GC.SuppressFinalize(this);
    }
}
