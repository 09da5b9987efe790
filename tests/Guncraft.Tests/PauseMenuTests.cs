using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// The pause menu (MainMenuScreen3) over the world editor (main menu -> Host game -> flat world).
[Collection("client")]
public class PauseMenuTests
{
    readonly ClientHarness client;
    public PauseMenuTests(ClientHarness client) { this.client = client; }

    void Pick(MenuScreen3 screen, string text)
    {
        client.Do(() => screen.Menu.Items.First(i => i.GetText() == text).Select(PlayerIndex.One));
    }

    // The world editor's exclusive-content item sits behind the preorder check: without a login the code's own message box
    // (hidden text and caption) shows instead.
    [Fact]
    public void TheWorldEditorsExclusiveContentStopsAtThePreorderGate()
    {
        MainMenuScreen2 main = client.Show(() => new MainMenuScreen2());
        Pick(main, ResourceStrings2.HostGameButtonText().ToUpper(GameSession.GetCulture()));
        HostGameScreen host = client.Top<HostGameScreen>();
        GameHost2 server = null;
        try
        {
            client.Do(() => host.Menu.Items[0].Select(PlayerIndex.One));
            client.WaitFor(() => GameState.IsPaused && ((GameSession2)GameContext.Session).IsConnected, 60);
            server = client.Do(() => GameState.CurrentInput);
            MainMenuScreen3 pause = client.Do(() =>
            {
                var menu = new MainMenuScreen3();
                GameContext.GetGame().GetScreenManager().AddScreen(menu, PlayerIndex.One);
                return menu;
            });
            Assert.False(client.Do(() => GameSession.IsPreorderOwner));
            // The message box is modal on the game thread: pick the item from a task and close the box as its user would.
            Task picked = Task.Run(() => Pick(pause, ResourceStrings2.ExclusiveContentText()));
            Form box = null;
            Assert.True(SpinWait.SpinUntil(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == ResourceStrings.ResolveString(474042920))) != null, 30000));
            box.BeginInvoke(new Action(box.Close));
            Assert.True(picked.Wait(30000));
            Assert.Same(pause, client.Top<MainMenuScreen3>());

            Pick(pause, ResourceStrings2.ExitText());
            Pick(client.Top<EventBridge>(), ResourceStrings2.YesText());
            client.WaitFor(() => client.Top<MainMenuScreen2>() != null && !GameState.IsPaused);
        }
        finally
        {
            if (server != null)
            {
                client.Do(() => server.RequestStop());
                SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
            }
        }
    }
}
