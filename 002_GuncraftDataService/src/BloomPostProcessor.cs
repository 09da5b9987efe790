using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


/// <summary>
/// Helper class for blurring a texture using Gaussian blur.
/// </summary>
internal sealed class BloomPostProcessor
{
    Color[] buffer1;
    Texture2D tempBuffer;
    RenderTarget2D renderTarget1;
    RenderTarget2D renderTarget2;
    Effect effectBlurX, effectBlend, effectBlurY;
    SpriteBatch spriteBatch;


    /// <summary>
    /// Load your graphics content.
    /// </summary>
    internal void Initialize()
    {
        spriteBatch = new SpriteBatch(GameContext.GetDevice());

        PresentationParameters pp = GameContext.GetDevice().PresentationParameters;
        tempBuffer = new Texture2D(GameContext.GetDevice(), 1280, 720, false, pp.BackBufferFormat);
        renderTarget1 = new RenderTarget2D(GameContext.GetDevice(), 640, 360, false, pp.BackBufferFormat, DepthFormat.None);
        renderTarget2 = new RenderTarget2D(GameContext.GetDevice(), 640, 360, false, pp.BackBufferFormat, DepthFormat.None);

        effectBlurX = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474053397));
        effectBlend = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474053416));
        effectBlurY = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474053315));
    }


    /// <summary>
    /// Applies the blur effect.
    /// </summary>
    internal void ApplyBloom(RenderTarget2D source)
    {
        if (buffer1 == null || buffer1.Length != source.Width * source.Height)
        {
            buffer1 = new Color[source.Width * source.Height];
        }

        // Copy the original image into a temporary texture.
        GameContext.GetDevice().SetRenderTarget(renderTarget1);
        source.GetData(buffer1);
        tempBuffer.SetData(buffer1);

        GameContext.GetDevice().SamplerStates[1] = SamplerState.LinearClamp;

        // Pass 1: draw the scene horizontally blurred into renderTarget1.
        effectBlurX.Parameters[ResourceStrings.ResolveString(474053350)].SetValue(0.25f);
        DrawFullscreenQuad(source, renderTarget1.Width, renderTarget1.Height, effectBlurX);

        // Pass 2: draw from rt1 into rt2, blurring horizontally.
        SetBlurEffectParameters(1.0f / (float)renderTarget1.Width, 0);

        GameContext.GetDevice().SetRenderTarget(renderTarget2);
        DrawFullscreenQuad(renderTarget1, renderTarget2.Width, renderTarget2.Height, effectBlurY);

        // Pass 3: draw from rt2 back into rt1, blurring vertically.
        SetBlurEffectParameters(0, 1.0f / (float)renderTarget2.Height);

        GameContext.GetDevice().SetRenderTarget(renderTarget1);
        DrawFullscreenQuad(renderTarget2, renderTarget1.Width, renderTarget1.Height, effectBlurY);

        // Pass 4: draw the original scene with blurred version added.
        GameContext.GetDevice().SetRenderTarget(source);

        // Set the blend parameters.
        effectBlend.Parameters[ResourceStrings.ResolveString(474053363)].SetValue(1.75f);
        effectBlend.Parameters[ResourceStrings.ResolveString(474053256)].SetValue(1.00f);
        effectBlend.Parameters[ResourceStrings.ResolveString(474053284)].SetValue(1.00f);
        effectBlend.Parameters[ResourceStrings.ResolveString(474053298)].SetValue(1.00f);


        // Pass in the original color scene texture.
        GameContext.GetDevice().Textures[1] = tempBuffer;

        DrawFullscreenQuad(renderTarget1, 1280, 720, effectBlend);

        GameContext.GetDevice().Textures[1] = null;
    }


    /// <summary>
    /// Computes sample weightings and texture coordinate offsets
    /// for one pass of a separable gaussian blur filter.
    /// </summary>
    void SetBlurEffectParameters(float dx, float dy)
    {
        // Look up the sample weight and offset effect parameters.
        EffectParameter weightsParameter, offsetsParameter;

        weightsParameter = effectBlurY.Parameters[ResourceStrings.ResolveString(474053199)];
        offsetsParameter = effectBlurY.Parameters[ResourceStrings.ResolveString(474053211)];

        // Look up how many samples our gaussian blur effect supports.
        int sampleCount = weightsParameter.Elements.Count;

        // Create temporary arrays for computing our filter settings.
        float[] sampleWeights = new float[sampleCount];
        Vector2[] sampleOffsets = new Vector2[sampleCount];

        // The first sample always has a zero offset.
        sampleWeights[0] = ComputeGaussian(0);
        sampleOffsets[0] = Vector2.Zero;

        // Maintain a sum of all the weighting values.
        float totalWeights = sampleWeights[0];

        // Add pairs of additional sample taps, positioned
        // along a line in both directions from the center.
        for (int i = 0; i < sampleCount / 2; i++)
        {
            // Store weights for the positive and negative taps.
            float weight = ComputeGaussian(i + 1);

            sampleWeights[i * 2 + 1] = weight;
            sampleWeights[i * 2 + 2] = weight;
            
            totalWeights += weight * 2;

            // To get the maximum amount of blurring from a limited number of
            // pixel shader samples, we take advantage of the bilinear filtering
            // hardware inside the texture fetch unit. If we position our texture
            // coordinates exactly halfway between two texels, the filtering unit
            // will average them for us, giving two samples for the price of one.
            // This allows us to step in units of two texels per sample, rather
            // than just one at a time. The 1.5 offset kicks things off by
            // positioning us nicely in between two texels.
            float sampleOffset = (i * 2) + 1.5f;

            Vector2 delta = new Vector2(dx, dy) * sampleOffset;

            // Store texture coordinate offsets for the positive and negative taps.
            sampleOffsets[i * 2 + 1] = delta;
            sampleOffsets[i * 2 + 2] = -delta;
        }

        // Normalize the list of sample weightings, so they will always sum to one.
        for (int i = 0; i < sampleWeights.Length; i++)
        {
            sampleWeights[i] /= totalWeights;
        }

        // Tell the effect about our new filter settings.
        weightsParameter.SetValue(sampleWeights);
        offsetsParameter.SetValue(sampleOffsets);
    }


    /// <summary>
    /// Helper for drawing a texture into the current rendertarget,
    /// using a custom shader to apply postprocessing effects.
    /// </summary>
    void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
    {
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
        spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
        spriteBatch.End();
    }

    /// <summary>
    /// Evaluates a single point on the gaussian falloff curve.
    /// Used for setting up the blur filter weightings.
    /// </summary>
    float ComputeGaussian(float n)
    {
        double theta = (1.0f / Math.Sqrt(8 * Math.PI));

        float result = (float)(theta * Math.Exp(-(n * n) / 32));
        return result;
    }
}
