/*
 * Popup menu with a single back entry, drawn over a black panel framed in lime. It appears and
 * disappears instantly, and while ShowHelp is set any selection also runs HandleBack.
 */
using System;
using SkinnedAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

internal sealed class SurvivalLobbyScreen : MenuScreen3
{
    internal bool ShowHelp = true;

    internal SurvivalLobbyScreen() : base(string.Empty)
    {
        this.SetPopup(true);
        this.Menu.ListPosition.X = 640f;
        TimeSpan timeSpan = TimeSpan.Zero;
        // Zero transition times make the popup appear and vanish without any fade.
        this.SetTransitionOnTime(timeSpan);
        this.SetTransitionOffTime(timeSpan);
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        this.UseAltFont = true;
        this.ApplyItemFonts();
    }

    internal void BindHandlers()
    {
        MenuItem menuItem;
        menuItem = new MenuItem(ResourceStrings2.ResourceText057(), this.HighlightFont);
        menuItem.IsFocused = false;
        // The item starts unfocused, and selecting it runs OnBackRequested.
        this.Menu.AddItem(menuItem).AddSelected(new EventHandler<ClickEventArgs>(this.OnBackRequested));
    }

    internal override void OnItemSelected(int inputIndex, PlayerIndex playerIndex)
    {
        base.OnItemSelected(inputIndex, playerIndex);
        if (this.ShowHelp)
        {
            this.HandleBack(playerIndex);
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        spriteBatch.Begin();
        // The panel is sized from the menu: the widest item plus 40, and the summed item heights
        // plus the gaps between items plus 40. For example, three items with spacing 10 add 20 for
        // the gaps. The lime frame is 4 px larger on each side, and both are drawn before
        // base.Draw3 so the items appear on top.
        SpriteHelper.FillRect(spriteBatch, new Rectangle((int)this.Menu.ListPosition.X - 20, (int)this.Menu.ListPosition.Y - 20, (int)this.Menu.GetMaxItemExtent() + 40, this.Menu.GetTotalExtent() + this.ItemSpacing * (this.Menu.Items.Count - 1) + 40), Color.Black);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle((int)this.Menu.ListPosition.X - 24, (int)this.Menu.ListPosition.Y - 24, (int)this.Menu.GetMaxItemExtent() + 48, this.Menu.GetTotalExtent() + this.ItemSpacing * (this.Menu.Items.Count - 1) + 48), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        spriteBatch.End();
        base.Draw3(gameTime);
    }

    internal void CenterEntries()
    {
        // Centres the list on a 1280-wide screen: a menu 400 wide gets X = 440.
        this.Menu.ListPosition.X = (1280f - this.Menu.GetMaxItemExtent()) / 2f;
        foreach (MenuItem _item in this.Menu.Items)
        {
            _item.IsFocused = false;
        }
    }

    /// <summary>
    /// Left empty so this popup draws no connectors.
    /// </summary>
    internal override void DrawConnectors(SpriteBatch spriteBatch)
    {
    }
}
