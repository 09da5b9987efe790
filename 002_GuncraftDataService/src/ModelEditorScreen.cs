internal sealed partial class ModelEditorScreen : MenuScreen3
{
	/// <summary>
	/// Per-mode stat tables built by the static constructor and indexed by the integer value of the
	/// session's preference Mode. Each table maps a PartSlot to its PartStats. Whether a slot is
	/// present decides whether the constructor creates that row at all.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<PartSlot, PartStats>[] SlotStats;

	private readonly TextInputField nameField;

	/// <summary>
	/// This and the other ScoreDisplay fields stay null when the current mode's table has no entry
	/// for their slot. Every later read checks for null first.
	/// </summary>
	private readonly ScoreDisplay damageStat;

	private readonly ScoreDisplay accuracyStat;

	private readonly ScoreDisplay headshotStat;

	private readonly ScoreDisplay fireRateStat;

	/// <summary>
	/// A single zoom row whose PartStats can come from the Zoom, PrimaryMode or SecondaryMode slot.
	/// The two mode toggles swap its MaxLevel, BaseValue, Step and Multiplier between those
	/// entries.
	/// </summary>
	private readonly ScoreDisplay zoomStat;

	private readonly ScoreDisplay reloadStat;

	private readonly ScoreDisplay equipStat;

	private readonly ScoreDisplay pelletStat;

	private readonly ScoreDisplay clipSizeStat;

	private readonly ScoreDisplay clipCountStat;

	private readonly ScoreDisplay blastRadiusStat;

	private readonly ScoreDisplay projectileSpeedStat;

	/// <summary>
	/// The toggles exist only under the mode conditions tested in the constructor. helmetToggle
	/// exists only in DomBlocks, and tertiaryToggle does not exist in CapturePoints or AIDom.
	/// </summary>
	private readonly Toggle primaryToggle;

	private readonly Toggle secondaryToggle;

	private readonly Toggle tertiaryToggle;

	private readonly Toggle helmetToggle;

	/// <summary>
	/// Null in DomBlocks, where the constructor does not add a texture row and CanSave does not
	/// require a texture.
	/// </summary>
	private readonly MenuItem textureItem;

	private readonly MenuItem weaponTypeItem;

	private readonly MenuItem fireModeItem;

	private readonly SliderControl scaleSlider;

	/// <summary>
	/// Assigned in LoadContent from the content manager.
	/// </summary>
	private Microsoft.Xna.Framework.Graphics.Texture2D backgroundTexture;

	/// <summary>
	/// Draws the spinning preview in Draw3 and plays its animations in Update. It shows the model
	/// registered under id 0 through the loadout built at the end of the constructor.
	/// </summary>
	private readonly WeaponViewModel weaponView;

	/// <summary>
	/// Placeholder model registered in SkinPackages under id 0 so the preview has something to
	/// show. It receives the session marker buffers in LoadContent.
	/// </summary>
	private readonly WeaponModel2 previewModel;

	/// <summary>
	/// Angle in radians, advanced by the elapsed seconds on each Draw3 and wrapped by
	/// MathHelper.WrapAngle.
	/// </summary>
	private float rotation = 0f;

	/// <summary>
	/// Spending budget shared by all rows. Raising a stat costs its Step, and decreasing it refunds
	/// the Step. Toggles cost their Cost. Restored levels are subtracted in the constructor, and
	/// ResetAll sets the budget back to 100.
	/// </summary>
	private int points = 100;

	/// <summary>
	/// Empty means no texture has been chosen. CanSave rejects an empty path outside DomBlocks.
	/// StoreSettings keeps the path in preferences PlayerName.
	/// </summary>
	private string texturePath = string.Empty;

	/// <summary>
	/// Drawn in yellow under the points line. OnItemSelected clears it whenever a selection goes
	/// through.
	/// </summary>
	private string statusMessage = string.Empty;

	/// <summary>
	/// Largest accepted texture in pixels, width 80 by height 45, checked in ShowTextureDialog.
	/// </summary>
	private readonly Microsoft.Xna.Framework.Vector2 maxTextureSize = new Microsoft.Xna.Framework.Vector2(80f, 45f);

	/// <summary>
	/// Index into WeaponModel2.WeaponTypes. It is advanced with a modulo wrap and stored as
	/// preferences Difficulty.
	/// </summary>
	private int weaponTypeIndex = 0;

	/// <summary>
	/// Cycled through its first four values by the fire-mode row. WriteModelFile writes it as a
	/// byte.
	/// </summary>
	private FireMode fireMode;

	internal ModelEditorScreen()
		: base(ResourceStrings2.ResourceText050())
	{
		// Only ten rows are shown at once, so the list scrolls. HandleInput limits right-click
		// lookups to the visible range.
		Menu.VisibleCount = 10;
		WrapText = false;
		// Starts from WorldManager.MapName, or from an empty string when that is null.
		nameField = (TextInputField)Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.NameLabel()), WorldManager.MapName ?? string.Empty, null));
		// Choosing the name row opens the save dialog, which runs CanSave first.
		nameField.AddSelected(new System.EventHandler<ClickEventArgs>(ShowSaveDialog));
		nameField.BeginEdit();
		nameField.TextWidth = 150;
		nameField.CaretOffsetY = 4;
		nameField.VerticalOffset = -10;
		// The slider Value v becomes the scale factor v*0.9+0.1 used by the preview, the mesh and
		// the offsets. The starting value 0.5 gives 0.55, 0 gives 0.1 and 1 gives 1.0.
		scaleSlider = new SliderControl(new Microsoft.Xna.Framework.Rectangle(800, 680, 400, 20), 0.5f);
		// The mode's integer value must fall within 0 to 4, the five tables built by the static
		// constructor.
		System.Collections.Generic.Dictionary<PartSlot, PartStats> stats = SlotStats[(int)GameContext.Session.Preferences.Mode];
		PartStats slotStats;
		// Each row is added only if its slot exists for this mode. The order of the AddItem calls
		// sets the order of the menu.
		if (stats.TryGetValue(PartSlot.Damage, out slotStats))
		{
			damageStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.DamageLabel(), null, true, slotStats));
		}
		if (stats.TryGetValue(PartSlot.Accuracy, out slotStats))
		{
			accuracyStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.AccuracyLabel(), null, true, slotStats));
		}
		if (stats.TryGetValue(PartSlot.HeadshotDamage, out slotStats))
		{
			headshotStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.HeadshotDamageLabel(), null, true, slotStats));
		}
		if (stats.TryGetValue(PartSlot.FireRate, out slotStats))
		{
			fireRateStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.FireRateLabel(), null, false, slotStats));
		}
		// The toggles appear only when a second source for the zoom row exists. With tables 0 and
		// 2, which hold Zoom, PrimaryMode and SecondaryMode, both toggles appear. Tables 1 and 3
		// get only the primary toggle. Table 4 gets no toggle and no zoom row.
		if (stats.ContainsKey(PartSlot.PrimaryMode))
		{
			if (stats.ContainsKey(PartSlot.Zoom) || stats.ContainsKey(PartSlot.SecondaryMode))
			{
				primaryToggle = (Toggle)Menu.AddItem(new Toggle(ResourceStrings2.PrimaryModeLabel(), false, Font, 5));
				primaryToggle.AddSelected(new System.EventHandler<ClickEventArgs>(OnPrimaryToggled));
			}
			// Covers a table that has both mode slots but no Zoom slot. The zoom row then starts
			// with PrimaryMode stats. None of the five tables built here falls into this case.
			if (!stats.ContainsKey(PartSlot.Zoom) && stats.ContainsKey(PartSlot.SecondaryMode))
			{
				zoomStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ZoomLabel(), null, false, stats[PartSlot.PrimaryMode]));
			}
		}
		// When SecondaryMode is the only zoom source, there is nothing to toggle between. The zoom
		// row then simply uses SecondaryMode stats.
		if (stats.ContainsKey(PartSlot.SecondaryMode))
		{
			if (stats.ContainsKey(PartSlot.Zoom) || stats.ContainsKey(PartSlot.PrimaryMode))
			{
				secondaryToggle = (Toggle)Menu.AddItem(new Toggle(ResourceStrings2.SecondaryModeLabel(), false, null, 10));
				secondaryToggle.AddSelected(new System.EventHandler<ClickEventArgs>(OnSecondaryToggled));
			}
			else
			{
				zoomStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ZoomLabel(), null, false, stats[PartSlot.SecondaryMode]));
			}
		}
		// The earlier branches run only when Zoom is absent, so zoomStat is created at most once.
		if (stats.TryGetValue(PartSlot.Zoom, out slotStats))
		{
			zoomStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ZoomLabel(), null, false, slotStats));
			zoomStat.Slot = 2;
		}
		if (stats.TryGetValue(PartSlot.ReloadTime, out slotStats))
		{
			reloadStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ReloadTimeLabel(), null, true, slotStats));
		}
		if (stats.TryGetValue(PartSlot.EquipTime, out slotStats))
		{
			equipStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.EquipTimeLabel(), null, true, slotStats));
		}
		if (stats.TryGetValue(PartSlot.Pellets, out slotStats))
		{
			pelletStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.PelletsLabel(), null, false, slotStats));
		}
		// Outside these two modes a third toggle is added. In AIDom, StoreSettings and
		// WriteModelFile treat the toggle's flag as set even though no toggle exists.
		if (GameContext.Session.Preferences.Mode != ModelKind.CapturePoints && GameContext.Session.Preferences.Mode != ModelKind.AIDom)
		{
			tertiaryToggle = (Toggle)Menu.AddItem(new Toggle(ResourceStrings2.ResourceText055(), false, null, 5));
			tertiaryToggle.AddSelected(new System.EventHandler<ClickEventArgs>(OnTertiaryToggled));
		}
		if (stats.TryGetValue(PartSlot.ClipSize, out slotStats))
		{
			clipSizeStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ClipSizeLabel(), null, true, slotStats));
		}
		if (stats.TryGetValue(PartSlot.ClipCount, out slotStats))
		{
			clipCountStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ClipCountLabel(), null, true, slotStats));
		}
		// Here the table is read with the indexer, not TryGetValue. The mode's table must
		// therefore contain both BlastRadius and ProjectileSpeed.
		if (GameContext.Session.Preferences.Mode == ModelKind.DomBlocks)
		{
			blastRadiusStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.BlastRadiusLabel(), null, true, SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.BlastRadius]));
			projectileSpeedStat = (ScoreDisplay)Menu.AddItem(new ScoreDisplay(ResourceStrings2.ProjectileSpeedLabel(), null, true, SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.ProjectileSpeed]));
			helmetToggle = (Toggle)Menu.AddItem(new Toggle(ResourceStrings2.ResourceText019(), false, null, 0));
			helmetToggle.AddSelected(new System.EventHandler<ClickEventArgs>(OnHelmetToggled));
		}
		// The row starts with a fixed suffix. The preferences block below replaces it with the
		// stored weapon type's name.
		weaponTypeItem = Menu.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.WeaponTypeLabel()) + ResourceStrings2.ResourceText047(), null));
		weaponTypeItem.AddSelected(new System.EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
		{
			// The modulo makes the index wrap. With three weapon types, repeated clicks give 1, 2,
			// 0, 1 and so on.
			weaponTypeIndex = (weaponTypeIndex + 1) % WeaponModel2.WeaponTypes.Length;
			weaponTypeItem.SetText(GameContext.WithSuffix(ResourceStrings2.WeaponTypeLabel()) + GameState2.WeaponDefinitions[WeaponModel2.WeaponTypes[weaponTypeIndex]].Name);
		}));
		fireModeItem = Menu.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.FireModeLabel()) + CategoryLabels.Names[0], null));
		fireModeItem.AddSelected(new System.EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
		{
			// Advances to the next enum value and wraps to XYZ_Rifle from value 4 upward.
			// CategoryLabels.Names is indexed by the resulting value.
			fireMode = (FireMode)((int)fireMode + 1);
			if ((int)fireMode >= 4)
			{
				fireMode = FireMode.XYZ_Rifle;
			}
			fireModeItem.SetText(GameContext.WithSuffix(ResourceStrings2.FireModeLabel()) + CategoryLabels.Names[(int)fireMode]);
			// Updates the preview right away so it shows the chosen fire mode.
			weaponView.SwitchSecondaryModel(fireMode);
		}));
		if (GameContext.Session.Preferences.Mode != ModelKind.DomBlocks)
		{
			// Selecting the row opens a file picker that validates the image size before accepting
			// it.
			textureItem = Menu.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.TextureLabel()) + ResourceStrings2.NoTextureText(), null));
			textureItem.AddSelected(new System.EventHandler<ClickEventArgs>(ShowTextureDialog));
		}
		Menu.AddItem(new MenuItem(ResourceStrings2.ResetText(), null)).AddSelected(new System.EventHandler<ClickEventArgs>(ResetAll));
		// Leaves for MainMenuScreen4 by removing this screen and adding the new one for the same
		// controlling player.
		Menu.AddItem(new MenuItem(ResourceStrings2.ExitText(), null)).AddSelected(new System.EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
		{
			GetScreenManager().RemoveScreen(this);
			GetScreenManager().AddScreen(new MainMenuScreen4(), GetControllingPlayer());
		}));
		// Starts a play test through SaveModelFile, which writes the world to a temp file and puts
		// the player into a test map.
		Menu.AddItem(new MenuItem(ResourceStrings2.TestText(), null)).AddSelected(new System.EventHandler<ClickEventArgs>(SaveModelFile));
		Menu.AddItem(new MenuItem(ResourceStrings2.UploadText(), null)).AddSelected(new System.EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
		{
			// Uploading needs a signed-in client id. Without one, only a status message is shown.
			if (string.IsNullOrEmpty(GameState2.ClientId))
			{
				statusMessage = ResourceStrings2.NotSignedInText();
				return;
			}
			if (!CanSave())
			{
				return;
			}
			string tempDirectory = System.IO.Path.GetTempPath();
			// Invalid file-name characters are removed by splitting on them and joining with
			// underscores. A name such as a/b becomes a_b in the temp directory.
			string modelPath = System.IO.Path.Combine(tempDirectory, string.Join("_", nameField.Text.Split(System.IO.Path.GetInvalidFileNameChars())) + ResourceStrings.ResolveString(474062769));
			try
			{
				// WriteModelFile also copies the texture next to the model outside DomBlocks. The
				// skin path below depends on that copy.
				WriteModelFile(modelPath);
			}
			catch (System.Exception exception)
			{
				GameState2.Log.LogException(exception);
				GameState2.ShowMessage(ResourceStrings2.UploadPrepareFailedText(), ResourceStrings.ResolveString(474050527), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
				return;
			}
			// The written file is loaded back to obtain its Id, which names the files that get
			// uploaded.
			WeaponModel2 savedModel = new WeaponModel2();
			savedModel.FilePath = modelPath;
			savedModel.Load();
			// Built the same way as the texture copy in WriteModelFile: same directory, same base
			// name, and the skin extension.
			string skinPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(modelPath), System.IO.Path.GetFileNameWithoutExtension(modelPath)) + ResourceStrings.ResolveString(474067929);
			string uploadModelPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(modelPath), savedModel.Id.ToString() + ResourceStrings.ResolveString(474062769));
			string uploadSkinPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(skinPath), savedModel.Id + ResourceStrings.ResolveString(474067929));
			// The Id-named copies replace the name-based files, which are deleted right after.
			System.IO.File.Copy(modelPath, uploadModelPath, true);
			if (GameContext.Session.Preferences.Mode != ModelKind.DomBlocks)
			{
				System.IO.File.Copy(skinPath, uploadSkinPath, true);
				System.IO.File.Delete(skinPath);
			}
			System.IO.File.Delete(modelPath);
			string archivePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), savedModel.Id.ToString() + ResourceStrings.ResolveString(474084189));
			// Passing an empty directory name to AddFile places each file at the root of the
			// archive.
			using (Ionic.Zip.ZipFile archive = new Ionic.Zip.ZipFile())
			{
				archive.AddFile(uploadModelPath, string.Empty);
				if (GameContext.Session.Preferences.Mode != ModelKind.DomBlocks)
				{
					archive.AddFile(uploadSkinPath, string.Empty);
				}
				archive.Save(archivePath);
			}
			using (System.Net.WebClient client = new System.Net.WebClient())
			{
				// The request carries the client id, a fixed header pair and the model name as
				// headers.
				client.Headers.Add(ResourceStrings.ResolveString(474050548), GameState2.ClientId);
				client.Headers.Add(ResourceStrings.ResolveString(474050436), ResourceStrings.ResolveString(474050454));
				client.Headers.Add(ResourceStrings.ResolveString(474050456), nameField.Text);
				try
				{
					// The temp files are deleted only after a successful upload. If the upload
					// fails, they stay in the temp directory.
					client.UploadFile(GameState2.GetBaseInstallPath() + ResourceStrings.ResolveString(474050474), archivePath);
					System.IO.File.Delete(uploadModelPath);
					System.IO.File.Delete(archivePath);
					System.IO.File.Delete(uploadSkinPath);
				}
				catch (System.Net.WebException exception)
				{
					GameState2.Log.LogException(exception);
					// Response is null when no HTTP reply came back. That case shows the same
					// rejection message.
					System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)exception.Response;
					if (response == null)
					{
						statusMessage = ResourceStrings2.UploadRejectedText();
						return;
					}
					int statusCode = (int)response.StatusCode;
					// These five status codes become a status message. Any other code is rethrown
					// with its stack intact and leaves the click handler.
					switch (statusCode)
					{
						case 402:
						case 403:
						case 404:
						case 415:
						case 424:
							statusMessage = ResourceStrings2.UploadRejectedText();
							break;
						default:
							throw;
					}
				}
			}
		}));
		Menu.AddItem(new MenuItem(ResourceStrings2.BackText(), null)).AddSelected(new System.EventHandler<ClickEventArgs>(OnBackRequested));
		// Restores the last editor state from Preferences. Its fields hold editor levels under
		// unrelated names, as written by StoreSettings. One level costs one point, so restoring a
		// level of 6 takes 6 points from the budget.
		if (GameContext.Session.Preferences != null)
		{
			GameOptions2 preferences = GameContext.Session.Preferences;
			if (damageStat != null)
			{
				damageStat.SetLevel(preferences.ScoreLimit);
				points -= preferences.ScoreLimit;
			}
			if (accuracyStat != null)
			{
				accuracyStat.SetLevel(preferences.TimeLimit);
				points -= preferences.TimeLimit;
			}
			if (headshotStat != null)
			{
				headshotStat.SetLevel(preferences.RoundCount);
				points -= preferences.RoundCount;
			}
			if (fireRateStat != null)
			{
				fireRateStat.SetLevel(preferences.RespawnDelay);
				points -= preferences.RespawnDelay;
			}
			if (zoomStat != null)
			{
				zoomStat.SetLevel(preferences.MaxPlayers);
				points -= preferences.MaxPlayers;
			}
			if (reloadStat != null)
			{
				reloadStat.SetLevel(preferences.MinPlayers);
				points -= preferences.MinPlayers;
			}
			if (equipStat != null)
			{
				equipStat.SetLevel(preferences.KillLimit);
				points -= preferences.KillLimit;
			}
			if (pelletStat != null)
			{
				pelletStat.SetLevel(preferences.AssistPoints);
				points -= preferences.AssistPoints;
			}
			if (clipSizeStat != null)
			{
				clipSizeStat.SetLevel(preferences.StartingCash);
				points -= preferences.StartingCash;
			}
			if (clipCountStat != null)
			{
				clipCountStat.SetLevel(preferences.CashPerKill);
				points -= preferences.CashPerKill;
			}
			// In DomBlocks these rows and the helmet toggle were created above, so no null checks
			// are made here.
			if (preferences.Mode == ModelKind.DomBlocks)
			{
				blastRadiusStat.SetLevel(preferences.WarmupSeconds);
				points -= preferences.WarmupSeconds;
				projectileSpeedStat.SetLevel(preferences.CooldownSeconds);
				points -= preferences.CooldownSeconds;
				helmetToggle.ShowIcon = preferences.ShowNames;
			}
			// At most one mode toggle is restored, and primary takes precedence. The zoom row is
			// switched to that mode's stats, and the toggle's Cost is charged.
			if (preferences.FriendlyFire && stats.ContainsKey(PartSlot.PrimaryMode))
			{
				primaryToggle.ShowIcon = true;
				zoomStat.MaxLevel = SlotStats[(int)preferences.Mode][PartSlot.PrimaryMode].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)preferences.Mode][PartSlot.PrimaryMode].BaseValue;
				zoomStat.Step = SlotStats[(int)preferences.Mode][PartSlot.PrimaryMode].Step;
				zoomStat.Multiplier = SlotStats[(int)preferences.Mode][PartSlot.PrimaryMode].Multiplier;
				points -= primaryToggle.Cost;
			}
			else if (preferences.ShowHud && stats.ContainsKey(PartSlot.SecondaryMode))
			{
				secondaryToggle.ShowIcon = true;
				zoomStat.MaxLevel = SlotStats[(int)preferences.Mode][PartSlot.SecondaryMode].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)preferences.Mode][PartSlot.SecondaryMode].BaseValue;
				zoomStat.Step = SlotStats[(int)preferences.Mode][PartSlot.SecondaryMode].Step;
				zoomStat.Multiplier = SlotStats[(int)preferences.Mode][PartSlot.SecondaryMode].Multiplier;
				points -= secondaryToggle.Cost;
			}
			if (preferences.AllowVoting && tertiaryToggle != null)
			{
				tertiaryToggle.ShowIcon = true;
				points -= tertiaryToggle.Cost;
			}
			scaleSlider.Value = preferences.Sensitivity;
			// The texture is restored only if the stored file still exists. Otherwise the stored
			// path is cleared.
			if (!string.IsNullOrEmpty(preferences.PlayerName) && System.IO.File.Exists(preferences.PlayerName))
			{
				texturePath = preferences.PlayerName;
				textureItem.SetText(GameContext.WithSuffix(ResourceStrings2.TextureLabel()) + System.IO.Path.GetFileName(texturePath));
			}
			else
			{
				preferences.PlayerName = string.Empty;
			}
			// Difficulty must be a valid index into WeaponModel2.WeaponTypes.
			weaponTypeItem.SetText(GameContext.WithSuffix(ResourceStrings2.WeaponTypeLabel()) + GameState2.WeaponDefinitions[WeaponModel2.WeaponTypes[preferences.Difficulty]].Name);
			weaponTypeIndex = preferences.Difficulty;
			fireMode = preferences.Map;
			fireModeItem.SetText(GameContext.WithSuffix(ResourceStrings2.FireModeLabel()) + CategoryLabels.Names[(int)fireMode]);
		}
		// The placeholder definition has id 0. Putting it under 0 in SkinPackages lets the loadout
		// below, whose CustomWeaponId is 0, show it.
		previewModel = new WeaponModel2();
		previewModel.Profile = new ItemDefinition(0u, ResourceStrings.ResolveString(474049640), default(Faction), fireMode, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(0, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new ItemEffects(Microsoft.Xna.Framework.Color.White, false, false, null), new SlotInfo(0, 0, false, false), new ArenaLayout(false, 0, 0, 0, false, false), false);
		GameState2.SkinPackages.Put(0u, previewModel);
		// The camera is refreshed both before and after it is moved to two units along
		// Vector3.Left.
		CameraRig2 camera = new CameraRig2();
		camera.RefreshAll();
		camera.SetPosition(Microsoft.Xna.Framework.Vector3.Left * 2f);
		camera.RefreshAll();
		ClassLoadout loadout = new ClassLoadout(ResourceStrings.ResolveString(474049640));
		loadout.HasCustomWeapon = true;
		loadout.CustomWeaponId = 0u;
		// The view is built after both the registration and the camera are ready, and starts in
		// the idle animation.
		weaponView = new WeaponViewModel(loadout, camera, Animation.XYZ_Idle);
	}

	/// <summary>
	/// Builds the five per-mode tables in index order. Tables 1 and 3 lack SecondaryMode. Only
	/// tables 2 and 4 hold BlastRadius and ProjectileSpeed. Table 4 has no Zoom, PrimaryMode,
	/// SecondaryMode or EquipTime entry.
	/// </summary>
	static ModelEditorScreen()
	{
		System.Collections.Generic.Dictionary<PartSlot, PartStats> stats0;
		System.Collections.Generic.Dictionary<PartSlot, PartStats> stats1;
		System.Collections.Generic.Dictionary<PartSlot, PartStats> stats2;
		System.Collections.Generic.Dictionary<PartSlot, PartStats> stats3;
		System.Collections.Generic.Dictionary<PartSlot, PartStats>[] array = new System.Collections.Generic.Dictionary<PartSlot, PartStats>[5];
		stats0 = new System.Collections.Generic.Dictionary<PartSlot, PartStats>();
		stats0.Add(PartSlot.Damage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 1.25f,
			Step = 1,
			MaxLevel = 40
		});
		stats0.Add(PartSlot.Accuracy, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1f,
			Step = 1,
			MaxLevel = 7
		});
		stats0.Add(PartSlot.HeadshotDamage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 5f,
			Step = 1,
			MaxLevel = 20
		});
		stats0.Add(PartSlot.FireRate, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.75f,
			Step = 1,
			MaxLevel = 20
		});
		// Step equals MaxLevel here, so OnItemSelected allows exactly one raise, from level 0 to
		// level 4, at a cost of 4 points.
		stats0.Add(PartSlot.Zoom, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.25f,
			Step = 4,
			MaxLevel = 4
		});
		stats0.Add(PartSlot.PrimaryMode, new PartStats
		{
			BaseValue = 2f,
			Multiplier = 0.5f,
			Step = 2,
			MaxLevel = 4
		});
		stats0.Add(PartSlot.SecondaryMode, new PartStats
		{
			BaseValue = 5f,
			Multiplier = 0.75f,
			Step = 1,
			MaxLevel = 4
		});
		// A negative Multiplier appears only on ReloadTime and EquipTime entries.
		stats0.Add(PartSlot.ReloadTime, new PartStats
		{
			BaseValue = 300f,
			Multiplier = -6.25f,
			Step = 2,
			MaxLevel = 44
		});
		stats0.Add(PartSlot.EquipTime, new PartStats
		{
			BaseValue = 100f,
			Multiplier = -3f,
			Step = 2,
			MaxLevel = 24
		});
		stats0.Add(PartSlot.Pellets, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.1f,
			Step = 10,
			MaxLevel = 30
		});
		stats0.Add(PartSlot.ClipSize, new PartStats
		{
			BaseValue = 4f,
			Multiplier = 2f,
			Step = 1,
			MaxLevel = 30
		});
		stats0.Add(PartSlot.ClipCount, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1f,
			Step = 1,
			MaxLevel = 20
		});
		// Slot 0 of the array, selected when the mode's integer value is 0.
		array[0] = stats0;
		stats1 = new System.Collections.Generic.Dictionary<PartSlot, PartStats>();
		stats1.Add(PartSlot.Damage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 0.7f,
			Step = 1,
			MaxLevel = 40
		});
		stats1.Add(PartSlot.Accuracy, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 0.5f,
			Step = 2,
			MaxLevel = 8
		});
		stats1.Add(PartSlot.HeadshotDamage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 3f,
			Step = 1,
			MaxLevel = 20
		});
		stats1.Add(PartSlot.FireRate, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1.2f,
			Step = 1,
			MaxLevel = 20
		});
		stats1.Add(PartSlot.Zoom, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.25f,
			Step = 4,
			MaxLevel = 4
		});
		stats1.Add(PartSlot.PrimaryMode, new PartStats
		{
			BaseValue = 2f,
			Multiplier = 0.5f,
			Step = 2,
			MaxLevel = 2
		});
		stats1.Add(PartSlot.ReloadTime, new PartStats
		{
			BaseValue = 300f,
			Multiplier = -6.25f,
			Step = 2,
			MaxLevel = 40
		});
		stats1.Add(PartSlot.EquipTime, new PartStats
		{
			BaseValue = 100f,
			Multiplier = -3f,
			Step = 2,
			MaxLevel = 20
		});
		stats1.Add(PartSlot.ClipSize, new PartStats
		{
			BaseValue = 4f,
			Multiplier = 4f,
			Step = 1,
			MaxLevel = 30
		});
		stats1.Add(PartSlot.ClipCount, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1f,
			Step = 1,
			MaxLevel = 20
		});
		array[1] = stats1;
		stats2 = new System.Collections.Generic.Dictionary<PartSlot, PartStats>();
		stats2.Add(PartSlot.Damage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 2.75f,
			Step = 1,
			MaxLevel = 40
		});
		stats2.Add(PartSlot.Accuracy, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 2f,
			Step = 1,
			MaxLevel = 7
		});
		stats2.Add(PartSlot.HeadshotDamage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 5f,
			Step = 1,
			MaxLevel = 20
		});
		stats2.Add(PartSlot.FireRate, new PartStats
		{
			BaseValue = 0.5f,
			Multiplier = 0.25f,
			Step = 1,
			MaxLevel = 22
		});
		stats2.Add(PartSlot.Zoom, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.25f,
			Step = 4,
			MaxLevel = 4
		});
		stats2.Add(PartSlot.PrimaryMode, new PartStats
		{
			BaseValue = 2f,
			Multiplier = 0.5f,
			Step = 2,
			MaxLevel = 4
		});
		stats2.Add(PartSlot.SecondaryMode, new PartStats
		{
			BaseValue = 5f,
			Multiplier = 1.25f,
			Step = 1,
			MaxLevel = 4
		});
		stats2.Add(PartSlot.EquipTime, new PartStats
		{
			BaseValue = 66f,
			Multiplier = -2f,
			Step = 2,
			MaxLevel = 32
		});
		stats2.Add(PartSlot.Pellets, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.06666667f,
			Step = 15,
			MaxLevel = 30
		});
		stats2.Add(PartSlot.ClipSize, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.25f,
			Step = 4,
			MaxLevel = 40
		});
		stats2.Add(PartSlot.ClipCount, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1f,
			Step = 1,
			MaxLevel = 20
		});
		// Table 2 has these two slots with all values zero, so the DomBlocks indexer reads in the
		// constructor still find an entry.
		stats2.Add(PartSlot.BlastRadius, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 0f,
			Step = 0,
			MaxLevel = 0
		});
		stats2.Add(PartSlot.ProjectileSpeed, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 0f,
			Step = 0,
			MaxLevel = 0
		});
		array[2] = stats2;
		stats3 = new System.Collections.Generic.Dictionary<PartSlot, PartStats>();
		stats3.Add(PartSlot.Damage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 5f,
			Step = 2,
			MaxLevel = 40
		});
		stats3.Add(PartSlot.Accuracy, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 0.2f,
			Step = 5,
			MaxLevel = 20
		});
		stats3.Add(PartSlot.HeadshotDamage, new PartStats
		{
			BaseValue = 0f,
			Multiplier = 3f,
			Step = 2,
			MaxLevel = 20
		});
		stats3.Add(PartSlot.FireRate, new PartStats
		{
			BaseValue = 0.1f,
			Multiplier = 0.1f,
			Step = 1,
			MaxLevel = 29
		});
		stats3.Add(PartSlot.Zoom, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 0.25f,
			Step = 4,
			MaxLevel = 4
		});
		stats3.Add(PartSlot.PrimaryMode, new PartStats
		{
			BaseValue = 2f,
			Multiplier = 0.25f,
			Step = 4,
			MaxLevel = 4
		});
		stats3.Add(PartSlot.ReloadTime, new PartStats
		{
			BaseValue = 500f,
			Multiplier = -10f,
			Step = 1,
			MaxLevel = 40
		});
		stats3.Add(PartSlot.EquipTime, new PartStats
		{
			BaseValue = 400f,
			Multiplier = -12f,
			Step = 1,
			MaxLevel = 30
		});
		stats3.Add(PartSlot.Pellets, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1f,
			Step = 1,
			MaxLevel = 19
		});
		stats3.Add(PartSlot.ClipSize, new PartStats
		{
			BaseValue = 2f,
			Multiplier = 0.5f,
			Step = 2,
			MaxLevel = 30
		});
		stats3.Add(PartSlot.ClipCount, new PartStats
		{
			BaseValue = 1f,
			Multiplier = 1f,
			Step = 1,
			MaxLevel = 20
		});
		array[3] = stats3;
		// Table 4 is built with a collection initializer, unlike the other four, but the result
		// has the same shape.
		array[4] = new System.Collections.Generic.Dictionary<PartSlot, PartStats>
		{
			{ 
				PartSlot.Damage,
				new PartStats
				{
					BaseValue = 0f,
					Multiplier = 2.5f,
					Step = 2,
					MaxLevel = 40
				}
			},
			{ 
				PartSlot.Accuracy,
				new PartStats
				{
					BaseValue = 5f,
					Multiplier = 3f,
					Step = 1,
					MaxLevel = 15
				}
			},
			{ 
				PartSlot.HeadshotDamage,
				new PartStats
				{
					BaseValue = 0f,
					Multiplier = 15f,
					Step = 1,
					MaxLevel = 20
				}
			},
			{ 
				PartSlot.FireRate,
				new PartStats
				{
					BaseValue = 0.5f,
					Multiplier = 0.05f,
					Step = 2,
					MaxLevel = 30
				}
			},
			{ 
				PartSlot.ReloadTime,
				new PartStats
				{
					BaseValue = 500f,
					Multiplier = -10f,
					Step = 1,
					MaxLevel = 40
				}
			},
			{ 
				PartSlot.Pellets,
				new PartStats
				{
					BaseValue = 1f,
					Multiplier = 0.2f,
					Step = 5,
					MaxLevel = 30
				}
			},
			{ 
				PartSlot.ClipSize,
				new PartStats
				{
					BaseValue = 1f,
					Multiplier = 0.33333334f,
					Step = 3,
					MaxLevel = 100
				}
			},
			{ 
				PartSlot.ClipCount,
				new PartStats
				{
					BaseValue = 1f,
					Multiplier = 1f,
					Step = 1,
					MaxLevel = 100
				}
			},
			{ 
				PartSlot.BlastRadius,
				new PartStats
				{
					BaseValue = 0f,
					Multiplier = 0.25f,
					Step = 4,
					MaxLevel = 20
				}
			},
			{ 
				PartSlot.ProjectileSpeed,
				new PartStats
				{
					BaseValue = 20f,
					Multiplier = 5f,
					Step = 1,
					MaxLevel = 20
				}
			}
		};
		// The static field is assigned only after all five tables are filled.
		SlotStats = array;
	}

    /// <summary>
    /// The order matters. Buffers go to the preview before its models load, and the secondary model
    /// follows the fireMode restored in the constructor. Font must be set before ApplyItemFonts and
    /// ResetItems. Position is later used by Draw3 for the centered text.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
	internal override void LoadContent()
	{
		base.LoadContent();
		previewModel.SetBuffers(GameContext.Session.MarkerVertices, GameContext.Session.MarkerIndices);
		weaponView.LoadModels();
		weaponView.SwitchSecondaryModel(fireMode);
		backgroundTexture = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474049651));
		Menu.ListPosition = new Microsoft.Xna.Framework.Vector2(222f, 245f);
		Font = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(ResourceStrings.ResolveString(474080264));
		ApplyItemFonts();
		Menu.ResetItems();
		LayoutFixed = true;
		Position = new Microsoft.Xna.Framework.Vector2(640f, 80f);
	}

	/// <summary>
	/// Saves the editor state to Preferences every time this screen regains focus. It also removes
	/// any DebugOverlay screens.
	/// </summary>
	internal override void ResetFocus()
	{
		base.ResetFocus();
		StoreSettings();
		// The loop runs over a snapshot array, so removing screens does not change the sequence
		// being walked.
		Screen[] array = GetScreenManager().GetScreensSnapshot();
		foreach (Screen screen in array)
		{
			if (screen is DebugOverlay)
			{
				GetScreenManager().RemoveScreen(screen);
			}
		}
	}

	/// <summary>
	/// Turning primary on first trades a secondary that is on for primary, but only when the
	/// secondary's refund would cover the primary's Cost. With 3 points left, secondary Cost 10 and
	/// primary Cost 5: 3+10 is at least 5, so secondary is refunded to 13 and primary then leaves
	/// 8.
	/// </summary>
	internal void OnPrimaryToggled(object sender, ClickEventArgs e)
	{
		if (!primaryToggle.ShowIcon)
		{
			if (secondaryToggle != null && secondaryToggle.ShowIcon && points + secondaryToggle.Cost >= primaryToggle.Cost)
			{
				secondaryToggle.ShowIcon = false;
				points += secondaryToggle.Cost;
				// After secondary is dropped, the zoom row falls back to Zoom stats if the mode
				// has them. Otherwise it uses SecondaryMode stats.
				if (SlotStats[(int)GameContext.Session.Preferences.Mode].ContainsKey(PartSlot.Zoom))
				{
					zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].MaxLevel;
					zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].BaseValue;
					zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Step;
					zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Multiplier;
				}
				else
				{
					zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].MaxLevel;
					zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].BaseValue;
					zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].Step;
					zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].Multiplier;
				}
			}
			// Runs whether or not a swap happened. When points still fall short of the Cost,
			// nothing is turned on, but the swap above stays.
			if (points >= primaryToggle.Cost)
			{
				points -= primaryToggle.Cost;
				primaryToggle.ShowIcon = true;
				zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].BaseValue;
				zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].Step;
				zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].Multiplier;
			}
		}
		else
		{
			// Turning primary off refunds its Cost and sends the zoom row back to its fallback
			// stats.
			primaryToggle.ShowIcon = false;
			points += primaryToggle.Cost;
			if (SlotStats[(int)GameContext.Session.Preferences.Mode].ContainsKey(PartSlot.Zoom))
			{
				zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].BaseValue;
				zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Step;
				zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Multiplier;
			}
			else
			{
				zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].BaseValue;
				zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].Step;
				zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].Multiplier;
			}
		}
		// A new MaxLevel can be lower than the current level. The excess is refunded and the level
		// clamped. In table 1, zoom level 4 with primary turned on (MaxLevel 2) refunds 2 points
		// and leaves level 2.
		if (zoomStat.GetLevel() > zoomStat.MaxLevel)
		{
			points += zoomStat.GetLevel() - zoomStat.MaxLevel;
			zoomStat.SetLevel(zoomStat.MaxLevel);
		}
	}

	/// <summary>
	/// Mirror of OnPrimaryToggled with the roles swapped. When Zoom is absent, the zoom row falls
	/// back to PrimaryMode stats.
	/// </summary>
	internal void OnSecondaryToggled(object sender, ClickEventArgs e)
	{
		if (!secondaryToggle.ShowIcon)
		{
			if (primaryToggle != null && primaryToggle.ShowIcon && points + primaryToggle.Cost >= secondaryToggle.Cost)
			{
				primaryToggle.ShowIcon = false;
				points += primaryToggle.Cost;
				if (SlotStats[(int)GameContext.Session.Preferences.Mode].ContainsKey(PartSlot.Zoom))
				{
					zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].MaxLevel;
					zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].BaseValue;
					zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Step;
					zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Multiplier;
				}
				else
				{
					zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].MaxLevel;
					zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].BaseValue;
					zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].Step;
					zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].Multiplier;
				}
			}
			if (points >= secondaryToggle.Cost)
			{
				secondaryToggle.ShowIcon = true;
				points -= secondaryToggle.Cost;
				zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].BaseValue;
				zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].Step;
				zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.SecondaryMode].Multiplier;
			}
		}
		else
		{
			secondaryToggle.ShowIcon = false;
			points += secondaryToggle.Cost;
			if (SlotStats[(int)GameContext.Session.Preferences.Mode].ContainsKey(PartSlot.Zoom))
			{
				zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].BaseValue;
				zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Step;
				zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.Zoom].Multiplier;
			}
			else
			{
				zoomStat.MaxLevel = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].MaxLevel;
				zoomStat.BaseValue = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].BaseValue;
				zoomStat.Step = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].Step;
				zoomStat.Multiplier = SlotStats[(int)GameContext.Session.Preferences.Mode][PartSlot.PrimaryMode].Multiplier;
			}
		}
		if (zoomStat.GetLevel() > zoomStat.MaxLevel)
		{
			points += zoomStat.GetLevel() - zoomStat.MaxLevel;
			zoomStat.SetLevel(zoomStat.MaxLevel);
		}
	}

	/// <summary>
	/// A simple paid flag. Turning it off refunds the Cost. Turning it on needs enough points and
	/// otherwise does nothing.
	/// </summary>
	internal void OnTertiaryToggled(object sender, ClickEventArgs e)
	{
		if (tertiaryToggle.ShowIcon)
		{
			tertiaryToggle.ShowIcon = false;
			points += tertiaryToggle.Cost;
		}
		else if (points >= tertiaryToggle.Cost)
		{
			tertiaryToggle.ShowIcon = true;
			points -= tertiaryToggle.Cost;
		}
	}

	/// <summary>
	/// Free toggle with no effect on points.
	/// </summary>
	internal void OnHelmetToggled(object sender, ClickEventArgs e)
	{
		helmetToggle.ShowIcon = !helmetToggle.ShowIcon;
	}

	/// <summary>
	/// Resets every stat row, clears the icon on every IconLabel row, and sets the budget back to
	/// 100. The zoom row's source stats are not touched here.
	/// </summary>
	internal void ResetAll(object sender, ClickEventArgs e)
	{
		foreach (MenuItem item in Menu.Items)
		{
			if (item is ScoreDisplay)
			{
				((ScoreDisplay)item).Reset();
			}
			else if (item is IconLabel)
			{
				IconLabel label = (IconLabel)item;
				label.ShowIcon = false;
			}
		}
		points = 100;
	}

	/// <summary>
	/// Test run. It disables input, saves settings, writes the world as a gzip schematic to a fresh
	/// temp file stored in MapName, and builds a model from the current rows. It then loads a test
	/// map, removes this screen and any debug overlays, and gives the local player that model.
	/// CanSave is not called here, so the gun-handle and muzzle positions must already exist.
	/// </summary>
	internal void SaveModelFile(object sender, ClickEventArgs e)
	{
		GameContext.Session.GetLocalPlayer().InputEnabled = false;
		StoreSettings();
		GameContext.Session.MapName = System.IO.Path.GetTempFileName();
		try
		{
			// Writing the world schematic is the only step guarded by a try. If it fails, input is
			// turned back on, MapName is cleared and the method returns.
			using (System.IO.FileStream fileStream = System.IO.File.Open(GameContext.Session.MapName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
			{
				using (Ionic.Zlib.GZipStream gZipStream = new Ionic.Zlib.GZipStream(fileStream, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.Default, false))
				{
					System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(gZipStream);
					WorldManager.World.WriteSchematic(binaryWriter);
					binaryWriter.Flush();
					binaryWriter.Close();
					gZipStream.Close();
				}
				fileStream.Close();
			}
		}
		catch (System.Exception exception)
		{
			GameState2.Log.LogException(exception);
			GameState2.Log.Flush();
			GameState2.ShowMessage(ResourceStrings2.TestPrepareFailedText(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
			GameContext.Session.GetLocalPlayer().InputEnabled = true;
			GameContext.Session.MapName = null;
			return;
		}
		// Rows that are absent fall back to fixed defaults, such as 1000 for reload and equip or
		// 5000 for the fire interval. The fire interval is 1000 divided by the fire-rate score, so
		// a score of 4 gives 250.
		WeaponModel2 model = new WeaponModel2
		{
			Profile = new ItemDefinition(0u, ResourceStrings.ResolveString(474049640), default(Faction), fireMode, new DisplayOptions(GameContext.Session.Preferences.Mode != ModelKind.DomBlocks, 5, 5, (reloadStat == null) ? 1000 : ((int)reloadStat.ComputeScore()), (reloadStat == null) ? 1000 : ((int)(reloadStat.ComputeScore() / 2f)), (equipStat == null) ? 1000 : ((int)equipStat.ComputeScore()), (equipStat == null) ? 1000 : ((int)equipStat.ComputeScore() / 2), 25f, (zoomStat == null) ? 1f : zoomStat.ComputeScore()), new ProjectileSettings(900, 0.4f, (projectileSpeedStat == null) ? 80f : projectileSpeedStat.ComputeScore(), (damageStat == null) ? 0 : ((int)damageStat.ComputeScore()), (accuracyStat == null) ? 0f : accuracyStat.ComputeScore(), (headshotStat == null) ? 0 : ((int)headshotStat.ComputeScore()), true, GameContext.Session.Preferences.Mode == ModelKind.DomBlocks, 0f, (blastRadiusStat == null) ? 0 : ((int)blastRadiusStat.ComputeScore()), helmetToggle != null && helmetToggle.ShowIcon, 1), new ItemEffects(Microsoft.Xna.Framework.Color.Gray, GameContext.Session.Preferences.Mode == ModelKind.DomBlocks, false, null), new SlotInfo((clipSizeStat == null) ? 1 : ((int)clipSizeStat.ComputeScore()), (clipCountStat == null) ? 0 : ((int)clipCountStat.ComputeScore()), tertiaryToggle != null && tertiaryToggle.ShowIcon, GameContext.Session.Preferences.Mode != ModelKind.DomBlocks), new ArenaLayout(false, (fireRateStat == null) ? 5000 : ((int)(1000f / fireRateStat.ComputeScore())), (pelletStat == null) ? 1 : ((int)pelletStat.ComputeScore()), 0, GameContext.Session.Preferences.Mode != ModelKind.CapturePoints && GameContext.Session.Preferences.Mode != ModelKind.DomBlocks, GameContext.Session.Preferences.Mode == ModelKind.CapturePoints), false),
			HasExtendedData = true
		};
		if (!string.IsNullOrEmpty(texturePath))
		{
			model.LoadOverrideTexture(texturePath);
		}
		model.WeaponType = WeaponModel2.WeaponTypes[weaponTypeIndex];
		// Each muzzle point is moved to its block center, shifted by SpawnOffset, and scaled by
		// 0.1*(v*0.9+0.1). At v=0.5 the factor is 0.055, so a point at x=10 with zero offset
		// becomes 10.5*0.055 = 0.5775.
		if (WorldManager.GunHandlePositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_MuzzleFlash))
		{
			foreach (GridPoint point in WorldManager.GunHandlePositions[WeldaVo.Guncraft.model.BlockType.XYZ_MuzzleFlash])
			{
				Microsoft.Xna.Framework.Vector3 vector = point.ToVector3() + new Microsoft.Xna.Framework.Vector3(0.5f, 0.5f, 0.5f);
				vector -= GameContext.Session.SpawnOffset;
				vector.X *= 0.1f * (scaleSlider.Value * 0.9f + 0.1f);
				vector.Y *= 0.1f * (scaleSlider.Value * 0.9f + 0.1f);
				vector.Z *= 0.1f * (scaleSlider.Value * 0.9f + 0.1f);
				model.Offsets.Add(vector);
			}
		}
		Microsoft.Xna.Framework.Graphics.VertexBuffer vertexBuffer = null;
		Microsoft.Xna.Framework.Graphics.IndexBuffer indexBuffer = null;
		// minLayer 1 is set before the rebuild. The mesh is centered on the first gun-handle point
		// with the same scale used for the offsets.
		ChunkMeshBuilder meshBuilder = new ChunkMeshBuilder(GameContext.GetDevice());
		meshBuilder.minLayer = 1;
		// Reads index 0 of the gun-handle list, so that list must hold at least one point.
		meshBuilder.RebuildWorldMesh(WorldManager.GunHandlePositions[WeldaVo.Guncraft.model.BlockType.XYZ_GunHandle][0].ToVector3(), 0.1f * (scaleSlider.Value * 0.9f + 0.1f), ref vertexBuffer, ref indexBuffer);
		model.SetBuffers(vertexBuffer, indexBuffer);
		GameContext.Session.HasPendingRespawn = false;
		// The world's test map is loaded from the executable directory. Special blocks are then
		// rebuilt before the player is placed on them.
		WorldManager.World.LoadMap(System.IO.Path.Combine(GameState2.GetExeDirectory(), ResourceStrings.ResolveString(474049538)));
		WorldManager.RebuildSpecialBlocks();
		GetScreenManager().RemoveScreen(this);
		Screen[] array = GetScreenManager().GetScreensSnapshot();
		foreach (Screen screen in array)
		{
			if (screen is DebugOverlay)
			{
				GetScreenManager().RemoveScreen(screen);
			}
		}
		// Replaces the preview placeholder under id 0, so the WeaponInstance built with id 0 uses
		// the new model.
		GameState2.SkinPackages.Put(0u, model);
		// Puts the player 1.5 above the first spawn point of that block type and centers the
		// player on it in x and z.
		GameContext.Session.GetLocalPlayer().SetPosition(WorldManager.SpawnPoints[WeldaVo.Guncraft.model.BlockType.XYZ_Spleef][0].ToVector3() + new Microsoft.Xna.Framework.Vector3(0.5f, 1.5f, 0.5f));
		GameContext.Session.GetLocalPlayer().Weapon = new WeaponInstance(0u, GameContext.Session.GetLocalPlayer());
		// Equipment is refreshed only when the equipped item id is not 0.
		if (GameContext.Session.GetLocalPlayer().GetEquippedItemId() != 0u)
		{
			GameContext.Session.GetLocalPlayer().RefreshEquipment(true);
		}
		GameContext.Session.GetLocalPlayer().Camera.CenterMouse();
		GameContext.HideMouse();
	}

	/// <summary>
	/// Checks the name, then the gun handle, then the muzzle points, then the texture (outside
	/// DomBlocks). The first failure sets statusMessage and returns false.
	/// </summary>
	private bool CanSave()
	{
		if (TextUtility.IsBlank(nameField.Text))
		{
			statusMessage = ResourceStrings2.NameMissingText();
			return false;
		}
		if (!WorldManager.GunHandlePositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_GunHandle))
		{
			statusMessage = ResourceStrings2.SpawnMissingText();
			return false;
		}
		if (!WorldManager.GunHandlePositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_MuzzleFlash))
		{
			statusMessage = ResourceStrings2.FlagMissingText();
			return false;
		}
		if (string.IsNullOrEmpty(texturePath) && GameContext.Session.Preferences.Mode != ModelKind.DomBlocks)
		{
			statusMessage = ResourceStrings2.TextureMissingText();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Validates, asks for a save path, and backs up a file already at that path by moving it to a
	/// name built with the current time and ticks. It then writes the model. Content is
	/// reinitialized and the screen goes back even if the write failed.
	/// </summary>
	internal void ShowSaveDialog(object sender, ClickEventArgs e)
	{
		if (!CanSave())
		{
			return;
		}
		System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
		saveFileDialog.InitialDirectory = GameState2.GetDocumentsDirectory();
		saveFileDialog.Filter = ResourceStrings.ResolveString(474049562);
		saveFileDialog.FilterIndex = 1;
		saveFileDialog.RestoreDirectory = true;
		System.Windows.Forms.SaveFileDialog saveFileDialog2 = saveFileDialog;
		if (saveFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
		{
			if (System.IO.File.Exists(saveFileDialog2.FileName))
			{
				string directoryName = System.IO.Path.GetDirectoryName(saveFileDialog2.FileName);
				string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog2.FileName);
				// Only PathTooLongException is caught around the move. Any other failure to move
				// leaves this handler.
				try
				{
					System.IO.File.Move(saveFileDialog2.FileName, string.Format(ResourceStrings.ResolveString(474067075), directoryName, fileNameWithoutExtension, System.DateTime.Now, ResourceStrings.ResolveString(474050510), System.DateTime.Now.Ticks));
				}
				catch (System.IO.PathTooLongException ex)
				{
					GameState2.Log.LogException(ex);
				}
			}
			try
			{
				WriteModelFile(saveFileDialog2.FileName);
			}
			catch (System.Exception exception)
			{
				GameState2.Log.LogException(exception);
				GameState2.Log.Flush();
				// A missing directory gets its own message. Every other write failure gets the
				// generic save-failed message.
				if (exception is System.IO.DirectoryNotFoundException)
				{
					GameState2.ShowMessage(ResourceStrings2.DirectoryMissingText(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
				}
				else
				{
					GameState2.ShowMessage(ResourceStrings2.SaveFailedText(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
				}
			}
			GameState2.InitializeContent();
			HandleBack(Microsoft.Xna.Framework.PlayerIndex.One);
		}
	}

	/// <summary>
	/// Writes the model as a gzip binary stream whose field order is fixed, starting with an int 7
	/// and the name. Any reader must consume the fields in exactly this order and with these types.
	/// Outside DomBlocks it then copies the texture next to the file, which needs a non-empty
	/// texturePath.
	/// </summary>
	internal void WriteModelFile(string path)
	{
		using (System.IO.FileStream fileStream = System.IO.File.Open(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
		{
			using (Ionic.Zlib.GZipStream gZipStream = new Ionic.Zlib.GZipStream(fileStream, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.Default, false))
			{
				System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(gZipStream);
				binaryWriter.Write(7);
				binaryWriter.Write(nameField.Text);
				binaryWriter.Write((clipSizeStat == null) ? 1 : ((int)clipSizeStat.ComputeScore()));
				binaryWriter.Write((clipCountStat == null) ? 0 : ((int)clipCountStat.ComputeScore()));
				binaryWriter.Write(GameContext.Session.Preferences.Mode == ModelKind.AIDom || (tertiaryToggle != null && tertiaryToggle.ShowIcon));
				binaryWriter.Write((byte)fireMode);
				binaryWriter.Write((fireRateStat == null) ? 5000 : ((int)(1000f / fireRateStat.ComputeScore())));
				binaryWriter.Write(900);
				binaryWriter.Write(5);
				binaryWriter.Write(5);
				binaryWriter.Write((reloadStat == null) ? 1000 : ((int)reloadStat.ComputeScore()));
				// The cast comes before the division, so this is integer division. A score of
				// 251.9 becomes 251 and then 125.
				binaryWriter.Write((reloadStat == null) ? 1000 : ((int)reloadStat.ComputeScore() / 2));
				binaryWriter.Write((equipStat == null) ? 1000 : ((int)equipStat.ComputeScore()));
				binaryWriter.Write((equipStat == null) ? 1000 : ((int)equipStat.ComputeScore() / 2));
				binaryWriter.Write(25);
				binaryWriter.Write(GameContext.Session.Preferences.Mode != ModelKind.DomBlocks);
				binaryWriter.Write((damageStat == null) ? 0 : ((int)damageStat.ComputeScore()));
				binaryWriter.Write(GameContext.Session.Preferences.Mode == ModelKind.DomBlocks);
				binaryWriter.Write((zoomStat == null) ? 1f : zoomStat.ComputeScore());
				binaryWriter.Write((accuracyStat == null) ? 0 : ((int)accuracyStat.ComputeScore()));
				binaryWriter.Write((pelletStat == null) ? 1 : ((int)pelletStat.ComputeScore()));
				binaryWriter.Write((headshotStat == null) ? 0 : ((int)headshotStat.ComputeScore()));
				binaryWriter.Write((blastRadiusStat == null) ? 0 : ((int)blastRadiusStat.ComputeScore()));
				binaryWriter.Write((projectileSpeedStat == null) ? 80f : ((int)projectileSpeedStat.ComputeScore()));
				binaryWriter.Write(helmetToggle != null && helmetToggle.ShowIcon);
				binaryWriter.Write(GameContext.Session.Preferences.Mode != ModelKind.CapturePoints && GameContext.Session.Preferences.Mode != ModelKind.DomBlocks);
				binaryWriter.Write(GameContext.Session.Preferences.Mode == ModelKind.CapturePoints);
				binaryWriter.Write((byte)GameContext.Session.Preferences.Mode);
				// The count is written first and then three scaled floats per point, using the
				// same center, offset and scale as SaveModelFile.
				binaryWriter.Write(WorldManager.GunHandlePositions[WeldaVo.Guncraft.model.BlockType.XYZ_MuzzleFlash].Count);
				foreach (GridPoint point in WorldManager.GunHandlePositions[WeldaVo.Guncraft.model.BlockType.XYZ_MuzzleFlash])
				{
					Microsoft.Xna.Framework.Vector3 vector = point.ToVector3() + new Microsoft.Xna.Framework.Vector3(0.5f, 0.5f, 0.5f);
					vector -= GameContext.Session.SpawnOffset;
					binaryWriter.Write(vector.X * 0.1f * (scaleSlider.Value * 0.9f + 0.1f));
					binaryWriter.Write(vector.Y * 0.1f * (scaleSlider.Value * 0.9f + 0.1f));
					binaryWriter.Write(vector.Z * 0.1f * (scaleSlider.Value * 0.9f + 0.1f));
				}
				binaryWriter.Write(secondaryToggle != null && secondaryToggle.ShowIcon);
				binaryWriter.Write(weaponTypeIndex);
				// The marker mesh follows as a vertex count and an index count. Each vertex is
				// written as position times the slider factor (without the extra 0.1) plus R, G
				// and B bytes, followed by every ushort index. Without markers, two zero counts
				// are written.
				if (GameContext.Session.MarkerVertices != null)
				{
					binaryWriter.Write(GameContext.Session.MarkerVertices.VertexCount);
					binaryWriter.Write(GameContext.Session.MarkerIndices.IndexCount);
					Microsoft.Xna.Framework.Graphics.VertexPositionColor[] array = new Microsoft.Xna.Framework.Graphics.VertexPositionColor[GameContext.Session.MarkerVertices.VertexCount];
					GameContext.Session.MarkerVertices.GetData(array);
					ushort[] array2 = new ushort[GameContext.Session.MarkerIndices.IndexCount];
					GameContext.Session.MarkerIndices.GetData(array2);
					Microsoft.Xna.Framework.Graphics.VertexPositionColor[] array3 = array;
					for (int j = 0; j < array3.Length; j++)
					{
						Microsoft.Xna.Framework.Graphics.VertexPositionColor vertexPositionColor = array3[j];
						binaryWriter.Write(vertexPositionColor.Position.X * (scaleSlider.Value * 0.9f + 0.1f));
						binaryWriter.Write(vertexPositionColor.Position.Y * (scaleSlider.Value * 0.9f + 0.1f));
						binaryWriter.Write(vertexPositionColor.Position.Z * (scaleSlider.Value * 0.9f + 0.1f));
						binaryWriter.Write(vertexPositionColor.Color.R);
						binaryWriter.Write(vertexPositionColor.Color.G);
						binaryWriter.Write(vertexPositionColor.Color.B);
					}
					ushort[] array4 = array2;
					foreach (ushort value in array4)
					{
						binaryWriter.Write(value);
					}
				}
				else
				{
					binaryWriter.Write(0);
					binaryWriter.Write(0);
				}
				binaryWriter.Flush();
				binaryWriter.Close();
				gZipStream.Close();
			}
			fileStream.Close();
		}
		// The copy runs after the model stream is closed. If the copy fails, the model file has
		// already been written.
		if (GameContext.Session.Preferences.Mode != ModelKind.DomBlocks)
		{
			string destFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path)) + ResourceStrings.ResolveString(474067929);
			System.IO.File.Copy(texturePath, destFileName, overwrite: true);
		}
	}

	/// <summary>
	/// The image is loaded only to check its size, then disposed. A 64x32 image is accepted and a
	/// 96x32 image is rejected as too large. File-not-found and invalid-operation errors set a
	/// load-failure message, and other exceptions propagate.
	/// </summary>
	internal void ShowTextureDialog(object sender, ClickEventArgs e)
	{
		System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
		openFileDialog.InitialDirectory = GameState2.GetExeDirectory();
		openFileDialog.Filter = ResourceStrings.ResolveString(474050376);
		openFileDialog.RestoreDirectory = true;
		System.Windows.Forms.OpenFileDialog openFileDialog2 = openFileDialog;
		if (openFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK && openFileDialog2.FileName != null)
		{
			try
			{
				using (System.IO.FileStream stream = System.IO.File.Open(openFileDialog2.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					Microsoft.Xna.Framework.Graphics.Texture2D texture2D = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(GameContext.GetDevice(), stream);
					if ((float)texture2D.Width <= maxTextureSize.X && (float)texture2D.Height <= maxTextureSize.Y)
					{
						texturePath = openFileDialog2.FileName;
						textureItem.SetText(GameContext.WithSuffix(ResourceStrings2.TextureLabel()) + System.IO.Path.GetFileName(texturePath));
					}
					else
					{
						statusMessage = ResourceStrings2.TextureTooLargeText();
					}
					texture2D.Dispose();
				}
			}
			catch (System.IO.FileNotFoundException)
			{
				statusMessage = ResourceStrings2.TextureLoadFailedText();
			}
			catch (System.InvalidOperationException)
			{
				statusMessage = ResourceStrings2.TextureLoadFailedText();
			}
		}
	}

	/// <summary>
	/// Hides the mouse before the base back handling runs.
	/// </summary>
	protected override void HandleBack(Microsoft.Xna.Framework.PlayerIndex playerIndex)
	{
		GameContext.HideMouse();
		base.HandleBack(playerIndex);
	}

	/// <summary>
	/// Raising a stat row costs its Step. The raise is refused when points are below Step or when
	/// the current level is above MaxLevel minus Step. With Step 2 and MaxLevel 8, levels up to 6
	/// may still be raised. A refused raise leaves statusMessage untouched.
	/// </summary>
	internal override void OnItemSelected(int entryIndex, Microsoft.Xna.Framework.PlayerIndex playerIndex)
	{
		ScoreDisplay stat = Menu.Items[entryIndex] as ScoreDisplay;
		if (stat != null)
		{
			if (points < stat.Step || stat.GetLevel() > stat.MaxLevel - stat.Step)
			{
				return;
			}
			points -= stat.Step;
		}
		statusMessage = string.Empty;
		base.OnItemSelected(entryIndex, playerIndex);
	}

	/// <summary>
	/// Keeps the headshot row's BaseValue equal to the damage row's computed score, so headshot
	/// values follow damage changes. The value is assigned only when it differs.
	/// </summary>
	internal override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		weaponView.UpdateAnimations(gameTime);
		scaleSlider.UpdateDrag();
		if (headshotStat != null && damageStat != null && headshotStat.BaseValue != damageStat.ComputeScore())
		{
			headshotStat.BaseValue = damageStat.ComputeScore();
		}
	}

	/// <summary>
	/// The preview spins at one radian per second. It is scaled by 2.25, flipped 180 degrees, and
	/// moved 12 forward, 2.25 down and 1 right. It is drawn with the slider's scale factor.
	/// </summary>
	internal override void Draw3(Microsoft.Xna.Framework.GameTime gameTime)
	{
		rotation = Microsoft.Xna.Framework.MathHelper.WrapAngle(rotation + (float)gameTime.ElapsedGameTime.TotalSeconds);
		Microsoft.Xna.Framework.Matrix bone = Microsoft.Xna.Framework.Matrix.CreateScale(2.25f) * (Microsoft.Xna.Framework.Matrix.CreateRotationY(rotation) * Microsoft.Xna.Framework.Matrix.CreateRotationY(Microsoft.Xna.Framework.MathHelper.ToRadians(180f))) * Microsoft.Xna.Framework.Matrix.CreateTranslation(Microsoft.Xna.Framework.Vector3.Forward * 12f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(Microsoft.Xna.Framework.Vector3.Down * 2.25f) * Microsoft.Xna.Framework.Matrix.CreateTranslation(Microsoft.Xna.Framework.Vector3.Right * 1f);
		weaponView.DrawWithTexture(gameTime, AcquisitionMethod.Crafty, bone, true, scaleSlider.Value * 0.9f + 0.1f);
		base.Draw3(gameTime);
		GetScreenManager().GetSpriteBatch().Begin();
		GetScreenManager().GetSpriteBatch().DrawString(Font, ResourceStrings2.StatsHeaderText(), new Microsoft.Xna.Framework.Vector2(223f, 204f), Microsoft.Xna.Framework.Color.White);
		GetScreenManager().GetSpriteBatch().DrawString(Font, ResourceStrings2.CostHeaderText(), new Microsoft.Xna.Framework.Vector2(543f, 204f), Microsoft.Xna.Framework.Color.White);
		GetScreenManager().GetSpriteBatch().DrawString(Font, ResourceStrings2.ResourceText037(), new Microsoft.Xna.Framework.Vector2(642f, 204f), Microsoft.Xna.Framework.Color.White);
		// The points and status lines are centered 45 and 75 pixels below Position, which
		// LoadContent sets.
		SpriteHelper.DrawCenteredString(GetScreenManager().GetSpriteBatch(), Font, GameContext.WithSuffix(ResourceStrings2.PointsLabel()) + points, Position + new Microsoft.Xna.Framework.Vector2(0f, 45f), Microsoft.Xna.Framework.Color.WhiteSmoke, Microsoft.Xna.Framework.Color.Black);
		SpriteHelper.DrawCenteredString(GetScreenManager().GetSpriteBatch(), Font, statusMessage, Position + new Microsoft.Xna.Framework.Vector2(0f, 75f), Microsoft.Xna.Framework.Color.Yellow, Microsoft.Xna.Framework.Color.DarkRed);
		scaleSlider.Draw(GetScreenManager().GetSpriteBatch(), 0f);
		GetScreenManager().GetSpriteBatch().End();
	}

	/// <summary>
	/// The cancel button lowers the selected stat by one Step and refunds that Step. A right click
	/// does the same for the visible stat row under the mouse and selects it. In both cases the
	/// level must be at least Step.
	/// </summary>
	internal override void HandleInput(InputSnapshot input)
	{
		base.HandleInput(input);
		if (input.WasCancelButtonPressed(GetControllingPlayer(), out var _) && Menu.Items.Count > Menu.selectedIndex)
		{
			ScoreDisplay stat = Menu.Items[Menu.selectedIndex] as ScoreDisplay;
			if (stat != null && stat.GetLevel() >= stat.Step)
			{
				stat.Decrease();
				points += stat.Step;
			}
		}
		if (InputBindings.IsMouseRightPressed() && Menu.Items.Count > 0)
		{
			// The loop runs from the first visible index up to, but not including,
			// GetLastVisibleIndex, and never past the item count.
			for (int i = Menu.GetFirstVisibleIndex(); i < Menu.GetLastVisibleIndex() && i < Menu.Items.Count; i++)
			{
				ScoreDisplay stat2 = Menu.Items[i] as ScoreDisplay;
				if (stat2 != null && ContainsPoint(stat2.Bounds, new Microsoft.Xna.Framework.Point(InputBindings.GetMousePosition().X, InputBindings.GetMousePosition().Y)) && stat2.GetLevel() >= stat2.Step)
				{
					Menu.selectedIndex = i;
					stat2.Decrease();
					points += stat2.Step;
				}
			}
		}
	}

	/// <summary>
	/// Builds a fresh GameOptions2 from the current rows and replaces Preferences with it.
	/// Unrelated field names hold each editor value, and an absent row stores 0. Mode is copied
	/// over unchanged, because the constructor and toggles index SlotStats with it.
	/// </summary>
	internal void StoreSettings()
	{
		GameOptions2 options = new GameOptions2();
		options.ScoreLimit = ((damageStat != null) ? damageStat.GetLevel() : 0);
		options.TimeLimit = ((accuracyStat != null) ? accuracyStat.GetLevel() : 0);
		options.RoundCount = ((headshotStat != null) ? headshotStat.GetLevel() : 0);
		options.RespawnDelay = ((fireRateStat != null) ? fireRateStat.GetLevel() : 0);
		options.FriendlyFire = primaryToggle != null && primaryToggle.ShowIcon;
		options.ShowHud = secondaryToggle != null && secondaryToggle.ShowIcon;
		options.MaxPlayers = ((zoomStat != null) ? zoomStat.GetLevel() : 0);
		options.MinPlayers = ((reloadStat != null) ? reloadStat.GetLevel() : 0);
		options.KillLimit = ((equipStat != null) ? equipStat.GetLevel() : 0);
		options.AssistPoints = ((pelletStat != null) ? pelletStat.GetLevel() : 0);
		// Without a tertiary toggle, the flag is true only in AIDom, which matches what
		// WriteModelFile writes.
		options.AllowVoting = ((tertiaryToggle != null) ? tertiaryToggle.ShowIcon : (GameContext.Session.Preferences.Mode == ModelKind.AIDom));
		options.StartingCash = ((clipSizeStat != null) ? clipSizeStat.GetLevel() : 0);
		options.CashPerKill = ((clipCountStat != null) ? clipCountStat.GetLevel() : 0);
		options.AutoBalance = GameContext.Session.Preferences.Mode == ModelKind.DomBlocks;
		options.WarmupSeconds = ((blastRadiusStat != null) ? blastRadiusStat.GetLevel() : 0);
		options.CooldownSeconds = ((projectileSpeedStat != null) ? projectileSpeedStat.GetLevel() : 0);
		options.ShowNames = helmetToggle != null && helmetToggle.ShowIcon;
		options.Sensitivity = scaleSlider.Value;
		options.PlayerName = texturePath;
		options.Difficulty = weaponTypeIndex;
		options.Mode = GameContext.Session.Preferences.Mode;
		options.Map = fireMode;
		GameContext.Session.Preferences = options;
	}
}
