using System.ServiceModel;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[ServiceContractAttribute(ConfigurationName="IContentSubmission")]
public interface IContentSubmission {

    [OperationContractAttribute(Action="http://tempuri.org/IContentSubmission/GetApprovedGuns", ReplyAction="http://tempuri.org/IContentSubmission/GetApprovedGunsResponse")]
    GuncraftDataService.GetApprovedGunsResult[] GetApprovedGuns(string auth_token);
    
    [OperationContractAttribute(Action="http://tempuri.org/IContentSubmission/GetApprovedSkins", ReplyAction="http://tempuri.org/IContentSubmission/GetApprovedSkinsResponse")]
    GuncraftDataService.GetApprovedSkinsResult[] GetApprovedSkins(string auth_token);
}
