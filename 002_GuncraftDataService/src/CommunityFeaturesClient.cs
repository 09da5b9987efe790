using System;
using System.Collections.Generic;
using WeldaVo.Utility;
using System.ServiceModel;

[System.Diagnostics.DebuggerStepThrough]
[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
public class CommunityFeaturesClient : ClientBase<ICommunityFeatures>, ICommunityFeatures
{
    #region ICommunityFeatures

    // --------=============== Clan Handling ===============---------
    public Dictionary<string, string> GetPlayerClanTags(string auth_token, string[] user_names)
    {
        return Channel.GetPlayerClanTags(auth_token, user_names);
    }

    public int PlayerClanRank(string auth_token)
    {
        return Channel.PlayerClanRank(auth_token);
    }

    public GuncraftDataService.ClanInfo MyClanInfo(string auth_token)
    {
        return Channel.MyClanInfo(auth_token);
    }

    public string PendingClanApplication(string auth_token)
    {
        return Channel.PendingClanApplication(auth_token);
    }

    public void CancelClanApplication(string auth_token)
    {
        Channel.CancelClanApplication(auth_token);
    }
    
    // --------=============== Friend Handling ===============---------
    public void AddFriend(string auth_token, string user_name)
    {
        Channel.AddFriend(auth_token, user_name);
    }

    public void RemoveFriend(string auth_token, string user_name)
    {
        Channel.RemoveFriend(auth_token, user_name);
    }

    public void FriendRequestResponse(string auth_token, long friendship_id, bool accepted)
    {
        Channel.FriendRequestResponse(auth_token, friendship_id, accepted);
    }

    public GuncraftDataService.FriendRequest[] GetFriendRequests(string auth_token)
    {
        return Channel.GetFriendRequests(auth_token);
    }

    public GuncraftDataService.FriendInfo[] GetFriendList(string auth_token)
    {
        return Channel.GetFriendList(auth_token);
    }
    
    // --------=============== Blocking Handling ===============---------        
    public void BlockUser(String auth_token, String username)
    {
        Channel.BlockUser(auth_token, username);
    }

    public void UnblockUser(String auth_token, String username)
    {
        Channel.UnblockUser(auth_token, username);
    }

    public String[] GetBlockedList(String auth_token)
    {
        return Channel.GetBlockedList(auth_token);
    }

    // --------=============== Rating Handling ===============---------
    public GuncraftDataService.FounderInfo[] GetFounderLevelList(string auth_token)
    {
        return Channel.GetFounderLevelList(auth_token); 
    }

    public void RateHost(string auth_token, int game_id, int rating)
    {
        Channel.RateHost(auth_token, game_id, rating);
    }

    public int GetHostRating(string auth_token, string user_name)
    {
        return Channel.GetHostRating(auth_token, user_name);
    }
    
    public void RatePlayer(string auth_token, string user_name, int rating)
    {
        Channel.RatePlayer(auth_token, user_name, rating);
    }

    public int GetPlayerRating(string auth_token, string user_name)
    {
        return Channel.GetPlayerRating(auth_token, user_name);
    }
    
    // --------=============== Mail Handling ===============---------
    public void FlagUsername(string auth_token, string user_name)
    {
        Channel.FlagUsername(auth_token, user_name);
    }

    public void SendMessage(string auth_token, string recipeint_username, string message_body)
    {
        Channel.SendMessage(auth_token, recipeint_username, message_body);
    }

    public GuncraftDataService.FullMessage[] CheckMessages(string auth_token)
    {
        return Channel.CheckMessages(auth_token);
    }

    public GuncraftDataService.FullMessage ReadMessage(string auth_token, long messageID)
    {
        return Channel.ReadMessage(auth_token, messageID);
    }

    public void ReplyMessage(string auth_token, long messageID, string message_body)
    {
        Channel.ReplyMessage(auth_token, messageID, message_body);
    }

    public void DeleteMessage(string auth_token, long messageID)
    {
        Channel.DeleteMessage(auth_token, messageID);
    }

    // --------=============== Clan Management Handling ===============---------
    public GuncraftDataService.ClanMember[] ListClanMembers(String auth_token)
    {
        return Channel.ListClanMembers(auth_token);
    }

    public String GetClanName(String auth_token)
    {
        return Channel.GetClanName(auth_token);
    }

    public void CreateClan(string auth_token, GuncraftDataService.ClanInfo clan_info)
    {
        Channel.CreateClan(auth_token, clan_info);
    }

    public void JoinClan(string auth_token, string clan_name)
    {
        Channel.JoinClan(auth_token, clan_name);
    }

    public void InviteToClan(string auth_token, string user_name)
    {
        Channel.InviteToClan(auth_token, user_name);
    }

    public void ClanInviteResponse(string auth_token, long message_id, bool accepted)
    {
        Channel.ClanInviteResponse(auth_token, message_id, accepted);
    }

    public void LeaveClan(string auth_token)
    {
        Channel.LeaveClan(auth_token);
    }

    public String GetClanTag(string auth_token)
    {
        return Channel.GetClanTag(auth_token);
    }

    public void ChangeClanTag(string auth_token, string clan_tag)
    {
        Channel.ChangeClanTag(auth_token, clan_tag);
    }

    public void KickMember(string auth_token, string member_name)
    {
        Channel.KickMember(auth_token, member_name);
    }

    public void PromoteMember(string auth_token, string member_name, GuncraftDataService.ClanMember.ClanAdminLevel permissions)
    {
        Channel.PromoteMember(auth_token, member_name, permissions);
    }

    public void DemoteMember(string auth_token, string member_name, GuncraftDataService.ClanMember.ClanAdminLevel permissions)
    {
        Channel.DemoteMember(auth_token, member_name, permissions);
    }

    public string GetMessageOfTheDay(string auth_token)
    {
        return Channel.GetMessageOfTheDay(auth_token);
    }

    public void SetMessageOfTheDay(string auth_token, string message)
    {
        Channel.SetMessageOfTheDay(auth_token, message);
    }

    public void ClearMessageOfTheDay(string auth_token)
    {
        Channel.ClearMessageOfTheDay(auth_token);
    }

    public void DisbandClan(string auth_token)
    {
        Channel.DisbandClan(auth_token);
    }

    public void PromoteNewPresident(string auth_token, string member_name)
    {
        Channel.PromoteNewPresident(auth_token, member_name);
    }

    public bool PlayerInClan(string auth_token)
    {
        return Channel.PlayerInClan(auth_token);
    }

    public GuncraftDataService.ClanListPage ListAllClans(string auth_token, int page_size, int page_number)
    {
        return Channel.ListAllClans(auth_token, page_size, page_number);
    }

    public void ChangeClanPrivacySettings(string auth_token, GuncraftDataService.ClanInfo.ClanPrivacy privacy_level)
    {
        Channel.ChangeClanPrivacySettings(auth_token, privacy_level);
    } 

    public void SubmitClanApplication(string auth_token, string clan_name)
    {
        Channel.SubmitClanApplication(auth_token, clan_name);
    }

    public GuncraftDataService.FullMessage[] GetClanApplications(string auth_token)
    {
        return Channel.GetClanApplications(auth_token);
    }

    public void ClanApplicationResponse(string auth_token, long message_id, bool accepted, GuncraftDataService.ClanMember.ClanAdminLevel entry_rank)
    {
        Channel.ClanApplicationResponse(auth_token, message_id, accepted, entry_rank);
    }
    #endregion
}
