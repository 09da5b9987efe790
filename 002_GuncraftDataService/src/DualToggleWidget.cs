/*
 * Two small checkboxes that exclude each other, drawn beside a menu item: checking one clears the
 * other, yet both may be unchecked. OnActivate must create the click regions before UpdateFade,
 * Draw2 or UpdateBounds use them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class DualToggleWidget : MenuItem
{
    internal AssetBase parentScreen;
    private ClickableRegion leftToggle;
    private ClickableRegion rightToggle;
    internal bool leftChecked;
    internal bool rightChecked;

    internal DualToggleWidget(AssetBase n, SpriteFont f)
        : base(n.Name, f)
    {
        parentScreen = n;
    }

    internal override void OnActivate()
    {
        base.OnActivate();
        leftToggle = new ClickableRegion(8, 8);
        rightToggle = new ClickableRegion(8, 8);
    }

    internal override void UpdateFade(MenuScreen3 screen, bool pressed, Microsoft.Xna.Framework.GameTime gameTime)
    {
        base.UpdateFade(screen, pressed, gameTime);
        // The right toggle is handled last, so if both are clicked in one update the right one
        // ends up checked.
        leftToggle.HandleClick();
        if (leftToggle.Toggled)
        {
            leftToggle.Toggled = false;
            leftChecked = !leftChecked;
            rightChecked = false;
        }
        rightToggle.HandleClick();
        if (rightToggle.Toggled)
        {
            rightToggle.Toggled = false;
            rightChecked = !rightChecked;
            leftChecked = false;
        }
    }

    internal override void Draw2(bool selected, Microsoft.Xna.Framework.GameTime gameTime, float mX, bool pressed)
    {
        base.Draw2(selected, gameTime, mX, pressed);

        // The frame reaches 4 pixels beyond the region on each side, which makes it 8 pixels wider
        // and taller. It is filled only while the box is checked.
        SpriteHelper.DrawNineSlice(GameContext.GetGame().GetScreenManager().GetSpriteBatch(), SpriteHelper.atlasTexture, new Rectangle(leftToggle.Bounds.X - 4, leftToggle.Bounds.Y - 4, leftToggle.Bounds.Width + 8, leftToggle.Bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        if (leftChecked)
        {
            GameContext.GetGame().GetScreenManager().GetSpriteBatch().Draw(SpriteHelper.atlasTexture, leftToggle.Bounds, HudSourceRects.ButtonCellFocus, Color.Lime);
        }
        SpriteHelper.DrawNineSlice(GameContext.GetGame().GetScreenManager().GetSpriteBatch(), SpriteHelper.atlasTexture, new Rectangle(rightToggle.Bounds.X - 4, rightToggle.Bounds.Y - 4, rightToggle.Bounds.Width + 8, rightToggle.Bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        if (rightChecked)
        {
            GameContext.GetGame().GetScreenManager().GetSpriteBatch().Draw(SpriteHelper.atlasTexture, rightToggle.Bounds, HudSourceRects.ButtonCellFocus, Color.Lime);
        }
    }

    /// <summary>
    /// Updates the GUIElement's position!
    /// </summary>
    internal override void UpdateBounds(float scrollY)
    {
        base.UpdateBounds(scrollY);
        // The toggles sit 64 units apart and 6 below the item's top. The width then grows to reach
        // the right toggle's edge.
        leftToggle.SetPosition(new Vector2((float)Row, Position.Y + 6f));
        rightToggle.SetPosition(new Vector2((float)(Row + 64), Position.Y + 6f));
        Bounds.Width = (int)(rightToggle.Bounds.Right - Position.X);
    }
}
