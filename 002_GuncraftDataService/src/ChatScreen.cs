/*
 * Runs a chat screen with a channel log, a user list, a list of private conversations, a text
 * input line and a rotating image slideshow. Each Update advances the slideshow, switches the
 * active menu, routes wheel, key and click input by pointer region, and then calls
 * Chat.ProcessIncoming. Draw3 lays out the three item lists, draws the dividers, binding hints,
 * chat area and slideshow frame. Users holds whichever log is shown, and sending goes to the
 * channel or to Target depending on whether Users is Chat.Channel. Slideshow entries are static,
 * shared by every instance under slideshowLock, and filled once by a background worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Floe.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal class ChatScreen : MenuScreen3
{
	/// <summary>
	/// Created in LoadContent; Update, scrolling and drawing read it after that.
	/// </summary>
	internal ChatLayout Chat;

	/// <summary>
	/// The log currently shown and written to; starts as Chat.Channel and is swapped by
	/// HandlePrivateChatClick. Sending compares it with Chat.Channel by reference.
	/// </summary>
	internal TextLogPanel Users;

	/// <summary>
	/// The single field in inputMenu; whether its text is empty decides if confirm sends a message
	/// or falls through to the menu.
	/// </summary>
	protected internal TextInputField Input;

	/// <summary>
	/// When non-null, drawn centered on the last line of ContentBounds in green.
	/// </summary>
	internal string StatusText;

	/// <summary>
	/// Builds a fixed pixel layout for a 1280-wide screen and starts the slideshow. The first
	/// instance to find no entries starts a background load; later ones only pick a random start
	/// image.
	/// </summary>
	internal ChatScreen()
		: base(string.Empty)
	{
		// Zero transition times with position 0 make the screen appear fully on at once.
		this.SetTransitionOffTime(TimeSpan.Zero);
		this.SetTransitionOnTime(TimeSpan.Zero);
		this.SetTransitionPosition(0f);
		this.WrapText = false;
		// Hit areas for HandleScroll and clicks; drawing uses the rectangles computed in
		// LoadContent and DrawChatArea.
		this.userListBounds = new Rectangle(1100, 421, 178, 255);
		this.privateChatListBounds = new Rectangle(0, 421, 159, 255);
		this.chatLogBounds = new Rectangle(157, 443, 949, 255);
		GameSession.IsLoaded = true;
		this.Menu.ListPosition = new Vector2(45f, 60f);
		this.Menu.VisibleCount = 13;
		this.Menu.MouseWheelNavigation = false;
		this.Menu.ShowItemFrames = false;
		this.ItemSpacing = 0;
		this.Menu.Scrollbar = new ScrollBar(this.ContentBounds.Height, Vector2.Zero);
		// Puts the scrollbar at the right of ContentBounds relative to the list: x = 1280 - 45 -
		// 25 = 1210, y = 56.
		this.Menu.ScrollbarOffset = new Vector2((float)this.ContentBounds.Right - this.Menu.ListPosition.X - 25f, (float)this.ContentBounds.Y);
		this.PrimaryMenu = this.Menu;
		this.SecondaryMenu = new ItemList(this);
		// DividerBounds.Bottom is 408, so the secondary list starts at y = 418, and the slideshow
		// shares that top edge.
		this.SecondaryMenu.ListPosition = new Vector2(45f, (float)(this.DividerBounds.Bottom + 10));
		this.slideshowRegion = new ClickableRegion(7, (int)this.SecondaryMenu.ListPosition.Y, 144, 248);
		ItemList itemList = new ItemList(this);
		// Input line sits 24 px under the slideshow: 418 + 248 + 24 = 690.
		itemList.ListPosition = new Vector2(this.SecondaryMenu.ListPosition.X, (float)(this.slideshowRegion.Bounds.Bottom + 24));
		this.inputMenu = itemList;
		this.Input = (TextInputField)this.inputMenu.AddItem(new TextInputField(string.Empty, string.Empty, this.Font));
		this.Input.BeginEdit();
		// Field width is the screen width less the list x and a margin: 1280 - 45 - 60 = 1175.
		this.Input.TextWidth = (int)((float)1280 - this.inputMenu.ListPosition.X - 60f);
		this.Input.VerticalOffset = -12;
		this.Input.CaretOffsetY = 4;
		// The window's form is kept so Update can switch the mouse cursor over the slideshow.
		this.gameForm = (System.Windows.Forms.Control.FromHandle(GameContext.GetGame().Window.Handle) as System.Windows.Forms.Form);
		bool flag = false;
		try
		{
			// The ref flag records whether the lock was taken, so finally releases it only in that
			// case.
			Monitor.Enter(ChatScreen.slideshowLock, ref flag);
			if (ChatScreen.slideshowEntries == null)
			{
				this.LoadSlideshow();
			}
			else
			{
				// Random start image for screens created after the entries exist.
				this.slideshowIndex = GameState2.RandomSource.Next(ChatScreen.slideshowEntries.Count);
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(ChatScreen.slideshowLock);
			}
		}
	}

	/// <summary>
	/// Fonts are applied before the chat layout is created; the slideshow x is then moved right of
	/// the widest secondary item.
	/// </summary>
	internal override void LoadContent()
	{
		base.LoadContent();
		this.UseAltFont = true;
		this.ApplyItemFonts();
		this.inputMenu.ResetItems();
		ChatLayout chatLayout = new ChatLayout();
		// The drawn user list is 8 px taller than the slideshow, 248 + 8 = 256.
		chatLayout.UserListBounds = new Rectangle(1113, (int)this.SecondaryMenu.ListPosition.Y, 159, this.slideshowRegion.Bounds.Height + 8);
		this.Chat = chatLayout;
		this.Users = this.Chat.Channel;
		// Publishes the channel log to GameSession.GameChat.
		GameSession.GameChat = this.Users;
		this.Input.Font = this.HighlightFont;
		int num = 0;
		foreach (MenuItem item in this.SecondaryMenu.Items)
		{
			int num2 = item.GetTextWidth();
			if (num2 > num)
			{
				num = num2;
			}
		}
		// Example: widest item 100 px gives x = 45 + 100 + 28 = 173.
		this.slideshowRegion.Bounds.X = (int)(this.SecondaryMenu.ListPosition.X + (float)num + 28f);
	}

	/// <summary>
	/// Runs keyboard log scrolling, routes wheel steps to the region under the pointer (menu, user
	/// list, private list, then chat log, in that order of checks), and handles clicks on every
	/// call.
	/// </summary>
	internal virtual void HandleScroll()
	{
		this.HandleChatScrollKeys();
		int ts = InputBindings.State.GetScrollSteps();
		if (ts != 0)
		{
			if (this.ChatBounds.Contains(InputBindings.GetMousePosition()) && this.Menu.Items.Count > 1)
			{
				// Distances of the selection from the first and last visible rows, kept so the
				// window moves with the selection.
				int num = this.Menu.selectedIndex - this.Menu.GetFirstVisibleIndex();
				int num2 = this.Menu.GetLastVisibleIndex() - this.Menu.selectedIndex;
				this.Menu.selectedIndex += ts;
				if (this.Menu.selectedIndex < 0)
				{
					this.Menu.selectedIndex = 0;
					this.Menu.SetFirstVisibleIndex(0);
					this.Menu.SetLastVisibleIndex(Math.Min(this.Menu.VisibleCount, this.Menu.Items.Count));
				}
				else if (this.Menu.selectedIndex >= this.Menu.Items.Count)
				{
					this.Menu.selectedIndex = this.Menu.Items.Count - 1;
					this.Menu.SetLastVisibleIndex(this.Menu.Items.Count);
					this.Menu.SetFirstVisibleIndex(Math.Max(0, this.Menu.Items.Count - this.Menu.VisibleCount));
				}
				else
				{
					// Example: 20 items, 13 visible, first 5, selected 8, last 17 gives distances
					// 3 and 9; two steps give selected 10, first max(0, min(7, 7)) = 7, last
					// min(max(19, 20), 20) = 20.
					this.Menu.SetFirstVisibleIndex(Math.Max(0, Math.Min(this.Menu.selectedIndex - num, this.Menu.Items.Count - this.Menu.VisibleCount)));
					this.Menu.SetLastVisibleIndex(Math.Min(Math.Max(this.Menu.selectedIndex + num2, this.Menu.GetFirstVisibleIndex() + this.Menu.VisibleCount), this.Menu.Items.Count));
				}
			}
			else if (this.userListBounds.Contains(InputBindings.GetMousePosition()))
			{
				this.userListScroll += ts;
				// Fourteen rows are shown, so the offset stays in 0..Count-14; 20 users allow
				// 0..6.
				this.userListScroll = Math.Min(Math.Max(this.userListScroll, 0), Math.Max(0, this.Chat.UserList.Count - 14));
			}
			else if (this.privateChatListBounds.Contains(InputBindings.GetMousePosition()))
			{
				this.privateChatScroll += ts;
				// Count + 1 rows because row 0 is the channel; 20 chats allow 0..7.
				this.privateChatScroll = Math.Min(Math.Max(this.privateChatScroll, 0), Math.Max(0, GameSession.PrivateChats.Count + 1 - 14));
			}
			else if (this.chatLogBounds.Contains(InputBindings.GetMousePosition()) && this.Chat.Channel.entries.Count > 14)
			{
				// Wheel steps are subtracted here, the opposite sign to the lists. The guard above
				// keeps Count - 14 positive for the clamp.
				this.Users.scrollOffset -= ts;
				this.Users.scrollOffset = Math.Min(Math.Max(this.Users.scrollOffset, 0), this.Users.entries.Count - 14);
			}
		}
		this.HandleMouseClicks();
	}

	/// <summary>
	/// Moves the shown log by one entry per call while binding 40 or 41 reports down, only when it
	/// holds more than 14 entries, within 0..Count-14.
	/// </summary>
	private void HandleChatScrollKeys()
	{
		if (this.Users.entries.Count > 14)
		{
			if (InputBindings.IsBinding40Down() && this.Users.scrollOffset < this.Users.entries.Count - 14)
			{
				this.Users.scrollOffset++;
			}
			if (InputBindings.IsBinding41Down() && this.Users.scrollOffset > 0)
			{
				this.Users.scrollOffset--;
			}
		}
	}

	protected void OnSelectionActivated(object sender, ClickEventArgs e)
	{
		// Bounds check keeps a -1 or stale index from indexing the list.
		if (this.Menu.selectedIndex < this.Menu.Items.Count && this.Menu.selectedIndex >= 0)
		{
			this.Menu.Items[this.Menu.selectedIndex].Select(PlayerIndex.One);
		}
	}

	/// <summary>
	/// With the input empty, a click on a user row fills the input with resource text around that
	/// user's name and starts editing; typed text blocks it.
	/// </summary>
	private void HandleUserListClick()
	{
		if (this.Input.Text != string.Empty)
		{
			return;
		}
		Point point = InputBindings.GetMousePosition();
		for (int i = 0; i < 14; i++)
		{
			if (i + this.userListScroll < this.Chat.UserList.Count)
			{
				// Rows are 17 px: a click 40 px below userListBounds.Y hits row 2, user 2 +
				// userListScroll.
				if (new Rectangle(this.userListBounds.X, this.userListBounds.Y + i * 17, this.userListBounds.Width, 17).Contains(point))
				{
					this.Input.Text = ResourceStrings.ResolveString(474050085) + this.Chat.UserList[i + this.userListScroll].GetName() + ResourceStrings.ResolveString(474071252);
					this.Input.BeginEdit();
					return;
				}
			}
		}
	}

	// The list's first row is the channel, the others the private conversations: the one clicked is shown and written to.
	private void HandlePrivateChatClick()
	{
		// Example: 35 px below the top with scroll 0 gives 35 / 17 = 2, the second private chat.
		// Rows past the last chat are ignored.
		int row = (InputBindings.GetMousePosition().Y - this.privateChatListBounds.Y) / 17 + this.privateChatScroll;
		if (row == 0)
		{
			this.Users = this.Chat.Channel;
			this.Target = new IrcTarget(ResourceStrings.ResolveString(474061024));
		}
		else if (row <= GameSession.PrivateChats.Count)
		{
			this.Users = GameSession.PrivateChats[row - 1].Log;
			this.Target = new IrcTarget(GameSession.PrivateChats[row - 1].Nickname);
			// Opening a conversation clears its notification flag.
			GameSession.PrivateChats[row - 1].NeedsNotify = false;
		}
	}

	/// <summary>
	/// User list clicks are handled before the private list, and the method stops after one of
	/// them.
	/// </summary>
	protected virtual void HandleMouseClicks()
	{
		if (InputBindings.IsMouseLeftDown())
		{
			if (this.userListBounds.Contains(InputBindings.GetMousePosition()))
			{
				this.HandleUserListClick();
				return;
			}
			if (this.privateChatListBounds.Contains(InputBindings.GetMousePosition()))
			{
				this.HandlePrivateChatClick();
			}
		}
	}

	protected void ResetChatView()
	{
		this.Chat.Leave();
	}

	/// <summary>
	/// Re-adds Input if removed, so selectedIndex 0 refers to it, then clears it and gives it focus
	/// and editing.
	/// </summary>
	protected virtual void ResetInput()
	{
		this.IsDirty = true;
		if (!this.inputMenu.Items.Contains(this.Input))
		{
			this.inputMenu.AddItem(this.Input);
		}
		this.inputMenu.selectedIndex = 0;
		this.Input.Text = string.Empty;
		this.Input.Select(PlayerIndex.One);
		this.Input.BeginEdit();
	}

	protected override void HandleBack(PlayerIndex player)
	{
		// Back is ignored while the game is loading.
		if (GameContext.GetGame().IsLoading())
		{
			return;
		}
		base.HandleBack(player);
		this.ResetChatView();
		// The snapshot array is walked, so removing screens leaves the walk unchanged; every
		// ChatScreen, this one included, goes before the main menu is added.
		Screen[] array = this.GetScreenManager().GetScreensSnapshot();
		foreach (Screen screen in array)
		{
			if (screen is ChatScreen)
			{
				this.GetScreenManager().RemoveScreen(screen);
			}
		}
		this.GetScreenManager().AddScreen(new MainMenuScreen2(), new PlayerIndex?(player));
	}

	/// <summary>
	/// Order per frame: optional base update, slideshow under its lock, input list, menu switching,
	/// scrolling and clicks when focused, then incoming chat.
	/// </summary>
	internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		if (this.UpdateBase)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
		object syncRoot;
		Monitor.Enter(syncRoot = ChatScreen.slideshowLock);
		try
		{
			if (ChatScreen.slideshowEntries != null && ChatScreen.slideshowEntries.Count > 0)
			{
				if (!otherScreenHasFocus)
				{
					// Hand cursor only while hovered and fully transitioned on.
					if (this.slideshowRegion.IsHovered() && this.GetTransitionPosition() == 0f)
					{
						this.gameForm.Cursor = System.Windows.Forms.Cursors.Hand;
					}
					else
					{
						this.gameForm.Cursor = System.Windows.Forms.Cursors.Arrow;
					}
					this.slideshowRegion.HandleClick();
					if (this.slideshowRegion.Toggled)
					{
						this.slideshowRegion.Toggled = false;
						// Opens the entry's Title as a URL; if that returns false and Caption is
						// set, Caption is tried.
						if (!GameContext.OpenUrl(ChatScreen.slideshowEntries[this.slideshowIndex].Title) && ChatScreen.slideshowEntries[this.slideshowIndex].Caption != null)
						{
							GameContext.OpenUrl(ChatScreen.slideshowEntries[this.slideshowIndex].Caption);
						}
					}
				}
				// The timer runs even while another screen has focus. Each 5 s advances with
				// wraparound: with 3 entries, index 2 becomes 0. Resetting to 0 drops the
				// overshoot.
				this.slideshowTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
				if (this.slideshowTimer >= 5f)
				{
					this.slideshowIndex = (this.slideshowIndex + 1) % ChatScreen.slideshowEntries.Count;
					this.slideshowTimer = 0f;
				}
			}
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
		this.inputMenu.Update(gameTime, this.IsActive());
		ItemList otherMenu;
		if (this.Menu == this.PrimaryMenu)
		{
			otherMenu = this.SecondaryMenu;
		}
		else
		{
			otherMenu = this.PrimaryMenu;
		}
		// Binding 28 switches to the other list; hovering an item of the other list does too.
		if (InputBindings.IsBinding28Down())
		{
			this.Menu = otherMenu;
		}
		// Hover switching is skipped when the pointer reports exactly ScreenSize.
		if (InputBindings.GetMousePosition() != this.ScreenSize)
		{
			foreach (MenuItem item in otherMenu.Items)
			{
				if (otherMenu.ContainsPoint(item.Bounds, InputBindings.GetMousePosition()))
				{
					this.Menu = otherMenu;
					break;
				}
			}
		}
		if (!otherScreenHasFocus)
		{
			this.HandleScroll();
		}
		// Keeps the screen dirty while any text is typed.
		if (!string.IsNullOrEmpty(this.Input.Text))
		{
			this.IsDirty = true;
		}
		this.Chat.ProcessIncoming();
	}

	/// <summary>
	/// Recomputes the shared static LogBounds each draw between slideshow and user list, then fills
	/// black panels with lime edges down to the input line. If GameSession.PlayMusic is false only
	/// a Disconnected label is drawn.
	/// </summary>
	private void DrawChatArea(SpriteBatch spriteBatch)
	{
		// Example: slideshow x 173, width 144 ends at 317, so the log starts at 327 with width
		// 1280 - 317 - 159 - 30 = 774.
		ChatLayout.LogBounds = new Rectangle(this.slideshowRegion.Bounds.Right + 10, this.slideshowRegion.Bounds.Y, 1280 - this.slideshowRegion.Bounds.Right - this.Chat.UserListBounds.Width - 30, this.slideshowRegion.Bounds.Height);
		// Panel height reaches 8 px above the input line: 690 - 408 - 8 = 274.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(ChatLayout.LogBounds.X, this.DividerBounds.Bottom + 2, ChatLayout.LogBounds.Width, (int)this.inputMenu.ListPosition.Y - this.DividerBounds.Bottom - 8), Color.Black);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(ChatLayout.LogBounds.X - 4, this.DividerBounds.Bottom + 2, 4, (int)this.inputMenu.ListPosition.Y - this.DividerBounds.Bottom - 8), new Rectangle?(HudSourceRects.IconSmallStrip), Color.Lime);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(ChatLayout.LogBounds.Right, this.DividerBounds.Bottom + 2, 4, (int)this.inputMenu.ListPosition.Y - this.DividerBounds.Bottom - 8), new Rectangle?(HudSourceRects.IconSmallStrip), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(ChatLayout.LogBounds.Right + 4, this.DividerBounds.Bottom + 2, 1280 - ChatLayout.LogBounds.Right - 4, (int)this.inputMenu.ListPosition.Y - this.DividerBounds.Bottom - 8), Color.Black);
		if (!GameSession.PlayMusic)
		{
			string text = IrcSessionState.Disconnected.ToString();
			Vector2 position = new Vector2(640f - this.HighlightFont.MeasureString(text).X / 2f, 550f);
			spriteBatch.DrawString(this.HighlightFont, text, position, Color.OrangeRed);
			return;
		}
		// Log and lists appear only when connected; otherwise the state name is centered, yellow
		// for Connecting and orange-red for Disconnected.
		if (GameSession.ChatSession.State == IrcSessionState.Connected)
		{
			this.DrawChatLog(spriteBatch);
			this.DrawUserList(spriteBatch);
			this.DrawPrivateChats(spriteBatch);
			return;
		}
		Color color = Color.White;
		if (GameSession.ChatSession.State == IrcSessionState.Connecting)
		{
			color = Color.Yellow;
		}
		if (GameSession.ChatSession.State == IrcSessionState.Disconnected)
		{
			color = Color.OrangeRed;
		}
		Vector2 position2 = new Vector2(640f - this.HighlightFont.MeasureString(GameSession.ChatSession.State.ToString()).X / 2f, 550f);
		spriteBatch.DrawString(this.HighlightFont, GameSession.ChatSession.State.ToString(), position2, color);
	}

	private void DrawChatLog(SpriteBatch spriteBatch)
	{
		this.Users.DrawLog(spriteBatch, ChatLayout.LogBounds);
	}

	/// <summary>
	/// Locks the user list object itself while drawing up to 14 names from userListScroll, 17 px
	/// apart.
	/// </summary>
	private void DrawUserList(SpriteBatch spriteBatch)
	{
		object syncRoot;
		Monitor.Enter(syncRoot = this.Chat.UserList);
		try
		{
			if (this.Chat.UserList.Count > 0)
			{
				for (int i = this.userListScroll; i < this.Chat.UserList.Count; i++)
				{
					if (i >= this.userListScroll && i < this.userListScroll + 14 && i < this.Chat.UserList.Count)
					{
						string text = GameSession.FormatPlayerName(this.Chat.UserList[i].GetName(), false);
						spriteBatch.DrawString(this.HighlightFont, text, new Vector2((float)this.Chat.UserListBounds.X, (float)(this.Chat.UserListBounds.Y + (i - this.userListScroll) * 17)), ChatLayout.GetNameColor(this.Chat.UserList[i].GetName()));
					}
				}
			}
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
	}

	/// <summary>
	/// Index runs to Count inclusive because row 0 is the channel; the row whose log is shown is
	/// drawn in lime.
	/// </summary>
	private void DrawPrivateChats(SpriteBatch spriteBatch)
	{
		for (int i = this.privateChatScroll; i <= GameSession.PrivateChats.Count && i < this.privateChatScroll + 14; i++)
		{
			string text = (i == 0) ? ResourceStrings.ResolveString(474061024) : GameSession.FormatPlayerName(GameSession.PrivateChats[i - 1].Nickname, false);
			TextLogPanel log = (i == 0) ? this.Chat.Channel : GameSession.PrivateChats[i - 1].Log;
			spriteBatch.DrawString(this.HighlightFont, text, new Vector2((float)this.privateChatListBounds.X, (float)(this.privateChatListBounds.Y + (i - this.privateChatScroll) * 17)), (this.Users == log) ? Color.Lime : Color.White);
		}
	}

	/// <summary>
	/// Besides the base items, draws the input list only when GameSession.PlayMusic is set and the
	/// list that is not active.
	/// </summary>
	internal override void DrawItems(GameTime gameTime, SpriteBatch spriteBatch)
	{
		base.DrawItems(gameTime, spriteBatch);
		if (GameSession.PlayMusic)
		{
			this.inputMenu.Draw(gameTime, spriteBatch, true, this.GetTransitionPosition() != 0f);
		}
		if (this.Menu == this.PrimaryMenu)
		{
			this.SecondaryMenu.Draw(gameTime, spriteBatch, false, this.GetTransitionPosition() != 0f);
			return;
		}
		this.PrimaryMenu.Draw(gameTime, spriteBatch, true, this.GetTransitionPosition() != 0f);
	}

	/// <summary>
	/// Items are positioned before the base draw so it uses this frame's layout; the dividers use
	/// corner squares flipped per corner with a 1211 px strip between.
	/// </summary>
	internal override void Draw3(GameTime gameTime)
	{
		this.IsDrawing = true;
		this.LayoutItems(this.inputMenu);
		this.LayoutItems(this.SecondaryMenu);
		this.LayoutItems(this.PrimaryMenu);
		base.Draw3(gameTime);
		SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
		spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(36, this.DividerBounds.Y - 2, 4, 4), new Rectangle?(HudSourceRects.IconSmallSquare), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(40, this.DividerBounds.Y - 2, 1211, 4), new Rectangle?(HudSourceRects.IconTinyStrip), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(1251, this.DividerBounds.Y - 2, 4, 4), new Rectangle?(HudSourceRects.IconSmallSquare), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(36, this.DividerBounds.Bottom - 2, 4, 4), new Rectangle?(HudSourceRects.IconSmallSquare), Color.Lime);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(40, this.DividerBounds.Bottom - 2, 1211, 4), new Rectangle?(HudSourceRects.IconTinyStrip), Color.Lime);
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(1251, this.DividerBounds.Bottom - 2, 4, 4), new Rectangle?(HudSourceRects.IconSmallSquare), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
		SpriteHelper.DrawSelectionFrame(spriteBatch, this.TitleBounds, true, true);
		foreach (ChatScreen.Label2 label in this.Labels)
		{
			spriteBatch.DrawString(this.HighlightFont, label.Title, new Vector2((float)label.Position, (float)this.TitleBounds.Y), Color.White);
		}
		this.DrawChatArea(spriteBatch);
		if (this.ShowLeftLabel)
		{
			// Hint text comes from the binding's key, else mouse button, else wheel direction
			// (sign picks one of two strings); a gamepad bound to BigButton counts as unbound.
			InputBindings.ControlBinding binding = InputBindings.Bindings[39];
			string text = null;
			if (InputBindings.ActivePlayer == InputMode.KeyboardMouse)
			{
				if (binding.Key != 0)
				{
					text = binding.Key.ToString();
				}
				else if (binding.MouseButton != 0)
				{
					text = binding.MouseButton.ToString();
				}
				else if (binding.Direction != 0)
				{
					text = ((binding.Direction < 0) ? ResourceStrings2.clj() : ResourceStrings2.cli());
				}
			}
			else if (binding.Button != Buttons.BigButton)
			{
				text = binding.Button.ToString();
			}
			if (text != null)
			{
				this.GetScreenManager().GetSpriteBatch().DrawString(this.HighlightFont, string.Format(ResourceStrings2.cqo(), text), new Vector2(32f, (float)(this.ContentBounds.Bottom - this.HighlightFont.LineSpacing)), Color.Red);
			}
		}
		string text2 = null;
		InputBindings.ControlBinding binding2 = InputBindings.Bindings[28];
		if (InputBindings.ActivePlayer == InputMode.KeyboardMouse)
		{
			if (binding2.Key != 0)
			{
				text2 = binding2.Key.ToString();
			}
			else if (binding2.MouseButton != 0)
			{
				text2 = binding2.MouseButton.ToString();
			}
			else if (binding2.Direction != 0)
			{
				text2 = ((binding2.Direction < 0) ? ResourceStrings2.clj() : ResourceStrings2.cli());
			}
		}
		else if (binding2.Button != Buttons.BigButton)
		{
			text2 = binding2.Button.ToString();
		}
		if (text2 != null)
		{
			SpriteHelper.DrawRightAlignedString(spriteBatch, this.HighlightFont, string.Format(ResourceStrings2.cyo(), text2), new Vector2(1232f, (float)(this.ContentBounds.Bottom - this.HighlightFont.LineSpacing)), Color.Red, null);
		}
		object syncRoot;
		Monitor.Enter(syncRoot = ChatScreen.slideshowLock);
		try
		{
			if (ChatScreen.slideshowEntries != null && ChatScreen.slideshowEntries.Count > 0)
			{
				// The frame extends 4 px outside the slideshow on each side.
				SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(this.slideshowRegion.Bounds.X - 4, this.slideshowRegion.Bounds.Y - 4, this.slideshowRegion.Bounds.Width + 8, this.slideshowRegion.Bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
				spriteBatch.Draw(ChatScreen.slideshowEntries[this.slideshowIndex].Texture, this.slideshowRegion.Bounds, Color.White);
			}
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
		if (this.StatusText != null)
		{
			SpriteHelper.DrawCenteredString(spriteBatch, this.HighlightFont, this.StatusText, new Vector2(640f, (float)(this.ContentBounds.Bottom - this.HighlightFont.LineSpacing)), Color.LightGreen, new Color?(Color.DarkGreen));
		}
		spriteBatch.End();
	}

	/// <summary>
	/// Leaving focus parts the channel, restores the arrow cursor and stops editing.
	/// </summary>
	internal override void ResetFocus()
	{
		base.ResetFocus();
		GameSession.ChatSession.Part(ResourceStrings.ResolveString(474061024));
		this.gameForm.Cursor = System.Windows.Forms.Cursors.Arrow;
		this.Input.EndEdit();
	}

	/// <summary>
	/// Empty input gives normal menu selection; otherwise the text goes to the channel or to
	/// Target. When GameSession.PlayMusic is false the text is kept.
	/// </summary>
	internal override void OnItemSelected(int index, PlayerIndex player)
	{
		if (string.IsNullOrEmpty(this.Input.Text))
		{
			base.OnItemSelected(index, player);
			return;
		}
		if (GameSession.PlayMusic)
		{
			if (this.Users == this.Chat.Channel)
			{
				this.Chat.Send(this.Input.Text);
				this.Input.Text = string.Empty;
				return;
			}
			GameSession.SendPrivateMessage(this.Target, this.Input.Text);
			this.Input.Text = string.Empty;
		}
	}

	/// <summary>
	/// Gives the items of all three lists the same font, chosen by UseAltFont.
	/// </summary>
	internal override void ApplyItemFonts()
	{
		foreach (MenuItem item in this.PrimaryMenu.Items)
		{
			item.Font = (this.UseAltFont ? this.HighlightFont : this.Font);
		}
		foreach (MenuItem item2 in this.inputMenu.Items)
		{
			item2.Font = (this.UseAltFont ? this.HighlightFont : this.Font);
		}
		foreach (MenuItem item3 in this.SecondaryMenu.Items)
		{
			item3.Font = (this.UseAltFont ? this.HighlightFont : this.Font);
		}
	}

	/// <summary>
	/// Runs FetchSlideshow on a BackgroundWorker so the constructor does not wait on it.
	/// </summary>
	internal void LoadSlideshow()
	{
		BackgroundWorker backgroundWorker = new BackgroundWorker();
		backgroundWorker.DoWork += this.FetchSlideshow;
		backgroundWorker.WorkerSupportsCancellation = false;
		backgroundWorker.WorkerReportsProgress = false;
		backgroundWorker.RunWorkerAsync();
	}

	/// <summary>
	/// A null result leaves entries null, so the next screen created starts another load. The index
	/// is set before the list is published under the lock.
	/// </summary>
	internal void FetchSlideshow(object sender, DoWorkEventArgs e)
	{
		List<GameSession.ImageEntry> list = GameSession.LoadImageEntries(ResourceStrings.ResolveString(474050089));
		if (list != null)
		{
			// With an empty list Next(0) returns 0, and Update and Draw3 skip the slideshow
			// because Count is 0.
			this.slideshowIndex = GameState2.RandomSource.Next(list.Count);
			object syncRoot;
			Monitor.Enter(syncRoot = ChatScreen.slideshowLock);
			try
			{
				ChatScreen.slideshowEntries = list;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// Stacks items from ListPosition shifted by ScrollOffset, each below the last by its height
	/// plus spacing; only PrimaryMenu uses PrimaryMenuSpacing. Example: height 20, spacing 12 from
	/// y 418 gives 418, 450, 482.
	/// </summary>
	protected override void LayoutItems(ItemList menu)
	{
		int spacing;
		if (menu == this.PrimaryMenu)
		{
			spacing = this.PrimaryMenuSpacing;
		}
		else
		{
			spacing = this.SecondaryMenuSpacing;
		}
		Vector2 vector2 = new Vector2(menu.ListPosition.X, menu.ListPosition.Y + (float)this.ScrollOffset);
		foreach (MenuItem item in menu.Items)
		{
			item.Position = vector2;
			vector2.Y += (float)(item.GetHeight() + spacing);
		}
	}

	internal override void HandleInput(InputSnapshot input)
	{
		PlayerIndex player;
		// Confirm with text sends at once and skips base input handling for that frame.
		if (!string.IsNullOrEmpty(this.Input.Text) && GameSession.PlayMusic && input.WasConfirmPressed(this.GetControllingPlayer(), out player))
		{
			if (this.Users == this.Chat.Channel)
			{
				this.Chat.Send(this.Input.Text);
				this.Input.Text = string.Empty;
				return;
			}
			GameSession.SendPrivateMessage(this.Target, this.Input.Text);
			this.Input.Text = string.Empty;
			return;
		}
		else
		{
			base.HandleInput(input);
		}
	}

	protected bool IsDrawing;

	protected ItemList PrimaryMenu;

	protected ItemList SecondaryMenu;

	protected int PrimaryMenuSpacing;

	/// <summary>
	/// Fixed screen regions, in pixels, for a 1280-wide layout.
	/// </summary>
	protected readonly Rectangle TitleBounds = new Rectangle(42, 32, 1200, 20);

	protected readonly Rectangle ContentBounds = new Rectangle(0, 56, 1280, 310);

	protected readonly Rectangle DividerBounds = new Rectangle(0, 378, 1280, 30);

	protected readonly Rectangle FooterBounds = new Rectangle(0, 408, 1280, 324);

	/// <summary>
	/// Titles drawn along the title row at their own x positions.
	/// </summary>
	protected List<ChatScreen.Label2> Labels = new List<ChatScreen.Label2>();

	/// <summary>
	/// Starts on the same resource name as the channel row.
	/// </summary>
	internal IrcTarget Target = new IrcTarget(ResourceStrings.ResolveString(474061024));

	protected internal Rectangle ChatBounds = new Rectangle(0, 55, 1260, 303);

	protected internal bool IsDirty = true;

	protected int RowHeight = 16;

	protected int SecondaryMenuSpacing = 12;

	protected bool ShowLeftLabel = true;

	protected bool UpdateBase = true;

	private Rectangle userListBounds;

	private int userListScroll;

	private Rectangle privateChatListBounds;

	private int privateChatScroll;

	private Rectangle chatLogBounds;

	private readonly ItemList inputMenu;

	private readonly System.Windows.Forms.Form gameForm;

	private ClickableRegion slideshowRegion;

	/// <summary>
	/// Shared by all instances; read and replaced only under slideshowLock.
	/// </summary>
	private static List<GameSession.ImageEntry> slideshowEntries;

	private static object slideshowLock = new object();

	/// <summary>
	/// Current image; reset randomly per screen or after a fetch.
	/// </summary>
	private int slideshowIndex;

	/// <summary>
	/// Seconds since the last image change.
	/// </summary>
	private float slideshowTimer;

	/// <summary>
	/// Position is the x coordinate of a title label; Title is its text.
	/// </summary>
	protected struct Label2
	{
		internal int Position;

		internal string Title;
	}
}
