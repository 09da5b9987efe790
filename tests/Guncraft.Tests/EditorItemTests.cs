using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// Items in an editor session (main menu -> Host game -> flat world): the host runs no round there, yet keeps the items
// its clients add (spawners of a loaded map, vehicles), as the dedicated server does in single player.
[Collection("client")]
public class EditorItemTests
{
    readonly ClientHarness client;
    public EditorItemTests(ClientHarness client) { this.client = client; }

    [Fact]
    public void AnItemAddedInTheEditorIsKeptByTheHost()
    {
        MainMenuScreen2 menu = client.Show(() => new MainMenuScreen2());
        client.Do(() => menu.OnLoadoutClicked(null, new ClickEventArgs(PlayerIndex.One)));
        client.Do(() => client.Top<HostGameScreen>().Menu.Items[0].Select(PlayerIndex.One));
        GameHost2 server = client.Do(() => GameState.CurrentInput);
        try
        {
            client.WaitFor(() => server.roundManager.players.ContainsKey(GameContext.Session.GetLocalPlayer().PlayerId), 60);
            Assert.NotEqual(MatchPhase.Playing, client.Do(() => server.roundManager.State));
            client.Do(() =>
            {
                PlayerCharacter player = GameContext.Session.GetLocalPlayer();
                VehicleSelector.SendSpawnMessage(CreatureKind.Vehicle, 0f, 0f, 0f, 0, player.GetPosition(), player, 0, 0, player.Team, false);
            });
            client.WaitFor(() => server.roundManager.Ticker.Count == 1, 30);
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }
}
