/*
 * Builds a three-entry menu with labels upper-cased in the culture from GameSession.GetCulture.
 * LAN and Online each add a browser screen on top, so this menu stays underneath for when the
 * browser closes. The third entry backs out through OnBackRequested.
 */
using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Lets the player choose between the local network and the online game list.
/// </summary>
internal sealed class OptionsMenu : MenuScreen3
{
	#region Initialization
	/// <summary>
	/// Constructor.
	/// </summary>
	internal OptionsMenu() : base(ResourceStrings.ResolveString(474073786))
	{
		// Create our menu entries.
		MenuItem lanMenuItem = new MenuItem(ResourceStrings2.LanText().ToUpper(GameSession.GetCulture()), Font);
		MenuItem onlineMenuItem = new MenuItem(ResourceStrings2.OnlineText().ToUpper(GameSession.GetCulture()), Font);
		MenuItem backMenuItem = new MenuItem(ResourceStrings2.ResourceText057().ToUpper(GameSession.GetCulture()), Font);
		lanMenuItem.AddSelected(new EventHandler<ClickEventArgs>(OnLanSelected));
		onlineMenuItem.AddSelected(new EventHandler<ClickEventArgs>(OnOnlineSelected));
		backMenuItem.AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));

		// Add entries to the menu.
		Menu.AddItem(lanMenuItem);
		Menu.AddItem(onlineMenuItem);
		Menu.AddItem(backMenuItem);
	}
	#endregion

	private void OnLanSelected(object sender, ClickEventArgs e)
	{
		LanBrowserScreen lanBrowserScreen = new LanBrowserScreen();
		// The screen is assigned to the player index from the click arguments, the player who made
		// the choice.
		GetScreenManager().AddScreen(lanBrowserScreen, e.GetPlayerIndex());
	}

	private void OnOnlineSelected(object sender, ClickEventArgs e)
	{
		ServerBrowserScreen serverBrowserScreen = new ServerBrowserScreen();
		GetScreenManager().AddScreen(serverBrowserScreen, e.GetPlayerIndex());
	}
}
