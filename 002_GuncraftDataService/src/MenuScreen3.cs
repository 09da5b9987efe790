/*
 * Base for menu screens that slide vertically in and out: a title block to the left of an ItemList
 * of selectable entries, joined by lime connector lines down the left margin. Subclasses add
 * entries through AddButton, AddToggle, AddItem or InsertItem. Entries created before LoadContent
 * get their font reassigned there by ApplyItemFonts. Each frame Update turns the transition
 * position into ScrollOffset. LayoutItems, DrawConnectors and DrawTitle all read ScrollOffset, so
 * everything moves together by up to 720 pixels. Draw3 runs LayoutItems first, so item positions
 * always match the current offset when drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

abstract class MenuScreen3 : Screen {
	protected string Text;

	internal bool IsEnabled = true;
	internal SpriteFont TitleFont;
	internal SpriteFont HighlightFont;
	internal SpriteFont Font;
	internal Vector2 Position;
	internal bool UseAltFont;
	internal bool LayoutFixed;
	protected Point ScreenSize;
	internal ItemList Menu;
	protected float ScrollOffset;
	protected string Caption;
	internal int ItemSpacing = 20;
	protected int ScrollUpFactor = -1;
	protected int ScrollDownFactor = 1;
	protected bool WrapText = true;

	/// <summary>
	/// Both transitions last 0.4 s. Menu is created here so that subclass constructors can already
	/// add entries.
	/// </summary>
	internal MenuScreen3(string menuTitle) {
		Text = menuTitle;
		SetTransitionOnTime(TimeSpan.FromSeconds(0.4));
		SetTransitionOffTime(TimeSpan.FromSeconds(0.4));
		ScreenSize = InputBindings.GetMousePosition();
		Menu = new ItemList(this);
	}

	internal override void LoadContent() {
		HighlightFont = GameContext.GetContent().Load<SpriteFont>("fonts/MenuFont");
		TitleFont = GameContext.GetContent().Load<SpriteFont>("fonts/HeaderFont");
		TitleFont.LineSpacing = 60;
		// The wrap width is the space left of the list minus a 40 px margin, the same area
		// DrawTitle centres the title in.
		if (WrapText) {
			Text = string.Join(Environment.NewLine, GameSession.WrapText(TitleFont, Text, Menu.ListPosition.X - 40).ToArray());
		}
		Font = GetScreenManager().GetFont();
		// Must follow the Font assignment, because items added in constructors were built while
		// Font was still unassigned.
		ApplyItemFonts();
		Menu.ResetItems();
	}

	internal override void HandleInput(InputSnapshot state) {
		// The item list handles input first; Escape then goes to HandleBack, which exits the
		// screen unless overridden.
		Menu.HandleInput(GetControllingPlayer(), state, this);

		PlayerIndex playerIndex;
		if (state.WasEscapePressed(GetControllingPlayer(), out playerIndex)) {
			HandleBack(playerIndex);
		}

		ScreenSize = InputBindings.GetMousePosition();
	}

	internal virtual void BuildMenu() {
	}

	protected virtual void ResetSelection() {
		Menu.UpdateHover();
	}

	internal virtual void OnItemSelected(int position, PlayerIndex playerIndex) {
		Menu.Items[position].Select(playerIndex);
	}

	protected virtual void HandleBack(PlayerIndex playerIndex) {
		ExitScreen();
	}

	protected TextInputField AddButton(string title, string text, EventHandler<ClickEventArgs> handler) {
		TextInputField textBox = new TextInputField(title, text, Font);
		textBox.AddSelected(handler);
		return Menu.AddItem(textBox) as TextInputField;
	}

	protected IconLabel AddToggle(string title, bool checkedValue, EventHandler<ClickEventArgs> handler) {
		IconLabel checkBox = new IconLabel(title, checkedValue, Font);
		checkBox.AddSelected(handler);
		return Menu.AddItem(checkBox) as IconLabel;
	}

	/// <returns>Use this MenuItem in a sync context</returns>
	protected MenuItem AddItem(string text, EventHandler<ClickEventArgs> handler) {
		MenuItem menuItem = new MenuItem(text, Font);
		menuItem.AddSelected(handler);
		Menu.AddItem(menuItem);
		return menuItem;
	}

	/// <returns>Use this MenuItem in a sync context</returns>
	protected MenuItem InsertItem(int position, string text, EventHandler<ClickEventArgs> handler) {
		MenuItem menuItem = new MenuItem(text, Font);
		menuItem.AddSelected(handler);
		return Menu.InsertItem(position, menuItem);
	}

	protected void OnBackRequested(object sender, ClickEventArgs e) {
		HandleBack(e.GetPlayerIndex());
	}

	protected virtual void LayoutItems(ItemList list) {
		// Stacks items downward from the list origin shifted by ScrollOffset. For example, with
		// origin Y 200, offset 0, item heights 30 and spacing 20, items land at Y 200, 250 and
		// 300.
		Vector2 position = new Vector2(list.ListPosition.X, list.ListPosition.Y + ScrollOffset);
		foreach (MenuItem menuItem in list.Items) {
			menuItem.Position = position;
			position.Y += menuItem.GetHeight() + ItemSpacing;
		}
		Menu.Scrollbar.DrawOffset = ScrollOffset;
	}

	internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		// A transition position of 0.5 gives 360. During TransitionOn the default ScrollUpFactor
		// of -1 makes it -360, lifting content above its rest place. Otherwise ScrollDownFactor of
		// 1 pushes it down.
		ScrollOffset = GetTransitionPosition() * 720f;

		if (GetTransitionState() == RoundOption.TransitionOn) {
			ScrollOffset *= ScrollUpFactor;
		}
		else {
			ScrollOffset *= ScrollDownFactor;
		}
		Menu.ZoomFactor = ScrollOffset;

		if (GameContext.GetGame() != null) {
			GameContext.ShowMouse();
			// Hover selection is refreshed only while this screen is active.
			if (IsActive()) {
				ResetSelection();
			}
		}

		Menu.Update(gameTime, IsActive());
	}

	internal override void Draw3(GameTime gameTime) {
		LayoutItems(Menu);
		SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
		spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
		// Connectors are drawn first so items and title are drawn over them.
		DrawConnectors(spriteBatch);
		DrawItems(gameTime, spriteBatch);
		DrawTitle(spriteBatch);
		spriteBatch.End();
	}

	internal virtual void DrawItems(GameTime gameTime, SpriteBatch spriteBatch) {
		Menu.Draw(gameTime, spriteBatch, IsActive(), GetTransitionPosition() != 0f);
	}

	internal virtual void DrawConnectors(SpriteBatch spriteBatch) {
		int lineTop = (int)ScrollOffset;
		int currentOffset = Menu.Items.Count == 0 ? 0 : Menu.Items[0].Offset;
		int left = (int)Menu.ListPosition.X - 35;
		for (int i = 1; i < Menu.Items.Count; i++) {
			MenuItem item = Menu.Items[i];
			if (item.Offset == currentOffset) {
				continue;
			}
			// The bend sits half a spacing above the item; ItemSpacing / 2 is integer division.
			// For Y 300 and spacing 20, bendY is 300 - 10 + 3 = 293.
			int bendY = (int)(item.Position.Y - ItemSpacing / 2 + 3f);
			spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + currentOffset, lineTop, 4, (int)(item.Position.Y - ItemSpacing / 2 - lineTop)), HudSourceRects.IconSmallStrip, Color.Lime);
			// Steps to the right and to the left use differently flipped corner tiles, with a
			// horizontal strip between the old and new Offset.
			if (currentOffset < item.Offset) {
				spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + currentOffset, bendY - 3, 4, 4), HudSourceRects.IconSmallSquare, Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
				spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + currentOffset + 4, bendY - 3, item.Offset - currentOffset, 4), HudSourceRects.IconTinyStrip, Color.Lime);
				spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + item.Offset, bendY - 3, 4, 4), HudSourceRects.IconSmallSquare, Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
			}
			else {
				spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + currentOffset, bendY - 3, 4, 4), HudSourceRects.IconSmallSquare, Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
				spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + item.Offset + 4, bendY - 3, currentOffset - item.Offset - 4, 4), HudSourceRects.IconTinyStrip, Color.Lime);
				spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + item.Offset, bendY - 3, 4, 4), HudSourceRects.IconSmallSquare, Color.Lime);
			}
			currentOffset = item.Offset;
			lineTop = bendY;
		}
		// The last segment runs to 720 plus ScrollOffset, so the line still reaches the bottom
		// edge while the screen slides.
		spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(left + currentOffset, lineTop, 4, 720 - lineTop + (int)ScrollOffset), HudSourceRects.IconSmallStrip, Color.Lime);
	}

	protected internal virtual void DrawTitle(SpriteBatch spriteBatch) {
		if (!LayoutFixed) {
			// Unless LayoutFixed is set, the title is centred in the space left of the list at Y
			// 100. With the default factors, it moves upward both on TransitionOn (adding a
			// negative offset) and on TransitionOff (subtracting a positive one).
			Position = new Vector2((Menu.ListPosition.X - 40) / 2, 100);
			int offsetMenu = GetTransitionState() == RoundOption.TransitionOn ? ScrollUpFactor : ScrollDownFactor;

			if (offsetMenu < 0) {
				Position.Y += ScrollOffset;
			}
			else if (GetTransitionState() == RoundOption.TransitionOff) {
				Position.Y -= ScrollOffset;
			}
		}
		Color color = Color.Lime;
		Color strokeColor = new Color(0, 170, 6, 255);
		SpriteHelper.DrawCenteredLines(spriteBatch, TitleFont, Text, Position, color, strokeColor);
		if (!string.IsNullOrEmpty(Caption)) {
			// The caption is centred on the title's vertical midpoint inside a selection frame
			// padded by 2 px on each side.
			Vector2 footerMeasurements = Font.MeasureString(Caption);
			Vector2 footerPosition = new Vector2(Position.X, Position.Y + (TitleFont.MeasureString(Text).Y / 2));
			Rectangle bgRect = new Rectangle((int)(footerPosition.X - (footerMeasurements.X / 2) - 2), (int)(footerPosition.Y - (footerMeasurements.Y / 2) - 2), (int)(footerMeasurements.X + 4), (int)(footerMeasurements.Y + 4));
			SpriteHelper.DrawSelectionFrame(spriteBatch, bgRect, false, false);
			SpriteHelper.DrawCenteredString(spriteBatch, Font, Caption, footerPosition, Color.White, null);
		}
	}

	protected internal virtual void HandleMessage(string message, Hint hint) {
	}

	internal override void ResetFocus() {
		// Any text field still being edited is closed before focus resets.
		foreach (MenuItem menuItem in Menu.Items) {
			TextInputField textBox = menuItem as TextInputField;
			if (textBox != null) {
				textBox.EndEdit();
			}
		}
		base.ResetFocus();
	}

	internal virtual bool HandleMenuItemListWrapping(InputSnapshot state, PlayerIndex? playerIndex) {
		// Wraps an out-of-range selection. Below 0 it goes to the last item if Up was pressed,
		// else to the first. Past the end it goes to the first item if Down was pressed, else to
		// the last. With no items, the last index is -1. It always returns false.
		if (Menu.selectedIndex < 0) {
			if (state.WasUpPressed(playerIndex)) {
				Menu.selectedIndex = Menu.Items.Count - 1;
			}
			else {
				Menu.selectedIndex = 0;
			}
		}
		else if (Menu.selectedIndex >= Menu.Items.Count) {
			if (state.WasDownPressed(playerIndex)) {
				Menu.selectedIndex = 0;
			}
			else {
				Menu.selectedIndex = Menu.Items.Count - 1;
			}
		}
		return false;
	}

	internal virtual bool ClampSelection() {
		// Pins the selection to the nearest end and realigns the visible window. For example, with
		// 10 items, VisibleCount 4 and index 10, selection becomes 9, the last visible index 10
		// and the first visible index 6.
		if (Menu.selectedIndex < 0) {
			Menu.selectedIndex = 0;
			Menu.SetFirstVisibleIndex(0);
			Menu.SetLastVisibleIndex(Math.Min(Menu.VisibleCount, Menu.Items.Count));
		}
		else if (Menu.selectedIndex >= Menu.Items.Count) {
			Menu.selectedIndex = Menu.Items.Count - 1;
			Menu.SetLastVisibleIndex(Menu.Items.Count);
			Menu.SetFirstVisibleIndex(Math.Max(0, (Menu.Items.Count) - Menu.VisibleCount));
		}
		return false;
	}

	internal virtual void ApplyItemFonts() {
		foreach (MenuItem menuItem in Menu.Items) {
			// UseAltFont switches every item to the menu font loaded as HighlightFont.
			menuItem.Font = UseAltFont ? HighlightFont : Font;
		}
	}
}
