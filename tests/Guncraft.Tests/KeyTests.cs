using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// The screenshot and fullscreen keys, pressed on the game window as its key events report them.
[Collection("client")]
public class KeyTests
{
    readonly ClientHarness client;
    public KeyTests(ClientHarness client) { this.client = client; }

    [Fact]
    public void PrintScreenSavesAScreenshotInTheDocumentsFolder()
    {
        client.Show(() => new MainMenuScreen());
        string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/guncraft-shots";
        DateTime start = DateTime.Now.AddSeconds(-1);
        Func<FileInfo> shot = () => Directory.Exists(folder) ? Array.Find(new DirectoryInfo(folder).GetFiles("screenshot-*.jpg"),
            f => f.LastWriteTime >= start && f.Length > 0) : null;
        FileInfo file = null;
        try
        {
            MenuTests.PressKey(client, Keys.PrintScreen, () => (file = shot()) != null);
            Assert.Equal(0xFF, File.ReadAllBytes(file.FullName)[0]);     // a JPEG (SOI marker)
        }
        finally
        {
            foreach (FileInfo f in Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("screenshot-*.jpg") : new FileInfo[0])
                if (f.LastWriteTime >= start) f.Delete();
        }
    }

    // In a hosted LAN lobby the Enter of the custom game's Start (HostTests.PickCustomGame) does not press the lobby's Ready
    // too, which would start the round (the host is the only player).
    [Fact]
    public void TheEnterOfTheCustomGamesStartDoesNotPressReady()
    {
        GameHost2 server = HostTests.HostLanGame(client);
        try
        {
            client.WaitFor(() => GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
            HostTests.PickCustomGame(client);
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(MatchPhase.Lobby, client.Do(() => server.roundManager.State));
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            System.Threading.SpinWait.SpinUntil(() => server.Server.Status == Lidgren.Network.NetPeerStatus.NotRunning, 20000);
        }
    }

    [Fact]
    public void F12TogglesTheBorderlessFullscreenWindowAndBack()
    {
        client.Show(() => new MainMenuScreen());
        Form form = (Form)Control.FromHandle(client.Game.Window.Handle);
        FormBorderStyle border = client.Do(() => form.FormBorderStyle);
        System.Drawing.Size size = client.Do(() => form.ClientSize);
        Assert.False(client.Do(() => client.Game.IsFullscreen()));

        MenuTests.PressKey(client, Keys.F12, () => client.Game.IsFullscreen());
        Assert.Equal(FormBorderStyle.None, client.Do(() => form.FormBorderStyle));
        Assert.Equal(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size, client.Do(() => form.ClientSize));

        MenuTests.PressKey(client, Keys.F12, () => !client.Game.IsFullscreen());
        Assert.Equal(border, client.Do(() => form.FormBorderStyle));
        Assert.Equal(FormWindowState.Normal, client.Do(() => form.WindowState));
        Assert.Equal(size, client.Do(() => form.ClientSize));
    }
}
