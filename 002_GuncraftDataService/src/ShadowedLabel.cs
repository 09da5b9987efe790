/*
 * Menu item that draws extra text to the right of its label with a drop shadow. The text sits
 * Offset2 plus the base Offset from the item's X position and scrolls with scrollOffset. The
 * bounds width is widened to Offset2 plus the text width.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class ShadowedLabel : MenuItem
{
    internal int Offset2;
    internal string Text = String.Empty;

    internal ShadowedLabel(string label, string text, int offset, SpriteFont font)
        : base(label, font)
    {
        this.Text = text;
        this.Offset2 = offset;
    }

    internal override void Draw2(bool isSelected, GameTime gameTime, float scrollOffset, bool isActive)
    {
        base.Draw2(isSelected, gameTime, scrollOffset, isActive);

        ScreenManager screenManager = GameContext.GetGame().GetScreenManager();
        SpriteBatch spriteBatch = screenManager.GetSpriteBatch();
        int shadowOffset = 2;
        Vector2 position = new Vector2(this.Position.X + this.Offset2 + this.Offset, this.Position.Y - scrollOffset);

        // The shadow is drawn first, offset by shadowOffset / 2 = 1 pixel (integer division), so
        // the main text lands on top of it.
        spriteBatch.DrawString(this.Font, this.Text, new Vector2(position.X + shadowOffset / 2, position.Y + shadowOffset / 2), this.GetTextColor(true));
        spriteBatch.DrawString(this.Font, this.Text, position, this.GetTextColor(false));
    }

    internal override void UpdateBounds(float scale)
    {
        base.UpdateBounds(scale);

        // For example, Offset2 40 and text 100 wide give a width of 140.
        this.Bounds.Width = (int)(this.Offset2 + this.Font.MeasureString(this.Text).X);
    }
}
