/*
 * Tracks a pixel rectangle and a toggle flag that flips when the left mouse button is down while
 * the pointer is inside it. SetPosition truncates float coordinates to whole pixels, and the size
 * is fixed at construction.
 */
using Microsoft.Xna.Framework;

internal sealed class ClickableRegion
{
    internal Rectangle Bounds;
    internal bool Toggled;

    internal ClickableRegion(int width, int height)
    {
        this.Bounds = new Rectangle(0, 0, width, height);
    }

    internal ClickableRegion(int x, int y, int width, int height)
    {
        this.Bounds = new Rectangle(x, y, width, height);
    }

    internal Vector2 GetPosition()
    {
        return new Vector2((float) this.Bounds.X, (float) this.Bounds.Y);
    }

    internal int GetWidth()
    {
        return this.Bounds.Width;
    }

    internal int GetHeight()
    {
        return this.Bounds.Height;
    }

    internal void SetPosition(Vector2 position)
    {
        this.Bounds.X = (int) position.X;
        this.Bounds.Y = (int) position.Y;
    }

    internal void HandleClick()
    {
        // Flips once per call while the button is down over the region, so two calls during one
        // held press return the flag to where it started.
        if (InputBindings.IsMouseLeftDown() && this.MouseHovering(this.Bounds, new Vector2((float) InputBindings.GetMousePosition().X, (float) InputBindings.GetMousePosition().Y)))
        {
            this.Toggled = !this.Toggled;
        }
    }

    private bool MouseHovering(Rectangle rect, Vector2 mousePos)
    {
        // Edges count as inside, Right and Bottom included: with X 10 and Width 20, a pointer at X
        // 30 is hovering.
        if ((((mousePos.X >= rect.Left) && (mousePos.X <= rect.Right)) && (mousePos.Y >= rect.Top)) && (mousePos.Y <= rect.Bottom))
        {
            return true;
        }
        return false;
    }

    internal bool IsHovered()
    {
        return this.MouseHovering(this.Bounds, new Vector2((float) InputBindings.GetMousePosition().X, (float) InputBindings.GetMousePosition().Y));
    }
}
