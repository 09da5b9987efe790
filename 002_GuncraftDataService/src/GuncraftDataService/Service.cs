namespace GuncraftDataService {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="ExtendedUserInfo")]
    public class ExtendedUserInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int adminField;
        
        private bool ak1337_unlockField;
        
        private bool bad_email_addressField;
        
        private string ban_durationField;
        
        private System.Nullable<System.DateTime> ban_expirationField;
        
        private string ban_reasonField;
        
        private bool bannedField;
        
        private bool beamsaber_unlockField;
        
        private int beta_reward_levelField;
        
        private bool change_usernameField;
        
        private int character_modelField;
        
        private System.Nullable<int> clan_adminField;
        
        private System.Nullable<long> clan_idField;
        
        private System.DateTime date_registeredField;
        
        private string email_addressField;
        
        private long experience_requiredField;
        
        private int founder_statusField;
        
        private int host_rating_countField;
        
        private int host_rating_scoreField;
        
        private int name_changesField;
        
        private bool password_resetField;
        
        private int player_feedbackField;
        
        private bool preorderField;
        
        private int rankField;
        
        private bool rcp9000_unlockField;
        
        private bool revolver_unlockField;
        
        private bool subscribedField;
        
        private string subscription_guidField;
        
        private long total_experienceField;
        
        private long user_idField;
        
        private string user_nameField;
        
        private int username_flagsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int admin {
            get {
                return this.adminField;
            }
            set {
                this.adminField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ak1337_unlock {
            get {
                return this.ak1337_unlockField;
            }
            set {
                this.ak1337_unlockField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool bad_email_address {
            get {
                return this.bad_email_addressField;
            }
            set {
                this.bad_email_addressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ban_duration {
            get {
                return this.ban_durationField;
            }
            set {
                this.ban_durationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ban_expiration {
            get {
                return this.ban_expirationField;
            }
            set {
                this.ban_expirationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ban_reason {
            get {
                return this.ban_reasonField;
            }
            set {
                this.ban_reasonField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool banned {
            get {
                return this.bannedField;
            }
            set {
                this.bannedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool beamsaber_unlock {
            get {
                return this.beamsaber_unlockField;
            }
            set {
                this.beamsaber_unlockField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int beta_reward_level {
            get {
                return this.beta_reward_levelField;
            }
            set {
                this.beta_reward_levelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool change_username {
            get {
                return this.change_usernameField;
            }
            set {
                this.change_usernameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int character_model {
            get {
                return this.character_modelField;
            }
            set {
                this.character_modelField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> clan_admin {
            get {
                return this.clan_adminField;
            }
            set {
                this.clan_adminField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> clan_id {
            get {
                return this.clan_idField;
            }
            set {
                this.clan_idField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime date_registered {
            get {
                return this.date_registeredField;
            }
            set {
                this.date_registeredField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string email_address {
            get {
                return this.email_addressField;
            }
            set {
                this.email_addressField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long experience_required {
            get {
                return this.experience_requiredField;
            }
            set {
                this.experience_requiredField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int founder_status {
            get {
                return this.founder_statusField;
            }
            set {
                this.founder_statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int host_rating_count {
            get {
                return this.host_rating_countField;
            }
            set {
                this.host_rating_countField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int host_rating_score {
            get {
                return this.host_rating_scoreField;
            }
            set {
                this.host_rating_scoreField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int name_changes {
            get {
                return this.name_changesField;
            }
            set {
                this.name_changesField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool password_reset {
            get {
                return this.password_resetField;
            }
            set {
                this.password_resetField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int player_feedback {
            get {
                return this.player_feedbackField;
            }
            set {
                this.player_feedbackField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool preorder {
            get {
                return this.preorderField;
            }
            set {
                this.preorderField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int rank {
            get {
                return this.rankField;
            }
            set {
                this.rankField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool rcp9000_unlock {
            get {
                return this.rcp9000_unlockField;
            }
            set {
                this.rcp9000_unlockField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool revolver_unlock {
            get {
                return this.revolver_unlockField;
            }
            set {
                this.revolver_unlockField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool subscribed {
            get {
                return this.subscribedField;
            }
            set {
                this.subscribedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string subscription_guid {
            get {
                return this.subscription_guidField;
            }
            set {
                this.subscription_guidField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long total_experience {
            get {
                return this.total_experienceField;
            }
            set {
                this.total_experienceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long user_id {
            get {
                return this.user_idField;
            }
            set {
                this.user_idField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string user_name {
            get {
                return this.user_nameField;
            }
            set {
                this.user_nameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int username_flags {
            get {
                return this.username_flagsField;
            }
            set {
                this.username_flagsField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="FullMessage")]
    public class FullMessage : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime expirationField;
        
        private string message_bodyField;
        
        private long message_idField;
        
        private string message_statusField;
        
        private GuncraftDataService.FullMessage.MessageTypes message_typeField;
        
        private string sender_nameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime expiration {
            get {
                return this.expirationField;
            }
            set {
                this.expirationField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string message_body {
            get {
                return this.message_bodyField;
            }
            set {
                this.message_bodyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long message_id {
            get {
                return this.message_idField;
            }
            set {
                this.message_idField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string message_status {
            get {
                return this.message_statusField;
            }
            set {
                this.message_statusField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GuncraftDataService.FullMessage.MessageTypes message_type {
            get {
                return this.message_typeField;
            }
            set {
                this.message_typeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sender_name {
            get {
                return this.sender_nameField;
            }
            set {
                this.sender_nameField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="FullMessage.MessageTypes")]
        public enum MessageTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PlayerToPlayer = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            AdminToPlayer = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SystemToPlayer = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanInvite = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SystemInternal = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ClanApplication = 5,
        }
    }
}
