/*
 * A dropdown control. A header region opens and closes it, and one clickable region per option is
 * stacked 32 px apart below or above the header. Update must run each frame before
 * GetClickedIndex. Update handles header toggles, hover, wraparound keyboard highlight moves and
 * the confirm and cancel buttons, and marks a region as toggled. GetClickedIndex then takes that
 * mark, stores the chosen text in SelectedValue and collapses the list. Draw also moves the
 * header's hit region to the current bounds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class DropdownMenu
{
    string[]                options;
    /// <summary>
    /// Parallel to options; SetOptions rebuilds it with the same length.
    /// </summary>
    ClickableRegion[]                    optionRegions;
    /// <summary>
    /// Text shown in the header while the list is collapsed.
    /// </summary>
    internal string SelectedValue            = string.Empty;
    bool                    collapsed            = true;
    /// <summary>
    /// Chooses the sign of the 32 px option spacing.
    /// </summary>
    bool                    opensDown;
    Rectangle               bounds;
    readonly ClickableRegion             header;
    /// <summary>
    /// Index of the option drawn with the highlight strip; moved by hover and by the menu and pause
    /// chords.
    /// </summary>
    int                     highlightedIndex;

    internal DropdownMenu(string[] items, string selected, Rectangle area, bool downward)
    {
        SelectedValue = selected;
        bounds = area;
        opensDown = downward;
        // bounds and opensDown must be set first, because SetOptions reads both to place the
        // regions.
        SetOptions(items);
        header = new ClickableRegion(bounds.Width, bounds.Height);
    }

    internal                             Rectangle                                          GetBounds      () => bounds;
    internal                             Vector2                                 GetPosition      () => new Vector2(bounds.X, bounds.Y);
    internal                             int                                         GetWidth      () => bounds.Width;
    internal                             int                                         GetHeight      () => bounds.Height;
    internal                             bool                                   IsCollapsed      () => collapsed;
    internal void SetOptions(string[] items)
    {
        options = items;
        optionRegions = new ClickableRegion[options.Length];
        // With Top = 100, a downward list places options at 132, 164, and so on, while an upward
        // list places them at 68, 36, and so on.
        var step = opensDown ? 32 : -32;
        for (var index = 0; index < items.Length; index++)
        {
            // Option width is Width - Height, leaving out the square arrow box on the right of the
            // header.
            var region = new ClickableRegion(bounds.Width - bounds.Height, bounds.Height);
            region.SetPosition(new Vector2(bounds.Left + 5, bounds.Top + step * (index + 1)));
            optionRegions[index] = region;
        }
        // This only caps the index at options.Length; Update's wraparound later turns a value
        // equal to Length into 0.
        highlightedIndex = Math.Min(highlightedIndex, options.Length);
    }

    /// <summary>
    /// Recomputes the same positions as SetOptions, for use after the bounds move.
    /// </summary>
    internal void LayoutItems()
    {
        var index = 0;
        var step = opensDown ? 32 : -32;
        foreach (var region in optionRegions)
        {
            region.SetPosition(new Vector2(bounds.Left + 5, bounds.Top + step * (index + 1)));
            index++;
        }
    }

    /// <summary>
    /// Only X and Y change; the size stays, so the options are just shifted.
    /// </summary>
    internal void SetPosition(Vector2 position)
    {
        bounds.X = (int)position.X;
        bounds.Y = (int)position.Y;
        LayoutItems();
    }

    internal void Update()
    {
        // The header region's Toggled flag is the signal for an open or close request.
        header.HandleClick();
        if (header.Toggled)
        {
            if (collapsed)
            {
                collapsed = !collapsed;
            }
            else
            {
                collapsed = !collapsed;
                // On closing, hover is refreshed once more, so each option region still gets its
                // HandleClick call this frame.
                UpdateHover();
            }
            // Clearing the flag makes one header toggle flip the state only once; the early return
            // skips option input on that frame.
            header.Toggled = !header.Toggled;
            return;
        }
        if (!collapsed)
        {
            UpdateHover();
            // Any left press collapses the list. GetClickedIndex does not check collapsed, so a
            // region marked this frame is still reported afterwards.
            if (InputBindings.IsMouseLeftDown())
            {
                collapsed = true;
            }
            if (InputBindings.IsMenuChordHeld())
            {
                // The direction is swapped by layout so that the menu chord always moves the
                // highlight upward on screen: index 0 is at the top of a downward list but at the
                // bottom of an upward one.
                highlightedIndex = (opensDown ? highlightedIndex - 1 : highlightedIndex + 1);
            }
            if (InputBindings.IsPauseChordHeld())
            {
                highlightedIndex = (opensDown ? (highlightedIndex + 1) : (highlightedIndex - 1));
            }
            // Wraps around: with three options, -1 becomes 2 and 3 becomes 0.
            if (highlightedIndex < 0)
            {
                highlightedIndex = options.Length - 1;
            }
            else if (highlightedIndex >= options.Length)
            {
                highlightedIndex = 0;
            }
            if (InputBindings.IsButton4096Held())
            {
                // The button marks the highlighted option as if it were clicked, so
                // GetClickedIndex reports it.
                optionRegions[highlightedIndex].Toggled = true;
            }
            if (InputBindings.IsButton8192Held())
            {
                Close();
            }
        }
    }

    private void UpdateHover()
    {
        // When option regions overlap, the last hovered index wins.
        for (int index = 0; index < optionRegions.Length; index++)
        {
            optionRegions[index].HandleClick();
            if (optionRegions[index].IsHovered())
            {
                highlightedIndex = index;
            }
        }
    }

    /// <summary>
    /// Returns the first toggled option at most once, because the flag is cleared. It also commits
    /// its text to SelectedValue and closes the list. Returns null when nothing was toggled.
    /// </summary>
    internal int? GetClickedIndex()
    {
        for (int index = 0; index < optionRegions.Length; index++)
        {
            if (optionRegions[index].Toggled)
            {
                optionRegions[index].Toggled = !optionRegions[index].Toggled;
                collapsed = true;
                SelectedValue = options[index];
                return new int?(index);
            }
        }
        return null;
    }

    internal void Draw(SpriteBatch spriteBatch, SpriteFont font, Color frameColor, Color fillColor, Color textColor)
    {
        // Draws the outer frame, the inner fill, and a square arrow box of side Height - 8 at the
        // right edge. The arrow inside is built from stacked rectangles.
        SpriteHelper.FillRect(spriteBatch, bounds, frameColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Left + 4, bounds.Top + 4, bounds.Width - bounds.Height - 8, bounds.Height - 8), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height - 8 + 4), bounds.Top + 4, bounds.Height - 8, bounds.Height - 8), frameColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height - 8 + 4), bounds.Bottom - 6, bounds.Height - 8, 2), Color.Black * 0.5f);
        // The header hit region is repositioned on every draw, so a move only affects clicks after
        // the next Draw.
        header.SetPosition(new Vector2(bounds.Left, bounds.Top + 4));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height / 2 + 6), bounds.Top + bounds.Height / 2 - 5, 12, 5), Color.White * 0.5f);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height / 2 + 4), bounds.Top + bounds.Height / 2 - 2, 8, 4), Color.White * 0.5f);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height / 2 + 2), bounds.Top + bounds.Height / 2, 4, 4), Color.White * 0.5f);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height / 2 + 5), bounds.Top + bounds.Height / 2 - 4, 10, 2), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height / 2 + 3), bounds.Top + bounds.Height / 2 - 2, 6, 2), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Right - (bounds.Height / 2 + 1), bounds.Top + bounds.Height / 2, 2, 2), Color.Black);
        if (collapsed)
        {
            spriteBatch.DrawString(font, SelectedValue, new Vector2(bounds.Left + 8, bounds.Center.Y - font.MeasureString(SelectedValue).Y / 2f), textColor);
            return;
        }
        int step;
        if (opensDown)
        {
            // The panel is 4 + 32 px per option; for example, three options give 100 px. Downward
            // it starts at Top + 28; upward it ends at Top.
            SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(bounds.Left + 4, bounds.Top + 28, bounds.Width - bounds.Height - 8, 4 + 32 * options.Length), fillColor, frameColor);
            step = 32;
        }
        else
        {
            SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(bounds.Left + 4, bounds.Top - (4 + 32 * options.Length), bounds.Width - bounds.Height - 8, 4 + 32 * options.Length), fillColor, frameColor);
            step = -32;
        }
        for (var index = 0; index < options.Length; index++)
        {
            spriteBatch.DrawString(font, options[index], new Vector2(bounds.Left + 15, bounds.Top + step * (index + 1)), textColor);
            if (index == highlightedIndex)
            {
                // The highlight strip uses the same offset as the option's clickable region.
                SpriteHelper.FillRect(spriteBatch, new Rectangle(bounds.Left + 5, bounds.Top + step * (index + 1), bounds.Width - bounds.Height - 8, bounds.Height - 4), frameColor * 0.5f);
            }
        }
    }

    internal void Close() { collapsed = true;   UpdateHover(); }
    /// <summary>
    /// Opens only from the collapsed state; the next Update sees the toggled header and expands the
    /// list.
    /// </summary>
    internal void PressHeader() { if (collapsed) { header.Toggled = true; } }
}
