using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class ScreenManager : DrawableGameComponent
{
  internal InputSnapshot inputState = new InputSnapshot();

  readonly List<Screen> screens = new List<Screen>();

  readonly List<Screen> screensToUpdate = new List<Screen>();

  SpriteBatch spriteBatch;

  SpriteFont font;

  bool isInitialized;

  bool debugOverlay;

  internal ScreenManager(Game game)
    : base(game)
  {
  }

  internal SpriteBatch GetSpriteBatch()
  {
    return this.spriteBatch;
  }

  internal SpriteFont GetFont()
  {
    return this.font;
  }

  internal bool IsDebugOverlayOn()
  {
    return this.debugOverlay;
  }

  internal void SetDebugOverlay(bool value)
  {
    this.debugOverlay = value;
  }

  /// <summary>
  /// Allows the game component to perform any initialization it needs to before starting
  /// to run.  This is where it can query for any required services and load content.
  /// </summary>
  public override void Initialize()
  {
    base.Initialize();
    this.isInitialized = true;
  }

  /// <summary>
  /// LoadContent will be called once per game and is the place to load
  /// all of your content.
  /// </summary>
  protected override void LoadContent()
  {
    this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
    this.font = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474049732));

    Screen[] mmsScreens = this.GetScreensSnapshot();
    foreach (Screen currentMmsScreen in mmsScreens)
    {
      currentMmsScreen.LoadContent();
    }
  }

  /// <summary>
  /// UnloadContent will be called once per game and is the place to unload
  /// all content.
  /// </summary>
  protected override void UnloadContent()
  {
    GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474049758));

    foreach (Screen item in this.screens)
    {
      item.UnloadContent();
    }
  }

  /// <summary>
  /// Allows the game component to update itself.
  /// </summary>
  /// <param name="gameTime">Provides a snapshot of timing values.</param>
  public override void Update(GameTime gameTime)
  {
    this.inputState.Poll();

    InputBindings.UpdateInputCache();

    this.screensToUpdate.Clear();
    foreach (Screen mms in this.screens)
    {
      this.screensToUpdate.Add(mms);
    }

    if (this.screensToUpdate.Count > 0)
    {
      bool otherFocus = !this.Game.IsActive || GameContext.GetGame().IsLoading();
      bool hasActiveFocus = false;

      if (GameContext.Session != null)
      {
        if (GameContext.Session.GetLocalPlayer() != null)
        {
          GameContext.Session.GetLocalPlayer().IsInMenu = !(this.screensToUpdate[this.screensToUpdate.Count - 1] is HostScreen)
            && !(this.screensToUpdate[this.screensToUpdate.Count - 1] is RoundTimerHud);
        }
      }

      for (int i = this.screensToUpdate.Count - 1; i >= 0; i--)
      {
        this.screensToUpdate[i].Update(gameTime, otherFocus, hasActiveFocus);
        if (this.screensToUpdate[i].GetTransitionState() == RoundOption.TransitionOn || this.screensToUpdate[i].GetTransitionState() == RoundOption.ShownCompletely)
        {
          if (!otherFocus)
          {
            // This is the active screen
            this.screensToUpdate[i].HandleInput(this.inputState);
            otherFocus = true;
          }

          // If this menu screen takes exclusive focus, nothing else
          // in the stack should receive keyboard/gamepad input
          if (!this.screensToUpdate[i].IsPopup())
          {
            hasActiveFocus = true;
          }
        }
      }
    }

    if (this.debugOverlay)
    {
      this.ListScreenNames();
    }

    InputBindings.IsSuspended = !GameContext.GetGame().IsActive;
  }

  void ListScreenNames()
  {
    List<string> mmsNames = new List<string>();

    foreach (Screen mms in this.screens)
    {
      mmsNames.Add(mms.GetType().Name);
    }
  }

  /// <summary>
  /// This is called when the game should draw itself.
  /// </summary>
  /// <param name="gameTime">Provides a snapshot of timing values.</param>
  public override void Draw(GameTime gameTime)
  {
    foreach (Screen mms in this.screens)
    {
      if (mms.GetTransitionState() == RoundOption.Hidden)
      {
        continue;
      }

      mms.Draw3(gameTime);
    }
  }

  internal void AddScreen(Screen mms, PlayerIndex? playerIndex)
  {
    mms.SetControllingPlayer(playerIndex);
    mms.SetScreenManager(this);
    mms.SetExiting(false);
    this.screens.Add(mms);

    // If this component has already been initialized, but
    // the menu screen has not been, need to initialize it.
    if (this.isInitialized)
    {
      mms.LoadContent();
    }

    mms.Update(new GameTime(), true, true);
  }

  internal void RemoveScreen(Screen mms)
  {
    if (this.isInitialized)
    {
      GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474049784) + mms + ResourceStrings.ResolveString(474071202));
      mms.UnloadContent();
      mms.ResetFocus();
    }

    this.screens.Remove(mms);
  }

  // Rebuilds the items of every menu (after the language changed).
  internal void RebuildMenus()
  {
    foreach (Screen screen in this.screens)
    {
      MenuScreen3 menu = screen as MenuScreen3;
      if (menu != null)
      {
        menu.BuildMenu();
      }
    }
  }

  // Restores the device states SpriteBatch changes, for 3D drawing after it.
  internal void ResetRenderStates()
  {
    this.GraphicsDevice.BlendState = BlendState.Opaque;
    this.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
    this.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
  }

  internal Screen[] GetScreensSnapshot()
  {
    return this.screens.ToArray();
  }

  internal void DrawFade(float alpha)
  {
    this.spriteBatch.Begin();
    this.spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(0, 0, 1280, 720), Color.Black * alpha);
    this.spriteBatch.End();
  }

  internal void ReleaseScreens()
  {
    foreach (Screen item in this.screens)
    {
      item.OnDispose();
    }
  }
}
