/*
 * A menu row that wraps one QueuedEvent and draws its fields in fixed pixel columns. The fields
 * are the name cut to 300 px, lock and enabled markers, count over capacity, scaled latency,
 * detail and category label. SetItem swaps the event and updates the row text to match it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class DetailEntry : MenuItem
{
    QueuedEvent entry;

    internal DetailEntry(QueuedEvent item, SpriteFont font) : base(item.Name, font) => entry = item;

    internal QueuedEvent GetItem() => entry;

    /// <summary>
    /// Replacing the entry also resets the base text, so the menu label and the drawn name stay in
    /// sync.
    /// </summary>
    internal void SetItem(QueuedEvent item)
    {
        entry = item;
        SetText(entry.Name);
    }

    internal override void Draw2(bool selected, GameTime gameTime, float scrollOffset, bool focused)
    {
        float y    = Position.Y - scrollOffset + 1f;
        SpriteBatch   spriteBatch = GameContext.GetGame().GetScreenManager().GetSpriteBatch();
        string        visibleName = string.Empty;
        int           length;
        // Grows the prefix one character at a time until it measures wider than 300 px, then keeps
        // one character less. For example, if the 10-character prefix is 305 px wide, the
        // 9-character one is drawn. If the whole name fits, the loop ends with the full name.
        for (length = 0; length <= entry.Name.Length; length++)
        {
            visibleName = entry.Name.Substring(0, length);
            if (Font.MeasureString(visibleName).X > 300f)
            {
                visibleName = entry.Name.Substring(0, length - 1);
                break;
            }
        }
        spriteBatch.DrawString(Font, visibleName, new Vector2(110f, y), Color.White);
        if (entry.IsLocked)
        {
            spriteBatch.DrawString(Font, ResourceStrings.ResolveString(474053980), new Vector2(45f, y), Color.White);
        }
        if (entry.IsEnabled)
        {
            spriteBatch.DrawString(Font, ResourceStrings.ResolveString(474053988), new Vector2(430f, y), Color.White);
        }
        else
        {
            spriteBatch.DrawString(Font, ResourceStrings.ResolveString(474068562), new Vector2(430f, y), Color.White);
        }
        // Count and capacity are each formatted with the same table format string and joined by a
        // separator string.
        string counts = entry.Count.ToString(ResourceStrings.ResolveString(474053998)) + ResourceStrings.ResolveString(474075178) + entry.Capacity.ToString(ResourceStrings.ResolveString(474053998));

        spriteBatch.DrawString(Font, counts, new Vector2(560f, y), Color.White);
        // Scaled by 1000 before formatting, so a Latency of 0.025 prints as 25.
        float latency = entry.Latency * 1000f;

        spriteBatch.DrawString(Font, latency.ToString(ResourceStrings.ResolveString(474050683)) + ResourceStrings.ResolveString(474050574), new Vector2(670f, y), Color.White);
        spriteBatch.DrawString(Font, entry.Detail, new Vector2(785f, y), Color.White);
        // The category enum value is used directly as an index into Labels.
        spriteBatch.DrawString(Font, CategoryLabels.Labels[(int)entry.Category], new Vector2(985f, y), Color.White);
    }

    internal override void UpdateBounds(float scrollOffset)
    {
        base.UpdateBounds(scrollOffset);
        // Widened after the base update so the row's bounds reach across all columns, the last of
        // which starts at x = 985.
        Bounds.Width = 1200;
    }
}
