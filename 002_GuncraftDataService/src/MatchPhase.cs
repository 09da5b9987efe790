/*
 * Where a match stands on the in-process host (GameRoundManager.State): in the lobby, waiting for
 * every player's map data, or playing, as the server's ServerGameState; a finished round goes back
 * to Lobby. Not sent on the wire.
 */
internal enum MatchPhase
{
    Lobby,
    Loading,
    Playing
}
