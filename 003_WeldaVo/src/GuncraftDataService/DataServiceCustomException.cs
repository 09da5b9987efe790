namespace GuncraftDataService {
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="DataService.CustomException")]
    public class DataServiceCustomException : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private Error ErrorTypeField;
        
        private string MessageField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Error ErrorType {
            get {
                return this.ErrorTypeField;
            }
            set {
                this.ErrorTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                this.MessageField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="DataService.CustomException.Error")]
        public enum Error {

            [System.Runtime.Serialization.EnumMemberAttribute()]
            AuthTokenExpired = 0,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidAuthToken = 1,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidUsername = 2,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidPassword = 3,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            GenericAuthFailure = 4,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameAlreadyRegistered = 5,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidGameKey = 6,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            GameKeyAlreadyTaken = 7,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseInsertFail = 8,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseUpdateFail = 9,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PasswordResetRequired = 10,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            GameKeyNoLongerValid = 11,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserHasBeenBanned = 12,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserTemporarilyBanned = 13,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UnauthorizedAccess = 14,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            NoGameKeyOnAccount = 15,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseRequestFail = 16,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmailServiceError = 17,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            DatabaseDeleteFail = 18,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidEmail = 19,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            NullGameInfo = 20,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            GeneralNetworkException = 21,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            NotCurrentVersion = 22,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ServiceDown = 23,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserNameTaken = 24,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserAlreadyLoggedIn = 25,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            GenericDatabaseError = 26,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PageOutOfRange = 27,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            EmailAlreadyRegistered = 28,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserAccountAlreadyUpgraded = 29,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidPreorderKey = 30,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            IPAddressBanned = 31,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            IPAddressTemporarilyBanned = 32,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameChangeRequired = 33,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UserNotInClan = 34,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InputTypeError = 35,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ExpiredMessage = 36,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanIsFull = 37,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            GenericServiceException = 38,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            NoError = 39,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            BlankPassword = 40,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            BlankUsername = 41,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameTooShort = 42,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameTooLong = 43,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameInappropriate = 44,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            UsernameInvalidChars = 45,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PasswordTooShort = 46,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PasswordTooLong = 47,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            BlankGameKey = 48,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PasswordResetNotFlagged = 49,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            CannotFriendSelf = 50,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PlayerHasBeenBlocked = 51,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            AlreadyFriends = 52,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PlayersNotFriends = 53,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            CannotBlockSelf = 54,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            MessageTooLong = 55,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            MessageToSelf = 56,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanNameInappropriate = 57,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanNameInvalidChars = 58,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanNameTooLong = 59,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanNameTooShort = 60,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanTagInappropriate = 61,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanTagInvalidChars = 62,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanTagTooLong = 63,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanTagTooShort = 64,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanNameAlreadyExists = 65,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanNotPublic = 66,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanDoesntExist = 67,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            AlreadyAMember = 68,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            CannotInviteSelf = 69,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanRankTooLow = 70,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            ExistingInvitation = 71,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            MessageDoesntExist = 72,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            PlayerIsPresident = 73,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            OtherPlayerOutRanksYou = 74,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            CannotPromoteSelf = 75,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            CannotDemoteSelf = 76,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            MinPageSize = 77,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            MaxPageSize = 78,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            InvalidGameID = 79,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            CannotFlagSelf = 80,

            [System.Runtime.Serialization.EnumMemberAttribute()]
            NotARetailGameKey = 81,
        }
    }
}
