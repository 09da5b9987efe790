/*
 * Shows a menu screen where a player enters a username, password and upgrade key, and asks a
 * remote authentication service to upgrade that account. The constructor builds the text fields
 * and buttons and wires the username field, password field, key field and create button to the
 * same OnUpgradeRequested handler, so confirming any of them sends the request. OnUpgradeRequested
 * writes a success or error text into the shared message field, wrapped to the menu width. Draw3
 * renders that message above the menu, and any key press clears it through HandleKeyPress until
 * ResetFocus unregisters that handler.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GuncraftDataService;
using System.ServiceModel;
using System.Security.Cryptography;
using Keys = System.Windows.Forms.Keys;

internal sealed class AccountUpgradeScreen : MenuScreen3
{
    /// <summary>
    /// Read by OnUpgradeRequested at send time. The key field comes from AddButton instead of
    /// Menu.AddItem.
    /// </summary>
    private readonly TextInputField
        usernameTextBox,
        passwordTextBox,
        upgradeKeyTextBox;

    /// <summary>
    /// Starts empty. Each request result replaces it, and any key press clears it again.
    /// </summary>
    private string message = string.Empty;

    internal AccountUpgradeScreen(string username, string password)
        : base(ResourceStrings2.Menu_CreateUpgradedAccount())
    {
        // Null arguments become empty strings so the fields start blank instead of holding null.
        username = username ?? string.Empty;
        password = password ?? string.Empty;

        this.usernameTextBox = new TextInputField(GameContext.WithSuffix(ResourceStrings2.Menu_UsernameLabel()), username, null);
        this.usernameTextBox.AddSelected(new EventHandler<ClickEventArgs>(this.OnUpgradeRequested));
        // Puts the username field into edit mode, so typing goes there as soon as the screen
        // opens.
        this.usernameTextBox.BeginEdit();

        this.passwordTextBox = new TextInputField(GameContext.WithSuffix(ResourceStrings2.Menu_PasswordLabel()), password, null);
        this.passwordTextBox.AddSelected(new EventHandler<ClickEventArgs>(this.OnUpgradeRequested));
        this.passwordTextBox.IsMasked = true;

        this.Menu.AddItem(this.usernameTextBox);
        this.Menu.AddItem(this.passwordTextBox);

        // LoadContent later sets this field's TextWidth.
        this.upgradeKeyTextBox = this.AddButton(GameContext.WithSuffix(ResourceStrings2.Menu_UpgradeKeyLabel()), string.Empty, new EventHandler<ClickEventArgs>(this.OnUpgradeRequested));

        this.AddItem(ResourceStrings2.Menu_CreateUpgradedAccount(), new EventHandler<ClickEventArgs>(this.OnUpgradeRequested));
        this.AddItem(ResourceStrings2.ResourceText058(), new EventHandler<ClickEventArgs>((a, b) => this.ExitScreen()));

        // ResetFocus removes this same handler, so the add and remove calls must stay paired.
        KeyInput.AddKeyHandler(new Action<Keys>(this.HandleKeyPress));
        this.ScrollDownFactor = -1;
    }

    /// <summary>
    /// Sends the upgrade request synchronously and turns the outcome into a status message. The
    /// password is not sent as typed. It is hashed with HMAC-SHA1 under the configured key, which
    /// gives a 20-byte array for user_password, and the upgrade key goes as plain text.
    /// </summary>
    internal void OnUpgradeRequested(object sender, ClickEventArgs e)
    {
        try
        {
            // The using block disposes the proxy whether the call returns or throws.
            using (UserAuthenticationClient proxy = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GameState2.GetClientDataPath()))
            {
                byte[] key = Encoding.UTF8.GetBytes(AuthConfig.PasswordHashKey);
                HMACSHA1 hmac = new HMACSHA1(key);
                byte[] usr = Encoding.UTF8.GetBytes(this.passwordTextBox.Text);
                byte[] passBytes = hmac.ComputeHash(usr);

                // A return without an exception counts as success. Any exception skips the success
                // text.
                proxy.UpgradeAccount(new UserInfo() { user_name = this.usernameTextBox.Text, user_password = passBytes }, this.upgradeKeyTextBox.Text);
                this.message = ResourceStrings2.GeneralMessage_Success();
            }
        }
        catch (FaultException<DataServiceCustomException> ex)
        {
            // Maps service error codes to localized texts. Invalid username and invalid password
            // share the same login error text, and unknown codes fall back to the general error.
            switch (ex.Detail.ErrorType)
            {
                case DataServiceCustomException.Error.InvalidGameKey:
                    this.message = ResourceStrings2.Error_GAMEKEYINVALID();
                    break;
                case DataServiceCustomException.Error.InvalidUsername:
                case DataServiceCustomException.Error.InvalidPassword:
                    this.message = ResourceStrings2.Error_INVALIDLOGIN();
                    break;
                case DataServiceCustomException.Error.UserAccountAlreadyUpgraded:
                    this.message = ResourceStrings2.ResourceText035();
                    break;
                case DataServiceCustomException.Error.UserHasBeenBanned:
                    this.message = ResourceStrings2.ResourceText008();
                    break;
                case DataServiceCustomException.Error.InvalidPreorderKey:
                    this.message = ResourceStrings2.Error_PREORDERKEYINVALID();
                    break;
                case DataServiceCustomException.Error.GameKeyAlreadyTaken:
                    this.message = ResourceStrings2.Error_GameKeyAlreadyTaken();
                    break;
                default:
                    this.message = ResourceStrings2.Error_GENERALERROR();
                    break;
            }
        }
        catch (TimeoutException ex)
        {
            // Only timeouts are logged here. Other failures just show the general error.
            GameState2.Log.Write(ex);
            this.message = ResourceStrings2.GeneralMessage_Timeout();
        }
        catch (Exception)
        {
            this.message = ResourceStrings2.Error_GENERALERROR();
        }

        if (this.message != null)
        {
            // Wraps to ListPosition.X minus 40 pixels and joins the lines with newlines for
            // DrawCenteredLines. For example, a list at X 400 allows lines up to 360 pixels wide.
            this.message = string.Join("\n", GameSession.WrapText(this.GetScreenManager().GetFont(), this.message, this.Menu.ListPosition.X - 40f));
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        // Uses its own Begin/End pass before base.Draw3, so anything the base draws paints over
        // the message where they overlap.
        this.GetScreenManager().GetSpriteBatch().Begin();

        this.DrawMessage(this.GetScreenManager().GetSpriteBatch());

        this.GetScreenManager().GetSpriteBatch().End();

        base.Draw3(gameTime);
    }

    private void DrawMessage(SpriteBatch sprites)
    {
        SpriteFont pFont = this.GetScreenManager().GetFont();

        // Places the text two title-line spacings below the screen position, offset by
        // ScrollOffset so it moves with the menu.
        SpriteHelper.DrawCenteredLines(sprites, pFont, this.message, new Vector2(this.Position.X, this.Position.Y + 2 * this.TitleFont.LineSpacing + this.ScrollOffset), Color.White, null);
    }


    private void HandleKeyPress(Keys e)
    {
        this.message = string.Empty;
    }

    internal override void ResetFocus()
    {
        KeyInput.RemoveKeyHandler(new Action<Keys>(this.HandleKeyPress));
        base.ResetFocus();
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        // Must run after base.LoadContent so Font is available. The field fills what is left of a
        // 1280-pixel width: 1280 minus ListPosition.X, minus the label width, minus a 50-pixel
        // margin. For example, X 400 and a 150-pixel label give 680.
        this.upgradeKeyTextBox.TextWidth = (int)(1280f - this.Menu.ListPosition.X - this.Font.MeasureString(this.upgradeKeyTextBox.GetText()).X - 50f);
    }
}
