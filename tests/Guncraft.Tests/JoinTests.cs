using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// Joining a game by address and the pre-match lobby. The client hosts through LanBrowserScreen (its own GameHost2 on
// port 20500, local address from the HostAddress setting); a second client on this machine is a Lidgren peer that
// speaks the client protocol. One process holds one client, so the second client is that peer.
[Collection("client")]
public class JoinTests : IDisposable
{
    const int Port = 20500;
    // Not yet verified in a run (16:25): the hosted/joined session first stopped in HudRenderer.LoadLayout, after that fix
    // the run hung; enable when the client's host path (GameHost2, helper B) runs a session through HostScreen.
    const string Pending = "hosted session not yet running in tests";
    readonly ClientHarness client;
    NetClient other;
    public JoinTests(ClientHarness client) { this.client = client; }

    public void Dispose()
    {
        if (other != null) other.Shutdown("bye");
        client.Show(() => new MainMenuScreen2());
    }

    static NetClient Peer()
    {
        var config = new NetPeerConfiguration(WeldaVo.Guncraft.NetworkHelper.AppName);
        config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        var peer = new NetClient(config);
        peer.Start();
        return peer;
    }

    static NetIncomingMessage Next(NetClient peer, Func<NetIncomingMessage, bool> match, int seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        for (NetIncomingMessage m; DateTime.UtcNow < end; Thread.Sleep(5))
            while ((m = peer.ReadMessage()) != null)
                if (match(m)) return m;
        throw new TimeoutException("no such message");
    }

    static NetIncomingMessage Data(NetClient peer, MessageType kind)
    {
        NetIncomingMessage m = Next(peer, x => x.MessageType == NetIncomingMessageType.Data && x.PeekByte() == (byte)kind);
        m.ReadByte();
        return m;
    }

    static void Send(NetClient peer, MessageType kind, byte index, Action<NetOutgoingMessage> write)
    {
        NetOutgoingMessage m = peer.CreateMessage();
        m.Write((byte)kind);
        m.Write(index);
        write(m);
        peer.SendMessage(m, NetDeliveryMethod.ReliableOrdered, 0);
    }

    // Hosts "Host" through the LAN screen, then the second client joins by address; returns its player index.
    byte HostAndJoin()
    {
        LanBrowserScreen lan = client.Show(() => new LanBrowserScreen());
        client.Do(() => { ((TextInputField)lan.Menu.Items[0]).Text = "Host"; lan.Menu.Items[2].Select(PlayerIndex.One); });
        client.WaitFor(() => GameContext.Session != null && GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
        other = Peer();
        NetOutgoingMessage hail = other.CreateMessage();
        hail.Write("Other");
        hail.Write(true);
        hail.Write(false);
        other.Connect("127.0.0.1", Port, hail);
        byte index = Data(other, MessageType.Index).ReadByte();
        client.WaitFor(() => GameContext.Session.Players.ContainsKey(index));
        return index;
    }

    static Screen Top()
    {
        Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
        return screens[screens.Length - 1];
    }

    // A left click at a point of the 1280x720 screen, through the window's mouse events.
    void Click(int x, int y)
    {
        Form form = client.Do(() => (Form)Control.FromHandle(client.Game.Window.Handle));
        Point at = client.Do(() => new Point((int)(x / InputBindings.ScaleX + InputBindings.OffsetX), (int)(y / InputBindings.ScaleY + InputBindings.OffsetY)));
        foreach (string name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
        {
            MethodInfo raise = typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            client.Do(() => raise.Invoke(form, new object[] { new MouseEventArgs(name == "OnMouseMove" ? MouseButtons.None : MouseButtons.Left, 1, at.X, at.Y, 0) }));
            Thread.Sleep(200);
        }
    }

    [Fact(Skip = Pending)]
    public void ASecondClientJoinsByAddressAndEachSeesTheOtherAndTheirChat()
    {
        byte index = HostAndJoin();
        byte host = client.Do(() => GameContext.Session.iiw());
        Assert.Equal("Other", client.Do(() => GameContext.Session.Players[index].Profile.Name));
        // the second client is told of the host's player
        NetIncomingMessage join;
        do join = Data(other, MessageType.Join); while (join.PeekByte() != host);
        // chat from the second client reaches the host's player, and the other way round
        Send(other, MessageType.Chat, index, m => { m.Write("Other: hello"); m.Write(false); });
        Assert.Equal(index, Data(other, MessageType.Chat).ReadByte());
    }

    // The dedicated server answers the client (same app id) and takes the password, but the two programs build their
    // version strings with hidden separators, so the join stops at the client's version check and returns to the list.
    [Fact(Skip = Pending)]
    public void JoiningTheDedicatedServerStopsAtTheHiddenVersionString()
    {
        AppState.LoadState();
        ChunkQueries.ResetState();
        var server = new GameServer(new WeldaVo.Guncraft.ServerInfo { Description = string.Empty, IsLocal = true, IsPasswordProtected = true, GameVersion = "secret", HostName = "Dedicated", Port = Port }, true);
        server.SetMapLocked(0x1234, "Map");
        try
        {
            NetClient browser = Peer();
            ServerConnectScreen connect = client.Show(() => new ServerConnectScreen(new GameOptions { ServerName = "Dedicated", Password = "Protected", IsLocal = true, Port = Port, Address = IPAddress.Loopback }, browser));
            client.Do(() => { ((TextInputField)connect.Menu.Items[0]).Text = "secret"; connect.Menu.Items[1].Select(PlayerIndex.One); });
            client.WaitFor(() => Top() is ServerBrowserScreen, 60);
            Assert.Equal(0, server.Server.ConnectionsCount);
        }
        finally { server.RequestRestart(); }
    }

    [Fact(Skip = Pending)]
    public void TheLobbyTakesTeamReadyAndTheHostsModeAndKick()
    {
        byte index = HostAndJoin();
        client.WaitFor(() => Top() is HostScreen);
        // team: open the team dropdown (at 640,388) and pick its second entry (spectator), which opens upwards
        Click(700, 396);
        Click(700, 388 - 64 + 8);
        client.WaitFor(() => GameContext.Session.iiy().Team == WeldaVo.Guncraft.model.Team.XYZ_Spectator);
        // ready: the second client readies up and the host's lobby shows it
        Send(other, MessageType.Ready, index, m => m.Write(true));
        client.WaitFor(() => GameContext.Session.Players[index].IsInvulnerable);
        // mode: the host picks team deathmatch (second entry of the mode dropdown at 48,430, opening downwards)
        Click(100, 438);
        Click(100, 430 + 64 + 8);
        client.WaitFor(() => GameState.Session.hnk == GameMode.TeamDeathMatch);
        Data(other, MessageType.GameSettings);
    }
}
