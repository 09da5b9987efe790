/*
 * A menu label that draws a lime framed box to the right of its text, filled with a lime cell when
 * ShowIcon is set. UpdateBounds, GetHeight and GetTextWidth widen the item to take in the box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class IconLabel : MenuItem {
    internal bool ShowIcon;
    internal int Padding;
    internal int BaselineOffset;
    internal int IconSize = 16;

    internal IconLabel(string text, bool showIcon, SpriteFont font) : base(text, font) {
        ShowIcon = showIcon;
    }

    internal override void Draw2(bool selected, GameTime gameTime, float scroll, bool highlighted) {
        base.Draw2(selected, gameTime, scroll, highlighted);
        ScreenManager screenManager = GameContext.GetGame().GetScreenManager();
        SpriteBatch batch = screenManager.GetSpriteBatch();
        // The box starts 25 pixels plus Offset after the text and moves up with scroll.
        Vector2 iconPos = Position + new Vector2(Font.MeasureString(GetText()).X + 25f + Offset, -scroll);
        // The absolute size difference centres the icon: text height 22 with icon 16 gives gap 6,
        // shifting X by 1 and Y by 3.
        int gap = (int)Font.MeasureString(GetText()).Y - IconSize;
        if (gap < 0) {
            gap *= -1;
        }
        // When IsVisible is set, the box X is taken from Row instead.
        if (IsVisible) {
            iconPos.X = Row;
        }

        // The frame extends 4 pixels beyond the icon on every side, so it is IconSize + 8 square.
        SpriteHelper.DrawNineSlice(batch, SpriteHelper.atlasTexture, new Rectangle((int)iconPos.X + gap / 4 - 4, (int)iconPos.Y + gap / 2 - (ItemList.DefaultSpacing - Font.LineSpacing) + BaselineOffset - 4, IconSize + 8, IconSize + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        if (ShowIcon) {
            batch.Draw(SpriteHelper.atlasTexture, new Rectangle((int)iconPos.X + gap / 4, (int)iconPos.Y + gap / 2 - (ItemList.DefaultSpacing - Font.LineSpacing) + BaselineOffset, IconSize, IconSize), HudSourceRects.ButtonCellFocus, Color.Lime);
        }
    }

    internal override void UpdateBounds(float scroll) {
        Vector2 iconPos = Position + new Vector2(Font.MeasureString(GetText()).X + 25f + Offset, -scroll);
        if (IsVisible) {
            iconPos.X = Row;
            // Width runs from the item's X to 5 pixels past the icon at Row.
            Bounds = new Rectangle((int)Position.X + Offset - 3, (int)iconPos.Y, (int)(iconPos.X + 5f + IconSize) - (int)Position.X, GetHeight());
        }
        else {
            Bounds = new Rectangle((int)Position.X + Offset - 3, (int)iconPos.Y, (int)(iconPos.X - Position.X + IconSize + 10f), GetHeight());
        }
    }

    internal override int GetHeight() {
        // The item is never shorter than the icon.
        return Math.Max(base.GetHeight(), IconSize);
    }

    internal override int GetTextWidth() {
        return base.GetTextWidth() + 25 + IconSize;
    }
}
