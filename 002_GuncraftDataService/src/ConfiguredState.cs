/*
 * Fills the particle settings for one effect: a texture taken from the string table, up to 1000
 * particles living four seconds each, speeds from -0.1 to 0.1 and no rotation.
 */
using System;

sealed class ConfiguredState : EffectConfigBase
{
    protected override void InitializeSettings(ParticleSettings settings)
    {
        settings.TextureName = ResourceStrings.ResolveString(474043074);
        settings.MaxParticles = 1000;
        settings.Lifetime = TimeSpan.FromSeconds(4.0);
        settings.Rotation = 0f;
        settings.MinSpeed = -0.1f;
        settings.MaxSpeed = 0.1f;
        settings.Damping = -0.1f;
        settings.Scale = -0.5f;
        settings.MaxRotation = 0f;
        settings.MinRotation = 0f;
        // All four fade points share the same value of 0.2.
        settings.FadeInStart = 0.2f;
        settings.FadeInEnd = 0.2f;
        settings.FadeOutStart = 0.2f;
        settings.FadeOutEnd = 0.2f;
    }
}
