using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class LanBrowserScreen : MenuScreen3
{
    private readonly NetPeerConfiguration config;
    private readonly NetClient client;

    private string ip;
    private string hostname;
    private string password;

    private readonly TextInputField hostnameItem;
    private readonly TextInputField passwordItem;

    private readonly List<String> discoveredComputers = new List<string>();
    private readonly Stopwatch syncUpdateTimer = new Stopwatch();

    private const int serverPort = 20500;

    internal LanBrowserScreen() : base(ResourceStrings2.bvu())
    {
        config = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142));
        config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
        config.EnableUPnP = true;

        client = new NetClient(config);

        GameSession.GameNetwork = null;
        client.Start();

        hostnameItem = AddButton(GameContext.WithSuffix(ResourceStrings2.cvs()), GameSession.Profile.Name, ReceiveHostname);
        hostnameItem.BeginEdit();

        passwordItem = AddButton(GameContext.WithSuffix(ResourceStrings2.coo()), string.Empty, ReceiveHostname);
        passwordItem.IsMasked = true;

        AddItem(ResourceStrings2.cxp(), ReceiveHostname);
        AddItem(ResourceStrings2.ResourceText057(), OnBackRequested);
    }

    internal override void LoadContent()
    {
        base.LoadContent();
    }

    private void DiscoverServers()
    {
        client.DiscoverLocalPeers(serverPort);
    }

    private void ReceiveHostname(Object sender, ClickEventArgs e)
    {
        if (!TextUtility.IsBlank(hostnameItem.Text) && GameState2.FilterBannedWords(hostnameItem.Text, GameState2.FilterMode.Strict, out hostnameItem.Text)
            )
        {
            hostname = hostnameItem.Text;
            password = passwordItem.Text;

            SearchServers();
        }
    }

    private const int searchInterval = 2000;

    private void SearchServers()
    {
        DiscoverServers();

        if (!syncUpdateTimer.IsRunning)
        {
            syncUpdateTimer.Start();
        }
    }

    private void UpdateConnection()
    {
        if (syncUpdateTimer.IsRunning)
        {
            if (syncUpdateTimer.Elapsed.TotalMilliseconds >= searchInterval)
            {
                ip = null;

                foreach (string syncedHostname in discoveredComputers)
                {
                    if (syncedHostname == hostname)
                    {
                        ip = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(Font, ResourceStrings2.cly(), Menu.ListPosition.X - 60f).ToArray());
                        break;
                    }
                }

                discoveredComputers.Clear();
                syncUpdateTimer.Reset();

                if (ip == null && !string.IsNullOrEmpty(hostname))
                {
                    ClearConnection();

                    NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                    if (adapters != null)
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074053));
                        foreach (var item in adapters)
                        {
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074083) + item.NetworkInterfaceType);
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074096) + item.Supports(NetworkInterfaceComponent.IPv4));
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073989) + item.OperationalStatus);
                            if (item.NetworkInterfaceType != NetworkInterfaceType.Unknown && item.NetworkInterfaceType != NetworkInterfaceType.Loopback && item.Supports(NetworkInterfaceComponent.IPv4))
                            {
                                var p0 = item.GetIPProperties();
                                foreach (var address in p0.UnicastAddresses)
                                {
                                    if (address != null && address.Address != null)
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074015) + address.Address.AddressFamily);
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074037) + address.Address);
                                    }
                                    else
                                    {
                                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073925));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073980));
                    }

                    IPAddress adress;
                    NetUtility.GetMyAddress(out adress);
                    GameOptions conn = new GameOptions()
                    {
                        IsHost = true,
                        Port = serverPort,
                        ServerName = hostname,
                        Password = password,
                        IsLocal = true,
                        Address = IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["HostAddress"] ?? ResourceStrings.ResolveString(474073915))
                    };
                    try
                    {
                        CreateClient(conn);
                    }
                    catch (NetworkException)
                    {
                        GameState2.ShowMessage(String.Format(ResourceStrings2.cvw(), conn.Port),
                            ResourceStrings.ResolveString(474073803),
                            MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                }
            }
        }
    }

    private void CreateClient(GameOptions conn)
    {
        HostScreen hostScreen = new HostScreen(conn, true);
        GetScreenManager().AddScreen(hostScreen, PlayerIndex.One);

        GetScreenManager().RemoveScreen(this);
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        ClearConnection();
        base.HandleBack(playerIndex);
    }

    private void ClearConnection()
    {
        client.Shutdown(ResourceStrings.ResolveString(474073837));
    }

    internal void ReadIncomingMessages()
    {
        NetIncomingMessage msg;
        while ((msg = client.ReadMessage()) != null)
        {
            NetIncomingMessageType T = msg.MessageType;
            if (T == NetIncomingMessageType.DiscoveryResponse)
            {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073731));
                string clientSyncedHostname = msg.ReadString();
                msg.ReadString();
                discoveredComputers.Add(clientSyncedHostname);
            }
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch b = GetScreenManager().GetSpriteBatch();
        b.Begin();
        if (syncUpdateTimer.IsRunning) //Are we syncing at the moment?
        {
            SpriteHelper.DrawOutlinedString(b, GetScreenManager().GetFont(), ResourceStrings2.dch(), new Vector2(880, 520), Color.LightGreen, Color.DarkGreen);
        }

        if (ip != null)
        {
            SpriteHelper.DrawCenteredLines(b, GetScreenManager().GetFont(), ip, new Vector2(Menu.ListPosition.X / 2, Position.Y + TitleFont.MeasureString(Text).Y), Color.White, null);
        }

        b.End();
        base.Draw3(gameTime);
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        ReadIncomingMessages();
        UpdateConnection();
    }
}
