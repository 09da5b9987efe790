/*
 * Draws the heads-up widgets for the local player with a SpriteBatch and advances HUD state once
 * per frame. Each Draw method reads shared session and game state (GameContext.Session, GameState,
 * the local player's ability or vehicle) and either returns early or draws at fixed screen
 * coordinates centred on x = 640, half the 1280 width used when centring the block label. Some
 * draws also store layout on the instance, such as TooltipBounds, ToolbarBounds and the rebuilt
 * ItemButtons list. Update handles menu and lobby input while paused, counts down MessageTimer
 * until it clears the panel state that DrawTeamBanner shows, and updates the feed.
 */
using WeldaVo.Guncraft.model;
using global::Microsoft.Xna.Framework;
using global::Microsoft.Xna.Framework.Graphics;
using System;

internal sealed partial class HudRenderer
{
    /// <summary>
    /// Picks one timer value by priority and draws it, either at a fixed spot or inside a tooltip
    /// box anchored to the right edge and AnchorBounds. Values are truncated to whole numbers
    /// before DrawTime, so 12.9 is shown as 12.
    /// </summary>
    private void DrawRoundTimer(SpriteBatch spritebatch) {
        float textToDraw = 0.0f;

        // Branch order sets priority: if both IsCollisionEnabled and EnableBlur are set,
        // RespawnTimer wins and Friction is ignored.
        if (GameContext.Session.IsCollisionEnabled) {
            textToDraw = GameContext.Session.RespawnTimer;
        }
        else if (GameContext.Session.EnableBlur) {
            textToDraw = GameContext.Session.Friction;
        }
        else if (GameContext.Session.IsFrozen) {
            // The frozen case draws Fov at the same fixed position the collision timer uses and
            // returns, so the tooltip logic below never runs for it.
            SpriteHelper.DrawTime(spritebatch, this.Font, (int)GameContext.Session.Fov, new Vector2(664f, 328f), Color.LightGreen, Color.DarkGreen);

            return;
        }
        else {
            textToDraw = GameContext.Session.GetCurrentMatch().TimeRemaining;
        }

        // Nothing is drawn when none of these holds, for example a plain match with no timed
        // session, no blur and collision off; a paused game also hides the collision timer unless
        // IsTimed or EnableBlur is set.
        if ((GameContext.Session.IsCollisionEnabled && !GameState.IsPaused) || (GameState.Session.IsTimed || GameContext.Session.EnableBlur)) {
            // The box is 125 px wide and one text line plus 20 px tall, measured from the resolved
            // string. Its X is pulled in from RightEdge by 20 px plus the sprite width, and its Y
            // sits 64 px above AnchorBounds.
            if (GameState.Session.IsTimed || GameContext.Session.EnableBlur) {
                Vector2 info = this.Font.MeasureString(ResourceStrings.ResolveString(474077870));
                this.TooltipBounds.Width = 125;
                this.TooltipBounds.Height = (int)info.Y + 20;
                this.TooltipBounds.X = this.RightEdge - 20 - SpriteAtlas.jmb.Width;
                this.TooltipBounds.Y = this.AnchorBounds.Top - 64;
                spritebatch.Draw(SpriteHelper.secondaryTexture, new Rectangle(this.TooltipBounds.Left - 3, this.TooltipBounds.Top + 3, SpriteAtlas.jmb.Width, SpriteAtlas.jmb.Height), SpriteAtlas.jmb, GetLocalPlayer().GetNameColor());
            }

            // The collision timer ignores the tooltip box and uses the fixed position; other
            // timers are drawn 25 px inside the box's right edge and 20 px below its top.
            if (GameContext.Session.IsCollisionEnabled) {
                SpriteHelper.DrawTime(spritebatch, this.Font, (int)textToDraw, new Vector2(664f, 328f), Color.LightGreen, Color.DarkGreen);

                return;
            }
            else
                SpriteHelper.DrawTime(spritebatch, this.Font, (int)textToDraw, new Vector2(this.TooltipBounds.Right - 25, this.TooltipBounds.Top + 20), Color.White, null);
        }
    }

    private void DrawWeaponInfo(SpriteBatch spritebatch) {
        // Only these two ability types draw anything; any other ability leaves this widget empty.
        if (GetLocalPlayer().GetAbility() is BlockBuildTool) {
            this.DrawBlockSelector(spritebatch);
        }
        else if (GetLocalPlayer().GetAbility() is WeaponSelector) {
            this.DrawAmmoCount(spritebatch);
        }
    }

