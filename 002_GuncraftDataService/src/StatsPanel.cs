/*
 * A menu screen with two entries. The first calls the supplied cancel handler and then goes back;
 * the second only goes back. LoadContent wraps a resource text to fit left of the menu, and Draw3
 * draws that text below a red centered heading.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

internal sealed class StatsPanel : MenuScreen3
{
    internal StatsPanel(System.EventHandler<ClickEventArgs> onCancel)
        : base(ResourceStrings2.cce())
    {
        this.onCancel = onCancel;
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText003(), null)).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            // The caller's handler runs before the screen goes back.
            this.onCancel(sender, e);
            this.OnBackRequested(sender, e);
        });
        this.Menu.AddItem(new MenuItem(ResourceStrings2.csv(), null)).AddSelected(new System.EventHandler<ClickEventArgs>(this.OnBackRequested));
        // The menu list moves 200 pixels right. LoadContent later uses this shifted X, minus 95,
        // as the wrap width.
        Microsoft.Xna.Framework.Vector2 vector = new Microsoft.Xna.Framework.Vector2(this.Menu.ListPosition.X + 200f, this.Menu.ListPosition.Y);
        this.Menu.ListPosition = vector;
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        // The wrapped lines are joined with a resource separator into one string, drawn at x 40.
        this.message = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.HighlightFont, ResourceStrings2.bva(), (this.Menu.ListPosition.X - 95f)).ToArray());
    }

    internal override void Draw3(Microsoft.Xna.Framework.GameTime gameTime)
    {
        base.Draw3(gameTime);
        // Uses its own Begin/End pair after the base draw, so the heading and text are drawn after
        // the base screen content.
        this.GetScreenManager().GetSpriteBatch().Begin();
        SpriteHelper.DrawCenteredString(this.GetScreenManager().GetSpriteBatch(), this.HighlightFont, ResourceStrings2.cse(), new Microsoft.Xna.Framework.Vector2(this.Position.X, this.Position.Y + 55f), Microsoft.Xna.Framework.Color.Red, null);
        this.GetScreenManager().GetSpriteBatch().DrawString(this.HighlightFont, this.message, new Microsoft.Xna.Framework.Vector2(40f, this.Position.Y + 70f), Microsoft.Xna.Framework.Color.White);
        this.GetScreenManager().GetSpriteBatch().End();
    }

    private readonly System.EventHandler<ClickEventArgs> onCancel;
    private string message;

}
