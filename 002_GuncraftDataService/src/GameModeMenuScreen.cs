/*
 * Lets the host edit lobby match settings on a detached copy of the live session settings, then
 * commit and broadcast them. The constructor copies GameState.Session into a GameSettings2, picks
 * which modes are offered, and builds a mode dropdown. BuildMenu builds a set of controls that
 * depends on the current mode. Every mode change goes through RefreshMenu, which ends text edits
 * and rebuilds the list from the copy. The confirm item reads the controls back into the copy,
 * applies the mode's map, assigns the copy to GameState.Session and sends it over the network.
 * Update and HandleInput block menu input while the dropdown is expanded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class GameModeMenuScreen : MenuScreen3 {
	internal GameModeMenuScreen(GameLobbyScreen lobby) : base(string.Empty) {
		itemList = Menu;
		itemList.ShowItemFrames = false;
		ItemSpacing = 0;

		lobbyScreen = lobby;
		// The copy is made field by field, so edits made on this screen do not reach
		// GameState.Session until the confirm handler assigns it.
		var copy = new GameSettings2();

		copy.Mode = GameState.Session.Mode;
		copy.DestructionEnabled = GameState.Session.DestructionEnabled;
		copy.IsHideMode = GameState.Session.IsHideMode;

		copy.MaxPlayers = GameState.Session.MaxPlayers;
		copy.PrepTimeMinutes = GameState.Session.PrepTimeMinutes;
		copy.RandomizedTeams = GameState.Session.RandomizedTeams;
		copy.IsTimed = GameState.Session.IsTimed;
		copy.IsRanked = GameState.Session.IsRanked;
		copy.AllowReload = GameState.Session.AllowReload;
		copy.AllowCrouch = GameState.Session.AllowCrouch;
		copy.AllowShoot = GameState.Session.AllowShoot;
		copy.AllowMelee = GameState.Session.AllowMelee;
		copy.AllowJump = GameState.Session.AllowJump;
		copy.ShowNames = GameState.Session.ShowNames;
		copy.AllowSprint = GameState.Session.AllowSprint;
		copy.BlockStrengthModifier = GameState.Session.BlockStrengthModifier;
		copy.Tier = GameState.Session.Tier;
		copy.IsFinished = GameState.Session.IsFinished;
		copy.Score = GameState.Session.Score;
		copy.ElapsedTicks = GameState.Session.ElapsedTicks;
		copy.Seed = GameState.Session.Seed;
		copy.GravityScale = GameState.Session.GravityScale;
		copy.InvincibilityTime = GameState.Session.InvincibilityTime;
		copy.FriendlyFire = GameState.Session.FriendlyFire;
		copy.StartingLives = GameState.Session.StartingLives;
		copy.SpeedScale = GameState.Session.SpeedScale;
		copy.ShowHealth = GameState.Session.ShowHealth;
		copy.SecondaryRank = GameState.Session.SecondaryRank;
		copy.HasSeed = GameState.Session.HasSeed;
		copy.Rank = GameState.Session.Rank;
		copy.IsPaused = GameState.Session.IsPaused;

		settings = copy;
		// Only the current mode's entries in the per-mode TimeLimits and ScoreLimits arrays are
		// copied; other modes keep what a new GameSettings2 starts with. ClassOverrides gets its
		// own list, so adding or removing entries leaves the session's list alone.
		settings.TimeLimits[(Byte)settings.Mode] = GameState.Session.TimeLimits[(Byte)settings.Mode];
		settings.ScoreLimits[(Byte)settings.Mode] = GameState.Session.ScoreLimits[(Byte)settings.Mode];
		settings.ClassOverrides = new List<ClassLoadout>(GameState.Session.ClassOverrides);

		// Onslaught is offered only to preorder owners; other players get eight modes instead of
		// nine, so a given index into modes names different modes in the two lists.
		if (GameSession.IsPreorderOwner) {
			modes = new GameMode[] {
				GameMode.DeathMatch,
				GameMode.TeamDeathMatch,
				GameMode.CaptureTheFlag,
				GameMode.LavaSurvival,
				GameMode.SiegeMode,
				GameMode.Onslaught,
				GameMode.Spleef,
				GameMode.MeteorSurvival,
				GameMode.FreeBuild,
			};
		} else {
			modes = new GameMode[] {
				GameMode.DeathMatch,
				GameMode.TeamDeathMatch,
				GameMode.CaptureTheFlag,
				GameMode.LavaSurvival,
				GameMode.SiegeMode,
				GameMode.Spleef,
				GameMode.MeteorSurvival,
				GameMode.FreeBuild,
			};
		}

		// Labels are looked up by each mode's byte value. modeIndex records where the current mode
		// sits; if that mode is not in the list, it keeps its default of 0.
		var items = new String[modes.Length];
		for (int i = 0; i < items.Length; i++) {
			items[i] = CategoryLabels.GameModeNames[(Byte)modes[i]];
			if (modes[i] == settings.Mode)
				modeIndex = i;
		}

		// The dropdown starts at the origin; LoadContent moves it once the font can be measured.
		modeDropdown = new DropdownMenu(items, CategoryLabels.GameModeNames[(Byte)settings.Mode], new Rectangle(0, 0, 250, 32), true);

		RefreshMenu();
		SetTransitionOnTime(TimeSpan.Zero);
		SetTransitionOffTime(TimeSpan.Zero);
	}


	internal override void LoadContent() {
		base.LoadContent();
		UseAltFont = true;

		// lineHeight drives the vertical layout: the list starts two lines below the panel top,
		// the title is drawn one line down and the header texture at 1.5 lines.
		lineHeight = Font.MeasureString(ResourceStrings.ResolveString(474080641)).Y;
		itemList.ListPosition = new Vector2(panelBounds.X + 12, panelBounds.Y + lineHeight * 2f);

		ApplyItemFonts();

		// Places the dropdown on the first row, offset to the right by 1.2 times the width of the
		// mode label, so it sits beside the mode item.
		modeDropdown.SetPosition(new Vector2(Menu.ListPosition.X + Font.MeasureString(GameContext.WithSuffix(ResourceStrings2.cdc()))
			.X*1.2f, Menu.ListPosition.Y));

		frameTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474050196));
		headerTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474050229));
	}

	/// <summary>
	/// Text edits are ended first because BuildMenu throws the old fields away.
	/// </summary>
	internal void RefreshMenu() {
		DisposeTextEntries();
		BuildMenu();
	}

	/// <summary>
	/// Each control field is nulled first because the confirm handler tests them for null to tell
	/// whether the current mode showed that control.
	/// </summary>
	internal void BuildMenu() {
		optionToggle = null;
		teamToggle = null;
		scoreLimitField = null;
		maxPlayersField = null;
		roundCountField = null;
		timeLimitField = null;
		limitToggle = null;
		extraToggle = null;
		itemList.Items.Clear();
		itemList.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.cdc()), HighlightFont))
			.AddSelected((sender, e) => {
				// Selecting the mode row cycles forward and wraps. For example, with the nine-mode
				// list and DeathMatch at index 0, one press gives TeamDeathMatch.
				modeIndex = (modeIndex + 1) % modes.Length;
				settings.Mode = modes[modeIndex];
				// Cycling never stops on Onslaught: it steps one further and opens a message box,
				// and only its trigger, OnQuickStartClicked, switches to Onslaught. For example,
				// from SiegeMode (4), index 5 is skipped and the mode lands on Spleef (6).
				if (settings.Mode == GameMode.Onslaught)
				{
					modeIndex = (modeIndex + 1) % modes.Length;
					settings.Mode = modes[modeIndex];

					var msgBox = new EventBridge(ResourceStrings.ResolveString(474050136),
						ResourceStrings.ResolveString(474050063),
						ResourceStrings.ResolveString(474050064));
					msgBox.AddTriggered(OnQuickStartClicked);
					GameContext.GetGame().GetScreenManager().AddScreen(msgBox, null);
				}

				// Mode rules are applied before the rebuild so the new controls show the adjusted
				// values.
				settings.ApplyModeRules();

				RefreshMenu();

				// Moving to any mode other than FreeBuild clears both HasPendingRespawn and
				// IsChatOpen on GameContext.Session.
				if (settings.Mode != GameMode.FreeBuild) {
					GameContext.Session.HasPendingRespawn = GameContext.Session.IsChatOpen = false;
				}
			});

		// Keeps the dropdown text matching the mode after each rebuild.
		modeDropdown.SelectedValue = CategoryLabels.GameModeNames[(Byte)settings.Mode];

		itemList.AddItem(new SeparatorItem(HighlightFont));

		// Player count entry is capped at 4 for Onslaught and 16 otherwise.
		maxPlayersField = (TextInputField)itemList.AddItem(new TextInputField(ResourceStrings2.cpl() + ResourceStrings.ResolveString(474071618), settings.MaxPlayers.ToString(), HighlightFont)
			{
				NumericOnly = true,
				MaxNumber = settings.Mode == GameMode.Onslaught ? 4 : 16,
				CaretOffsetY = 0
			});
		maxPlayersField.CaretOffsetY = 4;
		maxPlayersField.VerticalOffset = -10;

		// Race, Onslaught and FreeBuild get neither the timed toggle nor this limit field.
		// LavaSurvival, Spleef and MeteorSurvival get the field but not the toggle.
		if (settings.Mode != GameMode.Race && settings.Mode != GameMode.Onslaught && settings.Mode != GameMode.FreeBuild) {
			if (settings.Mode != GameMode.LavaSurvival && settings.Mode != GameMode.Spleef && settings.Mode != GameMode.MeteorSurvival) {
				// The toggle's value is its ShowIcon state. Selecting it flips that state, and the
				// confirm handler reads it back into IsTimed.
				limitToggle = (IconLabel)itemList.AddItem(new IconLabel(GameContext.WithSuffix(ResourceStrings2.czm()), settings.IsTimed, HighlightFont) {
					BaselineOffset = 0x12,
					IconSize = 0x08,
				});
				limitToggle.AddSelected((sender, e) => {
					limitToggle.ShowIcon = !limitToggle.ShowIcon;
				});
			}

			// This field reads and writes the mode's TimeLimits entry. Spleef uses another label
			// and caps entry at 5; other modes cap it at 9999.
			string scoreLabel = settings.Mode == GameMode.Spleef ? ResourceStrings2.cun() : ResourceStrings2.ckd();

			scoreLimitField = (TextInputField)itemList.AddItem(new TextInputField(scoreLabel + ResourceStrings.ResolveString(474071618), settings.TimeLimits[(Byte)settings.Mode].ToString(), HighlightFont)
				{
					NumericOnly = true,
					MaxNumber = settings.Mode == GameMode.Spleef ? 5 : 9999,
					CaretOffsetY = 0
				});
			scoreLimitField.CaretOffsetY = 4;
			scoreLimitField.VerticalOffset = -10;
		}

		// This field is left out for these six modes. It reads and writes the mode's ScoreLimits
		// entry, capped at 9999.
		if (settings.Mode != GameMode.LavaSurvival && settings.Mode != GameMode.Onslaught && settings.Mode != GameMode.SiegeMode &&
		    settings.Mode != GameMode.FreeBuild && settings.Mode != GameMode.HideAndACeek &&
		    settings.Mode != GameMode.MeteorSurvival) {
			timeLimitField = (TextInputField)itemList.AddItem(new TextInputField(ResourceStrings2.cuw() + ResourceStrings.ResolveString(474071618), settings.ScoreLimits[(Byte)settings.Mode].ToString(), HighlightFont)
				{
					NumericOnly = true,
					MaxNumber = 9999,
					CaretOffsetY = 0
				});
			timeLimitField.CaretOffsetY = 4;
			timeLimitField.VerticalOffset = -10;
		}

		// The map is looked up by ServerIndex. The field for PrepTimeMinutes (0–5) always appears
		// for Onslaught and HideAndACeek. For CaptureTheFlag or SiegeMode it appears only when
		// that map exists and allows a prep phase.
		MapInfo map = GameState2.ModPackages.Find(GameContext.Session.ServerIndex);
		if (settings.Mode == GameMode.Onslaught || settings.Mode == GameMode.HideAndACeek ||
		    map != null && map.AllowsPrepPhase && (settings.Mode == GameMode.CaptureTheFlag || settings.Mode == GameMode.SiegeMode)) {
			roundCountField = (TextInputField)itemList.AddItem(new TextInputField(ResourceStrings2.cqi() + ResourceStrings.ResolveString(474071618), settings.PrepTimeMinutes.ToString(), HighlightFont)
				{
					NumericOnly = true,
					MaxNumber = 5,
					CaretOffsetY = 0
				});
			roundCountField.CaretOffsetY = 4;
			roundCountField.VerticalOffset = -10;
			if (settings.Mode == GameMode.HideAndACeek)
				roundCountField.DefaultValue = 1;
		}

		// The RandomizedTeams toggle appears only when IsEnabledForMode returns true.
		if (settings.IsEnabledForMode()) {
			extraToggle = (IconLabel) itemList.AddItem(new IconLabel(ResourceStrings2.crv(), settings.RandomizedTeams, HighlightFont) {
				BaselineOffset = 0x12,
				IconSize = 0x08,
			});
			extraToggle.AddSelected((sender, e) => {
				extraToggle.ShowIcon = !extraToggle.ShowIcon;
			});
		}

		// HideAndACeek gets neither of the next two toggles. Race shows another label for the same
		// IsHideMode value. MeteorSurvival gets the IsHideMode toggle but not the
		// DestructionEnabled one.
		if (settings.Mode != GameMode.HideAndACeek) {
			teamToggle = (IconLabel) itemList.AddItem(new IconLabel(settings.Mode == GameMode.Race
				        ? GameContext.WithSuffix(ResourceStrings2.cpu())
				        : GameContext.WithSuffix(ResourceStrings2.cfs()),
					settings.IsHideMode, HighlightFont) {
						BaselineOffset = 0x12,
						IconSize = 0x08,
				});
			teamToggle.AddSelected(OnTeamToggled);
			if (settings.Mode != GameMode.MeteorSurvival) {
				optionToggle = (IconLabel) itemList.AddItem(new IconLabel(GameContext.WithSuffix(ResourceStrings2.bxd()), settings.DestructionEnabled, HighlightFont) {
					BaselineOffset = 0x12,
					IconSize = 0x08,
				});
				optionToggle.AddSelected((sender, e) => {
					optionToggle.ShowIcon = !optionToggle.ShowIcon;
				});
			}
		}

		// This item reapplies the mode rules and rebuilds. Typed text and toggle flips not yet
		// confirmed are lost, because the controls are recreated from settings.
		itemList.AddItem(new MenuItem(ResourceStrings2.ctx(), HighlightFont)).AddSelected((sender, e) => {
			if (Menu == itemList)
				settings.ApplyModeRules();

			RefreshMenu();
		});

		// The confirm item copies each shown control into settings, binds the mode's map,
		// publishes settings as the live session, broadcasts it and leaves. Controls that were not
		// shown leave their settings unchanged, except IsTimed.
		itemList.AddItem(new MenuItem(ResourceStrings2.ResourceText040(), HighlightFont)).AddSelected((sender, e) => {
			if (!TextUtility.IsBlank(maxPlayersField.Text)) {
				// The typed count is clamped between the number of living players and the field's
				// cap. With 3 living players and a cap of 16, "2" becomes 3 and "20" becomes 16; a
				// result of 0 is ignored.
				int maxPlayers = Math.Min(Math.Max(int.Parse(maxPlayersField.Text, CultureInfo.InvariantCulture), GameContext.Session.CountLivingPlayers()), maxPlayersField.MaxNumber);
				if (maxPlayers > 0)
					settings.MaxPlayers = maxPlayers;
			}

			// IsTimed is always assigned. It comes from the toggle when shown, is forced true for
			// the three modes that hide the toggle, and is false otherwise.
			if (limitToggle != null)
				settings.IsTimed = limitToggle.ShowIcon;
			else if (settings.Mode == GameMode.LavaSurvival || settings.Mode == GameMode.Spleef || settings.Mode == GameMode.MeteorSurvival)
				settings.IsTimed = true;
			else
				settings.IsTimed = false;

			// Entries of zero or less are ignored and the previous value is kept; the next two
			// fields follow the same rule.
			if (scoreLimitField != null && !TextUtility.IsBlank(scoreLimitField.Text)) {
				int scoreLimit = int.Parse(scoreLimitField.Text, CultureInfo.InvariantCulture);
				if (scoreLimit > 0)
					settings.TimeLimits[(Byte)settings.Mode] = scoreLimit;
			}

			if (timeLimitField != null && !TextUtility.IsBlank(timeLimitField.Text)) {
				int timeLimit = int.Parse(timeLimitField.Text, CultureInfo.InvariantCulture);
				if (timeLimit > 0)
					settings.ScoreLimits[(Byte)settings.Mode] = timeLimit;
			}

			if (roundCountField != null && !TextUtility.IsBlank(roundCountField.Text)) {
				int roundCount = int.Parse(roundCountField.Text, CultureInfo.InvariantCulture);
				if (roundCount > 0)
					settings.PrepTimeMinutes = roundCount;
			}

			if (extraToggle != null)
				settings.RandomizedTeams = extraToggle.ShowIcon;

			if (teamToggle != null)
				settings.IsHideMode = teamToggle.ShowIcon;

			if (optionToggle != null)
				settings.DestructionEnabled = optionToggle.ShowIcon;

			ApplyMode();

			// The assignment must come before SendSettings, which is static and reads
			// GameState.Session rather than this screen's copy.
			GameState.Session = settings;
			SendSettings();
			HandleBack(PlayerIndex.One);
		});

		itemList.AddItem(new MenuItem(ResourceStrings2.bsj(), HighlightFont)).AddSelected(OnBackRequested);
	}

	/// <summary>
	/// Menu input is allowed only when the dropdown is collapsed both before and after its own
	/// update, so the click that opens or closes it does not fall through to the items underneath.
	/// </summary>
	internal override void Update(GameTime gt, Boolean g, Boolean u) {
		inputEnabled = true;

		inputEnabled = modeDropdown.IsCollapsed();
		modeDropdown.Update();
		inputEnabled = inputEnabled && modeDropdown.IsCollapsed();

		// A non-null index means an entry was picked. It indexes modes directly because the
		// dropdown labels were built from the same array.
		var clickedIndex = modeDropdown.GetClickedIndex();

		if (clickedIndex != null) {
			var clickedMode = modes[(Int32)clickedIndex];

			// As with cycling, picking Onslaught does not change the mode here; the message box
			// trigger does. Any other pick applies that mode's rules and moves modeIndex to it.
			if (clickedMode == GameMode.Onslaught) {
				var msgBox = new EventBridge(ResourceStrings.ResolveString(474050136),
					ResourceStrings.ResolveString(474050063),
					ResourceStrings.ResolveString(474050064));
				msgBox.AddTriggered(OnQuickStartClicked);
				GameContext.GetGame().GetScreenManager().AddScreen(msgBox, null);
			} else {
				settings.Mode = modes[(Int32)clickedIndex];
				settings.ApplyModeRules();
				modeIndex = (Int32)clickedIndex;
			}

			RefreshMenu();
		}

		if (inputEnabled)
			base.Update(gt, g, u);
	}

	/// <summary>
	/// Draws the panel fill, frame, title and header in one batch, then the base menu. The dropdown
	/// gets its own batch afterwards so an expanded list covers the items.
	/// </summary>
	internal override void Draw3(GameTime gt) {
		GetScreenManager().GetSpriteBatch().Begin();

		SpriteHelper.FillRect(GetScreenManager().GetSpriteBatch(), panelBounds, Color.Black);
		SpriteHelper.DrawNineSlice(GetScreenManager().GetSpriteBatch(), frameTexture, panelBounds, 6, 6, Color.White, new Rectangle(0, 0, frameTexture.Width, frameTexture.Height));
		SpriteHelper.DrawCenteredString(GetScreenManager().GetSpriteBatch(), Font, ResourceStrings2.cdg(), new Vector2(panelBounds.Center.X, panelBounds.Top + lineHeight),
			Color.White, null);
		GetScreenManager().GetSpriteBatch().Draw(headerTexture, new Vector2(panelBounds.Center.X - headerTexture.Width/2, panelBounds.Top + 1.5f*lineHeight), Color.White);
		GetScreenManager().GetSpriteBatch().End();

		base.Draw3(gt);
		if (Menu == itemList) {
			GetScreenManager().GetSpriteBatch().Begin();

			modeDropdown.Draw(GetScreenManager().GetSpriteBatch(), HighlightFont, Color.ForestGreen, Color.Black, Color.White);

			GetScreenManager().GetSpriteBatch().End();
		}
	}

	internal void OnTeamToggled(Object sender, ClickEventArgs e) {
		teamToggle.ShowIcon = !teamToggle.ShowIcon;
	}

	/// <summary>
	/// Runs when the Onslaught message box triggers. It caps the player count at 4 (10 becomes 4, 3
	/// stays 3), mirrors it into the field and its cap, then switches to Onslaught and reapplies
	/// the rules.
	/// </summary>
	internal void OnQuickStartClicked(Object sender, ClickEventArgs e) {
		settings.MaxPlayers = Math.Min(settings.MaxPlayers, 4);
		maxPlayersField.Text = settings.MaxPlayers.ToString();
		maxPlayersField.MaxNumber = 4;
		settings.Mode = GameMode.Onslaught;
		settings.ApplyModeRules();
		RefreshMenu();
	}

	/// <summary>
	/// Resolves a spawn hash for the mode and stores it as ServerIndex. LocalPlayerName becomes the
	/// matching package's name, or empty when none is found. It then sends a status update and asks
	/// the lobby to refit its name button.
	/// </summary>
	internal void ApplyMode() {
		UInt32 spawnHash = GameSession.ResolveSpawnHash(settings.Mode);
		GameContext.Session.ServerIndex = spawnHash;
		GameContext.Session.LocalPlayerName = GameState2.ModPackages.Find(spawnHash) != null ? GameState2.ModPackages.Find(spawnHash).Name : String.Empty;
		GameContext.Session.SendStatusUpdate();

		lobbyScreen.RefitNameButton();
	}

	/// <summary>
	/// Serializes the live session under type byte 6 and sends it reliably sequenced on channel 29.
	/// The write order is the wire format, and per-mode arrays contribute only the current mode's
	/// entry.
	/// </summary>
	internal static void SendSettings() {
		NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();

		message.Write((Byte)6);

		message.Write(GameContext.Session.GetLocalTeamId());

		message.Write((Byte)GameState.Session.Mode);

		message.Write(GameState.Session.MaxPlayers);
		// FreeBuild forces IsTimed false here, and IsHideMode true further down, on the live
		// session itself, so the stored and sent values agree.
		if (GameState.Session.Mode == GameMode.FreeBuild)
			GameState.Session.IsTimed = false;
		message.Write(GameState.Session.IsTimed);

		message.Write(GameState.Session.TimeLimits[(Byte)GameState.Session.Mode]);

		message.Write(GameState.Session.ScoreLimits[(Byte)GameState.Session.Mode]);

		message.Write(GameState.Session.PrepTimeMinutes);

		message.Write(GameState.Session.IsHidden[(Byte)GameState.Session.Mode]);

		message.Write(GameState.Session.RandomizedTeams);

		message.Write(GameState.Session.TeamModes[(Byte)GameState.Session.Mode]);

		message.Write(GameState.Session.IsLimited[(Byte)GameState.Session.Mode]);

		message.Write(GameState.Session.RespawnDelays[(Byte)GameState.Session.Mode]);

		if (GameState.Session.Mode == GameMode.FreeBuild)
			GameState.Session.IsHideMode = true;

		message.Write(GameState.Session.IsHideMode);

		message.Write(GameState.Session.DestructionEnabled);

		message.Write(GameState.Session.IsRanked);

		message.Write(GameState.Session.AllowReload);

		message.Write(GameState.Session.AllowCrouch);
		message.Write(GameState.Session.AllowShoot);
		message.Write(GameState.Session.AllowMelee);
		message.Write(GameState.Session.AllowJump);
		message.Write(GameState.Session.ShowNames);
		message.Write(GameState.Session.AllowSprint);
		message.Write(GameState.Session.BlockStrengthModifier);
		message.Write(GameState.Session.GravityScale);
		message.Write(GameState.Session.InvincibilityTime);
		message.Write(GameState.Session.FriendlyFire);
		message.Write(GameState.Session.StartingLives);
		message.Write(GameState.Session.SpeedScale);
		message.Write(GameState.Session.ShowHealth);

		// The next three pairs each write a flag and then branch on it: the wider value follows
		// when the flag is true, a single byte when it is false. A reader must test each flag to
		// know which follows.
		message.Write(GameState.Session.IsPaused);
		if (GameState.Session.IsPaused)
			message.Write(GameState.Session.Seed);
		else
			message.Write((Byte)GameState.Session.Rank);

		message.Write(GameState.Session.HasSeed);
		if (GameState.Session.HasSeed)
			message.Write(GameState.Session.ElapsedTicks);
		else
			message.Write((Byte)GameState.Session.SecondaryRank);

		message.Write(GameState.Session.IsFinished);
		if (GameState.Session.IsFinished)
			message.Write(GameState.Session.Score);
		else
			message.Write((Byte)GameState.Session.Tier);

		GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableSequenced, 29);
	}

	/// <summary>
	/// Applies the same dropdown gating as Update.
	/// </summary>
	internal override void HandleInput(InputSnapshot input) {
		if (inputEnabled) {
			base.HandleInput(input);
		}
	}

	/// <summary>
	/// Every item uses HighlightFont when UseAltFont is set, else Font.
	/// </summary>
	internal override void ApplyItemFonts() {
		foreach (var item in itemList.Items) {
			item.Font = UseAltFont ? HighlightFont : Font;
		}
	}

	/// <summary>
	/// Resetting focus also ends any text edit in progress.
	/// </summary>
	internal override void ResetFocus() {
		base.ResetFocus();
		DisposeTextEntries();
	}

	/// <summary>
	/// Only TextInputField items are affected; other item types are skipped.
	/// </summary>
	internal void DisposeTextEntries() {
		foreach (var item in itemList.Items) {
			var field = item as TextInputField;
			if (field != null)
				field.EndEdit();
		}
	}

	/// <summary>
	/// Left empty so this screen draws no connectors.
	/// </summary>
	internal override void DrawConnectors(SpriteBatch spriteBatch) {
	}


	Texture2D frameTexture, headerTexture;

	Single lineHeight;

	/// <summary>
	/// The panel is a fixed 560 by 470 pixel rectangle at (360, 1); all layout and drawing is
	/// relative to it.
	/// </summary>
	Rectangle panelBounds = new Rectangle(360, 1, 560, 470);
	Boolean inputEnabled = true;

	TextInputField maxPlayersField;
	TextInputField scoreLimitField;
	TextInputField timeLimitField;
	TextInputField roundCountField;
	IconLabel limitToggle;
	IconLabel teamToggle;
	IconLabel optionToggle;
	IconLabel extraToggle;
	/// <summary>
	/// settings is the working copy that every control reads from and writes to; modes and
	/// modeIndex drive cycling and dropdown picks.
	/// </summary>
	readonly GameSettings2 settings;
	readonly GameMode[] modes;
	readonly DropdownMenu modeDropdown;
	Int32 modeIndex;
	readonly GameLobbyScreen lobbyScreen;
	ItemList itemList;
}
