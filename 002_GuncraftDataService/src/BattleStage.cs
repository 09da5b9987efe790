/*
 * Keeps the menu's selected skin preview current and manages a list of skin toggle rows. Update
 * rebuilds the preview only when the highlighted toggle row belongs to a different screen id than
 * the last one. SpawnUnits inserts one DualToggleWidget per skin package ahead of the menu's last
 * two items, stopping at twelve items. RemoveDeadUnits drops checked toggle rows from the top of
 * the list and then re-lays out the menu.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

sealed class BattleStage : ScreenBase
{
    /// <summary>
    /// Remembers which parentScreen Id last got BuildPreview, so the preview is not rebuilt every
    /// frame.
    /// </summary>
    private (bool HasSelection, uint SelectedId) Preview;

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        DualToggleWidget widget;
        if ((widget = Menu.Items[Menu.selectedIndex] as DualToggleWidget) == null)
        {
            return;
        }

        if (!Preview.HasSelection || widget.parentScreen.Id != Preview.SelectedId)
        {
            Preview.HasSelection = true;
            Preview.SelectedId = widget.parentScreen.Id;
            ((WeaponModel2)widget.parentScreen).BuildPreview();
        }
    }

    internal override void SpawnUnits(object sender, DoWorkEventArgs e)
    {
        foreach (var skin in GameState2.SkinPackages.GetAll())
        {
            // The cap counts every item, including the two trailing ones, so at most ten toggle
            // rows fit beside them.
            if (Menu.Items.Count >= 12)
            {
                break;
            }
            var widget = new DualToggleWidget(skin, Font) { IsVisible = true, Row = 550 };
            // Count - 2 keeps the last two existing items at the end of the menu.
            Menu.InsertItem(Menu.Items.Count - 2, widget);
        }
    }

    internal override void RemoveDeadUnits(object sender, ClickEventArgs e)
    {
        DualToggleWidget current = null;
        // The index advances only when nothing is removed, because RemoveAt shifts the next item
        // into the same slot.
        for (var index = 0; index < Menu.Items.Count;)
        {
            DualToggleWidget candidate = Menu.Items[index] as DualToggleWidget;
            if (candidate == null)
            {
                // The scan ends at the first non-toggle item, so only the leading run of toggle
                // rows is checked.
                break;
            }
            current = candidate;
            if (current.leftChecked || current.rightChecked)
            {
                Menu.Items.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
        RelayoutItems();
    }
}
