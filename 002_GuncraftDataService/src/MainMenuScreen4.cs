/*
 * Menu for picking a model mode. Building the screen adds a DebugOverlay if none is open, and
 * going back removes every DebugOverlay and hides the mouse. Each mode item stores new preferences
 * whose Mode is the selected menu index, then replaces this screen with the model editor. The
 * final back item either just goes back or also opens the editor, depending on whether a mode was
 * already set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class MainMenuScreen4 : MenuScreen3
{
    internal MainMenuScreen4()
        : base(ResourceStrings2.ModelMenuTitle())
    {
        bool hasOverlay = false;
        // Check all screens to find an instance of the debug overlay
        foreach (Screen screen in GameContext.GetGame().GetScreenManager().GetScreensSnapshot())
        {
            if (screen is DebugOverlay)
            {
                hasOverlay = true;
                break;
            }
        }
        // In case the overlay wasn't found, add one for the controlling player
        if (!hasOverlay)
        {
            PlayerIndex? controllingPlayer = this.GetControllingPlayer();
            // With no controlling player, the overlay is added for PlayerIndex.One.
            GameContext.GetGame().GetScreenManager().AddScreen(new DebugOverlay(), controllingPlayer ?? PlayerIndex.One);
        }

        // All five items share one handler, which casts the selected index to ModelKind. Item
        // order must therefore follow enum order: the first item gives (ModelKind)0.
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText047(), null)).AddSelected(this.ResetStateAndExit);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ModeOption2(), null)).AddSelected(this.ResetStateAndExit);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ModeOption3(), null)).AddSelected(this.ResetStateAndExit);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ModeOption4(), null)).AddSelected(this.ResetStateAndExit);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ModeOption5(), null)).AddSelected(this.ResetStateAndExit);

        // With no mode set, the last item only goes back. Otherwise it reopens the model editor
        // through ExitToMenu.
        if (GameContext.Session.Preferences.Mode == ModelKind.None)
        {
            this.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(this.OnBackRequested);
            return;
        }
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(this.ExitToMenu);
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        // Loaded after base.LoadContent, then ApplyItemFonts passes the font on to the items.
        this.Font = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474062687));
        this.ApplyItemFonts();
    }

    internal void ResetStateAndExit(object sender, ClickEventArgs e)
    {
        // A fresh GameOptions2 replaces the previous preferences, so only Mode carries the choice
        // and all other settings return to their defaults.
        GameOptions2 preferences = new GameOptions2();
        preferences.Mode = (ModelKind)this.Menu.selectedIndex;
        GameContext.Session.Preferences = preferences;
        this.ExitToMenu(sender, e);
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        // Loops over a snapshot, so removing screens does not alter the sequence being iterated.
        foreach (Screen screen in this.GetScreenManager().GetScreensSnapshot())
        {
            if (screen is DebugOverlay)
            {
                this.GetScreenManager().RemoveScreen(screen);
            }
        }
        GameContext.HideMouse();
        base.HandleBack(playerIndex);
    }

    internal void ExitToMenu(object sender, ClickEventArgs e)
    {
        // This screen is removed before the editor is added.
        this.GetScreenManager().RemoveScreen(this);
        this.GetScreenManager().AddScreen(new ModelEditorScreen(), this.GetControllingPlayer());
    }
}
