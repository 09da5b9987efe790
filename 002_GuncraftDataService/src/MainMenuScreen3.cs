/*
 * Builds the in-session pause menu. Its entries depend on whether the local player is spawned, on
 * ranked status, game mode, team and pause state, and on which session flag picks the editor
 * variant. Handlers push further screens, reset world and HUD state, or go through StartGame,
 * which exits every screen and then chooses a main menu or lobby. Draw3 adds a framed backdrop
 * when the player is not spawned. Below the base panel it also draws block statistics or an error
 * text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft.model;

/// <summary>
/// Menu shown over a running game or editor session.
/// </summary>
internal sealed class MainMenuScreen3 : CaptionPanel
{
	/// <summary>
	/// Set only by OnStartMatch when grip blocks are missing. Draw3 shows it whenever it is not
	/// null.
	/// </summary>
	private string errorMessage;

	#region Initialization

	internal MainMenuScreen3() : base(string.Empty)
	{
		BuildMenu();
	}

	internal override void BuildMenu()
	{
		// Clearing first lets BuildMenu run again without duplicating entries.
		Menu.Items.Clear();
		if (GameContext.Session.GetLocalPlayer().IsSpawned)
		{
			if (!GameState.IsPaused)
			{
				AddItem(ResourceStrings2.RoundText(), new EventHandler<ClickEventArgs>(OnShowRound));
			}
			if (!GameState.Session.IsRanked)
			{
				// Because && binds tighter than ||, the shop is offered in any mode other than
				// LavaSurvival and Race, and in those two modes only to team 0.
				if (GameState.Session.Mode != GameMode.LavaSurvival && GameState.Session.Mode != GameMode.Race || GameContext.Session.GetLocalPlayer().Team == 0)
				{
					if (!GameState.IsPaused && !GameContext.Session.GetLocalPlayer().IsDeadState)
					{
						// The shop also needs the frame timer to be stopped, unless the player is
						// a spectator.
						if (!GameContext.Session.FrameTimer.IsRunning || GameContext.Session.GetLocalPlayer().Team == Team.XYZ_Spectator)
						{
							AddItem(ResourceStrings2.ShopText(), new EventHandler<ClickEventArgs>(OnOpenShop));
						}
					}
				}
			}
			AddItem(ResourceStrings2.SettingsText(), (sender, e) =>
			{
				GetScreenManager().AddScreen(new DebugOverlay(), PlayerIndex.One);
				GetScreenManager().AddScreen(new SettingsScreen(), PlayerIndex.One);
			});
			if (GameContext.Session.Config.IsHost && !GameContext.Session.IsKeyboardEnabled)
			{
				AddItem(ResourceStrings2.OptionsText(), new EventHandler<ClickEventArgs>(OnOptionsRequested));
			}
			Text = ResourceStrings2.PausedTitleText();
		}
		else
		{
			// When the player is not spawned, no title is set and the list moves to a fixed spot.
			// Draw3 frames the list there.
			Menu.ListPosition.Y = 235f;
			Menu.ListPosition.X = 565f;
		}
		// Only the first matching case adds editor entries: a pending map name, then
		// HasPendingRespawn, then IsChatOpen, and otherwise the generic editor items.
		if (GameState.IsPaused && GameContext.Session.IsConnected)
		{
			if (!string.IsNullOrEmpty(GameContext.Session.MapName))
			{
				AddItem(ResourceStrings2.JoinSessionText(), new EventHandler<ClickEventArgs>(OnJoinBySession));
			}
			else if (GameContext.Session.HasPendingRespawn)
			{
				AddItem(ResourceStrings2.LeaveModelEditorText(), new EventHandler<ClickEventArgs>(OnHostGameRequested));
				if (GameContext.Session.IsKeyboardEnabled)
				{
					AddItem(ResourceStrings2.SaveModelText(), new EventHandler<ClickEventArgs>(OnJoinGame));
					AddItem(ResourceStrings2.NewText(), (sender, e) =>
					{
						// Starts a fresh model: grip positions, player state, preferences and
						// background colour are reset before the menu is closed.
						WorldManager.GunHandlePositions.Clear();
						GameContext.Session.HasPendingRespawn = true;
						GameContext.Session.GetLocalPlayer().IsCrouching = false;
						GameContext.Session.GetLocalPlayer().IsSprinting = false;
						GameContext.Session.GetLocalPlayer().ResetState();
						GameContext.Session.Preferences = new GameOptions2();
						WorldManager.BackgroundColor = new Vector4(1f, 1f, 1f, 1f);
						ResetGameState();
						OnBackRequested(sender, e);
					});
					AddItem(ResourceStrings2.ResourceText050(), new EventHandler<ClickEventArgs>(OnStartMatch));
				}
			}
			else if (GameContext.Session.IsChatOpen)
			{
				AddItem(ResourceStrings2.LeaveMapEditorText(), new EventHandler<ClickEventArgs>(OnHostGameRequested));
				if (GameContext.Session.IsKeyboardEnabled)
				{
					AddItem(ResourceStrings2.SaveMapText(), new EventHandler<ClickEventArgs>(OnJoinGame));
					AddItem(ResourceStrings2.NewText(), new EventHandler<ClickEventArgs>(OnSpectate));
				}
			}
			else
			{
				AddItem(ResourceStrings2.LeaveEditorText(), new EventHandler<ClickEventArgs>(OnHostGameRequested));
				// Same as the leave entry, except that keepWorld is false.
				AddItem(ResourceStrings2.LeaveWithoutSavingText(), (sender, e) => ResetAndNavigate(sender, e, false));
				if (GameContext.Session.IsKeyboardEnabled)
				{
					AddItem(ResourceStrings2.SaveWorldText(), new EventHandler<ClickEventArgs>(OnJoinGame));
					AddItem(ResourceStrings2.ExclusiveContentText(), new EventHandler<ClickEventArgs>(OnQuitRequested));
					AddItem(ResourceStrings2.WorldsText(), new EventHandler<ClickEventArgs>(OnOpenCredits));
				}
			}
		}
		// Resume and Exit are always the last two entries, whichever branch ran.
		AddItem(ResourceStrings2.ResumeText(), new EventHandler<ClickEventArgs>(OnBackRequested));
		AddItem(ResourceStrings2.ExitText(), new EventHandler<ClickEventArgs>(OnExitRequested));
	}
	#endregion

	#region Update and Draw
	internal override void LoadContent()
	{
		base.LoadContent();
		// Item fonts are applied after the base content is loaded.
		ApplyItemFonts();
	}

	private void OnShowRound(object sender, ClickEventArgs e)
	{
		RoundScreen roundScreen = new RoundScreen();
		GetScreenManager().AddScreen(roundScreen, GetControllingPlayer());
		ExitScreen();
	}

	/// <summary>
	/// Asks the player to confirm leaving the session.
	/// </summary>
	private void OnExitRequested(object sender, ClickEventArgs e)
	{
		// The ranked warning goes in front of the confirm text only for a connected, non-host
		// player who is not a spectator.
		string message = string.Empty;
		if (GameState.Session.IsRanked)
		{
			if (!GameContext.Session.Config.IsHost && GameContext.Session.IsConnected && GameContext.Session.GetLocalPlayer().Team != Team.XYZ_Spectator)
			{
				message = ResourceStrings2.RankedLeaveWarningText();
			}
		}
		message += ResourceStrings2.ExitConfirmText();
		EventBridge confirmDialog = new EventBridge(message, ResourceStrings2.YesText(), ResourceStrings2.NoText());
		// In this state, confirming opens a second dialog. Yes there opens MenuScreen(true, true),
		// and No goes straight to StartGame.
		if (GameState.IsPaused && GameContext.Session.IsPlayingIntro && string.IsNullOrEmpty(GameContext.Session.MapName))
		{
			confirmDialog.AddTriggered((confirmSender, confirmArgs) =>
			{
				EventBridge saveDialog = new EventBridge(ResourceStrings2.SaveChangesText(), ResourceStrings2.YesText(), ResourceStrings2.NoText());
				saveDialog.AddTriggered((saveSender, saveArgs) =>
				{
					GetScreenManager().AddScreen(new MenuScreen(true, true), saveArgs.GetPlayerIndex());
				});
				saveDialog.AddReleased(new EventHandler<ClickEventArgs>(OnStartConfirmed));
				GetScreenManager().AddScreen(saveDialog, GetControllingPlayer());
			});
		}
		else
		{
			confirmDialog.AddTriggered(new EventHandler<ClickEventArgs>(OnStartConfirmed));
		}
		GetScreenManager().AddScreen(confirmDialog, GetControllingPlayer());
	}

	protected override void HandleBack(PlayerIndex playerIndex)
	{
		base.HandleBack(playerIndex);
		// CloseMenu hides the mouse and removes this screen at once.
		CloseMenu();
	}

	private void CloseMenu()
	{
		GameContext.HideMouse();
		GetScreenManager().RemoveScreen(this);
	}

	private void OnStartConfirmed(object sender, ClickEventArgs e)
	{
		StartGame(e.GetPlayerIndex());
	}

	internal void StartGame(PlayerIndex playerIndex)
	{
		// The skin package with key 0 is removed, and MapName cleared, only when both exist.
		if (GameContext.Session.MapName != null && GameState2.SkinPackages.Find(0u) != null)
		{
			GameState2.SkinPackages.Remove(0u);
			GameContext.Session.MapName = null;
		}
		GameState2.Log.Info(ResourceStrings.ResolveString(474043090));
		GameContext.Session.Disconnect(ResourceStrings.ResolveString(474083941));
		bool roundTimerShown = false;
		// Iterating a snapshot lets each screen exit during the loop. The loop also records
		// whether a RoundTimerHud was open.
		foreach (Screen screen in GetScreenManager().GetScreensSnapshot())
		{
			if (screen is RoundTimerHud)
			{
				roundTimerShown = true;
			}
			screen.ExitScreen();
		}
		// DebugOverlay is added first. Then a round timer leads to MainMenuScreen2 with the
		// default block types restored. Otherwise a non-local config leads to LobbyScreen, and
		// anything else to MainMenuScreen2.
		GetScreenManager().AddScreen(new DebugOverlay(), playerIndex);
		if (roundTimerShown)
		{
			GetScreenManager().AddScreen(new MainMenuScreen2(), playerIndex);
			WorldManager.DefaultBlockTypes.CopyTo(WorldManager.ActiveBlockTypes, 0);
			return;
		}
		if (!GameContext.Session.Config.IsLocal)
		{
			GetScreenManager().AddScreen(new LobbyScreen(), playerIndex);
			return;
		}
		GetScreenManager().AddScreen(new MainMenuScreen2(), playerIndex);
	}

	internal override void Draw3(GameTime gameTime)
	{
		SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
		if (!GameContext.Session.GetLocalPlayer().IsSpawned)
		{
			spriteBatch.Begin();
			// The black fill is padded 10 pixels around the list and the lime frame 14 pixels.
			// With the list at (565, 235), the fill starts at (555, 225).
			SpriteHelper.FillRect(spriteBatch, new Rectangle((int)Menu.ListPosition.X - 10, (int)Menu.ListPosition.Y - 10, (int)Menu.GetMaxItemExtent() + 20, Menu.GetTotalExtent() + 20), Color.Black);
			SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle((int)Menu.ListPosition.X - 14, (int)Menu.ListPosition.Y - 14, (int)Menu.GetMaxItemExtent() + 28, Menu.GetTotalExtent() + 28), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
			// The base draw is told the panel is hidden while this backdrop stands in for it.
			IsPanelVisible = false;
			spriteBatch.End();
		}
		else
		{
			IsPanelVisible = true;
		}
		base.Draw3(gameTime);
		if (GameContext.Session.IsChatOpen)
		{
			spriteBatch.Begin();
			// Two lines stack up from y = 540. Weight is shown as a quarter of SolidBlockWeight,
			// at least 1, then truncated: 10 gives 2.5, shown as 2, and 2 gives 0.5, raised to 1.
			SpriteHelper.DrawOutlinedString(spriteBatch, HighlightFont, GameContext.WithSuffix(ResourceStrings2.BlockCountText()) + WorldManager.SolidBlockCount, new Vector2(Menu.ListPosition.X, (float)(540 - HighlightFont.LineSpacing)), Color.White, Color.Black);
			SpriteHelper.DrawOutlinedString(spriteBatch, HighlightFont, GameContext.WithSuffix(ResourceStrings2.BlockWeightText()) + (int)Math.Max(WorldManager.SolidBlockWeight * 0.25f, 1f), new Vector2(Menu.ListPosition.X, (float)(540 - 2 * HighlightFont.LineSpacing)), Color.White, Color.Black);
			spriteBatch.End();
		}
		if (errorMessage != null)
		{
			spriteBatch.Begin();
			// The error is right-aligned at x = 1087, 30 pixels below the top of the list.
			SpriteHelper.DrawRightAlignedString(spriteBatch, HighlightFont, errorMessage, new Vector2(1087f, Menu.ListPosition.Y + 30f), Color.Yellow, Color.Red);
			spriteBatch.End();
		}
	}

	internal void OnHostGameRequested(object sender, ClickEventArgs e)
	{
		ResetAndNavigate(sender, e, true);
	}

	internal void ResetAndNavigate(object sender, ClickEventArgs e, bool keepWorld)
	{
		// TeamAnchor and BoundaryAxes are saved and restored around the two update calls, so those
		// calls leave both values unchanged.
		GridPoint teamAnchor = WorldManager.TeamAnchor;
		WorldManager.AxisFlags boundaryAxes = WorldManager.BoundaryAxes;
		WorldManager.UpdateTrebuchetState();
		WorldManager.UpdateSpawnState();
		WorldManager.TeamAnchor = teamAnchor;
		WorldManager.BoundaryAxes = boundaryAxes;
		OnBackRequested(sender, e);
		// The menu is closed first. Then a MenuScreen is added that carries the keepWorld choice.
		GetScreenManager().AddScreen(new MenuScreen(false, keepWorld), PlayerIndex.One);
	}

	internal void OnJoinGame(object sender, ClickEventArgs e)
	{
		WorldManager.World.ShowSaveDialog(GameContext.Session.GetLocalPlayer());
		OnBackRequested(sender, e);
	}

	internal void OnSpectate(object sender, ClickEventArgs e)
	{
		// A pending model-editor state is cleared and the default block types restored. Then
		// IsChatOpen is set, which picks the map-editor branch the next time BuildMenu runs.
		if (GameContext.Session.HasPendingRespawn)
		{
			GameContext.Session.HasPendingRespawn = false;
			WorldManager.DefaultBlockTypes.CopyTo(WorldManager.ActiveBlockTypes, 0);
		}
		GameContext.Session.IsChatOpen = true;
		ResetGameState();
		OnBackRequested(sender, e);
	}

	internal void OnStartMatch(object sender, ClickEventArgs e)
	{
		// Both a grip and a muzzle-flash position are needed. Otherwise the error text is set and
		// the menu stays open.
		if (WorldManager.GunHandlePositions.ContainsKey(BlockType.XYZ_GunHandle) && WorldManager.GunHandlePositions.ContainsKey(BlockType.XYZ_MuzzleFlash))
		{
			GameContext.Session.CreateWorldMesh();
			GetScreenManager().AddScreen(new DebugOverlay(), GetControllingPlayer());
			// Skin mode leads to MainMenuScreen4, and any other mode to ModelEditorScreen.
			if (GameContext.Session.Preferences.Mode == ModelKind.Skin)
			{
				GetScreenManager().AddScreen(new MainMenuScreen4(), GetControllingPlayer());
			}
			else
			{
				GetScreenManager().AddScreen(new ModelEditorScreen(), GetControllingPlayer());
			}
			OnBackRequested(sender, e);
			return;
		}
		errorMessage = ResourceStrings2.MissingGripsText();
	}

	internal void OnJoinBySession(object sender, ClickEventArgs e)
	{
		ProjectileManager.SyncProjectileStates();
		GameContext.Session.HasPendingRespawn = true;
		GameContext.Session.GetLocalPlayer().IsCrouching = false;
		GameContext.Session.GetLocalPlayer().IsSprinting = false;
		GameContext.Session.GetLocalPlayer().ResetState();
		ResetGameState();
		string sessionName = GameContext.Session.MapName;
		// The name is read and then cleared before loading, so BuildMenu no longer offers the join
		// entry.
		GameContext.Session.MapName = null;
		// The schematic is placed at the centre of chunk 1000 on X and Z at height 0. If
		// ChunkSize.X were 16, x would be 16000 + 8 = 16008.
		WorldManager.World.LoadSchematic(sessionName, new GridPoint((uint)(1000 * Chunk.ChunkSize.X + Chunk.ChunkSize.X / 2), 0u, (uint)(1000 * Chunk.ChunkSize.Z + Chunk.ChunkSize.Z / 2)));
		// A player in mode 0 is switched to the knife.
		if (GameContext.Session.GetLocalPlayer().GetMode() == 0)
		{
			GameContext.Session.GetLocalPlayer().SwitchToKnife(true);
		}
		// OnStartMatch either opens the editor or sets the error text. Package 0 is removed in
		// both cases.
		OnStartMatch(sender, e);
		GameState2.SkinPackages.Remove(0u);
	}

	internal void ResetGameState()
	{
		WorldManager.ClearSpecialBlocks();
		WorldManager.World.ResetChunkIndex();
		GameContext.Session.Hud.Reset();
	}

	internal void OnOpenShop(object sender, ClickEventArgs e)
	{
		GetScreenManager().AddScreen(new ShopScreen(), PlayerIndex.One);
		ExitScreen();
	}

	internal void OnQuitRequested(object sender, ClickEventArgs e)
	{
		// Preorder owners get the exclusive content. Everyone else gets a message box.
		if (GameSession.IsPreorderOwner)
		{
			GameContext.Session.OpenExclusiveContent();
			return;
		}
		System.Windows.Forms.MessageBox.Show(ResourceStrings.ResolveString(474043022), ResourceStrings.ResolveString(474042920));
	}

	internal void OnOptionsRequested(object sender, ClickEventArgs e)
	{
		GameContext.Session.OpenOptions();
		OnBackRequested(sender, e);
	}

	internal void OnOpenCredits(object sender, ClickEventArgs e)
	{
		WorldMenu worldMenu = new WorldMenu();
		GetScreenManager().AddScreen(worldMenu, GetControllingPlayer());
		// This menu is removed at once instead of through ExitScreen.
		GetScreenManager().RemoveScreen(this);
	}

	internal override void HandleInput(InputSnapshot input)
	{
		base.HandleInput(input);
		if (input.WasStartOrEscapePressed(GetControllingPlayer()))
		{
			PlayerIndex? controllingPlayer = GetControllingPlayer();
			// Start or Escape closes the menu through HandleBack. With no controlling player,
			// PlayerIndex.One is used.
			HandleBack(controllingPlayer.HasValue ? controllingPlayer.Value : PlayerIndex.One);
		}
	}
	#endregion
}
