/*
 * Shows a menu list at a fixed position with no transition time, framed by an optional black,
 * lime-bordered backdrop and a matching title tab centred above it. Draw3 draws the backdrop in
 * its own sprite batch pass before the base menu draws over it, and IsPanelVisible hides only the
 * backdrop. Connector drawing is suppressed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class CaptionPanel : MenuScreen3
{
    protected bool IsPanelVisible = true;

    internal CaptionPanel(string string0) : base(string0)
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        SetTransitionOnTime(timeSpan);
        SetTransitionOffTime(timeSpan);
        Menu.ShowItemFrames = false;
        ItemSpacing = 0;
        WrapText = false;
        Menu.ListPosition.Y = 190f;
        Menu.ListPosition.X = 192f;
        Menu.VisibleCount = 9;
    }

    internal override void Draw3(GameTime gameTime)
    {
        if (IsPanelVisible)
        {
            SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
            spriteBatch.Begin();
            // The backdrop extends 10 px beyond the list origin; with the list at (192, 190) it is
            // (182, 180) sized 914×360.
            Rectangle rectangle = new Rectangle((int)Menu.ListPosition.X - 10, (int)Menu.ListPosition.Y - 10, 914, 360);
            SpriteHelper.FillRect(spriteBatch, rectangle, Color.Black);
            SpriteHelper.DrawTiledRect(spriteBatch, rectangle);
            // The lime nine-slice border sits 4 px outside the filled rectangle on every side.
            SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 4, rectangle.Y - 4, rectangle.Width + 8, rectangle.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
            spriteBatch.End();
        }
        base.Draw3(gameTime);
    }

    internal override void DrawConnectors(SpriteBatch spriteBatch)
    {
    }

    protected internal override void DrawTitle(SpriteBatch spriteBatch)
    {
        if (string.IsNullOrEmpty(Text))
        {
            return;
        }
        Vector2 vector = Font.MeasureString(Text);
        // The title box is the text width plus 10 px, centred in a 1280-wide area and placed one
        // line height above the list; text 200 px wide gives x = 535.
        Rectangle rectangle = new Rectangle((1280 - (int)vector.X) / 2 - 5, (int)(Menu.ListPosition.Y - Font.LineSpacing), (int)vector.X + 10, Font.LineSpacing);
        SpriteHelper.FillRect(spriteBatch, rectangle, Color.Black);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 4, rectangle.Y - 4, rectangle.Width + 8, rectangle.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.DrawCenteredString(spriteBatch, Font, Text, new Vector2(rectangle.Center.X, rectangle.Center.Y), Color.White, null);
    }
}
