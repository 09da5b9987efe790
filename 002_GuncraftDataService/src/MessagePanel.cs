/*
 * Shows a popup message centred on the screen in a black, lime-bordered box, with the menu list
 * placed directly below the text and no transition time. LoadContent positions the list from the
 * measured message height, and Draw3 grows the box by the menu's total extent. Back input closes
 * the popup only while IsDismissable is true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class MessagePanel : MenuScreen3
{
    private readonly string message;
    internal bool IsDismissable = true;

    /// <summary>
    /// The screen title is empty; the text is kept in message and drawn by Draw3 instead.
    /// </summary>
    internal MessagePanel(string string0) : base(string.Empty)
    {
        message = string0;
        SetPopup(true);
        TimeSpan timeSpan = TimeSpan.Zero;
        SetTransitionOffTime(timeSpan);
        SetTransitionOnTime(timeSpan);
        Menu.ListPosition = new Vector2(600f, 380f);
    }

    internal override void LoadContent()
    {
        UseAltFont = true;
        base.LoadContent();
        Vector2 vector = Font.MeasureString(message);
        // The list starts below the message; text 40 px tall puts it at Y 381.
        Menu.ListPosition.Y = 341f + vector.Y;
    }

    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
        SpriteFont font = GetScreenManager().GetFont();
        GetScreenManager().DrawFade(0f);
        Vector2 vector = font.MeasureString(message);
        // Centres the text in 1280×720; a 400×40 message starts at (440, 340) and its box at (408,
        // 320), 464 wide.
        Vector2 vector2 = (new Vector2(1280f, 720f) - vector) / 2f;
        Rectangle rectangle = new Rectangle((int)vector2.X - 32, (int)vector2.Y - 20, (int)vector.X + 64, (int)vector.Y + Menu.GetTotalExtent() + 60);
        Color color = Color.White;
        spriteBatch.Begin();
        SpriteHelper.FillRect(spriteBatch, rectangle, Color.Black);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 4, rectangle.Y - 4, rectangle.Width + 8, rectangle.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        spriteBatch.DrawString(font, message, vector2, color);
        spriteBatch.End();
        base.Draw3(gameTime);
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        // When not dismissable, Back input is ignored.
        if (IsDismissable)
        {
            base.HandleBack(playerIndex);
        }
    }

    internal override void DrawConnectors(SpriteBatch spriteBatch)
    {
    }
}
