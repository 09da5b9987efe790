/*
 * Menu screen for creating a gamer account. It collects a username and an email and sends them to
 * the account service when Create or either field is selected. The outcome is shown as wrapped
 * text below the title. Typing any character clears that text; the character handler registered in
 * the constructor is removed again in ResetFocus.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedAnimation;
using GuncraftDataService;
using System.ServiceModel;

internal sealed class NameEntryScreen : MenuScreen3
{
    private readonly string initialName;

    private TextInputField nameField;

    private TextInputField emailField;

    private string statusText = string.Empty;

    internal NameEntryScreen(string initialName) : base(ResourceStrings2.CreateGamerTitle())
    {
        this.initialName = initialName;
        // Subscribed here and removed in ResetFocus, so keystrokes reach OnCharEntered only while
        // this screen holds focus.
        KeyInput.AddCharHandler(new Action<char>(this.OnCharEntered));
        // Selecting either text field also submits, because both fields use OnCreateSelected as
        // their handler.
        TextInputField nameItem = this.AddButton(GameContext.WithSuffix(ResourceStrings2.UsernameLabel()), this.initialName, new EventHandler<ClickEventArgs>(this.OnCreateSelected));
        TextInputField emailItem = this.AddButton(GameContext.WithSuffix(ResourceStrings2.EmailLabel()), string.Empty, new EventHandler<ClickEventArgs>(this.OnCreateSelected));
        this.AddItem(ResourceStrings2.CreateLabel(), new EventHandler<ClickEventArgs>(this.OnCreateSelected));
        this.AddItem(ResourceStrings2.BackLabel(), new EventHandler<ClickEventArgs>(this.OnBackRequested));
        this.nameField = nameItem;
        this.emailField = emailItem;
        this.ScrollDownFactor = -1;
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        SpriteFont spriteFont = this.GetScreenManager().GetFont();
        spriteBatch.Begin();
        // Status lines are drawn centred 2.5 title line heights below the screen position, after
        // the menu, so they sit on top of it.
        SpriteHelper.DrawCenteredLines(spriteBatch, spriteFont, this.statusText, new Vector2(this.Position.X, this.Position.Y + this.TitleFont.LineSpacing * 2.5f), Color.White, null);
        spriteBatch.End();
    }

    internal override void ResetFocus()
    {
        KeyInput.RemoveCharHandler(new Action<char>(this.OnCharEntered));
        base.ResetFocus();
    }

    /// <summary>
    /// Any keystroke clears the previous success or error message so it does not linger while the
    /// user edits.
    /// </summary>
    private void OnCharEntered(char character)
    {
        this.statusText = string.Empty;
    }

    private void OnCreateSelected(object sender, ClickEventArgs e)
    {
        if (this.emailField == null)
        {
            GameState2.Log.Error(ResourceStrings.ResolveString(474048904));
        }
        if (this.nameField == null)
        {
            GameState2.Log.Error(ResourceStrings.ResolveString(474048930));
        }
        // The email goes in the second slot of the contact array, after a resource-resolved first
        // entry; the extra details are two empty strings.
        string[] contactDetails = new string[2];
        contactDetails[0] = ResourceStrings.ResolveString(474077870);
        contactDetails[1] = this.emailField.Text;
        string[] extraDetails = new string[2];
        extraDetails[0] = string.Empty;
        extraDetails[1] = string.Empty;
        DataServiceCustomException.Error error;
        try
        {
            AccountService.Call(ServiceMethod.CreateGamer, this.nameField.Text, extraDetails, contactDetails);
            this.statusText = ResourceStrings2.CreatedGamer();
        }
        catch (FaultException<DataServiceCustomException> faultException)
        {
            error = faultException.Detail.ErrorType;
            // Only invalid-username or invalid-email faults get the specific message; every other
            // service fault, and any other exception, shows the generic creation error.
            if (error == DataServiceCustomException.Error.InvalidUsername || error == DataServiceCustomException.Error.InvalidEmail)
            {
                this.statusText = ResourceStrings2.InvalidUserNameEmail();
            }
            else
            {
                this.statusText = ResourceStrings2.CreateGamerError();
            }
        }
        catch (Exception)
        {
            this.statusText = ResourceStrings2.CreateGamerError();
        }
        if (this.statusText != null)
        {
            // The message is wrapped to the width left of the menu list, ListPosition.X minus 40,
            // and rejoined with a resolved separator so DrawCenteredLines can draw it line by
            // line.
            this.statusText = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.GetScreenManager().GetFont(), this.statusText, this.Menu.ListPosition.X - 40f));
        }
    }
}
