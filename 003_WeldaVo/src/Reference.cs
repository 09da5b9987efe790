using System.ServiceModel;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="IGameStats")]
public interface IGameStats {

    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/SubmitGameStats", ReplyAction="http://tempuri.org/IGameStats/SubmitGameStatsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/SubmitGameStatsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void SubmitGameStats(string auth_token, GuncraftDataService.GameStatistics game_stats);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetSpecificGameStats", ReplyAction="http://tempuri.org/IGameStats/GetSpecificGameStatsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetSpecificGameStatsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.GameStatistics GetSpecificGameStats(string auth_token, long game_id);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetGameStatsList", ReplyAction="http://tempuri.org/IGameStats/GetGameStatsListResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetGameStatsListCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.GameStatistics[] GetGameStatsList(string auth_token, int page);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetWeaponTotals", ReplyAction="http://tempuri.org/IGameStats/GetWeaponTotalsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetWeaponTotalsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    System.Collections.Generic.Dictionary<int, GuncraftDataService.WeaponStatistics> GetWeaponTotals(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetGameID", ReplyAction="http://tempuri.org/IGameStats/GetGameIDResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetGameIDCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    long GetGameID(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/SubmitGameSettings", ReplyAction="http://tempuri.org/IGameStats/SubmitGameSettingsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/SubmitGameSettingsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void SubmitGameSettings(string auth_token, GuncraftDataService.GameSettings game_info);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetUserGameIDList", ReplyAction="http://tempuri.org/IGameStats/GetUserGameIDListResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetUserGameIDListCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    long[] GetUserGameIDList(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetListOfPlayersInGame", ReplyAction="http://tempuri.org/IGameStats/GetListOfPlayersInGameResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetListOfPlayersInGameCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string[] GetListOfPlayersInGame(string auth_token, int game_id);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetPlayerLeaderboards", ReplyAction="http://tempuri.org/IGameStats/GetPlayerLeaderboardsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetPlayerLeaderboardsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.PlayerLeaderboardPage GetPlayerLeaderboards(string auth_token, GuncraftDataService.PlayerLeaderboardRank.Scope scope, GuncraftDataService.PlayerLeaderboardRank.GameType game_type, int page_size, int page_number);

    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetWeaponLeaderboards", ReplyAction="http://tempuri.org/IGameStats/GetWeaponLeaderboardsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetWeaponLeaderboardsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.WeaponLeaderboardPage GetWeaponLeaderboards(string auth_token, int weapon_id, GuncraftDataService.WeaponLeaderboardRank.Scope scope, int page_size, int page_number);

    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetPlayerTotals", ReplyAction="http://tempuri.org/IGameStats/GetPlayerTotalsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetPlayerTotalsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.GameStatistics GetPlayerTotals(string auth_token);

    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/GetRanksForPlayers", ReplyAction="http://tempuri.org/IGameStats/GetRanksForPlayersResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/GetRanksForPlayersCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    System.Collections.Generic.Dictionary<string, int> GetRanksForPlayers(string auth_token, string[] usernames);
    
    [OperationContractAttribute(Action="http://tempuri.org/IGameStats/UpdateRanksForPlayers", ReplyAction="http://tempuri.org/IGameStats/UpdateRanksForPlayersResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IGameStats/UpdateRanksForPlayersCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void UpdateRanksForPlayers(string auth_token, System.Collections.Generic.Dictionary<string, int> player_ranks);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="IRegistration")]
public interface IRegistration {
    
    [OperationContractAttribute(Action="http://tempuri.org/IRegistration/SubmitRegistration", ReplyAction="http://tempuri.org/IRegistration/SubmitRegistrationResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IRegistration/SubmitRegistrationCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string SubmitRegistration(GuncraftDataService.RegistrationInfo Registration);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="IUpdates")]
public interface IUpdates {
    
    [OperationContractAttribute(Action="http://tempuri.org/IUpdates/GetVersionNumber", ReplyAction="http://tempuri.org/IUpdates/GetVersionNumberResponse")]
    GuncraftDataService.Status GetVersionNumber();
    
    [OperationContractAttribute(Action="http://tempuri.org/IUpdates/TestConnection", ReplyAction="http://tempuri.org/IUpdates/TestConnectionResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUpdates/TestConnectionCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    bool TestConnection();
    
    [OperationContractAttribute(Action="http://tempuri.org/IUpdates/GetUpdatePath", ReplyAction="http://tempuri.org/IUpdates/GetUpdatePathResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUpdates/GetUpdatePathCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string GetUpdatePath(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUpdates/GetPlatformVersion", ReplyAction="http://tempuri.org/IUpdates/GetPlatformVersionResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUpdates/GetPlatformVersionCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string GetPlatformVersion(GuncraftDataService.UserInfo.Client client_type);
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="IUserAuthentication")]
public interface IUserAuthentication {
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/Authenticate", ReplyAction="http://tempuri.org/IUserAuthentication/AuthenticateResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/AuthenticateCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string Authenticate(GuncraftDataService.UserInfo UserInformation, bool isServer, GuncraftDataService.UserInfo.Client client_type);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/CheckIn", ReplyAction="http://tempuri.org/IUserAuthentication/CheckInResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/CheckInCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.SystemMessage CheckIn(string auth_token, GuncraftDataService.UserInfo.GameStatus status, string join_info);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/ResetPassword", ReplyAction="http://tempuri.org/IUserAuthentication/ResetPasswordResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/ResetPasswordCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ResetPassword(string user_name, string email_address);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/SetNewPassword", ReplyAction="http://tempuri.org/IUserAuthentication/SetNewPasswordResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/SetNewPasswordCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void SetNewPassword(GuncraftDataService.UserInfo UserInformation, byte[] new_password);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/Logout", ReplyAction="http://tempuri.org/IUserAuthentication/LogoutResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/LogoutCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void Logout(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/UpgradeAccount", ReplyAction="http://tempuri.org/IUserAuthentication/UpgradeAccountResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/UpgradeAccountCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void UpgradeAccount(GuncraftDataService.UserInfo UserInformation, string game_key);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/LogThis", ReplyAction="http://tempuri.org/IUserAuthentication/LogThisResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/LogThisCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void LogThis(string auth_token, string event_name, string details);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/GetUserInfo", ReplyAction="http://tempuri.org/IUserAuthentication/GetUserInfoResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/GetUserInfoCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    GuncraftDataService.ExtendedUserInfo GetUserInfo(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IUserAuthentication/ChangeUsername", ReplyAction="http://tempuri.org/IUserAuthentication/ChangeUsernameResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/IUserAuthentication/ChangeUsernameCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ChangeUsername(GuncraftDataService.UserInfo user_information, string new_user_name);
}
