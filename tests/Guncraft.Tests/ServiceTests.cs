using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

// The web-service screens: each runs to its call on the data service, whose address is a hidden string, so the call
// fails and the screen shows its own error text (a resource placeholder).
[Collection("client")]
public class ServiceTests
{
    readonly ClientHarness client;
    public ServiceTests(ClientHarness client) { this.client = client; }

    internal static object Field(object owner, string name)
    {
        for (System.Type type = owner.GetType(); ; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null) return field.GetValue(owner);
        }
    }

    // The leaderboards, friends and clan screens open from the online lobby (LobbyScreen), whose own start ends at the
    // hidden master-server address, after a login, which ends at the hidden service address; so the test runs the login's
    // chat step (GameSession.ConnectChat, which their chat area needs) and opens the screen as the lobby's item does.
    // (The clan screen opens from the friends' [Clan] item only when the service says the player is in a clan.)
    internal static T ShowChatScreen<T>(ClientHarness client, System.Func<T> create) where T : ChatScreen
    {
        client.Do(() => { if (GameSession.ChatSession == null) GameSession.ConnectChat(); });
        return client.Show(create);
    }

    // The main menu's upgrade, gamer-name and register items open these; the menu drops them when the version check,
    // also on the hidden service address, fails, so the test opens each screen as the item would.
    [Fact]
    public void AccountScreensRunToTheServiceAndShowItsError()
    {
        AccountUpgradeScreen upgrade = client.Show(() => new AccountUpgradeScreen("player", "secret"));
        client.Do(() => { ((TextInputField)upgrade.Menu.Items[2]).Text = "KEY"; upgrade.Menu.Items[3].Select(PlayerIndex.One); });
        Assert.Equal(ResourceStrings2.Error_GENERALERROR(), client.Do(() => Field(upgrade, "message")));

        NameEntryScreen gamer = client.Show(() => new NameEntryScreen("player"));
        client.Do(() => { ((TextInputField)gamer.Menu.Items[1]).Text = "player@example.org"; gamer.Menu.Items[2].Select(PlayerIndex.One); });
        Assert.Equal(ResourceStrings2.CreateGamerError(), client.Do(() => Field(gamer, "statusText")));

        GameSetupScreen2 register = client.Show(() => new GameSetupScreen2("player", "secret", GameContext.GetGame().GetScreenManager().GetFont()));
        client.Do(() => register.Menu.Items[4].Select(PlayerIndex.One));
        Assert.Equal(ResourceStrings2.GenericErrorMessage(), client.Do(() => Field(register, "message")));
        Assert.Same(register, client.Top<GameSetupScreen2>());
    }

    [Fact]
    public void ClanCreationChecksItsFieldsThenRunsToCreateClan()
    {
        ClanCreationScreen creation = client.Show(() => new ClanCreationScreen());
        client.Do(() => creation.Menu.Items[4].Select(PlayerIndex.One));
        Assert.Equal(ResourceStrings2.BlankClanNameMessage(), client.Do(() => Field(creation, "errorMessage")));
        client.Do(() =>
        {
            ((TextInputField)creation.Menu.Items[0]).Text = "Diggers";
            ((TextInputField)creation.Menu.Items[1]).Text = "DIG";
            creation.Menu.Items[4].Select(PlayerIndex.One);
        });
        Assert.Equal(ResourceStrings2.ClanErrorMessage(), client.Do(() => Field(creation, "errorMessage")));
    }

    [Fact]
    public void LeaderboardAndClanScreensFetchOnOpenAndShowTheirLoadError()
    {
        LeaderboardScreen board = ShowChatScreen(client, () => new LeaderboardScreen());
        client.WaitFor(() => board.StatusText == ResourceStrings2.NetworkError());
        Assert.Equal(0, client.Do(() => board.Menu.Items.Count));

        ClanScreen clan = ShowChatScreen(client, () => new ClanScreen());
        client.WaitFor(() => clan.StatusText == ResourceStrings2.ErrorLoadingClanText());
    }

    // The online lobby's server list, as the master server's answer fills it (both servers behind the same router: one
    // internal address), keeps the picked server picked when a click on the name column sorts it. The master server's
    // address comes from a hidden host name, so the lobby asks this machine's (where none answers).
    [Fact]
    public void SortingTheOnlineListKeepsThePickedServer()
    {
        LobbyScreen lobby = ShowChatScreen(client, () => { NetworkDiagnostics.LocalAddress = "127.0.0.1"; return new LobbyScreen(); });
        client.Do(() =>
        {
            NetworkDiagnostics.LocalAddress = string.Empty;
            foreach (string name in new[] { "b", "a" })
                lobby.Menu.AddItem(new DetailEntry(new QueuedEvent { Name = name, Detail = "map", EndPoints = new[] { new System.Net.IPEndPoint(System.Net.IPAddress.Parse("192.168.0.2"), 25565), new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, name == "a" ? 25565 : 25566) } }, lobby.HighlightFont));
            lobby.Menu.selectedIndex = 0;
            ((ClickableRegion)Field(lobby, "sortByNameRegion")).Toggled = true;
        });
        client.WaitFor(() => !((ClickableRegion)Field(lobby, "sortByNameRegion")).Toggled);
        Assert.Equal("b", client.Do(() => lobby.Menu.Items[lobby.Menu.selectedIndex].GetText()));
    }

    [Fact]
    public void FriendsShowTheLoadErrorAndTheClanButtonStopsAtTheService()
    {
        FriendsMenu friends = ShowChatScreen(client, () => new FriendsMenu());
        client.WaitFor(() => friends.StatusText == ResourceStrings2.FriendsLoadErrorText());
        client.Do(() => ((ItemList)Field(friends, "SecondaryMenu")).Items[4].Select(PlayerIndex.One));
        Assert.Equal(ResourceStrings2.ClanLoadErrorText(), client.Do(() => friends.StatusText));
        Assert.Same(friends, client.Top<FriendsMenu>());
    }

    // A ping of a listed server that ends in an error (no route to its address) marks that server pinged, and the next
    // server in the list is pinged after it.
    [Fact]
    public void APingThatEndsInAnErrorLetsTheNextServerBePinged()
    {
        LobbyScreen lobby = ShowChatScreen(client, () => { NetworkDiagnostics.LocalAddress = "127.0.0.1"; return new LobbyScreen(); });
        client.Do(() =>
        {
            NetworkDiagnostics.LocalAddress = string.Empty;
            foreach (string address in new[] { "198.51.100.7", "127.0.0.1" })
            {
                var endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(address), 25565);
                lobby.Menu.AddItem(new DetailEntry(new QueuedEvent { Name = address, Detail = "map", EndPoints = new[] { endPoint, endPoint } }, lobby.HighlightFont));
            }
        });
        client.WaitFor(() => ((DetailEntry)lobby.Menu.Items[1]).GetItem().IsPinged, 20);
    }
}
