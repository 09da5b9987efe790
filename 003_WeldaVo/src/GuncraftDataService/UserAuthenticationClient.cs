namespace GuncraftDataService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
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
        
        public GuncraftDataService.SteamAuth AuthenticateWithSteam(byte[] steam_ticket, bool isServer) {
            return base.Channel.AuthenticateWithSteam(steam_ticket, isServer);
        }
        
        public string LinkSteamAccount(GuncraftDataService.UserInfo UserInformation, byte[] steam_ticket) {
            return base.Channel.LinkSteamAccount(UserInformation, steam_ticket);
        }
        
        public string CreateSteamGuncraftAccount(string username, string email_address, byte[] steam_ticket) {
            return base.Channel.CreateSteamGuncraftAccount(username, email_address, steam_ticket);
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
        
        public void UpgradeAuthenticatedAccount(string auth_token, string game_key) {
            base.Channel.UpgradeAuthenticatedAccount(auth_token, game_key);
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
        
        public void ChangeEmailAddress(string auth_token, string new_email) {
            base.Channel.ChangeEmailAddress(auth_token, new_email);
        }
    }
}
