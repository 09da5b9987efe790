using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

// The editors of the host-game menu (main menu -> Host game): world and prefab editors, gun-model and texture editors.
[Collection("client")]
public class EditorTests
{
    readonly ClientHarness client;
    public EditorTests(ClientHarness client) { this.client = client; }

    static Screen TopScreen()
    {
        return GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Last();
    }

    void Pick(MenuScreen3 screen, string text)
    {
        client.Do(() => screen.Menu.Items.First(i => i.GetText() == text).Select(PlayerIndex.One));
    }

    HostGameScreen OpenHostGameMenu()
    {
        MainMenuScreen2 main = client.Show(() => new MainMenuScreen2());
        Pick(main, ResourceStrings2.HostGameButtonText().ToUpper(GameSession.GetCulture()));
        HostGameScreen host = client.Top<HostGameScreen>();
        Assert.NotNull(host);
        return host;
    }

    // Gun-model editor (start) and texture editor: both sit behind the preorder check, so without a login the advert
    // (TitleScreen) opens instead, and its Back returns to the host-game menu.
    [Fact]
    public void TheGunModelAndTextureEditorsStopAtThePreorderGate()
    {
        HostGameScreen host = OpenHostGameMenu();
        foreach (string item in new[] { ResourceStrings2.HostStartGameItem(), ResourceStrings2.HostTextureEditorItem() })
        {
            Pick(host, item);
            TitleScreen advert = client.Top<TitleScreen>();
            Assert.NotNull(advert);
            Pick(advert, ResourceStrings2.ResourceText057());
            client.WaitFor(() => TopScreen() == host);
        }
        Assert.False(client.Do(() => GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Any(s => s is StatsPanel || s is TextureEditorScreen || s is HostScreen)));
    }
}
