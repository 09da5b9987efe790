using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Xunit;

// The login screen's jobs: log in, continue offline, quit.
[Collection("client")]
public class MenuTests
{
    readonly ClientHarness client;
    public MenuTests(ClientHarness client) { this.client = client; }

    static object Private(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    internal static Screen TopScreen()
    {
        Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
        return screens[screens.Length - 1];
    }

    // A key held on the game window until the condition holds, as the window's key events report it.
    internal static void PressKey(ClientHarness client, System.Windows.Forms.Keys key, Func<bool> until, int seconds = 20)
    {
        Form form = (Form)Control.FromHandle(client.Game.Window.Handle);
        MethodInfo down = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo up = typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance);
        client.Do(() => down.Invoke(form, new object[] { new System.Windows.Forms.KeyEventArgs(key) }));
        try { client.WaitFor(until, seconds); }
        finally { client.Do(() => up.Invoke(form, new object[] { new System.Windows.Forms.KeyEventArgs(key) })); }
        // until the game has read the release, so a next press of the key is not in the same frame (a hold, no new press)
        client.WaitFor(() => GameContext.GetGame().GetScreenManager().inputState.KeyboardStates[0].IsKeyUp((Microsoft.Xna.Framework.Input.Keys)(int)key));
    }

    [Fact]
    public void LogInRunsToTheServiceAndShowsItsFailure()
    {
        MainMenuScreen login = client.Show(() => new MainMenuScreen());
        // The version service's address is hidden, so the screen takes its own "update needed" path:
        // the login items are gone and only Continue and Back stay, under the screen's message.
        Assert.Equal(2, client.Do(() => login.Menu.Items.Count));
        Assert.Equal(ResourceStrings2.ResourceText819(), client.Do(() => Private(login, "statusMessage")));

        // The login handler, with a name and password typed, reaches the account service (hidden address) and
        // shows the screen's failure message; no client id is set and the screen stays.
        client.Do(() =>
        {
            login.UsernameBox.Text = "player";
            login.PasswordBox.Text = "secret";
            typeof(MainMenuScreen).GetMethod("OnLoginSelected", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(login, new object[] { login, new ClickEventArgs(PlayerIndex.One) });
        });
        Assert.Equal(ResourceStrings2.ResourceText507(), client.Do(() => Private(login, "statusMessage")));
        Assert.True(string.IsNullOrEmpty(client.Do(() => GameState2.ClientId)));
        Assert.Same(login, client.Top<MainMenuScreen>());
    }

    [Fact]
    public void ContinueOfflineOpensTheMainMenu()
    {
        MainMenuScreen login = client.Show(() => new MainMenuScreen());
        string text = ResourceStrings2.ResourceText917().ToUpper(client.Do(() => GameSession.GetCulture()));
        client.Do(() => login.OnItemSelected(login.Menu.Items.FindIndex(i => i.GetText() == text), PlayerIndex.One));
        client.WaitFor(() => TopScreen() is MainMenuScreen2);
    }

    [Fact]
    public void EscapeAsksToQuitAndYesClosesTheWindow()
    {
        MainMenuScreen login = client.Show(() => new MainMenuScreen());
        // Esc's key message passes the game's key filter (as the window's message loop hands it on):
        // the screen's key handler clears its message.
        client.Do(() =>
        {
            Message key = Message.Create(client.Game.Window.Handle, 0x100, (IntPtr)System.Windows.Forms.Keys.Escape, IntPtr.Zero);
            return Application.FilterMessage(ref key);
        });
        Assert.Null(client.Do(() => Private(login, "statusMessage")));
        PressKey(client, System.Windows.Forms.Keys.Escape, () => TopScreen() is EventBridge);

        // Enter on Yes closes the game window (which ends the game loop); the test keeps this shared window open.
        bool closing = false;
        FormClosingEventHandler keepOpen = (s, e) => { closing = true; e.Cancel = true; };
        Form form = (Form)Control.FromHandle(client.Game.Window.Handle);
        client.Do(() => form.FormClosing += keepOpen);
        try { PressKey(client, System.Windows.Forms.Keys.Enter, () => closing); }
        finally { client.Do(() => form.FormClosing -= keepOpen); }
    }
}
