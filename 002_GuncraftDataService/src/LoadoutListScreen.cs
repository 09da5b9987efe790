using System;
using Microsoft.Xna.Framework;

// Lists the profile's loadouts; LoadoutScreen2 edits one of them and reports back here.
internal sealed class LoadoutListScreen : MenuScreen3
{
    internal WeaponViewModel Preview;

    internal LoadoutListScreen() : base(string.Empty)
    {
        for (int i = 0; i < GameSession.Profile.Loadouts.Count; i++)
        {
            int index = i;
            AddItem(GameSession.Profile.Loadouts[i].Name, delegate(object sender, ClickEventArgs e)
            {
                GetScreenManager().AddScreen(new LoadoutScreen2(index, this, false), e.GetPlayerIndex());
            });
        }
        if (GameSession.Profile.Loadouts.Count > 0)
        {
            Preview = new WeaponViewModel(GameSession.Profile.Loadouts[0], new CameraRig2(), Animation.XYZ_Idle);
        }
    }

    internal void RemoveLoadout(int index)
    {
        GameSession.Profile.Loadouts.RemoveAt(index);
        Menu.Items.RemoveAt(index);
    }

    internal void ResetLoadout(int index)
    {
        Menu.Items[index].SetText(GameSession.Profile.Loadouts[index].Name);
    }

    internal void SaveLoadout(int index)
    {
        Menu.Items[index].SetText(GameSession.Profile.Loadouts[index].Name);
        Preview.loadout = GameSession.Profile.Loadouts[index];
    }
}
