using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Floe.Net;
using Microsoft.Xna.Framework.Input;
using Xunit;

// Chat over IRC: the session opens on the chat server's host, a hidden string ("#474078167"), which does not resolve,
// so the session stays Disconnected (and nothing is sent off this machine); the chat screens show that state.
[Collection("client")]
public class ChatTests
{
    readonly ClientHarness client;
    public ChatTests(ClientHarness client) { this.client = client; }

    [Fact]
    public void LobbyChatOpensItsSessionOnTheHiddenHostAndRunsTheLinesTyped()
    {
        FriendsMenu lobby = ServiceTests.ShowChatScreen(client, () => new FriendsMenu());
        client.WaitFor(() => GameSession.ChatSession.State == IrcSessionState.Disconnected);
        Assert.Contains(Type(lobby, "hello all"), entry => entry.PostfixStr.EndsWith("hello all"));
        // a command line (here: add a friend) runs on the web service and its answer shows in the log
        Assert.Contains(Type(lobby, "/" + ResourceStrings.ResolveString(474071225) + " bob"), entry => entry.PostfixStr == ResourceStrings2.ErrorFriendRequest());
    }

    // a block or an unblock whose web service cannot be reached (its address is hidden) shows its error in the log
    [Fact]
    public void ABlockAndAnUnblockTheServiceCannotTakeShowTheirErrors()
    {
        FriendsMenu lobby = ServiceTests.ShowChatScreen(client, () => new FriendsMenu());
        Assert.Equal(ResourceStrings2.ErrorPlayerBlock(), Type(lobby, "/" + ResourceStrings.ResolveString(474071095) + " bob").Last().PostfixStr);
        Assert.Equal(ResourceStrings2.ErrorUnblockingPlayer(), Type(lobby, "/" + ResourceStrings.ResolveString(474071099) + " bob").Last().PostfixStr);
    }

    [Fact]
    public void APrivateConversationPickedFromTheListTakesTheLinesTyped()
    {
        FriendsMenu lobby = ServiceTests.ShowChatScreen(client, () => new FriendsMenu());
        client.Do(() => { GameSession.PrivateChats.Clear(); GameSession.PrivateChats.Add(new GameSession.PrivateChat("bob")); });
        // the list left of the log: the channel, then the conversations; a click on the second row shows bob's
        Click(lobby, 40, 421 + 17 + 8, () => lobby.Users != lobby.Chat.Channel);
        Assert.Same(client.Do(() => GameSession.PrivateChats[0].Log), client.Do(() => lobby.Users));
        Assert.Equal("bob", client.Do(() => lobby.Target.Name));
        int channel = client.Do(() => lobby.Chat.Channel.entries.Count);
        Type(lobby, "hello bob");
        // the session is not connected, so the line goes nowhere; the conversation shows it (its format is hidden)
        Assert.Equal(ResourceStrings.ResolveString(474071334), client.Do(() => GameSession.PrivateChats.Single().Log.entries.Single().PostfixStr));
        Assert.Equal(channel, client.Do(() => lobby.Chat.Channel.entries.Count));
        Click(lobby, 40, 421 + 8, () => lobby.Users == lobby.Chat.Channel);     // the first row: back to the channel
    }

    // The in-game chat of a hosted LAN game (hosted as HostTests does): a line goes to the host and back to the console; an
    // admin's slash command (here the admin list) goes to the host as an AdminCommand and its answer shows there too. The Enter
    // that sends a line does not press the lobby's Ready (with the custom game picked, that would start the round).
    [Fact]
    public void InAHostedGameTheChatAndAnAdminCommandRunThroughTheHost()
    {
        GameHost2 server = HostTests.HostLanGame(client);
        try
        {
            // the console is open and laid out in the game's lobby (its lines wrap to its width)
            client.WaitFor(() => ((GameSession2)GameContext.Session).GetLocalPlayer() != null && GameContext.SoundPlayer != null
                && GameContext.SoundPlayer.IsOpen() && GameContext.SoundPlayer.GetSize().X > 0, 60);
            ChatConsole console = client.Do(() => GameContext.SoundPlayer);
            HostTests.PickCustomGame(client);
            Say(console, "hello");
            client.WaitFor(() => Lines(console).Any(line => line.EndsWith("hello")), 30);
            Say(console, "/" + ResourceStrings.ResolveString(474071468));    // the admin list: the host's player is on it
            string name = client.Do(() => GameSession.Profile.Name.ToUpperInvariant());
            client.WaitFor(() => Lines(console).Any(line => line.Contains(": ") && line.Substring(line.IndexOf(": ") + 2).Split(',').Select(n => n.Trim()).Contains(name)), 30);
            Assert.Equal(MatchPhase.Lobby, client.Do(() => server.roundManager.State));
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            System.Threading.SpinWait.SpinUntil(() => server.Server.Status == Lidgren.Network.NetPeerStatus.NotRunning, 20000);
        }
    }

