namespace GuncraftDataService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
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
}
