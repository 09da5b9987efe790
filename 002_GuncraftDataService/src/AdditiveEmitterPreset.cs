/*
 * Configures a particle preset of up to 30 particles that each live 0.2 seconds, never move and
 * are blended additively, so overlapping particles brighten one another instead of covering each
 * other.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

#pragma warning disable CS1591,0693,0168,0162,0219

internal sealed class AdditiveEmitterPreset : EffectConfigBase
{

    protected override void InitializeSettings(ParticleSettings settings)
    {
        settings.TextureName = ResourceStrings.ResolveString(474043187);
        settings.MaxParticles = 30;
        settings.Lifetime = TimeSpan.FromSeconds(0.2f);
        settings.Rotation = 0.05f;
        // Zero speeds, damping and gravity keep each particle at its emission point for its whole
        // life.
        settings.MinSpeed = 0f;
        settings.MaxSpeed = 0f;
        settings.Damping = 0f;
        settings.Scale = 0f;
        settings.Gravity = new Microsoft.Xna.Framework.Vector3(
            0f, 0f, 0f);
        settings.FadeInStart = 0.1f;
        settings.FadeInEnd = 0.1f;
        settings.FadeOutStart = 0.1f;
        settings.FadeOutEnd = 0.1f;
        settings.Blend = BlendState.Additive;
    }

}

#pragma warning restore CS1591,0693,0168,0162,0219
