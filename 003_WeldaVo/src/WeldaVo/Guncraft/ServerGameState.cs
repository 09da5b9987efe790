/*
 * Where a match stands on the server, from the lobby through the countdown and data sync to play.
 * Not sent on the wire; XYZ_InLobby comes first so a new game starts in the lobby.
 */
namespace WeldaVo.Guncraft
{
    enum ServerGameState
    {
        XYZ_InLobby,
        XYZ_Countdown,
        XYZ_WaitingForData,
        XYZ_LevelStarting,
        XYZ_MatchStarted
    }
}
