/*
 * Describes an error reported by the service as a data contract made of an Error code, which names
 * what went wrong, and a free-text Message. The contract name given in the attribute, not the
 * class name, is what has to match on the wire. Like the other contracts here, it keeps unknown
 * incoming members in ExtensionData so they survive a round trip.
 */
namespace GuncraftDataService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.Serialization;

    /// <summary>
    /// Renaming the class does not affect serialization, but changing Name or Namespace stops it
    /// matching the service's type of that name.
    /// </summary>
    [DataContract(Name="DataService.CustomException", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService"), DebuggerStepThrough, GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    public class DataServiceCustomException : IExtensibleDataObject
    {
        /// <summary>
        /// Not a data member itself, because it is filled and read only through the ExtensionData
        /// property.
        /// </summary>
        [NonSerialized]
        private ExtensionDataObject extensionDataField;
        /// <summary>
        /// Declared without an initializer, so a new instance, or one whose message lacked
        /// ErrorType, holds AuthTokenExpired, the enum's value 0, rather than NoError.
        /// </summary>
        [OptionalField]
        private Error ErrorTypeField;
        /// <summary>
        /// Null when the message carried no Message member, so callers cannot rely on it holding
        /// text.
        /// </summary>
        [OptionalField]
        private string MessageField;

        /// <summary>
        /// Unrecognised members from the service's version of this contract are kept here and sent
        /// back out whenever the object is serialized again.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember]
        public Error ErrorType
        {
            get
            {
                return this.ErrorTypeField;
            }
            set
            {
                this.ErrorTypeField = value;
            }
        }

        [DataMember]
        public string Message
        {
            get
            {
                return this.MessageField;
            }
            set
            {
                this.MessageField = value;
            }
        }

        /// <summary>
        /// Each member is marked EnumMember, so the serializer writes the member's name rather than
        /// its number, and the numeric values follow declaration order from 0. Renaming a member
        /// changes the text on the wire, while reordering changes only the local numbers, which
        /// matters to any code that stores or compares them as integers.
        /// </summary>
        [DataContract(Name="DataService.CustomException.Error", Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService"), GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
        public enum Error
        {
            /// <summary>
            /// Listed first, so it is the value an unset Error takes.
            /// </summary>
            [EnumMember]
            AuthTokenExpired,
            [EnumMember]
            InvalidAuthToken,
            [EnumMember]
            InvalidUsername,
            [EnumMember]
            InvalidPassword,
            [EnumMember]
            GenericAuthFailure,
            [EnumMember]
            UsernameAlreadyRegistered,
            [EnumMember]
            InvalidGameKey,
            [EnumMember]
            GameKeyAlreadyTaken,
            [EnumMember]
            DatabaseInsertFail,
            [EnumMember]
            DatabaseUpdateFail,
            [EnumMember]
            PasswordResetRequired,
            [EnumMember]
            GameKeyNoLongerValid,
            [EnumMember]
            UserHasBeenBanned,
            [EnumMember]
            UserTemporarilyBanned,
            [EnumMember]
            UnauthorizedAccess,
            [EnumMember]
            NoGameKeyOnAccount,
            [EnumMember]
            DatabaseRequestFail,
            [EnumMember]
            EmailServiceError,
            [EnumMember]
            DatabaseDeleteFail,
            [EnumMember]
            InvalidEmail,
            [EnumMember]
            NullGameInfo,
            [EnumMember]
            GeneralNetworkException,
            [EnumMember]
            NotCurrentVersion,
            [EnumMember]
            ServiceDown,
            [EnumMember]
            UserNameTaken,
            [EnumMember]
            UserAlreadyLoggedIn,
            [EnumMember]
            GenericDatabaseError,
            [EnumMember]
            PageOutOfRange,
            [EnumMember]
            EmailAlreadyRegistered,
            [EnumMember]
            UserAccountAlreadyUpgraded,
            [EnumMember]
            InvalidPreorderKey,
            [EnumMember]
            IPAddressBanned,
            [EnumMember]
            IPAddressTemporarilyBanned,
            [EnumMember]
            UsernameChangeRequired,
            [EnumMember]
            UserNotInClan,
            [EnumMember]
            InputTypeError,
            [EnumMember]
            ExpiredMessage,
            [EnumMember]
            ClanIsFull,
            [EnumMember]
            GenericServiceException,
            /// <summary>
            /// Not the default: an Error stays AuthTokenExpired unless NoError is assigned
            /// explicitly.
            /// </summary>
            [EnumMember]
            NoError,
            [EnumMember]
            BlankPassword,
            [EnumMember]
            BlankUsername,
            [EnumMember]
            UsernameTooShort,
            [EnumMember]
            UsernameTooLong,
            [EnumMember]
            UsernameInappropriate,
            [EnumMember]
            UsernameInvalidChars,
            [EnumMember]
            PasswordTooShort,
            [EnumMember]
            PasswordTooLong,
            [EnumMember]
            BlankGameKey,
            [EnumMember]
            PasswordResetNotFlagged,
            [EnumMember]
            CannotFriendSelf,
            [EnumMember]
            PlayerHasBeenBlocked,
            [EnumMember]
            AlreadyFriends,
            [EnumMember]
            PlayersNotFriends,
            [EnumMember]
            CannotBlockSelf,
            [EnumMember]
            MessageTooLong,
            [EnumMember]
            MessageToSelf,
            [EnumMember]
            ClanNameInappropriate,
            [EnumMember]
            ClanNameInvalidChars,
            [EnumMember]
            ClanNameTooLong,
            [EnumMember]
            ClanNameTooShort,
            [EnumMember]
            ClanTagInappropriate,
            [EnumMember]
            ClanTagInvalidChars,
            [EnumMember]
            ClanTagTooLong,
            [EnumMember]
            ClanTagTooShort,
            [EnumMember]
            ClanNameAlreadyExists,
            [EnumMember]
            ClanNotPublic,
            [EnumMember]
            ClanDoesntExist,
            [EnumMember]
            AlreadyAMember,
            [EnumMember]
            CannotInviteSelf,
            [EnumMember]
            ClanRankTooLow,
            [EnumMember]
            ExistingInvitation,
            [EnumMember]
            MessageDoesntExist,
            [EnumMember]
            PlayerIsPresident,
            [EnumMember]
            OtherPlayerOutRanksYou,
            [EnumMember]
            CannotPromoteSelf,
            [EnumMember]
            CannotDemoteSelf,
            [EnumMember]
            MinPageSize,
            [EnumMember]
            MaxPageSize,
            [EnumMember]
            InvalidGameID,
            [EnumMember]
            CannotFlagSelf,
            /// <summary>
            /// New members belong after this one so that existing numeric values stay the same, and
            /// a name sent by the service that is missing here makes deserialization of the whole
            /// object fail.
            /// </summary>
            [EnumMember]
            NotARetailGameKey
        }
    }
}
