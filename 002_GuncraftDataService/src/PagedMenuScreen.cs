/*
 * Shows key bindings on three pages, sorted by each binding's action into shoot, build and menu.
 * Each page also carries items to switch to the other two pages, reset the bindings and go back.
 * Choosing a switch item sets nextState and sets transitionAmount to 1. Update then lowers
 * transitionAmount over the transition time while LayoutItems and Draw3 slide the old and new
 * pages across. Once it reaches 0, the new page becomes Menu and the title is redone. Selection is
 * ignored during a slide, and input is held back while a binding item waits for a key.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/* 
 * Key binding screen split into a shoot, a build and a menu page, sliding between them. 
 */
internal sealed class PagedMenuScreen : MenuScreen3
{
    private EventIds currentState;
    internal ItemList shootPage;
    internal ItemList buildPage;
    internal ItemList menuPage;
    private EventIds nextState;
    private float transitionAmount;

    internal PagedMenuScreen(EventIds setScreenState)
        : base(string.Format(ResourceStrings2.TitleFormat(), setScreenState.ToString()))
    {
        // Both states start equal, so no slide runs until a switch item changes nextState.
        this.currentState = setScreenState;
        this.nextState = setScreenState;

        buildPage = new ItemList(this);
        menuPage = new ItemList(this);

        ItemList shootPage = new ItemList(this);

        this.shootPage =  shootPage;
        // Each page shows 13 items at once.
        this.buildPage.VisibleCount = menuPage.VisibleCount = shootPage.VisibleCount = 13;

        // CreateBlocks needs all three pages built first, since it clears and fills them.
        CreateBlocks();
        this.ItemSpacing = 12;
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        UpdateTitle();
        this.buildPage.ResetItems();
        this.menuPage.ResetItems();
        this.shootPage.ResetItems();
        ApplyItemFonts();

        // Any state other than shoot or build opens the menu page.
        this.Menu = (currentState == EventIds.XYZ_Shoot) ? this.shootPage : (currentState == EventIds.XYZ_Build ? this.buildPage : this.menuPage);
    }

