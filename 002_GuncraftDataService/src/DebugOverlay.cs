/*
 * Draws a full-screen debug backdrop: a black fill, a background animated by total game time, and
 * a version and install text block near the bottom-left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class DebugOverlay : Screen
{
    private SpriteFont font;
    /// <summary>
    /// Static, so the text built by the first Draw3 call is shared by every instance and is not
    /// rebuilt afterwards.
    /// </summary>
    private static string infoString;

    internal override void LoadContent()
    {
        font = GameContext.GetContent().Load<SpriteFont>("Fonts/DebugFont");
    }

    internal override void Update(GameTime gameTime, bool forceLowDetail, bool isWidescreen)
    {
        // Passes false in place of isWidescreen, so the base update always runs as non-widescreen.
        base.Update(gameTime, forceLowDetail, false);
    }

    internal override void Draw3(GameTime gameTime)
    {
        if (infoString == null)
        {
            // General
            infoString = string.Empty;

            infoString += "      GUNCRAFT MULTIPLAYER\n";
            infoString += GameState2.GetShortVersion();

            if (GameState2.IsInstalled())
            {
                // The trailing boolean always prints as True, because this branch is only reached
                // when IsInstalled returned true.
                infoString = infoString + "   DEBUG BUILD " + GameState2.GetInstallPath() + " " + GameState2.IsInstalled() + ".\n";
            }
        }

        Vector2 infoPos = new Vector2(10, 700);
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, DepthStencilState.None, null);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 1280, 720), Color.Black);
        SpriteHelper.DrawBackground(spriteBatch, (float)gameTime.TotalGameTime.TotalSeconds * 5.0f);
        spriteBatch.DrawString(font, infoString, infoPos, Color.White);
        spriteBatch.End();
    }
}
