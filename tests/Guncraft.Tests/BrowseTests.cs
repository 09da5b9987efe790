using System;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// Finding a game on the local network: the LAN list (ServerBrowserScreen) asks port 20500 and reads each host's answer.
// Every host writes its version string with a hidden separator, which the list converts to a decimal number: the read
// throws FormatException, in the game loop. So that the one shared game lives on, LanListGuard reads the list's
// answers through the list's own reader (ReadMessages, which its Update calls) and stops the host.
[Collection("client")]
public class BrowseTests : IDisposable
{
    readonly ClientHarness client;
    public BrowseTests(ClientHarness client) { this.client = client; }

    public void Dispose() { client.Show(() => new MainMenuScreen2()); }

    // The dedicated server as its window hosts a LAN game (LobbyForm.HostServer: port 20500, no password).
    internal static GameServer Dedicated(string password)
    {
        AppState.LoadState();
        ChunkQueries.ResetState();
        var server = new GameServer(new WeldaVo.Guncraft.ServerInfo { Description = string.Empty, IsLocal = true, IsPasswordProtected = true, GameVersion = password, HostName = "Dedicated", Port = 20500 }, true);
        server.SetMapLocked(0x1234, "Map");
        return server;
    }

    internal static void Stop(GameServer server)
    {
        server.RequestRestart();
        SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
    }

    [Fact]
    public void TheLanListFindsTheDedicatedServerAndStopsAtItsHiddenVersionString()
    {
        GameServer server = Dedicated(string.Empty);
        var guard = new LanListGuard(client.Game, server);
        try
        {
            OptionsMenu menu = client.Show(() => { client.Game.Components.Add(guard); return new OptionsMenu(); });
            client.Do(() => menu.Menu.Items[1].Select(PlayerIndex.One)); // [Online]: the LAN list
            client.WaitFor(() => guard.Done, 60);
            Assert.True(guard.Failures > 0, "the host's answer did not reach the list");
            // the row is never added: the list still holds only Refresh and Back
            Assert.Equal(2, client.Do(() => client.Top<ServerBrowserScreen>().Menu.Items.Count));
        }
        finally { Stop(server); client.Do(() => client.Game.Components.Remove(guard)); }
    }

    // Hosting by name on the LAN screen first asks the LAN: a host answering with that name keeps the screen from hosting
    // and it shows its "name taken" text instead.
    [Fact]
    public void HostingUnderANameTheLanAlreadyHasShowsTheNameTaken()
    {
        GameServer server = Dedicated(string.Empty);
        try
        {
            LanBrowserScreen lan = client.Show(() => new LanBrowserScreen());
            client.Do(() => { ((TextInputField)lan.Menu.Items[0]).Text = "Dedicated"; lan.Menu.Items[2].Select(PlayerIndex.One); });
            client.WaitFor(() => ServiceTests.Field(lan, "ip") != null, 30);
            Assert.Same(lan, client.Top<LanBrowserScreen>());
        }
        finally { Stop(server); }
    }
}

// Runs in the game loop after the screens: once a LAN list is on top, it reads the host's answers through the list's
// own reader until one has come (each throws FormatException), stops the host, then reads what is left.
internal sealed class LanListGuard : GameComponent
{
    readonly GameServer server;
    internal int Failures;
    internal bool Done;

    internal LanListGuard(Game game, GameServer server) : base(game) { this.server = server; }

    public override void Update(GameTime gameTime)
    {
        Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
        ServerBrowserScreen list = screens[screens.Length - 1] as ServerBrowserScreen;
        if (list == null || Done) return;
        DateTime end = DateTime.UtcNow.AddSeconds(20);
        while (Failures == 0 && DateTime.UtcNow < end) { Read(list); Thread.Sleep(10); }
        BrowseTests.Stop(server);
        Thread.Sleep(300);
        Read(list);
        Done = true;
        Game.Components.Remove(this);
    }

    void Read(ServerBrowserScreen list)
    {
        for (;;)
            try { list.ReadMessages(); return; }
            catch (FormatException) { Failures++; }
    }
}
