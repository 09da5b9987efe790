/*
 * Screen for changing the account name. It shows a text field with confirm and back items, sends
 * the request to the user authentication service, and draws any error under the title. The stored
 * name and password authenticate the request, and the password is sent only as an HMAC-SHA1 hash.
 * Submitting from the field or from the confirm item runs OnAuthResult, which removes the screen
 * on success or fills errorMessage for Draw3. ResetFocus adds a MainMenuScreen with its password
 * box filled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using GuncraftDataService;

internal sealed class LoginScreen : MenuScreen3
{
    private readonly TextInputField usernameField;

    /// <summary>
    /// The current account name, sent with the password hash. The new name comes from
    /// usernameField.
    /// </summary>
    private readonly string userName;

    private readonly string password;
    /// <summary>
    /// Drawn by Draw3. It starts empty, so nothing shows until validation or the service reports an
    /// error.
    /// </summary>
    private string errorMessage = string.Empty;

    internal LoginScreen(string assets, string password) : base(ResourceStrings2.ChangeUsernameTitle())
    {
        userName = assets;
        this.password = password;
        this.usernameField = (TextInputField)Menu.AddItem(new TextInputField(ResourceStrings2.NewUsernameLabel() + ResourceStrings.ResolveString(474071535), string.Empty, this.Font));
        usernameField.AddSelected(new EventHandler<ClickEventArgs>(OnAuthResult));
        usernameField.BeginEdit();
        Menu.AddItem(new MenuItem(ResourceStrings2.ConfirmText(), this.Font)).AddSelected(new EventHandler<ClickEventArgs>(OnAuthResult));
        MenuItem backItem = Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), this.Font));
        backItem.AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));
        this.ScrollDownFactor = -1;
    }

    internal void OnAuthResult(object sender, ClickEventArgs e)
    {
        HMACSHA1 hmacsha;
        // Local check first. It takes the field text and the error by ref and may change either; a
        // failure returns without contacting the service.
        if (!GameSession.ValidateUsername(ref usernameField.Text, ref errorMessage))
            return;

        try
        {
            UserAuthenticationClient client = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GameState2.GetClientDataPath());
            try
            {
                byte[] bytes;
                byte[] hashBytes;

                // The HMAC-SHA1 key is the UTF-8 bytes of AuthConfig.HashKey, and the message is
                // the UTF-8 password. The 20-byte result goes out as user_password.
                bytes = Encoding.UTF8.GetBytes(AuthConfig.HashKey);
                hmacsha = new HMACSHA1(bytes);
                byte[] bytes2 = Encoding.UTF8.GetBytes(password);

                hashBytes = hmacsha.ComputeHash(bytes2);
                ((IDisposable)hmacsha).Dispose();
                UserInfo userInfo = new UserInfo
                {
                    user_name = userName,
                    user_password = hashBytes
                };
                // A fault thrown here skips the display name update and the screen removal and
                // goes to the catch blocks.
                client.ChangeUsername(userInfo, usernameField.Text);
            }
            finally
            {
                ((IDisposable)client).Dispose();
            }

            // DisplayName is replaced only when it already holds a value.
            if (!string.IsNullOrEmpty(GameSession.DisplayName))
                GameSession.DisplayName = usernameField.Text;

            GetScreenManager().RemoveScreen(this);
        }
        catch (FaultException<DataServiceCustomException> fault)
        {
            // Service faults map to localized text. The two temporary ban cases insert the fault's
            // Message into the format string.
            switch (fault.Detail.ErrorType)
            {
                case DataServiceCustomException.Error.InvalidUsername:
                    this.errorMessage = ResourceStrings2.InvalidUsernameText();
                    break;
                case DataServiceCustomException.Error.InvalidPassword:
                    this.errorMessage = ResourceStrings2.InvalidPasswordText();
                    break;
                case DataServiceCustomException.Error.UserHasBeenBanned:
                    this.errorMessage = ResourceStrings2.ResourceText008();
                    break;
                case DataServiceCustomException.Error.UserTemporarilyBanned:
                    this.errorMessage = string.Format(ResourceStrings2.ResourceText009(), (object)fault.Detail.Message);
                    break;
                case DataServiceCustomException.Error.UnauthorizedAccess:
                    this.errorMessage = ResourceStrings2.UnauthorizedAccessText();
                    break;
                case DataServiceCustomException.Error.IPAddressBanned:
                    this.errorMessage = ResourceStrings2.IpBannedText();
                    break;
                case DataServiceCustomException.Error.IPAddressTemporarilyBanned:
                    this.errorMessage = string.Format(ResourceStrings2.IpTemporarilyBannedText(), (object)fault.Detail.Message);
                    break;
                case DataServiceCustomException.Error.UserNameTaken:
                    this.errorMessage = ResourceStrings2.UsernameTakenText();
                    break;
                case DataServiceCustomException.Error.UsernameInappropriate:
                    this.errorMessage = ResourceStrings2.UsernameInappropriateText();
                    break;
                case DataServiceCustomException.Error.UsernameInvalidChars:
                    this.errorMessage = ResourceStrings2.UsernameInvalidCharsText();
                    break;
                default:
                    this.errorMessage = ResourceStrings2.UnknownErrorText();
                    break;
            }
        }
        catch (Exception)
        {
            // Any other exception shows the generic unknown error.
            this.errorMessage = ResourceStrings2.UnknownErrorText();
        }

        if (this.errorMessage == null)
            return;

        // Wraps the text to a width of ListPosition.X minus 40 and joins the lines back into one
        // string for DrawCenteredLines.
        this.errorMessage = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.GetScreenManager().GetFont(), this.errorMessage, this.Menu.ListPosition.X - 40f));
    }

    internal override void Draw3(GameTime assets)
    {
        base.Draw3(assets);
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        spriteBatch.Begin();

        // The lines are centred on Position.X, two title line heights below Position.Y, and shift
        // with ScrollOffset.
        SpriteHelper.DrawCenteredLines(spriteBatch, this.GetScreenManager().GetFont(), this.errorMessage, new Vector2(this.Position.X, this.Position.Y + this.TitleFont.LineSpacing * 2 + this.ScrollOffset), Color.White, null);
        spriteBatch.End();
    }

    internal override void ResetFocus()
    {
        base.ResetFocus();
        // The stored password is copied into the new menu's password box after the screen is
        // added.
        MainMenuScreen mainMenu = new MainMenuScreen();
        this.GetScreenManager().AddScreen(mainMenu, this.GetControllingPlayer());
        mainMenu.PasswordBox.Text = this.password;
    }
}
