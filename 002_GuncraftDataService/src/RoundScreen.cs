/*
 * Builds the round menu where the local player picks a class loadout, ends the round, spectates or
 * goes to the main menu, and draws the highlighted loadout's details beside the list. Loadout
 * items are added first, so a loadout item's menu index is also its loadout index, and the
 * selection handler stores it as the player's ClassIndex. Each choice except the main menu runs
 * EnterSpectatorMode, which sets the player's ejh flag once and sends player state, then
 * ReturnToMenu, which removes the screen. Update takes the spectate path when the local player's
 * team is XYZ_Spectator.
 */
using System;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class RoundScreen : CaptionPanel
   {
    /// <summary>Initializes a new instance of the <see cref="RoundScreen" /> class.</summary>
    internal RoundScreen() : base(ResourceStrings2.buc())
      {
      // Session class overrides, when any exist, replace the profile's own loadouts as the
      // selectable list.
      if (GameState.Session.ClassOverrides.Count>0)
         {
         foreach (ClassLoadout loadout in GameState.Session.ClassOverrides)
            {
            this.AddItem(loadout.Name, new EventHandler<ClickEventArgs>(this.OnLoadoutSelected));
            }
         }
      else
         {
         foreach (ClassLoadout loadout in GameSession.Profile.Loadouts)
            {
            this.AddItem(loadout.Name, new EventHandler<ClickEventArgs>(this.OnLoadoutSelected));
            }
         }
      // This item follows the loadouts, so its index equals the loadout count and Draw3 draws no
      // loadout details for it.
      this.AddItem(ResourceStrings2.cru(), new EventHandler<ClickEventArgs>(this.OnRoundEnded));
      // Players whose ejh flag is already set get a main menu item; the rest get a spectate item.
      if (GameContext.Session.GetLocalPlayer().ejh)
         {
         this.AddItem(ResourceStrings2.ResourceText057(), new EventHandler<ClickEventArgs>(this.OnMainMenuSelected));
         }
      else
         {
         this.AddItem(ResourceStrings2.cxf(), new EventHandler<ClickEventArgs>(this.OnSpectateSelected));
         }
      this.Menu.Scrollbar=new ScrollBar(368, Vector2.Zero);
      this.Menu.ScrollbarOffset=new Vector2(-14f, this.Menu.ListPosition.Y - 14f);
      }

    private void OnMainMenuSelected(Object sender, ClickEventArgs e)
      {
      // The screen is removed before the main menu is added, so only the new screen stays on the
      // stack.
      this.GetScreenManager().RemoveScreen(this);
      this.GetScreenManager().AddScreen(new MainMenuScreen3(), this.GetControllingPlayer());
      }

    private void OnLoadoutSelected(Object sender, ClickEventArgs e)
      {
      // Late-join limits apply only when the session's IsCollisionEnabled is false and the
      // player's ejh flag is clear; otherwise the chosen loadout is always accepted.
      if (!GameContext.Session.IsCollisionEnabled&&!GameContext.Session.GetLocalPlayer().ejh)
         {
         if (GameState.Session.Mode==GameMode.LavaSurvival||GameState.Session.Mode==GameMode.Race||GameState.Session.Mode==GameMode.MeteorSurvival)
            {
            float elapsed=GameContext.Session.GetCurrentMatch().TimeRemaining;
            TimeSpan roundLength=TimeSpan.FromMinutes(GameContext.Session.GetCurrentMatch().DurationMinutes);
            // For a 10-minute match the round length is 600 s and the threshold 540 s, so a
            // TimeRemaining of 500 sends the player to spectate, while 570 lets the loadout
            // through.
            if (elapsed<(float)(roundLength.TotalSeconds-60.0))
               {
               this.OnSpectateSelected(sender, e);
               return;
               }
            }
         // In HideAndACeek mode the loadout is refused unless the session's EnableBlur is set.
         if (GameState.Session.Mode==GameMode.HideAndACeek&&!GameContext.Session.EnableBlur)
            {
            this.OnSpectateSelected(sender, e);
            return;
            }
         }
      // The menu index is stored as the class index, which holds because loadout items occupy the
      // first positions of the list.
      GameContext.Session.GetLocalPlayer().ClassIndex=this.Menu.selectedIndex;
      this.EnterSpectatorMode();
      this.ReturnToMenu();
      }

    private void OnSpectateSelected(Object sender, ClickEventArgs e)
      {
      // Spectating uses class index 0, while OnRoundEnded uses -1.
      GameContext.Session.GetLocalPlayer().ClassIndex=0;
      if (!GameContext.Session.GetLocalPlayer().ejh)
         {
         GameContext.Session.GetLocalPlayer().Team=Team.XYZ_Spectator;
         }
      NetOutgoingMessage message=GameContext.Session.CreateOutgoingMessage();
      // The message carries the bytes 16, the local team id, 3, the player's team index and true,
      // and goes out reliably sequenced on channel 31.
      message.Write((byte)16);
      message.Write(GameContext.Session.GetLocalTeamId());
      message.Write((byte)3);
      message.Write((byte)GameContext.Session.GetLocalPlayer().TeamIndex);
      message.Write(true);
      GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableSequenced, 31);
      this.EnterSpectatorMode();
      this.ReturnToMenu();
      }

    /// <summary>
    /// Hides the mouse and removes this screen; it adds no new screen, so whatever lies beneath
    /// becomes visible.
    /// </summary>
    internal void ReturnToMenu()
      {
      GameContext.HideMouse();
      this.GetScreenManager().RemoveScreen(this);
      }

    /// <summary>
    /// Guarded by the ejh flag, so state is sent once; eqq(false) and the flag change come before
    /// SendPlayerState so the sent state includes them.
    /// </summary>
    internal void EnterSpectatorMode()
      {
      if (!GameContext.Session.GetLocalPlayer().ejh)
         {
         GameContext.Session.GetLocalPlayer().eqq(false);
         GameContext.Session.GetLocalPlayer().ejh=true;
         GameContext.Session.SendPlayerState();
         }
      }

    protected override void HandleBack(PlayerIndex index)
      {
      // Back is ignored until the ejh flag is set; then the screen closes and the main menu is
      // added.
      if (GameContext.Session.GetLocalPlayer().ejh)
         {
         base.HandleBack(index);
         this.GetScreenManager().AddScreen(new MainMenuScreen3(), this.GetControllingPlayer());
         }
      }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
      {
      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
      // Checked every frame, so a team change to XYZ_Spectator made elsewhere sends the spectate
      // message and closes this screen.
      if (GameContext.Session.GetLocalPlayer().Team==Team.XYZ_Spectator)
         {
         this.OnSpectateSelected(this, new ClickEventArgs(PlayerIndex.One));
         }
      }

    /// <summary>Draw format text on the given sprite batch.</summary>
    /// <param name="spriteBatch">A sprite batch to draw on.</param>
    private void DrawLoadoutDetails(SpriteBatch spriteBatch)
      {
      // Each row has an orange-red label at x 600 and a white value at x 835, with rows 32 pixels
      // apart starting at y 196.
      this.DrawShadowedString(spriteBatch, ResourceStrings2.crg()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 196f), Color.OrangeRed);
      string text;
      // A custom weapon's name comes from the skin package found by its id; otherwise the primary
      // weapon definition supplies it.
      if (GameSession.Profile.Loadouts[this.Menu.selectedIndex].HasCustomWeapon)
         {
         text=GameState2.SkinPackages.Find(GameSession.Profile.Loadouts[this.Menu.selectedIndex].CustomWeaponId).Name;
         }
      else
         {
         text=GameState2.WeaponDefinitions[GameSession.Profile.Loadouts[this.Menu.selectedIndex].PrimaryWeapon].Name;
         }
      this.DrawShadowedString(spriteBatch, text, new Vector2(835f, 196f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.cve()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 228f), Color.OrangeRed);
      text=GameState2.WeaponDefinitions[GameSession.Profile.Loadouts[this.Menu.selectedIndex].SecondaryWeapon].Name;
      this.DrawShadowedString(spriteBatch, text, new Vector2(835f, 228f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.ckn()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 260f), Color.OrangeRed);
      text=GameState2.WeaponDefinitions[GameSession.Profile.Loadouts[this.Menu.selectedIndex].MeleeWeapon].Name;
      this.DrawShadowedString(spriteBatch, text, new Vector2(835f, 260f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.bvi()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 292f), Color.OrangeRed);
      // The two grenade rows read Grenades[0] and Grenades[1], so each loadout needs at least two
      // grenade entries.
      this.DrawShadowedString(spriteBatch, GameState2.GrenadeDefinitions[GameSession.Profile.Loadouts[this.Menu.selectedIndex].Grenades[0]].text, new Vector2(835f, 292f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.bvj()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 324f), Color.OrangeRed);
      this.DrawShadowedString(spriteBatch, GameState2.GrenadeDefinitions[GameSession.Profile.Loadouts[this.Menu.selectedIndex].Grenades[1]].text, new Vector2(835f, 324f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.buz()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 356f), Color.OrangeRed);
      this.DrawShadowedString(spriteBatch, GameState2.ClassDefinitions[(int)GameSession.Profile.Loadouts[this.Menu.selectedIndex].Gear].DisplayName, new Vector2(835f, 356f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.bvh()+ResourceStrings.ResolveString(474071618), new Vector2(600f, 388f), Color.OrangeRed);
      this.DrawShadowedString(spriteBatch, GameState2.TradeDefinitions[(int)GameSession.Profile.Loadouts[this.Menu.selectedIndex].PlayerClass].DisplayName, new Vector2(835f, 388f), Color.White);
      this.DrawShadowedString(spriteBatch, ResourceStrings2.cox(), new Vector2(600f, 420f), Color.OrangeRed);
      // Equipment runs from the last entry to the first, beginning at row 7; with three entries,
      // index 2 draws as "3" at y 420, index 1 at 452 and index 0 at 484.
      for (int index=GameSession.Profile.Loadouts[this.Menu.selectedIndex].Equipment.Length-1; index>=0; index--)
         {
         this.DrawShadowedString(spriteBatch, index+1+ResourceStrings.ResolveString(474073590)+GameSession.Profile.Loadouts[this.Menu.selectedIndex].Equipment[index].localizedName, new Vector2(835f, (float)(196+(GameSession.Profile.Loadouts[this.Menu.selectedIndex].Equipment.Length-1-index+7)*32)), Color.White);
         }
      }

    /// <summary>Draw a string to the screen with a shadow.</summary>
    /// <param name="spriteBatch">A sprite batch to draw on.</param>
    /// <param name="s">String to display.</param>
    /// <param name="pos">Position to display at.</param>
    /// <param name="color">Color to display in.</param>
    private void DrawShadowedString(SpriteBatch spriteBatch, string s, Vector2 pos, Color color)
      {
      // Two black copies offset by 2 and 1 pixels form the shadow; the colored text is drawn last
      // so it sits on top.
      spriteBatch.DrawString(this.HighlightFont, s, new Vector2(pos.X+2f, pos.Y+2f), Color.Black);
      spriteBatch.DrawString(this.HighlightFont, s, new Vector2(pos.X+1f, pos.Y+1f), Color.Black);
      spriteBatch.DrawString(this.HighlightFont, s, pos, color);
      }

    /// <param name="gameTime">The current game time.</param>
    internal override void Draw3(GameTime gameTime)
      {
      base.Draw3(gameTime);
      SpriteBatch spriteBatch=this.GetScreenManager().GetSpriteBatch();
      spriteBatch.Begin();
      // Only indices inside the profile's loadout list draw details, so the round-end, spectate
      // and main menu items after the loadouts show none.
      if (this.Menu.selectedIndex<GameSession.Profile.Loadouts.Count)
         {
         this.DrawLoadoutDetails(spriteBatch);
         }
      spriteBatch.End();
      }

    internal void OnRoundEnded(Object sender, ClickEventArgs e)
      {
      // Class index -1 sets this choice apart from spectating (0) and from any loadout index.
      GameContext.Session.GetLocalPlayer().ClassIndex=-1;
      this.EnterSpectatorMode();
      this.ReturnToMenu();
      }
    }
