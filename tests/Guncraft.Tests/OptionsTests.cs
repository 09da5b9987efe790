using System.Linq;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// The host's pause menu (MainMenuScreen3) in a running LAN game: its Options item opens the lobby's game settings
// (GameModeMenuScreen) over the game; its Shop item opens the shop.
[Collection("client")]
public class OptionsTests
{
    readonly ClientHarness client;
    public OptionsTests(ClientHarness client) { this.client = client; }

    // Hosts a LAN game, starts its round and opens the host's pause menu with Esc; the job runs on that menu.
    void InThePauseMenu(System.Action<MainMenuScreen3> job)
    {
        GameHost2 server = HostTests.HostLanGame(client);
        try
        {
            HostTests.StartRound(client, 0);
            client.WaitFor(() => client.Top<HostScreen>() != null);

            MenuTests.PressKey(client, System.Windows.Forms.Keys.Escape, () => client.Top<MainMenuScreen3>() != null);
            job(client.Top<MainMenuScreen3>());
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    [Fact]
    public void TheHostsOptionsOpenTheGameSettingsOverTheRound()
    {
        InThePauseMenu(pause =>
        {
            client.Do(() => pause.Menu.Items.First(i => i.GetText() == ResourceStrings2.OptionsText()).Select(PlayerIndex.One));
            GameModeMenuScreen options = client.Top<GameModeMenuScreen>();
            Assert.NotNull(options);
            Assert.False(client.Do(() => GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Contains(pause)));
            Assert.True(client.Do(() => GameContext.Session.IsActive)); // over the running round, not the lobby

            // Its Back item closes it and the round shows again.
            client.Do(() => options.Menu.Items.Last().Select(PlayerIndex.One));
            client.WaitFor(() => client.Top<HostScreen>() != null);
        });
    }

    // The Shop (unranked, alive, before the round runs or as a spectator) opens a screen whose Back returns to the pause menu.
    [Fact]
    public void TheShopOpensFromThePauseMenuAndGoesBackToIt()
    {
        InThePauseMenu(pause =>
        {
            client.Do(() => pause.Menu.Items.First(i => i.GetText() == ResourceStrings2.ShopText()).Select(PlayerIndex.One));
            ShopScreen shop = client.Top<ShopScreen>();
            Assert.NotNull(shop);
            client.Do(() => shop.Menu.Items.Single().Select(PlayerIndex.One));
            client.WaitFor(() => client.Top<MainMenuScreen3>() != null);
        });
    }

    // The Shop is offered in the round's countdown (the host's pause menu opens in it) and no more once the round runs.
    [Fact]
    public void TheShopIsOfferedBeforeTheRoundRunsAndNotWhileItRuns()
    {
        InThePauseMenu(pause =>
        {
            System.Func<bool> shop = () => client.Do(() => client.Top<MainMenuScreen3>().Menu.Items.Any(i => i.GetText() == ResourceStrings2.ShopText()));
            Assert.True(client.Do(() => GameContext.Session.IsCollisionEnabled)); // the countdown
            Assert.True(shop());
            client.WaitFor(() => !GameContext.Session.IsCollisionEnabled, 60); // the countdown ends: the round runs
            MenuTests.PressKey(client, System.Windows.Forms.Keys.Escape, () => client.Top<MainMenuScreen3>() == null);
            MenuTests.PressKey(client, System.Windows.Forms.Keys.Escape, () => client.Top<MainMenuScreen3>() != null);
            Assert.False(shop());
        });
    }
}
