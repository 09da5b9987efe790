/*
 * Draws the block-slot column, a list of up to four players, crack overlays that fade in as the
 * local player's life drops, eight border pieces around a fixed area, the weapon icon and the ammo
 * panel. It also handles the input that moves through block groups and items and assigns a block
 * to the build tool. The draw methods share layout rectangles held on the class:
 * DrawSelectedWeapon places topPanelArea against ammoPanelRect as DrawAmmoPanel left it, and
 * DrawTopEntries places its rows under topPanelArea. DrawGridTiles and UpdateTierEffects share
 * isPaused and lastFilledCount: the drawer sets isPaused when life is not below its start value,
 * and the updater then recomputes the damage tier and stamps cracks into the player's CrackGrid.
 * Input handling keeps SelectedIndex (group) and CursorIndex (item) in step, and resets the cursor
 * whenever the group changes.
 */
using System;
using System.Collections.Generic;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class HudRenderer
{
	// Private
	private void DrawBlockSlots(SpriteBatch spriteBatch)
	{
		BouncePad bouncePad = null;

		// Nothing is drawn unless the session's slot flag is on, and the whole layout is
		// recomputed on each call.
		if (GameState.Session.ShowBlockSlots)
		{
			int xPadding = 10;
			// availableSize is 225 + 20 = 245 pixels. It is the column height and is also used to
			// scale the charge bar.
			int availableSize = 225 + (xPadding * 2);

			// The column is 75 wide and 245 high, and its bottom ends 74 pixels above
			// AnchorBounds.Top, because Top is AnchorBounds.Top - 64 - 255.
			this.Bounds = new Rectangle(
				(this.RightEdge - 20) - SpriteAtlas.SlotBackground.Width + 32,
				this.AnchorBounds.Top - 64 - (availableSize + xPadding),
				75,
				availableSize);

			// Slot 0 is the lowest at Y + 170, slot 1 is at Y + 85 and slot 2 is at Y, so each
			// step is 75 pixels plus the 10-pixel padding. The loop below indexes these positions
			// by weapon-slot index.
			menuPoints[0] = new Vector2(Bounds.X, Bounds.Y + 150 + (xPadding * 2));
			menuPoints[1] = new Vector2(Bounds.X, Bounds.Top + 75 + (xPadding));
			menuPoints[2] = new Vector2(Bounds.X, Bounds.Top);

			this.DrawSideIcons(spriteBatch);
			// Each frame is offset 6 left and 5 up from its slot and tinted with the local
			// player's name color.
			spriteBatch.Draw(
				SpriteHelper.secondaryTexture,
				menuPoints[0] - new Vector2(6, 5),
				SpriteAtlas.SlotFrame,
				GetLocalPlayer().GetNameColor());
			spriteBatch.Draw(
				SpriteHelper.secondaryTexture,
				menuPoints[1] - new Vector2(6, 5),
				SpriteAtlas.SlotFrame,
				GetLocalPlayer().GetNameColor());
			spriteBatch.Draw(
				SpriteHelper.secondaryTexture,
				menuPoints[2] - new Vector2(6, 5),
				SpriteAtlas.SlotFrame,
				GetLocalPlayer().GetNameColor());

			// Null entries in WeaponSlots are skipped entirely.
			for (int index = 0; index < GameContext.Session.GetLocalPlayer().WeaponSlots.Length; ++index)
			{
				var slot = GameContext.Session.GetLocalPlayer().WeaponSlots[index];

				if (slot != null)
				{
					// An item type of None draws no icon, but the label, debug, outline and charge
					// checks below still run on slot.Item.
					if (slot.Item.ItemType != VehicleKind.None)
					{
						if (slot.IsOwned || slot.IsActive)
						{
							// An active Pandora's box shows the icon of the entry it is cycling
							// on. cycleIndex picks an element of PandorasBoxEffect.items, and that
							// element's byte value indexes ItemIcons.
							if (slot.Item.ItemType == VehicleKind.XYZ_PandorasBox && slot.IsActive)
							{
								spriteBatch.Draw(SpriteHelper.secondaryTexture, menuPoints[index], SpriteAtlas.ItemIcons[(byte)PandorasBoxEffect.items[((PandorasBoxEffect)slot.Item).cycleIndex]], Color.White);
							}
							else
							{
								// Otherwise the item type's byte value indexes the icon table
								// directly.
								spriteBatch.Draw(SpriteHelper.secondaryTexture, menuPoints[index], SpriteAtlas.ItemIcons[(byte)slot.Item.ItemType], Color.White);
							}
						}
					}

					// An owned selectable item gets a status label. An active one shows the active
					// label in green. An inactive one is dimmed by a half-opaque black 69x69
					// square, inset 3 pixels inside the 75-pixel slot, and shows the ready label.
					if (slot.Item.IsSelectable() && slot.IsOwned)
					{
						if (slot.IsActive)
						{
							SpriteHelper.DrawOutlinedString(
								spriteBatch,
								Font,
								ResourceStrings2.GetActiveLabel(),
								menuPoints[index] + new Vector2(10, 10),
								Color.LightGreen,
								Color.DarkGreen);
						}
						else
						{
							SpriteHelper.FillRect(
								spriteBatch,
								new Rectangle((int)menuPoints[index].X + 3, (int)menuPoints[index].Y + 3, 69, 69),
								Color.Black * 0.5f);
							SpriteHelper.DrawOutlinedString(
								spriteBatch,
								Font,
								ResourceStrings2.GetReadyLabel(),
								menuPoints[index] + new Vector2(10, 10),
								Color.LightGray,
								Color.Black);
						}
					}

					// With the debug overlay on, the item's maxStock is printed 50 pixels down in
					// the slot, after a resolved label.
					if (GameContext.GetGame().GetScreenManager().IsDebugOverlayOn() && slot.Item.ItemType != VehicleKind.None)
					{
						SpriteHelper.DrawOutlinedString(
							spriteBatch,
							Font,
							ResourceStrings.ResolveString(474062520) + slot.Item.maxStock,
							menuPoints[index] + new Vector2(10, 50),
							Color.White,
							Color.Black);
					}

					// The outline covers the full 75x75 slot, and only owned items that are not
					// deployable get one.
					if (GameState.Session.ShowSlotOutlines && slot.IsOwned && !Entity.IsDeployable(slot.Item.ItemType))
					{
						spriteBatch.Draw(
							SpriteHelper.secondaryTexture,
							new Rectangle((int)menuPoints[index].X, (int)menuPoints[index].Y, 75, 75),
							SpriteAtlas.SlotOutline,
							Color.White);
					}

					// The charge bar appears only for an active jetpack item while the player's
					// current behaviour is a BouncePad. Any other behaviour draws no bar.
					if (slot.IsActive && slot.Item is JetpackItem)
					{
						bouncePad = GameContext.Session.GetLocalPlayer().GetBehaviour() as BouncePad;

						if (null != bouncePad)
						{
							// The height is one slot's share of the column, scaled by the charge
							// percent, minus 5. With three slots and a charge of 50: 245 / 3 = 81
							// (integer division), 81 * 50 / 100 = 40.5, truncated to 40, minus 5
							// gives 35.
							int indicatorHeight = (int)(availableSize / GameContext.Session.GetLocalPlayer().WeaponSlots.Length * bouncePad.GetJumpCharge() / 100f) - 5;
							// The bar sits 20 pixels left of the slot. Its bottom is fixed at 245
							// / 3 - 5 = 76 pixels below the slot's top, so a larger height grows
							// it upward.
							Rectangle indicatorRect = new Rectangle(
								(int)(menuPoints[index].X - 20f),
								(int)menuPoints[index].Y + (availableSize / 3 - 5) - indicatorHeight,
								10,
								indicatorHeight);

							SpriteHelper.FillRect(spriteBatch, indicatorRect, Color.Yellow);
						}
					}
				}
			}
		}
	}

	private void DrawTopEntries(SpriteBatch spriteBatch)
	{
		// The caller's batch is ended and restarted with opaque blending for the portraits. Each
		// End flushes what was queued, so this method must be entered with a batch open, and it
		// leaves a default batch open on return.
		spriteBatch.End();
		spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

		List<PlayerCharacter> players = new List<PlayerCharacter>();

		// Only players that are not eliminated, not paused and connected take part.
		foreach (PlayerCharacter player in GameContext.Session.Players.Values)
		{
			if (player.IsEliminated)
				continue;

			if (!player.IsPaused && player.IsConnected)
			{
				players.Add(player);
			}
		}

		// defaultComparer sets the order, and the first four entries after sorting are shown.
		players.Sort(defaultComparer);

		// The rows start 50 pixels under topPanelArea and in line with the slot column. Each
		// portrait is drawn at twice the size of cellBounds.
		Rectangle entryRectangle = new Rectangle(
			RightEdge - 20 - SpriteAtlas.SlotBackground.Width,
			topPanelArea.Bottom + 50,
			cellBounds.Width * 2,
			cellBounds.Height * 2);
		// The height of a resolved sample string sets the spacing used for the name labels.
		int textHeight = (int)Font.MeasureString(ResourceStrings.ResolveString(474087354)).Y;

		for (int entryIndex = 0; entryIndex < 4 && entryIndex < players.Count; entryIndex++)
		{
			// A player with no diffuse texture draws nothing but still uses up its row, because
			// the Y step below runs regardless.
			if (players[entryIndex].Animator.DiffuseTexture != null)
			{
				// cellBounds selects which region of the player's animation texture is shown as
				// the portrait.
				spriteBatch.Draw(
					players[entryIndex].Animator.DiffuseTexture,
					entryRectangle,
					cellBounds,
					Color.White);
				// The name is drawn in a batch with default settings. The opaque batch is then
				// reopened for the next portrait, and each End flushes its part in order.
				spriteBatch.End();
				spriteBatch.Begin();
				spriteBatch.DrawString(
					Font,
					players[entryIndex].Profile.Name,
					new Vector2(
						entryRectangle.Left,
						entryRectangle.Bottom + textHeight / 2),
					players[entryIndex].GetNameColor());
				spriteBatch.End();
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
			}

			// Each row advances by twice the cell height plus twice the text height, which leaves
			// room for the name under the portrait.
			entryRectangle.Y += (cellBounds.Height + textHeight) * 2;
		}

		// Reopens a default batch so the caller can keep drawing after this returns.
		spriteBatch.End();
		spriteBatch.Begin();
	}

	private void DrawGridTiles(SpriteBatch spriteBatch)
	{
		// Cracks are skipped while the vehicle is a hover drone or a rotating turret, except in
		// race mode, where the vehicle is not checked.
		if ((!(GetLocalPlayer().Vehicle is HoverDroneVehicle) && !(GetLocalPlayer().Vehicle is RotatingTurret)) || GameState.Session.Mode == GameMode.Race)
		{
			int cycles;
			int initialLife = GameContext.Session.GetLocalPlayer().InitialLife;
			int remainingLife = GameContext.Session.GetLocalPlayer().RemainingLife;

			// Cracks draw only once life is below its starting value. Otherwise isPaused is set,
			// which makes the next UpdateTierEffects call re-evaluate the tiers.
			if (remainingLife < initialLife)
			{
				for (cycles = 0; cycles < GetLocalPlayer().CrackGrid.GetLength(0); cycles++)
				{
					for (int innerCycles = 0; innerCycles < GetLocalPlayer().CrackGrid.GetLength(1); innerCycles++)
					{
						// Each cell value v packs two choices. (v - 1) % 3 + 1 picks the sprite,
						// and (v - 1) / 3 + 1 picks the threshold group. For v = 8, the sprite is
						// 7 % 3 + 1 = 2 (CrackTileMedium) and the group is 7 / 3 + 1 = 3. A zero
						// cell gives sprite 0, which matches no case, so nothing is drawn.
						int checkType = (GetLocalPlayer().CrackGrid[cycles, innerCycles] - 1) % 3 + 1;
						int typeChoser = (GetLocalPlayer().CrackGrid[cycles, innerCycles] - 1) / 3 + 1;

						int threshold;

						// The threshold is three quarters of initial life for group 1, half for
						// group 2, a quarter for group 3 and zero for group 4. Any other group
						// uses the full initial life.
						switch (typeChoser)
						{
							default:
								threshold = initialLife;
								break;
							case 1:
								threshold = 3 * initialLife / 4;
								break;
							case 2:
								threshold = initialLife / 2;
								break;
							case 3:
								threshold = initialLife / 4;
								break;
							case 4:
								threshold = 0;
								break;
						}

						// A tile fades in over the quarter of life just above its threshold. With
						// initialLife 100 and a threshold of 50, the alpha is 1 - 25/25 = 0 at 75
						// remaining and 1 - 10/25 = 0.6 at 60, and at 50 or below it is clamped to
						// 1.
						float alphaMultiplier = Math.Min(1f,
															Math.Max(0f,
																1f - (float)(remainingLife - threshold) / (float)(initialLife / 4)));

						switch (checkType)
						{
							case 1:
								// Every variant is placed on the same grid: the cell index times
								// the CrackTile size.
								spriteBatch.Draw(
									SpriteHelper.secondaryTexture,
									new Rectangle(cycles * SpriteAtlas.CrackTile.Width, innerCycles * SpriteAtlas.CrackTile.Height, SpriteAtlas.CrackTile.Width, SpriteAtlas.CrackTile.Height),
									SpriteAtlas.CrackTile,
									Color.White * alphaMultiplier);
								break;
							case 2:
								spriteBatch.Draw(
									SpriteHelper.secondaryTexture,
									new Rectangle(cycles * SpriteAtlas.CrackTile.Width, innerCycles * SpriteAtlas.CrackTile.Height, SpriteAtlas.CrackTile.Width, SpriteAtlas.CrackTile.Height),
									SpriteAtlas.CrackTileMedium,
									Color.White * alphaMultiplier);
								break;
							case 3:
								spriteBatch.Draw(
									SpriteHelper.secondaryTexture,
									new Rectangle(cycles * SpriteAtlas.CrackTile.Width, innerCycles * SpriteAtlas.CrackTile.Height, SpriteAtlas.CrackTile.Width, SpriteAtlas.CrackTile.Height),
									SpriteAtlas.CrackTileHeavy,
									Color.White * alphaMultiplier);
								break;
						}
					}
				}
			}
			else
			{
				isPaused = true;
			}
		}
	}

	/// <summary>
	/// Steps SelectedIndex through Loadout.Blocks with two bound buttons, wrapping at both ends,
	/// and puts the cursor back on the group's first item. It follows the same rules as
	/// HandleGroupNavigation, but driven by bindings instead of the on-screen buttons.
	/// </summary>
	private void NavigateGroups()
	{
		if (InputBindings.IsButton8388608Pressed())
		{
			if (SelectedIndex > 0)
				SelectedIndex--;
			else
				SelectedIndex = Loadout.Blocks.Count - 1;

			CursorIndex = 0;
		}

		if (InputBindings.IsButton4194304Pressed())
		{
			if (SelectedIndex < Loadout.Blocks.Count - 1)
				SelectedIndex++;
			else
				SelectedIndex = 0;

			CursorIndex = 0;
		}
	}

	/// <summary>
	/// Groups are handled first, so item navigation works on the newly selected group's list with
	/// CursorIndex already reset.
	/// </summary>
	private void HandleInput()
	{
		HandleGroupNavigation();
		HandleItemNavigation();
	}

	/// <summary>
	/// Writes the block under the cursor into WorldManager.ActiveBlockTypes, at the slot the build
	/// tool currently has selected. The buffered log lines record the indices and counts involved
	/// at each step.
	/// </summary>
	private void AssignSelectedBlock()
	{
		GameState2.Log.BufferInfo(string.Concat(new object[]
		{
			ResourceStrings.ResolveString(474062400),
			SelectedIndex,
			ResourceStrings.ResolveString(474062431),
			Loadout.Blocks.Count
		}));

		// A cursor past the end of the group's list assigns nothing. SelectedIndex is not
		// range-checked here and must already be valid.
		if (Loadout.Blocks[SelectedIndex].BlockTypes.Count > CursorIndex)
		{
			GameState2.Log.BufferInfo(string.Concat(new object[]
			{
				ResourceStrings.ResolveString(474062351),
				CursorIndex,
				ResourceStrings.ResolveString(474062372),
				Loadout.Blocks[SelectedIndex].BlockTypes.Count
			}));

			BlockType selectedBlock = Loadout.Blocks[SelectedIndex].BlockTypes[CursorIndex];
			// Only a BlockBuildTool ability receives the block. With any other ability the
			// selection is dropped.
			BlockBuildTool buildTool = GetLocalPlayer().GetAbility() as BlockBuildTool;

			if (buildTool != null)
			{
				GameState2.Log.BufferInfo(string.Concat(new object[]
				{
					ResourceStrings.ResolveString(474061282),
					buildTool.SelectedIndex(),
					ResourceStrings.ResolveString(474061185),
					WorldManager.ActiveBlockTypes.Length
				}));

				WorldManager.ActiveBlockTypes[buildTool.SelectedIndex()] = selectedBlock;
			}
		}
	}

	/// <summary>
	/// Moves CursorIndex by mouse hover and by four chords, and commits the block through a clicked
	/// button or a binding. Two chords step by one with wrap-around. The other two step by nine and
	/// never wrap.
	/// </summary>
	private void HandleItemNavigation()
	{
		int buttonIndex = 0;

		// A hovered button sets CursorIndex to its position in ItemButtons.
		foreach (ClickableRegion button in ItemButtons)
		{
			button.HandleClick();

			if (button.IsHovered())
			{
				CursorIndex = buttonIndex;
			}

			// Hover is checked before the toggle, so clicking a hovered button commits that
			// button's block. The toggle is cleared so that one click assigns only once.
			if (button.Toggled)
			{
				AssignSelectedBlock();
				button.Toggled = false;
			}

			buttonIndex++;
		}

		// A step forward from the last block wraps to 0, and a step back from 0 wraps to the last
		// block.
		if (InputBindings.IsFireChordHeld())
		{
			if (CursorIndex < Loadout.Blocks[SelectedIndex].BlockTypes.Count - 1)
				CursorIndex++;
			else
				CursorIndex = 0;
		}

		if (InputBindings.IsJumpChordHeld())
		{
			if (CursorIndex > 0)
				CursorIndex--;
			else
				CursorIndex = Loadout.Blocks[SelectedIndex].BlockTypes.Count - 1;
		}

		// The step back by nine happens only when the result stays non-negative; otherwise the
		// cursor stays where it is.
		if (InputBindings.IsMenuChordHeld() && CursorIndex >= 9)
		{
			CursorIndex -= 9;
		}

		if (InputBindings.IsPauseChordHeld())
		{
			// With at least nine blocks after the cursor, it moves nine ahead; otherwise it may
			// jump to the last block. For 20 blocks: rows = Math.Round(2.5) = 2 (decimal rounding
			// goes to the even value), lastIndex is 19, paddedCount is 17 and overflow is -2. A
			// cursor below 11 adds 9, and a cursor from 11 to 19 is below 21 and moves to 19.
			int rows = (int)Math.Round((decimal)Loadout.Blocks[SelectedIndex].BlockTypes.Count / 8m);
			int lastIndex = Loadout.Blocks[SelectedIndex].BlockTypes.Count - 1;
			int paddedCount = rows * 8 + 1;

			if (CursorIndex < Loadout.Blocks[SelectedIndex].BlockTypes.Count - 1 - 8)
			{
				CursorIndex += 9;
			}
			else
			{
				decimal overflow = paddedCount - lastIndex;

				if (CursorIndex < (Loadout.Blocks[SelectedIndex].BlockTypes.Count - 1) - overflow)
				{
					CursorIndex = Loadout.Blocks[SelectedIndex].BlockTypes.Count - 1;
				}
			}
		}

		// This binding is checked after all movement, so a move and a commit in the same call
		// assign the block at the new position.
		if (InputBindings.IsBinding45Down())
		{
			AssignSelectedBlock();
		}
	}

	/// <summary>
	/// The two slot buttons step back and forward through Loadout.Blocks with wrap-around. Each
	/// toggle is cleared after use so that one click moves one group, and the cursor returns to the
	/// first item.
	/// </summary>
	private void HandleGroupNavigation()
	{
		SlotButtons[0].HandleClick();
		SlotButtons[1].HandleClick();

		if (SlotButtons[0].Toggled)
		{
			if (SelectedIndex > 0)
				SelectedIndex--;
			else
				SelectedIndex = Loadout.Blocks.Count - 1;

			CursorIndex = 0;
			SlotButtons[0].Toggled = false;
		}

		if (SlotButtons[1].Toggled)
		{
			if (SelectedIndex < Loadout.Blocks.Count - 1)
				SelectedIndex++;
			else
				SelectedIndex = 0;

			CursorIndex = 0;
			SlotButtons[1].Toggled = false;
		}
	}

	/// <summary>
	/// Turns life changes into crack patterns. Life is split into quarters of initial life: below a
	/// quarter is Severe, below half Heavy, below three quarters Medium, below full Light, and
	/// anything else Intact. For initial life 100, going from 80 to 70 moves from Light to Medium
	/// and stamps one Medium pattern. Going from 80 to 76 stays Light and stamps nothing.
	/// </summary>
	private void UpdateTierEffects()
	{
		// This branch runs when life has fallen since the last recorded value or when
		// DrawGridTiles has set isPaused. A rise in life that stops short of full reaches neither
		// branch.
		if (isPaused || GetLocalPlayer().RemainingLife < lastFilledCount)
		{
			Tier previousTier;

			if (lastFilledCount < GetLocalPlayer().InitialLife / 4)
				previousTier = Tier.Severe;
			else if (lastFilledCount < GetLocalPlayer().InitialLife / 2)
				previousTier = Tier.Heavy;
			else if (lastFilledCount < 3 * GetLocalPlayer().InitialLife / 4)
				previousTier = Tier.Medium;
			else if (lastFilledCount < GetLocalPlayer().InitialLife)
				previousTier = Tier.Light;
			else
				previousTier = Tier.Intact;

			Tier currentTier;

			if (GetLocalPlayer().RemainingLife < GetLocalPlayer().InitialLife / 4)
				currentTier = Tier.Severe;
			else if (GetLocalPlayer().RemainingLife < GetLocalPlayer().InitialLife / 2)
				currentTier = Tier.Heavy;
			else if (GetLocalPlayer().RemainingLife < 3 * GetLocalPlayer().InitialLife / 4)
				currentTier = Tier.Medium;
			else if (GetLocalPlayer().RemainingLife < GetLocalPlayer().InitialLife)
				currentTier = Tier.Light;
			else
				currentTier = Tier.Intact;

			// Only a change of tier stamps cracks. Skipping several tiers at once stamps only the
			// pattern of the tier reached, and an Intact tier matches no case.
			if (previousTier != currentTier)
			{
				int[,] grid = GetLocalPlayer().CrackGrid;

				switch (currentTier)
				{
					case Tier.Light:
						// Stronger tiers pick a crack origin further from the grid edges (3, 5, 7
						// and 10 cells) and pass larger values to ApplyCracks. Each grid dimension
						// must be at least twice the margin, or Random.Next throws.
						PlayerCharacter.ApplyCracks(grid, random.Next(3, grid.GetLength(0) - 3), random.Next(3, grid.GetLength(1) - 3), 1.5f, 0.8f, 0.7f, 1, 4);
						break;
					case Tier.Medium:
						PlayerCharacter.ApplyCracks(grid, random.Next(5, grid.GetLength(0) - 5), random.Next(5, grid.GetLength(1) - 5), 1.8f, 0.85f, 0.75f, 4, 7);
						break;
					case Tier.Heavy:
						PlayerCharacter.ApplyCracks(grid, random.Next(7, grid.GetLength(0) - 7), random.Next(7, grid.GetLength(1) - 7), 1.95f, 0.95f, 0.8f, 7, 10);
						break;
					case Tier.Severe:
						PlayerCharacter.ApplyCracks(grid, random.Next(10, grid.GetLength(0) - 10), random.Next(10, grid.GetLength(1) - 10), 2f, 0.99f, 0.9f, 10, 13);
						break;
				}
			}

			// Recording the current life and clearing isPaused makes the next call react only to a
			// further drop or another forced recheck.
			lastFilledCount = GetLocalPlayer().RemainingLife;
			isPaused = false;
		}
		else if (GetLocalPlayer().RemainingLife == GetLocalPlayer().InitialLife && lastFilledCount < GetLocalPlayer().RemainingLife)
		{
			// Back at full life after damage, the grid is wiped and the full value is recorded, so
			// this branch does not repeat until life drops again.
			PlayerCharacter.ClearCracks(GetLocalPlayer().CrackGrid);
			lastFilledCount = GetLocalPlayer().RemainingLife;
		}
	}

	/// <summary>
	/// Returns a top-left position chosen by the area's width. Only widths 512 and 256 are handled,
	/// and any other width returns (0, 0). side is -1, 0 or 1.
	/// </summary>
	private Vector2 GetSpawnPosition(Rectangle area)
	{
		int x = 0;
		int y = 0;
		int side = random.Next(-1, 2);

		// A 512-wide area gets x = 0 for side -1 or 0 and x = 1280 - 512 = 768 for side 1.
		if (area.Width == 512)
		{
			if (side == 1)
			{
				x = 1280 - area.Width;
			}

			// y is drawn below 720 - area.Height, so an area taller than 720 makes Random.Next
			// throw.
			y = random.Next(0, 720 - area.Height);
		}
		else if (area.Width == 256)
		{
			// A 256-wide area lands in [0, 256) for side 0 and in [768, 1024) for the other two
			// values.
			if (side == 0)
			{
				x = random.Next(0, area.Width);
			}
			else
			{
				x = random.Next(1280 - area.Width * 2, 1280 - area.Width);
			}

			y = random.Next(0, 720 - area.Height);
		}

		return new Vector2(x, y);
	}

	/// <summary>
	/// Both ends are inclusive, unlike Random.Next: RandomRange(1, 3) returns 1, 2 or 3. max must
	/// be below int.MaxValue so that max + 1 does not overflow.
	/// </summary>
	private int RandomRange(int min, int max)
	{
		return random.Next(min, max + 1);
	}

	/// <summary>
	/// Sets ammoArea to the 640x360 rectangle at (320, 180) and draws eight pieces around it.
	/// BorderCorner pieces go at the middles of the four sides, and BorderEdge pieces at the four
	/// corners. Each piece's alpha is an entry of the local player's HitCooldowns, going clockwise
	/// from index 0 at the top middle to index 7 at the top-left, so the array needs at least eight
	/// entries.
	/// </summary>
	private void DrawBorderTiles(SpriteBatch spriteBatch)
	{
		this.ammoArea.X = 320;
		this.ammoArea.Y = 180;

		this.ammoArea.Width = 640;
		this.ammoArea.Height = 360;

		// Centered origins put each piece's middle on its anchor point and make the rotations turn
		// it about that middle.
		Vector2 cornerOrigin = new Vector2(
			SpriteAtlas.BorderCorner.Width / 2,
			SpriteAtlas.BorderCorner.Height / 2);

		Vector2 edgeOrigin = new Vector2(
			SpriteAtlas.BorderEdge.Width / 2,
			SpriteAtlas.BorderEdge.Height / 2);

		// The flips and the rotations by PiOver2 and -PiOver2 turn the same two sprites to face
		// each side.
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Left + this.ammoArea.Width / 2,
				this.ammoArea.Top,
				SpriteAtlas.BorderCorner.Width,
				SpriteAtlas.BorderCorner.Height),
			SpriteAtlas.BorderCorner,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[0],
			0,
			cornerOrigin,
			SpriteEffects.FlipVertically,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Right,
				this.ammoArea.Top,
				SpriteAtlas.BorderEdge.Width,
				SpriteAtlas.BorderEdge.Height),
			SpriteAtlas.BorderEdge,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[1],
			0,
			edgeOrigin,
			SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Right,
				this.ammoArea.Top + this.ammoArea.Height / 2,
				SpriteAtlas.BorderCorner.Width,
				SpriteAtlas.BorderCorner.Height),
			SpriteAtlas.BorderCorner,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[2],
			MathHelper.PiOver2 * -1,
			cornerOrigin,
			SpriteEffects.None,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Right,
				this.ammoArea.Bottom,
				SpriteAtlas.BorderEdge.Width,
				SpriteAtlas.BorderEdge.Height),
			SpriteAtlas.BorderEdge,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[3],
			0,
			edgeOrigin,
			SpriteEffects.FlipHorizontally,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Left + this.ammoArea.Width / 2,
				this.ammoArea.Bottom,
				SpriteAtlas.BorderCorner.Width,
				SpriteAtlas.BorderCorner.Height),
			SpriteAtlas.BorderCorner,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[4],
			0,
			cornerOrigin,
			SpriteEffects.None,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Left,
				this.ammoArea.Bottom,
				SpriteAtlas.BorderEdge.Width,
				SpriteAtlas.BorderEdge.Height),
			SpriteAtlas.BorderEdge,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[5],
			0,
			edgeOrigin,
			SpriteEffects.None,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Left,
				this.ammoArea.Top + this.ammoArea.Height / 2,
				SpriteAtlas.BorderCorner.Width,
				SpriteAtlas.BorderCorner.Height),
			SpriteAtlas.BorderCorner,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[6],
			MathHelper.PiOver2,
			cornerOrigin,
			SpriteEffects.None,
			0);
		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				this.ammoArea.Left,
				this.ammoArea.Top,
				SpriteAtlas.BorderEdge.Width,
				SpriteAtlas.BorderEdge.Height),
			SpriteAtlas.BorderEdge,
			Color.White * GameContext.Session.GetLocalPlayer().HitCooldowns[7],
			0,
			edgeOrigin,
			SpriteEffects.FlipVertically,
			0);
	}

	/// <summary>
	/// The icon's right edge is 20 pixels inside RightEdge and its top is 12 pixels below anchorY.
	/// The icon is drawn at its atlas size, looked up by the weapon kind's byte value.
	/// </summary>
	private void DrawWeaponIcon(SpriteBatch spriteBatch)
	{
		Rectangle iconRectangle = SpriteAtlas.WeaponIcons[(byte)GetLocalPlayer().CurrentWeapon.Data.Kind];

		this.radarArea.X = RightEdge - 20 - iconRectangle.Width;
		this.radarArea.Y = anchorY + 32 - 20;

		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			new Rectangle(
				radarArea.X,
				radarArea.Y,
				iconRectangle.Width,
				iconRectangle.Height),
				iconRectangle,
				Color.White);
	}

	/// <summary>
	/// Sizes topPanelArea at 393x81, right-aligned to ammoPanelRect and 15 pixels below it.
	/// leftPanelArea gets the same size, shifted 3 pixels right and 3 up. The viewed weapon's
	/// picture is drawn right-aligned in topPanelArea.
	/// </summary>
	private void DrawSelectedWeapon(SpriteBatch spriteBatch)
	{
		this.topPanelArea.Width = 393;
		this.topPanelArea.Height = 81;

		this.topPanelArea.X = ammoPanelRect.Right - topPanelArea.Width;
		this.topPanelArea.Y = ammoPanelRect.Bottom + 15;

		this.leftPanelArea.Width = topPanelArea.Width;
		this.leftPanelArea.Height = topPanelArea.Height;
		this.leftPanelArea.X = ammoPanelRect.Right - leftPanelArea.Width + 3;
		this.leftPanelArea.Y = ammoPanelRect.Bottom + 15 - 3;

		// Melee tools show no picture unless the preset timer is running. While it is positive,
		// the preset weapon's icon replaces the viewed weapon's icon.
		if (!GameState2.IsMeleeTool(GetViewedEntity().Data.Kind) ||
			GameContext.Session.GetLocalPlayer().PresetTimer > 0f)
		{
			Texture2D usedTexture = null;
			Rectangle? usedRectangle = null;

			if (GameContext.Session.GetLocalPlayer().PresetTimer > 0f)
			{
				usedTexture = SpriteHelper.secondaryTexture;
				usedRectangle = SpriteAtlas.WeaponIcons[(byte)PlayerCharacter.PresetWeapons[GameContext.Session.GetLocalPlayer().PresetIndex]];
			}
			else
			{
				// A networked weapon uses its skin package's whole preview texture. If no package
				// or preview is found, nothing is drawn.
				if (GetViewedEntity().Data.IsNetworked)
				{
					WeaponModel2 customModel = GameState2.SkinPackages.Find(GetViewedEntity().Data.NetworkId);
					if (customModel != null)
					{
						usedTexture = customModel.GetPreviewTexture();
						if (usedTexture != null)
						{
							usedRectangle = new Rectangle(
								0,
								0,
								usedTexture.Width,
								usedTexture.Height);
						}
					}
				}
				else
				{
					usedTexture = SpriteHelper.secondaryTexture;
					usedRectangle = SpriteAtlas.WeaponIcons[(byte)GetViewedEntity().Data.Kind];
				}
			}

			if (usedTexture != null && usedRectangle.HasValue)
			{
				// This right-aligns the picture: a 200-wide icon starts 193 pixels into the panel.
				// A picture wider than 393 gets a negative offset and extends to the left.
				int xDifference = topPanelArea.Width - usedRectangle.Value.Width;

				spriteBatch.Draw(
					usedTexture,
					new Rectangle(
						topPanelArea.X + xDifference,
						topPanelArea.Y,
						usedRectangle.Value.Width,
						usedRectangle.Value.Height),
					usedRectangle.Value,
					Color.White);
			}
		}
	}

	/// <summary>
	/// Draws a panel tinted with the player's name color. It holds GetViewX and GetViewY as a pair
	/// on the left, a bracketed capacity note on the right, and a row of icons to its left, one per
	/// unit of GetViewX. On return, ammoPanelRect spans from the icon row's left edge to the
	/// panel's right edge.
	/// </summary>
	private void DrawAmmoPanel(SpriteBatch spriteBatch)
	{
		// A model with no rows draws nothing and leaves ammoPanelRect as the previous call left
		// it.
		if (GetViewedEntity().Data.Model.RowCount == 0)
			return;

		WeaponKind usedWeapon;

		// The skin model's kind is mapped to a stock weapon kind only to pick an icon. A missing
		// package falls back to the assault rifle.
		if (GetViewedEntity().Data.IsNetworked)
		{
			WeaponModel2 customModel = GameState2.SkinPackages.Find(GetViewedEntity().Data.NetworkId);

			if (customModel == null)
			{
				usedWeapon = WeaponKind.XYZ_AssaultRifle;
			}
			else
			{
				switch (customModel.Kind)
				{
					case ModelKind.Melee:
						{
							usedWeapon = WeaponKind.XYZ_BlockBuster;
							break;
						}
					case ModelKind.Pistol:
						{
							usedWeapon = WeaponKind.XYZ_Pistol;
							break;
						}
					case ModelKind.Shotgun:
						{
							usedWeapon = WeaponKind.XYZ_Shotgun;
							break;
						}
					case ModelKind.SniperRifle:
						{
							usedWeapon = WeaponKind.XYZ_SniperRifle;
							break;
						}
					case ModelKind.SubmachineGun:
						{
							usedWeapon = WeaponKind.XYZ_SubmachineGun;
							break;
						}
					default:
						{
							usedWeapon = WeaponKind.XYZ_AssaultRifle;
							break;
						}
				}
			}
		}
		else
		{
			usedWeapon = GetViewedEntity().Data.Kind;
		}

		Rectangle? selectedRectangle = null;

		// Pick axes and any unlisted kind get no icon, but the layout below still uses the bullet
		// icon's size for them.
		switch (usedWeapon)
		{
			case WeaponKind.XYZ_Pistol:
			case WeaponKind.XYZ_SubmachineGun:
			case WeaponKind.XYZ_Revolver:
			case WeaponKind.XYZ_RCP9000:
				selectedRectangle = SpriteAtlas.BulletIcon;
				break;
			case WeaponKind.XYZ_AssaultRifle:
			case WeaponKind.XYZ_LightMachineGun:
			case WeaponKind.XYZ_SniperRifle:
			case WeaponKind.XYZ_Turret:
			case WeaponKind.XYZ_AK1337:
				selectedRectangle = SpriteAtlas.MagazineIcon;
				break;
			case WeaponKind.XYZ_BlockBuster:
				selectedRectangle = SpriteAtlas.MeleeIcon;
				break;
			case WeaponKind.XYZ_Shotgun:
				selectedRectangle = SpriteAtlas.ShellIcon;
				break;
			case WeaponKind.XYZ_PickAxe:
			default:
				break;
		}

		Point selectedRectanglePoint;

		if (selectedRectangle.HasValue)
		{
			selectedRectanglePoint = new Point(selectedRectangle.Value.Width, selectedRectangle.Value.Height);
		}
		else
		{
			selectedRectanglePoint = new Point(SpriteAtlas.BulletIcon.Width, SpriteAtlas.BulletIcon.Height);
		}

		// These two values are the panel's bottom-right corner, 20 pixels inside RightEdge and 44
		// below anchorY. The rectangle is shifted up and left by the panel's size further down.
		this.ammoPanelRect.X = RightEdge - 20;
		this.ammoPanelRect.Y = anchorY + 64 - 20;

		// textBuffer is reused for both strings; setting Length to zero clears it without a new
		// allocation.
		textBuffer.Length = 0;
		TextFormatter.AppendInt(textBuffer, GetViewX());
		textBuffer.Append(ResourceStrings.ResolveString(474061219));
		TextFormatter.AppendInt(textBuffer, GetViewY());

		Vector2 textSizes = Font.MeasureString(textBuffer);
		// Text and icon are centered within the taller of icon height plus 10 and text height.
		// With a 20-high icon and 18-high text, the height is 30, the text is offset (30 - 18) / 2
		// = 6 and the icon (30 - 20) / 2 = 5.
		int textHeight = Math.Max((selectedRectanglePoint.Y + 10), (int)textSizes.Y);

		this.ammoPanelRect.Width = SpriteAtlas.AmmoPanel.Width;
		this.ammoPanelRect.Height = SpriteAtlas.AmmoPanel.Height;
		ammoPanelRect.X -= SpriteAtlas.AmmoPanel.Width;
		ammoPanelRect.Y -= SpriteAtlas.AmmoPanel.Height;

		int textHeightShadow = ammoPanelRect.Top + 4 + ((textHeight - (int)textSizes.Y) / 2);
		int imageHeight = ammoPanelRect.Top + ((textHeight - selectedRectanglePoint.Y) / 2);

		spriteBatch.Draw(
			SpriteHelper.secondaryTexture,
			ammoPanelRect,
			SpriteAtlas.AmmoPanel,
			GetLocalPlayer().GetNameColor());

		Vector2 textPosition = new Vector2(
			(ammoPanelRect.Left + 44),
			textHeightShadow + 4);
		spriteBatch.DrawString(
			Font,
			textBuffer,
			textPosition,
			Color.White);

		textBuffer.Length = 0;
		textBuffer.Append('(');
		// The second number is RowCount times one less than ColumnCount, so 6 rows by 5 columns
		// gives 24. The note is right-aligned 44 pixels inside the panel, level with the first
		// text.
		TextFormatter.AppendInt(textBuffer, GetViewedEntity().Capacity);
		textBuffer.Append(ResourceStrings.ResolveString(474061237));
		TextFormatter.AppendInt(textBuffer, GetViewedEntity().Data.Model.RowCount * (GetViewedEntity().Data.Model.ColumnCount - 1));
		textBuffer.Append(')');

		SpriteHelper.DrawOutlinedText(
			spriteBatch,
			Font,
			textBuffer,
			new Vector2(
				ammoPanelRect.Right - 44 - Font.MeasureString(textBuffer).X,
				textPosition.Y),
			Color.LightGreen,
			Color.Black);

		// The panel's right edge is saved so the rectangle can be widened at the end to cover the
		// icon row as well.
		int right = ammoPanelRect.Right;

		// The icon box is 32, plus one icon width and 5 for each unit of GetWeaponIndex, plus 5,
		// and it sits 5 pixels left of the panel. With GetWeaponIndex 3 and 10-wide icons: 32 + 45
		// + 5 = 82.
		ammoPanelRect.Width = 32 + (GetWeaponIndex() * (selectedRectanglePoint.X + 5)) + 5;
		ammoPanelRect.X -= (ammoPanelRect.Width + 5);

		Rectangle ammoRectangle = new Rectangle(
			ammoPanelRect.Right - 32,
			imageHeight - selectedRectanglePoint.Y,
			selectedRectanglePoint.X,
			selectedRectanglePoint.Y);

		if (selectedRectangle.HasValue)
		{
			// Icons are laid right to left from 32 pixels inside the box's right edge. Every 54th
			// icon, the first included, starts a new line one icon height lower, which is why the
			// first line lands at imageHeight.
			for (int ammoIndex = 0; ammoIndex < GetViewX(); ammoIndex++)
			{
				if ((ammoIndex % 54) == 0)
				{
					ammoRectangle.Y += selectedRectanglePoint.Y;
					ammoRectangle.X = ammoPanelRect.Right - 32;
				}
				else
				{
					ammoRectangle.X -= (selectedRectanglePoint.X + 5);
				}

				spriteBatch.Draw(
					SpriteHelper.secondaryTexture,
					ammoRectangle,
					selectedRectangle.Value,
					Color.White);
			}
		}

		// The final rectangle runs from the icon box's left edge to the panel's saved right edge.
		ammoPanelRect.Width = right - ammoPanelRect.Left;
	}

	private void DrawReserveIcon(SpriteBatch spriteBatch)
	{
		// The icon shows only while IsCarrying is set and the player has no vehicle. It is drawn 5
		// pixels left of AnchorBounds, with the name color scaled to 62.5% in every channel, alpha
		// included.
		if (GameContext.Session.GetLocalPlayer().IsCarrying && GameContext.Session.GetLocalPlayer().Vehicle == null)
		{
			spriteBatch.Draw(
				SpriteHelper.secondaryTexture,
				new Vector2(
					this.AnchorBounds.Left - 5 - SpriteAtlas.ReserveIcon.Width,
					this.AnchorBounds.Top),
				SpriteAtlas.ReserveIcon,
				GetLocalPlayer().GetNameColor() * 0.625f);
		}
	}
}
