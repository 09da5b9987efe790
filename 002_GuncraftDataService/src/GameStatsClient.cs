using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using GuncraftDataService;

[DebuggerStepThrough]
[GeneratedCode("System.ServiceModel", "4.0.0.0")]
public class GameStatsClient : ClientBase<IGameStats>, IGameStats
{
    public void SubmitGameStats(string auth_token, GameStatistics game_stats)
    {
        base.Channel.SubmitGameStats(auth_token, game_stats);
    }

    public GameStatistics GetSpecificGameStats(string auth_token, long game_id)
    {
        return base.Channel.GetSpecificGameStats(auth_token, game_id);
    }

    public GameStatistics[] GetGameStatsList(string auth_token, int page)
    {
        return base.Channel.GetGameStatsList(auth_token, page);
    }

    public Dictionary<int, WeaponStatistics> GetWeaponTotals(string auth_token)
    {
        return base.Channel.GetWeaponTotals(auth_token);
    }

    public long GetGameID(string auth_token)
    {
        return base.Channel.GetGameID(auth_token);
    }

    public void SubmitGameSettings(string auth_token, GameSettings game_info)
    {
        base.Channel.SubmitGameSettings(auth_token, game_info);
    }

    public long[] GetUserGameIDList(string auth_token)
    {
        return base.Channel.GetUserGameIDList(auth_token);
    }

    public string[] GetListOfPlayersInGame(string auth_token, int game_id)
    {
        return base.Channel.GetListOfPlayersInGame(auth_token, game_id);
    }

    public PlayerLeaderboardPage GetPlayerLeaderboards(string auth_token, PlayerLeaderboardRank.Scope scope, PlayerLeaderboardRank.GameType game_type, int page_size, int page_number)
    {
        return base.Channel.GetPlayerLeaderboards(auth_token, scope, game_type, page_size, page_number);
    }

    public WeaponLeaderboardPage GetWeaponLeaderboards(string auth_token, int weapon_id, WeaponLeaderboardRank.Scope scope, int page_size, int page_number)
    {
        return base.Channel.GetWeaponLeaderboards(auth_token, weapon_id, scope, page_size, page_number);
    }

    public GameStatistics GetPlayerTotals(string auth_token)
    {
        return base.Channel.GetPlayerTotals(auth_token);
    }

    public Dictionary<string, int> GetRanksForPlayers(string auth_token, string[] usernames)
    {
        return base.Channel.GetRanksForPlayers(auth_token, usernames);
    }

    public void UpdateRanksForPlayers(string auth_token, Dictionary<string, int> player_ranks)
    {
        base.Channel.UpdateRanksForPlayers(auth_token, player_ranks);
    }
}
