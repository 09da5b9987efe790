using Xunit;

[Collection("client")]
public class StartTests
{
    readonly ClientHarness client;
    public StartTests(ClientHarness client) { this.client = client; }

    [Fact]
    public void TheWindowOpensAndTheLoginScreenShows()
    {
        client.WaitFor(() => client.Game.Window.Handle != System.IntPtr.Zero && GameContext.GetGame().GetScreenManager().GetScreensSnapshot()[GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Length - 1] is MainMenuScreen);
        Assert.NotNull(SpriteHelper.atlasTexture);
    }
}
