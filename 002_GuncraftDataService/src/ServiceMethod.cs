/// <summary>
/// The account operations the menus run through AccountService.Call.
/// </summary>
internal enum ServiceMethod
{
    Login,
    CreateAccount,
    CreateGamer
}
