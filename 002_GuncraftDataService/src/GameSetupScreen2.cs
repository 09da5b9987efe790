/*
 * Registers a new account from a menu screen with username, password, email and game key fields.
 * Submit checks the username and password locally, normalises the key, and calls the account
 * service with key and email. On success it records the names, starts authentication with the
 * returned client id, loads profile data and replaces itself with the main menu. Service faults
 * become a message that is wrapped to the list's width and drawn above the menu. Any key press
 * clears that message through a key handler, which ResetFocus removes. LayoutItems leaves a gap
 * under the key field where the key hint is drawn.
 */
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;
using System.ServiceModel;
using System.Text;

internal sealed class GameSetupScreen2 : MenuScreen3
{
	private TextInputField usernameField;

	private TextInputField passwordField;

	private TextInputField gameKeyField;

	private TextInputField emailField;

	private string gameKeyHint = ResourceStrings.ResolveString(474043986);

	private string message = string.Empty;

	/// <summary>
	/// Null or empty username and password become empty strings, so the fields never start with
	/// null text.
	/// </summary>
	internal GameSetupScreen2(string username, string password, SpriteFont font) : base(ResourceStrings2.RegisterTitle())
	{
		if (string.IsNullOrEmpty(username))
		{
			username = string.Empty;
		}
		if (string.IsNullOrEmpty(password))
		{
			password = string.Empty;
		}
		this.usernameField = new TextInputField(GameContext.WithSuffix(ResourceStrings2.UsernameLabel()), username, null);
		this.usernameField.AddSelected(new EventHandler<ClickEventArgs>(this.Submit));
		this.usernameField.BeginEdit();
		// Each text width fills the space left after the list's X, the label's measured width and
		// a 50-unit margin, out of 1280.
		this.usernameField.TextWidth = (int)(1280f - this.Menu.ListPosition.X - font.MeasureString(this.usernameField.GetText()).X - 50f);
		this.usernameField.HasMaxLength = true;
		this.usernameField.MaxLength = 20;
		this.passwordField = new TextInputField(ResourceStrings2.PasswordLabel(), password, null);
		this.passwordField.AddSelected(new EventHandler<ClickEventArgs>(this.Submit));
		this.passwordField.IsMasked = true;
		this.passwordField.TextWidth = (int)(1280f - this.Menu.ListPosition.X - font.MeasureString(this.passwordField.GetText()).X - 50f);
		this.Menu.AddItem(this.usernameField);
		this.Menu.AddItem(this.passwordField);
		this.emailField = this.AddButton(ResourceStrings2.EmailLabel(), string.Empty, new EventHandler<ClickEventArgs>(this.Submit));
		this.gameKeyField = this.AddButton(ResourceStrings2.ResourceText072(), string.Empty, new EventHandler<ClickEventArgs>(this.Submit));
		this.emailField.TextWidth = (int)(1280f - this.Menu.ListPosition.X - font.MeasureString(this.emailField.GetText()).X - 50f);
		this.gameKeyField.TextWidth = (int)(1280f - this.Menu.ListPosition.X - font.MeasureString(this.gameKeyField.GetText()).X - 50f);
		this.AddItem(ResourceStrings2.CreateAccountLabel(), new EventHandler<ClickEventArgs>(this.Submit));
		this.AddItem(ResourceStrings2.GetGameKeyLabel(), delegate(object sender, ClickEventArgs e)
		{
			GameContext.OpenUrl(ResourceStrings.ResolveString(474044026));
		});
		this.AddItem(ResourceStrings2.ResourceText058(), new EventHandler<ClickEventArgs>(this.OnBack));
		KeyInput.AddKeyHandler(new Action<System.Windows.Forms.Keys>(this.OnKeyPressed));
		this.ScrollDownFactor = -1;
	}

	private void OnBack(object sender, ClickEventArgs e)
	{
		this.ExitScreen();
	}

