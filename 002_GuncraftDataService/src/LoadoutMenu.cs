/*
 * A menu that lists content packages with check icons and is pre-filled from
 * GameSession.ChecksumTable. The number of checked rows is capped at the table length. Confirming
 * writes the checked package ids into the table, subscribes to the server and goes back.
 */
using System;

sealed class LoadoutMenu : MenuScreen3
{
    int selectedCount;

    internal LoadoutMenu() : base(ResourceStrings2.MenuTitle())
    {
        Menu.VisibleCount = 14;
        var packages = GameState2.ContentPackages.GetAll();
        foreach (var package in packages)
        {
            // A package starts checked if its Id already appears anywhere in the table.
            var isSelected = Array.IndexOf(GameSession.ChecksumTable, package.Id) != -1;

            Menu.AddItem(new IdentifiedLabel(package, isSelected, null) { BaselineOffset = 12 }).AddSelected(delegate (object sender, ClickEventArgs e)
            {
                // The handler reads the currently selected menu item, not the sender.
                IconLabel label = Menu.Items[Menu.selectedIndex] as IconLabel;
                if (label != null)
                {
                    if (label.ShowIcon)
                    {
                        label.ShowIcon = false;
                        selectedCount--;
                    }
                    else if (selectedCount < GameSession.ChecksumTable.Length)
                    {
                        label.ShowIcon = true;
                        selectedCount++;
                    }
                }
            });
            // Counting preselected packages makes the cap hold from the first toggle onward.
            if (isSelected)
            {
                selectedCount++;
            }
        }
        Menu.AddItem(new MenuItem(ResourceStrings2.ConfirmText(), null)).AddSelected(OnSelectionChanged);

        Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(OnBackRequested);
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        UseAltFont = true;
        Font = HighlightFont;
        ApplyItemFonts();
        foreach (var item in Menu.Items)
        {
            item.IsVisible = true;
            item.Row = 1180;
        }
    }

    internal void OnSelectionChanged(object sender, ClickEventArgs e)
    {
        var count = 0;
        // Clearing first leaves unused slots at their default value. For example, with four slots
        // and two checked rows, slots 0 and 1 get ids in menu order.
        Array.Clear(GameSession.ChecksumTable, 0, GameSession.ChecksumTable.Length);
        foreach (MenuItem item in Menu.Items)
        {
            var label = item as IdentifiedLabel;
            if (label != null)
            {
                if (label.ShowIcon)
                {
                    GameSession.ChecksumTable[count] = label.levelId;
                    count++;
                }
            }
        }
        GameSession.SubscribeToServer();
        HandleBack(e.GetPlayerIndex());
    }
}
