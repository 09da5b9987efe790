using System.Security.Cryptography;
using System.Text;
using GuncraftDataService;

/// <summary>
/// Runs the account operations of the web data service: login, account creation and password reset.
/// Faults reach the caller as FaultException of DataServiceCustomException.
/// </summary>
internal static class AccountService
{
    /// <summary>
    /// Login: secrets = { password }. CreateAccount: secrets = { password }, details = { game key, e-mail }.
    /// CreateGamer (password reset by user name and e-mail): details[1] = e-mail.
    /// Returns the session token, or null where the operation gives none.
    /// </summary>
    internal static string Call(ServiceMethod method, string userName, string[] secrets, string[] details)
    {
        switch (method)
        {
            case ServiceMethod.Login:
                using (UserAuthenticationClient client = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GameState2.GetClientDataPath()))
                {
                    return client.Authenticate(new UserInfo { user_name = userName, user_password = HashPassword(secrets[0]) }, false, UserInfo.Client.Desura);
                }
            case ServiceMethod.CreateAccount:
                using (RegistrationClient client = new RegistrationClient("IRegistration", GameState2.GetClientDataPath()))
                {
                    return client.SubmitRegistration(new RegistrationInfo { user_name = userName, user_password = HashPassword(secrets[0]), game_key = details[0], email_address = details[1] });
                }
            default:
                using (UserAuthenticationClient client = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GameState2.GetClientDataPath()))
                {
                    client.ResetPassword(userName, details[1]);
                }
                return null;
        }
    }

    private static byte[] HashPassword(string password)
    {
        using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(AuthConfig.PasswordHashKey)))
        {
            return hmac.ComputeHash(Encoding.UTF8.GetBytes(password));
        }
    }
}
