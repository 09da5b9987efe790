#pragma warning disable 1591

using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
public class ContentSubmissionClient : System.ServiceModel.ClientBase<IContentSubmission>, IContentSubmission {
    
    public ContentSubmissionClient() {
    }
    
    public ContentSubmissionClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public ContentSubmissionClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public ContentSubmissionClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public ContentSubmissionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public GuncraftDataService.GetApprovedGunsResult[] GetApprovedGuns(string auth_token) {
        return base.Channel.GetApprovedGuns(auth_token);
    }
    
    public GuncraftDataService.GetApprovedSkinsResult[] GetApprovedSkins(string auth_token) {
        return base.Channel.GetApprovedSkins(auth_token);
    }
}
#pragma warning restore 1591
