namespace GuncraftDataService {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Status", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<int, GuncraftDataService.WeaponStatistics>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<string, int>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.WeaponStatistics))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(System.Collections.Generic.Dictionary<string, string>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.SystemMessage.MsgType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.UserInfo.GameStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.UserInfo.Client))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanMember.OnlineStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanMember.ClanAdminLevel))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanInfo.ClanPrivacy))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FriendInfo.FriendStatus))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.PlayerLeaderboardRank.GameType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GameSettings.GameType))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FullMessage.MessageTypes))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.UserInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.PlayerLeaderboardRank))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GameSettings))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FriendInfo[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.WeaponStatistics[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.PlayerLeaderboardRank[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.WeaponLeaderboardRank))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FriendInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.WeaponLeaderboardRank.Scope))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GameStatistics[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.WeaponLeaderboardRank[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(string[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanInfo[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanMember))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanMember[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FounderInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FounderInfo[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.PlayerLeaderboardPage))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GameStatistics))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.SystemMessage))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FullMessage))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FullMessage[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FriendRequest))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ExtendedUserInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.Status.Error))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.DataServiceCustomException.Error))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.FriendRequest[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.ClanListPage))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.PlayerLeaderboardRank.Scope))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.DataServiceCustomException))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(long[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.RegistrationInfo))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.WeaponLeaderboardPage))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GetApprovedSkinsResult))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GetApprovedGunsResult))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GetApprovedSkinsResult[]))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(GuncraftDataService.GetApprovedGunsResult[]))]
    public class Status : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private object contentField;
        
        private Status.Error status_codeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public object content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Status.Error status_code {
            get {
                return this.status_codeField;
            }
            set {
                this.status_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Status.Error", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService")]
        public enum Error : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NoError = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            AuthTokenExpired = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidAuthToken = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidUsername = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidPassword = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GenericAuthFailure = 5,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameAlreadyRegistered = 6,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidGameKey = 7,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GameKeyAlreadyTaken = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseInsertFail = 9,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseUpdateFail = 10,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PasswordResetRequired = 11,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GameKeyNoLongerValid = 12,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserHasBeenBanned = 13,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserTemporarilyBanned = 14,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UnauthorizedAccess = 15,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NoGameKeyOnAccount = 16,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseRequestFail = 17,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmailServiceError = 18,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseDeleteFail = 19,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidEmail = 20,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NullGameInfo = 21,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GeneralNetworkException = 22,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NotCurrentVersion = 23,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ServiceDown = 24,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserNameTaken = 25,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserAlreadyLoggedIn = 26,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GenericDatabaseError = 27,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PageOutOfRange = 28,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmailAlreadyRegistered = 29,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserAccountAlreadyUpgraded = 30,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidPreorderKey = 31,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IPAddressBanned = 32,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            IPAddressTemporarilyBanned = 33,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameChangeRequired = 34,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserNotInClan = 35,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            InputTypeError = 36,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ExpiredMessage = 37,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanIsFull = 38,
        }
    }
}
