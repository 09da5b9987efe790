/*
 * Shows a popup form that takes a server name and password and, on confirm, starts hosting a
 * local, non-dedicated game rather than joining one. Every confirm path runs OnConnect, which
 * fills a GameOptions value and replaces this screen with a HostScreen. Draw3 dims the whole
 * 1280x720 view before the base class draws the menu.
 */
using System;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class ConnectScreen : MenuScreen3
{
  readonly TextInputField nameField;

  readonly TextInputField passwordField;

  internal ConnectScreen()
    : base(string.Empty)
  {
    Menu.ListPosition = new Vector2(400, Menu.ListPosition.Y);

    this.nameField =
      this.AddButton(
        GameContext.WithSuffix(ResourceStrings2.ServerNameLabel()),
        GameSession.Profile.PlayerName + ResourceStrings.ResolveString(474073777) + GameState2.GetShortVersion(),
        this.OnConnect);
    this.nameField.BeginEdit();
    this.nameField.HasMaxLength = true;
    this.nameField.MaxLength = 35;

    this.passwordField =
      this.AddButton(
        ResourceStrings2.PasswordLabel() + ResourceStrings.ResolveString(474071618),
        string.Empty,
        this.OnConnect);
    this.passwordField.IsMasked = true;

    this.AddItem(ResourceStrings2.ConnectLabel(), this.OnConnect);
    this.AddItem(ResourceStrings2.ResourceText057(), this.OnBackRequested);
    this.SetPopup(true);
  }

  void OnConnect(object sender, ClickEventArgs e)
  {
    // Nothing happens for an empty name or when FilterBannedWords returns false; its out argument
    // writes the filtered text back into the field before it becomes the server name.
    if (!string.IsNullOrEmpty(this.nameField.Text) && GameState2.FilterBannedWords(this.nameField.Text, GameState2.FilterMode.Replace, out this.nameField.Text))
    {
      var dnsEntry = System.Net.Dns.GetHostEntry(string.Empty);
      var config = default(GameOptions);
      config.IsHost = true;
      // Each IPv4 address overwrites the previous one, so the last in the list is used; IPv6
      // entries are skipped, and with no IPv4 entry Address keeps its default.
      foreach (System.Net.IPAddress ip in dnsEntry.AddressList)
      {
        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
          config.Address = ip;
        }
      }

      config.Port = 14242;
      config.ServerName = this.nameField.Text;
      config.Password = this.passwordField.Text;
      config.IsDedicated = false;
      config.ClientId = GameState2.ClientId;

      HostScreen hostScreen;
      try
      {
        // The host screen is added before this one is removed; a NetworkException here leaves this
        // form open and shows a message naming the port.
        hostScreen = new HostScreen(config, true);
        this.GetScreenManager().AddScreen(hostScreen, e.GetPlayerIndex());
        this.GetScreenManager().RemoveScreen(this);
      }
      catch (NetworkException)
      {
        GameState2.ShowMessage(string.Format(ResourceStrings2.HostClosedMessage(), config.Port), ResourceStrings.ResolveString(474073803), global::System.Windows.Forms.MessageBoxButtons.OK, global::System.Windows.Forms.MessageBoxIcon.None);
      }
    }
  }

  internal override void Draw3(GameTime gameTime)
  {
    var spriteBatch = this.GetScreenManager().GetSpriteBatch();
    spriteBatch.Begin();
    SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 1280, 720), Color.Black * 0.75f);
    spriteBatch.End();
    base.Draw3(gameTime);
  }

  protected override void HandleBack(PlayerIndex index)
  {
    base.HandleBack(index);
  }
}
