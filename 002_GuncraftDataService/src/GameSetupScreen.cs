/*
 * A popup menu opened from a lobby screen. It has two numeric fields capped at 25, two icon
 * toggles, an apply item and a back item. Applying reads the fields and toggles into the session,
 * sends a status update, refits the lobby's name button and closes the popup. It draws as a black
 * panel with a lime border, centred on a 1280×720 layout.
 */
using System.Collections.Concurrent;
using WeldaVo.Guncraft;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Substrate;
using Substrate.Core;

internal sealed class GameSetupScreen : MenuScreen3
{
	TextInputField firstValueField;

	TextInputField secondValueField;

	IconLabel firstOption;

	IconLabel secondOption;

	GameLobbyScreen lobby;

	internal GameSetupScreen(GameLobbyScreen lobbyScreen
	) : base(ResourceStrings2.cka()) {
		this.ItemSpacing = 0;
		this.Menu.ShowItemFrames = false;

		this.lobby = lobbyScreen;
		// This screen is shown as a popup over the lobby.
		SetPopup(true);
		(this.firstValueField = (TextInputField)(this.Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.ddg()), ResourceStrings.ResolveString(474050293), this.Font) {
			NumericOnly = true,
			MaxNumber = 25,
			DefaultValue = 1,
			VerticalOffset = -10,
			CaretOffsetY = 4,
		}))).AddSelected(OnApplySettings);
		(this.secondValueField = (TextInputField)(this.Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.ddm()), ResourceStrings.ResolveString(474050293), this.Font) {
			NumericOnly = true,
			MaxNumber = 25,
			DefaultValue = 1,
			VerticalOffset = -10,
			CaretOffsetY = 4,
		}))).AddSelected(OnApplySettings);

		(this.firstOption = (IconLabel)(this.Menu.AddItem(new IconLabel(ResourceStrings2.cyw(), false, this.Font) {
			BaselineOffset = 18,
			IconSize = 8
		}))).AddSelected(OnFirstToggled);

		(this.secondOption = (IconLabel)(this.Menu.AddItem(new IconLabel(ResourceStrings2.cqa(), false, this.Font) {
			BaselineOffset = 18,
			IconSize = 8
		}))).AddSelected(OnSecondToggled);

		this.Menu.AddItem(new MenuItem(ResourceStrings2.bve(), this.Font)).AddSelected(OnApplySettings);
		this.Menu.AddItem(new MenuItem(ResourceStrings2.bsj(), this.Font)).AddSelected(OnBackRequested);

		// Starts editing the first field, so typing goes there at once.
		this.firstValueField.BeginEdit();
	}

	internal override void LoadContent() {
		UseAltFont = true;

		base.LoadContent();

		// Centres the menu in 1280×720. For example, a widest item of 400 gives X = (1280 − 400) /
		// 2 = 440. This is measured after base.LoadContent, which runs with UseAltFont already
		// set.
		this.Menu.ListPosition.X = (1280 - this.Menu.GetMaxItemExtent()) / 2;
		this.Menu.ListPosition.Y = (720 - this.Menu.GetTotalExtent()) / 2;
	}

	internal void OnApplySettings(object sender, ClickEventArgs e) {
		uint value;
		// Empty or non-numeric text, including a minus sign, fails to parse and leaves that
		// session value unchanged. A value of 30 is clamped to 25.
		if (uint.TryParse(firstValueField.Text, out value)) {
			if (value > 25U) {
				value = 25U;
			}

			GameContext.Session.MaxPlayers = value;
		}
		if (uint.TryParse(secondValueField.Text, out value)) {
			if (value > 25U) {
				value = 25U;
			}

			GameContext.Session.MaxTeamSize = value;
		}

		// Each toggle's ShowIcon holds its on or off state.
		GameContext.Session.IsRespawning = firstOption.ShowIcon;

		// These fields are set to the same fixed values on every apply, whatever the user chose.
		GameContext.Session.IsDead = true;

		GameContext.Session.ServerIndex = 0;

		GameContext.Session.HasPendingRespawn = secondOption.ShowIcon;

		GameContext.Session.Loadout = ColorChoice.None;

		// Sent only after all the session fields above have been set.
		GameContext.Session.SendStatusUpdate();

		lobby.RefitNameButton();
		HandleBack(PlayerIndex.One);
	}

	internal void OnFirstToggled(object sender, ClickEventArgs e) {
		firstOption.ShowIcon = !firstOption.ShowIcon;
	}

	internal override void Draw3(GameTime gameTime) {
		SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();

		spriteBatch.Begin();

		// The panel adds 10 pixels of padding on each side and assumes every item has Items[0]'s
		// height. For example, six items of 30 pixels give a height of 6 × 30 + 20 = 200.
		Rectangle bounds = new Rectangle((int)this.Menu.ListPosition.X - 10, (int)this.Menu.ListPosition.Y - 10 + (int)ScrollOffset, (int)this.Menu.GetMaxItemExtent() + 20, this.Menu.Items.Count * this.Menu.Items[0].GetHeight() + 20);
		SpriteHelper.FillRect(spriteBatch, bounds, Color.Black);
		// The border is drawn 4 pixels outside the panel on every side.
		SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(bounds.X - 4, bounds.Y - 4, bounds.Width + 8, bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
		SpriteHelper.DrawTiledRect(spriteBatch, bounds);

		spriteBatch.End();

		base.Draw3(gameTime);
	}

	protected internal override void DrawTitle(SpriteBatch spriteBatch) {
		if (string.IsNullOrEmpty(Text)) {
			return;
		}

		Vector2 size = this.Font.MeasureString(Text);
		// Places the title one line above the list, centred horizontally and shifted by
		// ScrollOffset together with the menu.
		Rectangle bounds = new Rectangle(((1280 - (int)size.X) / 2) - 5, (int)(this.Menu.ListPosition.Y - Font.LineSpacing + ScrollOffset), (int)size.X + 10, Font.LineSpacing);
		SpriteHelper.FillRect(spriteBatch, bounds, Color.Black);
		SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(bounds.X - 4, bounds.Y - 4, bounds.Width + 8, bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
		SpriteHelper.DrawCenteredString(spriteBatch, Font, Text, new Vector2(bounds.Center.X, bounds.Center.Y), Color.White, null);
	}

	internal void OnSecondToggled(object sender, ClickEventArgs e) {
		secondOption.ShowIcon = !secondOption.ShowIcon;
	}

	/// <summary>
	/// Draws nothing.
	/// </summary>
	internal override void DrawConnectors(SpriteBatch spriteBatch) {
	}
}