    // In a running round of a hosted LAN game with a second client (JoinTests' steps), the chat key opens the console and the
    // line typed reaches the second client through the host. Esc closes an open console (and pauses); the key opens it again.
    [Fact]
    public void ALineTypedInARunningRoundReachesTheOtherClient()
    {
        Lidgren.Network.NetClient other = null;
        try
        {
            byte index = JoinTests.HostAndJoin(client, out other);
            JoinTests.StartRound(client, other, index);
            client.WaitFor(() => client.Top<HostScreen>() != null);
            ChatConsole console = client.Do(() => GameContext.SoundPlayer);
            MenuTests.PressKey(client, System.Windows.Forms.Keys.T, () => console.IsOpen());
            MenuTests.PressKey(client, System.Windows.Forms.Keys.Escape, () => MenuTests.TopScreen() is MainMenuScreen3);
            MenuTests.PressKey(client, System.Windows.Forms.Keys.Escape, () => MenuTests.TopScreen() is HostScreen);
            MenuTests.PressKey(client, System.Windows.Forms.Keys.T, () => console.IsOpen());
            Say(console, "hello round");
            Lidgren.Network.NetIncomingMessage chat;
            do { chat = JoinTests.Data(other, MessageType.Chat); chat.ReadByte(); } while (!chat.ReadString().EndsWith("hello round"));
            Assert.False(client.Do(() => console.IsOpen()));
        }
        finally
        {
            if (other != null) other.Shutdown("bye");
            client.Show(() => new MainMenuScreen2());
        }
    }

    // Types a line through the window's character messages and sends it with Enter.
    void Say(ChatConsole console, string line)
    {
        client.Do(() =>
        {
            foreach (char c in line)
            {
                var message = System.Windows.Forms.Message.Create(client.Game.Window.Handle, 258, (System.IntPtr)c, System.IntPtr.Zero);
                new KeyInput.KeyMessageFilter().PreFilterMessage(ref message);
            }
        });
        MenuTests.PressKey(client, System.Windows.Forms.Keys.Enter, () => console.GetInputText() == string.Empty);
    }

    static List<string> Lines(ChatConsole console)
    {
        var lines = (System.Collections.IList)typeof(ChatConsole).GetField("m_lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console);
        return lines.Cast<object>().Select(line => (string)line.GetType().GetField("Text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line)).ToList();
    }

    // A left click at a point of the 1280x720 screen, held through the window's mouse events until the screen took it.
    void Click(ChatScreen screen, int x, int y, System.Func<bool> until)
    {
        var form = client.Do(() => System.Windows.Forms.Control.FromHandle(client.Game.Window.Handle));
        System.Drawing.Point at = client.Do(() => new System.Drawing.Point((int)(x / InputBindings.ScaleX + InputBindings.OffsetX), (int)(y / InputBindings.ScaleY + InputBindings.OffsetY)));
        MethodInfo move = typeof(System.Windows.Forms.Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo down = typeof(System.Windows.Forms.Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
        MethodInfo up = typeof(System.Windows.Forms.Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
        client.Do(() => move.Invoke(form, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, at.X, at.Y, 0) }));
        client.Do(() => down.Invoke(form, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, at.X, at.Y, 0) }));
        try { client.WaitFor(until); }
        finally { client.Do(() => up.Invoke(form, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, at.X, at.Y, 0) })); }
    }

    // Types a line into the chat screen's input and presses Enter; returns the channel log.
    List<LogEntry> Type(ChatScreen screen, string line)
    {
        var enter = new InputSnapshot();
        enter.KeyboardStates[0] = new KeyboardState(Keys.Enter);
        client.Do(() => { screen.Input.Text = line; screen.HandleInput(enter); });
        Assert.Equal(string.Empty, client.Do(() => screen.Input.Text));
        return client.Do(() => screen.Chat.Channel.entries.ToList());
    }
}
