#pragma warning disable 1591

using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class GameStatsClient : System.ServiceModel.ClientBase<IGameStats>, IGameStats {
    
    public GameStatsClient() {
    }
    
    public GameStatsClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public GameStatsClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public GameStatsClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public GameStatsClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public void SubmitGameStats(string auth_token, GuncraftDataService.GameStatistics game_stats) {
        base.Channel.SubmitGameStats(auth_token, game_stats);
    }
    
    public GuncraftDataService.GameStatistics GetSpecificGameStats(string auth_token, long game_id) {
        return base.Channel.GetSpecificGameStats(auth_token, game_id);
    }
    
    public GuncraftDataService.GameStatistics[] GetGameStatsList(string auth_token, int page) {
        return base.Channel.GetGameStatsList(auth_token, page);
    }
    
    public System.Collections.Generic.Dictionary<int, GuncraftDataService.WeaponStatistics> GetWeaponTotals(string auth_token) {
        return base.Channel.GetWeaponTotals(auth_token);
    }
    
    public long GetGameID(string auth_token) {
        return base.Channel.GetGameID(auth_token);
    }
    
    public void SubmitGameSettings(string auth_token, GuncraftDataService.GameSettings game_info) {
        base.Channel.SubmitGameSettings(auth_token, game_info);
    }
    
    public long[] GetUserGameIDList(string auth_token) {
        return base.Channel.GetUserGameIDList(auth_token);
    }
    
    public string[] GetListOfPlayersInGame(string auth_token, int game_id) {
        return base.Channel.GetListOfPlayersInGame(auth_token, game_id);
    }
    
    public GuncraftDataService.PlayerLeaderboardPage GetPlayerLeaderboards(string auth_token, GuncraftDataService.PlayerLeaderboardRank.Scope scope, GuncraftDataService.PlayerLeaderboardRank.GameType game_type, int page_size, int page_number) {
        return base.Channel.GetPlayerLeaderboards(auth_token, scope, game_type, page_size, page_number);
    }
    
    public GuncraftDataService.WeaponLeaderboardPage GetWeaponLeaderboards(string auth_token, int weapon_id, GuncraftDataService.WeaponLeaderboardRank.Scope scope, int page_size, int page_number) {
        return base.Channel.GetWeaponLeaderboards(auth_token, weapon_id, scope, page_size, page_number);
    }
    
    public GuncraftDataService.GameStatistics GetPlayerTotals(string auth_token) {
        return base.Channel.GetPlayerTotals(auth_token);
    }
    
    public System.Collections.Generic.Dictionary<string, int> GetRanksForPlayers(string auth_token, string[] usernames) {
        return base.Channel.GetRanksForPlayers(auth_token, usernames);
    }
    
    public void UpdateRanksForPlayers(string auth_token, System.Collections.Generic.Dictionary<string, int> player_ranks) {
        base.Channel.UpdateRanksForPlayers(auth_token, player_ranks);
    }
}
#pragma warning restore 1591
