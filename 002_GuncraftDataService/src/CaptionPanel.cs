using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class CaptionPanel : MenuScreen3
{
    protected bool IsPanelVisible = true;

    internal CaptionPanel(string string0) : base(string0)
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        hpf(timeSpan);
        hph(timeSpan);
        Menu.bff = false;
        ItemSpacing = 0;
        WrapText = false;
        Menu.bex.Y = 190f;
        Menu.bex.X = 192f;
        Menu.bev = 9;
    }

    internal override void Draw3(GameTime gameTime)
    {
        if (IsPanelVisible)
        {
            SpriteBatch spriteBatch = hpp().jso();
            spriteBatch.Begin();
            Rectangle rectangle = new Rectangle((int)Menu.bex.X - 10, (int)Menu.bex.Y - 10, 914, 360);
            SpriteHelper.FillRect(spriteBatch, rectangle, Color.Black);
            SpriteHelper.DrawTiledRect(spriteBatch, rectangle);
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
        Rectangle rectangle = new Rectangle((1280 - (int)vector.X) / 2 - 5, (int)(Menu.bex.Y - Font.LineSpacing), (int)vector.X + 10, Font.LineSpacing);
        SpriteHelper.FillRect(spriteBatch, rectangle, Color.Black);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 4, rectangle.Y - 4, rectangle.Width + 8, rectangle.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.DrawCenteredString(spriteBatch, Font, Text, new Vector2(rectangle.Center.X, rectangle.Center.Y), Color.White, null);
    }
}
