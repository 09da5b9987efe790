using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#pragma warning disable CS1591,0693,0168,0162,0219

/// <summary>
/// Texture info helper.
/// </summary>
internal sealed class SpriteSheet
{

    internal readonly Microsoft.Xna.Framework.Graphics.Texture2D Texture;
    private readonly int frameWidth;
    private readonly int frameHeight;
    private readonly int columns;
    private readonly int rows;

    internal SpriteSheet(Microsoft.Xna.Framework.Graphics.Texture2D texture, int frameWidth, int frameHeight)
    {
        this.Texture = texture;
        this.frameWidth = frameWidth;
        this.frameHeight = frameHeight;
        this.columns = (int)((float)texture.Width / (float)this.frameWidth);
        this.rows = (int)((float)texture.Height / (float)this.frameHeight);
    }

    /// <summary>
    /// Retrieve the texture region for one frame in a texture map.
    /// </summary>
    internal Microsoft.Xna.Framework.Rectangle GetFrameRect(int frame)
    {
        int column = frame % this.columns;
        int row = frame / this.columns;

        if (row >= this.rows)
        {
            throw new IndexOutOfRangeException(ResourceStrings.ResolveString(474022163));
        }

        return new Microsoft.Xna.Framework.Rectangle(
            column * this.frameWidth,
            row * this.frameHeight,
            this.frameWidth,
            this.frameHeight);
    }

    /// <summary>
    /// Retrieve the drawing frame from a given drawing position and of a specified width and height.
    /// </summary>
    internal Microsoft.Xna.Framework.Rectangle MakeRectangle(Vector2 position, int width, int height)
    {
        return new Microsoft.Xna.Framework.Rectangle(
            (int)position.X,
            (int)position.Y,
            width,
            height);
    }

}

#pragma warning restore CS1591,0693,0168,0162,0219
