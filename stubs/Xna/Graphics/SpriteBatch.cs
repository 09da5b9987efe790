// Part of the stand-in for the XNA Framework 4: sprite batch (draws nothing) and sprite font (measures text).
using System;
using System.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public void Begin() { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState) { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState,
                          RasterizerState rasterizerState) { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState,
                          RasterizerState rasterizerState, Effect effect) { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState,
                          RasterizerState rasterizerState, Effect effect, Matrix transformMatrix) { }
        public void End() { }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation,
                         Vector2 origin, SpriteEffects effects, float layerDepth) { }
        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin,
                         float scale, SpriteEffects effects, float layerDepth) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin,
                         Vector2 scale, SpriteEffects effects, float layerDepth) { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin,
                               float scale, SpriteEffects effects, float layerDepth) { }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin,
                               Vector2 scale, SpriteEffects effects, float layerDepth) { }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color) { }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin,
                               float scale, SpriteEffects effects, float layerDepth) { }
        public void DrawString(SpriteFont spriteFont, StringBuilder text, Vector2 position, Color color, float rotation, Vector2 origin,
                               Vector2 scale, SpriteEffects effects, float layerDepth) { }
    }

    // A fixed-pitch font: every character is half a line wide.
    public sealed class SpriteFont
    {
        internal SpriteFont(int lineSpacing)
        {
            LineSpacing = lineSpacing;
            DefaultCharacter = '?';
        }

        public int LineSpacing { get; set; }
        public float Spacing { get; set; }
        public char? DefaultCharacter { get; set; }

        public Vector2 MeasureString(string text) { return Measure(text); }
        public Vector2 MeasureString(StringBuilder text) { return Measure(text.ToString()); }

        Vector2 Measure(string text)
        {
            if (text.Length == 0) return Vector2.Zero;
            float charWidth = LineSpacing / 2f;
            int lines = 1, column = 0, widest = 0;
            foreach (char c in text)
            {
                if (c == '\r') continue;
                if (c == '\n') { lines++; column = 0; continue; }
                column++;
                widest = Math.Max(widest, column);
            }
            return new Vector2(widest * charWidth + Math.Max(0, widest - 1) * Spacing, lines * LineSpacing);
        }
    }
}
