using System;
using System.Linq;
using System.ServiceModel;
using GuncraftDataService;

/// <summary>
/// Interface containing requests and responses for user info-related methods,
/// and an exception method.
/// </summary>
[ServiceContract]
public interface IUserAuthentication
{
    /// <summary>
    /// The request for a person to authenticate with the server.
    /// </summary>
    /// <param name="UserInformation">The username and password of the person.</param>
    /// <param name="isServer">True if the authentication is for a server account, false if not.
    /// If the client attempts to authenticate as a server, they will be denied.</param>
    /// <returns>auth_token for a User to access information on the system. NULL if unsuccessful.</returns>
    /// <remarks>Also called to start the server.</remarks>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the username and password don't match</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/AuthenticateCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    string Authenticate(UserInfo UserInformation, bool isServer, UserInfo.Client client_type);

    /// <summary>
    /// Checks in the user and updates their current game status on the database.
    /// </summary>
    /// <param name="auth_token">The authentication token of the user checking in.</param>
    /// <param name="status">The current game status of the user.</param>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user's authentication doesn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/CheckInCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    SystemMessage CheckIn(string auth_token, UserInfo.GameStatus status, string join_info);

    /// <summary>
    /// Allows a user to generate a new password if they lost theirs.
    /// </summary>
    /// <param name="user_name">The user who has lost their password.</param>
    /// <param name="email_address">The email address of the user who lost their password.</param>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the server could not send an email to the address associated with the user_name</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/ResetPasswordCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ResetPassword(string user_name, string email_address);

    /// <summary>
    /// Allows a user to actually set the new password.
    /// </summary>
    /// <param name="UserInformation">The user's information, including username and email.</param>
    /// <param name="new_password">The new password that is to be set.</param>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the server could not verify by the UserInformation the reset is legitimate</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/SetNewPasswordCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void SetNewPassword(UserInfo UserInformation, byte[] new_password);

    /// <summary>
    /// Log off from the system.
    /// </summary>
    /// <remarks>
    /// Makes the authentication token invalid immediately.
    /// </remarks>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/LogoutCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void Logout(string auth_token);

    /// <summary>
    /// Updates a guest account to a full account.
    /// </summary>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the auth_token was not listed as a guest in the database</item>
    ///     <item>the game_key was invalid</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/UpgradeAccountCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void UpgradeAccount(UserInfo UserInformation, string game_key);

    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/LogThisCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void LogThis(string auth_token, string event_name, string details);

    /// <summary>
    /// Gets a user's non-sensitive info.
    /// </summary>
    /// <param name="auth_token">Authentication token of the user to get the info on.</param>
    /// <returns>An <see cref="ExtendedUserInfo"/> object with the non-sensitive info filled out.</returns>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the auth_token didn't check out</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/GetUserInfoCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    ExtendedUserInfo GetUserInfo(string auth_token);

    /// <summary>
    /// Allows a user to change their username.
    /// </summary>
    /// <param name="user_information">the user's current information, which will be used by
    /// the server to check to make sure the user truly is the one trying to change it.
    /// </param>
    /// <param name="new_user_name">the new username the user is trying to use.</param>
    /// <exception cref="DataServiceCustomException">
    ///     Is thrown if:
    /// <list type="bullet">
    ///     <item>the user is trying to change back to their current username</item>
    ///     <item>the user has already changed their username and attempts to change again</item>
    ///     <item>there is already a user with the username</item>
    /// </list>
    /// </exception>
    [OperationContract]
    [FaultContract(typeof(DataServiceCustomException), Action = "http://tempuri.org/IUserAuthentication/ChangeUsernameCustomExceptionFault", Name = "DataService.CustomException", Namespace = "http://schemas.datacontract.org/2004/07/GuncraftDataService")]
    void ChangeUsername(UserInfo user_information, string new_user_name);
}
