using System;

// The extras menu, opened from the main menu (MainMenuScreen2), outside a game: the profile's loadouts and the content
// packages it takes into a game, both saved with the profile.
internal sealed class ExtrasScreen : MenuScreen3
{
    // The one caller, the main menu, passes true; nothing in the code tells what another caller would change.
    internal ExtrasScreen(bool fromMainMenu) : base(ResourceStrings2.ExtrasButtonText())
    {
        AddItem(ResourceStrings2.EditLoadoutTitle(), OnLoadoutsSelected);
        AddItem(ResourceStrings2.MenuTitle(), OnPackagesSelected);
        AddItem(ResourceStrings2.ResourceText057(), OnBackRequested);
    }

    private void OnLoadoutsSelected(object sender, ClickEventArgs e)
    {
        GetScreenManager().AddScreen(new LoadoutListScreen(), e.GetPlayerIndex());
    }

    private void OnPackagesSelected(object sender, ClickEventArgs e)
    {
        GetScreenManager().AddScreen(new LoadoutMenu(), e.GetPlayerIndex());
    }
}
