using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

internal sealed class EffectDefinition : EffectConfigBase
{
  protected override void InitializeSettings(ParticleSettings value)
  {
    value.TextureName = "RNASR";
    value.MaxParticles = (short) 200;
    value.Lifetime = TimeSpan.FromMilliseconds(33.0);
    value.Rotation = 0.0f;
    value.MinSpeed = 0.0f;
    value.MaxSpeed = 0.0f;
    value.Damping = 0.0f;
    value.Scale = 0.0f;
    value.Turbulence = 0.0f;
    value.StartColor = (Color) Color.White;
    value.EndColor = (Color) Color.White;
    value.MinRotation = 0.0f;
    value.MaxRotation = 0.0f;
    value.FadeInStart = 1f;
    value.FadeInEnd = 1f;
    value.FadeOutStart = 1f;
    value.FadeOutEnd = 1f;
    value.Blend = BlendState.Additive;
  }
}
