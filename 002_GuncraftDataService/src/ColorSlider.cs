/*
 * Works as a two-part color picker: an image whose pixels are sampled under the mouse gives a base
 * color, and a bar below it sets a brightness factor from 0 to 1. HandleInput updates the base
 * color, pin and factor while the left button is held, Draw renders them, and GetColor multiplies
 * base color by factor. LoadContent must run before HandleInput or Draw, since both use the
 * texture and its pixel copy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class ColorSlider
{
    private Texture2D Texture;
    /// <summary>
    /// Row-major copy of the texture's pixels, so the color under the mouse is read at X + Y *
    /// Width.
    /// </summary>
    private Color[] Colors;

    private Rectangle PinRect, BarRect;
    private float BarValue = 1f;

    /// <summary>
    /// Stay set while a drag that began on the image or bar continues, so it keeps working after
    /// the mouse leaves that area.
    /// </summary>
    private bool PinHeld;
    private bool BarHeld;
    private Rectangle SpawnsRect;
    
    /// <summary>
    /// Base color at full brightness; the bar and its markers are tinted with it unscaled.
    /// </summary>
    private Color TimeColor = Color.White;

    internal ColorSlider(Rectangle Rect)
    {
        SetRect( Rect );
    }

    internal Rectangle GetBounds()
    {
        return SpawnsRect;
    }

    private void SetRect( Rectangle Rect )
    {
        SpawnsRect = Rect;
    }

    internal Color GetColor()
    {
        return new Color(
            TimeColor.R / 255f * BarValue,
            TimeColor.G / 255f * BarValue,
            TimeColor.B / 255f * BarValue, 1f);
    }
    
    /// <summary>
    /// Splits a color into factor and base: for (100, 50, 0), BarValue becomes 100/255 ≈ 0.39 and
    /// TimeColor about (255, 128, 0), so GetColor gives back roughly the input. Black leaves
    /// TimeColor unchanged, avoiding a division by zero; the pin is not moved.
    /// </summary>
    internal void SetColor(Color Color)
    {
        BarValue = Math.Max(Color.R / 255f,
            Math.Max(Color.G / 255f, Color.B / 255f));

        if (BarValue > 0f)
        TimeColor = new Color(
            Color.R / (255f * BarValue),
            Color.G / (255f * BarValue),
            Color.B / (255f * BarValue));
    }

    internal void LoadContent()
    {
        Texture = GameContext.GetGame().Content.Load<Texture2D>( ResourceStrings.ResolveString( 474051095 ) );

        Colors = new Color[Texture.Width * Texture.Height];
        Texture.GetData(Colors);

        // Centers the pin on the image, scaling its atlas size by the ratio of on-screen bounds to
        // texture size on each axis.
        PinRect = new Rectangle(
            (int)(GetBounds().X + GetBounds().Width / 2f - SpriteAtlas.Pin.Width / 2f * ((float)GetBounds().Width / Texture.Width)),
            (int)(GetBounds().Y + GetBounds().Height / 2f - SpriteAtlas.Pin.Height / 2f * ((float)GetBounds().Height / Texture.Height)),
            (int)(SpriteAtlas.Pin.Width * ((float)GetBounds().Width / Texture.Width)),
            (int)(SpriteAtlas.Pin.Height * ((float)GetBounds().Height / Texture.Height)));

        // The bar sits 5 pixels below the image, as wide as it and 20 pixels tall.
        BarRect = new Rectangle(GetBounds().X, GetBounds().Y + GetBounds().Height + 5,
                                GetBounds().Width, 20);
    }
    
    internal void HandleInput()
    {
        if (InputBindings.State.IsMouseButtonDown(MouseButton.XYZ_Left))
        {
            // A drag on the image wins over the bar; it starts only with a fresh press inside the
            // bounds.
            if ((InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Left) && GetBounds().Contains(InputBindings.GetMousePosition())) || PinHeld)
            {
                Point Point = new Point(InputBindings.GetMousePosition().X - GetBounds().Left,
                                        InputBindings.GetMousePosition().Y - GetBounds().Top);

                // With bounds 200 wide over a 100-pixel texture, a mouse offset of 50 reads column
                // 25.
                int X = (int)((float)Point.X * (float)Texture.Width / GetBounds().Width);
                int Y = (int)((float)Point.Y * (float)Texture.Height / GetBounds().Height);

                if (X >= 0 && X < Texture.Width && Y >= 0 && Y < Texture.Height)
                {
                    Color Color = Colors[X + Y * Texture.Width];
                    // Transparent pixels leave color and pin unchanged, but the drag still counts
                    // as held.
                    if (Color.A > 0) {
                        TimeColor = Color;
                        PinRect = new Rectangle(GetBounds().X + Point.X - PinRect.Width / 2,
                                                GetBounds().Y + Point.Y - PinRect.Height / 2, PinRect.Width, PinRect.Height);
                    }
                }
                
                PinHeld = true;

                return;
            }
            else if( ( InputBindings.State.WasMouseButtonPressed( MouseButton.XYZ_Left ) && BarRect.Contains( InputBindings.GetMousePosition() ) ) || BarHeld )
            {
                // With the bar at X 100 and 200 wide, a mouse at X 150 gives 0.25.
                BarValue = MathHelper.Clamp( ( InputBindings.GetMousePosition().X - BarRect.X ) / (float)BarRect.Width, 0f, 1f );

                BarHeld = true;

                return;
            }
        }
        else
            PinHeld = BarHeld = false;
    }

    internal void Draw(SpriteBatch Batch)
    {
        Batch.Draw(Texture, GetBounds(), Color.White);
        Batch.Draw(SpriteHelper.secondaryTexture, PinRect, SpriteAtlas.Pin, Color.White);
        Batch.Draw(SpriteHelper.secondaryTexture, BarRect, SpriteAtlas.ColorBar, TimeColor);

        int Width = (int)(SpriteAtlas.ColorPin.Width * ((float)BarRect.Height / BarRect.Height));

        // Two markers at the BarValue position, one along the top edge and a vertically flipped
        // one along the bottom.
        Batch.Draw(SpriteHelper.secondaryTexture,
                   new Rectangle((int)(BarRect.X + BarRect.Width * BarValue - Width / 2f), BarRect.Y, Width, SpriteAtlas.ColorPin.Height),
                   SpriteAtlas.ColorPin, TimeColor);

        Batch.Draw(SpriteHelper.secondaryTexture,
                   new Rectangle((int)(BarRect.X + BarRect.Width * BarValue - Width / 2f), BarRect.Bottom - SpriteAtlas.ColorPin.Height, Width, SpriteAtlas.ColorPin.Height),
                   SpriteAtlas.ColorPin, TimeColor, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
    }
}
