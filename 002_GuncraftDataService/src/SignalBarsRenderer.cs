/*
 * Draws a four-bar signal meter in an 11x11 area at the given position. The first N bars are
 * green-yellow and the rest dark gray, where N comes from the player's ping.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class SignalBarsRenderer
{
    internal static void DrawSignalBars(SpriteBatch spriteBatch, byte playerIndex, Vector2 position)
    {
        Rectangle bounds = new Rectangle((int)position.X, (int)position.Y, 11, 11);
        float ping = GameContext.Session.Players[playerIndex].Ping;
        int bars = 0;
        Color[] colors = new Color[4];
        colors[0] = Color.DarkGray;
        colors[1] = Color.DarkGray;
        colors[2] = Color.DarkGray;
        colors[3] = Color.DarkGray;

        // Ping below 60 gives 4 bars, below 100 gives 3, below 150 gives 2, and anything else 1;
        // e.g. a ping of 120 gives 2.
        if (ping < 60f)
        {
            bars = 4;
        }
        else if (ping < 100f)
        {
            bars = 3;
        }
        else if (ping < 150f)
        {
            bars = 2;
        }
        else
        {
            bars = 1;
        }

        // Bars are colored from index bars-1 down to 0, so the lit bars are always the leftmost
        // ones.
        for (int i = bars; i > 0; i--)
        {
            colors[i - 1] = Color.GreenYellow;
        }

        if (bars != 0)
        {
            // The bars are 2 pixels wide at 3-pixel steps with heights 2, 5, 8 and 12, all ending
            // at Y + 11. The tallest bar starts one pixel above the bounds.
            SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.X, bounds.Y + 9, 2, 2), colors[0]);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.X + 3, bounds.Y + 6, 2, 5), colors[1]);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.X + 6, bounds.Y + 3, 2, 8), colors[2]);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.X + 9, bounds.Y - 1, 2, 12), colors[3]);
        }
    }
}
