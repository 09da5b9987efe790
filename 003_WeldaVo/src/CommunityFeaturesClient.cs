#pragma warning disable 1591

using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class CommunityFeaturesClient : System.ServiceModel.ClientBase<ICommunityFeatures>, ICommunityFeatures {
    
    public CommunityFeaturesClient() {
    }
    
    public CommunityFeaturesClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public CommunityFeaturesClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public CommunityFeaturesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public CommunityFeaturesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public System.Collections.Generic.Dictionary<string, string> GetPlayerClanTags(string auth_token, string[] user_names) {
        return base.Channel.GetPlayerClanTags(auth_token, user_names);
    }
    
    public int PlayerClanRank(string auth_token) {
        return base.Channel.PlayerClanRank(auth_token);
    }
    
    public GuncraftDataService.ClanInfo MyClanInfo(string auth_token) {
        return base.Channel.MyClanInfo(auth_token);
    }
    
    public string PendingClanApplication(string auth_token) {
        return base.Channel.PendingClanApplication(auth_token);
    }
    
    public void CancelClanApplication(string auth_token) {
        base.Channel.CancelClanApplication(auth_token);
    }
    
    public void AddFriend(string auth_token, string user_name) {
        base.Channel.AddFriend(auth_token, user_name);
    }
    
    public void RemoveFriend(string auth_token, string user_name) {
        base.Channel.RemoveFriend(auth_token, user_name);
    }
    
    public void FriendRequestResponse(string auth_token, long friendship_id, bool accepted) {
        base.Channel.FriendRequestResponse(auth_token, friendship_id, accepted);
    }
    
    public GuncraftDataService.FriendRequest[] GetFriendRequests(string auth_token) {
        return base.Channel.GetFriendRequests(auth_token);
    }
    
    public GuncraftDataService.FriendInfo[] GetFriendList(string auth_token) {
        return base.Channel.GetFriendList(auth_token);
    }
    
    public void BlockUser(string auth_token, string username) {
        base.Channel.BlockUser(auth_token, username);
    }
    
    public void UnblockUser(string auth_token, string username) {
        base.Channel.UnblockUser(auth_token, username);
    }
    
    public string[] GetBlockedList(string auth_token) {
        return base.Channel.GetBlockedList(auth_token);
    }
    
    public GuncraftDataService.FounderInfo[] GetFounderLevelList(string auth_token) {
        return base.Channel.GetFounderLevelList(auth_token);
    }
    
    public void RateHost(string auth_token, int game_id, int rating) {
        base.Channel.RateHost(auth_token, game_id, rating);
    }
    
    public int GetHostRating(string auth_token, string user_name) {
        return base.Channel.GetHostRating(auth_token, user_name);
    }
    
    public void RatePlayer(string auth_token, string user_name, int rating) {
        base.Channel.RatePlayer(auth_token, user_name, rating);
    }
    
    public int GetPlayerRating(string auth_token, string user_name) {
        return base.Channel.GetPlayerRating(auth_token, user_name);
    }
    
    public void FlagUsername(string auth_token, string user_name) {
        base.Channel.FlagUsername(auth_token, user_name);
    }
    
    public void SendMessage(string auth_token, string recipeint_username, string message_body) {
        base.Channel.SendMessage(auth_token, recipeint_username, message_body);
    }
    
    public GuncraftDataService.FullMessage[] CheckMessages(string auth_token) {
        return base.Channel.CheckMessages(auth_token);
    }
    
    public GuncraftDataService.FullMessage ReadMessage(string auth_token, long messageID) {
        return base.Channel.ReadMessage(auth_token, messageID);
    }
    
    public void ReplyMessage(string auth_token, long messageID, string message_body) {
        base.Channel.ReplyMessage(auth_token, messageID, message_body);
    }
    
    public void DeleteMessage(string auth_token, long messageID) {
        base.Channel.DeleteMessage(auth_token, messageID);
    }
    
    public GuncraftDataService.ClanMember[] ListClanMembers(string auth_token) {
        return base.Channel.ListClanMembers(auth_token);
    }
    
    public string GetClanName(string auth_token) {
        return base.Channel.GetClanName(auth_token);
    }
    
    public void CreateClan(string auth_token, GuncraftDataService.ClanInfo clan_info) {
        base.Channel.CreateClan(auth_token, clan_info);
    }
    
    public void JoinClan(string auth_token, string clan_name) {
        base.Channel.JoinClan(auth_token, clan_name);
    }
    
    public void InviteToClan(string auth_token, string user_name) {
        base.Channel.InviteToClan(auth_token, user_name);
    }
    
    public void ClanInviteResponse(string auth_token, long message_id, bool accepted) {
        base.Channel.ClanInviteResponse(auth_token, message_id, accepted);
    }
    
    public void LeaveClan(string auth_token) {
        base.Channel.LeaveClan(auth_token);
    }
    
    public string GetClanTag(string auth_token) {
        return base.Channel.GetClanTag(auth_token);
    }
    
    public void ChangeClanTag(string auth_token, string clan_tag) {
        base.Channel.ChangeClanTag(auth_token, clan_tag);
    }
    
    public void KickMember(string auth_token, string member_name) {
        base.Channel.KickMember(auth_token, member_name);
    }
    
    public void PromoteMember(string auth_token, string member_name, GuncraftDataService.ClanMember.ClanAdminLevel permissions) {
        base.Channel.PromoteMember(auth_token, member_name, permissions);
    }
    
    public void DemoteMember(string auth_token, string member_name, GuncraftDataService.ClanMember.ClanAdminLevel permissions) {
        base.Channel.DemoteMember(auth_token, member_name, permissions);
    }
    
    public string GetMessageOfTheDay(string auth_token) {
        return base.Channel.GetMessageOfTheDay(auth_token);
    }
    
    public void SetMessageOfTheDay(string auth_token, string message) {
        base.Channel.SetMessageOfTheDay(auth_token, message);
    }
    
    public void ClearMessageOfTheDay(string auth_token) {
        base.Channel.ClearMessageOfTheDay(auth_token);
    }
    
    public void DisbandClan(string auth_token) {
        base.Channel.DisbandClan(auth_token);
    }
    
    public void PromoteNewPresident(string auth_token, string member_name) {
        base.Channel.PromoteNewPresident(auth_token, member_name);
    }
    
    public bool PlayerInClan(string auth_token) {
        return base.Channel.PlayerInClan(auth_token);
    }
    
    public GuncraftDataService.ClanListPage ListAllClans(string auth_token, int page_size, int page_number) {
        return base.Channel.ListAllClans(auth_token, page_size, page_number);
    }
    
    public void ChangeClanPrivacySettings(string auth_token, GuncraftDataService.ClanInfo.ClanPrivacy privacy_level) {
        base.Channel.ChangeClanPrivacySettings(auth_token, privacy_level);
    }
    
    public void SubmitClanApplication(string auth_token, string clan_name) {
        base.Channel.SubmitClanApplication(auth_token, clan_name);
    }
    
    public GuncraftDataService.FullMessage[] GetClanApplications(string auth_token) {
        return base.Channel.GetClanApplications(auth_token);
    }
    
    public void ClanApplicationResponse(string auth_token, long message_id, bool accepted, GuncraftDataService.ClanMember.ClanAdminLevel entry_rank) {
        base.Channel.ClanApplicationResponse(auth_token, message_id, accepted, entry_rank);
    }
}
#pragma warning restore 1591
