/*
 * A selectable text entry in a menu. It holds its text, font and position, keeps a multicast click
 * handler that can be changed without locking, fades a highlight value in and out, and draws the
 * text over a one-pixel black shadow. Bounds is the hit and frame rectangle; it is only current
 * after UpdateBounds runs with the same scroll offset used for drawing. Select passes the choosing
 * player's index to every subscriber.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class MenuItem {
    private string text;
    private float fade;
    internal Vector2 Position;
    internal int Offset;
    internal SpriteFont Font;
    internal bool IsVisible;
    internal int Row;
    private EventHandler<ClickEventArgs> selected;

    internal Rectangle Bounds = default(Rectangle);

    internal bool IsFocused = true;

    internal MenuItem(string text, SpriteFont font) {
        this.text = text;
        Font = font;
    }

    internal string GetText() {
        return text;
    }
    internal void SetText(string value) {
        text = value;
    }
    /// <summary>
    /// Adds a handler without a lock: Combine builds a new delegate from a snapshot, and
    /// CompareExchange stores it only if selected still holds that snapshot. If another thread
    /// changed it in between, the loop retries from the newer value, so no concurrent subscription
    /// is lost.
    /// </summary>
    internal void AddSelected(EventHandler<ClickEventArgs> handler) {
        EventHandler<ClickEventArgs> current = selected;
        EventHandler<ClickEventArgs> previous;
        do {
            previous = current;
            EventHandler<ClickEventArgs> combined =
                (EventHandler<ClickEventArgs>)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref selected, combined, previous);
        }
        while (current != previous);
    }
    /// <summary>
    /// Works like AddSelected but uses Delegate.Remove. Removing a handler that was never added
    /// leaves the list unchanged, and removing the last one sets selected to null.
    /// </summary>
    internal void RemoveSelected(EventHandler<ClickEventArgs> handler) {
        EventHandler<ClickEventArgs> current = selected;
        EventHandler<ClickEventArgs> previous;
        do {
            previous = current;
            EventHandler<ClickEventArgs> remaining =
                (EventHandler<ClickEventArgs>)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref selected, remaining, previous);
        }
        while (current != previous);
    }
    /// <summary>
    /// With no subscribers it returns before any logging, sound or invocation.
    /// </summary>
    protected internal virtual void Select(PlayerIndex playerIndex) {
        if (selected == null)
            return;
        if (!GameSession.IsSoundEnabled && !GameSession.GetIsFullscreen()) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474068580) + GameSession.ClickSound.IsDisposed);
            GameSession.ClickSound.Play();
        }
        selected.Invoke(this, new ClickEventArgs(playerIndex));
    }

    internal virtual void OnActivate() { }
    internal virtual void UpdateFade(MenuScreen3 screen, bool isSelected,
        GameTime gameTime) {
        // The fade moves 4 units per second and is clamped to 0..1, so a full change takes a
        // quarter second; at 60 fps each frame moves it by about 0.067.
        var amountPerSecond = (float)gameTime.ElapsedGameTime.TotalSeconds * 4f;
        if (isSelected)
            fade = Math.Min(fade + amountPerSecond, 1f);
        else
            fade = Math.Max(fade - amountPerSecond, 0f);
    }
    internal virtual void Draw2(bool isSelected, GameTime gameTime,
        float scrollOffset, bool isEnabled) {
        ScreenManager screenManager = GameContext.GetGame().GetScreenManager();
        SpriteBatch spriteBatch = screenManager.GetSpriteBatch();
        // The shadow goes one pixel right and down and is drawn first, so the white text drawn
        // after it at the unshifted spot lies on top. The scroll offset is subtracted, so items
        // move up as the list scrolls.
        var vector = new Vector2(Position.X + Offset + 1, Position.Y - scrollOffset + 1);
        spriteBatch.DrawString(Font, text, new Vector2(vector.X, vector.Y),
            GetTextColor(true));
        spriteBatch.DrawString(Font, text, new Vector2(vector.X - 1, vector.Y - 1), GetTextColor(false));
    }

    internal virtual void DrawBackground(bool isSelected, float scrollOffset)
    {
        var spriteBatch = GameContext.GetGame().GetScreenManager().GetSpriteBatch();
        SpriteHelper.DrawSelectionFrame(spriteBatch, Bounds, isSelected, IsFocused);
    }

    internal virtual void UpdateBounds(float scrollOffset) {
        // Half the padding moves X left and cancels the 3-pixel Y shift, and the width is the
        // measured text plus the padding. For example, origin (100, 200), text 80 wide and
        // LineSpacing 24 give Rectangle(97, 200, 86, 24).
        int padding = 6;
        Vector2 origin = new Vector2(Position.X + Offset, Position.Y - scrollOffset);
        Bounds = new Rectangle((int)origin.X - padding / 2, (int)origin.Y + padding / 2 - 3,
            (int)Font.MeasureString(text).X + padding, GetHeight());
    }
    protected Color GetTextColor(bool isShadow) {
        return isShadow ? Color.Black : Color.White;
    }
    internal virtual int GetHeight() {
        // Items may be built with a null font until a screen assigns one, so their height counts
        // as 0 until then.
        if (Font == null)
            return 0;
        return Font.LineSpacing;
    }
    /// <summary>
    /// Unlike GetHeight, this method needs Font to be set.
    /// </summary>
    internal virtual int GetTextWidth() {
        return (int)Font.MeasureString(GetText()).X;
    }
}
