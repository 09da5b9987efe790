using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// Shown when the data service answers a login with PasswordResetRequired (MainMenuScreen): asks for a new password
// and sets it with the user's name and old password, as LoginScreen does for a forced user name change.
internal sealed class PasswordResetScreen : MenuScreen3
{
    private readonly TextInputField passwordField;

    private readonly string username;

    private readonly string password;

    private string errorMessage = string.Empty;

    internal PasswordResetScreen(string username, string password) : base(string.Empty)
    {
        this.username = username;
        this.password = password;
        this.passwordField = (TextInputField)Menu.AddItem(new TextInputField(ResourceStrings2.PasswordLabel() + ResourceStrings.ResolveString(474071618), string.Empty, this.Font));
        this.passwordField.IsMasked = true;
        this.passwordField.AddSelected(new EventHandler<ClickEventArgs>(OnConfirm));
        this.passwordField.BeginEdit();
        Menu.AddItem(new MenuItem(ResourceStrings2.ConfirmText(), this.Font)).AddSelected(new EventHandler<ClickEventArgs>(OnConfirm));
        Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), this.Font)).AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));
    }

    private void OnConfirm(object sender, ClickEventArgs e)
    {
        if (string.IsNullOrEmpty(this.passwordField.Text))
            return;

        try
        {
            using (UserAuthenticationClient client = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GameState2.GetClientDataPath()))
            using (HMACSHA1 hmacsha = new HMACSHA1(Encoding.UTF8.GetBytes(AuthConfig.HashKey)))
            {
                UserInfo userInfo = new UserInfo
                {
                    user_name = this.username,
                    user_password = hmacsha.ComputeHash(Encoding.UTF8.GetBytes(this.password))
                };
                client.SetNewPassword(userInfo, hmacsha.ComputeHash(Encoding.UTF8.GetBytes(this.passwordField.Text)));
            }
            GetScreenManager().RemoveScreen(this);
            return;
        }
        catch (FaultException<DataServiceCustomException> fault)
        {
            switch (fault.Detail.ErrorType)
            {
                case DataServiceCustomException.Error.InvalidUsername:
                    this.errorMessage = ResourceStrings2.InvalidUsernameText();
                    break;
                case DataServiceCustomException.Error.InvalidPassword:
                    this.errorMessage = ResourceStrings2.InvalidPasswordText();
                    break;
                default:
                    this.errorMessage = ResourceStrings2.UnknownErrorText();
                    break;
            }
        }
        catch (Exception)
        {
            this.errorMessage = ResourceStrings2.UnknownErrorText();
        }

        this.errorMessage = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.GetScreenManager().GetFont(), this.errorMessage, this.Menu.ListPosition.X - 40f));
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        spriteBatch.Begin();
        SpriteHelper.DrawCenteredLines(spriteBatch, this.GetScreenManager().GetFont(), this.errorMessage, new Vector2(this.Position.X, this.Position.Y + this.TitleFont.LineSpacing * 2 + this.ScrollOffset), Color.White, null);
        spriteBatch.End();
    }
}
