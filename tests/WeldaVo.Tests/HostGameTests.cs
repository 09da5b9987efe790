using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lidgren.Network;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.GuncraftResources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The server window's hosting jobs, driven as LobbyForm drives GameServer; a Lidgren client on loopback plays the game client.
public sealed partial class HostGameTests : IDisposable
{
    private const int LanPort = 20500;
    private const uint MapHash = 0x1234;
    private GameServer server;
    private NetClient client;

    // LobbyForm's constructor, HostServer (local game) and setup_server_settings with the window's defaults.
    private GameServer Host(string password, GameMode mode, int maxPlayers, int scoreLimit = 10)
    {
        AppState.LoadState();
        ChunkQueries.ResetState();
        ServerInfo info = new ServerInfo { Description = string.Empty, Address = null, IsLocal = true, IsPasswordProtected = true, GameVersion = password, HostName = "Host", Port = LanPort };
        server = new GameServer(info, true);
        server.SetMapLocked(MapHash, "Map");
        byte type = (byte) mode;
        server.ApplyGameSettingsLocked(mode, maxPlayers, true, 15, scoreLimit, 0, GlobalState.DefaultInput.ShowAmmo[type], false, GlobalState.DefaultInput.EnabledByMode[type], GlobalState.DefaultInput.IsScoreBased[type], GlobalState.DefaultInput.TimeLimits[type], false, true, false, 1f);
        return server;
    }

    private static NetClient StartClient()
    {
        NetPeerConfiguration config = new NetPeerConfiguration(NetworkHelper.AppName);
        config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
        config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        NetClient peer = new NetClient(config);
        peer.Start();
        return peer;
    }

    // The game client's hail (GameSession2.ConnectToServer): name, pre-order owner, is host.
    private static void Connect(NetClient peer, string name, bool owner)
    {
        NetOutgoingMessage hail = peer.CreateMessage();
        hail.Write(name);
        hail.Write(owner);
        hail.Write(false);
        peer.Connect("127.0.0.1", LanPort, hail);
    }

