namespace GuncraftDataService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="SystemMessage")]
    public class SystemMessage : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime EffectiveTimeField;
        
        private string MessageBodyField;
        
        private SystemMessage.MsgType MessageTypeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime EffectiveTime {
            get {
                return this.EffectiveTimeField;
            }
            set {
                this.EffectiveTimeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MessageBody {
            get {
                return this.MessageBodyField;
            }
            set {
                this.MessageBodyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SystemMessage.MsgType MessageType {
            get {
                return this.MessageTypeField;
            }
            set {
                this.MessageTypeField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="SystemMessage.MsgType")]
        public enum MsgType : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Downtime = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Update = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Kick = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Event = 3,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Empty = 4,
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="WeaponLeaderboardPage")]
    public class WeaponLeaderboardPage : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool next_pageField;
        
        private int page_numberField;
        
        private int page_sizeField;
        
        private bool prev_pageField;
        
        private WeaponLeaderboardRank[] rankingsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool next_page {
            get {
                return this.next_pageField;
            }
            set {
                this.next_pageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_number {
            get {
                return this.page_numberField;
            }
            set {
                this.page_numberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_size {
            get {
                return this.page_sizeField;
            }
            set {
                this.page_sizeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool prev_page {
            get {
                return this.prev_pageField;
            }
            set {
                this.prev_pageField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public WeaponLeaderboardRank[] rankings {
            get {
                return this.rankingsField;
            }
            set {
                this.rankingsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="WeaponLeaderboardRank")]
    public class WeaponLeaderboardRank : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private long rankField;
        
        private string user_nameField;
        
        private WeaponStatistics weapon_statsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long rank {
            get {
                return this.rankField;
            }
            set {
                this.rankField = value;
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
        public WeaponStatistics weapon_stats {
            get {
                return this.weapon_statsField;
            }
            set {
                this.weapon_statsField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="WeaponLeaderboardRank.Scope")]
        public enum Scope : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Top = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Friends = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Clan = 2,
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="WeaponStatistics")]
    public class WeaponStatistics : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int hitsField;
        
        private int killsField;
        
        private int shotsField;
        
        private int weapon_idField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int hits {
            get {
                return this.hitsField;
            }
            set {
                this.hitsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int kills {
            get {
                return this.killsField;
            }
            set {
                this.killsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int shots {
            get {
                return this.shotsField;
            }
            set {
                this.shotsField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int weapon_id {
            get {
                return this.weapon_idField;
            }
            set {
                this.weapon_idField = value;
            }
        }
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class RegistrationClient : System.ServiceModel.ClientBase<IRegistration>, IRegistration {
    
    public string SubmitRegistration(GuncraftDataService.RegistrationInfo Registration) {
        return base.Channel.SubmitRegistration(Registration);
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class UpdatesClient : System.ServiceModel.ClientBase<global::IUpdates>, global::IUpdates {
    
    public GuncraftDataService.Status GetVersionNumber() {
        return base.Channel.GetVersionNumber();
    }
    
    public bool TestConnection() {
        return base.Channel.TestConnection();
    }
    
    public string GetUpdatePath(string auth_token) {
        return base.Channel.GetUpdatePath(auth_token);
    }
    
    public string GetPlatformVersion(GuncraftDataService.UserInfo.Client client_type) {
        return base.Channel.GetPlatformVersion(client_type);
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class UserAuthenticationClient : System.ServiceModel.ClientBase<global::IUserAuthentication>, global::IUserAuthentication {
    
    public string Authenticate(GuncraftDataService.UserInfo UserInformation, bool isServer, GuncraftDataService.UserInfo.Client client_type) {
        return base.Channel.Authenticate(UserInformation, isServer, client_type);
    }
    
    public GuncraftDataService.SystemMessage CheckIn(string auth_token, GuncraftDataService.UserInfo.GameStatus status, string join_info) {
        return base.Channel.CheckIn(auth_token, status, join_info);
    }
    
    public void ResetPassword(string user_name, string email_address) {
        base.Channel.ResetPassword(user_name, email_address);
    }
    
    public void SetNewPassword(GuncraftDataService.UserInfo UserInformation, byte[] new_password) {
        base.Channel.SetNewPassword(UserInformation, new_password);
    }
    
    public void Logout(string auth_token) {
        base.Channel.Logout(auth_token);
    }
    
    public void UpgradeAccount(GuncraftDataService.UserInfo UserInformation, string game_key) {
        base.Channel.UpgradeAccount(UserInformation, game_key);
    }
    
    public void LogThis(string auth_token, string event_name, string details) {
        base.Channel.LogThis(auth_token, event_name, details);
    }
    
    public GuncraftDataService.ExtendedUserInfo GetUserInfo(string auth_token) {
        return base.Channel.GetUserInfo(auth_token);
    }
    
    public void ChangeUsername(GuncraftDataService.UserInfo user_information, string new_user_name) {
        base.Channel.ChangeUsername(user_information, new_user_name);
    }
}
