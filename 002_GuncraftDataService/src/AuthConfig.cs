/// <summary>
/// Key of the HMAC-SHA1 that hashes a password before it goes to the web data service;
/// the dedicated server hashes with the same key.
/// </summary>
internal static class AuthConfig
{
    internal static readonly string PasswordHashKey = Labels.PWHashSalt;

    internal static readonly string HashKey = PasswordHashKey;
}
