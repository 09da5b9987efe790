/*
 * Menu item that carries a caller-supplied timestamp alongside its text and font.
 */
using Microsoft.Xna.Framework.Graphics;

internal sealed class TimedTextEntry : MenuItem
{
    internal long Timestamp;

    internal TimedTextEntry(string text, long timestamp, SpriteFont font)
        : base(text, font)
    {
        Timestamp = timestamp;
    }
}