    private static NetIncomingMessage Next(NetPeer peer, Func<NetIncomingMessage, bool> match, string what = "message", int seconds = 5)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            NetIncomingMessage message;
            while ((message = peer.ReadMessage()) != null)
            {
                if (match(message))
                    return message;
            }
            Thread.Sleep(5);
        }
        throw new TimeoutException("no " + what);
    }

    private static NetIncomingMessage Data(NetPeer peer, MessageType type, int seconds = 5)
    {
        return Next(peer, m => m.MessageType == NetIncomingMessageType.Data && m.PeekByte() == (byte) type, type.ToString(), seconds);
    }

    private static NetIncomingMessage Status(NetPeer peer, NetConnectionStatus status)
    {
        return Next(peer, m => m.MessageType == NetIncomingMessageType.StatusChanged && m.PeekByte() == (byte) status);
    }

    private static void Send(NetClient peer, MessageType type, byte index, Action<NetOutgoingMessage> write)
    {
        NetOutgoingMessage message = peer.CreateMessage();
        message.Write((byte) type);
        message.Write(index);
        write(message);
        peer.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 0);
    }

    public void Dispose()
    {
        if (client != null)
            client.Shutdown("bye");
        if (second != null)
            second.Shutdown("bye");
        if (server != null)
        {
            server.RequestRestart();
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (server.Server.Status != NetPeerStatus.NotRunning && DateTime.UtcNow < end)
                Thread.Sleep(10);
        }
        AppState.FlaggedNames.Remove("BANNED");
        if (exeFolder != null)
            ActiveFolder.SetValue(null, exeFolder);
    }

    [Fact]
    public void LanGameAnswersDiscoveryChecksThePasswordAndAdmitsTheClient()
    {
        Host("secret", GameMode.DeathMatch, 16);
        client = StartClient();

        client.DiscoverKnownPeer("127.0.0.1", LanPort);
        NetIncomingMessage response = Next(client, m => m.MessageType == NetIncomingMessageType.DiscoveryResponse);
        Assert.Equal("Host", response.ReadString());
        Assert.Equal("Protected", response.ReadString());
        Assert.Equal(AppState.GetMajorMinorVersion(), response.ReadString());
        Assert.Equal(0, response.ReadByte());

        foreach (string password in new[] { "wrong", "secret" })
        {
            NetOutgoingMessage check = client.CreateMessage();
            check.Write((byte) 1);
            check.Write(password);
            client.SendUnconnectedMessage(check, "127.0.0.1", LanPort);
            Assert.Equal(password == "secret", Next(client, m => m.MessageType == NetIncomingMessageType.UnconnectedData).ReadBoolean());
        }

        Connect(client, "Player", true);
        Status(client, NetConnectionStatus.Connected);
        Assert.Equal(1, server.Server.ConnectionsCount);
    }

    public enum Deny { BannedName, FullServer, OnslaughtWithoutOwnership }

    [Theory]
    [InlineData(Deny.BannedName)]
    [InlineData(Deny.FullServer)]
    [InlineData(Deny.OnslaughtWithoutOwnership)]
    public void ConnectionIsDenied(Deny reason)
    {
        Host(string.Empty, reason == Deny.OnslaughtWithoutOwnership ? GameMode.Onslaught : GameMode.DeathMatch, reason == Deny.FullServer ? 1 : 16);
        AppState.FlaggedNames.Add("BANNED");
        if (reason == Deny.FullServer)
        {
            NetClient first = StartClient();
            try
            {
                Connect(first, "First", true);
                Status(first, NetConnectionStatus.Connected);
                DeniedWith(DenyMessages.Message1061(), "Second", true);
            }
            finally
            {
                first.Shutdown("bye");
            }
        }
        else if (reason == Deny.BannedName)
            DeniedWith(DenyMessages.Message064(), "banned", true);
        else
            DeniedWith(StringTable.ckg(-916698604), "Player", false);
    }

    private void DeniedWith(string expected, string name, bool owner)
    {
        client = StartClient();
        Connect(client, name, owner);
        NetIncomingMessage status = Status(client, NetConnectionStatus.Disconnected);
        status.ReadByte();
        Assert.Equal(expected, status.ReadString());
    }

    [Fact]
    public void JoinedClientPlaysAMatchFromLobbyToGameOverAndTheNextMap()
    {
        Host(string.Empty, GameMode.LavaSurvival, 16);
        lock (server.SyncRoot)
            server.Match.reconnectSeconds = 0; // no pre-game wait
        client = StartClient();
        Connect(client, "Player", true);

        NetIncomingMessage indexMessage = Data(client, MessageType.Index);
        indexMessage.ReadByte();
        byte me = indexMessage.ReadByte();
        NetIncomingMessage settings = Data(client, MessageType.GameSettings);
        settings.ReadByte();
        Assert.Equal((byte) GameMode.LavaSurvival, settings.ReadByte());
        NetIncomingMessage map = Data(client, MessageType.Map);
        map.ReadByte();
        Assert.Equal(MapHash, map.ReadUInt32());

        Send(client, MessageType.DataSyncEnd, me, m => { }); // the map is there: the lobby asks for the custom guns
        Data(client, MessageType.CustomGunList);
        Send(client, MessageType.CustomGunList, me, m => { });
        Send(client, MessageType.ChooseInitialClass, me, m => { m.Write(false); m.Write((byte) 0); });
        Data(client, MessageType.ChooseInitialClass);
        Send(client, MessageType.Chat, me, m => { m.Write("hello"); m.Write(false); });
        NetIncomingMessage chat = Data(client, MessageType.Chat);
        chat.ReadByte();
        Assert.Equal(me, chat.ReadByte());
        Assert.Equal("hello", chat.ReadString());
        Send(client, MessageType.Ready, me, m => m.Write(true));
        Data(client, MessageType.Ready);
        Send(client, MessageType.Team, me, m => { m.Write((byte) TeamSide.XYZ_Solo); m.Write((byte) 0); m.Write(false); });
        Data(client, MessageType.Team);
        Send(client, MessageType.AdminCommand, me, m => { m.Write((byte) AdminCommands.XYZ_ListAdmins); m.Write(string.Empty); });
        chat = Data(client, MessageType.Chat);
        chat.ReadByte();
        chat.ReadByte();
        Assert.StartsWith(GuncraftStrings.Admins, chat.ReadString());
        Send(client, MessageType.EmptyMap, me, m => { m.Write(2U); m.Write(2U); m.Write(false); m.Write(false); m.Write(false); });
        Data(client, MessageType.EmptyMap);

        // LobbyForm.CheckGameSession when the countdown runs out (LAN: no game id).
        server.StartNewMatchLocked(-1L, byte.MaxValue, MapHash);
        Data(client, MessageType.DataSyncStart);
        Send(client, MessageType.DataSyncEnd, me, m => { });
        Data(client, MessageType.StartGame);

        Send(client, MessageType.PlayerState, me, m => { m.Write((ushort) 1); m.Write((ushort) 2); m.Write((ushort) 3); m.Write((byte) 4); m.Write((byte) 5); m.Write((byte) 0); m.Write((byte) 0); m.Write(false); m.Write((byte) 1); });
        NetIncomingMessage state = Data(client, MessageType.PlayerState);
        state.ReadByte();
        Assert.Equal(me, state.ReadByte());
        Assert.True(state.ReadBoolean());
        Assert.Equal((ushort) 1, state.ReadUInt16());
        Send(client, MessageType.Build, me, m => { m.Write((short) 0); m.Write((short) 0); m.Write((byte) 1); m.Write((byte) 0x11); m.Write((byte) 40); m.Write((byte) 1); m.Write((byte) 0); });
        Data(client, MessageType.Build);
        // the starting loadout's rifle: the weapon table files its row under the kind the client sends
        Send(client, MessageType.Fire, me, m => { m.WriteTime(false); m.Write(1f); m.Write(50f); m.Write(1f); m.Write(0f); m.Write(0f); m.Write(1f); m.Write(false); m.Write((byte) WeaponKind.XYZ_AssaultRifle); m.Write(false); m.Write((ushort) 7); m.Write(0f); m.Write(0f); m.WriteTime(false); });
        NetIncomingMessage fire = Data(client, MessageType.Fire);
        fire.ReadByte();
        Assert.Equal(me, fire.ReadByte());

        // Lava survival is over when nobody is left in the lava: the last player goes to watch.
        Send(client, MessageType.Team, me, m => { m.Write((byte) TeamSide.XYZ_Spectator); m.Write((byte) 0); m.Write(true); });
        Data(client, MessageType.GameOver);

        server.SetMapLocked(MapHash + 1, "Next"); // LobbyForm.shuffleMapType after the game
        map = Data(client, MessageType.Map);
        map.ReadByte();
        Assert.Equal(MapHash + 1, map.ReadUInt32());
    }

    // Host Game in the window (on its own thread); an admin promotes and demotes a player by chat command while the
    // window's timer ticks: the server keeps answering and the window's admin list follows.
    [Fact]
    public void AdminCommandsFromChatNeverHangTheServerOrTheWindow()
    {
        string map = WindowTests.WriteMap();
        ObservableCollection<string> approved = AppState.ApprovedNames, flagged = AppState.FlaggedNames;
        AppState.ApprovedNames = new ObservableCollection<string>(); // a fresh program's lists: earlier windows stay subscribed to these
        AppState.FlaggedNames = new ObservableCollection<string>();
        try
        {
            AppState.StartWatchers();
            LobbyForm form = null;
            ManualResetEvent hosted = new ManualResetEvent(false);
            Thread window = new Thread(() =>
            {
                form = new LobbyForm();
                form.Shown += (s, e) =>
                {
                    WindowTests.Field<CheckBox>(form, "local_game_choice").Checked = true;
                    WindowTests.Field<Button>(form, "host_game_button").PerformClick();
                    hosted.Set();
                };
                Application.Run(form);
            }) { IsBackground = true };
            window.SetApartmentState(ApartmentState.STA);
            window.Start();
            Assert.True(hosted.WaitOne(20000));
            server = WindowTests.Field<GameServer>(form, "server_obj");
            while (AppState.ApprovedNames.Remove("OTHER")) { } // left in the saved admin list by a run that hung
            AppState.ApprovedNames.Add("ADMIN");
            client = StartClient();
            byte me = Join(client, "Admin");
            MethodInfo tick = typeof(LobbyForm).GetMethod("serverCheckTimerTick", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 10; i++)
            {
                foreach (AdminCommands command in new[] { AdminCommands.XYZ_Promote, AdminCommands.XYZ_Demote })
                {
                    Send(client, MessageType.AdminCommand, me, m => { m.Write((byte) command); m.Write("Other"); });
                    form.BeginInvoke(new Action(() => tick.Invoke(form, new object[] { null, EventArgs.Empty }))); // the timer ticks meanwhile
                    NetIncomingMessage chat = Data(client, MessageType.Chat);
                    chat.ReadBytes(2);
                    Assert.Equal(string.Format(command == AdminCommands.XYZ_Promote ? GuncraftStrings.PromoteToAdmin : GuncraftStrings.HasBeenDemoted, "OTHER"), chat.ReadString());
                }
            }
            IAsyncResult shown = form.BeginInvoke(new Func<object[]>(() => WindowTests.Field<ListBox>(form, "allowed_profile").Items.Cast<object>().ToArray()));
            Assert.True(shown.AsyncWaitHandle.WaitOne(5000));
            object[] admins = (object[]) form.EndInvoke(shown);
            Assert.Contains("ADMIN", admins);
            Assert.DoesNotContain("OTHER", admins);
            AppState.ApprovedNames.Remove("ADMIN");
            form.BeginInvoke(new Action(form.Close));
        }
        finally
        {
            File.Delete(map);
            AppState.ApprovedNames = approved;
            AppState.FlaggedNames = flagged;
        }
    }

    [Fact]
    public void MessageCarryingAnotherPlayersIndexIsDropped()
    {
        Host(string.Empty, GameMode.DeathMatch, 16);
        client = StartClient();
        Connect(client, "Player", true);
        NetIncomingMessage indexMessage = Data(client, MessageType.Index);
        indexMessage.ReadByte();
        byte me = indexMessage.ReadByte();
        Send(client, MessageType.Chat, (byte) (me + 1), m => { m.Write("forged"); m.Write(false); });
        Send(client, MessageType.Chat, me, m => { m.Write("mine"); m.Write(false); });
        NetIncomingMessage chat = Data(client, MessageType.Chat);
        chat.ReadByte();
        chat.ReadByte();
        Assert.Equal("mine", chat.ReadString());
    }

    [Fact]
    public void MapIsStreamedToTheClientThatAsksForIt()
    {
        string map = WindowTests.WriteMap();
        try
        {
            AppState.StartWatchers(); // Program.Main: the map catalogue
            Host(string.Empty, GameMode.DeathMatch, 16);
            uint hash = 0;
            foreach (uint key in AppState.TempArchives.GetKeys())
                hash = key;
            client = StartClient();
            Connect(client, "Player", true);
            NetIncomingMessage indexMessage = Data(client, MessageType.Index);
            indexMessage.ReadByte();
            Send(client, MessageType.DataSyncRequest, indexMessage.ReadByte(), m => m.Write(hash));
            NetIncomingMessage header = Data(client, MessageType.DataSyncSend);
            header.ReadByte();
            Assert.Equal((ulong) new FileInfo(map).Length, header.ReadUInt64());
            NetIncomingMessage chunk = Data(client, MessageType.DataSyncSend);
            chunk.ReadByte();
            Assert.Equal(File.ReadAllBytes(map), chunk.ReadBytes(chunk.LengthBytes - 1));
        }
        finally
        {
            File.Delete(map);
        }
    }

    [Fact]
    public void PlayerJoiningARunningMatchIsBroughtIntoIt()
    {
        Host(string.Empty, GameMode.DeathMatch, 16);
        client = StartClient();
        Connect(client, "First", true);
        NetIncomingMessage indexMessage = Data(client, MessageType.Index);
        indexMessage.ReadByte();
        byte first = indexMessage.ReadByte();
        Send(client, MessageType.EmptyMap, first, m => { m.Write(2U); m.Write(2U); m.Write(false); m.Write(false); m.Write(false); });
        Data(client, MessageType.EmptyMap);
        Send(client, MessageType.DataSyncEnd, first, m => { });
        Send(client, MessageType.CustomGunList, first, m => { });
        server.StartNewMatchLocked(-1L, byte.MaxValue, MapHash);
        Data(client, MessageType.DataSyncStart);
        Send(client, MessageType.DataSyncEnd, first, m => { });
        Data(client, MessageType.StartGame);

        NetClient late = StartClient();
        try
        {
            Connect(late, "Late", true);
            indexMessage = Data(late, MessageType.Index);
            indexMessage.ReadByte();
            byte me = indexMessage.ReadByte();
            Data(late, MessageType.DataSyncStart);
            Send(late, MessageType.DataSyncEnd, me, m => { });
            Send(late, MessageType.CustomGunList, me, m => { });
            NetIncomingMessage join = Data(late, MessageType.JoinGameInProgress);
            join.ReadByte();
            Assert.Equal(-1L, join.ReadInt64());
        }
        finally
        {
            late.Shutdown("bye");
        }
    }

    [Fact]
    public void ClosingTheServerStopsItsThreadAndFreesThePort()
    {
        Host(string.Empty, GameMode.DeathMatch, 16);
        server.RequestRestart(); // LobbyForm.CloseServerHosterForm
        DateTime end = DateTime.UtcNow.AddSeconds(5);
        while (server.Server.Status != NetPeerStatus.NotRunning && DateTime.UtcNow < end)
            Thread.Sleep(10);
        Assert.Equal(NetPeerStatus.NotRunning, server.Server.Status);
    }

    // Host Game with no mode selected: the window shows its own message for that and stops the server, instead of throwing.
    [Fact]
    public void HostingWithNoModeSelectedShowsTheMessageInsteadOfThrowing()
    {
        string map = WindowTests.WriteMap();
        try
        {
            AppState.StartWatchers();
            using (LobbyForm form = new LobbyForm())
            {
                form.Show();
                Application.DoEvents();
                WindowTests.Field<CheckBox>(form, "local_game_choice").Checked = true;
                WindowTests.Field<ListBox>(form, "avaliable_game_types").SelectedItems.Clear();
                WindowTests.Field<Button>(form, "host_game_button").PerformClick();
                server = WindowTests.Field<GameServer>(form, "server_obj");
                Assert.Equal(StringTable.Get(-916652041), WindowTests.Field<Label>(form, "host_status_label").Text);
            }
        }
        finally
        {
            File.Delete(map);
        }
    }
}
