/*
 * Menu screen built from cosmetic packages. SpawnUnits fills the menu with two-checkbox widgets,
 * and Update remembers the asset of the highlighted widget. RemoveDeadUnits drops ticked widgets
 * from the leading run of widgets and then relays out the menu.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

internal sealed class MobSpawner : ScreenBase
{
    /// <summary>
    /// Asset of the highlighted widget and whether one has been picked; it is reassigned only when
    /// the highlighted widget's asset differs.
    /// </summary>
    private (bool IsShown, AssetBase Asset) preview;

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        DualToggleWidget selected = Menu.Items[Menu.selectedIndex] as DualToggleWidget;
        if (selected != null)
        {
            if (!preview.IsShown || selected.parentScreen != preview.Asset)
            {
                preview.IsShown = true;
                preview.Asset = selected.parentScreen;
            }
        }
    }

    internal override void SpawnUnits(object sender, DoWorkEventArgs e)
    {
        foreach (TextureAsset asset in GameState2.CosmeticPackages.GetAll())
        {
            // Adding stops once the menu holds 12 items. Each widget is inserted before the last
            // two items, so at least two items must already exist.
            if (Menu.Items.Count >= 12)
            {
                break;
            }
            DualToggleWidget widget = new DualToggleWidget(asset, Font);
            widget.IsVisible = true;
            widget.Row = 550;
            Menu.InsertItem(Menu.Items.Count - 2, widget);
        }
    }

    internal override void RemoveDeadUnits(object sender, ClickEventArgs e)
    {
        int i = 0;
        // The index advances only when an item is kept, because RemoveAt shifts the next item into
        // place; the scan ends at the first item that is not a DualToggleWidget.
        while (i < Menu.Items.Count)
        {
            DualToggleWidget widget = Menu.Items[i] as DualToggleWidget;
            if (widget == null)
            {
                break;
            }
            if (widget.leftChecked || widget.rightChecked)
            {
                Menu.Items.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        RelayoutItems();
    }
}
