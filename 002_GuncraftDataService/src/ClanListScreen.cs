// The clan screen of a player who is in no clan (FriendsMenu, ClanScreen, ClanCreationScreen open it).
internal sealed class ClanListScreen : ChatScreen
{
}
