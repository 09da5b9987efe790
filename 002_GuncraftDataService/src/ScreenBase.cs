using System;
using System.ComponentModel;

// Base of the screens that list downloaded content packages with a DualToggleWidget each (BattleStage, MobSpawner):
// the list is filled in the background once the fonts are loaded, the next-to-last item removes the entries that were ticked, the last goes back.
internal abstract class ScreenBase : MenuScreen3
{
    internal ScreenBase() : base(string.Empty)
    {
        AddItem(ResourceStrings2.SaveLabel(), new EventHandler<ClickEventArgs>(RemoveDeadUnits));
        AddItem(ResourceStrings2.ResourceText057(), new EventHandler<ClickEventArgs>(OnBackRequested));
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += SpawnUnits;
        worker.RunWorkerAsync();
    }

    internal virtual void SpawnUnits(object sender, DoWorkEventArgs e)
    {
    }

    internal virtual void RemoveDeadUnits(object sender, ClickEventArgs e)
    {
    }

    protected void RelayoutItems()
    {
        LayoutItems(Menu);
    }
}
