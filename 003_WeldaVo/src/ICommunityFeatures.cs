using System.ServiceModel;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="ICommunityFeatures")]
public interface ICommunityFeatures {

    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetPlayerClanTags", ReplyAction="http://tempuri.org/ICommunityFeatures/GetPlayerClanTagsResponse")]
    System.Collections.Generic.Dictionary<string, string> GetPlayerClanTags(string auth_token, string[] user_names);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/PlayerClanRank", ReplyAction="http://tempuri.org/ICommunityFeatures/PlayerClanRankResponse")]
    int PlayerClanRank(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/MyClanInfo", ReplyAction="http://tempuri.org/ICommunityFeatures/MyClanInfoResponse")]
    GuncraftDataService.ClanInfo MyClanInfo(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/PendingClanApplication", ReplyAction="http://tempuri.org/ICommunityFeatures/PendingClanApplicationResponse")]
    string PendingClanApplication(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/CancelClanApplication", ReplyAction="http://tempuri.org/ICommunityFeatures/CancelClanApplicationResponse")]
    void CancelClanApplication(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/AddFriend", ReplyAction="http://tempuri.org/ICommunityFeatures/AddFriendResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/AddFriendCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void AddFriend(string auth_token, string user_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/RemoveFriend", ReplyAction="http://tempuri.org/ICommunityFeatures/RemoveFriendResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/RemoveFriendCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void RemoveFriend(string auth_token, string user_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/FriendRequestResponse", ReplyAction="http://tempuri.org/ICommunityFeatures/FriendRequestResponseResponse")]
    void FriendRequestResponse(string auth_token, long friendship_id, bool accepted);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetFriendRequests", ReplyAction="http://tempuri.org/ICommunityFeatures/GetFriendRequestsResponse")]
    GuncraftDataService.FriendRequest[] GetFriendRequests(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetFriendList", ReplyAction="http://tempuri.org/ICommunityFeatures/GetFriendListResponse")]
    GuncraftDataService.FriendInfo[] GetFriendList(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/BlockUser", ReplyAction="http://tempuri.org/ICommunityFeatures/BlockUserResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/BlockUserCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void BlockUser(string auth_token, string username);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/UnblockUser", ReplyAction="http://tempuri.org/ICommunityFeatures/UnblockUserResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/UnblockUserCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void UnblockUser(string auth_token, string username);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetBlockedList", ReplyAction="http://tempuri.org/ICommunityFeatures/GetBlockedListResponse")]
    string[] GetBlockedList(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetFounderLevelList", ReplyAction="http://tempuri.org/ICommunityFeatures/GetFounderLevelListResponse")]
    GuncraftDataService.FounderInfo[] GetFounderLevelList(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/RateHost", ReplyAction="http://tempuri.org/ICommunityFeatures/RateHostResponse")]
    void RateHost(string auth_token, int game_id, int rating);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetHostRating", ReplyAction="http://tempuri.org/ICommunityFeatures/GetHostRatingResponse")]
    int GetHostRating(string auth_token, string user_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/RatePlayer", ReplyAction="http://tempuri.org/ICommunityFeatures/RatePlayerResponse")]
    void RatePlayer(string auth_token, string user_name, int rating);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetPlayerRating", ReplyAction="http://tempuri.org/ICommunityFeatures/GetPlayerRatingResponse")]
    int GetPlayerRating(string auth_token, string user_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/FlagUsername", ReplyAction="http://tempuri.org/ICommunityFeatures/FlagUsernameResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/FlagUsernameCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void FlagUsername(string auth_token, string user_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/SendMessage", ReplyAction="http://tempuri.org/ICommunityFeatures/SendMessageResponse")]
    void SendMessage(string auth_token, string recipeint_username, string message_body);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/CheckMessages", ReplyAction="http://tempuri.org/ICommunityFeatures/CheckMessagesResponse")]
    GuncraftDataService.FullMessage[] CheckMessages(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ReadMessage", ReplyAction="http://tempuri.org/ICommunityFeatures/ReadMessageResponse")]
    GuncraftDataService.FullMessage ReadMessage(string auth_token, long messageID);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ReplyMessage", ReplyAction="http://tempuri.org/ICommunityFeatures/ReplyMessageResponse")]
    void ReplyMessage(string auth_token, long messageID, string message_body);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/DeleteMessage", ReplyAction="http://tempuri.org/ICommunityFeatures/DeleteMessageResponse")]
    void DeleteMessage(string auth_token, long messageID);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ListClanMembers", ReplyAction="http://tempuri.org/ICommunityFeatures/ListClanMembersResponse")]
    GuncraftDataService.ClanMember[] ListClanMembers(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetClanName", ReplyAction="http://tempuri.org/ICommunityFeatures/GetClanNameResponse")]
    string GetClanName(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/CreateClan", ReplyAction="http://tempuri.org/ICommunityFeatures/CreateClanResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/CreateClanCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void CreateClan(string auth_token, GuncraftDataService.ClanInfo clan_info);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/JoinClan", ReplyAction="http://tempuri.org/ICommunityFeatures/JoinClanResponse")]
    void JoinClan(string auth_token, string clan_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/InviteToClan", ReplyAction="http://tempuri.org/ICommunityFeatures/InviteToClanResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/InviteToClanCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void InviteToClan(string auth_token, string user_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ClanInviteResponse", ReplyAction="http://tempuri.org/ICommunityFeatures/ClanInviteResponseResponse")]
    void ClanInviteResponse(string auth_token, long message_id, bool accepted);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/LeaveClan", ReplyAction="http://tempuri.org/ICommunityFeatures/LeaveClanResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/LeaveClanCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void LeaveClan(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetClanTag", ReplyAction="http://tempuri.org/ICommunityFeatures/GetClanTagResponse")]
    string GetClanTag(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ChangeClanTag", ReplyAction="http://tempuri.org/ICommunityFeatures/ChangeClanTagResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/ChangeClanTagCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ChangeClanTag(string auth_token, string clan_tag);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/KickMember", ReplyAction="http://tempuri.org/ICommunityFeatures/KickMemberResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/KickMemberCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void KickMember(string auth_token, string member_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/PromoteMember", ReplyAction="http://tempuri.org/ICommunityFeatures/PromoteMemberResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/PromoteMemberCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void PromoteMember(string auth_token, string member_name, GuncraftDataService.ClanMember.ClanAdminLevel permissions);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/DemoteMember", ReplyAction="http://tempuri.org/ICommunityFeatures/DemoteMemberResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/DemoteMemberCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void DemoteMember(string auth_token, string member_name, GuncraftDataService.ClanMember.ClanAdminLevel permissions);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetMessageOfTheDay", ReplyAction="http://tempuri.org/ICommunityFeatures/GetMessageOfTheDayResponse")]
    string GetMessageOfTheDay(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/SetMessageOfTheDay", ReplyAction="http://tempuri.org/ICommunityFeatures/SetMessageOfTheDayResponse")]
    void SetMessageOfTheDay(string auth_token, string message);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ClearMessageOfTheDay", ReplyAction="http://tempuri.org/ICommunityFeatures/ClearMessageOfTheDayResponse")]
    void ClearMessageOfTheDay(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/DisbandClan", ReplyAction="http://tempuri.org/ICommunityFeatures/DisbandClanResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/DisbandClanCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void DisbandClan(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/PromoteNewPresident", ReplyAction="http://tempuri.org/ICommunityFeatures/PromoteNewPresidentResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/PromoteNewPresidentCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void PromoteNewPresident(string auth_token, string member_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/PlayerInClan", ReplyAction="http://tempuri.org/ICommunityFeatures/PlayerInClanResponse")]
    bool PlayerInClan(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ListAllClans", ReplyAction="http://tempuri.org/ICommunityFeatures/ListAllClansResponse")]
    GuncraftDataService.ClanListPage ListAllClans(string auth_token, int page_size, int page_number);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ChangeClanPrivacySettings", ReplyAction="http://tempuri.org/ICommunityFeatures/ChangeClanPrivacySettingsResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/ChangeClanPrivacySettingsCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ChangeClanPrivacySettings(string auth_token, GuncraftDataService.ClanInfo.ClanPrivacy privacy_level);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/SubmitClanApplication", ReplyAction="http://tempuri.org/ICommunityFeatures/SubmitClanApplicationResponse")]
    void SubmitClanApplication(string auth_token, string clan_name);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/GetClanApplications", ReplyAction="http://tempuri.org/ICommunityFeatures/GetClanApplicationsResponse")]
    GuncraftDataService.FullMessage[] GetClanApplications(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/ICommunityFeatures/ClanApplicationResponse", ReplyAction="http://tempuri.org/ICommunityFeatures/ClanApplicationResponseResponse")]
    [FaultContractAttribute(typeof(GuncraftDataService.DataServiceCustomException), Action="http://tempuri.org/ICommunityFeatures/ClanApplicationResponseCustomExceptionFault", Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ClanApplicationResponse(string auth_token, long message_id, bool accepted, GuncraftDataService.ClanMember.ClanAdminLevel entry_rank);
}
