namespace GuncraftDataService {
    using System.Runtime.Serialization;
    using System;



    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/GuncraftDataService", Name="WeaponLeaderboardPage")]
    public partial class WeaponLeaderboardPage : object, System.Runtime.Serialization.IExtensibleDataObject {
        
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
                if ((this.next_pageField.Equals(value) != true)) {
                    this.next_pageField = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_number {
            get {
                return this.page_numberField;
            }
            set {
                if ((this.page_numberField.Equals(value) != true)) {
                    this.page_numberField = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int page_size {
            get {
                return this.page_sizeField;
            }
            set {
                if ((this.page_sizeField.Equals(value) != true)) {
                    this.page_sizeField = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool prev_page {
            get {
                return this.prev_pageField;
            }
            set {
                if ((this.prev_pageField.Equals(value) != true)) {
                    this.prev_pageField = value;
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public WeaponLeaderboardRank[] rankings {
            get {
                return this.rankingsField;
            }
            set {
                if ((object.ReferenceEquals(this.rankingsField, value) != true)) {
                    this.rankingsField = value;
                }
            }
        }
    }
}

[System.Diagnostics.DebuggerStepThrough()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class RegistrationClient : System.ServiceModel.ClientBase<IRegistration>, IRegistration {
    
    public RegistrationClient() {
    }
    
    public RegistrationClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public RegistrationClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public RegistrationClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public RegistrationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public string SubmitRegistration(GuncraftDataService.RegistrationInfo Registration) {
        return base.Channel.SubmitRegistration(Registration);
    }
}

[System.Diagnostics.DebuggerStepThrough()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class UpdatesClient : System.ServiceModel.ClientBase<IUpdates>, IUpdates {
    
    public UpdatesClient() {
    }
    
    public UpdatesClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public UpdatesClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public UpdatesClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public UpdatesClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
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

[System.Diagnostics.DebuggerStepThrough()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class UserAuthenticationClient : System.ServiceModel.ClientBase<IUserAuthentication>, IUserAuthentication {
    
    public UserAuthenticationClient() {
    }
    
    public UserAuthenticationClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public UserAuthenticationClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public UserAuthenticationClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public UserAuthenticationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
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