    /// <summary>
    /// Builds the block-set picker: a panel with a 9-column icon grid, a centred name for the
    /// selected set, and the previous and next set names on two slot buttons. It must run before
    /// clicks are tested against ItemButtons, because it clears and rebuilds that list each call.
    /// </summary>
    private void DrawLoadoutPanel(SpriteBatch spritebatch) {
        int i2;
        int line = 0;
        int column = 0;

        this.ItemButtons.Clear();

        // The two slot buttons sit 30 px above the panel, one 13 px in from the left edge and one
        // 215 px in from the right.
        this.SlotButtons[0].SetPosition(new Vector2(this.PanelBounds.Left + 13, this.PanelBounds.Top - 30));
        this.SlotButtons[1].SetPosition(new Vector2(this.PanelBounds.Right - 215, this.PanelBounds.Top - 30));

        SpriteHelper.DrawNineSlice(spritebatch, SpriteHelper.atlasTexture, new Rectangle(this.SlotButtons[0].Bounds.X - 4, this.SlotButtons[0].Bounds.Y - 4, this.SlotButtons[0].Bounds.Width + 8, this.SlotButtons[0].Bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.DrawNineSlice(spritebatch, SpriteHelper.atlasTexture, new Rectangle(this.SlotButtons[1].Bounds.X - 4, this.SlotButtons[1].Bounds.Y - 4, this.SlotButtons[1].Bounds.Width + 8, this.SlotButtons[1].Bounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);

        SpriteHelper.FillRect(spritebatch, this.SlotButtons[0].Bounds, Color.Black * 0.4f);
        SpriteHelper.FillRect(spritebatch, this.SlotButtons[1].Bounds, Color.Black * 0.4f);

        // A third frame of the same size is centred horizontally on x = 640 to hold the selected
        // set's name drawn below.
        SpriteHelper.DrawNineSlice(spritebatch, SpriteHelper.atlasTexture, new Rectangle(640 - this.SlotButtons[0].Bounds.Width / 2 - 4, this.PanelBounds.Y - 34, this.SlotButtons[0].GetWidth() + 8, this.SlotButtons[0].GetHeight() + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.FillRect(spritebatch, new Rectangle(640 - this.SlotButtons[0].Bounds.Width / 2, this.PanelBounds.Y - 30, this.SlotButtons[0].GetWidth(), this.SlotButtons[0].GetHeight()), Color.Black * 0.4f);

        SpriteHelper.DrawCenteredString(spritebatch, Font, this.Loadout.Blocks[this.SelectedIndex].Name, new Vector2(this.PanelBounds.X + this.PanelBounds.Width / 2, this.SlotButtons[0].Bounds.Center.Y), Color.White, Color.Black);

        SpriteHelper.DrawNineSlice(spritebatch, SpriteHelper.atlasTexture, new Rectangle(this.PanelBounds.X - 4, this.PanelBounds.Y - 4, this.PanelBounds.Width + 8, this.PanelBounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);

        spritebatch.Draw(SpriteHelper.atlasTexture, new Rectangle(640 - this.SlotButtons[0].Bounds.Width / 2 - 4, this.PanelBounds.Y, 4, 4), HudSourceRects.BulletSquareMedium, Color.Lime, MathHelper.PiOver2 * -1, Vector2.Zero, SpriteEffects.None, 0);
        spritebatch.Draw(SpriteHelper.atlasTexture, new Rectangle(640 + this.SlotButtons[0].Bounds.Width / 2, this.PanelBounds.Y, 4, 4), HudSourceRects.BulletSquareMedium, Color.Lime, MathHelper.PiOver2 * -1, Vector2.Zero, SpriteEffects.None, 0);

        SpriteHelper.FillRect(spritebatch, this.PanelBounds, Color.Black * 0.4f);

        int lastSkinIndex = 0, nextSkinIndex = 0;

        // Neighbour indices wrap around the set list. With 5 sets, index 0 gives previous 4 and
        // next 1, and index 4 gives previous 3 and next 0.
        if (SelectedIndex > 0) {
            lastSkinIndex = this.SelectedIndex - 1;
            if (SelectedIndex < Loadout.Blocks.Count - 1) {
                nextSkinIndex = this.SelectedIndex + 1;
            }
            else {
                nextSkinIndex = 0;
            }
        }
        else if (SelectedIndex == 0) {
            lastSkinIndex = Loadout.Blocks.Count - 1;
            nextSkinIndex = this.SelectedIndex + 1;
        }

        SpriteHelper.DrawCenteredString(spritebatch, Font, this.Loadout.Blocks[lastSkinIndex].Name, new Vector2(this.SlotButtons[0].Bounds.Center.X, this.SlotButtons[0].Bounds.Center.Y), Color.White * 0.5f, Color.Black * 0.5f);
        SpriteHelper.DrawCenteredString(spritebatch, Font, this.Loadout.Blocks[nextSkinIndex].Name, new Vector2(this.SlotButtons[1].Bounds.Center.X, this.SlotButtons[1].Bounds.Center.Y), Color.White * 0.5f, Color.Black * 0.5f);

        // CursorIndex is split into a row (divide by 9) and a column (remainder). For example, 20
        // gives row 2, column 2.
        int actualX = CursorIndex / 9;
        int actualY = CursorIndex - 9 * actualX;

        // The 80 px highlight cell starts 8 px left of and above each 64 px icon (offsets 40 and
        // 37 against 48 and 45), so the icon sits centred in it.
        SpriteHelper.FillRect(spritebatch, new Rectangle(this.PanelBounds.X + 32 + 8 + actualY * 80, this.PanelBounds.Y + 45 - 8 + actualX * 80, 80, 80), Color.GreenYellow);


        // Column counts up to 9 and then wraps to the next line, giving 9 icons per row. Each icon
        // gets a 64x64 ClickableRegion at the same spot, so an ItemButtons index matches its
        // BlockTypes index.
        for (i2 = 0; i2 < this.Loadout.Blocks[this.SelectedIndex].BlockTypes.Count; i2++) {
            if (i2 > 8 && column > 8) {
                line += 1;
                column = 0;
            }
            Rectangle textureInfo = new Rectangle(this.PanelBounds.X + 32 + 16 + column * 80, this.PanelBounds.Y + 45 + line * 80, 64, 64);
            this.DrawBlockIcon(this.Loadout.Blocks[this.SelectedIndex].BlockTypes[i2], spritebatch, textureInfo, Color.White);
            this.ItemButtons.Add(new ClickableRegion(64, 64));
            this.ItemButtons[i2].SetPosition(new Vector2(textureInfo.X, textureInfo.Y));
            column += 1;
        }

        // The menu is drawn last so it appears above the panel contents.
        this.Menu.Draw(spritebatch, TitleFont, Color.CadetBlue, Color.LightGray, Color.Black);
    }

    /// <summary>
    /// Draws the framed panel, a 64x64 colour swatch 32 px right of the inventory card and
    /// vertically centred on it, then the inventory and the lobby. The lobby gets a new GameTime,
    /// which carries zero elapsed time.
    /// </summary>
    private void DrawPlayerPortrait(SpriteBatch spritebatch) {

        SpriteHelper.DrawNineSlice(spritebatch, SpriteHelper.atlasTexture, new Rectangle(this.PanelBounds.X - 4, this.PanelBounds.Y - 4, this.PanelBounds.Width + 8, this.PanelBounds.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.FillRect(spritebatch, this.PanelBounds, Color.Black * 0.4f);

        Rectangle card = this.Inventory.GetBounds();
        Vector2 textPosition = new Vector2(card.Right + 32, card.Center.Y - 32);
        spritebatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle((int)textPosition.X, (int)textPosition.Y, 64, 64), this.Inventory.GetColor());
        this.Inventory.Draw(spritebatch);
        this.Lobby.Draw(new GameTime(), spritebatch, GameContext.GetGame().IsActive, false);
    }

    /// <summary>
    /// Looks up the block's texture index and its texture coordinates, then turns the normalised
    /// corners tp[1] and tp[5] into a pixel source rectangle on the current texture. For example,
    /// on a 512 px wide texture, tp[1].X = 0.25 and tp[5].X = 0.3125 give x = 128 and width = 32.
    /// Results are truncated by the int casts.
    /// </summary>
    private void DrawBlockIcon(BlockType type, SpriteBatch spriteBatch, Rectangle destination, Color color) {
        Vector2[] tp = TexCoordCache.GetTexCoords((int)BlockTextureMapper.GetTextureIndex(type, FaceDirection.XYZ_Solid, 0), FaceDirection.XYZ_Side, 0);
        int texX = (int)(SpriteHelper.GetCurrentTexture().Width * tp[1].X);
        int texY = (int)(SpriteHelper.GetCurrentTexture().Height * tp[1].Y);
        int texWidth = (int)(SpriteHelper.GetCurrentTexture().Width * (tp[5].X - tp[1].X));
        int texHeight = (int)(SpriteHelper.GetCurrentTexture().Height * (tp[5].Y - tp[1].Y));

        Rectangle sourceRect = new Rectangle(texX, texY, texWidth, texHeight);

        spriteBatch.Draw(SpriteHelper.GetCurrentTexture(), destination, sourceRect, color);
    }

    /// <summary>
    /// Draws the build toolbar and the selected block's label. It returns early unless the ability
    /// is a BlockBuildTool and a current texture is set.
    /// </summary>
    private void DrawBlockSelector(SpriteBatch spritebatch) {
        BlockBuildTool huddieReferece = GetLocalPlayer().GetAbility() as BlockBuildTool;

        if (huddieReferece == null) {
            return;
        }

        if (SpriteHelper.GetCurrentTexture() != null) {
            Point propertiesSize = new Point(64, 64);
            Rectangle roundBorder = new Rectangle();
            // The toolbar is 74x74 (64 px icon plus 10 px padding). It is placed at x = 258 with
            // its bottom 20 px above BottomEdge.
            roundBorder.Height = propertiesSize.Y + 10;
            roundBorder.Width = 5 + (propertiesSize.X + 5);

            this.ToolbarBounds = roundBorder;

            this.ToolbarBounds.X = 258;
            this.ToolbarBounds.Y = this.BottomEdge - 20 - this.ToolbarBounds.Height;

            // This is the selected slot's rectangle. Slots are spaced by the slot sprite's width,
            // so the highlight and label follow SelectedIndex.
            Rectangle gridPosition = new Rectangle(this.ToolbarBounds.Left + 2 + huddieReferece.SelectedIndex() * SpriteAtlas.jmg.Width,
                this.ToolbarBounds.Top + 1, propertiesSize.X, propertiesSize.Y);

            // When the selected block is a gun handle or muzzle flash, or the mode is siege, only
            // the selected block is drawn, at x = 576 (64 px left of centre), with its highlight
            // sprite offset 11 px left and 12 px up.
            if (WorldManager.ActiveBlockTypes[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()] == BlockType.XYZ_GunHandle ||
                WorldManager.ActiveBlockTypes[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()] == BlockType.XYZ_MuzzleFlash || GameState.Session.Mode == GameMode.SiegeMode) {
                BlockType blockType = WorldManager.ActiveBlockTypes[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()];
                Rectangle drawPosition = new Rectangle(640 - propertiesSize.X, ToolbarBounds.Top, propertiesSize.X, propertiesSize.Y);
                this.DrawBlockIcon(blockType, spritebatch, drawPosition, Color.White);
                spritebatch.Draw(SpriteHelper.secondaryTexture, new Vector2(drawPosition.Left - 11, drawPosition.Top - 12), SpriteAtlas.jme, GetLocalPlayer().GetNameColor());
            }
            else if (GameState.Session.Mode != GameMode.SiegeMode) {
                // The first pass draws a slot background for each active block type and the second
                // pass draws the icons over them. Solid-colour blocks are tinted with the palette
                // entry at the same index.
                for (int i = 0; i < WorldManager.ActiveBlockTypes.Length; i++) {
                    spritebatch.Draw(SpriteHelper.secondaryTexture, new Vector2(255 + i * SpriteAtlas.jmg.Width, this.ToolbarBounds.Y - 3), SpriteAtlas.jmg, GetLocalPlayer().GetNameColor());
                }

                for (int i = 0, length = WorldManager.ActiveBlockTypes.Length; i < length; i++) {
                    BlockType blockType = WorldManager.ActiveBlockTypes[i];

                    Rectangle drawPosition = new Rectangle(this.ToolbarBounds.Left + 2 + i * SpriteAtlas.jmg.Width,
                        ToolbarBounds.Top + 1, propertiesSize.X, propertiesSize.Y);

                    Color color = blockType == BlockType.XYZ_SolidColorGC
                        ? GameContext.Session.Palette[i]
                        : Color.White;

                    DrawBlockIcon(blockType, spritebatch, drawPosition, color);
                }

                spritebatch.Draw(SpriteHelper.secondaryTexture, new Vector2(gridPosition.Left - 11, gridPosition.Top - 12), SpriteAtlas.jme, GetLocalPlayer().GetNameColor());
            }

            // The shown number is the tile's durability plus the player's total bonus, floored at
            // 0. For example, durability 10 with a bonus of -15 gives 0.
            int maxXp = Math.Max(0, (int)TileTable.Tiles[(byte)WorldManager.ActiveBlockTypes[huddieReferece.SelectedIndex()]].Durability + GetLocalPlayer().ReloadRate.GetTotalBonus());

            // A solid-colour block is labelled with its palette colour formatted as text; any
            // other block uses its name from CategoryLabels.
            string puschart = huddieReferece.SelectedBlockType() != BlockType.XYZ_SolidColorGC
               ? CategoryLabels.BlockNames[(byte)WorldManager.ActiveBlockTypes[huddieReferece.SelectedIndex()]]
               : $"{GameContext.Session.Palette[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()]}";

            if (!GameState.IsPaused) {
                puschart += ResourceStrings.ResolveString(474061144) + maxXp + ResourceStrings.ResolveString(474071202);
            }

            Vector2 textMeasurement = Font.MeasureString(puschart);
            Vector2 textPosition;

            // In siege mode or with chat open, the label is centred on the 1280 px width;
            // otherwise it is centred over the selected slot. In both cases it sits one and a half
            // line heights plus 5 px above the slot.
            if (GameState.Session.Mode == GameMode.SiegeMode || GameContext.Session.IsChatOpen) {
                textPosition = new Vector2((1280.0f - textMeasurement.X) / 2.0f, gridPosition.Top - textMeasurement.Y * 1.5f - 5);
            }
            else {
                textPosition = new Vector2(gridPosition.Left + (gridPosition.Width - textMeasurement.X) / 2, gridPosition.Top - textMeasurement.Y * 1.5f - 5);
            }

            // The two optional lines stack above the label, at 24 px and 48 px higher, both
            // centred on x = 640.
            if (GameContext.Session.GetLocalPlayer().ejo) {
                SpriteHelper.DrawCenteredString(spritebatch, Font, ResourceStrings2.cgk(), new Vector2(640, textPosition.Y - 24f), Color.LightGreen, Color.DarkGreen);
            }

            if (GameContext.Session.GetLocalPlayer().ejp) {
                SpriteHelper.DrawCenteredString(spritebatch, Font, ResourceStrings2.ctz(), new Vector2(640, textPosition.Y - 48f), Color.LightBlue, Color.DarkBlue);
            }

            SpriteHelper.DrawOutlinedString(spritebatch, Font, puschart, textPosition, Color.White, Color.Black);
        }
    }

    private void DrawAmmoCount(SpriteBatch spritebatch) {
        // Draws the selected weapon's name and a number, centred at TextX, 45 px above BottomEdge.
        // Nothing is drawn when no weapon is selected.
        if (GetLocalPlayer().GetAbility() is WeaponSelector casted && casted.GetSelectedWeapon() != null) {
            // Weight is scaled by the range multiplier and truncated. For example, 30 × 1.25 gives
            // 37.
            int pu = (int)((float)casted.GetSelectedWeapon().GetWeight() * GetLocalPlayer().ReloadRate.GetRangeMultiplier());


            SpriteHelper.DrawCenteredString(spritebatch, this.Font, casted.GetSelectedWeapon().Name + ResourceStrings.ResolveString(474075632) + pu + ResourceStrings.ResolveString(474071202), new Vector2(this.TextX, this.BottomEdge - 20 - 25), Color.White, Color.Black);

            // A timer line is added 10 px lower only when the game is not paused and Scale is
            // positive.
            if (!GameState.IsPaused && casted.GetSelectedWeapon().Scale > 0) {
                SpriteHelper.DrawTime(spritebatch, Font, (int)casted.GetSelectedWeapon().Scale, new Vector2(this.TextX, this.BottomEdge - 20 - 15), Color.White, Color.Black);
            }
        }
    }

    private void DrawLivesLabel(SpriteBatch spritebatch) {
        Color color = Color.White;

        // The text takes the player's colour only when that colour is exactly Color.Red; every
        // other colour gives CadetBlue.
        if (GetLocalPlayer().GetNameColor() == Color.Red) {
            color = GetLocalPlayer().GetNameColor();
        }
        else {
            color = Color.CadetBlue;
        }

        // The text is placed 32 px right of StatusBounds and 24 px above its bottom; the icon is
        // placed above it, 32 px plus the icon's height above the bottom.
        SpriteHelper.DrawOutlinedString(spritebatch, Font, ResourceStrings2.ddj(), new Vector2(32 + this.StatusBounds.Right, this.StatusBounds.Bottom - 24), color,
            Color.Black);

        spritebatch.Draw(SpriteHelper.secondaryTexture, new Vector2(32 + this.StatusBounds.Right, this.StatusBounds.Bottom - 32 - SpriteAtlas.jnh.Height),
            SpriteAtlas.jnh, GetLocalPlayer().GetNameColor());
    }

    private void DrawTeamBanner(SpriteBatch spritebatch) {
        // Draws the current panel text centred on (640, 360), raised 30 px. Nothing is drawn once
        // Update has cleared the panel state.
        HudPanel? killMessage = this.GetPanelState();

        if (!killMessage.HasValue) {
            return;
        }

        Vector2 position = new Vector2(640, 360);

        position -= this.Font.MeasureString(this.GetPanelState().Value.Text) / 2.0f;
        position.Y -= 30;

        // Red team text is drawn red; every other team value is drawn blue.
        SpriteHelper.DrawOutlinedString(spritebatch, this.Font, this.GetPanelState().Value.Text, position, this.GetPanelState().Value.Team == Team.XYZ_Red ? Color.Red : Color.Blue, Color.Black);
    }

    private void DrawHealthIcon(SpriteBatch spritebatch) {
        // This icon uses the same anchor formula as the icon in DrawLivesLabel, so the two would
        // overlap if both were drawn.
        spritebatch.Draw(SpriteHelper.secondaryTexture, new Vector2(this.StatusBounds.Right + 32, this.StatusBounds.Bottom - 32 - SpriteAtlas.jni.Height),
            SpriteAtlas.jni, GameContext.Session.GetLocalPlayer().GetNameColor());
    }

    /// <summary>
    /// Draws a grid of star sprites from the player's DizzyStars array, indexed [column, row]. The
    /// stars fade in and slide down as AimTimer changes.
    /// </summary>
    internal void DrawStarfield(SpriteBatch spritebatch) {
        // Alpha is min(1, AimTimer / 1.2 - 0.2) squared. AimTimer 0.6 gives 0.3, then 0.09; values
        // of 1.44 and above give 1. Below 0.24 the base is negative, and squaring makes it
        // positive again, so 0 gives 0.04.
        float newTimer = Math.Min(1.0f, GetLocalPlayer().AimTimer / 1.2f - 0.2f);

        newTimer = newTimer * newTimer;

        // Rows are drawn from bottom to top. Each row's drop is (1 - AimTimer/3) × 820, scaled
        // down for higher row indices and floored at 0, so at AimTimer 3 and above every row has
        // no drop.
        for (int j = GetLocalPlayer().DizzyStars.GetLength(1) - 1; j >= 0; j--) {
            int destHeight = (int)Math.Max(0.0f, (1 - GetLocalPlayer().AimTimer / 3) * 820 * (1 - j * (SpriteAtlas.DizzyStar.Height - 100) / 820f));

            for (int i = 0; i < GetLocalPlayer().DizzyStars.GetLength(0); i++) {
                // The wobble is sin(i·j)·cos(i·j) times three sprite heights, shrinking to zero as
                // AimTimer reaches 3. It is zero in row 0 and column 0.
                int offset = (int)(Math.Max(0.0f, 1.0f - GetLocalPlayer().AimTimer / 3) * 3 * Math.Sin(i * j) * Math.Cos(i * j) * SpriteAtlas.DizzyStar.Height);

                // A cell value of 1 draws the star with wobble, 2 draws the other sprite without
                // wobble, and any other value draws nothing.
                if (GetLocalPlayer().DizzyStars[i, j] == 1) {
                    spritebatch.Draw(SpriteHelper.secondaryTexture, new Rectangle(i * SpriteAtlas.DizzyStar.Width, j * SpriteAtlas.DizzyStar.Height + destHeight + offset, SpriteAtlas.DizzyStar.Width, SpriteAtlas.DizzyStar.Height), SpriteAtlas.DizzyStar, Color.White *
                    newTimer);
                }
                else if (GetLocalPlayer().DizzyStars[i, j] == 2) {
                    spritebatch.Draw(SpriteHelper.secondaryTexture, new Rectangle(i * SpriteAtlas.DizzyStar.Width, j * SpriteAtlas.DizzyStar.Height + destHeight, SpriteAtlas.DizzyStar.Width, SpriteAtlas.DizzyStar.Height),
                    SpriteAtlas.jnn,
                    Color.White *
                    newTimer);
                }
            }
        }
    }


    internal void DrawRoundProgress(SpriteBatch spritebatch) {
        // Draws the charge meter and a prompt for a Catapult vehicle; any other vehicle draws
        // nothing.
        Catapult weapon = GameContext.Session.GetLocalPlayer().Vehicle as Catapult;

        if (weapon == null) {
            return;
        }

        Rectangle back = new Rectangle(512, 710, 51, 150);
        spritebatch.Draw(SpriteHelper.secondaryTexture, back, SpriteAtlas.jlr, Color.White, MathHelper.Pi, new Vector2(0, 1), SpriteEffects.None, 0f);

        // Progress is charge divided by FullChargeTime. At half charge, both the 150 px
        // destination height and the sprite's source height are halved, so the fill is cropped
        // rather than squashed.
        float progress = weapon.GetCharge() / Catapult.FullChargeTime;

        Rectangle progressSource = new Rectangle(512, 710, 51, (int)(150f * progress));
        Rectangle progressDestination = new Rectangle(SpriteAtlas.jlq.X, SpriteAtlas.jlq.Y, SpriteAtlas.jlq.Width, (int)(SpriteAtlas.jlq.Height * progress));

        // The fill is drawn only when there is no cooldown left. During cooldown, only the empty
        // back shows.
        if (weapon.GetCooldown() <= 0.0f) {
            spritebatch.Draw(SpriteHelper.secondaryTexture, progressSource, progressDestination, Color.White, MathHelper.Pi, new Vector2(0, 1), SpriteEffects.None, 0f);
        }

        Rectangle sourceBox = new Rectangle(768, 712, SpriteAtlas.jmf.Width, SpriteAtlas.jmf.Height);
        // The origin is set to the sprite's bottom, so its bottom edge sits at y = 712, just under
        // the line drawn at y = 709 whose length follows the weapon's Scale.
        spritebatch.Draw(SpriteHelper.secondaryTexture, sourceBox, SpriteAtlas.jmf, Color.White, 0f, new Vector2(0, SpriteAtlas.jmf.Height), SpriteEffects.None, 0f);
        SpriteHelper.DrawScaledLine(spritebatch, new Vector2(768, 709), Color.DodgerBlue, weapon.Scale, new Vector2(128, 3));

        // During cooldown, the formatted remaining time is drawn centred at y = 300 and the method
        // returns, so the ready prompt below is skipped.
        if (weapon.GetCooldown() > 0.0f) {
            string rechargeString = string.Format(ResourceStrings2.bti(), weapon.GetCooldown());
            Vector2 textSize = Font.MeasureString(rechargeString);

            SpriteHelper.DrawOutlinedString(spritebatch, Font, rechargeString, new Vector2((int)(640 - textSize.X / 2), 300f), Color.WhiteSmoke,
                Color.Black);

            return;
        }

        string rString = ResourceStrings2.csh();
        Vector2 hF = Font.MeasureString(rString);

        SpriteHelper.DrawOutlinedString(spritebatch, Font, rString, new Vector2((int)(640 - hF.X / 2), 300f), Color.WhiteSmoke, Color.Black);
    }

    internal void DrawScoreMessage(SpriteBatch spritebatch) {
        // Uses the same pattern for a CannonTurret: the remaining cooldown while it is above 0,
        // otherwise the same ready prompt, both centred at y = 300.
        CannonTurret turret = GameContext.Session.GetLocalPlayer().Vehicle as CannonTurret;

        if (turret == null) {
            return;
        }

        if (turret.GetCooldownRemaining() > 0.0f) {
            string rechargeString = string.Format(ResourceStrings2.bsl(), turret.GetCooldownRemaining());
            Vector2 textSize = Font.MeasureString(rechargeString);

            SpriteHelper.DrawOutlinedString(spritebatch, Font, rechargeString, new Vector2((int)(640 - textSize.X / 2), 300f), Color.WhiteSmoke,
                Color.Black);

            return;
        }

        string rString = ResourceStrings2.csh();
        Vector2 hF = Font.MeasureString(rString);

        SpriteHelper.DrawOutlinedString(spritebatch, Font, rString, new Vector2((int)(640 - hF.X / 2), 300f), Color.WhiteSmoke, Color.Black);
    }

    internal void DrawProgressBar(SpriteBatch spritebatch) {

        HoverDroneVehicle casted = GameContext.Session.GetLocalPlayer().Vehicle as HoverDroneVehicle;

        if (casted == null) {
            return;
        }

        // GetBehaviour must return a CameraController, because this direct cast throws otherwise.
        // The elapsed time is truncated to the bar width in pixels.
        int dimensions = (int)((CameraController)casted.GetBehaviour()).GetElapsedTime();

        // The bar is centred on x = 640; a width of 200 spans x 540 to 740 at y = 660, 30 px tall.
        Rectangle body = new Rectangle(640 - dimensions / 2, 660, dimensions, 30);

        SpriteHelper.FillRect(spritebatch, body, Color.Yellow);
    }

    /// <summary>
    /// Advances HUD state once per frame. It updates tier effects and overlay blips, routes input
    /// to the lobby or the block menu when paused, expires the panel message, and updates the feed.
    /// </summary>
    internal void Update(GameTime gameTime) {
        this.UpdateTierEffects();

        if (Overlay != null) {
            Overlay.UpdateBlips(gameTime);
        }

        // While paused and this player flag is set, an open chat sends input to the inventory and
        // lobby; otherwise input goes to the block-set menu.
        if (GameState.IsPaused && GetLocalPlayer().ejn) {
            if (GameContext.Session.IsChatOpen) {
                this.Inventory.HandleInput();

                this.Lobby.LayoutItems(0.0f, RoundOption.XYZ_Everything);
                this.Lobby.Update(gameTime, GameContext.GetGame().IsActive);

                this.Lobby.HandleInput(null, GameContext.GetGame().GetScreenManager().inputState, null);

                // Hover selection scans only the visible items, up to but not including
                // GetLastVisibleIndex. The first item containing the mouse becomes selected.
                for (int i = this.Lobby.GetFirstVisibleIndex(); i < this.Lobby.GetLastVisibleIndex(); i++) {
                    MenuItem current = this.Lobby.Items[i];

                    if (this.Lobby.ContainsPoint(current.Bounds, InputBindings.GetMousePosition())) {
                        this.Lobby.selectedIndex = i;

                        break;
                    }
                }
            }
            else {
                this.HandleInput();
                this.NavigateGroups();

                this.Menu.Update();

                int? currentOption = this.Menu.GetClickedIndex();

                if (currentOption.HasValue) {
                    // Picking a set moves SelectedIndex and resets CursorIndex to 0, so the grid
                    // highlight starts at the first cell of the new set.
                    this.SelectedIndex = currentOption.Value;
                    this.CursorIndex = 0;
                }
            }
        }

        // MessageTimer counts down in seconds. When it reaches or passes 0, the panel state is
        // cleared, which stops DrawTeamBanner; a value of 2.0 lasts about 120 frames at 60 fps.
        if (this.MessageTimer > 0.0f) {
            this.MessageTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (this.MessageTimer <= 0f) {
                this.SetPanelState(null);
            }
        }

        // This check uses the session's IsPaused, not the GameState.IsPaused flag used above.
        if (!GameContext.Session.IsPaused) {
            this.GetFeed().Update(gameTime);
        }
    }

    internal void DrawPlayerTag(PlayerCharacter sender, SpriteBatch spriteBatch) {
        // In a Crate, only the scope overlay is drawn and the crosshair is skipped.
        if (sender.Vehicle is Crate) {
            sender.GetWeapons().DrawScopeOverlay(spriteBatch);

            return;
        }

        // The crosshair is shown for living, non-spectator players, and in MeteorSurvival
        // regardless of death or team.
        if (!(sender.IsDeadState || sender.Team == Team.XYZ_Spectator) || GameState.Session.Mode == GameMode.MeteorSurvival) {
            sender.GetWeapons().DrawCrosshair(spriteBatch);
        }
    }
}
