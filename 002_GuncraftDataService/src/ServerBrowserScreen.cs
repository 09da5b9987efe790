/*
 * Runs a Lidgren client that broadcasts discovery on port 20500 and polls for responses in every
 * Update. Each accepted response becomes a GameOptions entry and a menu item. Entries are kept in
 * order between the Refresh item at index 0 and the Back item, which is always moved to the end.
 * Choosing a server requires an exact version match. Without a password it shuts the client down
 * and opens a HostScreen; with a password it hands the same client to a ServerConnectScreen.
 * Status text with the server count is drawn above the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Lists the game servers found on the local network and joins them.
/// </summary>
internal sealed class ServerBrowserScreen : MenuScreen3
{
    readonly NetPeerConfiguration configuration;

    /// <summary>
    /// Created and started in the constructor. Shutdown closes it, except on the password path,
    /// where it is passed on still running.
    /// </summary>
    readonly NetClient client;

    /// <summary>
    /// Kept so it can be removed and re-added, which keeps Back as the last menu item.
    /// </summary>
    readonly MenuItem backItem;

    /// <summary>
    /// Parallel to the menu: servers[i] belongs to menu item i + 1, because Refresh occupies index
    /// 0.
    /// </summary>
    readonly List<GameOptions> servers = new List<GameOptions>();

    string status = string.Empty;

    string header = string.Concat(ResourceStrings2.ServerListHeader(), ResourceStrings.ResolveString(474076782));

    internal ServerBrowserScreen()
        : base(ResourceStrings2.JoinGameTitle())
    {
        this.status = this.header;

        // Lidgren only exchanges messages with peers using the same application identifier.
        this.configuration = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142));
        // Without enabling DiscoveryResponse, ReadMessages would never receive server replies.
        this.configuration.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
        this.configuration.EnableMessageType(NetIncomingMessageType.UnconnectedData);

        this.configuration.EnableUPnP = true;
        this.client = new NetClient(this.configuration);
        // Clears GameSession.GameNetwork before this client starts.
        GameSession.GameNetwork = null;
        this.client.Start();

        // ...and start discovering servers on the local network
        this.client.DiscoverLocalPeers(20500);

        // Refresh is added first so it sits at index 0, which OnServerSelected relies on; Back
        // follows it.
        this.AddItem(ResourceStrings2.RefreshText(), new EventHandler<ClickEventArgs>(this.OnRefreshSelected));
        this.backItem = this.AddItem(ResourceStrings2.ResourceText057(), new EventHandler<ClickEventArgs>(this.OnBackRequested));
    }

    private void OnRefreshSelected(object sender, ClickEventArgs e)
    {
        // More than two items means at least one server is listed. The menu and list are then
        // rebuilt to just Refresh and Back before a new discovery is sent.
        if (this.Menu.Items.Count > 2)
        {
            this.Menu.Items.Clear();
            this.servers.Clear();
            this.AddItem(ResourceStrings2.RefreshText(), new EventHandler<ClickEventArgs>(this.OnRefreshSelected));
            this.Menu.AddItem(this.backItem);
        }
        this.client.DiscoverLocalPeers(20500);
    }

    private void OnServerSelected(object sender, ClickEventArgs e)
    {
        // Shifts past Refresh; selecting item 1 picks servers[0].
        GameOptions server = this.servers[this.Menu.selectedIndex - 1];

        // A blank or different version does nothing, and the screen stays open.
        if (!TextUtility.IsBlank(server.Version) && server.Version == GameState2.GetShortVersion())
        {
            if (string.IsNullOrEmpty(server.Password))
            {
                // The client is shut down before HostScreen is created. On NetworkException a port
                // message is shown and the screen is still removed below.
                this.Shutdown();
                try
                {
                    HostScreen hostScreen = new HostScreen(server, true);
                    this.GetScreenManager().AddScreen(hostScreen, e.GetPlayerIndex());
                }
                catch (NetworkException)
                {
                    GameState2.ShowMessage(string.Format(ResourceStrings2.PortInUseFormat(), server.Port),
                        ResourceStrings.ResolveString(474073803), MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
            else
            {
                // Shares this.client, which has not been shut down on this path.
                ServerConnectScreen connectScreen = new ServerConnectScreen(server, this.client);
                this.GetScreenManager().AddScreen(connectScreen, e.GetPlayerIndex());
            }
            // Runs after either branch, including after a caught NetworkException.
            this.GetScreenManager().RemoveScreen(this);
        }
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        this.ReadMessages();
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        this.Shutdown();
        Screen[] screens = this.GetScreenManager().GetScreensSnapshot();
        // With more than two screens open, it simply goes back. Otherwise MainMenuScreen2 is added
        // first, so a screen remains after this one leaves.
        if (screens.Length > 2)
        {
            base.HandleBack(playerIndex);
            return;
        }
        this.GetScreenManager().AddScreen(new MainMenuScreen2(), playerIndex);
        base.HandleBack(playerIndex);
    }

    /// <summary>
    /// Reads the discovery responses and adds every new server to the list.
    /// </summary>
    internal void ReadMessages()
    {
        NetIncomingMessage message;
        // Drains every queued message in each call; message types other than DiscoveryResponse are
        // read and ignored.
        while ((message = this.client.ReadMessage()) != null)
        {
            if (message.MessageType == NetIncomingMessageType.DiscoveryResponse)
            {
                GameState2.Log.Write(ResourceStrings.ResolveString(474076784));
                // Reply layout: server name, password, then an optional version string, followed
                // by a result byte only when the version is at least the threshold.
                string serverName = message.ReadString();
                string password = message.ReadString();
                string version = String.Empty;

                // A version is present only if unread bits remain; otherwise it stays empty.
                if (message.Position != message.LengthBits)
                {
                    version = message.ReadString();

                    // Both values are parsed as invariant-culture decimals; a non-numeric version
                    // makes Convert.ToDecimal throw FormatException.
                    if (Convert.ToDecimal(version, CultureInfo.InvariantCulture) >= Convert.ToDecimal(ResourceStrings.ResolveString(474076709), CultureInfo.InvariantCulture))
                    {
                        RoundResult result = (RoundResult)message.ReadByte();

                        // A nonzero result is logged, and the reply is skipped without being
                        // listed or updating the status.
                        if ((byte)result != 0)
                        {
                            GameState2.Log.Write(result.ToString());
                            continue;
                        }
                    }
                }

                // The join port is fixed at 20500, and the address comes from the sender's
                // endpoint.
                GameOptions server = new GameOptions
                {
                    IsHost = false,
                    Password = password,
                    ServerName = serverName,
                    IsLocal = true,
                    Port = 20500,
                    Version = version
                };
                server.Address = message.SenderEndPoint.Address;

                // Duplicates are detected by server name alone, so a second server with the same
                // name at another address is not listed.
                bool isNew = true;

                if (this.servers.Count > 0)
                {
                    foreach (GameOptions existing in this.servers)
                    {
                        if (existing.ServerName == server.ServerName)
                        {
                            isNew = false;
                            break;
                        }
                    }
                }

                if (isNew)
                {
                    this.servers.Add(server);
                    // Back is removed and re-added after the new entry so it stays last.
                    this.Menu.RemoveItem(this.backItem);

                    // The label for a mismatched or missing version gets a suffix; such servers
                    // are listed but cannot be joined.
                    if (server.Version != GameState2.GetShortVersion())
                    {
                        // Tell the player that the server runs another version
                        if (!TextUtility.IsBlank(server.Version))
                            serverName = serverName + ResourceStrings.ResolveString(474076712) + server.Version + ResourceStrings.ResolveString(474076723);
                        else
                            serverName += ResourceStrings.ResolveString(474075601);
                    }

                    if (String.IsNullOrEmpty(password))
                        this.AddItem(serverName, new EventHandler<ClickEventArgs>(this.OnServerSelected));
                    else
                        this.AddItem(serverName + ResourceStrings.ResolveString(474071193) + ResourceStrings2.PasswordText() +
                            ResourceStrings.ResolveString(474071202), new EventHandler<ClickEventArgs>(this.OnServerSelected));

                    this.Menu.AddItem(this.backItem);
                }

                // Updated for every reply that is not skipped, including duplicates, and shows the
                // current server count.
                this.status = String.Concat(this.header, ResourceStrings.ResolveString(474075632), this.servers.Count, ResourceStrings.ResolveString(474071202));
            }
        }
    }

    private void Shutdown()
    {
        this.client.Shutdown(ResourceStrings.ResolveString(474073837));
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        SpriteFont font = this.GetScreenManager().GetFont();
        spriteBatch.Begin();
        // Centred at half the list's X position and two title-font line spacings below the
        // screen's top.
        SpriteHelper.DrawCenteredString(spriteBatch, font, this.status,
            new Vector2(this.Menu.ListPosition.X / 2f, this.Position.Y + 2 * this.TitleFont.LineSpacing), Color.White, null);
        spriteBatch.End();
    }
}
