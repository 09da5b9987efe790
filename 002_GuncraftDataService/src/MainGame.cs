/*
 * Runs the game window on the XNA framework and shows a loading screen while content loads.
 * Startup takes several passes: the first Initialize only creates the splash resources, the first
 * Draw shows the splash, and the next Update runs the full Initialize, which loads everything else
 * through LoadContent. During a load, a background thread draws and presents its own animated
 * frames into a shared 1280x720 render target while holding renderLock. Meanwhile BeginDraw, Draw
 * and EndDraw step aside until that thread stops. After that, every frame is drawn into the same
 * target and stretched into a letterboxed rectangle of the window, and the rectangle's offset and
 * scale are passed to InputBindings so mouse positions map back to 1280x720. Session-unlock and
 * power-resume events re-check the login and send the player back to the main menu if the check
 * fails.
 */
using Lidgren.Network;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Owns the window, the shared scene render target and the loading-screen thread, and adds the
/// input, screen, music and vibration components in its constructor.
/// </summary>
internal sealed class MainGame : Game
{
	/// <summary>
	/// Set before any other member is built so the device exists when Game.Run starts; the
	/// preferred back buffer size changes when fullscreen is toggled.
	/// </summary>
	internal GraphicsDeviceManager Graphics;
	private readonly ScreenManager screenManager;
	/// <summary>
	/// True between SetLoading(true) and SetLoading(false), or the same calls on
	/// SetLoadingWithPrompt; the loading thread may still be finishing its last frame after this
	/// turns false.
	/// </summary>
	private bool isLoading;
	private Thread loadingThread;
	/// <summary>
	/// Signalled by SetLoading(false); the loading thread waits on it for 16 ms per frame and
	/// leaves its loop once it is set.
	/// </summary>
	private EventWaitHandle loadingDoneEvent;
	private bool frameRequested;
	/// <summary>
	/// Seconds on loadingStopwatch when the spinner animation last restarted; 0 means idle, and
	/// DrawLoadingScreen puts it back to 0 after seven frames.
	/// </summary>
	private float spinnerStartTime;
	/// <summary>
	/// Ten slots, one per tenth of LoadingProgress, each holding the loadingStopwatch time when
	/// that tenth was first reached; 0 means not reached yet, and slot 9 marks completion.
	/// </summary>
	private readonly float[] stepTimes;
	/// <summary>
	/// Percentage from 0 to 100; the loading thread turns each full ten into a stamped step, so 35
	/// stamps steps 0 to 2.
	/// </summary>
	internal int LoadingProgress;
	internal bool ShowLoadingProgress;
	/// <summary>
	/// The queue object is also the lock that AddLogMessage and DrawLoadingScreen take; a new queue
	/// replaces it each time a loading thread starts.
	/// </summary>
	private Queue<string> logQueue;
	private SpriteBatch spriteBatch;
	private SpriteFont smallFont;
	/// <summary>
	/// Copy of logQueue used by the drawing code, refreshed only when the counts differ.
	/// </summary>
	private readonly List<string> logLines;
	/// <summary>
	/// Everything is drawn at 1280x720 into this target and then scaled into the window, so layout
	/// code can use fixed coordinates.
	/// </summary>
	private RenderTarget2D sceneTarget;
	/// <summary>
	/// Indexed by the integer value of GameMode, with 12 slots; each holds the source rectangle of
	/// that mode's banner in modeBannerTexture, and slots left unset stay zero-sized.
	/// </summary>
	private static readonly Rectangle[] modeBannerRects;
	/// <summary>
	/// Per mode, pairs of destination rectangle on the 1280x720 scene and source rectangle in
	/// decorationTexture, drawn over the banner.
	/// </summary>
	private static readonly List<Tuple<Rectangle, Rectangle>>[] modeDecorations;
	private static Texture2D modeBannerTexture;
	private static Texture2D decorationTexture;
	/// <summary>
	/// Held by the loading thread while it draws and by Draw while it loads deferred packages, so
	/// the two never use the device at the same time.
	/// </summary>
	private readonly object renderLock;
	/// <summary>
	/// Turns true after the first Draw has shown the splash, which is when Update runs the full
	/// Initialize.
	/// </summary>
	private bool splashShown;
	/// <summary>
	/// Set by Update after the full Initialize, so that pass runs once.
	/// </summary>
	private bool initialized;
	private Texture2D splashTexture;
	private SpriteFont splashFont;
	/// <summary>
	/// Runs from the start of a load until loading ends, or until the first input if a prompt is
	/// waiting; all loading animation frames are timed from it.
	/// </summary>
	private readonly Stopwatch loadingStopwatch;
	/// <summary>
	/// Seconds left until the next debugger check in Update; it starts at 0, so the first check
	/// comes on the first Update with nonzero elapsed time.
	/// </summary>
	private double debuggerCheckTimer;
	/// <summary>
	/// Window size and border style saved on entering borderless fullscreen and restored when
	/// leaving it.
	/// </summary>
	private int windowedWidth;
	private int windowedHeight;
	private FormBorderStyle windowedBorderStyle;
	/// <summary>
	/// Eight loading tips, rotated every five seconds by DrawLoadingScreen.
	/// </summary>
	private static string[] tips;
	/// <summary>
	/// Per mode descriptions shown in the panel drawn by DrawModeInfo; modes 3, 9 and 10 have none,
	/// so the panel is skipped for them.
	/// </summary>
	private static string[] categoryLabels;
	internal string statusText;
	internal Screen PendingDialog;
	internal Texture2D timerSheet;
	internal Texture2D scoreSheet;
	/// <summary>
	/// While true, the loading screen stays up after loading ends, until a mouse, gamepad or
	/// keyboard press is seen in Update.
	/// </summary>
	private bool waitingForInput;
	/// <summary>
	/// Tracks the borderless mode set by ToggleFullscreen; it is separate from
	/// Graphics.IsFullScreen, which this class never changes.
	/// </summary>
	private bool fullscreen;
	// kernel32's IsDebuggerPresent does not exist under Mono; the runtime's own flag answers the same question there.
	private static bool IsDebuggerPresent()
	{
		return Debugger.IsAttached;
	}
	/// <summary>
	/// Both arrays are sized 12 to be indexed by GameMode; their contents are filled in
	/// LoadContent, but the tips and labels are ready before any instance exists.
	/// </summary>
	static MainGame()
	{
		MainGame.modeBannerRects = new Rectangle[12];
		MainGame.modeDecorations = new List<Tuple<Rectangle, Rectangle>>[12];
		MainGame.InitializeTips();
		MainGame.InitializeCategoryLabels();
	}
	internal MainGame()
	{
		// Sets the size of the first window; GameContext.Install needs this manager, so it is
		// created first.
		this.Graphics = new GraphicsDeviceManager(this);
		this.Graphics.PreferredBackBufferWidth = 1280;
		this.Graphics.PreferredBackBufferHeight = 720;
		// The content root is set on the custom loader, and every later Load call in this class
		// resolves names against "Content".
		base.Content = new ContentLoader(base.Services);
		base.Content.RootDirectory = "Content";
		GameContext.Install(this, this.Graphics);
		this.screenManager = new ScreenManager(this);
		base.Components.Add(new InputManager(this));
		base.Components.Add(this.screenManager);
		// The music player is stored in GameContext.Network and also added as a component so it
		// gets Update calls; OnActivated and OnDeactivated pause and resume music through this
		// same reference.
		GameContext.Network = new MusicPlayer(this);
		base.Components.Add(GameContext.Network);
		base.Components.Add(new VibrationManager(this));
		this.stepTimes = new float[10];
		this.logLines = new List<string>();
		this.logQueue = new Queue<string>();
		this.loadingStopwatch = new Stopwatch();
		this.renderLock = new object();
		// These are static system events, so the handlers keep this instance referenced for the
		// life of the process.
		SystemEvents.SessionSwitch += new SessionSwitchEventHandler(this.OnSessionSwitch);
		SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(this.OnPowerModeChanged);
		GameSession.SetCulture(System.Globalization.CultureInfo.CurrentCulture);
		GameSettingsLoader.Initialize(null, this.screenManager);
		GameState2.InitializeContent(); // first scan of the map and content packages; later scans follow the file watchers it starts
		// The debug overlay is added before the main menu, and RecheckAuthentication adds the same
		// pair in the same order when it sends the player back to the menu.
		this.screenManager.AddScreen(new DebugOverlay(), new PlayerIndex?(PlayerIndex.One));
		this.screenManager.AddScreen(new MainMenuScreen(), new PlayerIndex?(PlayerIndex.One));
	}
	internal ScreenManager GetScreenManager()
	{
		return this.screenManager;
	}
	internal bool IsWaitingForInput()
	{
		return this.waitingForInput;
	}
	private void SetWaitingForInput(bool waiting_)
	{
		this.waitingForInput = waiting_;
	}
	internal bool IsLoading()
	{
		return this.isLoading;
	}
	/// <summary>
	/// Starting a load while a loading thread is still alive only updates the flag and keeps the
	/// old thread and its progress. A new load resets progress and step stamps, clears the log
	/// queue and starts a background thread that draws frames on its own. Ending a load sets
	/// progress to 100 and signals the thread; the thread ends after its current frame, and
	/// BeginDraw keeps the normal loop paused until it has.
	/// </summary>
	internal void SetLoading(bool loading_)
	{
		this.isLoading = loading_;
		if (this.isLoading)
		{
			if (this.loadingThread != null && this.loadingThread.IsAlive)
			{
				return;
			}
			this.LoadingProgress = 0;
			this.ShowLoadingProgress = false;
			for (int i = 0; i < this.stepTimes.Length; i++)
			{
				this.stepTimes[i] = 0f;
			}
			this.logQueue = new Queue<string>();
			// Marked as a background thread so it never keeps the process alive on exit.
			this.loadingThread = new Thread(new ThreadStart(this.LoadingThreadLoop))
			{
				IsBackground = true,
				Name = "UI Thread"
			};
			this.loadingDoneEvent = new ManualResetEvent(false);
			this.loadingThread.Start();
			return;
		}
		else
		{
			this.LoadingProgress = 100;
			if (this.loadingThread != null && this.loadingThread.IsAlive)
			{
				this.loadingDoneEvent.Set();
			}
			return;
		}
	}
	/// <summary>
	/// Like SetLoading, but it shows the progress graphics and mode banner instead of a rotating
	/// tip. It also keeps the loading screen up after loading ends, until the player presses
	/// something. The waiting flag is set only when a new thread is started, not when one is
	/// already running.
	/// </summary>
	internal void SetLoadingWithPrompt(bool loading_)
	{
		this.isLoading = loading_;
		if (this.isLoading)
		{
			if (this.loadingThread != null && this.loadingThread.IsAlive)
			{
				return;
			}
			this.LoadingProgress = 0;
			this.ShowLoadingProgress = true;
			for (int i = 0; i < this.stepTimes.Length; i++)
			{
				this.stepTimes[i] = 0f;
			}
			this.logQueue = new Queue<string>();
			this.loadingThread = new Thread(new ThreadStart(this.LoadingThreadLoop))
			{
				IsBackground = true,
				Name = "UI Thread"
			};
			this.loadingDoneEvent = new ManualResetEvent(false);
			this.loadingThread.Start();
			this.SetWaitingForInput(true);
			return;
		}
		else
		{
			this.LoadingProgress = 100;
			if (this.loadingThread != null && this.loadingThread.IsAlive)
			{
				this.loadingDoneEvent.Set();
			}
			return;
		}
	}
	/// <summary>
	/// Only reconnecting to the console or unlocking the session triggers a login check; other
	/// reasons are just logged.
	/// </summary>
	private void OnSessionSwitch(object sender_, SessionSwitchEventArgs e_)
	{
		GameState2.Log.BufferInfo("OnSessionSwitch: " + e_.Reason.ToString());
		if (e_.Reason == SessionSwitchReason.ConsoleConnect || e_.Reason == SessionSwitchReason.SessionUnlock)
		{
			this.RecheckAuthentication();
		}
	}
	/// <summary>
	/// Does nothing without a client id. Otherwise it waits three seconds before asking
	/// AuthenticationService to confirm the id. If the check fails, the user is logged out, the
	/// cached ownership and user info are cleared, and the debug overlay and main menu are pushed
	/// again, as at startup. The sleep blocks whichever thread raised the system event.
	/// </summary>
	private void RecheckAuthentication()
	{
		if (string.IsNullOrEmpty(GameState2.ClientId))
		{
			return;
		}
		Thread.Sleep(3000);
		if (!AuthenticationService.CheckIn(GameState2.ClientId))
		{
			GameState2.LogoutUser();
			GameSession.IsPreorderOwner = false;
			GameSession.UserInfo = null;
			DebugOverlay item = new DebugOverlay();
			this.GetScreenManager().AddScreen(item, new PlayerIndex?(PlayerIndex.One));
			MainMenuScreen item2 = new MainMenuScreen();
			this.GetScreenManager().AddScreen(item2, new PlayerIndex?(PlayerIndex.One));
		}
	}
	private void OnPowerModeChanged(object sender_, PowerModeChangedEventArgs e_)
	{
		GameState2.Log.BufferInfo("OnPowerModeChanged: " + e_.Mode.ToString());
		// Only a resume from suspend triggers the login check.
		if (e_.Mode == PowerModes.Resume)
		{
			this.RecheckAuthentication();
		}
	}
	private static void OnShowMouse(object sender_, EventArgs e_)
	{
		GameContext.ShowMouse();
	}
	private static void OnRestoreMouse(object sender_, EventArgs e_)
	{
		GameContext.RestoreMouse();
	}
	/// <summary>
	/// Flushes play time and logs out before pausing the streaming connection; the disconnect is
	/// sent only when a session exists.
	/// </summary>
	private static void OnLobbyDeactivated(object sender_, EventArgs e_)
	{
		GameState2.FlushPlayTime("-----DEACTIVATED------");
		GameState2.Log.BufferStatus("Set simulation running in lobby");
		GameState2.LogoutUser();
		if (GameContext.Session != null)
		{
			GameState2.Log.BufferInfo("Pausing streaming service");
			GameContext.Session.Disconnect("\u0007lobby_pause");
		}
	}
	/// <summary>
	/// Runs in two passes. In the first, before the splash is shown, it creates the sprite batch,
	/// splash texture, splash font and the scene target, then returns. In the second, reached
	/// through base.Initialize after the splash, those four are kept and everything else is loaded.
	/// The first block runs again on any later call after initialization has finished.
	/// </summary>
	protected override void LoadContent()
	{
		if (!this.splashShown || this.initialized)
		{
			this.spriteBatch = new SpriteBatch(GameContext.GetDevice());
			this.splashTexture = base.Content.Load<Texture2D>(ResourceStrings.ResolveString(474083958));
			this.splashFont = base.Content.Load<SpriteFont>(ResourceStrings.ResolveString(474083850));
			PresentationParameters presentationParameters = this.Graphics.GraphicsDevice.PresentationParameters;
			// The target is fixed at 1280x720 whatever the window size; PresentSceneTarget scales
			// it to fit and reuses the back buffer's multisample count.
			this.sceneTarget = new RenderTarget2D(this.Graphics.GraphicsDevice, 1280, 720, true, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, presentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
		}
		if (!this.splashShown)
		{
			return;
		}
		// The click sound loads only while IsSoundEnabled is false; Initialize sets that flag to
		// true when audio setup throws.
		if (!GameSession.IsSoundEnabled)
		{
			GameSession.ClickSound = base.Content.Load<SoundEffect>(ResourceStrings.ResolveString(474083885));
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474086873) + GameSession.ClickSound.IsDisposed);
		}
		PlayerCharacter.CreateSharedGraphics(this.spriteBatch);
		Unit.LoadTextures();
		SpriteHelper.LoadTextures();
		this.smallFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474080264));
		this.timerSheet = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474086789));
		this.scoreSheet = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474086827));
		MainGame.modeBannerTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474086746));
		// Every slot is reset first, so modes without a banner keep a zero-sized source rectangle
		// and an empty decoration list.
		for (int i = 0; i < MainGame.modeBannerRects.Length; i++)
		{
			MainGame.modeBannerRects[i] = new Rectangle(0, 0, 0, 0);
			MainGame.modeDecorations[i] = new List<Tuple<Rectangle, Rectangle>>();
		}
		// The banner sheet is a grid of 2 columns by 5 rows. The assignments below place mode 0 at
		// column 0 row 0, mode 7 at column 1 row 1, and mode 11 at column 1 row 4.
		int bannerWidth = MainGame.modeBannerTexture.Width / 2;
		int bannerHeight = MainGame.modeBannerTexture.Height / 5;
		MainGame.modeBannerRects[0] = new Rectangle(0, 0, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[1] = new Rectangle(0, bannerHeight * 2, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[2] = new Rectangle(0, bannerHeight * 3, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[5] = new Rectangle(0, bannerHeight * 4, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[6] = new Rectangle(bannerWidth, bannerHeight * 2, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[7] = new Rectangle(bannerWidth, bannerHeight, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[4] = new Rectangle(bannerWidth, 0, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[8] = new Rectangle(0, bannerHeight, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[9] = new Rectangle(bannerWidth, bannerHeight * 3, bannerWidth, bannerHeight);
		MainGame.modeBannerRects[11] = new Rectangle(bannerWidth, bannerHeight * 4, bannerWidth, bannerHeight);
		MainGame.decorationTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474086777));
		this.BuildModeDecorations();
		TextLogPanel.LoadFont();
		// Each distinct effect asset name gets one WeaponModel2 entry; names that are null or
		// already registered are skipped.
		foreach (ItemDefinition weapon in GameState2.WeaponDefinitions.Values)
		{
			if (weapon.Effects.AssetName != null && !GameSession.ItemDefinitions.ContainsKey(weapon.Effects.AssetName))
			{
				GameSession.ItemDefinitions.Add(weapon.Effects.AssetName, new WeaponModel2());
			}
		}
		// During a load, models are only marked unloaded and the two sync flags are raised. Draw
		// then loads them on the main thread once the loading thread has stopped. Otherwise skin
		// previews, item models and cosmetic textures are built right away.
		if (this.IsLoading())
		{
			GameSession.IsClanSyncing = GameSession.IsFriendSyncing = true;
			foreach (WeaponModel2 model in GameSession.ItemDefinitions.Values)
			{
				model.IsLoaded = false;
			}
			foreach (TextureAsset asset in GameState2.CosmeticPackages.GetValues())
			{
				asset.IsLoaded = false;
			}
		}
		else
		{
			foreach (WeaponModel2 skin in GameState2.SkinPackages.GetValues())
			{
				skin.BuildPreview();
			}
			foreach (WeaponModel2 model in GameSession.ItemDefinitions.Values)
			{
				model.LoadModel();
			}
			foreach (TextureAsset asset in GameState2.CosmeticPackages.GetValues())
			{
				asset.LoadFromFile();
			}
		}
		ProjectileManager.LoadModels();
	}
	/// <summary>
	/// Each list is cleared before it is refilled, so calling this again does not duplicate
	/// entries. Destinations are in 1280x720 scene coordinates inside the banner area. Modes 3 and
	/// 10 get no decorations. Some entries in mode 6 reuse one source region at several positions.
	/// </summary>
	private void BuildModeDecorations()
	{
		MainGame.modeDecorations[0].Clear();
		MainGame.modeDecorations[0].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(268, 354, 64, 64), SpriteRegions.RegionR0C0));
		MainGame.modeDecorations[0].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(329, 321, 64, 64), SpriteRegions.RegionR0C1));
		MainGame.modeDecorations[0].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(414, 91, 192, 192), SpriteRegions.RegionR6C6XLarge));
		MainGame.modeDecorations[0].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(869, 370, 64, 64), SpriteRegions.RegionR0C2));
		MainGame.modeDecorations[0].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(938, 379, 64, 64), SpriteRegions.RegionR0C3));
		MainGame.modeDecorations[0].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(878, 58, 128, 128), SpriteRegions.RegionR6C4Large));
		MainGame.modeDecorations[1].Clear();
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(158, 148, 64, 64), SpriteRegions.RegionR1C4));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(266, 181, 64, 64), SpriteRegions.RegionR1C0));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(321, 385, 64, 64), SpriteRegions.RegionR1C1));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(375, 382, 64, 64), SpriteRegions.RegionR1C2));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(402, 382, 64, 64), SpriteRegions.RegionR0C5));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(646, 379, 64, 64), SpriteRegions.RegionR1C3));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(697, 351, 64, 64), SpriteRegions.RegionR0C1));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(853, 244, 64, 64), SpriteRegions.RegionR1C6));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(929, 330, 64, 64), SpriteRegions.RegionR1C5));
		MainGame.modeDecorations[1].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(967, 391, 64, 64), SpriteRegions.RegionR0C6));
		MainGame.modeDecorations[2].Clear();
		MainGame.modeDecorations[2].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(255, 258, 64, 64), SpriteRegions.RegionR7C3));
		MainGame.modeDecorations[2].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(590, 362, 64, 64), SpriteRegions.RegionR2C0));
		MainGame.modeDecorations[2].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(654, 381, 64, 64), SpriteRegions.RegionR2C1));
		MainGame.modeDecorations[2].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(989, 261, 64, 64), SpriteRegions.RegionR2C2));
		MainGame.modeDecorations[2].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(1041, 262, 64, 64), SpriteRegions.RegionR2C3));
		MainGame.modeDecorations[2].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(1025, 369, 64, 64), SpriteRegions.RegionR2C5));
		MainGame.modeDecorations[5].Clear();
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(121, 311, 64, 64), SpriteRegions.RegionR6C0));
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(206, 265, 64, 64), SpriteRegions.RegionR3C5));
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(414, 185, 64, 64), SpriteRegions.RegionR3C6));
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(581, 241, 64, 64), SpriteRegions.RegionR4C3));
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(791, 292, 64, 64), SpriteRegions.RegionR2C6));
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(860, 200, 64, 64), SpriteRegions.RegionR4C2));
		MainGame.modeDecorations[5].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(1003, 311, 64, 64), SpriteRegions.RegionR3C4));
		MainGame.modeDecorations[7].Clear();
		MainGame.modeDecorations[7].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(231, 373, 64, 64), SpriteRegions.RegionR4C7));
		MainGame.modeDecorations[7].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(396, 275, 64, 64), SpriteRegions.RegionR4C4));
		MainGame.modeDecorations[7].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(774, 265, 64, 64), SpriteRegions.RegionR4C5));
		MainGame.modeDecorations[7].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(901, 336, 64, 64), SpriteRegions.RegionR4C6));
		MainGame.modeDecorations[4].Clear();
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(211, 305, 64, 64), SpriteRegions.RegionR2C2));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(341, 313, 64, 64), SpriteRegions.RegionR4C0));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(396, 190, 64, 64), SpriteRegions.RegionR3C2));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(427, 296, 64, 64), SpriteRegions.RegionR3C0));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(571, 378, 64, 64), SpriteRegions.RegionR3C1));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(920, 310, 64, 64), SpriteRegions.RegionR3C3));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(993, 263, 64, 64), SpriteRegions.RegionR1C2));
		MainGame.modeDecorations[4].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(995, 165, 64, 64), SpriteRegions.RegionR4C1));
		MainGame.modeDecorations[8].Clear();
		MainGame.modeDecorations[8].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(337, 377, 64, 64), SpriteRegions.RegionR0C4));
		MainGame.modeDecorations[9].Clear();
		MainGame.modeDecorations[9].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(264, 330, 128, 64), SpriteRegions.RegionR1C7Wide));
		MainGame.modeDecorations[9].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(645, 315, 128, 64), SpriteRegions.RegionR0C7Wide));
		MainGame.modeDecorations[9].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(865, 362, 128, 64), SpriteRegions.RegionR2C7Wide));
		MainGame.modeDecorations[11].Clear();
		MainGame.modeDecorations[11].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(561, 225, 64, 64), SpriteRegions.RegionR3C7));
		MainGame.modeDecorations[11].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(643, 224, 64, 64), SpriteRegions.RegionR3C6));
		MainGame.modeDecorations[11].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(959, 389, 64, 64), SpriteRegions.RegionR3C4));
		MainGame.modeDecorations[6].Clear();
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(125, 371, 64, 64), SpriteRegions.RegionR5C2));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(204, 402, 64, 64), SpriteRegions.RegionR5C5));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(301, 371, 64, 64), SpriteRegions.RegionR5C2));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(360, 389, 64, 64), SpriteRegions.RegionR5C3));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(377, 255, 64, 64), SpriteRegions.RegionR5C0));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(413, 384, 64, 64), SpriteRegions.RegionR5C8));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(499, 380, 64, 64), SpriteRegions.RegionR7C1));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(532, 394, 64, 64), SpriteRegions.RegionR8C0));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(562, 277, 64, 64), SpriteRegions.RegionR5C1));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(580, 347, 64, 64), SpriteRegions.RegionR7C2));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(617, 394, 64, 64), SpriteRegions.RegionR5C6));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(689, 354, 64, 64), SpriteRegions.RegionR7C0));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(729, 394, 64, 64), SpriteRegions.RegionR6C1));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(766, 341, 64, 64), SpriteRegions.RegionR5C7));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(823, 376, 64, 64), SpriteRegions.RegionR6C3));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(934, 402, 64, 64), SpriteRegions.RegionR3C8));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(1025, 370, 64, 64), SpriteRegions.RegionR6C2));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(1108, 370, 64, 64), SpriteRegions.RegionR6C2));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(753, 305, 64, 64), SpriteRegions.RegionR8C1));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(839, 155, 64, 64), SpriteRegions.RegionR5C4));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(559, 224, 64, 64), SpriteRegions.RegionR4C8));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(588, 224, 64, 64), SpriteRegions.RegionR3C6));
		MainGame.modeDecorations[6].Add(Tuple.Create<Rectangle, Rectangle>(new Rectangle(641, 224, 64, 64), SpriteRegions.RegionR8C2));
	}
	/// <summary>
	/// Game.Run calls this first, while the splash has not been shown; that call only loads the
	/// splash resources and returns without calling base.Initialize. Update calls it again after
	/// the splash is drawn. That second pass hooks the form's closing event, sets the UI scale,
	/// shows the mouse, and runs base.Initialize, which loads the rest of the content through
	/// LoadContent.
	/// </summary>
	protected override void Initialize()
	{
		Form form;
		if (!this.splashShown)
		{
			this.LoadContent();
			return;
		}
		form = (Control.FromHandle(base.Window.Handle) as Form);
		if (form != null)
		{
			form.FormClosing += new FormClosingEventHandler(this.OnGameFormClosing);
		}
		Mouse.WindowHandle = base.Window.Handle;
		PlayerCharacter.InitDamageTables();
		// If audio setup throws one of these three exceptions, the game logs it, sets
		// IsSoundEnabled and carries on.
		try
		{
			GameSession.SetUiScale(0.5f);
		}
		catch (NoAudioHardwareException)
		{
			GameState2.Log.BufferInfo("XNA Game - Audio Hardware not found, this game will continue without audio.");
			GameSession.IsSoundEnabled = true;
		}
		catch (InvalidOperationException)
		{
			GameState2.Log.BufferInfo("XNA Game - Audio Hardware hit an error during initialize, this game will continue without audio.");
			GameSession.IsSoundEnabled = true;
		}
		catch (ArgumentException)
		{
			GameState2.Log.BufferInfo("XNA Game - Audio Hardware hit an error during initialize, this game will continue without audio.");
			GameSession.IsSoundEnabled = true;
		}
		base.IsMouseVisible = true;
		base.Initialize();
		// Music starts only after base.Initialize has run, so the music component is initialized
		// before it is asked to play.
		GameContext.Network.PlayLoopingSong();
	}
	/// <summary>
	/// Does nothing until the splash is shown. On the next call it runs the full Initialize once.
	/// After that, each call checks for a debugger, handles the post-load prompt, fullscreen
	/// toggling and content rescans, and then updates the components.
	/// </summary>
	protected override void Update(GameTime gameTime_)
	{
		if (!this.splashShown)
		{
			return;
		}
		if (this.splashShown && !this.initialized)
		{
			this.Initialize();
			this.initialized = true;
		}
		// Counts down game time; every 30 seconds, if a debugger is attached, the game logs the
		// event and throws.
		this.debuggerCheckTimer -= gameTime_.ElapsedGameTime.TotalSeconds;
		if (this.debuggerCheckTimer < 0.0)
		{
			this.debuggerCheckTimer += 30.0;
			if (Debugger.IsAttached || MainGame.IsDebuggerPresent())
			{
				GameState2.LogInBackground("An ODS was detected!", "An ODS was detected!");
				throw new NullReferenceException("An ODS was detected!");
			}
		}
		if (this.IsWaitingForInput())
		{
			// When loading has finished but the prompt is still up, slot 9 is stamped once, so
			// DrawLoadingScreen switches from the timer to the completion animation.
			if (!this.IsLoading() && this.stepTimes[9] == 0f)
			{
				this.stepTimes[9] = (float)this.loadingStopwatch.Elapsed.TotalSeconds;
			}
			// Any mouse button, any of the listed gamepad buttons or any keyboard key ends the
			// wait. The stopwatch is stopped here, because the loading thread leaves it running
			// while a prompt is waiting.
			if (this.IsMouseButtonPressed() || this.IsGamepadButtonPressed() || InputBindings.State.CurrentKeyboard.GetPressedKeys().Length > 0)
			{
				this.SetWaitingForInput(false);
				this.loadingStopwatch.Stop();
			}
		}
		if (InputBindings.IsKey123Down())
		{
			this.ToggleFullscreen();
		}
		// The content scan is rerun on the main thread, the change flag is cleared, and
		// ShutdownRequested is raised.
		if (GameState2.ContentChanged)
		{
			GameState2.InitializeContent();
			GameState2.ContentChanged = false;
			GameState2.ShutdownRequested = true;
		}
		base.Update(gameTime_);
	}
	/// <summary>
	/// Returning false makes XNA skip both Draw and EndDraw for this frame. This happens while a
	/// load is running or its thread is still alive, because that thread presents its own frames.
	/// While the post-load prompt waits, the loading screen is drawn and presented here instead,
	/// with the prompt text. Otherwise the scene target is bound and cleared, so all screens draw
	/// at 1280x720.
	/// </summary>
	protected override bool BeginDraw()
	{
		if (!base.BeginDraw())
		{
			return false;
		}
		if (this.IsLoading())
		{
			return false;
		}
		if (this.loadingThread != null && this.loadingThread.IsAlive)
		{
			return false;
		}
		if (this.IsWaitingForInput())
		{
			this.DrawLoadingScreen(this.GetScreenManager().GetSpriteBatch(), this.loadingStopwatch, false);
			return false;
		}
		this.Graphics.GraphicsDevice.SetRenderTarget(this.sceneTarget);
		this.Graphics.GraphicsDevice.Clear(Color.Black);
		return true;
	}
	/// <summary>
	/// The first call draws the splash into the bound scene target and marks it shown, which lets
	/// Update run the full Initialize next. Later calls first load any packages that LoadContent
	/// deferred, under renderLock, and then draw the components.
	/// </summary>
	protected override void Draw(GameTime gameTime_)
	{
		if (!this.splashShown)
		{
			this.spriteBatch.Begin();
			this.spriteBatch.Draw(this.splashTexture, new Vector2(0f, 0f), Color.White);
			SpriteHelper.DrawOutlinedString(this.spriteBatch, this.splashFont, "loading...", new Vector2(10f, 354f), Color.Black, Color.White);
			this.spriteBatch.End();
			this.splashShown = true;
			return;
		}
		if (this.IsLoading() || (this.loadingThread != null && this.loadingThread.IsAlive))
		{
			return;
		}
		// Cosmetic textures left unloaded during a load are retried once. Errors are swallowed,
		// and IsLoaded alone decides the outcome. Ids that still fail are collected and removed
		// after the scan.
		if (GameSession.IsFriendSyncing)
		{
			GameSession.IsFriendSyncing = false;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.renderLock, ref lockTaken);
				List<uint> failedIds = new List<uint>();
				TextureAsset[] assets = GameState2.CosmeticPackages.GetValues();
				for (int i = 0; i < assets.Length; i++)
				{
					TextureAsset asset = assets[i];
					if (!asset.IsLoaded)
					{
						try
						{
							asset.LoadFromFile();
						}
						catch (Exception)
						{
						}
						if (!asset.IsLoaded)
						{
							failedIds.Add(asset.Id);
						}
					}
				}
				foreach (uint current in failedIds)
				{
					GameState2.CosmeticPackages.Remove(current);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.renderLock);
				}
			}
		}
		// Skin packages that still fail after a retry are removed, and an active session is
		// disconnected for each failure. Item models are then loaded with no catch, so an
		// exception there reaches the game loop.
		if (GameSession.IsClanSyncing)
		{
			GameSession.IsClanSyncing = false;
			bool lockTaken2 = false;
			try
			{
				Monitor.Enter(this.renderLock, ref lockTaken2);
				List<uint> failedIds2 = new List<uint>();
				foreach (WeaponModel2 model in GameState2.SkinPackages.GetValues())
				{
					if (!model.IsLoaded)
					{
						try
						{
							model.LoadModel();
						}
						catch (Exception)
						{
						}
						if (!model.IsLoaded)
						{
							if (GameContext.Session != null)
							{
								GameContext.Session.Disconnect(ResourceStrings.ResolveString(474086403));
							}
							failedIds2.Add(model.Id);
						}
					}
				}
				foreach (uint current3 in failedIds2)
				{
					GameState2.SkinPackages.Remove(current3);
				}
				foreach (WeaponModel2 model in GameSession.ItemDefinitions.Values)
				{
					if (!model.IsLoaded)
					{
						model.LoadModel();
					}
				}
			}
			finally
			{
				if (lockTaken2)
				{
					Monitor.Exit(this.renderLock);
				}
			}
		}
		this.Graphics.GraphicsDevice.Clear(Color.Black);
		base.Draw(gameTime_);
	}
	/// <summary>
	/// Also skipped while loading, matching BeginDraw. It presents the scene target scaled into the
	/// window, then writes a screenshot if the key check passes.
	/// </summary>
	protected override void EndDraw()
	{
		if (this.IsLoading() || (this.loadingThread != null && this.loadingThread.IsAlive))
		{
			return;
		}
		this.PresentSceneTarget();
		if (InputBindings.IsBackspaceOrModifierHeld())
		{
			// Makes sure the scene target is no longer bound before it is read back for the
			// screenshot.
			GameContext.GetDevice().SetRenderTarget(null);
			// The name has second resolution, and File.Create replaces an existing file. So
			// holding the keys writes one file per drawn frame, and frames in the same second
			// overwrite each other.
			string filename = string.Format("/screenshot-{0:yyyy-MM-dd_HH-mm-ss}.jpg", DateTime.Now);
			DirectoryInfo directoryInfo = Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/guncraft-shots");
			using (var stream = File.Create(directoryInfo.FullName + "/" + filename))
			{
				this.sceneTarget.SaveAsJpeg(stream, this.sceneTarget.Width, this.sceneTarget.Height);
			}
		}
		base.EndDraw();
	}
	/// <summary>
	/// Unbinds the scene target and clears the whole back buffer to black, which forms the
	/// letterbox bars. It then draws the scene opaque into the letterbox rectangle. The rectangle's
	/// offset and scale are stored for InputBindings. For a 1920x1200 window the rectangle is (0,
	/// 60, 1920, 1080), so the offset is (0, 60) and both scales are 1280/1920 = 720/1080 ≈ 0.667.
	/// </summary>
	private void PresentSceneTarget()
	{
		this.Graphics.GraphicsDevice.SetRenderTarget(null);
		Rectangle activeRectangle = this.GetLetterboxRect();
		this.Graphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1f, 0);
		this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
		this.spriteBatch.Draw(this.sceneTarget, activeRectangle, Color.White);
		this.spriteBatch.End();
		InputBindings.OffsetX = (float)activeRectangle.Left;
		InputBindings.OffsetY = (float)activeRectangle.Top;
		InputBindings.ScaleX = 1280f / (float)activeRectangle.Width;
		InputBindings.ScaleY = 720f / (float)activeRectangle.Height;
	}
	/// <summary>
	/// Fits a 16:9 rectangle inside the back buffer, centred, rounding the computed side to the
	/// nearest pixel. Screens as tall as 16:9 or taller keep the full width and get bars above and
	/// below. Wider screens keep the full height and get bars at the sides.
	/// </summary>
	internal Rectangle GetLetterboxRect()
	{
		PresentationParameters presentationParameters = this.Graphics.GraphicsDevice.PresentationParameters;
		float aspectRatio = (float)presentationParameters.BackBufferWidth / (float)presentationParameters.BackBufferHeight;
		Rectangle result;
		if (aspectRatio <= 1.7777778f)
		{
			// 1920x1200 has an aspect of 1.6, so height = 1920 / 1.7777778 + 0.5 → 1080 and top =
			// (1200 − 1080) / 2 = 60.
			int height = (int)((float)presentationParameters.BackBufferWidth / 1.7777778f + 0.5f);
			int top = (presentationParameters.BackBufferHeight - height) / 2;
			result = new Rectangle(0, top, presentationParameters.BackBufferWidth, height);
		}
		else
		{
			// 2560x1080 has an aspect of about 2.37, so width = 1080 × 1.7777778 + 0.5 → 1920 and
			// left = (2560 − 1920) / 2 = 320.
			int width = (int)((float)presentationParameters.BackBufferHeight * 1.7777778f + 0.5f);
			int left = (presentationParameters.BackBufferWidth - width) / 2;
			result = new Rectangle(left, 0, width, presentationParameters.BackBufferHeight);
		}
		return result;
	}
	/// <summary>
	/// Switches between a normal window and a borderless, maximized window at the desktop
	/// resolution; true exclusive fullscreen is not used. On entry the current back buffer size and
	/// border style are saved, and on exit they are restored. Without a WinForms form, only the
	/// back buffer size changes. ApplyChanges then resizes the device, and later frames letterbox
	/// to the new size.
	/// </summary>
	internal void ToggleFullscreen()
	{
		Form form = Control.FromHandle(base.Window.Handle) as Form;
		if (this.IsFullscreen())
		{
			this.Graphics.PreferredBackBufferWidth = this.windowedWidth;
			this.Graphics.PreferredBackBufferHeight = this.windowedHeight;
			if (form != null)
			{
				form.FormBorderStyle = this.windowedBorderStyle;
				form.WindowState = FormWindowState.Normal;
			}
			this.SetFullscreen(false);
		}
		else
		{
			PresentationParameters presentationParameters = this.Graphics.GraphicsDevice.PresentationParameters;
			this.windowedWidth = presentationParameters.BackBufferWidth;
			this.windowedHeight = presentationParameters.BackBufferHeight;
			if (form != null)
			{
				this.windowedBorderStyle = form.FormBorderStyle;
			}
			GraphicsAdapter adapter = this.Graphics.GraphicsDevice.Adapter;
			this.Graphics.PreferredBackBufferWidth = adapter.CurrentDisplayMode.Width;
			this.Graphics.PreferredBackBufferHeight = adapter.CurrentDisplayMode.Height;
			if (form != null)
			{
				form.FormBorderStyle = FormBorderStyle.None;
				form.WindowState = FormWindowState.Maximized;
			}
			this.SetFullscreen(true);
		}
		this.Graphics.ApplyChanges();
	}
	internal bool IsFullScreenMode()
	{
		// Reads the device manager's exclusive-fullscreen flag, which is a different thing from
		// the borderless state in IsFullscreen.
		return !(this.Graphics == null) && this.Graphics.IsFullScreen;
	}
	/// <summary>
	/// Runs on the loading thread. About every 16 ms it stamps newly reached progress steps, draws
	/// and presents a frame under renderLock, and pumps window messages. It stops once
	/// loadingDoneEvent is set. The sprite batch is its own and is rebuilt if it has been disposed.
	/// The stopwatch keeps running after the loop if a prompt is waiting; Update stops it on input.
	/// </summary>
	private void LoadingThreadLoop()
	{
		this.loadingStopwatch.Reset();
		this.loadingStopwatch.Start();
		SpriteBatch spriteBatch = null;
		while (true)
		{
			this.frameRequested = false;
			if (spriteBatch == null || spriteBatch.IsDisposed)
			{
				spriteBatch = new SpriteBatch(GameContext.GetDevice());
			}
			// Progress 35 gives 3 iterations and stamps slots 0 to 2 the first time each is
			// reached. Each new stamp also restarts the spinner if it is idle.
			for (int i = 0; i < this.LoadingProgress / 10; i++)
			{
				if (this.stepTimes[i] == 0f)
				{
					this.stepTimes[i] = (float)this.loadingStopwatch.Elapsed.TotalSeconds;
					if (this.spinnerStartTime == 0f)
					{
						this.spinnerStartTime = (float)this.loadingStopwatch.Elapsed.TotalSeconds;
					}
				}
			}
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.renderLock, ref lockTaken);
				this.DrawLoadingScreen(spriteBatch, this.loadingStopwatch, true);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.renderLock);
				}
			}
			// Keeps the window responsive, because the main loop is not processing frames while
			// this thread draws.
			Application.DoEvents();
			if (this.loadingDoneEvent.WaitOne(16))
			{
				break;
			}
		}
		if (!this.IsWaitingForInput())
		{
			this.loadingStopwatch.Stop();
		}
	}
	/// <summary>
	/// Each tip is the shared resource prefix plus a fixed suffix; there are eight of them,
	/// matching the modulo in DrawLoadingScreen.
	/// </summary>
	internal static void InitializeTips()
	{
		string prefix = ResourceStrings2.civ();
		string[] tipList = new string[8];
		tipList[0] = prefix + "7453";
		tipList[1] = prefix + "9742";
		tipList[2] = prefix + "8972";
		tipList[3] = prefix + "7849";
		tipList[4] = prefix + "8927";
		tipList[5] = prefix + "8937";
		tipList[6] = prefix + "5839";
		tipList[7] = prefix + "6428";
		MainGame.tips = tipList;
	}
	/// <summary>
	/// Slots 3, 9 and 10 stay null, and DrawModeInfo draws no description panel for those modes.
	/// </summary>
	internal static void InitializeCategoryLabels()
	{
		string[] labels = new string[12];
		labels[0] = ResourceStrings2.bxi();
		labels[1] = ResourceStrings2.cyz();
		labels[2] = ResourceStrings2.bvx();
		labels[4] = ResourceStrings2.czu();
		labels[5] = ResourceStrings2.cil();
		labels[6] = ResourceStrings2.coa();
		labels[7] = ResourceStrings2.cxm();
		labels[8] = ResourceStrings2.ccl();
		labels[11] = ResourceStrings2.ckr();
		MainGame.categoryLabels = labels;
	}
	/// <summary>
	/// This attribute lets the catch below also receive corrupted-state exceptions, such as access
	/// violations from the device, so one failed frame is logged instead of ending the process.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	private void DrawLoadingScreen(SpriteBatch spriteBatch_, Stopwatch stopWatch_, bool holdSpace_)
	{
		string prompt = ResourceStrings2.cqj();
		try
		{
			if (GameContext.GetDevice() != null && !GameContext.GetDevice().IsDisposed)
			{
				GameContext.GetDevice().SetRenderTarget(this.sceneTarget);
				GameContext.GetDevice().Clear(Color.Black);
				spriteBatch_.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null);
				SpriteHelper.DrawBackground(spriteBatch_, (float)stopWatch_.Elapsed.TotalSeconds * 5f);
				spriteBatch_.End();
				// The tip changes every five seconds and wraps over eight tips; at 17 s the index
				// is 3, and at 42 s it is 8 % 8 = 0.
				int tipIndex = (int)(stopWatch_.Elapsed.TotalSeconds / 5.0) % MainGame.tips.Length;
				spriteBatch_.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
				if (this.ShowLoadingProgress)
				{
					if (GameContext.Session != null)
					{
						// A paused game shows the free-build banner; otherwise the banner for the
						// session's mode is used, indexed by its integer value.
						GameMode gameMode = GameState.IsPaused ? GameMode.FreeBuild : GameState.Session.Mode;
						spriteBatch_.Draw(MainGame.modeBannerTexture, new Rectangle(116, 175, 1050, 265), new Rectangle?(MainGame.modeBannerRects[(int)gameMode]), Color.White);
						using (List<Tuple<Rectangle, Rectangle>>.Enumerator enumerator = MainGame.modeDecorations[(int)gameMode].GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								Tuple<Rectangle, Rectangle> current = enumerator.Current;
								spriteBatch_.Draw(MainGame.decorationTexture, current.Item1, new Rectangle?(current.Item2), Color.White);
							}
						}
						this.DrawModeInfo(spriteBatch_, gameMode);
					}
					int spinnerFrame;
					// Runs at 15 frames per second for seven frames (about 0.47 s) after a step is
					// stamped, then returns to frame 0 and clears the start time so the next stamp
					// can restart it.
					if (this.spinnerStartTime == 0f)
					{
						spinnerFrame = 0;
					}
					else
					{
						double totalSeconds = this.loadingStopwatch.Elapsed.TotalSeconds;
						spinnerFrame = (int)((totalSeconds - (double)this.spinnerStartTime) * 15.0);
						if (spinnerFrame >= 7)
						{
							spinnerFrame = 0;
							this.spinnerStartTime = 0f;
						}
					}
					double totalSeconds2 = this.loadingStopwatch.Elapsed.TotalSeconds;
					// The timer loops through 15 frames at 10 per second, one cycle every 1.5 s.
					int timerFrame = (int)(totalSeconds2 * 10.0) % 15;
					int[] stepFrames = new int[10];
					for (int i = 0; i < stepFrames.Length; i++)
					{
						if (this.stepTimes[i] != 0f)
						{
							stepFrames[i] = (int)((this.loadingStopwatch.Elapsed.TotalSeconds - (double)this.stepTimes[i]) * 10.0);
						}
						else
						{
							stepFrames[i] = 0;
						}
					}
					// Caps the completion animation at frame 12, so it stops on its last frame 1.2
					// s after completion.
					stepFrames[stepFrames.Length - 1] = Math.Min(stepFrames[9], 12);
					Vector2 spinnerSize = new Vector2(290f, 327f);
					// Spinner cells are 72x81 pixels, six per row. Frame 6 starts row 1 at source
					// (0, 81).
					Rectangle spinnerSource = new Rectangle((int)((float)(spinnerFrame % 6) * spinnerSize.X / 4f), (int)((float)(spinnerFrame / 6) * spinnerSize.Y / 4f), (int)spinnerSize.X / 4, (int)spinnerSize.Y / 4);
					spriteBatch_.Draw(this.timerSheet, new Rectangle(26, (int)(720f - spinnerSize.Y / 4f - 20f), (int)spinnerSize.X / 4, (int)spinnerSize.Y / 4), new Rectangle?(spinnerSource), Color.White);
					Vector2 timerSize = new Vector2(277f, 384f);
					Vector2 scoreSize = new Vector2(318f, 436f);
					// The timer shows until slot 9 is stamped, then the completion animation from
					// the score sheet replaces it in the bottom-right corner.
					if (this.stepTimes[stepFrames.Length - 1] == 0f)
					{
						// Timer frames sit below the spinner rows, offset by ceil(350/327) × 327/4
						// = 163.5 pixels. Frame 7 is at column 1, row 1, giving source (69, 259)
						// at 69x96.
						Rectangle timerSource = new Rectangle((int)((float)(timerFrame % 6) * timerSize.X / 4f), (int)((double)((float)(timerFrame / 6) * timerSize.Y / 4f) + Math.Ceiling(350.0 / (double)spinnerSize.Y) * (double)spinnerSize.Y / 4.0), (int)timerSize.X / 4, (int)timerSize.Y / 4);
						spriteBatch_.Draw(this.timerSheet, new Rectangle((int)(1280f - (scoreSize.X / 4f) - 36f), (int)(720f - timerSize.Y / 4f - 20f), (int)timerSize.X / 4, (int)timerSize.Y / 4), new Rectangle?(timerSource), Color.White);
					}
					else
					{
						// Completion cells are 79x109, five per row; frame 12 sits at column 2,
						// row 2.
						Rectangle scoreSource = new Rectangle((int)((float)(stepFrames[stepFrames.Length - 1] % 5) * scoreSize.X / 4f), (int)((float)(stepFrames[stepFrames.Length - 1] / 5) * scoreSize.Y / 4f), (int)scoreSize.X / 4, (int)scoreSize.Y / 4);
						spriteBatch_.Draw(this.scoreSheet, new Rectangle((int)(1280f - scoreSize.X / 4f - 10f), (int)(720f - timerSize.Y / 4f - 22f), (int)scoreSize.X / 4, (int)scoreSize.Y / 4), new Rectangle?(scoreSource), Color.White);
					}
					Vector2 stepSize = new Vector2(305f, 305f);
					// Steps 0 to 8 each play a ten-frame pop for one second after being stamped
					// and then disappear; unreached steps hold frame 0. They are spaced 38 pixels
					// apart around x = 640, from x = 469 for step 0 to x = 773 for step 8, and
					// shown at 61x61 from 76x76 source cells.
					for (int j = 0; j < stepFrames.Length - 1; j++)
					{
						if (stepFrames[j] < 10)
						{
							// Step icons start 3 × 436/4 = 327 pixels down the score sheet, below
							// the completion frames.
							Rectangle stepSource = new Rectangle((int)((float)(stepFrames[j] % 5) * stepSize.X / 4f), (int)((double)((float)(stepFrames[j] / 5) * stepSize.Y / 4f) + Math.Ceiling(2.6) * (double)scoreSize.Y / 4.0), (int)stepSize.X / 4, (int)stepSize.Y / 4);
							spriteBatch_.Draw(this.scoreSheet, new Rectangle(640 - (int)((4.5f - (float)j) * 38f), (int)(720f - stepSize.Y / 5f - 40f), (int)stepSize.X / 5, (int)stepSize.Y / 5), new Rectangle?(stepSource), Color.White);
						}
					}
					if (!holdSpace_)
					{
						SpriteHelper.DrawOutlinedString(spriteBatch_, this.smallFont, prompt, new Vector2((1280f - this.smallFont.MeasureString(prompt).X) / 2f, 645f), Color.White, Color.Gray);
					}
				}
				else
				{
					SpriteHelper.DrawOutlinedString(spriteBatch_, this.smallFont, MainGame.tips[tipIndex], new Vector2((1280f - this.smallFont.MeasureString(MainGame.tips[tipIndex]).X) / 2f, 360f), Color.White, Color.Gray);
				}
				// The copy is refreshed only when the line count changes, and the queue's lock is
				// held only while copying it.
				if (this.logLines.Count != this.logQueue.Count)
				{
					this.logLines.Clear();
					bool lockTaken = false;
					try
					{
						Monitor.Enter(this.logQueue, ref lockTaken);
						this.logLines.AddRange(this.logQueue);
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(this.logQueue);
						}
					}
				}
				for (int k = 0; k < this.logLines.Count; k++)
				{
					// Lines are stacked upward from the bottom edge with the newest at the bottom;
					// with three lines of height 20, they sit at y = 660, 680 and 700.
					spriteBatch_.DrawString(this.smallFont, this.logLines[k], new Vector2(0f, 720f - this.smallFont.MeasureString("A").Y * (float)(this.logLines.Count - k)), Color.White);
				}
				spriteBatch_.End();
				// Scales the finished scene into the window's letterbox rectangle and presents it
				// directly, the same way PresentSceneTarget does for normal frames.
				GameContext.GetDevice().SetRenderTarget(null);
				Rectangle activeRectangle = this.GetLetterboxRect();
				spriteBatch_.Begin();
				spriteBatch_.Draw(this.sceneTarget, activeRectangle, Color.White);
				spriteBatch_.End();
				GameContext.GetDevice().Present();
			}
		}
		catch (Exception ex)
		{
			GameState2.Log.BufferWarning("Render buffer threw exception. Render not completing.");
			GameState2.Log.BufferWarning(ex.ToString());
			if (spriteBatch_ == null)
			{
				GameState2.Log.BufferWarning("    spriteBatch_ == null");
			}
			if (GameContext.GetDevice() == null)
			{
				GameState2.Log.BufferWarning("    mainDevice == null");
			}
			if (this.smallFont == null)
			{
				GameState2.Log.BufferWarning("    smallFont == null");
			}
			// Ends a batch that may still be open so the next Begin does not fail; if the batch
			// was never begun, the error is ignored.
			try
			{
				if (spriteBatch_ != null)
				{
					spriteBatch_.End();
				}
			}
			catch
			{
			}
		}
	}
	/// <summary>
	/// Draws the mode name in a lime-framed title bar at the top. For modes with a description, it
	/// also draws a framed black panel near the bottom, joined to the screen edges by lines. Each
	/// corner and edge reuses a small set of atlas pieces, flipped horizontally or vertically to
	/// mirror them.
	/// </summary>
	private void DrawModeInfo(SpriteBatch spriteBatch_, GameMode gameMode_)
	{
		// The title bar is 383x35 at (454, 29); the corner pieces are placed 3 or 4 pixels outside
		// its edges.
		Rectangle rectangle = new Rectangle(454, 29, 383, 35);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, rectangle, new Rectangle?(HudSourceRects.IconThinBar), Color.Lime);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.X, rectangle.Top - 3, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 3, rectangle.Top - 3, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 3, rectangle.Top, 3, rectangle.Height), new Rectangle?(HudSourceRects.BulletStripSmall), Color.Lime);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.X - 3, rectangle.Bottom, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.X, rectangle.Bottom, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.Right - 4, rectangle.Top - 3, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.Right, rectangle.Top - 3, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.Right, rectangle.Top, 3, rectangle.Height), new Rectangle?(HudSourceRects.BulletStripSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.Right, rectangle.Bottom, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
		spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(rectangle.Right - 4, rectangle.Bottom, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
		SpriteHelper.DrawCenteredString(spriteBatch_, this.smallFont, CategoryLabels.GameModeNames[(int)gameMode_], new Vector2((float)rectangle.Center.X, (float)rectangle.Center.Y), Color.White, null);
		if (MainGame.categoryLabels[(int)gameMode_] != null)
		{
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(74, 0, 4, 515), new Rectangle?(HudSourceRects.IconSmallStrip), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(74, 515, 4, 4), new Rectangle?(HudSourceRects.IconSmallSquare), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(78, 515, 38, 4), new Rectangle?(HudSourceRects.IconTinyStrip), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(116, 512, 10, 10), new Rectangle?(HudSourceRects.SlotSquare), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(129, 451, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(126, 451, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(126, 454, 3, 125), new Rectangle?(HudSourceRects.BulletStripSmall), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(126, 579, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(129, 579, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
			// The description text is centred line by line in this 1023x125 panel, which is filled
			// black first.
			Rectangle rectangle2 = new Rectangle(129, 454, 1023, 125);
			SpriteHelper.FillRect(spriteBatch_, rectangle2, Color.Black);
			SpriteHelper.DrawCenteredLines(spriteBatch_, this.smallFont, MainGame.categoryLabels[(int)gameMode_], new Vector2((float)rectangle2.Center.X, (float)rectangle2.Center.Y), Color.White, null);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1148, 579, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1152, 579, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1152, 454, 3, 125), new Rectangle?(HudSourceRects.BulletStripSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1152, 451, 3, 3), new Rectangle?(HudSourceRects.BulletSquareSmall), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1148, 451, 4, 3), new Rectangle?(HudSourceRects.BulletStripTall), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1155, 512, 10, 10), new Rectangle?(HudSourceRects.SlotSquare), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1165, 515, 38, 4), new Rectangle?(HudSourceRects.IconTinyStrip), Color.Lime);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1203, 515, 4, 4), new Rectangle?(HudSourceRects.IconSmallSquare), Color.Lime, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
			spriteBatch_.Draw(SpriteHelper.atlasTexture, new Rectangle(1203, 0, 4, 515), new Rectangle?(HudSourceRects.IconSmallStrip), Color.Lime);
		}
	}
	/// <summary>
	/// Counts clicks only while the window is active, so clicks on another window do not end the
	/// prompt.
	/// </summary>
	internal bool IsMouseButtonPressed()
	{
		return base.IsActive && (InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Left) || InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Middle) || InputBindings.State.WasMouseButtonPressed(MouseButton.XYZ_Right));
	}
	/// <summary>
	/// True when any of the 16 listed gamepad buttons was pressed while the window is active.
	/// </summary>
	internal bool IsGamepadButtonPressed()
	{
		return base.IsActive && (InputBindings.State.WasGamePadButtonPressed(Buttons.A) || InputBindings.State.WasGamePadButtonPressed(Buttons.B) || InputBindings.State.WasGamePadButtonPressed(Buttons.X) || InputBindings.State.WasGamePadButtonPressed(Buttons.Y) || InputBindings.State.WasGamePadButtonPressed(Buttons.LeftShoulder) || InputBindings.State.WasGamePadButtonPressed(Buttons.RightShoulder) || InputBindings.State.WasGamePadButtonPressed(Buttons.LeftTrigger) || InputBindings.State.WasGamePadButtonPressed(Buttons.RightTrigger) || InputBindings.State.WasGamePadButtonPressed(Buttons.LeftStick) || InputBindings.State.WasGamePadButtonPressed(Buttons.RightStick) || InputBindings.State.WasGamePadButtonPressed(Buttons.Back) || InputBindings.State.WasGamePadButtonPressed(Buttons.Start) || InputBindings.State.WasGamePadButtonPressed(Buttons.DPadUp) || InputBindings.State.WasGamePadButtonPressed(Buttons.DPadDown) || InputBindings.State.WasGamePadButtonPressed(Buttons.DPadLeft) || InputBindings.State.WasGamePadButtonPressed(Buttons.DPadRight));
	}
	/// <summary>
	/// Binds the same target that BeginDraw binds each frame, so drawing resumes into the 1280x720
	/// scene after something else has changed the target.
	/// </summary>
	internal void SetSceneRenderTarget()
	{
		this.Graphics.GraphicsDevice.SetRenderTarget(this.sceneTarget);
	}
	/// <summary>
	/// Unhooking first stops OnGameFormClosing from logging this close. Without a WinForms form,
	/// the whole application is asked to exit. A window that has already been disposed is ignored.
	/// </summary>
	internal void CloseWindow(bool unhookClosingEvent_)
	{
		GameState2.Log.BufferWarning("KillMainWindow noUnhookClosingEvent <" + unhookClosingEvent_);
		try
		{
			Form form = Control.FromHandle(base.Window.Handle) as Form;
			if (form != null)
			{
				if (unhookClosingEvent_)
				{
					form.FormClosing -= new FormClosingEventHandler(this.OnGameFormClosing);
				}
				form.Close();
			}
			else
			{
				Application.Exit();
			}
		}
		catch (ObjectDisposedException)
		{
		}
	}
	private void OnGameFormClosing(object sender_, FormClosingEventArgs e_)
	{
		GameState2.Log.BufferWarning("OnGameFormClosing CloseReason:" + e_.CloseReason);
	}
	/// <summary>
	/// Music resumes when the window regains focus and pauses when it loses focus, after the base
	/// class has handled the event.
	/// </summary>
	protected override void OnActivated(object object_, EventArgs eventArgs_)
	{
		GameState2.Log.BufferWarning("Game OnActivated");
		base.OnActivated(object_, eventArgs_);
		GameContext.Network.ResumeMusic();
	}
	protected override void OnDeactivated(object object_, EventArgs eventArgs_)
	{
		GameState2.Log.BufferWarning("Game OnDeactivated");
		base.OnDeactivated(object_, eventArgs_);
		GameContext.Network.PauseMusic();
	}
	protected override void BeginRun()
	{
		GameState2.Log.BufferWarning("Game BeginRun");
		base.BeginRun();
	}
	protected override void EndRun()
	{
		GameState2.Log.BufferWarning("Game EndRun");
		base.EndRun();
	}
	protected override void OnExiting(object object_, EventArgs eventArgs_)
	{
		GameState2.Log.BufferWarning("Game Exiting");
		base.OnExiting(object_, eventArgs_);
		GameState2.Log.BufferWarning("Game Exiting Complete");
	}
	protected override void UnloadContent()
	{
		GameState2.Log.BufferInfo("Game's UnloadContent()");
		base.UnloadContent();
	}
	/// <summary>
	/// May be called from any thread; the queue object is locked, matching the copy made in
	/// DrawLoadingScreen.
	/// </summary>
	internal void AddLogMessage(string log_)
	{
		bool lockTaken = false;
		try
		{
			Monitor.Enter(this.logQueue, ref lockTaken);
			this.logQueue.Enqueue(log_);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(this.logQueue);
			}
		}
	}
	internal void SetStatusText(string text_)
	{
		this.statusText = text_;
	}
	internal bool IsFullscreen()
	{
		return this.fullscreen;
	}
	/// <summary>
	/// Only records the borderless state; ToggleFullscreen does the actual window and device
	/// changes.
	/// </summary>
	internal void SetFullscreen(bool isFullScreenBorderless_)
	{
		this.fullscreen = isFullScreenBorderless_;
	}
}
