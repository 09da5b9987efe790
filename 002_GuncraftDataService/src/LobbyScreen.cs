/*
 * Runs the multiplayer lobby: it asks a master server for a paged list of game servers over
 * Lidgren unconnected UDP messages, rebuilds the server menu once every page of a revision has
 * arrived, and pings each listed server in turn to fill in latency. Choosing a server starts a
 * join. Open servers go through a NAT introduction brokered by the master server and then straight
 * to joining. Password servers show a prompt, run peer discovery against the host, send the
 * password and join when the host accepts. Update drives all of it each frame, draining network
 * messages first. A background worker fills a headline list that the draw code reads under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using System.Xml;
using GuncraftDataService;

/// <summary>
/// Lobby built on the chat screen; the server list lives in PrimaryMenu as DetailEntry items, each
/// wrapping a QueuedEvent record whose EndPoints array holds the internal endpoint at index 0 and
/// the external one at index 1.
/// </summary>
internal sealed class LobbyScreen : ChatScreen
{
    /// <summary>
    /// Column the server list is sorted by; None keeps the order the master server sent, and
    /// CompareServers handles both Mode and None through its default branch.
    /// </summary>
    internal enum ServerSortMode
    {
        Name = 1,
        Password = 2,
        Players = 3,
        Ping = 4,
        Map = 5,
        Mode = 6,
        None = 7
    }

    /// <summary>
    /// Picks the colour and text of the master-server status line; it is set true whenever a reply
    /// comes from the master endpoint, and nothing in this class sets it false.
    /// </summary>
    private bool masterServerOnline = true;
    /// <summary>
    /// Host and port parts of the chosen server, copied by RequestIntroduction; DiscoverHost
    /// replaces the internal pair with the external pair whenever an external host is known.
    /// </summary>
    private string internalHost;
    private string externalHost;
    private int internalPort;
    private int externalPort;
    /// <summary>
    /// Set when a NatIntroductionSuccess message arrives and cleared once a join has been started
    /// from it; both retry loops in Update watch it.
    /// </summary>
    private bool introductionReceived;
    /// <summary>
    /// Set by picking a server; while this is set and the game shows its loading state, Update runs
    /// only the join retry loop and returns early.
    /// </summary>
    private bool joinRequested;
    /// <summary>
    /// Created in the constructor and published as GameSession.GameNetwork; LoadContent starts it,
    /// and every message sent or read on this screen goes through it.
    /// </summary>
    private readonly NetClient client;
    /// <summary>
    /// Replaced by each SendMasterQuery; unconnected data from exactly this endpoint is parsed as a
    /// list page, and SendPunchThrough refuses to run while it is null.
    /// </summary>
    private IPEndPoint masterServerEndPoint;
    /// <summary>
    /// Revision of the pages being collected, starting at 0; a page carrying a different revision
    /// throws away every stored page before it is added.
    /// </summary>
    private byte listRevision;

    /// <summary>
    /// Pages of the current revision keyed by page number; the menu is rebuilt only when the number
    /// of stored pages equals the page count announced by the latest page.
    /// </summary>
    private readonly Dictionary<byte, List<QueuedEvent>> serverPages = new Dictionary<byte, List<QueuedEvent>>();
    /// <summary>
    /// Headlines written by the background news worker and read by DrawNews on the game thread;
    /// both sides lock the list object itself before touching it.
    /// </summary>
    protected readonly List<string> newsLines = new List<string>();
    protected int newsIndex;
    /// <summary>
    /// Opacity of the current headline; UpdateNewsFade lowers it and DrawNews moves to the next
    /// headline and restores 1 once it reaches zero.
    /// </summary>
    protected float newsFadeAlpha = 1f;
    /// <summary>
    /// Time the current headline has been shown; fading starts only after 2000 ms.
    /// </summary>
    protected double idleMilliseconds;
    /// <summary>
    /// Time since the last 0.1 fade step; a step is taken every 250 ms.
    /// </summary>
    protected double scrollMilliseconds;
    private string selectedServerName;
    /// <summary>
    /// Password typed into the prompt; it is sent to the host after a discovery response and passed
    /// on in GameOptions, and JoinSelectedServer empties it for servers without a password.
    /// </summary>
    private string password = string.Empty;
    /// <summary>
    /// Endpoint the join connects to; it comes from the sender of an introduction or password
    /// reply, or, after repeated failed introductions, from the server's external endpoint.
    /// </summary>
    private IPEndPoint hostEndPoint;

    /// <summary>
    /// While true the screen swallows normal input, suppresses the base update, keeps chat input
    /// closed and draws the password panel.
    /// </summary>
    private bool isEnteringPassword;
    private TextInputField passwordField;
    private Rectangle passwordPanelBounds;
    /// <summary>
    /// Time since the last master query; a manual refresh is accepted after 15 seconds and an
    /// automatic one happens after 30.
    /// </summary>
    private readonly Stopwatch refreshTimer = new Stopwatch();
    /// <summary>
    /// Restarted whenever discovery is sent or a connection attempt is turned down; while
    /// connecting after an introduction, Update sends discovery again once it passes 5 seconds.
    /// </summary>
    private readonly Stopwatch connectTimer = new Stopwatch();
    /// <summary>
    /// Retry counter and elapsed time are shared by the join loop and the connect loop in Update;
    /// seconds build up each frame and every 5 seconds trigger one retry.
    /// </summary>
    private int retryCount;
    private float retryElapsedSeconds;
    /// <summary>
    /// True from password submission until a discovery response arrives or the retries run out;
    /// while true, Update runs the connect loop and returns before the refresh and news steps.
    /// </summary>
    private bool isConnecting;
    /// <summary>
    /// Server the current join or connect attempt is for; RequestIntroduction and the retry loops
    /// read its endpoints.
    /// </summary>
    private QueuedEvent selectedServer;
    /// <summary>
    /// Hit areas over the column headings; Update turns a click on any of them into a sort change.
    /// </summary>
    private readonly ClickableRegion sortByNameRegion;
    private readonly ClickableRegion sortByPasswordRegion;
    private readonly ClickableRegion sortByPlayersRegion;
    private readonly ClickableRegion sortByPingRegion;
    private readonly ClickableRegion sortByMapRegion;
    private readonly ClickableRegion sortByModeRegion;
    /// <summary>
    /// One Ping instance serves every server, so pingIdle makes sure only one request is
    /// outstanding at a time.
    /// </summary>
    private readonly Ping pinger = new Ping();
    /// <summary>
    /// True when no ping is pending; PingServer clears it, and the completion handler or a failed
    /// send sets it again.
    /// </summary>
    private bool pingIdle = true;
    /// <summary>
    /// Minutes since ReservedHook last ran; Update calls it again every 5 minutes.
    /// </summary>
    private float hookElapsedMinutes;
    /// <summary>
    /// +1 for ascending and -1 for descending; CompareServers multiplies every comparison by it.
    /// </summary>
    private int sortDirection = 1;
    private ServerSortMode sortMode = ServerSortMode.None;
    /// <summary>
    /// Sets up the network client, the ping handler, the side menu actions and the heading hit
    /// areas; no traffic starts here, because LoadContent starts the client and sends the first
    /// query.
    /// </summary>
    internal LobbyScreen()
    {
        // Lidgren peers only talk to peers configured with the same application identifier, so
        // this string has to match the one used by the servers and the master server.
        NetPeerConfiguration config = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142));
        // Lidgren delivers these three message types only when enabled: unconnected data carries
        // list pages and password verdicts, introduction success ends the punch-through, and
        // discovery responses carry the host's version check.
        config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        config.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
        config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
        config.EnableUPnP = true;
        // A 1800-second timeout under a debugger keeps connections alive while execution is paused
        // at breakpoints.
        if (Debugger.IsAttached)
        {
            config.ConnectionTimeout = 1800f;
        }
        config.DefaultOutgoingMessageCapacity = 1408;
        config.UseMessageRecycling = true;
        client = new NetClient(config);
        GameSession.GameNetwork = client;
        refreshTimer.Start();
        AuthenticationService.QueueStatus(UserInfo.GameStatus.InMainLobby, string.Empty);

        // Runs for each finished async ping; UserState is the address that was pinged, so every
        // entry with that external address is marked pinged. The round trip is stored in seconds,
        // so 45 ms becomes 0.045. A failed ping still marks the entry but keeps the latency the
        // master server reported.
        pinger.PingCompleted += delegate(object sender, PingCompletedEventArgs e)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075640));

            for (int i = 0; i < PrimaryMenu.Items.Count; i++)
            {
                if (((DetailEntry)PrimaryMenu.Items[i]).GetItem().EndPoints[1].Address.Equals(e.UserState))
                {
                    QueuedEvent server = ((DetailEntry)PrimaryMenu.Items[i]).GetItem();
                    server.IsPinged = true;
                    if (e.Reply != null && e.Reply.Status == IPStatus.Success)
                    {
                        server.Latency = e.Reply.RoundtripTime / 1000f;
                    }
                    ((DetailEntry)PrimaryMenu.Items[i]).SetItem(server);
                }
            }
            // With the ping column active, new latencies change the order, so the list is
            // re-sorted and the selected server kept.
            if (sortMode == ServerSortMode.Ping)
            {
                RefreshSelectedServer();
            }
            // Lets Update start a ping for the next unpinged entry.
            pingIdle = true;
        };

        // Side menu actions: extras, settings, join selected server, direct connect, leaderboard,
        // refresh, friends and back; each opens a screen on top of the lobby or acts on the list.
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.but(), null)).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            ExtrasScreen screen = new ExtrasScreen(false);
            GetScreenManager().AddScreen(screen, new PlayerIndex?(PlayerIndex.One));
        });
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.cvy(), null)).AddSelected(delegate(object sender, ClickEventArgs e)
                              {
                                  ScreenManager manager = GetScreenManager();
                                  SettingsScreen settings = new SettingsScreen();
                                  manager.AddScreen(settings, GetControllingPlayer());
                              });
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.cgy(), null)).AddSelected(OnServerChosen);
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.ceu(), null)).AddSelected(OnConnectChosen);
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.cxr(), null)).AddSelected(OnLeaderboardChosen);
        // Manual refresh; clicks within 15 seconds of the last query do nothing, and the timer
        // restarts only when a query is actually sent.
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.csn(), null)).AddSelected(delegate(object sender, ClickEventArgs e)
        {
            if (refreshTimer.Elapsed.TotalSeconds >= 15.0)
            {
                SendMasterQuery(NetworkDiagnostics.LocalAddress);
                refreshTimer.Reset();
                refreshTimer.Start();
            }
        });
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.cct(), null)).AddSelected(OnFriendsChosen);
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(OnBackRequested);
        // Horizontal spans in screen pixels over the column headings drawn by BuildMenu, each as
        // tall as the title bar.
        sortByNameRegion = new ClickableRegion(94, TitleBounds.Y, 76, TitleBounds.Height);
        sortByPasswordRegion = new ClickableRegion(420, TitleBounds.Y, 115, TitleBounds.Height);
        sortByPlayersRegion = new ClickableRegion(535, TitleBounds.Y, 140, TitleBounds.Height);
        sortByPingRegion = new ClickableRegion(675, TitleBounds.Y, 76, TitleBounds.Height);
        sortByMapRegion = new ClickableRegion(820, TitleBounds.Y, 67, TitleBounds.Height);
        sortByModeRegion = new ClickableRegion(1030, TitleBounds.Y, 153, TitleBounds.Height);
    }

    /// <summary>
    /// Rebuilds the upper-case column headings; Position is each heading's horizontal offset.
    /// </summary>
    internal override void BuildMenu()
    {
        Labels.Clear();
        Labels.Add(new Label2() { Title = ResourceStrings2.cry().ToUpper(), Position = 45 });
        Labels.Add(new Label2() { Title = ResourceStrings2.clx().ToUpper(), Position = 112 });
        Labels.Add(new Label2 { Title = ResourceStrings2.coo().ToUpper(), Position = 436 });
        Labels.Add(new Label2 { Title = ResourceStrings2.btb().ToUpper(), Position = 555 });
        Labels.Add(new Label2 { Title = ResourceStrings2.cpa().ToUpper(), Position = 685 });
        Labels.Add(new Label2 { Title = ResourceStrings2.cjm().ToUpper(), Position = 830 });
        Labels.Add(new Label2 { Title = ResourceStrings2.cdh().ToUpper(), Position = 1040 });
    }

    /// <summary>
    /// Starts the client before any message is sent. Socket errors 10048 (address already in use)
    /// and 10013 (access denied) show a message and swap this screen for the main menu; any other
    /// socket error is logged and rethrown, and an exception that is not a socket error is caught
    /// without further action.
    /// </summary>
    internal override void LoadContent()
    {
        base.LoadContent();
        try
        {
            client.Start();
        }
        catch (Exception ex)
        {
            SocketException socketError;
            if ((socketError = (ex as SocketException)) != null)
            {
                if (socketError.ErrorCode == 10048 || socketError.ErrorCode == 10013)
                {
                    GameState2.ShowMessage(ResourceStrings2.cdj(), ResourceStrings.ResolveString(474075537), MessageBoxButtons.OK, MessageBoxIcon.None);
                    GetScreenManager().RemoveScreen(this);
                    GetScreenManager().AddScreen(new MainMenuScreen2(), new PlayerIndex?(PlayerIndex.One));
                    GameContext.GetGame().SetLoading(false);
                }
                else
                {
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075565) + (SocketError) socketError.ErrorCode);
                    throw;
                }
            }
        }
        // Asks for the first server list and starts the background news fetch; the masked,
        // 170-pixel password field is created here because the prompt and Draw3 both use it.
        SendMasterQuery(NetworkDiagnostics.LocalAddress);
        StartNewsDownload();

        passwordField = new TextInputField(GameContext.WithSuffix(ResourceStrings2.coo()), password, HighlightFont) { TextWidth = 170, IsMasked = true };
        ReservedHook();
        BuildMenu();
    }

    /// <summary>
    /// Copies the chosen server's endpoints into the host fields and asks the master server to
    /// introduce this client to the server's external endpoint; it does nothing while the list is
    /// empty.
    /// </summary>
    private void RequestIntroduction()
    {
        if (PrimaryMenu.Items.Count > 0)
        {
            if (selectedServer.EndPoints == null)
            {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075467));
            }
            else if (selectedServer.EndPoints[0] == null)
            {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075407));
            }
            internalHost = selectedServer.EndPoints[0].Address.ToString();
            internalPort = selectedServer.EndPoints[0].Port;
            if (selectedServer.EndPoints[1] == null)
            {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075342));
            }
            if (selectedServer.EndPoints[1].Address != null)
            {
                externalHost = selectedServer.EndPoints[1].Address.ToString();
                externalPort = selectedServer.EndPoints[1].Port;
            }
            if (selectedServer.Name == null)
            {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075266));
            }
            selectedServerName = selectedServer.Name;
            SendPunchThrough(externalHost, externalPort);
        }
    }

    /// <summary>
    /// Drains every queued Lidgren message; Update calls it first each frame, so all network
    /// results are handled on the game thread before the other steps run.
    /// </summary>
    internal void ProcessIncomingMessages()
    {
        NetIncomingMessage message;
        while ((message = client.ReadMessage()) != null)
        {
            switch (message.MessageType)
            {
                // Unconnected data is either a list page from the master endpoint or, while the
                // password prompt is open, the host's yes-or-no answer to the password.
                case NetIncomingMessageType.UnconnectedData:
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075200));
                        if (message.SenderEndPoint.Equals(masterServerEndPoint))
                        {
                            int length = message.LengthBytes;
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075225) + length.ToString(CultureInfo.InvariantCulture));
                            // Page layout: revision byte, page index byte, page count byte, then
                            // server records until the read position reaches the end of the
                            // message.
                            byte revision;
                            if ((revision = message.ReadByte()) != listRevision)
                            {
                                serverPages.Clear();
                                listRevision = revision;
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075142) + listRevision);
                            }
                            byte page = message.ReadByte();
                            byte pageCount = message.ReadByte();
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075166) + page + ResourceStrings.ResolveString(474075178) + pageCount);
                            if (!serverPages.ContainsKey(page))
                            {
                                serverPages.Add(page, new List<QueuedEvent>());
                            }
                            else
                            {
                                serverPages[page].Clear();
                            }
                            // Fields are read in the exact order the master server writes them;
                            // reading one field differently would shift every later field in the
                            // record and in the rest of the page.
                            while (message.Position != message.LengthBits)
                            {
                                IPEndPoint internalEndPoint = message.ReadIPEndPoint();
                                IPEndPoint externalEndPoint = message.ReadIPEndPoint();
                                string name = message.ReadString();
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075186) + name);
                                bool hasPassword = message.ReadBoolean();
                                int players = message.ReadInt32();
                                int maxPlayers = message.ReadInt32();
                                float ping = message.ReadFloat();
                                string map = message.ReadString();
                                int mode = message.ReadInt32();
                                string version = message.ReadString();
                                bool pinged = false;
                                long sessionTick = message.ReadInt64();
                                bool serverFlag = message.ReadBoolean();
                                // Carries an already measured ping forward so a refresh does not
                                // make the entry ping again; it only applies when both endpoints
                                // match and the old entry was pinged.
                                for (int i = 0; i < PrimaryMenu.Items.Count; i++)
                                {
                                    if (((DetailEntry)PrimaryMenu.Items[i]).GetItem().EndPoints[0].Equals(internalEndPoint)
                                        && ((DetailEntry)PrimaryMenu.Items[i]).GetItem().EndPoints[1].Equals(externalEndPoint)
                                        && ((DetailEntry)PrimaryMenu.Items[i]).GetItem().IsPinged)
                                    {
                                        ping = ((DetailEntry)PrimaryMenu.Items[i]).GetItem().Latency;
                                        pinged = ((DetailEntry)PrimaryMenu.Items[i]).GetItem().IsPinged;
                                        break;
                                    }
                                }
                                // IsEnabled holds the password flag and IsLocked the trailing
                                // flag; the mode integer is cut to a byte before becoming a
                                // GameMode.
                                var server = new QueuedEvent
                                    {
                                        Name = name,
                                        EndPoints = new[]
                                            {
                                                internalEndPoint, externalEndPoint
                                            },
                                        IsEnabled = hasPassword,
                                        Category = (GameMode) (byte) mode,
                                        Detail = map,
                                        Capacity = maxPlayers,
                                        Count = players,
                                        Latency = ping,
                                        Version = version,
                                        IsPinged = pinged,
                                        SessionTick = sessionTick,
                                        IsLocked = serverFlag,
                                    };

                                // Servers of another version are left out, but their bytes have
                                // already been read, so the next record still starts at the right
                                // position.
                                if (version == GameState2.GetShortVersion())
                                {
                                    serverPages[page].Add(server);
                                }
                            }
                            // Rebuilds only once every page of the revision is stored; with a
                            // count of 3, pages 0 and 2 wait until page 1 arrives. A page that
                            // arrives again is cleared and refilled rather than added twice.
                            if (serverPages.Count == pageCount)
                            {
                                IPEndPoint previousEndPoint = PrimaryMenu.Items.Count > 0
                                                     ? ((DetailEntry)PrimaryMenu.Items[PrimaryMenu.selectedIndex]).GetItem().EndPoints[1]
                                                     : new IPEndPoint(0L, 0);
                                int previousIndex = PrimaryMenu.selectedIndex;
                                PrimaryMenu.Items.Clear();

                                bool found = false;
                                // When GameContext.LastTick is set, only the first server whose
                                // SessionTick equals it is listed and selected; otherwise every
                                // stored server is added in the dictionary's order.
                                if (GameContext.LastTick != -1L)
                                {
                                    foreach (List<QueuedEvent> pageServers in serverPages.Values)
                                    {
                                        foreach (QueuedEvent candidate in pageServers)
                                        {
                                            if (candidate.SessionTick == GameContext.LastTick)
                                            {
                                                PrimaryMenu.AddItem(new DetailEntry(candidate, HighlightFont)).AddSelected(OnServerChosen);
                                                found = true;
                                                PrimaryMenu.selectedIndex = 0;
                                                break;
                                            }
                                        }
                                        if (found)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    foreach (List<QueuedEvent> pageServers in serverPages.Values)
                                    {
                                        foreach (QueuedEvent entry in pageServers)
                                        {
                                            PrimaryMenu.AddItem(new DetailEntry(entry, HighlightFont)).AddSelected(OnServerChosen);
                                        }
                                    }
                                }
                                // Clamps the old index into the new list: old index 7 with 5
                                // entries gives 4, and an empty list gives 0.
                                PrimaryMenu.selectedIndex = Math.Max(0, Math.Min(previousIndex, PrimaryMenu.Items.Count - 1));

                                // With a sort active, ScrollToServer re-sorts and re-selects the
                                // remembered server; unsorted lists just search for its external
                                // endpoint.
                                if (sortMode != ServerSortMode.None)
                                {
                                    ScrollToServer(previousEndPoint);
                                }
                                else
                                {
                                    for (int i = 0; i < PrimaryMenu.Items.Count; i++)
                                    {
                                        if (((DetailEntry)PrimaryMenu.Items[i]).GetItem().EndPoints[1].Equals(previousEndPoint))
                                        {
                                            PrimaryMenu.selectedIndex = i;
                                            break;
                                        }
                                    }
                                }
                            }
                            masterServerOnline = true;
                        }
                        else if (isEnteringPassword)
                        {
                            // The host accepted the password, so the join starts at once with the
                            // sender as host; returning here leaves any further messages queued
                            // until the next Update.
                            if (message.ReadBoolean())
                            {
                                hostEndPoint = message.SenderEndPoint;
                                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474076099) + message.SenderEndPoint);
                                StartJoin();
                                GameContext.GetGame().SetLoading(true);
                                introductionReceived = false;
                                return;
                            }
                            else
                            {
                                // Rejected password: shows the status, restarts the connect timer
                                // and closes the prompt.
                                StatusText = ResourceStrings2.cff();
                                connectTimer.Reset();
                                connectTimer.Start();
                                ResetInput();
                            }
                        }
                        break;
                    }
                // Lidgren's own log messages carry one string each, copied into the game log.
                case NetIncomingMessageType.VerboseDebugMessage:
                case NetIncomingMessageType.DebugMessage:
                case NetIncomingMessageType.WarningMessage:
                case NetIncomingMessageType.ErrorMessage:
                    {
                        string text = message.ReadString();
                        GameState2.Log.BufferInfo(text);
                        break;
                    }
                // The sender of the introduction is the host's endpoint as reached through the
                // punched hole, and the token string is read and ignored. Outside the password
                // flow, continue moves to the next message and Update's join loop picks up the
                // flag; inside it, discovery is sent to the host.
                case NetIncomingMessageType.NatIntroductionSuccess:
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474076159));
                        message.ReadString();
                        hostEndPoint = message.SenderEndPoint;
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474076069) + message.SenderEndPoint);
                        introductionReceived = true;
                        if (!isConnecting) continue;
                        DiscoverHost();
                        break;
                    }
                // The first two strings are skipped; if more data follows, a host version and a
                // result byte decide whether this client may connect, and a mismatch or any result
                // other than the default ends the attempt with a status message.
                case NetIncomingMessageType.DiscoveryResponse:
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073731));
                        message.ReadString();
                        message.ReadString();
                        isConnecting = false;
                        if (message.Position != message.LengthBits)
                        {
                            string hostVersion = message.ReadString();
                            if (hostVersion != GameState2.GetShortVersion())
                            {
                                StatusText = ResourceStrings2.cvp();
                                connectTimer.Reset();
                                connectTimer.Start();
                                ResetInput();
                                break;
                            }
                            RoundResult result;
                            if ((result = (RoundResult) message.ReadByte()) != default(RoundResult))
                            {
                                StatusText = ResourceStrings2.cvt();
                                connectTimer.Reset();
                                connectTimer.Start();
                                ResetInput();
                                break;
                            }
                        }
                        // In the password flow the answer to discovery is a type-1 message
                        // carrying the password; the host replies with the unconnected boolean
                        // handled above.
                        if (isEnteringPassword)
                        {
                            var reply = client.CreateMessage();
                            reply.Write((byte)1);
                            reply.Write(password);
                            client.SendUnconnectedMessage(reply, message.SenderEndPoint);
                        }
                        break;
                    }
                default:
                    // Any other message type is only logged.
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073714) + message.MessageType + ResourceStrings.ResolveString(474073602));
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves the master address, always on port 28960, and sends a type-1 query carrying this
    /// client's short version; the master answers with the list pages.
    /// </summary>
    internal void SendMasterQuery(string address)
    {
        masterServerEndPoint = new IPEndPoint(NetUtility.Resolve(address), 28960);
        NetOutgoingMessage query = client.CreateMessage();
        query.Write((byte) 1);
        query.Write(GameState2.GetShortVersion());
        client.SendUnconnectedMessage(query, masterServerEndPoint);
    }

    /// <summary>
    /// Sends the master server a type-2 introduction request: this client's local endpoint (local
    /// address plus the client's port), the host's external endpoint and a token string. Nothing is
    /// sent when the host is empty, no local address is found or the host cannot be resolved.
    /// </summary>
    internal void SendPunchThrough(string host, int port)
    {
        if (string.IsNullOrEmpty(host))
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075991));
            return;
        }
        if (masterServerEndPoint == null)
        {
            throw new Exception(ResourceStrings.ResolveString(474075907));
        }
        NetOutgoingMessage request = client.CreateMessage();
        request.Write((byte) 2);
        // Writes every adapter, its IPv4 support, its status and its unicast addresses to the log
        // for diagnosis; the request content does not depend on this loop.
        NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074053));
        foreach (NetworkInterface adapter in interfaces)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074083) + adapter.NetworkInterfaceType);
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074096) + adapter.Supports(NetworkInterfaceComponent.IPv4));
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073989) + adapter.OperationalStatus);
            if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            {
                if (adapter.NetworkInterfaceType != NetworkInterfaceType.Unknown && adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    foreach (UnicastIPAddressInformation unicast in properties.UnicastAddresses)
                    {
                        if (unicast != null && unicast.Address != null)
                        {
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074015) + unicast.Address.AddressFamily);
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074037) + unicast.Address);
                        }
                        else
                        {
                            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073925));
                        }
                    }
                }
            }
        }
        IPAddress mask;
        // NetUtility.GetMyAddress picks the local address to report; a null result ends the
        // request without sending anything.
        IPAddress localAddress = NetUtility.GetMyAddress(out mask);
        if (localAddress == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075958));
            return;
        }
        request.Write(new IPEndPoint(localAddress, client.Port));
        IPAddress remoteAddress = NetUtility.Resolve(host);
        if (remoteAddress == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075877));
            return;
        }
        var remoteEndPoint = new IPEndPoint(remoteAddress, port);
        request.Write(remoteEndPoint);
        request.Write(ResourceStrings.ResolveString(474075798));
        client.SendUnconnectedMessage(request, masterServerEndPoint);
    }

    /// <summary>
    /// While the prompt is open, scroll handling goes to HandleMouseClicks so that confirming the
    /// password is still seen.
    /// </summary>
    internal override void HandleScroll()
    {
        if (isEnteringPassword)
        {
            HandleMouseClicks();
            return;
        }
        base.HandleScroll();
    }

    /// <summary>
    /// While the prompt is open, only Escape is handled, and it closes the prompt.
    /// </summary>
    internal override void HandleInput(InputSnapshot input)
    {
        if (isEnteringPassword)
        {
            PlayerIndex playerIndex;
            if (input.WasEscapePressed(GetControllingPlayer(), out playerIndex))
            {
                ResetInput();
            }
            return;
        }
        base.HandleInput(input);
    }

    /// <summary>
    /// A left click outside the prompt goes to the base class. Holding the confirm binding either
    /// submits the prompt or passes pending chat text on; the refresh binding follows the same
    /// 15-second limit as the refresh menu entry.
    /// </summary>
    protected override void HandleMouseClicks()
    {
        if (InputBindings.IsMouseLeftDown() && !isEnteringPassword)
        {
            base.HandleMouseClicks();
            return;
        }

        if (InputBindings.IsButton4096Held())
        {
            if (isEnteringPassword || (!string.IsNullOrEmpty(Input.Text) && !InputBindings.IsMouseLeftDown()))
            {
                if (isEnteringPassword)
                {
                    if (InputBindings.IsButton4096Held())
                    {
                        // Stores the typed password, then asks for an introduction and enters the
                        // connect loop that Update drives every 5 seconds.
                        password = passwordField.Text;
                        passwordField.EndEdit();

                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075812) + selectedServer.EndPoints);
                        RequestIntroduction();
                        StatusText = ResourceStrings2.dci() + ResourceStrings.ResolveString(474076782);
                        isConnecting = true;
                    }
                    else
                    {
                        ResetInput();
                    }
                }
                else if (IsDirty)
                {
                    base.HandleMouseClicks();
                }
            }
            else
            {
                base.HandleMouseClicks();
            }
        }

        if (InputBindings.IsBinding39Down())
        {
            if (refreshTimer.Elapsed.TotalSeconds >= 15.0)
            {
                SendMasterQuery(NetworkDiagnostics.LocalAddress);
                refreshTimer.Reset();
                refreshTimer.Start();
            }
        }
    }

    /// <summary>
    /// Closes the password prompt before the base class resets chat input.
    /// </summary>
    protected override void ResetInput()
    {
        if (isEnteringPassword)
        {
            isEnteringPassword = false;
        }
        base.ResetInput();
    }

    /// <summary>
    /// Clears the status text and joins only while the list has entries, since JoinSelectedServer
    /// indexes into it.
    /// </summary>
    private void StartJoin()
    {
        StatusText = null;
        if (PrimaryMenu.Items.Count > 0)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075762) + hostEndPoint);
            JoinSelectedServer();
        }
    }

    /// <summary>
    /// Prefers the external host and port in the stored host fields, sends a discovery request to
    /// hostEndPoint and restarts the connect timer, so Update sends again after 5 seconds without
    /// an answer.
    /// </summary>
    private void DiscoverHost()
    {
        internalHost = string.IsNullOrEmpty(externalHost) ? internalHost : externalHost;
        internalPort =  string.IsNullOrEmpty(externalHost) ? internalPort : externalPort;
        client.DiscoverKnownPeer(hostEndPoint);
        connectTimer.Reset();
        connectTimer.Start();
    }

    /// <summary>
    /// Builds GameOptions from hostEndPoint, then pushes a HostScreen and removes the lobby. The
    /// password is emptied when the highlighted entry has no password flag; a NetworkException from
    /// the HostScreen constructor shows a message with the port and keeps the lobby open.
    /// </summary>
    private void JoinSelectedServer()
    {
        if (!((DetailEntry)PrimaryMenu.Items[PrimaryMenu.selectedIndex]).GetItem().IsEnabled) password = string.Empty;
        if (hostEndPoint == null) GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075680));
        if (password == null) GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474075706));

        var options = new GameOptions { Address = hostEndPoint.Address, IsHost = false, IsLocal = false, Password = password, Port = hostEndPoint.Port, ServerName = selectedServerName, ClientId = GameState2.ClientId };
        ResetChatView();
        try
        {
            var hostScreen = new HostScreen(options, true);
            GetScreenManager().AddScreen(hostScreen, new PlayerIndex?(PlayerIndex.One));
            GetScreenManager().RemoveScreen(this);
        }
        catch (NetworkException)
        {
            GameState2.ShowMessage(string.Format(ResourceStrings2.cvw(), options.Port), ResourceStrings.ResolveString(474073803), MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }

    /// <summary>
    /// Opens the direct-connect screen on top; the lobby stays underneath.
    /// </summary>
    private void OnConnectChosen(object sender, ClickEventArgs e)
    {
        ResetChatView();
        var connectScreen = new ConnectScreen();
        GetScreenManager().AddScreen(connectScreen, new PlayerIndex?(PlayerIndex.One));
    }

    /// <summary>
    /// The leaderboard gets this screen's chat, user list and target, and the session's chat
    /// channel is pointed at the same chat.
    /// </summary>
    private void OnLeaderboardChosen(object sender, ClickEventArgs e)
    {
        var leaderboard = new LeaderboardScreen();
        GetScreenManager().AddScreen(leaderboard, GetControllingPlayer());
        leaderboard.Chat = Chat;
        leaderboard.Users = Users;
        leaderboard.Target = Target;
        GameSession.GameChat = Chat.Channel;
    }

    /// <summary>
    /// The friends menu is given the same chat state as the leaderboard.
    /// </summary>
    private void OnFriendsChosen(object sender, ClickEventArgs e)
    {
        var friends = new FriendsMenu();
        GetScreenManager().AddScreen(friends, GetControllingPlayer());
        friends.Chat = Chat;
        friends.Users = Users;
        friends.Target = Target;
        GameSession.GameChat = Chat.Channel;
    }

    /// <summary>
    /// Turns the prompt on: closes chat input and removes it from the menu, then empties and
    /// focuses the password field so keystrokes go to it.
    /// </summary>
    private void ShowPasswordPrompt()
    {
        isEnteringPassword = true;
        IsDirty = false;
        Input.EndEdit();
        if (Menu.Items.Contains(Input))
        {
            Menu.RemoveItem(Input);
        }
        passwordField.Text = string.Empty;
        passwordField.Select(PlayerIndex.One);
        passwordField.BeginEdit();
    }

    /// <summary>
    /// Back closes the password prompt rather than leaving the lobby.
    /// </summary>
    protected override void HandleBack(PlayerIndex playerIndex)
    {
        if (isEnteringPassword) ResetInput();
        else base.HandleBack(playerIndex);
    }

    /// <summary>
    /// Per-frame order: network messages, the join loop (which returns early), the base update,
    /// sort clicks, pinging, the connect loop (which also returns early), then the hook timer,
    /// automatic refresh and news fade.
    /// </summary>
    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        ProcessIncomingMessages();
        // Join loop: every 5 seconds without an introduction asks for another one. The fourth
        // timeout (about 20 seconds: counts 0, 1, 2, then 3 > 2) stops loading, resets the count
        // and joins the server's external endpoint directly.
        if (GameContext.GetGame().IsLoading() && joinRequested)
        {
            if (!introductionReceived)
            {
                retryElapsedSeconds += (float) gameTime.ElapsedGameTime.TotalSeconds;
                if (retryElapsedSeconds >= 5f)
                {
                    retryElapsedSeconds = 0f;
                    if (retryCount > 2)
                    {
                        GameContext.GetGame().SetLoading(false);
                        StatusText = ResourceStrings2.dae();
                        GameState2.Log.BufferInfo(StatusText);
                        GameState2.Log.FlushToFile();
                        retryCount = 0;
                        hostEndPoint = selectedServer.EndPoints[1];
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078687) + ((DetailEntry)PrimaryMenu.Items[PrimaryMenu.selectedIndex]).GetItem().EndPoints[1]);
                        StartJoin();
                        return;
                    }
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078620) + selectedServer.EndPoints);
                    RequestIntroduction();
                    retryCount++;
                    return;
                }
            }
            else
            {
                // An introduction arrived, so the join uses the endpoint it came from; clearing
                // the flag stops a second join on the next frame.
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078564) + hostEndPoint);
                StartJoin();
                introductionReceived = false;
            }
            return;
        }

        // The base update is skipped while the prompt is open, and chat input is closed again
        // every frame so it cannot take focus from the password field.
        UpdateBase = !isEnteringPassword;
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        if (isEnteringPassword)
        {
            passwordField.UpdateFade(this, true, gameTime);
            IsDirty = false;
            Input.EndEdit();
        }
        else
        {
            // A heading clicked for the first time sorts ascending, except players, which start
            // descending so the fullest servers come first; clicking the same heading again flips
            // the direction. Clearing Toggled makes one click count once.
            sortByNameRegion.HandleClick();
            sortByPasswordRegion.HandleClick();
            sortByPingRegion.HandleClick();
            sortByPlayersRegion.HandleClick();
            sortByMapRegion.HandleClick();
            sortByModeRegion.HandleClick();
            if (sortByNameRegion.Toggled)
            {
                if (sortMode != ServerSortMode.Name)
                {
                    sortMode = ServerSortMode.Name;
                    sortDirection = 1;
                }
                else
                {
                    sortDirection *= -1;
                }
                RefreshSelectedServer();
                sortByNameRegion.Toggled = false;
            }
            if (sortByPasswordRegion.Toggled)
            {
                if (sortMode != ServerSortMode.Password)
                {
                    sortMode = ServerSortMode.Password;
                    sortDirection = 1;
                }
                else
                {
                    sortDirection *= -1;
                }
                RefreshSelectedServer();
                sortByPasswordRegion.Toggled = false;
            }
            if (sortByPlayersRegion.Toggled)
            {
                if (sortMode != ServerSortMode.Players)
                {
                    sortMode = ServerSortMode.Players;
                    sortDirection = -1;
                }
                else
                {
                    sortDirection *= -1;
                }
                RefreshSelectedServer();
                sortByPlayersRegion.Toggled = false;
            }
            if (sortByPingRegion.Toggled)
            {
                if (sortMode != ServerSortMode.Ping)
                {
                    sortMode = ServerSortMode.Ping;
                    sortDirection = 1;
                }
                else
                {
                    sortDirection *= -1;
                }
                RefreshSelectedServer();
                sortByPingRegion.Toggled = false;
            }
            if (sortByMapRegion.Toggled)
            {
                if (sortMode != ServerSortMode.Map)
                {
                    sortMode = ServerSortMode.Map;
                    sortDirection = 1;
                }
                else
                {
                    sortDirection *= -1;
                }
                RefreshSelectedServer();
                sortByMapRegion.Toggled = false;
            }
            if (sortByModeRegion.Toggled)
            {
                if (sortMode != ServerSortMode.Mode)
                {
                    sortMode = ServerSortMode.Mode;
                    sortDirection = 1;
                }
                else
                {
                    sortDirection *= -1;
                }
                RefreshSelectedServer();
                sortByModeRegion.Toggled = false;
            }
        }

        // Starts at most one ping per frame, for the first unpinged entry; the next one waits
        // until the completion handler sets pingIdle again.
        if (pingIdle)
        {
            foreach (MenuItem item in PrimaryMenu.Items)
            {
                QueuedEvent server = ((DetailEntry)item).GetItem();
                if (!server.IsPinged)
                {
                    PingServer(server);
                    break;
                }
            }
        }

        // Connect loop: timeouts 1 to 3 (5 to 15 seconds) ask for another introduction, timeouts 4
        // to 6 send discovery straight to hostEndPoint, and the seventh (about 35 seconds) clears
        // isConnecting, closes the prompt and shows a failure status.
        if (isConnecting)
        {
            if (!introductionReceived)
            {
                retryElapsedSeconds += (float) gameTime.ElapsedGameTime.TotalSeconds;
                if (retryElapsedSeconds >= 5f)
                {
                    retryElapsedSeconds = 0f;
                    retryCount++;
                    if (retryCount > 6)
                    {
                        isConnecting = false;
                        retryCount = 0;
                        ResetInput();
                        StatusText = ResourceStrings2.daf();
                    }
                    if (retryCount > 3)
                    {
                        DiscoverHost();
                        return;
                    }
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078468) + selectedServer.EndPoints);
                    RequestIntroduction();
                    return;
                }
            }
            else
            {
                // After the introduction, discovery is repeated whenever 5 seconds pass without a
                // response, because DiscoverHost restarts the timer each time.
                TimeSpan elapsed = connectTimer.Elapsed;
                if (elapsed.TotalSeconds > 5.0)
                {
                    DiscoverHost();
                }
            }
            return;
        }

        // Adds the frame's minutes and calls ReservedHook again once 5 have passed.
        hookElapsedMinutes += (float) gameTime.ElapsedGameTime.TotalMinutes;
        if (hookElapsedMinutes >= 5f)
        {
            ReservedHook();
            hookElapsedMinutes = 0f;
        }
        RefreshServerListIfDue();
        UpdateNewsFade(gameTime);
    }

    /// <summary>
    /// After a headline has been shown for 2 seconds, its opacity drops by 0.1 every 250 ms, so it
    /// fades out in about 2.5 seconds. Subtracting each counter from itself sets it to zero. When
    /// opacity reaches zero the idle time restarts, and DrawNews moves on to the next headline.
    /// </summary>
    private void UpdateNewsFade(GameTime gameTime)
    {
        idleMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
        if (idleMilliseconds > 2000.0)
        {
            scrollMilliseconds += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (scrollMilliseconds > 250.0)
            {
                newsFadeAlpha -= 0.1f;
                scrollMilliseconds -= scrollMilliseconds;
            }
            if (newsFadeAlpha <= 0f)
            {
                idleMilliseconds -= idleMilliseconds;
            }
        }
    }

    /// <summary>
    /// Automatic refresh every 30 seconds, sharing the timer with the manual refresh.
    /// </summary>
    private void RefreshServerListIfDue()
    {
        if (refreshTimer.Elapsed.TotalSeconds >= 30.0)
        {
            SendMasterQuery(NetworkDiagnostics.LocalAddress);
            refreshTimer.Reset();
            refreshTimer.Start();
        }
    }

    /// <summary>
    /// Under the list lock, moves to the next headline once the current one has faded, wrapping
    /// back to 0, and draws it green at the current opacity. With no headlines the index is set
    /// back to 0 and nothing is drawn.
    /// </summary>
    private void DrawNews(SpriteBatch spriteBatch)
    {
        List<string> lines = newsLines;
        bool lockTaken = false;
        try
        {
            Monitor.Enter(lines, ref lockTaken);
            if (newsFadeAlpha <= 0f)
            {
                newsIndex++;
                if (newsIndex >= newsLines.Count)
                {
                    newsIndex = 0;
                }
                newsFadeAlpha = 1f;
            }
            if (newsLines.Count > 0)
            {
                if (newsIndex < 0 || newsIndex >= newsLines.Count)
                {
                    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078408) + newsLines.Count + ResourceStrings.ResolveString(474078432) + newsIndex);
                }
                spriteBatch.DrawString(HighlightFont, newsLines[newsIndex], new Vector2(420f, DividerBounds.Y + 4), Color.LightGreen*newsFadeAlpha);
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(lines);
            }
        }
    }

    /// <summary>
    /// Runs DownloadNews on a BackgroundWorker so the web request does not block the game loop.
    /// </summary>
    private void StartNewsDownload()
    {
        var worker = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
        worker.DoWork += DownloadNews;
        worker.RunWorkerAsync();
    }

    /// <summary>
    /// Fetches the news feed with a 5-second timeout and loads it with no XmlResolver, so the
    /// parser resolves no external resources. Each of the first five matching items becomes one
    /// line, an optional date prefix plus the title, added under the list lock. Any exception is
    /// caught silently, and the news simply stays empty.
    /// </summary>
    private void DownloadNews(object sender, DoWorkEventArgs e)
    {
        try
        {
            WebRequest request = WebRequest.Create(ResourceStrings.ResolveString(474078457));
            request.Timeout = 5000;
            WebResponse response = request.GetResponse();
            Stream stream = response.GetResponseStream();
            if (stream != null)
            {
                var document = new XmlDocument { XmlResolver = null };
                document.Load(stream);
                XmlNodeList items = document.SelectNodes(ResourceStrings.ResolveString(474078282));
                if (items != null)
                {
                    // Takes at most five items; XmlNodeList.Item returns null past the end, and
                    // those positions are skipped.
                    for (int i = 0; i < 5; i++)
                    {
                        XmlNode item = items.Item(i);
                        if (item != null)
                        {
                            XmlNode titleNode = item.SelectSingleNode(ResourceStrings.ResolveString(474078305));
                            XmlNode dateNode = item.SelectSingleNode(ResourceStrings.ResolveString(474078325));
                            string line = string.Empty;
                            DateTime published;
                            // The date is parsed with the invariant culture; if the date is
                            // missing or cannot be parsed, the line is just the title.
                            if (dateNode != null && DateTime.TryParse(dateNode.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.None, out published))
                            {
                                line = ResourceStrings.ResolveString(474075632) + published.ToShortDateString() + ResourceStrings.ResolveString(474078331);
                            }
                            line += titleNode != null ? titleNode.InnerText : string.Empty;
                            // Line breaks become spaces so each headline draws on a single line.
                            line = line.Replace('\n', ' ');
                            bool lockTaken = false;
                            List<string> lines = null;
                            try
                            {
                                Monitor.Enter(lines = newsLines, ref lockTaken);
                                newsLines.Add(line);
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    Monitor.Exit(lines);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Draws a yellow notice when no servers are listed.
    /// </summary>
    private void DrawEmptyListNotice(SpriteBatch spriteBatch)
    {
        if (PrimaryMenu.Items.Count == 0)
        {
            spriteBatch.DrawString(HighlightFont, ResourceStrings.ResolveString(474078220) + ResourceStrings2.cni().ToUpper() + ResourceStrings.ResolveString(474078220), new Vector2(130f, 120f), Color.Yellow);
        }
    }

    /// <summary>
    /// Draws the status caption, then the online or offline word right after the caption's measured
    /// width, in green-yellow or red.
    /// </summary>
    private void DrawMasterServerStatus(SpriteBatch spriteBatch)
    {
        string caption = ResourceStrings2.ckc();
        spriteBatch.DrawString(HighlightFont,  caption, new Vector2(36f, DividerBounds.Y + 4), Color.White);
        int captionWidth = (int) HighlightFont.MeasureString(caption).X;
        Color statusColor;
        string status;
        if (masterServerOnline)
        {
            statusColor = Color.GreenYellow;
            status = ResourceStrings2.cnx();
        }
        else
        {
            statusColor = Color.Red;
            status = ResourceStrings2.cns();
        }
        spriteBatch.DrawString(HighlightFont, status, new Vector2(36 + captionWidth, DividerBounds.Y + 4), statusColor);
    }

    /// <summary>
    /// Draws the fixed 400 by 150 password panel at (440, 110) with a 4-pixel lime border. Title
    /// and hint are centred horizontally: for a 120-pixel text the x is 440 + 200 - 60 = 580. The
    /// field sits 64 pixels in and 50 down.
    /// </summary>
    internal void DrawHostPanel(SpriteBatch spriteBatch, GameTime gameTime)
    {
        passwordPanelBounds.X = 440;
        passwordPanelBounds.Y = 110;
        passwordPanelBounds.Width = 400;
        passwordPanelBounds.Height = 150;
        string hint = ResourceStrings2.cqn();
        string title = ResourceStrings2.byt();
        spriteBatch.Draw(SpriteHelper.atlasTexture, passwordPanelBounds, HudSourceRects.TankSheetPanel, Color.White);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(passwordPanelBounds.X - 4, passwordPanelBounds.Y - 4, passwordPanelBounds.Width + 8, passwordPanelBounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        spriteBatch.DrawString(HighlightFont, hint, new Vector2(passwordPanelBounds.Left + (passwordPanelBounds.Width / 2 - HighlightFont.MeasureString(hint).X / 2f), passwordPanelBounds.Top + 96), Color.Yellow * 0.9f);
        spriteBatch.DrawString(HighlightFont, title, new Vector2(passwordPanelBounds.Left + (passwordPanelBounds.Width / 2 - HighlightFont.MeasureString(title).X / 2f), passwordPanelBounds.Top + 4), Color.Yellow);
        passwordField.Position = new Vector2(passwordPanelBounds.Left + 64, passwordPanelBounds.Top + 50);
        passwordField.Draw2(true, gameTime, 0f, GetTransitionPosition() != 0f);
    }

    /// <summary>
    /// Draws the base screen first, then every overlay in one sprite batch, with the password panel
    /// last so it covers the list.
    /// </summary>
    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
        spriteBatch.Begin();
        passwordField.UpdateBounds(0f);
        DrawEmptyListNotice(spriteBatch);
        DrawMasterServerStatus(spriteBatch);
        DrawNews(spriteBatch);
        if (isEnteringPassword)
        {
            DrawHostPanel(spriteBatch, gameTime);
        }
        spriteBatch.End();
    }

    /// <summary>
    /// Pings the server's external address with a 3000 ms timeout, passing the address as user
    /// state so the completion handler can find the matching entries; if SendAsync throws, pingIdle
    /// is restored and a later frame tries again.
    /// </summary>
    private void PingServer(QueuedEvent server)
    {
        try
        {
            pinger.SendAsync(server.EndPoints[1].Address, 3000, server.EndPoints[1].Address);
            pingIdle = false;
        }
        catch (Exception)
        {
            pingIdle = true;
        }
    }

    internal bool TrySelectServerFromAddress(string address)
    {
        if (address == null) return false;
        string[] parts = address.Split(':');
        if (parts.Length < 2) return false;
        IPAddress ipAddress;
        if (!IPAddress.TryParse(parts[0], out ipAddress)) return false;
        if (parts[1].IndexOf(' ') < 0) return false;
        int port;
        if (!int.TryParse(parts[1].Substring(0, parts[1].IndexOf(' ')), out port)) return false;
        var endPoint = new IPEndPoint(ipAddress, port);
        string name = parts[1].Substring(parts[1].IndexOf(' ') + 1);
        foreach (MenuItem item in PrimaryMenu.Items)
        {
            QueuedEvent server = ((DetailEntry)item).GetItem();
            if (server.EndPoints[0].Equals(endPoint) || server.EndPoints[1].Equals(endPoint))
            {
                if (server.Name == name)
                {
                    selectedServer = server;
                    joinRequested = true;
                    if (server.IsEnabled)
                    {
                        ShowPasswordPrompt();
                    }
                    else
                    {
                        RequestIntroduction();
                    }
                    GameContext.GetGame().SetLoading(!server.IsEnabled);
                    bool selected = true;
                    return selected;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Re-sorts the list while keeping the currently selected server selected.
    /// </summary>
    internal void RefreshSelectedServer()
    {
        if (PrimaryMenu.Items.Count > 0)
        {
            ScrollToServer(((DetailEntry)PrimaryMenu.Items[PrimaryMenu.selectedIndex]).GetItem().EndPoints[1]);
        }
    }

    /// <summary>
    /// Sorts with CompareServers and selects the entry whose external endpoint matches; if none
    /// matches, the index stays where it was. A selection outside the visible window is centred: 20
    /// entries, 8 visible and selection 15 give a first index of min(20-8, 15-4) = 11 and a last
    /// index of 19.
    /// </summary>
    internal void ScrollToServer(IPEndPoint endPoint)
    {
        PrimaryMenu.Items.Sort(CompareServers);
        for (int i = 0; i < PrimaryMenu.Items.Count; i++)
        {
            if (((DetailEntry)PrimaryMenu.Items[i]).GetItem().EndPoints[1].Equals(endPoint))
            {
                PrimaryMenu.selectedIndex = i;
                break;
            }
        }
        if (PrimaryMenu.selectedIndex < PrimaryMenu.GetFirstVisibleIndex() || PrimaryMenu.selectedIndex >= PrimaryMenu.GetLastVisibleIndex())
        {
            if (PrimaryMenu.Items.Count == 0)
            {
                PrimaryMenu.SetLastVisibleIndex(0);
                PrimaryMenu.SetFirstVisibleIndex(0);
                return;
            }
            PrimaryMenu.SetFirstVisibleIndex(Math.Max(0, Math.Min(PrimaryMenu.Items.Count - Menu.VisibleCount, PrimaryMenu.selectedIndex - (Menu.VisibleCount / 2))));
            if (PrimaryMenu.GetFirstVisibleIndex() < 0)
            {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078229) + PrimaryMenu.GetFirstVisibleIndex());
            }
            PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.Items.Count, PrimaryMenu.GetFirstVisibleIndex() + Menu.VisibleCount));
        }
    }

    /// <summary>
    /// Starts a join for the highlighted entry. Password servers open the prompt and do not show
    /// loading yet; open servers ask for an introduction and show loading, which lets Update's join
    /// loop poll for the result.
    /// </summary>
    internal void OnServerChosen(object sender, ClickEventArgs e)
    {
        if (PrimaryMenu.Items.Count != 0 && PrimaryMenu.selectedIndex <= PrimaryMenu.Items.Count - 1)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474078258) + PrimaryMenu.selectedIndex + ResourceStrings.ResolveString(474079204));
            selectedServer = ((DetailEntry)PrimaryMenu.Items[PrimaryMenu.selectedIndex]).GetItem();
            joinRequested = true;
            if (selectedServer.IsEnabled)
            {
                ShowPasswordPrompt();
                return;
            }
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474079212) + selectedServer.EndPoints);
            RequestIntroduction();
            GameContext.GetGame().SetLoading(true);
        }
    }

    internal void ReservedHook()
    {
    }

    /// <summary>
    /// Background work handler that reads the latest platform version from the update service and
    /// compares it with this build as invariant-culture decimals, so "1.6" beats "1.5"; a newer
    /// version adds an orange notice to the chat log, and any failure is only logged.
    /// </summary>
    internal void CheckForUpdates(object sender, DoWorkEventArgs e)
    {
        try
        {
            string latestVersion;
            using (var updates = new UpdatesClient(ResourceStrings.ResolveString(474079146), GameState2.GetClientDataPath()))
            {
                latestVersion = updates.GetPlatformVersion(GuncraftDataService.UserInfo.Client.Desura);
            }

            if (latestVersion != null && Convert.ToDecimal(latestVersion.Trim(), CultureInfo.InvariantCulture.NumberFormat) > Convert.ToDecimal(GameState2.GetShortVersion(), CultureInfo.InvariantCulture.NumberFormat))
            {
                Users.AddLogMessage(new ChatMessage(0, null, ResourceStrings2.cmg(), default(ChatKind)), ChatLayout.LogBounds.Width, Color.Orange, Color.Orange);
            }
        }
        catch (Exception ex)
        {
            GameState2.Log.BufferInfo(ex);
        }
    }

    /// <summary>
    /// Comparison used by List.Sort, which is unstable, so equal entries may swap places. Name and
    /// map use string CompareTo; the password column puts servers without a password first when
    /// ascending; players ties such as 5/8 and 5/16 fall back to capacity; latency compares
    /// seconds. Mode and None both compare the game mode.
    /// </summary>
    internal int CompareServers(MenuItem first, MenuItem second)
    {
        QueuedEvent left = ((DetailEntry)first).GetItem();
        QueuedEvent right = ((DetailEntry)second).GetItem();
        switch (sortMode)
        {
            case ServerSortMode.Name:
                return sortDirection * left.Name.CompareTo(right.Name);
            case ServerSortMode.Password:
                return sortDirection * left.IsEnabled.CompareTo(right.IsEnabled);
            case ServerSortMode.Players:
                {
                    if (left.Count == right.Count)
                    {
                        return sortDirection * left.Capacity.CompareTo(right.Capacity);
                    }
                    return sortDirection * left.Count.CompareTo(right.Count);
                }
            case ServerSortMode.Ping:
                return sortDirection * left.Latency.CompareTo(right.Latency);
            case ServerSortMode.Map:
                return sortDirection * left.Detail.CompareTo(right.Detail);
            default:
                return sortDirection * left.Category.CompareTo(right.Category);
        }
    }
}
