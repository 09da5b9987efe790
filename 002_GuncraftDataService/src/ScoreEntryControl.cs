/*
 * A menu row built from a message. The sender name is the label. A message body of two
 * space-separated numbers is parsed into a width and a height, and a ratio is derived from them.
 * Draw2 adds the three values in fixed columns beside the base row, but only when both numbers
 * parsed to non-negative values.
 */
using System;
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Globalization;

internal sealed class ScoreEntryControl : MenuItem
{
    internal GuncraftDataService.FullMessage message;
    int width, height;
    float ratio;

    internal ScoreEntryControl(GuncraftDataService.FullMessage message, SpriteFont spriteFont)
        : base(message.sender_name, spriteFont)
    {
        this.message = message;            

        // Any body that does not split into exactly two parts sets all three values to -1, which
        // hides the extra columns.
        string[] size = message.message_body.Split(new char[]{' '});

        if (size.Length == 2)
        {
            // TryParse writes 0 on failure, so the explicit -1 is what marks a failed field.
            if (!int.TryParse(size[0], NumberStyles.Any, CultureInfo.InvariantCulture, out this.width))
            {
                width = -1;
            }

            if (!int.TryParse(size[1], NumberStyles.Any, CultureInfo.InvariantCulture, out this.height))
            {
                height = -1;
            }

            if (width >= 0 && height >= 0)
            {
                // A zero height counts as 1, so "640 0" gives ratio 640 rather than infinity, and
                // "1920 1080" gives about 1.78.
                ratio = (float)width / (height == 0 ? 1 : height);
            }
            else
            {
                ratio = -1;
            }
        }
        else
        {
            width = height = -1;
            ratio = -1;
        }
    }

    internal override void Draw2(bool isSelected, GameTime gameTime, float alpha, bool isOddLine)
    {
        base.Draw2(isSelected, gameTime, alpha, isOddLine);            

        if (width >= 0 && height >= 0 && ratio >= 0)
        {
            SpriteBatch spriteBatch = GameContext.GetGame().GetScreenManager().GetSpriteBatch();

            // Only the Y of this vector is kept. Each column sets a fixed X, and the text is drawn
            // one pixel right of and below it.
            Vector2 position = new Vector2(Position.X + 610, Position.Y - alpha);

            position.X = 610;
            SpriteHelper.DrawRightAlignedString(spriteBatch, Font, width.ToString(), new Vector2(position.X + 1, position.Y + 1), GetTextColor(false), GetTextColor(true));

            position.X = 790;
            SpriteHelper.DrawRightAlignedString(spriteBatch, Font, height.ToString(), new Vector2(position.X + 1, position.Y + 1), GetTextColor(false), GetTextColor(true));

            position.X = 910;
            SpriteHelper.DrawRightAlignedString(spriteBatch, Font, ratio.ToString(ResourceStrings.ResolveString(474050179)), new Vector2(position.X + 1, position.Y + 1), GetTextColor(false), GetTextColor(true));
        }
    }

    internal override void UpdateBounds(float x)
    {
        base.UpdateBounds(x);
        // Replaces the width set by the base so the bounds cover the extra columns out to 910.
        this.Bounds.Width = 1200;
    }
}