	private void Submit(object sender, ClickEventArgs e)
	{
		// ValidateUsername gets the field text and message by reference and may change both. A
		// blank password returns without setting any message.
		if (!GameSession.ValidateUsername(ref this.usernameField.Text, ref this.message) || TextUtility.IsBlank(this.passwordField.Text))
		{
			return;
		}
		// Key comes first and email second in this array passed to the service.
		string[] keyAndEmail = new string[]
		{
			this.FormatGameKey(this.gameKeyField.Text),
			this.emailField.Text
		};
		string[] passwords = new string[]
		{
			this.passwordField.Text
		};
		try
		{
			string clientId = AccountService.Call(ServiceMethod.CreateAccount, this.usernameField.Text, passwords, keyAndEmail);
			this.message = ResourceStrings2.ResourceText010();
			GameSession.Profile.AccountName = (GameSession.Profile.DisplayName = this.usernameField.Text);
			// The client id returned by the service starts authentication and is stored in
			// GameState2 before profile data is loaded.
			AuthenticationService.Start(clientId);
			GameState2.ClientId = clientId;
			GameSession.LoadProfileData();
			this.GetScreenManager().AddScreen(new MainMenuScreen2(), new PlayerIndex?(e.GetPlayerIndex()));
			this.GetScreenManager().RemoveScreen(this);
		}
		catch (FaultException<GuncraftDataService.DataServiceCustomException> ex)
		{
			switch (ex.Detail.ErrorType)
			{
			case GuncraftDataService.DataServiceCustomException.Error.InvalidGameKey:
				this.message = ResourceStrings2.InvalidGameKeyMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.GameKeyAlreadyTaken:
				this.message = ResourceStrings2.GameKeyTakenMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.InvalidEmail:
				this.message = ResourceStrings2.InvalidEmailMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.IPAddressBanned:
				this.message = ResourceStrings2.IpBannedMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.IPAddressTemporarilyBanned:
				this.message = string.Format(ResourceStrings2.IpTemporarilyBannedMessage(), ex.Detail.Message);
				break;
			case GuncraftDataService.DataServiceCustomException.Error.BlankUsername:
				this.message = ResourceStrings2.BlankUsernameMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.BlankPassword:
				this.message = ResourceStrings2.BlankPasswordMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.BlankGameKey:
				this.message = ResourceStrings2.BlankGameKeyMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.UsernameTooShort:
			case GuncraftDataService.DataServiceCustomException.Error.UsernameTooLong:
				this.message = ResourceStrings2.UsernameLengthMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.UsernameInappropriate:
				this.message = ResourceStrings2.UsernameInappropriateMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.UsernameInvalidChars:
				this.message = ResourceStrings2.UsernameInvalidCharsMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.UserNameTaken:
				this.message = ResourceStrings2.UsernameTakenMessage();
				break;
			default:
				this.message = ResourceStrings2.GenericErrorMessage();
				break;
			}
		}
		catch (Exception)
		{
			this.message = ResourceStrings2.GenericErrorMessage();
		}
		if (this.message != null)
		{
			// Wraps the message to the list's X minus 40 and joins the lines with a resolved
			// separator, so it fits left of the menu.
			this.message = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.GetScreenManager().GetFont(), this.message, this.Menu.ListPosition.X - 40f));
		}
	}

	internal override void Draw3(GameTime gameTime)
	{
		SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
		// The hint and message are drawn before the base menu, so menu items draw over them where
		// they overlap.
		spriteBatch.Begin();
		this.DrawKeyHint(spriteBatch);
		this.DrawMessage(spriteBatch);
		spriteBatch.End();
		base.Draw3(gameTime);
	}

	private void DrawMessage(SpriteBatch spriteBatch)
	{
		SpriteFont font = this.GetScreenManager().GetFont();
		SpriteHelper.DrawCenteredLines(spriteBatch, font, this.message, new Vector2(this.Position.X, this.Position.Y + this.TitleFont.LineSpacing * 2 + this.ScrollOffset), Color.White, null);
	}

	private void DrawKeyHint(SpriteBatch spriteBatch)
	{
		SpriteFont font = this.GetScreenManager().GetFont();
		// Drawn just under the key field, 30 units left of it, and it moves with ScrollOffset.
		SpriteHelper.DrawOutlinedString(spriteBatch, font, this.gameKeyHint, new Vector2(this.gameKeyField.Position.X - 30f, this.gameKeyField.Position.Y + (float)this.gameKeyField.GetHeight() + this.ScrollOffset), Color.White, Color.Black);
	}

	/// <summary>
	/// Moves the last three list entries down by the height of the first entry, opening room under
	/// the key field for the hint. The list must hold at least three items.
	/// </summary>
	protected override void LayoutItems(ItemList items)
	{
		base.LayoutItems(items);
		int num = items.Items[0].GetHeight();
		items.Items[items.Items.Count - 3].Position.Y = items.Items[items.Items.Count - 3].Position.Y + (float)num;
		items.Items[items.Items.Count - 2].Position.Y = items.Items[items.Items.Count - 2].Position.Y + (float)num;
		items.Items[items.Items.Count - 1].Position.Y = items.Items[items.Items.Count - 1].Position.Y + (float)num;
	}

	private void OnKeyPressed(System.Windows.Forms.Keys key)
	{
		this.message = string.Empty;
	}

	internal override void ResetFocus()
	{
		// Unregisters the handler added in the constructor, so key presses stop clearing the
		// message once focus resets.
		KeyInput.RemoveKeyHandler(new Action<System.Windows.Forms.Keys>(this.OnKeyPressed));
		base.ResetFocus();
	}

	/// <summary>
	/// Trims and uppercases the key, drops every dash, and inserts a dash after each run of five
	/// other characters, adding at most four. So "abcdefghij" becomes "ABCDE-FGHIJ-", and 25
	/// characters become five groups with no trailing dash.
	/// </summary>
	private string FormatGameKey(string key)
	{
		key = key.Trim().ToUpperInvariant();
		int dashCount = 0;
		StringReader stringReader = new StringReader(key);
		try
		{
			StringBuilder stringBuilder = new StringBuilder();
			int read;
			while ((read = stringReader.Read()) != -1)
			{
				char c = (char)read;
				if (c != '-')
				{
					stringBuilder.Append(c);
					// Length minus dashCount counts the non-dash characters appended so far; a
					// dash goes in when that count reaches a multiple of five.
					if (stringBuilder.Length > 0 && dashCount < 4 && (stringBuilder.Length - dashCount) % 5 == 0)
					{
						stringBuilder.Append('-');
						dashCount++;
					}
				}
			}
			return stringBuilder.ToString();
		}
		finally
		{
			((IDisposable)stringReader).Dispose();
		}
	}
}
