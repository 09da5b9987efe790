/// <summary>
/// A popup screen gathers a color choice, two numeric limits and a seed, then writes them into the
/// session and world state before closing itself. The constructor builds the menu items and a
/// separate dropdown. LoadContent centers the list on a 1280x720 layout and sets the dropdown
/// beside the color label. Update feeds input to the dropdown first and lets the base menu update
/// only while the dropdown is collapsed. The color item cycles the choice, a dropdown click sets it
/// directly, and the start item applies every field and then goes back.
/// </summary>
internal sealed class SettingsMenu : MenuScreen3
{
	private DropdownMenu colorDropdown;

	private TextInputField firstLimitField;

	private TextInputField secondLimitField;

	private TextInputField seedField;

	private GameLobbyScreen lobbyScreen;

	private ColorChoice[] colorChoices;

	private ColorChoice selectedColor;

	internal SettingsMenu(GameLobbyScreen lobbyScreen) : base(string.Empty)
	{
		ItemSpacing = 0;
		Menu.ShowItemFrames = false;
		this.lobbyScreen = lobbyScreen;
		SetPopup(true);
		// Choices hold enum values 1 to 7, skipping 0, so dropdown index i maps to value i+1 and
		// to the label at CategoryLabels.Names[i+1].
		colorChoices = new ColorChoice[7];
		string[] colorNames = new string[colorChoices.Length];
		for (int i = 0; i < colorChoices.Length; i++)
		{
			colorChoices[i] = (ColorChoice)(i + 1);
			colorNames[i] = CategoryLabels.Names[i + 1];
		}
		selectedColor = colorChoices[0];
		colorDropdown = new DropdownMenu(colorNames, colorNames[0], new Microsoft.Xna.Framework.Rectangle(0, 0, 250, 32), true);
		Menu.AddItem(new MenuItem(ResourceStrings2.GetColorLabel(), Font)).AddSelected(CycleColor);
		// The field limits input to 25, and StartGame clamps to 25 again when it parses the text.
		firstLimitField = (TextInputField)Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.ddg()), ResourceStrings.ResolveString(474050293), Font) { NumericOnly = true, MaxNumber = 25, DefaultValue = 1 });
		secondLimitField = (TextInputField)Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.ddm()), ResourceStrings.ResolveString(474050293), Font) { NumericOnly = true, MaxNumber = 25, DefaultValue = 1 });
		seedField = (TextInputField)Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.SeedLabel()), string.Empty, Font) { NumericOnly = true });
		Menu.AddItem(new MenuItem(ResourceStrings2.bve(), Font)).AddSelected(StartGame);
		Menu.AddItem(new MenuItem(ResourceStrings2.bsj(), Font)).AddSelected(OnBackRequested);
	}

	internal override void LoadContent()
	{
		UseAltFont = true;
		base.LoadContent();
		// Centers the list horizontally: a widest item of 400 gives X = (1280 - 400) / 2 = 440.
		Menu.ListPosition.X = (1280f - Menu.GetMaxItemExtent()) / 2f;
		Menu.ListPosition.Y = (720 - Menu.GetTotalExtent()) / 2;
		// The dropdown sits on the first row, 25 pixels right of the color label as measured in
		// the highlight font.
		colorDropdown.SetPosition(new Microsoft.Xna.Framework.Vector2(Menu.ListPosition.X + HighlightFont.MeasureString(ResourceStrings2.GetColorLabel()).X + 25f, Menu.ListPosition.Y));
	}

	internal void CycleColor(object sender, ClickEventArgs e)
	{
		selectedColor = (ColorChoice)((int)selectedColor + 1);
		// Wraps 7 back to 1, so the value always stays within the 1 to 7 range the dropdown lists.
		if ((int)selectedColor >= 8)
		{
			selectedColor = (ColorChoice)1;
		}
		// Keeps the dropdown's shown label in step with the cycled value.
		colorDropdown.SelectedValue = CategoryLabels.Names[(int)selectedColor];
	}

	internal void StartGame(object sender, ClickEventArgs e)
	{
		GameContext.Session.Loadout = selectedColor;
		uint parsed;
		// Empty or non-numeric text leaves MaxPlayers as it was, and "30" is stored as 25.
		if (uint.TryParse(firstLimitField.Text, out parsed))
		{
			if (parsed > 25u)
			{
				parsed = 25u;
			}
			GameContext.Session.MaxPlayers = parsed;
		}
		if (uint.TryParse(secondLimitField.Text, out parsed))
		{
			if (parsed > 25u)
			{
				parsed = 25u;
			}
			GameContext.Session.MaxTeamSize = parsed;
		}
		int seed;
		// An empty seed field keeps the current WorldManager.Seed.
		if (int.TryParse(seedField.Text, out seed))
		{
			WorldManager.Seed = seed;
		}
		// These flags are set before SendStatusUpdate, so that call sees the new values.
		GameContext.Session.IsDead = false;
		GameContext.Session.ServerIndex = 0u;
		GameState.Session.IsRanked = false;
		GameContext.Session.IsPaused = false;
		GameContext.Session.SendStatusUpdate();
		lobbyScreen.RefitNameButton();
		// Closes this popup once the settings are applied.
		HandleBack(Microsoft.Xna.Framework.PlayerIndex.One);
	}

	internal override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		colorDropdown.Update();
		// X stays fixed from LoadContent, while Y follows ScrollOffset every frame so the dropdown
		// scrolls with the list.
		colorDropdown.SetPosition(new Microsoft.Xna.Framework.Vector2(colorDropdown.GetPosition().X, Menu.ListPosition.Y + ScrollOffset));
		System.Nullable<int> clickedIndex = colorDropdown.GetClickedIndex();
		if (clickedIndex.HasValue)
		{
			selectedColor = colorChoices[clickedIndex.Value];
		}
		// While the dropdown is open, the base menu is not updated, so clicks on the expanded list
		// do not also trigger menu items.
		if (colorDropdown.IsCollapsed())
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
	}

	internal override void Draw3(Microsoft.Xna.Framework.GameTime gameTime)
	{
		Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
		spriteBatch.Begin();
		// The panel pads the list by 10 pixels on each side. Its height is the item count times
		// the first item's height, plus 30, which relies on all items being the same height.
		Microsoft.Xna.Framework.Rectangle panel = new Microsoft.Xna.Framework.Rectangle((int)Menu.ListPosition.X - 10, (int)Menu.ListPosition.Y - 20 + (int)ScrollOffset, (int)Menu.GetMaxItemExtent() + 20, Menu.Items.Count * Menu.Items[0].GetHeight() + 30);
		SpriteHelper.FillRect(spriteBatch, panel, Microsoft.Xna.Framework.Color.Black);
		SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Microsoft.Xna.Framework.Rectangle(panel.X - 4, panel.Y - 4, panel.Width + 8, panel.Height + 8), 4, 4, Microsoft.Xna.Framework.Color.Lime, HudSourceRects.SlotSquareLarge);
		SpriteHelper.DrawTiledRect(spriteBatch, panel);
		spriteBatch.End();
		// The base menu is drawn between the two batches, so the panel lies behind the items and
		// the dropdown draws over them.
		base.Draw3(gameTime);
		spriteBatch.Begin();
		colorDropdown.Draw(spriteBatch, HighlightFont, Microsoft.Xna.Framework.Color.ForestGreen, Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.White);
		spriteBatch.End();
	}

	protected internal override void DrawTitle(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
	{
		// The constructor passes an empty title, so nothing draws here unless Text is later set.
		if (string.IsNullOrEmpty(Text))
		{
			return;
		}
		Microsoft.Xna.Framework.Vector2 size = Font.MeasureString(Text);
		Microsoft.Xna.Framework.Rectangle box = new Microsoft.Xna.Framework.Rectangle((1280 - (int)size.X) / 2 - 5, (int)(Menu.ListPosition.Y - Font.LineSpacing + ScrollOffset - 10f), (int)size.X + 10, Font.LineSpacing);
		SpriteHelper.FillRect(spriteBatch, box, Microsoft.Xna.Framework.Color.Black);
		SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Microsoft.Xna.Framework.Rectangle(box.X - 4, box.Y - 4, box.Width + 8, box.Height + 8), 4, 4, Microsoft.Xna.Framework.Color.Lime, HudSourceRects.SlotSquareLarge);
		SpriteHelper.DrawCenteredString(spriteBatch, Font, Text, new Microsoft.Xna.Framework.Vector2((float)box.Center.X, (float)box.Center.Y), Microsoft.Xna.Framework.Color.White, default(System.Nullable<Microsoft.Xna.Framework.Color>));
	}

	internal override void DrawConnectors(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
	{
	}
}
