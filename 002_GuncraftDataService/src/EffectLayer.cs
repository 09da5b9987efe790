/*
 * Holds position tweens and two lists of effect sprites. Update advances the tweens, drops
 * finished ones, and gives every sprite the session camera's current view and projection before
 * updating it. Draw renders the foregroundSprites list and DrawForeground renders the
 * backgroundSprites list, so callers choose the order of the two passes. The getters return the
 * live lists, so callers add and remove sprites directly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

internal sealed class EffectLayer : Layer
{
    private readonly List<Vector3Tween> effects;
    private readonly List<EffectConfigBase> foregroundSprites;
    private readonly List<EffectConfigBase> backgroundSprites;

    internal EffectLayer(GameSession2 session) : base(session)
    {
        effects = new List<Vector3Tween>();
        foregroundSprites = new List<EffectConfigBase>();
        backgroundSprites = new List<EffectConfigBase>();
    }

    internal List<EffectConfigBase> GetForegroundSprites()
    {
        return foregroundSprites;
    }

    internal List<Vector3Tween> GetEffects()
    {
        return effects;
    }

    internal List<EffectConfigBase> GetBackgroundSprites()
    {
        return backgroundSprites;
    }

    internal override void Unload()
    {
    }

    /// <summary>
    /// Both sprite lists reload their content.
    /// </summary>
    internal override void ResetSprites()
    {
        foreach (EffectConfigBase sprite in foregroundSprites)
        {
            sprite.LoadContent();
        }
        foreach (EffectConfigBase sprite in backgroundSprites)
        {
            sprite.LoadContent();
        }
    }

    internal override void Update(GameTime gameTime)
    {
        // Advancing the index only when nothing is removed keeps RemoveAt from skipping the next
        // tween; a foreach loop would throw on modification.
        int index = 0;
        while (index < effects.Count)
        {
            Vector3Tween tween = effects[index];
            // Each tween is updated with its own current value.
            tween.Update(gameTime, tween.GetValue());
            if (tween.Remaining <= 0f)
            {
                effects.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
        foreach (EffectConfigBase sprite in foregroundSprites)
        {
            sprite.SetCamera(GameContext.Session.Camera.GetView(), GameContext.Session.Camera.GetProjection());
            sprite.Update(gameTime);
        }
        foreach (EffectConfigBase sprite in backgroundSprites)
        {
            sprite.SetCamera(GameContext.Session.Camera.GetView(), GameContext.Session.Camera.GetProjection());
            sprite.Update(gameTime);
        }
    }

    internal void Draw(GameTime gameTime)
    {
        foreach (EffectConfigBase sprite in foregroundSprites)
        {
            sprite.Draw(gameTime);
        }
    }

    internal void DrawForeground(GameTime gameTime)
    {
        foreach (EffectConfigBase sprite in backgroundSprites)
        {
            sprite.Draw(gameTime);
        }
    }

    internal void AddEffect(Vector3Tween tween)
    {
        effects.Add(tween);
    }
}
