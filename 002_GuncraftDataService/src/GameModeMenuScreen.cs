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
		var copy = new GameSettings2();

		copy.hnk = GameState.Session.hnk;
		copy.hmj = GameState.Session.hmj;
		copy.hmi = GameState.Session.hmi;

		copy.hmg = GameState.Session.hmg;
		copy.hmk = GameState.Session.hmk;
		copy.hmf = GameState.Session.hmf;
		copy.hmh = GameState.Session.hmh;
		copy.hml = GameState.Session.hml;
		copy.hmr = GameState.Session.hmr;
		copy.hmo = GameState.Session.hmo;
		copy.hmq = GameState.Session.hmq;
		copy.hms = GameState.Session.hms;
		copy.hmn = GameState.Session.hmn;
		copy.hmy = GameState.Session.hmy;
		copy.hmp = GameState.Session.hmp;
		copy.hmx = GameState.Session.hmx;
		copy.hni = GameState.Session.hni;
		copy.hnh = GameState.Session.hnh;
		copy.hnj = GameState.Session.hnj;
		copy.hng = GameState.Session.hng;
		copy.hnd = GameState.Session.hnd;
		copy.hmm = GameState.Session.hmm;
		copy.hmu = GameState.Session.hmu;
		copy.hmt = GameState.Session.hmt;
		copy.hmw = GameState.Session.hmw;
		copy.hmv = GameState.Session.hmv;
		copy.hmz = GameState.Session.hmz;
		copy.hnf = GameState.Session.hnf;
		copy.hne = GameState.Session.hne;
		copy.hnc = GameState.Session.hnc;
		copy.hnb = GameState.Session.hnb;

		settings = copy;
		settings.hmd[(Byte)settings.hnk] = GameState.Session.hmd[(Byte)settings.hnk];
		settings.hma[(Byte)settings.hnk] = GameState.Session.hma[(Byte)settings.hnk];
		settings.hna = new List<ClassLoadout>(GameState.Session.hna);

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

		var items = new String[modes.Length];
		for (int i = 0; i < items.Length; i++) {
			items[i] = CategoryLabels.fyk[(Byte)modes[i]];
			if (modes[i] == settings.hnk)
				modeIndex = i;
		}

		modeDropdown = new DropdownMenu(items, CategoryLabels.fyk[(Byte)settings.hnk], new Rectangle(0, 0, 250, 32), true);

		RefreshMenu();
		SetTransitionOnTime(TimeSpan.Zero);
		SetTransitionOffTime(TimeSpan.Zero);
	}


	internal override void LoadContent() {
		base.LoadContent();
		UseAltFont = true;

		lineHeight = Font.MeasureString(ResourceStrings.ResolveString(474080641)).Y;
		itemList.ListPosition = new Vector2(panelBounds.X + 12, panelBounds.Y + lineHeight * 2f);

		ApplyItemFonts();

		modeDropdown.SetPosition(new Vector2(Menu.ListPosition.X + Font.MeasureString(GameContext.WithSuffix(ResourceStrings2.cdc()))
			.X*1.2f, Menu.ListPosition.Y));

		frameTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474050196));
		headerTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474050229));
	}

	internal void RefreshMenu() {
		DisposeTextEntries();
		BuildMenu();
	}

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
				modeIndex = (modeIndex + 1) % modes.Length;
				settings.hnk = modes[modeIndex];
				if (settings.hnk == GameMode.Onslaught)
				{
					modeIndex = (modeIndex + 1) % modes.Length;
					settings.hnk = modes[modeIndex];

					var msgBox = new EventBridge(ResourceStrings.ResolveString(474050136),
						ResourceStrings.ResolveString(474050063),
						ResourceStrings.ResolveString(474050064));
					msgBox.AddTriggered(OnQuickStartClicked);
					GameContext.GetGame().GetScreenManager().AddScreen(msgBox, null);
				}

				settings.hnl();

				RefreshMenu();

				if (settings.hnk != GameMode.FreeBuild) {
					GameContext.Session.HasPendingRespawn = GameContext.Session.IsChatOpen = false;
				}
			});

		modeDropdown.SelectedValue = CategoryLabels.fyk[(Byte)settings.hnk];

		itemList.AddItem(new SeparatorItem(HighlightFont));

		maxPlayersField = (TextInputField)itemList.AddItem(new TextInputField(ResourceStrings2.cpl() + ResourceStrings.ResolveString(474071618), settings.hmg.ToString(), HighlightFont)
			{
				NumericOnly = true,
				MaxNumber = settings.hnk == GameMode.Onslaught ? 4 : 16,
				CaretOffsetY = 0
			});
		maxPlayersField.CaretOffsetY = 4;
		maxPlayersField.VerticalOffset = -10;

		if (settings.hnk != GameMode.Race && settings.hnk != GameMode.Onslaught && settings.hnk != GameMode.FreeBuild) {
			if (settings.hnk != GameMode.LavaSurvival && settings.hnk != GameMode.Spleef && settings.hnk != GameMode.MeteorSurvival) {
				limitToggle = (IconLabel)itemList.AddItem(new IconLabel(GameContext.WithSuffix(ResourceStrings2.czm()), settings.hmh, HighlightFont) {
					BaselineOffset = 0x12,
					IconSize = 0x08,
				});
				limitToggle.AddSelected((sender, e) => {
					limitToggle.ShowIcon = !limitToggle.ShowIcon;
				});
			}

			string scoreLabel = settings.hnk == GameMode.Spleef ? ResourceStrings2.cun() : ResourceStrings2.ckd();

			scoreLimitField = (TextInputField)itemList.AddItem(new TextInputField(scoreLabel + ResourceStrings.ResolveString(474071618), settings.hmd[(Byte)settings.hnk].ToString(), HighlightFont)
				{
					NumericOnly = true,
					MaxNumber = settings.hnk == GameMode.Spleef ? 5 : 9999,
					CaretOffsetY = 0
				});
			scoreLimitField.CaretOffsetY = 4;
			scoreLimitField.VerticalOffset = -10;
		}

		if (settings.hnk != GameMode.LavaSurvival && settings.hnk != GameMode.Onslaught && settings.hnk != GameMode.SiegeMode &&
		    settings.hnk != GameMode.FreeBuild && settings.hnk != GameMode.HideAndACeek &&
		    settings.hnk != GameMode.MeteorSurvival) {
			timeLimitField = (TextInputField)itemList.AddItem(new TextInputField(ResourceStrings2.cuw() + ResourceStrings.ResolveString(474071618), settings.hma[(Byte)settings.hnk].ToString(), HighlightFont)
				{
					NumericOnly = true,
					MaxNumber = 9999,
					CaretOffsetY = 0
				});
			timeLimitField.CaretOffsetY = 4;
			timeLimitField.VerticalOffset = -10;
		}

		MapInfo map = GameState2.ModPackages.alp(GameContext.Session.ServerIndex);
		if (settings.hnk == GameMode.Onslaught || settings.hnk == GameMode.HideAndACeek ||
		    map != null && map.AllowsPrepPhase && (settings.hnk == GameMode.CaptureTheFlag || settings.hnk == GameMode.SiegeMode)) {
			roundCountField = (TextInputField)itemList.AddItem(new TextInputField(ResourceStrings2.cqi() + ResourceStrings.ResolveString(474071618), settings.hmk.ToString(), HighlightFont)
				{
					NumericOnly = true,
					MaxNumber = 5,
					CaretOffsetY = 0
				});
			roundCountField.CaretOffsetY = 4;
			roundCountField.VerticalOffset = -10;
			if (settings.hnk == GameMode.HideAndACeek)
				roundCountField.DefaultValue = 1;
		}

		if (settings.hnn()) {
			extraToggle = (IconLabel) itemList.AddItem(new IconLabel(ResourceStrings2.crv(), settings.hmf, HighlightFont) {
				BaselineOffset = 0x12,
				IconSize = 0x08,
			});
			extraToggle.AddSelected((sender, e) => {
				extraToggle.ShowIcon = !extraToggle.ShowIcon;
			});
		}

		if (settings.hnk != GameMode.HideAndACeek) {
			teamToggle = (IconLabel) itemList.AddItem(new IconLabel(settings.hnk == GameMode.Race
				        ? GameContext.WithSuffix(ResourceStrings2.cpu())
				        : GameContext.WithSuffix(ResourceStrings2.cfs()),
					settings.hmi, HighlightFont) {
						BaselineOffset = 0x12,
						IconSize = 0x08,
				});
			teamToggle.AddSelected(OnTeamToggled);
			if (settings.hnk != GameMode.MeteorSurvival) {
				optionToggle = (IconLabel) itemList.AddItem(new IconLabel(GameContext.WithSuffix(ResourceStrings2.bxd()), settings.hmj, HighlightFont) {
					BaselineOffset = 0x12,
					IconSize = 0x08,
				});
				optionToggle.AddSelected((sender, e) => {
					optionToggle.ShowIcon = !optionToggle.ShowIcon;
				});
			}
		}

		itemList.AddItem(new MenuItem(ResourceStrings2.ctx(), HighlightFont)).AddSelected((sender, e) => {
			if (Menu == itemList)
				settings.hnl();

			RefreshMenu();
		});

		itemList.AddItem(new MenuItem(ResourceStrings2.ResourceText040(), HighlightFont)).AddSelected((sender, e) => {
			if (!TextUtility.IsBlank(maxPlayersField.Text)) {
				int maxPlayers = Math.Min(Math.Max(int.Parse(maxPlayersField.Text, CultureInfo.InvariantCulture), GameContext.Session.CountLivingPlayers()), maxPlayersField.MaxNumber);
				if (maxPlayers > 0)
					settings.hmg = maxPlayers;
			}

			if (limitToggle != null)
				settings.hmh = limitToggle.ShowIcon;
			else if (settings.hnk == GameMode.LavaSurvival || settings.hnk == GameMode.Spleef || settings.hnk == GameMode.MeteorSurvival)
				settings.hmh = true;
			else
				settings.hmh = false;

			if (scoreLimitField != null && !TextUtility.IsBlank(scoreLimitField.Text)) {
				int scoreLimit = int.Parse(scoreLimitField.Text, CultureInfo.InvariantCulture);
				if (scoreLimit > 0)
					settings.hmd[(Byte)settings.hnk] = scoreLimit;
			}

			if (timeLimitField != null && !TextUtility.IsBlank(timeLimitField.Text)) {
				int timeLimit = int.Parse(timeLimitField.Text, CultureInfo.InvariantCulture);
				if (timeLimit > 0)
					settings.hma[(Byte)settings.hnk] = timeLimit;
			}

			if (roundCountField != null && !TextUtility.IsBlank(roundCountField.Text)) {
				int roundCount = int.Parse(roundCountField.Text, CultureInfo.InvariantCulture);
				if (roundCount > 0)
					settings.hmk = roundCount;
			}

			if (extraToggle != null)
				settings.hmf = extraToggle.ShowIcon;

			if (teamToggle != null)
				settings.hmi = teamToggle.ShowIcon;

			if (optionToggle != null)
				settings.hmj = optionToggle.ShowIcon;

			ApplyMode();

			GameState.Session = settings;
			SendSettings();
			HandleBack(PlayerIndex.One);
		});

		itemList.AddItem(new MenuItem(ResourceStrings2.bsj(), HighlightFont)).AddSelected(OnBackRequested);
	}

	internal override void Update(GameTime gt, Boolean g, Boolean u) {
		inputEnabled = true;

		inputEnabled = modeDropdown.IsCollapsed();
		modeDropdown.Update();
		inputEnabled = inputEnabled && modeDropdown.IsCollapsed();

		var clickedIndex = modeDropdown.GetClickedIndex();

		if (clickedIndex != null) {
			var clickedMode = modes[(Int32)clickedIndex];

			if (clickedMode == GameMode.Onslaught) {
				var msgBox = new EventBridge(ResourceStrings.ResolveString(474050136),
					ResourceStrings.ResolveString(474050063),
					ResourceStrings.ResolveString(474050064));
				msgBox.AddTriggered(OnQuickStartClicked);
				GameContext.GetGame().GetScreenManager().AddScreen(msgBox, null);
			} else {
				settings.hnk = modes[(Int32)clickedIndex];
				settings.hnl();
				modeIndex = (Int32)clickedIndex;
			}

			RefreshMenu();
		}

		if (inputEnabled)
			base.Update(gt, g, u);
	}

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

	internal void OnQuickStartClicked(Object sender, ClickEventArgs e) {
		settings.hmg = Math.Min(settings.hmg, 4);
		maxPlayersField.Text = settings.hmg.ToString();
		maxPlayersField.MaxNumber = 4;
		settings.hnk = GameMode.Onslaught;
		settings.hnl();
		RefreshMenu();
	}

	internal void ApplyMode() {
		UInt32 spawnHash = GameSession.ResolveSpawnHash(settings.hnk);
		GameContext.Session.ServerIndex = spawnHash;
		GameContext.Session.ies = GameState2.ModPackages.alp(spawnHash) != null ? GameState2.ModPackages.alp(spawnHash).Name : String.Empty;
		GameContext.Session.SendStatusUpdate();

		lobbyScreen.RefitNameButton();
	}

	internal static void SendSettings() {
		NetOutgoingMessage message = GameContext.Session.ilj();

		message.Write((Byte)6);

		message.Write(GameContext.Session.iiw());

		message.Write((Byte)GameState.Session.hnk);

		message.Write(GameState.Session.hmg);
		if (GameState.Session.hnk == GameMode.FreeBuild)
			GameState.Session.hmh = false;
		message.Write(GameState.Session.hmh);

		message.Write(GameState.Session.hmd[(Byte)GameState.Session.hnk]);

		message.Write(GameState.Session.hma[(Byte)GameState.Session.hnk]);

		message.Write(GameState.Session.hmk);

		message.Write(GameState.Session.hlz[(Byte)GameState.Session.hnk]);

		message.Write(GameState.Session.hmf);

		message.Write(GameState.Session.hly[(Byte)GameState.Session.hnk]);

		message.Write(GameState.Session.hmb[(Byte)GameState.Session.hnk]);

		message.Write(GameState.Session.hmc[(Byte)GameState.Session.hnk]);

		if (GameState.Session.hnk == GameMode.FreeBuild)
			GameState.Session.hmi = true;

		message.Write(GameState.Session.hmi);

		message.Write(GameState.Session.hmj);

		message.Write(GameState.Session.hml);

		message.Write(GameState.Session.hmr);

		message.Write(GameState.Session.hmo);
		message.Write(GameState.Session.hmq);
		message.Write(GameState.Session.hms);
		message.Write(GameState.Session.hmn);
		message.Write(GameState.Session.hmy);
		message.Write(GameState.Session.hmp);
		message.Write(GameState.Session.hmx);
		message.Write(GameState.Session.hmm);
		message.Write(GameState.Session.hmu);
		message.Write(GameState.Session.hmt);
		message.Write(GameState.Session.hmw);
		message.Write(GameState.Session.hmv);
		message.Write(GameState.Session.hmz);

		message.Write(GameState.Session.hnb);
		if (GameState.Session.hnb)
			message.Write(GameState.Session.hnd);
		else
			message.Write((Byte)GameState.Session.hnc);

		message.Write(GameState.Session.hne);
		if (GameState.Session.hne)
			message.Write(GameState.Session.hng);
		else
			message.Write((Byte)GameState.Session.hnf);

		message.Write(GameState.Session.hnh);
		if (GameState.Session.hnh)
			message.Write(GameState.Session.hnj);
		else
			message.Write((Byte)GameState.Session.hni);

		GameContext.Session.ilk(message, NetDeliveryMethod.ReliableSequenced, 29);
	}

	internal override void HandleInput(InputSnapshot input) {
		if (inputEnabled) {
			base.HandleInput(input);
		}
	}

	internal override void ApplyItemFonts() {
		foreach (var item in itemList.Items) {
			item.Font = UseAltFont ? HighlightFont : Font;
		}
	}

	internal override void ResetFocus() {
		base.ResetFocus();
		DisposeTextEntries();
	}

	internal void DisposeTextEntries() {
		foreach (var item in itemList.Items) {
			var field = item as TextInputField;
			if (field != null)
				field.EndEdit();
		}
	}

	internal override void DrawConnectors(SpriteBatch spriteBatch) {
	}


	Texture2D frameTexture, headerTexture;

	Single lineHeight;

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
	readonly GameSettings2 settings;
	readonly GameMode[] modes;
	readonly DropdownMenu modeDropdown;
	Int32 modeIndex;
	readonly GameLobbyScreen lobbyScreen;
	ItemList itemList;
}
