using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// Hosting from the main menu (MainMenuScreen2 -> HostGameScreen -> flat world): the client's own host, GameHost2, on
// port 20501 at the address the HostAddress setting gives (this machine), and the local session (HostScreen) joining it.
[Collection("client")]
public class HostTests
{
    readonly ClientHarness client;
    public HostTests(ClientHarness client) { this.client = client; }

    [Fact]
    public void HostingFromTheMenuStartsTheHostAndTheLocalPlayerJoinsIt()
    {
        MainMenuScreen2 menu = client.Show(() => new MainMenuScreen2());
        client.Do(() => menu.OnLoadoutClicked(null, new ClickEventArgs(PlayerIndex.One)));
        HostGameScreen host = client.Top<HostGameScreen>();
        Assert.NotNull(host);
        client.Do(() => host.Menu.Items[0].Select(PlayerIndex.One));
        GameHost2 server = client.Do(() => GameState.CurrentInput);
        try
        {
            Assert.Equal(NetPeerStatus.Running, server.Server.Status);
            Assert.Equal(20501, server.Server.Port);
            // The session connects from HostScreen's updates; the host admits it and the session adds its local player.
            client.WaitFor(() =>
            {
                PlayerCharacter local = ((GameSession2)GameContext.Session).GetLocalPlayer();
                return local != null && ((GameSession2)GameContext.Session).Players.ContainsKey(local.PlayerId)
                    && server.roundManager.players.ContainsKey(local.PlayerId);
            }, 60);
            Assert.NotNull(client.Top<HostScreen>());
        }
        finally
        {
            client.Do(() => server.RequestStop());
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }
}
