using System.ComponentModel;
using Microsoft.Xna.Framework;

internal sealed class MobSpawner : ScreenBase
{
    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        DualToggleWidget selected = UiHost.Items[UiHost.SelectedIndex] as DualToggleWidget;
        if (selected != null)
        {
            if (!preview.IsShown || selected.parentScreen.SelectedAsset != preview.Asset)
            {
                preview.IsShown = true;
                preview.Asset = selected.parentScreen.SelectedAsset;
            }
        }
    }

    internal override void PopulateEntries(object sender, DoWorkEventArgs e)
    {
        foreach (TextureAsset asset in GameState2.CosmeticPackages.GetAll())
        {
            if (UiHost.Items.Count >= 12)
            {
                break;
            }
            DualToggleWidget widget = new DualToggleWidget(asset, hostScreen);
            widget.IsVisible = true;
            widget.Row = 550;
            UiHost.InsertItem(UiHost.Items.Count - 2, widget);
        }
    }

    internal override void PruneEntries(object sender, ClickEventArgs e)
    {
        int i = 0;
        while (i < UiHost.Items.Count)
        {
            DualToggleWidget widget = UiHost.Items[i] as DualToggleWidget;
            if (widget == null)
            {
                break;
            }
            if (widget.leftChecked || widget.rightChecked)
            {
                UiHost.Items.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        RefreshLayout();
    }
}
