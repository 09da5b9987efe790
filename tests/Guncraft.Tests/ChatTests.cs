using System.Collections.Generic;
using System.Linq;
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
