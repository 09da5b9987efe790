/*
 * Fills a particle settings object for a brief additive effect with 0.2-second particles, up to
 * 3000 at once, no speed, damping or scale, a resolved texture name and fixed rotation and fade
 * values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class BulletTrailPreset : EffectConfigBase
   {
    protected override void InitializeSettings(ParticleSettings settings)
      {
      settings.TextureName=ResourceStrings.ResolveString(474043384);
      settings.MaxParticles=3000;
      settings.Lifetime=TimeSpan.FromSeconds(0.20000000298023224);
      settings.Rotation=0f;
      settings.MinSpeed=0f;
      settings.MaxSpeed=0f;
      settings.Damping=0f;
      settings.Scale=0f;
      settings.MaxRotation=0.1f;
      settings.MinRotation=1f;
      settings.FadeInStart=3f;
      settings.FadeInEnd=3f;
      settings.FadeOutStart=1f;
      settings.FadeOutEnd=1f;
      settings.Blend=BlendState.Additive;
      }
    }