    void CreateBlocks()
    {
        UpdateTitle();
        this.shootPage.Items.Clear();
        this.buildPage.Items.Clear();
        this.menuPage.Items.Clear();

        // add one item per key binding, on the page its binding belongs to
        for (int i = 0; i < 60; i++)
        {
            // Each index from 0 to 59 is cast to InputContext and also used to look up
            // InputBindings.Bindings, so the two must line up index by index.
            KeyBindingMenuItem item = new KeyBindingMenuItem((InputContext)i, this.Font);
            // Inputs 42 and 43 get no item on any page.
            if (i == 42 || i == 43)
                continue;
            if (i == 49)
                item.keyPrefix = ResourceStrings.ResolveString(474050404);
            else if (i == 59)
                item.keyPrefix = ResourceStrings.ResolveString(474050408);
            // Bindings whose action is neither shoot nor build land on the menu page.
            switch (InputBindings.Bindings[i].Action)
            {
                case EventIds.XYZ_Shoot: this.shootPage.AddItem(item); break;
                case EventIds.XYZ_Build: this.buildPage.AddItem(item); break;
                default: this.menuPage.AddItem(item); break;
            }
        }

        // add the page switching, reset and back items to each page
        MenuItem shootItem = new MenuItem(CategoryLabels.Labels[0], Font);
        // The shoot switch uses an inline handler; the build and menu switches below use
        // Item_HandleLeft and Item_HandleRight, which do the same for their own pages.
        shootItem.AddSelected(new EventHandler<ClickEventArgs>(delegate
        {
            this.nextState = EventIds.XYZ_Shoot;
            this.transitionAmount = 1f;
        }));
        MenuItem buildItem = new MenuItem(CategoryLabels.Labels[1], Font);
        buildItem.AddSelected(new EventHandler<ClickEventArgs>(Item_HandleLeft));
        MenuItem menuItem = new MenuItem(CategoryLabels.Labels[2], Font);
        menuItem.AddSelected(new EventHandler<ClickEventArgs>(Item_HandleRight));

        // Reset and restore run the same handler.
        MenuItem resetItem = new MenuItem(ResourceStrings2.ResetDefaultsText(), Font);
        resetItem.AddSelected(new EventHandler<ClickEventArgs>(OnRefreshRequested));
        MenuItem restoreItem = new MenuItem(ResourceStrings2.RestoreDefaultsText(), Font);
        restoreItem.AddSelected(new EventHandler<ClickEventArgs>(OnRefreshRequested));
        MenuItem backItem = new MenuItem(ResourceStrings2.ResourceText057(), Font);
        backItem.AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));

        // Each switch item is shared by the two pages other than its own, and reset, restore and
        // back are shared by all three, so every page ends with five trailing items.
        this.shootPage.AddItem(buildItem);
        this.shootPage.AddItem(menuItem);
        this.shootPage.AddItem(resetItem);
        this.shootPage.AddItem(restoreItem);
        this.shootPage.AddItem(backItem);
        this.buildPage.AddItem(shootItem);
        this.buildPage.AddItem(menuItem);
        this.buildPage.AddItem(resetItem);
        this.buildPage.AddItem(restoreItem);
        this.buildPage.AddItem(backItem);
        this.menuPage.AddItem(shootItem);
        this.menuPage.AddItem(buildItem);
        this.menuPage.AddItem(resetItem);
        this.menuPage.AddItem(restoreItem);
        this.menuPage.AddItem(backItem);
    }

    internal void OnRefreshRequested(object sender, ClickEventArgs e)
    {
        // Bindings are reset first so that CreateBlocks rebuilds every item from the default
        // bindings.
        InputBindings.InitBindings();
        CreateBlocks();
    }

    /* Update the title bar with the name of the current page. */
    private void UpdateTitle()
    {
        string[] sliced;
        // Nothing happens until a title font exists; the label is picked by the numeric value of
        // currentState and wrapped to a width 40 less than the list's X position.
        if (this.TitleFont != null)
        {
            sliced = GameSession.WrapText(this.TitleFont, CategoryLabels.Labels[(int)this.currentState], this.Menu.ListPosition.X - 40f).ToArray();
            this.Text = string.Join(ResourceStrings.ResolveString(474074340), sliced);
        }
    }

    internal override void ApplyItemFonts()
    {
        // Every item on all three pages gets the highlight font when UseAltFont is set, otherwise
        // the normal font.
        foreach (MenuItem item in this.buildPage.Items)
            item.Font = UseAltFont ? HighlightFont : Font;
        foreach (MenuItem item in this.shootPage.Items)
            item.Font = UseAltFont ? HighlightFont : Font;
        foreach (MenuItem item in this.menuPage.Items)
            item.Font = UseAltFont ? HighlightFont : Font;
    }

    #region Screen state control methods

    private void Item_HandleLeft(object sender, ClickEventArgs e)
    {
        this.nextState = EventIds.XYZ_Build;
        this.transitionAmount = 1f;
    }

    private void Item_HandleRight(object sender, ClickEventArgs e)
    {
        this.nextState = EventIds.XYZ_Menu;
        this.transitionAmount = 1f;
    }

    /*
     * Lay out the current page, or both pages while sliding between them. 
     */
    protected override void LayoutItems(ItemList screen)
    {
        // With no slide running, the given list is laid out as usual; during a slide the passed
        // list is not used and both pages are chosen from the two states.
        if (currentState == this.nextState)
        {
            base.LayoutItems(screen);
        }
        else
        {
            float oldOffset = this.ScrollOffset;
            // As transitionAmount falls from 1 to 0, the outgoing page moves from offset 0 to 720
            // and the incoming one from -720 to 0; at 0.25 they sit at 540 and -180.
            this.ScrollOffset = (1f - transitionAmount) * 720f;
            base.LayoutItems(currentState == EventIds.XYZ_Shoot ? this.shootPage : currentState == EventIds.XYZ_Build ? this.buildPage : this.menuPage);

            ScrollOffset = -transitionAmount * 720f;
            base.LayoutItems(nextState == EventIds.XYZ_Shoot ? this.shootPage : nextState == EventIds.XYZ_Build ? this.buildPage : this.menuPage);
            
            // The saved offset is put back so the temporary offsets do not carry into later
            // layout.
            ScrollOffset = oldOffset;
        }
    }

    internal override void HandleInput(InputSnapshot input)
    {
        // a binding item that waits for a key gets the input instead of the menu
        if (this.Menu.Items[this.Menu.selectedIndex] is KeyBindingMenuItem
            && ((KeyBindingMenuItem)this.Menu.Items[this.Menu.selectedIndex]).isWaitingForInput)
        {
            // Returning here keeps menu navigation from acting on the key press meant for the
            // binding.
            return;
        }
        base.HandleInput(input);
    }

    internal override void OnItemSelected(int controllingPlayer, PlayerIndex playerIndex)
    {
        // only allow any player input when the transition value is 0
        if (this.transitionAmount == 0f)
        {
            // transitionAmount starts at 0 and is set back to exactly 0 when a slide ends, so
            // selection works again only after the swap.
            base.OnItemSelected(controllingPlayer, playerIndex);
        }
    }
    #endregion

    #region Screen update and draw overrides

    /* Update the transition between pages, and swap to the new page once it ends. */
    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        if (this.currentState != this.nextState)
        {
            // The step is the frame time over the transition-on time; with a 0.5 second transition
            // and 1/60 second frames it drops by about 0.033 a frame, so a slide takes about 30
            // frames.
            this.transitionAmount -= (float)(gameTime.ElapsedGameTime.TotalSeconds / GetTransitionOnTime().TotalSeconds);

            // if we've reached the end of the transition, swap around the screen states.
            if (this.transitionAmount <= 0f)
            {
                // Any overshoot below 0 is dropped, and the new page becomes Menu with its zoom
                // reset and the title redrawn.
                this.currentState = this.nextState;
                this.transitionAmount = 0f;
                Menu = this.currentState == EventIds.XYZ_Shoot ? this.shootPage : this.currentState == EventIds.XYZ_Build ? this.buildPage : this.menuPage;
                Menu.ZoomFactor = 0f;
                UpdateTitle();
            }
        }
    }

    /* Draw the screen. */
    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);

        // Outside a slide nothing more is drawn; during one, the incoming page is also drawn here
        // between its own Begin and End of the sprite batch.
        if (this.currentState == this.nextState)
            return;

        GetScreenManager().GetSpriteBatch().Begin();

        // while sliding, also draw the page that comes in
        if (this.nextState == EventIds.XYZ_Shoot)
            this.shootPage.Draw(gameTime, GetScreenManager().GetSpriteBatch(), IsExiting(), !(GetTransitionPosition() == 0f));

        else if (this.nextState == EventIds.XYZ_Build)
            this.buildPage.Draw(gameTime, GetScreenManager().GetSpriteBatch(), IsExiting(), !(GetTransitionPosition() == 0f));

        else if (this.nextState == EventIds.XYZ_Menu)
            this.menuPage.Draw(gameTime, GetScreenManager().GetSpriteBatch(), IsExiting(), !(GetTransitionPosition() == 0f));

        GetScreenManager().GetSpriteBatch().End();
    }

    #endregion

}
