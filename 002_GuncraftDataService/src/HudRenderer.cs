/*
 * Draws the in-game heads-up display for a 1280x720 screen. The constructor fixes the screen
 * metrics and wires three menu items. LoadLayout must run before the first Draw: it loads the
 * fonts, derives the panel rectangles from the font height and the panel sprite, and creates the
 * message feed and either the race minimap or the radar. Each frame, Draw chooses HUD pieces from
 * the local player's vehicle, the spectated player, the game mode and the pause flags. It ends its
 * first sprite batch so the minimap or radar can draw, then opens a second batch for everything
 * else. A banner set through SetPanelState is read back by DrawNotifications while drawing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework.Content;

internal sealed partial class HudRenderer
{
    private static readonly Random random = new Random();

    /// <summary>
    /// The sorting comparers are static readonly, so every HudRenderer shares one instance of each
    /// instead of allocating per sort.
    /// </summary>
    private static readonly CombatOrderComparer combatComparer = new CombatOrderComparer();
    private static readonly DescendingComparer soundBank = new DescendingComparer();

    private static readonly ScoreComparer hideComparer = new ScoreComparer();
    private static readonly DefaultOrderComparer defaultComparer = new DefaultOrderComparer();

    /// <summary>
    /// BuildScoreBoard leaves exactly one of Overlay and raceOverlay non-null: raceOverlay in Race
    /// mode, Overlay otherwise.
    /// </summary>
    private RadarRenderer Overlay;
    private Minimap raceOverlay;

    private SpriteFont Font;
    private SpriteFont TitleFont;

    /// <summary>
    /// barBounds, AnchorBounds and StatusBounds are set once in LoadLayout. TooltipBounds is
    /// recomputed on every frame that shows the Onslaught wave panel.
    /// </summary>
    private Rectangle topPanelArea;
    private Rectangle leftPanelArea;
    private Rectangle ammoPanelRect;
    private Rectangle StatusBounds;
    private Rectangle barBounds;
    private Rectangle TooltipBounds;
    private Rectangle ToolbarBounds;
    private Rectangle killFeedArea;
    private Rectangle ammoArea;
    private Rectangle radarArea;
    private Rectangle AnchorBounds;
    private Rectangle Bounds;

    /// <summary>
    /// Fixed in the constructor for a 1280x720 screen: TextX and screenCenterY are the screen
    /// centre (640, 360), and RightEdge and BottomEdge are the far edges.
    /// </summary>
    private readonly int TextX;
    private readonly int screenCenterY;
    private readonly int screenLeft;
    private readonly int RightEdge;
    private readonly int anchorY;
    private readonly int BottomEdge;

    private float fadeTimer;
    private float pulseTimer;
    private readonly int[] columnWidths = new int[3];
    private bool isPaused;
    /// <summary>
    /// LoadLayout sizes this to 800x470 and centres it horizontally.
    /// </summary>
    private Rectangle PanelBounds;

    /// <summary>
    /// LoadLayout copies the block names into the dropdown in enumeration order, so a dropdown
    /// index matches a position in Loadout.Blocks.
    /// </summary>
    private readonly BlockPalette Loadout = new BlockPalette();
    /// <summary>
    /// LoadLayout adds two regions here, each built with the arguments 210 and 26.
    /// </summary>
    private readonly List<ClickableRegion> SlotButtons = new List<ClickableRegion>();
    private readonly List<ClickableRegion> ItemButtons = new List<ClickableRegion>();

    private int SelectedIndex;
    private int CursorIndex;
    /// <summary>
    /// Null means no banner is shown. The banner text and team are replaced as a whole through
    /// SetPanelState.
    /// </summary>
    private Nullable<HudPanel> panelState;

    /// <summary>A centred banner for one team (flag taken, returned, dropped).</summary>
    internal struct HudPanel
    {
        internal string Text;
        internal Team Team;
    }
    /// <summary>
    /// Reset to 2 each time SetPanelState receives a banner. Clearing the banner leaves it
    /// unchanged.
    /// </summary>
    private float MessageTimer;
    /// <summary>
    /// The colour picked here is written into the session palette by the third menu item. Its
    /// content is loaded in LoadLayout.
    /// </summary>
    internal ColorSlider Inventory = new ColorSlider(new Rectangle(640, 100, 200, 200));

    private readonly List<PlayerCharacter> leftPlayers = new List<PlayerCharacter>();
    private readonly List<PlayerCharacter> rightPlayers = new List<PlayerCharacter>();
    private readonly List<PlayerCharacter> spectators = new List<PlayerCharacter>();

    private DropdownMenu Menu;

    /// <summary>
    /// Holds the three pause-menu items added in the constructor. LoadLayout resets it, moves it to
    /// (300, 200) and swaps each item's font.
    /// </summary>
    private readonly ItemList Lobby = new ItemList(null)
    {
        MouseWheelNavigation = false,
        ShowItemFrames = false
    };
    private Vector2 menuOrigin = new Vector2(10, 420);

    private int lastFilledCount;
    /// <summary>
    /// Peak of simultaneously playing sounds seen by DrawSoundStats. The code here only ever raises
    /// it.
    /// </summary>
    private int maxSoundCount;

    /// <summary>
    /// Stays null until LoadLayout creates it, so GetFeed must not be used before then.
    /// </summary>
    private MessageFeed radarPanel;

    /// <summary>
    /// The screen metrics are hard-coded here rather than read from the graphics device.
    /// </summary>
    internal HudRenderer()
    {
        TextX = 640;
        screenCenterY = 360;
        screenLeft = 0;
        RightEdge = 1280;
        anchorY = 0;
        BottomEdge = 720;
        // The first item only closes the menu and hides the mouse, through OnFirstItemSelected.
        Lobby.AddItem(new MenuItem(ResourceStrings2.ConfirmItemText(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnFirstItemSelected));
        Lobby.AddItem(new MenuItem(ResourceStrings2.ResetBlockItemText(), null)).AddSelected(new EventHandler<ClickEventArgs>((sender, args) =>
        {
            // Resets the block type at the build tool's selected slot, then closes the menu and
            // hides the mouse.
            WorldManager.ActiveBlockTypes[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()] = BlockType.XYZ_MuzzleFlash;
            GameContext.Session.GetLocalPlayer().IsMenuOpen = false;
            GameContext.HideMouse();
        }));
        Lobby.AddItem(new MenuItem(ResourceStrings2.ResourceText013(), null)).AddSelected(new EventHandler<ClickEventArgs>((sender, args) =>
        {
            // Writes the slider colour into the session palette at the build tool's selected slot.
            // Unlike the other two items, it leaves the menu open.
            List<Color> colors = GameContext.Session.Palette;
            colors[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()] = this.Inventory.GetColor();
        }));
    }

    internal MessageFeed GetFeed()
    {
        return radarPanel;
    }
    private void SetRadarPanel(MessageFeed feed)
    {
        this.radarPanel = feed;
    }

    private readonly Vector2[] menuPoints = new Vector2[3];
    private readonly Rectangle cellBounds = new Rectangle(2, 2, 36, 29);
    private readonly StringBuilder textBuffer = new StringBuilder(20, 20);
    private readonly string[,] hudLabels = new string[2, 19];
    private readonly string[] leftLabels = new string[2];
    private readonly string[] rightLabels = new string[2];
    private readonly string[] statusLabels = new string[2];

    /// <summary>
    /// Reads the session on every call, so a change of local player shows up on the next use.
    /// </summary>
    private static PlayerCharacter GetLocalPlayer()
    {
        return GameContext.Session.GetLocalPlayer();
    }

    /// <summary>
    /// A player driving a vehicle sees the vehicle seat's weapon. A passenger, or a player on foot,
    /// sees their own current weapon.
    /// </summary>
    private static WeaponInstance GetViewedEntity()
    {
        if ((GetLocalPlayer().Vehicle != null) && (!GetLocalPlayer().IsPassenger()))
        {
            return GetLocalPlayer().Vehicle.GetSeat();
        }

        return GetLocalPlayer().GetWeapons().Current;
    }
    /// <summary>
    /// This accessor and the next two read from GetViewedEntity on every call, so entering a
    /// vehicle or switching weapons shows up at once.
    /// </summary>
    private static int GetViewX()
    {
        return GetViewedEntity().Rows;
    }
    private static int GetViewY()
    {
        return GetViewedEntity().Capacity;
    }
    private static int GetWeaponIndex()
    {
        return GetViewedEntity().Data.Model.RowCount;
    }
    /// <summary>
    /// Sixteen labels, resolved once when the type is initialised.
    /// </summary>
    private static readonly string[] labelNames = new string[] { ResourceStrings2.HudLabel01(), ResourceStrings2.HudLabel02(), ResourceStrings2.HudLabel03(), ResourceStrings2.HudLabel04(), ResourceStrings2.HudLabel05(), ResourceStrings2.HudLabel06(), ResourceStrings2.HudLabel07(), ResourceStrings2.HudLabel08(), ResourceStrings2.HudLabel09(), ResourceStrings2.HudLabel10(), ResourceStrings2.HudLabel11(), ResourceStrings2.HudLabel12(), ResourceStrings2.HudLabel13(), ResourceStrings2.HudLabel14(), ResourceStrings2.HudLabel15(), ResourceStrings2.HudLabel16() };
    internal Nullable<HudPanel> GetPanelState()
    {
        return panelState;
    }
    /// <summary>
    /// Passing null clears the banner without touching MessageTimer.
    /// </summary>
    internal void SetPanelState(Nullable<HudPanel> val)
    {
        panelState = val;
        if (val.HasValue)
            MessageTimer = 2;
    }

    /// <summary>
    /// Outside Race, the radar takes StatusBounds, so this must run after LoadLayout has set that
    /// rectangle; LoadLayout calls it in the right order.
    /// </summary>
    internal void BuildScoreBoard()
    {
        if (GameState.Session.Mode == GameMode.Race)
        {
            raceOverlay = new Minimap(new Vector2(10, 460));
            raceOverlay.BuildTexture();
            Overlay = null;
        }
        else
        {
            Overlay = new RadarRenderer(StatusBounds);
            Overlay.CreateBatch();
            raceOverlay = null;
        }
    }
    /// <summary>
    /// Order matters: the bar height comes from Font, the anchor from the bar, the status area from
    /// the anchor, and the feed and radar from those.
    /// </summary>
    internal void LoadLayout()
    {
        Font = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474080264));
        TitleFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474062687));
        int num;
        float y = this.Font.MeasureString(ResourceStrings.ResolveString(474062706)).Y;
        // The text height plus 10 pixels of padding; text 18 high gives a bar 28 high.
        int height = (int)((y + 10.0f));
        // Right-aligned 20 pixels in from the screen edge, using the panel sprite width. If that
        // width were 145 and the height 28, the bar would sit at x 1115, y 672.
        this.barBounds = new Rectangle(this.RightEdge - 20 - SpriteAtlas.PanelBackground.Width, this.BottomEdge - 20 - height, 145, height);
        this.AnchorBounds.X = this.barBounds.X;
        // Placed 145 pixels above the bar's top and 100 high, sharing its X and width; with the
        // bar at y 672 it starts at 527.
        this.AnchorBounds.Y = this.barBounds.Top - 145;
        this.AnchorBounds.Width = this.barBounds.Width;
        this.AnchorBounds.Height = 100;
        this.StatusBounds = new Rectangle(this.screenLeft + 20, this.AnchorBounds.Top, 150, 150);
        // The feed starts at the status area's left edge, 160 pixels above the bar.
        this.SetRadarPanel(new MessageFeed(new Vector2((float)this.StatusBounds.Left, (float)(this.barBounds.Top - 160))));
        this.SlotButtons.Add(new ClickableRegion(210, 0x1a));
        this.SlotButtons.Add(new ClickableRegion(210, 0x1a));
        this.BuildScoreBoard();
        this.GetFeed().LoadContent();
        this.PanelBounds.Width = 800;
        this.PanelBounds.Height = 470;
        // 0x500 is 1280, so X = (1280 - 800) / 2 = 240.
        this.PanelBounds.X = (0x500 - this.PanelBounds.Width) / 2;
        this.PanelBounds.Y = 80;
        string[] items = new string[this.Loadout.Blocks.Count];
        num = 0;
        foreach (BlockPalette2 block in Loadout.Blocks)
        {
            items[num] = block.Name;
            num++;
        }
        // Offset (284, 7) inside PanelBounds; with PanelBounds at (240, 80), the dropdown sits at
        // (524, 87), 250x32.
        Menu = new DropdownMenu(items, ResourceStrings2.BlockMenuTitle(), new Rectangle(PanelBounds.Left + 284, PanelBounds.Top + 7, 250, 0x20), true);
        Inventory.LoadContent();
        Lobby.ResetItems();
        Lobby.ListPosition = new Vector2(300f, 200f);
        foreach (MenuItem item in Lobby.Items)
            item.Font = GameContext.GetGame().GetScreenManager().GetFont();
    }
    /// <summary>
    /// The first batch uses non-premultiplied blending with point sampling. It ends before the
    /// minimap or radar draws, and a second batch with default settings follows. If the local
    /// player is null, only the final End runs, which closes the first batch.
    /// </summary>
    internal void Draw(GameTime it, SpriteBatch ks)
    {
        if (ks == null)
        {
            GameState2.Log.Error(ResourceStrings.ResolveString(474062714));
        }

        ks.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
        if (GameContext.Session == null)
        {
            GameState2.Log.Error(ResourceStrings.ResolveString(474062615));
        }

        PlayerCharacter fc = GameContext.Session.GetLocalPlayer();
        if (fc != null) {
            if (GameState.Session == null)
            {
                GameState2.Log.Error(ResourceStrings.ResolveString(474062641));
            }

            // A half-transparent gray tint over the whole screen while paused, except in
            // FreeBuild.
            if (GameContext.Session.IsPaused && GameState.Session.Mode != GameMode.FreeBuild) {
                ks.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(0, 0, 1280, 720), (Color.Gray * 0.5f));
            }
            if (!fc.IsDeadState && (fc.Team != Team.XYZ_Spectator)) {
                DrawGridTiles(ks);
            }

            DrawPlayerTag(fc, ks);
            // Only the first matching vehicle type gets a panel. AttackBike, WeaponMount and
            // TankUnit also match when the spectated player uses them; RotatingTurret and
            // HoverDroneVehicle match only the player's own vehicle.
            if ((fc.Vehicle is Crate))
            {
                DrawMainHud(ks);
            }
            else
            {
                if(fc.Vehicle is AttackBike)
                {
                    DrawDualPanel(ks);
                }
                else
                {
                    // ContainsKey comes before the indexer, so a spectated id missing from Players
                    // skips the branch instead of throwing.
                    if (GameContext.Session.Players.ContainsKey(fc.GetSpectatedId()) && (GameContext.Session.Players[fc.GetSpectatedId()].Vehicle is AttackBike))
                    {
                        DrawDualPanel(ks);
                    }
                    else
                    {
                        if (((fc.Vehicle is WeaponMount) && (!fc.IsPassenger())) || GameContext.Session.Players.ContainsKey(fc.GetSpectatedId()) && (GameContext.Session.Players[fc.GetSpectatedId()].Vehicle is WeaponMount) && (!GameContext.Session.Players[fc.GetSpectatedId()].IsPassenger()))
                        {
                            DrawSidePanels(ks);
                        }
                        else
                        {
                            if ((fc.Vehicle is TankUnit) || GameContext.Session.Players.ContainsKey(fc.GetSpectatedId()) && (GameContext.Session.Players[fc.GetSpectatedId()].Vehicle is TankUnit))
                            {
                                DrawGaugeFrame(ks);
                            }
                            else
                            {
                                if (fc.Vehicle is RotatingTurret)
                                {
                                    DrawStatusPanel(ks);
                                }
                                else
                                {
                                    if (fc.Vehicle is HoverDroneVehicle)
                                    {
                                        DrawGaugeFrame2(ks);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            // Only a driver whose vehicle carries passengers gets this icon.
            if ((fc.Vehicle != null) && (!fc.IsPassenger()) && (fc.Vehicle.passengers.Count > 0))
            {
                DrawHealthIcon(ks);
            }
            ks.End();
            // Drawn between the two batches, with the overlay that BuildScoreBoard created for the
            // mode.
            if (GameState.Session.ShowHealth)
            {
                if (GameState.Session.Mode == GameMode.Race)
                {

                    raceOverlay.Draw(ks);
                }
                else
                {
                    if (this.Overlay == null)
                    {
                        GameState2.Log.Error(ResourceStrings.ResolveString(474062544));
                    }
                    Overlay.DrawRadar(it);
                }
            }

            ks.Begin();
            DrawWeaponInfo(ks);
            // In survival modes a dead or spectating player sees the name of the player being
            // watched.
            if ((GameState.Session.Mode == GameMode.LavaSurvival) || (GameState.Session.Mode == GameMode.MeteorSurvival))
            {
                if (GameContext.Session.GetLocalPlayer().IsDeadState || GameContext.Session.GetLocalPlayer().Team == Team.XYZ_Spectator)
                {
                    DrawSpectatorInfo(ks, it);
                }
            }
            if (!fc.IsDeadState && (fc.Team != Team.XYZ_Spectator))
            {
                DrawBorderTiles(ks);
            }
            // Ammo and the selected weapon are hidden in Spleef, for spectators and for dead
            // players.
            if ((GameState.Session.Mode != GameMode.Spleef) && (fc.Team != Team.XYZ_Spectator) && !fc.IsDeadState)
            {
                DrawAmmoPanel(ks);
                DrawSelectedWeapon(ks);
            }
            // Shown when the session forces it, or when the player asks and at least one player is
            // present.
            if (GameContext.Session.ShowScoreboard || (fc.IsScoreboardRequested && (GameContext.Session.Players.Count > 0)))
            {
                DrawScoreboard2(ks);
            }
            DrawReserveIcon(ks);
            if (!GameState.IsPaused)
            {
                DrawScoreboard(ks);
                if (GameState.Session.Mode == GameMode.Race)
                {
                    DrawTopEntries(ks);
                }
                else
                {
                    DrawRoundTimer(ks);
                    if ((GameState.Session.Mode != GameMode.Spleef) && (fc.Team != Team.XYZ_Spectator) && !fc.IsDeadState)
                    {
                        DrawPanel(ks);
                        DrawBlockSlots(ks);
                    }
                }
            }
            DrawNotifications(ks);
            GetFeed().Draw(ks);
            if (Font == null)
            {
                GameState2.Log.Error(ResourceStrings.ResolveString(474062575));
            }
            // Dead-but-not-eliminated players and spectators get the death screen, which tints
            // only when dead. Otherwise a respawning player sees the countdown.
            if ((fc.IsDeadState && !fc.IsEliminated) || (fc.Team == Team.XYZ_Spectator)) {
                DrawDeathScreen(fc, ks);
            } else if (fc.IsRespawning) {
                string str = string.Format(ResourceStrings2.RespawnFormat(), (uint)fc.RespawnTime);
                Vector2 vector = Font.MeasureString(str);
                // Centred by measuring the text: a string 200 wide starts at x = 640 - 100 = 540,
                // at y 300.
                SpriteHelper.DrawOutlinedString(ks, Font, str, new Vector2((float)(int)(640d - ((double)vector.X / 2d)), 300f), Color.WhiteSmoke, Color.Black);
            }
            if (!GameContext.Session.IsPaused && GameState.Session.Mode == GameMode.Race) {
                DrawRaceInfo(fc, ks);
            }
            // Shown only while the vehicle's timer runs, its position is not loaded, and the mode
            // is not Race. The coordinates are cast to uint before the lookup.
            if (((fc.Vehicle != null) && fc.Vehicle.IsTimerRunning()) && (!WorldManager.IsPositionLoaded((uint)fc.Vehicle.Position.X, (uint)fc.Vehicle.Position.Y, (uint)fc.Vehicle.Position.Z) && (GameState.Session.Mode != GameMode.Race))) {
                DrawVehicleLoadingNotice(fc, ks);
            }

            if (GetViewedEntity() == null)
            {
                GameState2.Log.Error(ResourceStrings.ResolveString(474062471));
            }
            // Sniper rifle and hook shot show the crosshair only while zoomed. Every other weapon
            // shows it all the time, centred on (640, 360).
            if ((GetViewedEntity().Data.Kind != WeaponKind.XYZ_SniperRifle) && (GetViewedEntity().Data.Kind != WeaponKind.XYZ_HookShot))
            {
                ks.Draw(SpriteHelper.secondaryTexture, new Vector2((TextX - (SpriteAtlas.Crosshair.Width / 2)), (screenCenterY - (SpriteAtlas.Crosshair.Height / 2))), SpriteAtlas.Crosshair, Color.White);
            }
            else if (GameContext.Session.GetLocalPlayer().GetWeapons().IsZoomed)
            {
                ks.Draw(SpriteHelper.secondaryTexture, new Vector2((TextX - (SpriteAtlas.Crosshair.Width / 2)), (screenCenterY - (SpriteAtlas.Crosshair.Height / 2))), SpriteAtlas.Crosshair, Color.White);
            }

            if (GameContext.Session.ShowScoreboard)
            {
                // A single-argument Vector2 sets both X and Y, so this draws at (540, 540).
                SpriteHelper.DrawOutlinedString(ks, Font, string.Format(ResourceStrings2.ScoreboardFormat(), GameContext.Session.ScoreboardValue), new Vector2(540f), Color.White, Color.Black);
            }

            if (GameContext.Session.MatchSecondsLeft > 0f)
            {
                // The cast to int drops the fraction, so 3.7 seconds left shows as 3.
                SpriteHelper.DrawCenteredString(ks, Font, string.Format(ResourceStrings2.CountdownFormat(), (int)GameContext.Session.MatchSecondsLeft), new Vector2(640f, 360f), Color.Yellow, Color.Black);
            }

            // The wave panel is 125 wide and 20 taller than the text. Its background is shifted 3
            // left and 3 down, and the wave text is centred 10 pixels below the panel centre.
            if (GameState.Session.Mode == GameMode.Onslaught && !GameContext.Session.IsPaused && !GameContext.Session.IsFrozen && GameContext.Session.Onslaught != null)
            {
                Vector2 size = Font.MeasureString(ResourceStrings.ResolveString(474077870));
                TooltipBounds.Width = 125;
                TooltipBounds.Height = (int)size.Y + 20;
                TooltipBounds.X = 1280 - 20 - SpriteAtlas.PanelBackground.Width;
                TooltipBounds.Y = (AnchorBounds.Top - 64);
                ks.Draw(SpriteHelper.secondaryTexture, new Rectangle(TooltipBounds.Left - 3, TooltipBounds.Top + 3, SpriteAtlas.PanelBackground.Width, SpriteAtlas.PanelBackground.Height), SpriteAtlas.PanelBackground, Color.White);
                SpriteHelper.DrawCenteredString(ks, Font, GameContext.Session.Onslaught.WaveText, new Vector2(this.TooltipBounds.Center.X, this.TooltipBounds.Center.Y + 10), Color.WhiteSmoke, Color.Black);
            }

            // The pause menu shows the portrait when the session asks for it, and otherwise the
            // loadout panel.
            if (GameState.IsPaused && fc.IsMenuOpen)
            {
                if (GameContext.Session.ShowPortrait)
                {
                    DrawPlayerPortrait(ks);
                }
                else
                {
                    DrawLoadoutPanel(ks);
                }
            }

            if (GameState.Session.Mode == GameMode.CaptureTheFlag)
            {
                if (fc.Objective != null)
                {
                    // Lives are shown only when the player has an objective; the team banner is
                    // drawn either way.
                    DrawLivesLabel(ks);
                }
                DrawTeamBanner(ks);
            }
            if (fc.IsDizzy() && !fc.IsDeadState)
            {
                DrawStarfield(ks);
            }

            // A second vehicle chain, separate from the one above; only its first match draws.
            if (fc.Vehicle is Catapult)
            {
                DrawRoundProgress(ks);
            }
            else
            {
                if (fc.Vehicle is CannonTurret)
                {
                    DrawScoreMessage(ks);
                }
                else
                {
                    if (fc.Vehicle is HoverDroneVehicle)
                    {
                        DrawProgressBar(ks);
                    }
                }
            }
        }
        ks.End();
    }
    /// <summary>
    /// Lists every active sound effect with its playing and total handle counts, one row every 16
    /// pixels from y 60, followed by a total row; three effects put the total at 60 + 3 * 16 = 108.
    /// </summary>
    private void DrawSoundStats(SpriteBatch diw) {
        int num = 0;
        int num2 = 0;
        foreach (SoundEffect current in GraphicsSettings.ActiveSounds.Keys) {
            List<GraphicsSettings.SoundHandle> list = GraphicsSettings.ActiveSounds[current];
            int num3 = 0;
            foreach (GraphicsSettings.SoundHandle current2 in list)
            {
                // Disposed instances and those not in the Playing state are left out of the count.
                if (!current2.Instance.IsDisposed && current2.Instance.State == SoundState.Playing)
                {
                    num3++;
                }
            }
            diw.DrawString(Font, current.Name, new Vector2(250f, (float)(60 + num2 * 16)), Color.Orange);
            diw.DrawString(Font, num3.ToString() + ResourceStrings.ResolveString(474075178) + list.Count.ToString(), new Vector2(460f, (float)(60 + num2 * 16)), Color.Orange);
            num2++;
            num += num3;
        }
        if (num > maxSoundCount)
        {
            maxSoundCount = num;
        }
        diw.DrawString(Font, ResourceStrings.ResolveString(474062495), new Vector2(250f, (float)(60 + num2 * 16)), Color.Orange);
        diw.DrawString(Font, num.ToString() + ResourceStrings.ResolveString(474075178) + GraphicsSettings.MaxSoundCount.ToString() + ResourceStrings.ResolveString(474062516) + this.maxSoundCount, new Vector2(460f, (float)(60 + num2 * 16)), Color.Orange);
    }

    private void OnFirstItemSelected(object sender, ClickEventArgs e)
    {
        GameContext.Session.GetLocalPlayer().IsMenuOpen = false;
        GameContext.HideMouse();
    }

    /// <summary>A status banner (e.g. a flag event) outside Capture the Flag, where DrawTeamBanner shows it in the team's colour.</summary>
    private void DrawNotifications(SpriteBatch spriteBatch)
    {
        // Outside Capture the Flag, the banner text appears 30 pixels above the screen centre.
        if (GameState.Session.Mode != GameMode.CaptureTheFlag && GetPanelState().HasValue)
        {
            SpriteHelper.DrawCenteredString(spriteBatch, Font, GetPanelState().Value.Text, new Vector2(TextX, screenCenterY - 30), Color.White, Color.Black);
        }
    }

    /// <summary>Survival modes while out: the name of the player the camera follows.</summary>
    private void DrawSpectatorInfo(SpriteBatch spriteBatch, GameTime gameTime)
    {
        PlayerCharacter watched;
        // Skipped when the spectated id is unknown or is the local player.
        if (GameContext.Session.Players.TryGetValue(GetLocalPlayer().GetSpectatedId(), out watched) && watched != GetLocalPlayer())
        {
            SpriteHelper.DrawCenteredString(spriteBatch, Font, watched.Profile.Name, new Vector2(TextX, BottomEdge - 60), watched.GetNameColor(), Color.Black);
        }
    }

    /// <summary>Dead and waiting to respawn: the screen is tinted red.</summary>
    private void DrawDeathScreen(PlayerCharacter player, SpriteBatch spriteBatch)
    {
        // A spectator who is alive reaches this method without the red tint.
        if (player.IsDeadState)
        {
            spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(0, 0, RightEdge, BottomEdge), Color.DarkRed * 0.3f);
        }
    }

    /// <summary>Race: the split times of the current lap, one line per checkpoint passed.</summary>
    private void DrawRaceInfo(PlayerCharacter player, SpriteBatch spriteBatch)
    {
        // With no laps recorded there is nothing to show.
        if (player.LapTimes.Count == 0)
        {
            return;
        }
        List<float> splits = player.LapTimes[player.LapTimes.Count - 1];
        for (int i = 0; i < splits.Count; i++)
        {
            // Splits are truncated to whole units and stacked 24 pixels apart, starting 20 below
            // the status area; the third split lands at Bottom + 68.
            SpriteHelper.DrawTime(spriteBatch, Font, (int)splits[i], new Vector2(StatusBounds.Left, StatusBounds.Bottom + 20 + i * 24), Color.White, Color.Black);
        }
    }

    /// <summary>The vehicle stands where the world is not loaded yet.</summary>
    private void DrawVehicleLoadingNotice(PlayerCharacter player, SpriteBatch spriteBatch)
    {
        // Drawn 60 pixels below the screen centre, at y 420.
        SpriteHelper.DrawCenteredString(spriteBatch, Font, ResourceStrings2.GetLoadingText(), new Vector2(TextX, screenCenterY + 60), Color.WhiteSmoke, Color.Black);
    }
}
