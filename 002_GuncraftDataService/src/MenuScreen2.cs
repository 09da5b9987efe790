/*
 * A menu screen with two stacked lists: the inherited Menu starts as the primary list, and a
 * secondary list at Y 630 holds a back item. Only one list is Menu at a time. Update runs the
 * other list and makes it Menu when the mouse is over one of its visible items. ClampSelection and
 * HandleMenuItemListWrapping move focus across when keyboard selection passes an end. Drawing
 * shows the loadout preview and info panel, the base menu, then the inactive list and a framed
 * title.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal class MenuScreen2 : MenuScreen3 {

    protected LoadoutScreen2 Campaign;

    protected ItemList PrimaryList;

    protected ItemList SecondaryList;

    protected string Title;

    protected Rectangle Bounds;

    protected TextureAsset Mission;

    protected AcquisitionMethod Config;

    internal MenuScreen2(string title, LoadoutScreen2 campaign)
        : base(title) {
        Title = title;
        Campaign = campaign;
        // Exactly one of Mission and Config is set. A custom skin is used only if its id is among
        // the approved hashes; otherwise the loadout's own skin is used. Both fields go to
        // DrawPreviewModel.
        if (Campaign.Loadout.HasCustomSkin && GameSession.ApprovedSkinHashes.Contains(Campaign.Loadout.CustomSkinId))
            Mission = GameState2.CosmeticPackages.Find(Campaign.Loadout.CustomSkinId);
        else
            Config = Campaign.Loadout.Skin;
        PrimaryList = Menu;
        Menu.ShowItemFrames = false;
        ItemSpacing = 0;
        SecondaryList = new ItemList(this);
        SecondaryList.ListPosition.Y = 630f;
        // The back item starts with a null font, which ApplyItemFonts replaces during LoadContent.
        SecondaryList.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(OnBackRequested);
    }

    internal override void LoadContent() {
        base.LoadContent();
        SecondaryList.ResetItems();
        UseAltFont = true;
        ApplyItemFonts();
        // The title frame sits at Y 100, starts 3 pixels left of the list and is as wide as the
        // measured title.
        Bounds = new Rectangle((int)Menu.ListPosition.X - 3, 100, (int)Font.MeasureString(Title).
            X, Font.LineSpacing);
    }
    internal override void Draw3(GameTime gameTime) {
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
        Campaign.DrawPreviewModel(gameTime, Config, Mission);
        Campaign.DrawInfoPanel(spriteBatch);
        base.Draw3(gameTime);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
            SamplerState.PointClamp, null, null);
        // base.Draw3 draws the active Menu, so only the other list is drawn here; the last
        // argument is true while the screen is transitioning.
        if (Menu == PrimaryList)
            SecondaryList.Draw(gameTime, spriteBatch, false, GetTransitionPosition() != 0f);
        else
            PrimaryList.Draw(gameTime, spriteBatch, false, GetTransitionPosition() != 0f);
        SpriteHelper.DrawSelectionFrame(spriteBatch, new Rectangle(Bounds.X, Bounds.Y + (int)ScrollOffset, Bounds.Width,
            Bounds.Height), false, true);
        spriteBatch.DrawString(Font, Title, new Vector2(Menu.ListPosition.X, 100f + ScrollOffset),
            Color.White);
        spriteBatch.End();
    }
    internal override void ApplyItemFonts() {
        foreach (MenuItem item in PrimaryList.Items)
            item.Font = UseAltFont ? HighlightFont : Font;
        foreach (MenuItem item in SecondaryList.Items)
            item.Font = Font;
    }
    internal override void Update(GameTime gameTime, bool hasFocus,
        bool isCovered) {
        base.Update(gameTime, hasFocus, isCovered);
        // Whichever list is not Menu still gets input and layout here, and hovering over one of
        // its visible items makes it the active Menu.
        ItemList inactiveList = Menu == PrimaryList ? SecondaryList : PrimaryList;
        inactiveList.Update(gameTime, IsActive());
        LayoutItems(inactiveList);
        if (InputBindings.GetMousePosition() != ScreenSize) {
            // The loop stops at the exclusive last-visible index and also at the item count.
            for (int i = inactiveList.GetFirstVisibleIndex(); i < inactiveList.GetLastVisibleIndex() && i < inactiveList.Items.Count;
                i++) {
                MenuItem item = inactiveList.Items[i];
                if (inactiveList.ContainsPoint(item.Bounds, InputBindings.GetMousePosition()))
                    Menu = inactiveList;
            }
        }
    }
    /// <summary>
    /// In the primary list a negative index is set back to 0, and an index past the end moves focus
    /// to the top of the secondary list. In the secondary list an index past the end is clamped to
    /// its last item, and a negative one moves focus to the primary list at the item just before
    /// its last-visible index. For example, with primary items 0..4 visible (last-visible index 5),
    /// going up lands on item 4. The method always returns true.
    /// </summary>
    internal override bool ClampSelection() {
        if (Menu == PrimaryList) {
            if (Menu.selectedIndex < 0)
                Menu.selectedIndex = 0;
            else {
                Menu.selectedIndex = Menu.Items.Count - 1;
                Menu = SecondaryList;
                Menu.selectedIndex = 0;
            }
        } else if (Menu.selectedIndex >= Menu.Items.Count)
            Menu.selectedIndex = Menu.Items.Count - 1;
        else {
            Menu.selectedIndex = 0;
            Menu = PrimaryList;
            Menu.selectedIndex = Menu.GetLastVisibleIndex() - 1;
        }
        return true;
    }
    /// <summary>
    /// From the primary list, focus always wraps to the secondary list's first item. The index left
    /// behind in the primary list (0 after Up, last otherwise) is kept for later. From the
    /// secondary list, Up lands on the primary list's last item and scrolls to its end. For
    /// example, with 12 items and VisibleCount 5 the visible range becomes 7..12 and the scrollbar
    /// moves to 1. Down lands on item 0, with range 0..min(5, 12) and the scrollbar at 0.
    /// </summary>
    internal override bool HandleMenuItemListWrapping(InputSnapshot input,
        PlayerIndex? playerIndex) {
        if (Menu == PrimaryList) {
            if (input.WasUpPressed(playerIndex))
                Menu.selectedIndex = 0;
            else
                Menu.selectedIndex = Menu.Items.Count - 1;
            Menu = SecondaryList;
            Menu.selectedIndex = 0;
        } else {
            Menu.selectedIndex = 0;
            Menu = PrimaryList;
            if (input.WasUpPressed(playerIndex)) {
                Menu.selectedIndex = Menu.Items.Count - 1;
                Menu.SetLastVisibleIndex(Menu.Items.Count);
                Menu.SetFirstVisibleIndex(Math.Max(0, Menu.Items.Count - Menu.VisibleCount));
                Menu.Scrollbar.SetScrollValue(1f);
            } else {
                Menu.selectedIndex = 0;
                Menu.SetFirstVisibleIndex(0);
                Menu.SetLastVisibleIndex(Math.Min(Menu.VisibleCount, Menu.Items.Count));
                Menu.Scrollbar.SetScrollValue(0f);
            }
        }
        return true;
    }
}
