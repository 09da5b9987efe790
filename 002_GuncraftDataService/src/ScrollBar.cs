using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Vertical scrollbar
/// </summary>
internal sealed class ScrollBar
{
    private Vector2 position;
    private ClickableRegion up;
    private ClickableRegion down;
    private float mouseY;
    private float oldPosition;
    private float offset;
    internal float DrawOffset;
    private int height = 720;
    private ClickableRegion scroll = new ClickableRegion(0, 0);
    internal bool IsDragEnabled = true;
    private float barSize = 1;

    /// <summary>
    /// Creates a scroller with the specified length at the given position.
    /// </summary>
    /// <param name="height">Scroller size</param>
    /// <param name="position">Relative position</param>
    internal ScrollBar(int height, Vector2 position)
    {
        this.height = height;
        SetPosition(position);
        up = new ClickableRegion(HudSourceRects.ButtonLarge.Width, HudSourceRects.ButtonLarge.Height);
        down = new ClickableRegion(HudSourceRects.ButtonLarge.Width, HudSourceRects.ButtonLarge.Height);
        LayoutButtons();
        scroll = new ClickableRegion((int)GetPosition().X - HudSourceRects.ButtonLarge.Width, (int)(GetPosition().Y + HudSourceRects.ButtonLarge.Height + (GetTrackHeight() - 2 * HudSourceRects.ButtonLarge.Height) * GetScrollValue()), HudSourceRects.ButtonLarge.Width, (int)(barSize * (GetTrackHeight() - 2 * HudSourceRects.ButtonLarge.Height)));
    }

    internal int GetTrackHeight()
    {
        return height;
    }

    internal Vector2 GetPosition() { return position; }

    internal void SetPosition(Vector2 pos)
    {
        position = pos;
        if (up != null)
        {
            up.SetPosition(GetPosition() - new Vector2(HudSourceRects.ButtonLarge.Width, 0));
            down.SetPosition(GetPosition() - new Vector2(HudSourceRects.ButtonLarge.Width, 0) + new Vector2(0, GetTrackHeight() - HudSourceRects.ButtonLarge.Height));
        }
    }

    internal float GetScrollValue()
    {
        return offset;
    }

    internal void SetScrollValue(float off)
    {
        offset = MathHelper.Clamp(off, 0f, 1 - barSize);
        scroll.Bounds = new Rectangle((int)GetPosition().X - HudSourceRects.ButtonLarge.Width, (int)(GetPosition().Y + HudSourceRects.ButtonLarge.Height + (GetTrackHeight() - 2 * HudSourceRects.ButtonLarge.Height) * GetScrollValue()), HudSourceRects.ButtonLarge.Width, (int)(barSize * (GetTrackHeight() - 2 * HudSourceRects.ButtonLarge.Height)));
    }

    internal float GetThumbSize()
    {
        return barSize;
    }

    internal void SetThumbSize(float barSt)
    {
        barSize = MathHelper.Clamp(barSt, 0f, 1f);
        offset = MathHelper.Clamp(offset, 0f, 1 - barSize);
        scroll.Bounds = new Rectangle((int)GetPosition().X - HudSourceRects.ButtonLarge.Width, (int)(GetPosition().Y + HudSourceRects.ButtonLarge.Height + (GetTrackHeight() - 2 * HudSourceRects.ButtonLarge.Height) * GetScrollValue()), HudSourceRects.ButtonLarge.Width, (int)(barSize * (GetTrackHeight() - 2 * HudSourceRects.ButtonLarge.Height)));
    }

    internal bool ConsumeUpClick()
    {
        if (up.Toggled)
        {
            up.Toggled = false;
            return true;
        }
        return false;
    }

    internal bool ConsumeDownClick()
    {
        if (down.Toggled)
        {
            down.Toggled = false;
            return true;
        }
        return false;
    }

    internal void Update()
    {
        up.HandleClick();
        down.HandleClick();
        if (IsDragEnabled)
        {
            bool wasPressed = scroll.Toggled;
            if (!wasPressed)
                scroll.HandleClick();
            if (scroll.Toggled)
            { //moves Scroll Bar
                if (InputBindings.State.IsMouseButtonDown(MouseButton.XYZ_Left))
                {
                    if (!wasPressed)
                    {
                        mouseY = InputBindings.GetMousePosition().Y;
                        oldPosition = GetScrollValue();
                    }
                    else
                        SetScrollValue(oldPosition + (InputBindings.GetMousePosition().Y - mouseY) / (GetTrackHeight() - HudSourceRects.ButtonLarge.Height * 2));
                }
                else //mouse released
                    scroll.Toggled = false;
            }
        }
    }

    internal void Draw(SpriteBatch sb, Color c)
    {
        //background
        SpriteHelper.DrawShadowedRect(sb, new Rectangle((int)GetPosition().X - HudSourceRects.ButtonLarge.Width, (int)(GetPosition().Y + HudSourceRects.ButtonLarge.Height + 2f + DrawOffset), HudSourceRects.ButtonLarge.Width, GetTrackHeight() - HudSourceRects.ButtonLarge.Height * 2 - 4), Color.Black, c);
        Rectangle texrect = new Rectangle(scroll.Bounds.X + 2, (int)(scroll.Bounds.Y + DrawOffset), scroll.Bounds.Width - 4, scroll.Bounds.Height);
        SpriteHelper.FillRect(sb, texrect, c);
        texrect = new Rectangle(up.Bounds.X, (int)(up.Bounds.Y + DrawOffset), up.Bounds.Width, up.Bounds.Height);
        sb.Draw(SpriteHelper.atlasTexture, texrect, HudSourceRects.ButtonLarge, c);
        texrect = new Rectangle(down.Bounds.X, (int)(down.Bounds.Y + DrawOffset), down.Bounds.Width, down.Bounds.Height);
        sb.Draw(SpriteHelper.atlasTexture, texrect, HudSourceRects.ButtonLarge, c, 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
    }

    internal void LayoutButtons()
    {
        if (up != null && down != null)
        {
            up.SetPosition(GetPosition() - new Vector2(HudSourceRects.ButtonLarge.Width, 0));
            down.SetPosition(GetPosition() - new Vector2(HudSourceRects.ButtonLarge.Width, 0) + new Vector2(0, GetTrackHeight() - HudSourceRects.ButtonLarge.Height));
        }
    }
}
