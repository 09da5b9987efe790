using System;
using Microsoft.Xna.Framework;

// Lists the profile's loadouts (ExtrasScreen opens it); LoadoutScreen2 edits one of them, or a new one, and reports back here.
internal sealed class LoadoutListScreen : MenuScreen3
{
    internal WeaponViewModel Preview;

    internal LoadoutListScreen() : base(ResourceStrings2.EditLoadoutTitle())
    {
        for (int i = 0; i < GameSession.Profile.Loadouts.Count; i++)
        {
            AddItem(GameSession.Profile.Loadouts[i].Name, OnLoadoutSelected);
        }
        AddItem(ResourceStrings2.NewText(), OnNewSelected);
        AddItem(ResourceStrings2.ResourceText057(), OnBackRequested);
    }

    // A loadout's item stands at the loadout's index, so the index is read when the item is chosen.
    private void OnLoadoutSelected(object sender, ClickEventArgs e)
    {
        GetScreenManager().AddScreen(new LoadoutScreen2(Menu.Items.IndexOf((MenuItem)sender), this, false), e.GetPlayerIndex());
    }

    // A new loadout is added to the profile for the editor; it gets its item here only when the editor saves it.
    private void OnNewSelected(object sender, ClickEventArgs e)
    {
        GameSession.Profile.Loadouts.Add(new ClassLoadout(ResourceStrings2.DefaultLoadoutName()));
        GetScreenManager().AddScreen(new LoadoutScreen2(GameSession.Profile.Loadouts.Count - 1, this, true), e.GetPlayerIndex());
    }

    internal void RemoveLoadout(int index)
    {
        GameSession.Profile.Loadouts.RemoveAt(index);
        Menu.RemoveItemAt(index);
    }

    internal void ResetLoadout(int index)
    {
        Menu.Items[index].SetText(GameSession.Profile.Loadouts[index].Name);
    }

    internal void SaveLoadout(int index)
    {
        if (index == Menu.Items.Count - 2)
        {
            Menu.InsertItem(index, new MenuItem(GameSession.Profile.Loadouts[index].Name, Font)).AddSelected(OnLoadoutSelected);
        }
        Menu.Items[index].SetText(GameSession.Profile.Loadouts[index].Name);
        if (Preview == null)
        {
            Preview = new WeaponViewModel(GameSession.Profile.Loadouts[index], new CameraRig2(), Animation.XYZ_Idle);
            Preview.LoadModels();
        }
        Preview.loadout = GameSession.Profile.Loadouts[index];
    }
}
