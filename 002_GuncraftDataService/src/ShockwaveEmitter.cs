using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Dust thrown up where a shot hits a block (ProjectileManager), drawn with the impact texture
/// of AdditiveEmitterPreset but blended normally and slower to fade.
/// </summary>
internal sealed class ShockwaveEmitter : EffectConfigBase
{
	protected override void InitializeSettings(ParticleSettings settings)
	{
		settings.TextureName = ResourceStrings.ResolveString(474043187);
		settings.MaxParticles = 300;
		settings.Lifetime = TimeSpan.FromSeconds(0.6);
		settings.MinSpeed = 0f;
		settings.MaxSpeed = 1f;
		settings.Damping = -2f;
		settings.Scale = 1f;
		settings.Gravity = new Vector3(0f, -2f, 0f);
		settings.Turbulence = 0f;
		settings.StartColor = Color.LightGray;
		settings.EndColor = Color.Gray;
	}
}
