/*
 * Shows a message panel with two items, an accept item and a cancel item. Accept raises the
 * triggered event and cancel raises the released event, and then either one closes the screen.
 * Callers subscribe through the Add and Remove methods. Both events report PlayerIndex.One,
 * whichever player chose the item.
 */
using System;
using Microsoft.Xna.Framework;

internal sealed class EventBridge : MessagePanel
{
    private string acceptText;
    private string cancelText;

    private event EventHandler<ClickEventArgs> triggered;
    private event EventHandler<ClickEventArgs> released;

    internal EventBridge(string message, string acceptText, string cancelText)
        : base(message)
    {
        this.acceptText = acceptText;
        this.cancelText = cancelText;
        // Subscribers run before ExitScreen, so the panel is still open while they handle the
        // choice.
        AddItem(this.acceptText, (sender, e) =>
        {
            if (triggered != null)
                triggered(this, new ClickEventArgs(PlayerIndex.One));
            ExitScreen();
        });
        AddItem(this.cancelText, new EventHandler<ClickEventArgs>(OnCancelSelected));
    }

    internal void AddTriggered(EventHandler<ClickEventArgs> handler)
    {
        triggered += handler;
    }

    internal void RemoveTriggered(EventHandler<ClickEventArgs> handler)
    {
        triggered -= handler;
    }

    internal void AddReleased(EventHandler<ClickEventArgs> handler)
    {
        released += handler;
    }

    internal void RemoveReleased(EventHandler<ClickEventArgs> handler)
    {
        released -= handler;
    }

    internal override void LoadContent()
    {
        base.LoadContent();
    }

    /// <summary>
    /// This is the cancel item's handler. It mirrors the accept lambda but raises released instead
    /// of triggered.
    /// </summary>
    private void OnCancelSelected(object sender, ClickEventArgs e)
    {
        if (released != null)
            released(this, new ClickEventArgs(PlayerIndex.One));
        ExitScreen();
    }
}
