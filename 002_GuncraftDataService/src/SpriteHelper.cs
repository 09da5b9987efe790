/*
 * Static helpers for textures and 2D drawing on a SpriteBatch. LoadTextures fills the shared
 * texture fields and rebuilds two loaded images with custom mipmap chains through UniArtTexture
 * and UniArtPixel. The drawing extensions for lines, rectangles, borders and markers all draw one
 * lazily created 1x1 white texture, scaled and tinted. The text helpers add shadows, outlines,
 * centring, right alignment and digit-by-digit number drawing through the shared Numbers table.
 * The HUD helpers at the end draw pieces of atlasTexture, so LoadTextures has to run before them
 * and before GetCurrentTexture.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

static class SpriteHelper
{
    /// <summary>
    /// Ten resolved strings indexed by digit value, so Numbers[n % 10] gives the glyph for the
    /// lowest digit of n in DrawDigits and DrawTime.
    /// </summary>
    private static readonly string[] Numbers;
    /// <summary>
    /// Cached 1x1 white texture behind every primitive draw; GetPixelTexture creates it on first
    /// use and again whenever it has been disposed.
    /// </summary>
    private static Texture2D texture;
    /// <summary>
    /// Holds the two textures built by LoadTextures; it is allocated in the static constructor, so
    /// both entries are null until LoadTextures runs.
    /// </summary>
    private static readonly Texture2D[] titles;
    /// <summary>
    /// Index into titles read by GetCurrentTexture; with two entries, only 0 and 1 are in range.
    /// </summary>
    internal static int currentTextureIndex;
    /// <summary>
    /// Sheet that every HUD source rectangle below is cut from; it stays null until LoadTextures
    /// has run.
    /// </summary>
    internal static Texture2D atlasTexture;
    internal static Texture2D secondaryTexture;
    internal static Texture2D tertiaryTexture;
    static SpriteHelper()
    {
        Numbers = new string[10] { ResourceStrings.ResolveString(474077870), ResourceStrings.ResolveString(474077878), ResourceStrings.ResolveString(474077886), ResourceStrings.ResolveString(474077766), ResourceStrings.ResolveString(474077774), ResourceStrings.ResolveString(474077782), ResourceStrings.ResolveString(474077790), ResourceStrings.ResolveString(474077798), ResourceStrings.ResolveString(474077806), ResourceStrings.ResolveString(474077814) };
        titles = new Texture2D[2];
    }

    /// <summary>
    /// Returns null if called before LoadTextures has filled titles.
    /// </summary>
    internal static Texture2D GetCurrentTexture()
    {
        return titles[currentTextureIndex];
    }

    internal static void LoadTextures()
    {
        // Each title goes through UniArtTexture, not a plain Load, so it gets its own mipmap
        // chain.
        titles[0] = UniArtTexture(ResourceStrings.ResolveString(474077822));
        titles[1] = UniArtTexture(ResourceStrings.ResolveString(474077709));
        currentTextureIndex = 0;
        atlasTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474077713));
        secondaryTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474077741));
        tertiaryTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080717));
    }

    private static Texture2D UniArtTexture(string text)
    {
        Texture2D textures = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080746) + text);
        Texture2D result = new Texture2D(GameContext.GetDevice(), textures.Width, textures.Height, true, textures.Format);
        Color[] level = new Color[textures.Width * textures.Height];
        textures.GetData<Color>(level);
        // Copies level 0 as is; the loop below starts at level 1 and reads its pixels from this
        // array through source.
        result.SetData<Color>(0, null, level, 0, level.Length);
        int num = 1;
        Color[] source = level;
        while (true)
        {
            // num2 = 2^num is the shrink factor for level num, so level num is Width/num2 wide;
            // for Width 512, level 3 is 64 wide.
            int num2 = (int)Math.Pow(2, (double)num);
            Color[] array = new Color[textures.Width / num2 * (textures.Height / num2)];
            // Cutoff on downsampled levels: a width of 1024 keeps levels 1..6 (512 down to 16) and
            // fills levels 7..10 with the constant color. Any other width keeps levels 1..7; for
            // 512 that is 256 down to 4, with levels 8 and 9 filled.
            if (num <= ((textures.Width == 1024) ? 6 : 7))
            {
                int index = 0;
                int num3 = 0;
                // i = Width*2/num2 is the previous level's width. Both loops run to i and read
                // source as an i-by-i grid in steps of 2, so each output pixel merges one 2x2
                // block and the output rows are written in order.
                for (int i = textures.Width * 2 / num2; num3 < i; num3 += 2)
                {
                    for (int j = 0; j < i; j += 2)
                    {
                        // Arguments in order: top-left, the pixel below it, the pixel to its
                        // right, and the pixel diagonally below-right.
                        array[index++] = UniArtPixel(source[num3 * i + j], source[(num3 + 1) * i + j], source[num3 * i + (j + 1)], source[(num3 + 1) * i + (j + 1)]);
                    }
                }
            }
            else
            {
                for (int k = 0; k < array.Length; k++)
                {
                    array[k] = new Color(53, 127, 146, 204);
                }
            }
            // Feeds this level into the next pass, so each level is built from the one just above
            // it rather than from the original image.
            source = array;
            result.SetData<Color>(num, null, array, 0, array.Length);
            num++;
            // num2 is the factor of the level just written, so the loop stops right after writing
            // the level that is 1 pixel wide.
            if (textures.Width / num2 <= 1)
            {
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Merges four pixels into one. Only pixels with nonzero alpha count toward the color average.
    /// If any of them is fully opaque, the result is their averaged RGB at alpha 255, so opaque
    /// edges stay hard. If all four are fully transparent, the result is transparent black.
    /// Otherwise RGB and alpha are both averaged over the counted pixels; for alphas 0, 0, 100 and
    /// 200 the result has alpha 150.
    /// </summary>
    private static Color UniArtPixel(Color c1, Color c2, Color c3, Color c4)
    {
        int num2 = 0;
        int num3 = 0;
        int num = 0;
        int num4 = 0;
        int count = 0;
        int opaque = 0;
        if (c1.A != 0)
        {
            num4 += c1.R;
            num3 += c1.G;
            num += c1.B;
            num2 += c1.A;
            count++;
            if (c1.A == 255)
            {
                opaque++;
            }
        }
        if (c2.A != 0)
        {
            num4 += c2.R;
            num3 += c2.G;
            num += c2.B;
            num2 += c2.A;
            count++;
            if (c2.A == 255)
            {
                opaque++;
            }
        }
        if (c3.A != 0)
        {
            num4 += c3.R;
            num3 += c3.G;
            num += c3.B;
            num2 += c3.A;
            count++;
            if (c3.A == 255)
            {
                opaque++;
            }
        }
        if (c4.A != 0)
        {
            num4 += c4.R;
            num3 += c4.G;
            num += c4.B;
            num2 += c4.A;
            count++;
            if (c4.A == 255)
            {
                opaque++;
            }
        }
        // Checked first, so even one opaque pixel out of four yields a fully opaque result.
        if (opaque >= 1)
        {
            return new Color(num4 / count, num3 / count, num / count, 255);
        }
        if (count == 0 || opaque == count)
        {
            return new Color(0, 0, 0, 0);
        }
        return new Color(num4 / count, num3 / count, num / count, num2 / count);
    }

    /// <summary>
    /// Wraps text into lines of at most num characters. num is maxLength divided by the pixel width
    /// of one resolved string. Text that measures no wider than maxLength comes back unchanged with
    /// a line count of 1. Otherwise the text is split at separators and joined again with a
    /// resolved line terminator after every line. The returned count is the number of lines.
    /// </summary>
    internal static LabeledValue WrapText(string text, int maxLength, SpriteFont font)
    {
        int num = maxLength / (int)font.MeasureString(ResourceStrings.ResolveString(474080641)).X;
        double num2 = 1;
        if (font.MeasureString(text).X > maxLength)
        {
            num2 = font.MeasureString(text).X / (double)maxLength;
            num2 = Math.Ceiling(num2);
            string text2 = string.Empty;

            List<string> list = new List<string>();
            list.Add(text);
            List<string> list2 = list;
            int j = 0;
            int k = 0;
            // list2 grows inside this loop, because each split appends the remainder. The index
            // loop then reaches that remainder and splits it again if it is still longer than num.
            for (int i = 0; i < list2.Count; i++)
            {
                if (list2[i].Length > num)
                {
                    // IndexOf from every start k below num, keeping the largest hit, finds the
                    // last separator before position num. Example: with num 10 and separators at 4
                    // and 9 in a 14-character entry, j ends at 9.
                    while (k < num)
                    {
                        int num3 = list2[i].IndexOf(ResourceStrings.ResolveString(474071252), k, num - k, StringComparison.CurrentCulture);
                        if (num3 > j)
                        {
                            j = num3;
                        }
                        k++;
                    }
                    text2 = list2[i];
                    k = j;
                }
                // A j of 0 means no usable separator (none found, or only at index 0), so the
                // entry stays whole even though it is over num characters.
                if (j != 0)
                {
                    // Keeps characters 0..j-1 here and queues everything after the separator at j;
                    // in the example above that is characters 10..13.
                    list2[i] = list2[i].Remove(j, list2[i].Length - j);
                    list2.Add(text2.Remove(0, j + 1));
                    j = 0;
                    k = 0;
                }
            }
            text = string.Empty;
            foreach (string text3 in list2)
            {
                text = text + text3 + ResourceStrings.ResolveString(474074340);
            }
            // Replaces the earlier ceiling estimate with the real line count.
            num2 = list2.Count;
        }
        return new LabeledValue(text, (int)num2);
    }

    internal static string PadToWidth(string text)
    {
        // Appends the resolved string until the text is at least 25 characters long; longer text
        // is returned unchanged.
        while (text.Length < 25)
        {
            text += ResourceStrings.ResolveString(474071252);
        }
        return text;
    }

    internal static Texture2D GetPixelTexture()
    {
        if (texture == null || texture.IsDisposed)
        {
            texture = new Texture2D(GameContext.GetDevice(), 1, 1);
            Texture2D textures = texture;
            Color[] array = new Color[1];
            array[0] = Color.White;
            textures.SetData<Color>(array);
        }
        return texture;
    }

    /// <summary>
    /// The four cover copies at diagonal one-pixel offsets come first and the main text is drawn
    /// over them. The result is a one-pixel outline in cover around text in color.
    /// </summary>
    internal static void DrawOutlinedText(this SpriteBatch batch, SpriteFont font, StringBuilder text, Vector2 position, Color color, Color cover)
    {
        batch.DrawString(font, text, position + new Vector2(-1f, -1f), cover);
        batch.DrawString(font, text, position + new Vector2(1f, 1f), cover);
        batch.DrawString(font, text, position + new Vector2(1f, -1f), cover);
        batch.DrawString(font, text, position + new Vector2(-1f, 1f), cover);
        batch.DrawString(font, text, position, color);
    }

    internal static void DrawOutlinedString(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, Color color, Color cover)
    {
        batch.DrawString(font, text, position + new Vector2(-1f, -1f), cover);
        batch.DrawString(font, text, position + new Vector2(1f, 1f), cover);
        batch.DrawString(font, text, position + new Vector2(1f, -1f), cover);
        batch.DrawString(font, text, position + new Vector2(-1f, 1f), cover);
        batch.DrawString(font, text, position, color);
    }

    internal static void DrawOutlinedStringTransformed(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, Color color, Color cover, float rotation, Vector2 origin, float scale, SpriteEffects effect, float layer)
    {
        batch.DrawString(font, text, position + new Vector2(-1f, -1f), cover, rotation, origin, scale, effect, layer);
        batch.DrawString(font, text, position + new Vector2(1f, 1f), cover, rotation, origin, scale, effect, layer);
        batch.DrawString(font, text, position + new Vector2(1f, -1f), cover, rotation, origin, scale, effect, layer);
        batch.DrawString(font, text, position + new Vector2(-1f, 1f), cover, rotation, origin, scale, effect, layer);
        batch.DrawString(font, text, position, color, rotation, origin, scale, effect, layer);
    }

    /// <summary>
    /// Draws four 1-pixel lines. The bottom and right lines sit at box.Bottom and box.Right, which
    /// lie one pixel past the box's last row and column.
    /// </summary>
    internal static void DrawBorder(this SpriteBatch batch, Rectangle box, Color color)
    {
        batch.Draw(GetPixelTexture(), new Rectangle(box.X, box.Y, box.Width, 1), color);
        batch.Draw(GetPixelTexture(), new Rectangle(box.X, box.Bottom, box.Width, 1), color);
        batch.Draw(GetPixelTexture(), new Rectangle(box.X, box.Y, 1, box.Height), color);
        batch.Draw(GetPixelTexture(), new Rectangle(box.Right, box.Y, 1, box.Height), color);
    }

    /// <summary>
    /// size scales the 1x1 texture, so it is the marker's size in pixels. Four cover copies offset
    /// diagonally by one pixel sit under the main square and frame it.
    /// </summary>
    internal static void DrawSquareMarker(this SpriteBatch batch, Vector2 position, Vector2 size, Color color, Color cover)
    {
        batch.Draw(GetPixelTexture(), position + new Vector2(-1f, -1f), null, cover, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
        batch.Draw(GetPixelTexture(), position + new Vector2(1f, -1f), null, cover, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
        batch.Draw(GetPixelTexture(), position + new Vector2(1f, 1f), null, cover, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
        batch.Draw(GetPixelTexture(), position + new Vector2(-1f, 1f), null, cover, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
        batch.Draw(GetPixelTexture(), position, null, color, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
    }

    /// <summary>
    /// Uses the parameters the other way round from the text helpers: the four offset copies are
    /// drawn in color and the centred fill in cover.
    /// </summary>
    internal static void DrawShadowedRect(this SpriteBatch batch, Rectangle box, Color cover, Color color)
    {
        batch.Draw(GetPixelTexture(), new Rectangle(box.X - 1, box.Y - 1, box.Width, box.Height), color);
        batch.Draw(GetPixelTexture(), new Rectangle(box.X + 1, box.Y + 1, box.Width, box.Height), color);
        batch.Draw(GetPixelTexture(), new Rectangle(box.X + 1, box.Y - 1, box.Width, box.Height), color);
        batch.Draw(GetPixelTexture(), new Rectangle(box.X - 1, box.Y + 1, box.Width, box.Height), color);
        batch.Draw(GetPixelTexture(), box, cover);
    }

    internal static void DrawPixel(this SpriteBatch batch, Vector2 position, Vector2 size, Color color)
    {
        batch.Draw(GetPixelTexture(), position, null, color, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
    }

    internal static void FillRect(this SpriteBatch batch, Rectangle box, Color color)
    {
        batch.Draw(GetPixelTexture(), box, color);
    }

    internal static void DrawLineSegment(this SpriteBatch batch, Vector2 position, Vector2 size, Color color, float thick, float rotation)
    {
        // An origin of (0.5, 0.5) is the centre of the single texel, so the scaled rectangle of
        // size*thick is centred on position and rotates around it.
        batch.Draw(GetPixelTexture(), position, null, color, rotation, new Vector2(0.5f, 0.5f), size * thick, SpriteEffects.None, 0f);
    }

    /// <summary>
    /// Draws a box through DrawLineSegment centred on position and 20 pixels larger than the text
    /// in each dimension, which leaves a 10-pixel margin all round. The text is then centred on the
    /// same point. color fills the box, cover colors the text and box is the text's optional
    /// shadow.
    /// </summary>
    internal static void DrawLabelWithBox(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, Color color, Color cover, Color? box)
    {
        Vector2 vector = font.MeasureString(text);
        batch.DrawLineSegment(position, vector + new Vector2(20f, 20f), color, 1f, 0f);
        batch.DrawCenteredString(font, text, position, cover, box);
    }

    internal static void DrawShadowedTexture(this SpriteBatch batch, Texture2D icon, Vector2 position, Color color, Color cover)
    {
        batch.Draw(icon, position + new Vector2(2f, 2f), cover);
        batch.Draw(icon, position + new Vector2(1f, 1f), cover);
        batch.Draw(icon, position, color);
    }

    internal static Vector2 DrawCenteredString(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, Color color, Color? cover)
    {
        // Half the measured size is truncated to whole pixels before it is subtracted, so the text
        // lands on integer coordinates when position is integral. The returned value is the
        // top-left corner it was drawn at.
        Vector2 vector = font.MeasureString(text) / 2f;
        position = new Vector2(position.X - (int)vector.X, position.Y - (int)vector.Y);
        if (cover.HasValue)
        {
            batch.DrawString(font, text, position + Vector2.One, cover.Value);
        }
        batch.DrawString(font, text, position, color);
        return position;
    }

    internal static Vector2 DrawCenteredStringTransformed(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, float scale, Color color, Color? cover)
    {
        // The centring offset comes from the font's unscaled size and is not truncated; scale only
        // takes effect in the DrawString calls.
        position -= font.MeasureString(text) * 0.5f;
        if (cover.HasValue)
        {
            batch.DrawString(font, text, position + Vector2.One, cover.Value, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
        batch.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        return position;
    }

    internal static void DrawCenteredLines(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, Color color, Color? cover)
    {
        string[] array = text.Split('\n');
        // Moves up by half the height of the whole block, and each line then advances by
        // LineSpacing. Each line is centred on its own width, and when cover is given it gets the
        // same four-way outline as DrawOutlinedString.
        position.Y -= (int)font.MeasureString(text).Y / 2;
        string[] array2 = array;
        foreach (string text2 in array2)
        {
            Vector2 vector = font.MeasureString(text2);
            Vector2 vector2 = new Vector2(position.X - (int)vector.X / 2, position.Y);
            if (cover.HasValue)
            {
                batch.DrawString(font, text2, vector2 + new Vector2(-1f, -1f), cover.Value);
                batch.DrawString(font, text2, vector2 + new Vector2(1f, 1f), cover.Value);
                batch.DrawString(font, text2, vector2 + new Vector2(1f, -1f), cover.Value);
                batch.DrawString(font, text2, vector2 + new Vector2(-1f, 1f), cover.Value);
            }
            batch.DrawString(font, text2, vector2, color);
            position.Y += font.LineSpacing;
        }
    }

    internal static Vector2 DrawRightAlignedString(this SpriteBatch batch, SpriteFont font, string text, Vector2 position, Color color, Color? cover)
    {
        // position is treated as the right edge; the returned vector is the left edge where the
        // text starts.
        position.X -= font.MeasureString(text).X;
        if (cover.HasValue)
        {
            batch.DrawString(font, text, position + Vector2.One, cover.Value);
        }
        batch.DrawString(font, text, position, color);
        return position;
    }

    /// <summary>
    /// Draws right to left from position, starting with the lowest digit. Each digit steps left by
    /// the width of the same resolved string as Numbers[0]. Negative input is drawn as 0. The flag
    /// makes zero still draw one digit. For 305 the digits go 5, then 0, then 3. The returned
    /// position is the left edge of the last digit drawn.
    /// </summary>
    internal static Vector2 DrawDigits(this SpriteBatch batch, SpriteFont font, int number, Vector2 position, Color color, Color? cover)
    {
        if (number < 0)
        {
            number = 0;
        }
        float num = font.MeasureString(ResourceStrings.ResolveString(474077870)).X;
        bool flag = true;
        while (number > 0 || flag)
        {
            position.X -= num;
            if (cover.HasValue)
            {
                batch.DrawString(font, Numbers[number % 10], position + Vector2.One, cover.Value);
            }
            batch.DrawString(font, Numbers[number % 10], position, color);
            number /= 10;
            flag = false;
        }
        return position;
    }

    /// <summary>
    /// Splits number into number/60 and number%60; 125 gives 2 and 5. The remainder is always drawn
    /// as exactly two digits (here 0 then 5), right to left. Then comes a resolved separator with
    /// narrower spacing, and the quotient is drawn to its left through DrawDigits.
    /// </summary>
    internal static Vector2 DrawTime(this SpriteBatch batch, SpriteFont font, int number, Vector2 position, Color color, Color? cover)
    {
        if (number < 0)
        {
            number = 0;
        }
        int num = number / 60;
        int num2 = number % 60;
        float num3 = font.MeasureString(ResourceStrings.ResolveString(474077870)).X;
        position.X -= num3;
        if (cover.HasValue)
        {
            batch.DrawString(font, Numbers[num2 % 10], position + Vector2.One, cover.Value);
        }
        batch.DrawString(font, Numbers[num2 % 10], position, color);
        num2 /= 10;
        position.X -= num3;
        if (cover.HasValue)
        {
            batch.DrawString(font, Numbers[num2 % 10], position + Vector2.One, cover.Value);
        }
        batch.DrawString(font, Numbers[num2 % 10], position, color);
        // Steps for the separator are 1/1.5 of a digit width before it and 1/2 after it, so the
        // separator takes less room than a full digit.
        position.X -= num3 / 1.5f;
        if (cover.HasValue)
        {
            batch.DrawString(font, ResourceStrings.ResolveString(474071618), position + Vector2.One, cover.Value);
        }
        batch.DrawString(font, ResourceStrings.ResolveString(474071618), position, color);
        position.X -= num3 / 2f;
        return batch.DrawDigits(font, num, position, color, cover);
    }

    internal static void DrawLine(this SpriteBatch batch, Vector2 from, Vector2 to, Color color)
    {
        // The angle from atan2 plus the distance between the points let the 1x1 texture be
        // stretched along x and rotated to join the two points.
        float rotation = (float)Math.Atan2(to.Y - from.Y, to.X - from.X);
        float num = (to - from).Length();
        batch.DrawRotatedLine(from, color, rotation, num);
    }

    internal static void DrawRotatedLine(this SpriteBatch batch, Vector2 from, Color color, float rotation, float length)
    {
        // With origin at zero the line starts exactly at from, and its 1-pixel thickness lies on
        // one side of the line.
        batch.Draw(GetPixelTexture(), from, null, color, rotation, Vector2.Zero, new Vector2(length, 1f), SpriteEffects.None, 0f);
    }

    internal static void DrawThickLine(this SpriteBatch batch, Vector2 from, Vector2 to, Color color, float thick)
    {
        float rotation = (float)Math.Atan2(to.Y - from.Y, to.X - from.X);
        float num = (to - from).Length();
        // Thickness is the y scale with the origin at zero, so the thick line grows to one side of
        // the from-to line and is not centred on it.
        batch.DrawScaledLine(from, color, rotation, new Vector2(num, thick));
    }

    internal static void DrawScaledLine(this SpriteBatch batch, Vector2 from, Color color, float rotation, Vector2 length)
    {
        batch.Draw(GetPixelTexture(), from, null, color, rotation, Vector2.Zero, length, SpriteEffects.None, 0f);
    }

    /// <summary>
    /// Cuts source into a 3x3 grid of equal cells using integer division. Corners are drawn at w by
    /// h pixels, and the edge cells are stretched along the sides between them. Only the eight
    /// border cells are drawn; the middle cell is not.
    /// </summary>
    internal static void DrawNineSlice(this SpriteBatch batch, Texture2D texture, Rectangle box, int w, int h, Color color, Rectangle source)
    {
        int num = source.Width / 3;
        int num2 = source.Height / 3;
        batch.Draw(texture, new Rectangle(box.Left, box.Top, w, h), new Rectangle?(new Rectangle(source.X, source.Y, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Right - w, box.Top, w, h), new Rectangle?(new Rectangle(source.X + num * 2, source.Y, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Left, box.Bottom - h, w, h), new Rectangle?(new Rectangle(source.X, source.Y + 2 * num2, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Right - w, box.Bottom - h, w, h), new Rectangle?(new Rectangle(source.X + 2 * num, source.Y + 2 * num2, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Left + w, box.Top, box.Width - 2 * w, h), new Rectangle?(new Rectangle(source.X + num, source.Y, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Left + w, box.Bottom - h, box.Width - 2 * w, h), new Rectangle?(new Rectangle(source.X + num, source.Y + 2 * num2, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Left, box.Top + h, w, box.Height - 2 * h), new Rectangle?(new Rectangle(source.X, source.Y + num2, num, num2)), color);
        batch.Draw(texture, new Rectangle(box.Right - w, box.Top + h, w, box.Height - 2 * h), new Rectangle?(new Rectangle(source.X + 2 * num, source.Y + num2, num, num2)), color);
    }

    /// <summary>
    /// Assumes a 1280x720 screen. A row of panels runs along the bottom edge and a grid of frames
    /// covers the screen, with two extra tiles per row and column so the scroll never shows a gap.
    /// </summary>
    internal static void DrawBackground(SpriteBatch batch, float shift)
    {
        for (int i = 0; i < 1280 / HudSourceRects.TankSheetPanel.Width + 2; i++)
        {
            batch.Draw(atlasTexture, new Vector2(i * HudSourceRects.TankSheetPanel.Width, 720 - HudSourceRects.TankSheetPanel.Height), new Rectangle?(HudSourceRects.TankSheetPanel), Color.White);
        }
        for (int j = 0; j < 720 / HudSourceRects.TankFullFrame.Height + 2; j++)
        {
            for (int k = 0; k < 1280 / HudSourceRects.TankFullFrame.Width + 2; k++)
            {
                // shift - (int)shift / W * W is shift wrapped into one tile width with its
                // fraction kept, so the grid scrolls smoothly and repeats. For W 64 and shift
                // 150.5: 150/64 = 2, 2*64 = 128, and the offset is 22.5. Alpha rises by 0.025 per
                // row, so lower rows draw stronger.
                batch.Draw(atlasTexture, new Vector2(k * HudSourceRects.TankFullFrame.Width - (shift - (int)shift / HudSourceRects.TankFullFrame.Width * HudSourceRects.TankFullFrame.Width), j * HudSourceRects.TankFullFrame.Height), new Rectangle?(HudSourceRects.TankTopFrame), new Color(1f, 1f, 1f, 0.03f + 0.025f * j));
                batch.Draw(atlasTexture, new Vector2(k * HudSourceRects.TankFullFrame.Width - (shift - (int)shift / HudSourceRects.TankFullFrame.Width * HudSourceRects.TankFullFrame.Width), j * HudSourceRects.TankFullFrame.Height + HudSourceRects.TankFullFrame.Height / 2), new Rectangle?(HudSourceRects.TankBottomFrame), new Color(1f, 1f, 1f, 0.055f + 0.025f * j));
                // Steps by TankSideFrame's own width and height, not TankFullFrame's.
                batch.Draw(atlasTexture, new Vector2(k * HudSourceRects.TankSideFrame.Width - (shift - (int)shift / HudSourceRects.TankSideFrame.Width * HudSourceRects.TankSideFrame.Width), j * HudSourceRects.TankSideFrame.Height), new Rectangle?(HudSourceRects.TankSideFrame), Color.White);
            }
        }
    }

    /// <summary>
    /// Draws a lime frame from atlas pieces. The panel is stretched 8 pixels past each side of box,
    /// with 4-pixel caps and side strips outside it. The right and bottom pieces are the left and
    /// top pieces mirrored with SpriteEffects. crush adds the marker from DrawArrow on the left,
    /// and down adds full-width strips along the top and bottom edges.
    /// </summary>
    internal static void DrawSelectionFrame(SpriteBatch batch, Rectangle box, bool down, bool crush)
    {
        batch.Draw(atlasTexture, new Rectangle(box.X - 8, box.Y, box.Width + 16, box.Height), new Rectangle?(HudSourceRects.TankSheetPanel), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.X - 8, box.Y - 4, 4, 4), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.X - 12, box.Y - 4, 4, 4), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.X - 12, box.Y, 4, box.Height), new Rectangle?(HudSourceRects.BulletStripSmall), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.X - 12, box.Bottom, 4, 4), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
        batch.Draw(atlasTexture, new Rectangle(box.X - 8, box.Bottom, 4, 4), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
        batch.Draw(atlasTexture, new Rectangle(box.Right + 4, box.Y - 4, 4, 4), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.Right + 8, box.Y - 4, 4, 4), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        batch.Draw(atlasTexture, new Rectangle(box.Right + 8, box.Y, 4, box.Height), new Rectangle?(HudSourceRects.BulletStripSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        batch.Draw(atlasTexture, new Rectangle(box.Right + 8, box.Bottom, 4, 4), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
        batch.Draw(atlasTexture, new Rectangle(box.Right + 4, box.Bottom, 4, 4), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
        if (crush)
        {
            DrawArrow(batch, box);
        }
        if (down)
        {
            batch.Draw(atlasTexture, new Rectangle(box.X - 4, box.Y - 4, box.Width + 8, 4), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
            batch.Draw(atlasTexture, new Rectangle(box.X - 4, box.Bottom, box.Width + 8, 4), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
        }
    }

    /// <summary>
    /// Every piece sits left of box, centred vertically on box.Center.Y, and together they span
    /// from box.X - 32 to box.X - 12.
    /// </summary>
    internal static void DrawArrow(SpriteBatch batch, Rectangle box)
    {
        batch.Draw(atlasTexture, new Rectangle(box.X - 22, box.Center.Y - 5, 10, 10), new Rectangle?(HudSourceRects.SlotSquare), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.X - 22, box.Center.Y - 2, 4, 4), new Rectangle?(HudSourceRects.BulletSquareMedium), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        batch.Draw(atlasTexture, new Rectangle(box.X - 28, box.Center.Y - 2, 6, 4), new Rectangle?(HudSourceRects.IconTinyStrip), Color.Lime);
        batch.Draw(atlasTexture, new Rectangle(box.X - 32, box.Center.Y - 2, 4, 4), new Rectangle?(HudSourceRects.BulletSquareMedium), Color.Lime);
    }

    /// <summary>
    /// Tiles box with TankFullFrame-sized cells, each drawn as two layers at 10% and 50% opacity.
    /// </summary>
    internal static void DrawTiledRect(SpriteBatch batch, Rectangle box)
    {
        for (int i = 0; i * HudSourceRects.TankFullFrame.Width < box.Width; i++)
        {
            for (int j = 0; j * HudSourceRects.TankFullFrame.Height < box.Height; j++)
            {
                Rectangle rectangle = new Rectangle(box.X + i * HudSourceRects.TankFullFrame.Width, box.Y + j * HudSourceRects.TankFullFrame.Height, HudSourceRects.TankFullFrame.Width, HudSourceRects.TankFullFrame.Height);
                Rectangle rectangle2 = HudSourceRects.TankFullFrame;
                Rectangle rectangle3 = HudSourceRects.TankSideFrame;
                // The last column or row is cropped by shrinking the destination and both source
                // rectangles by the same amount, so edge tiles are cut, not squeezed. With a
                // 64-pixel frame and a box 150 wide, columns 0 and 1 are full and column 2 is 22
                // pixels wide.
                if ((i + 1) * HudSourceRects.TankFullFrame.Width > box.Width)
                {
                    rectangle2.Width = rectangle3.Width = rectangle.Width = box.Width - i * HudSourceRects.TankFullFrame.Width;
                }
                if ((j + 1) * HudSourceRects.TankFullFrame.Height > box.Height)
                {
                    rectangle2.Height = rectangle3.Height = rectangle.Height = box.Height - j * HudSourceRects.TankFullFrame.Height;
                }
                batch.Draw(atlasTexture, rectangle, new Rectangle?(rectangle2), Color.White * 0.1f);
                batch.Draw(atlasTexture, rectangle, new Rectangle?(rectangle3), Color.White * 0.5f);
            }
        }
    }
}
