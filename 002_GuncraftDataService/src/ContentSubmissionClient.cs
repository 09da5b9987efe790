using System.ServiceModel;

/// <summary>
/// We need at least a skeletal class that implements the IContentSubmission interface
/// for the client this eliminates the need for the client to
/// to understand and invoke ChannelFactory or ChannelChannel.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThrough]
public class ContentSubmissionClient : ClientBase<IContentSubmission>, IContentSubmission
{
    #region IContentSubmission
    public GuncraftDataService.GetApprovedGunsResult[] GetApprovedGuns(string auth_token)
    {
        return Channel.GetApprovedGuns(auth_token);
    }

    public GuncraftDataService.GetApprovedSkinsResult[] GetApprovedSkins(string auth_token)
    {
        return Channel.GetApprovedSkins(auth_token);
    }
    #endregion
}
