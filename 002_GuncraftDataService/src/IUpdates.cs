using System;
using System.ServiceModel;
using GuncraftDataService;

/// <summary>
/// Interface containing requests and responses for update-related methods,
/// and an exception method.
/// </summary>
[ServiceContract]
public interface IUpdates
{
    /// <summary>
    /// Gets the current version information of the game.
    /// </summary>
    [OperationContract]
    Status GetVersionNumber();

    /// <summary>
    /// Test to make sure the server can be reached.
    /// </summary>
    /// <returns>true if server can be communicated with</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>could not communicate with the server (should not happen after online-check)</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUpdates/TestConnectionCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    bool TestConnection();

    /// <summary>
    /// Is called to get the updated files that the person needs.
    /// </summary>
    /// <param name="auth_token">The auth token of the user requesting the patch.</param>
    /// <returns>Returns the path of the zip file to download.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUpdates/GetUpdatePathCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string GetUpdatePath(string auth_token);

    /// <summary>
    /// Gets the version for the specified platform.
    /// </summary>
    /// <returns>The version of the given platform.</returns>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUpdates/GetPlatformVersionCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string GetPlatformVersion(UserInfo.Client client_type);
}
