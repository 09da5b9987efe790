/*
 * Holds the client-side state of one game session: players, projectiles, HUD pieces, networking,
 * match scores and world-editing flags. The constructor sets up the scene's foreground sprite
 * layers and, for a host, the host input object. It also creates or reuses the shared Lidgren
 * NetClient and starts discovery of the configured server. ResetMatch then builds the round
 * objects (settings, round timer, local player, radar, chunk renderer). LoadContent loads models,
 * textures, effects and the render target, and it calls into the Hud and radar that ResetMatch
 * creates, so ResetMatch has to run before it. HandleInput turns keyboard edges into editor and
 * chat actions, ShowSettingsForm imports a world through a modal form, and ConnectToServer sends
 * the handshake.
 */
#define LOG

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

sealed partial class GameSession2
{
    internal CameraRig2 Camera;
    internal readonly GameOptions Config;
    /// <summary>
    /// Players keyed by their byte id; CountLivingPlayers and CountActivePlayers walk its values.
    /// </summary>
    internal readonly Dictionary<byte, PlayerCharacter> Players = new Dictionary<byte, PlayerCharacter>(32);
    internal List<SceneObject> Projectiles = new List<SceneObject>(100);
    internal EntityMap Camera2 = new EntityMap();
    internal readonly ModelLibrary Scoreboard;
    internal readonly ParticleSystem Effects = new ParticleSystem();
    internal GameHost Hud;
    internal bool IsActive;
    internal uint ServerIndex;
    internal string LocalPlayerName = string.Empty;
    internal long GameId = -1L;
    internal bool RoundStarted;
    internal bool IsPaused;
    internal bool IsFullscreen;
    internal bool IsJoining;
    internal bool IsDiscovering;
    internal float RespawnTimer;
    // Length of the warm-up before a round, in seconds (the host's and the server's pre-game length).
    internal float RespawnDelay = 15f;
    // Play time for the usage log; GameState2.FlushPlayTime sends it once and sets it to -1.
    internal long PlayTime;
    internal bool IsTutorial;
    internal bool IsCollisionEnabled = true;
    internal float ResetTimer;
    internal float MatchSecondsLeft = 10f;
    /// <summary>
    /// Static, so every GameSession2 instance shares this one generator.
    /// </summary>
    internal static readonly Random rng = new Random();
    internal bool EnableBlur;
    internal float Friction;
    internal readonly List<IdentifiedRecord> Footprints = new List<IdentifiedRecord>();
    internal readonly List<IdentifiedRecord> IncomingFiles = new List<IdentifiedRecord>();
    internal string ChatInput = string.Empty;
    internal bool IsWireframe;
    internal bool IsDebugView;
    internal SmokeEmitterConfig Lobby;
    internal EffectConfigurator Options;
    internal ParticleSettingsConfigurator Scores;
    internal SparkEmitterConfig Chat;
    internal bool IsChatVisible = true;
    private bool isSoundEnabled = true;
    /// <summary>
    /// Keyboard state saved at the end of the previous HandleInput call; a key counts as pressed
    /// only when it was up here and is down now, so each action fires once per press. It starts as
    /// the default state, so a key already held on the first call counts as a press.
    /// </summary>
    KeyboardState previousKeyboardState;
    /// <summary>
    /// The same NetClient object as GameSession.GameNetwork, which the constructor creates only
    /// when none exists yet.
    /// </summary>
    internal readonly NetClient Client;
    readonly NetPeerConfiguration peerConfig;
    internal NetConnection Connection;
    internal Stopwatch FrameTimer = new Stopwatch();
    internal bool IsRunning = true;
    internal int Score;
    internal int Kills;
    internal bool HasPendingRespawn;
    internal bool IsFirstPerson = true;
    internal float CameraSpeed;
    internal bool IsPlayingIntro;
    internal bool IsChatOpen;
    internal string ChatLog = string.Empty;
    internal float InvulnerableTimer;
    internal int SelectedSlot;
    internal bool IsScopeActive;
    internal bool IsKeyboardEnabled;
    internal float Health;
    internal float Armor;
    internal uint MaxPlayers = 11u;
    internal uint MaxTeamSize = 11u;
    internal bool IsTeamBased;
    internal List<GridPoint> BlockPositions = new List<GridPoint>();

    double discoveryTimer;
    bool ShowMessage;
    bool isWatchOnly;
    SpriteFont HudFont;
    float elapsedMilliseconds;
    bool AreSpawnsLoaded;

    RenderTarget2D SceneTarget;
    Effect OverlayEffect;
    FileTransferSender activeMapFile;
    System.IO.FileStream logFile;
    bool IsLoaded;
    internal bool IsMuted;
    Model ArenaModel;
    /// <summary>
    /// Room for 8 billboard vertices, matching the vertex count of QuadIndexData's indices.
    /// </summary>
    readonly VertexBuffer QuadVertices;
    /// <summary>
    /// Sized for 30 sixteen-bit indices, the length of QuadIndexData.
    /// </summary>
    readonly IndexBuffer QuadIndices;
    readonly List<BillboardVertex> BillboardVertices;
    short[] QuadIndexData;
    /// <summary>
    /// A non-public instance field of List&lt;BillboardVertex&gt;, looked up by reflection under a
    /// name from ResourceStrings; GetField returns null when no field of that name exists.
    /// </summary>
    readonly FieldInfo VertexDataField;
    Effect WaterEffect;
    Texture2D WaterTexture;

    internal ItemStyle Onslaught;
    internal float Fov;
    internal TrebuchetSpawnZones Aim;
    internal bool IsFrozen;
    internal bool IsScoreVisible;
    internal ColorChoice Loadout;
    internal bool IsRespawning;

    internal bool IsDead;
    internal bool MapNameChanged;
    internal VertexBuffer MarkerVertices;
    internal IndexBuffer MarkerIndices;
    internal BasicEffect MarkerEffect;
    /// <summary>
    /// Ten colors; the Home key in HandleInput overwrites the entry at the build tool's selected
    /// index, which must therefore be 0 to 9.
    /// </summary>
    internal List<Color> Palette = new List<Color>() { Color.White, Color.Black, Color.Gray, Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Brown, Color.Beige, Color.Orange };
    internal Vector3 SpawnOffset = Vector3.Zero;
    internal GameOptions2 Preferences = new GameOptions2();
    internal string MapName;
    private Dictionary<byte, List<uint>> pendingChunks = new Dictionary<byte, List<uint>>();
    private Dictionary<byte, BackgroundWorker> chunkWorkers = new Dictionary<byte, BackgroundWorker>();
    private Dictionary<byte, List<uint>> loadedChunks = new Dictionary<byte, List<uint>>();
    private Dictionary<byte, BackgroundWorker> loadWorkers = new Dictionary<byte, BackgroundWorker>();
    internal List<ChunkRequest> ChunkRequests = new List<ChunkRequest>();
    internal Dictionary<byte, Tuple<int, int>> ChunkOffsets = new Dictionary<byte, Tuple<int, int>>();
    internal Dictionary<byte, Tuple<int, int>> ChunkSizes = new Dictionary<byte, Tuple<int, int>>();
    readonly List<Texture2D> blockTextures = new List<Texture2D>();

    private WeaponInstance BonusWeaponOne;
    private WeaponInstance BeaconSpawner;
    private int mapIndex;
    private int frameCounter;
    internal int GetMapIndex() { return mapIndex; }
    /// <summary>
    /// Stores the index, then sets that texture on every effect of every mesh of ArenaModel; needs
    /// ArenaModel and blockTextures from LoadContent, and each effect must be a BasicEffect or the
    /// cast throws.
    /// </summary>
    internal void ApplyMapTexture(int value) { mapIndex = value; BasicEffect effect; foreach (var mesh in ArenaModel.Meshes) { for (int i = 0; i < mesh.Effects.Count; ++i) { effect = (BasicEffect)mesh.Effects[i]; effect.Texture = blockTextures[mapIndex]; } } }
    /// <summary>
    /// Steps to the next texture with wrap-around: with ten textures, index 9 becomes (9 + 1) % 10
    /// = 0. With an empty texture list the modulo throws DivideByZeroException.
    /// </summary>
    internal void NextMapTexture() { ApplyMapTexture((GetMapIndex() + 1) % blockTextures.Count); }
    byte localTeamId;
    internal byte GetLocalTeamId() { return localTeamId; }
    void SetLocalTeamId(byte value) { localTeamId = value; }
    PlayerCharacter localPlayer;
    internal PlayerCharacter GetLocalPlayer() { return localPlayer; }
    void SetLocalPlayer(PlayerCharacter value) { localPlayer = value; }
    readonly List<PlayerCharacter> Candidates = new List<PlayerCharacter>(16);
    RoundTimer currentMatch;
    internal RoundTimer GetCurrentMatch() { return currentMatch; }
    void SetCurrentMatch(RoundTimer value) { currentMatch = value; }
    EffectLayer bootstrapper;
    internal EffectLayer GetBootstrapper() { return bootstrapper; }
    void SetBootstrapper(EffectLayer value) { bootstrapper = value; }
    int matchState;
    internal int GetGameState() { return matchState; }
    void SetGameState(int value) { matchState = value; }
    HudRenderer radar;
    internal HudRenderer GetRadar() { return radar; }
    void SetRadar(HudRenderer value) { radar = value; }
    int redScore;
    internal int GetRedScore() { return redScore; }
    void SetRedScore(int value) { redScore = value; }
    int blueScore;
    internal int GetBlueScore() { return blueScore; }
    void SetBlueScore(int value) { blueScore = value; }
    int ping;
    internal int GetPing() { return ping; }
    void SetPing(int value) { ping = value; }
    int tickCounter;
    internal int GetTickCounter() { return tickCounter; }
    void SetTickCounter(int value) { tickCounter = value; }
    internal bool IsBusy() { return ShowMessage; }
    /// <summary>
    /// Skips paused players and counts those not eliminated; spectators and dead-animated players
    /// still count here.
    /// </summary>
    internal int CountLivingPlayers() { var player = default(PlayerCharacter); var count = 0; foreach (var entry in Players.Values) { player = entry; if (player.IsPaused) continue; if (!player.IsEliminated) count++; } return count; }
    /// <summary>
    /// Stricter than CountLivingPlayers: a player must also be active, not on the spectator team
    /// and not in a death motion state. Example: four players, one paused and one spectating, none
    /// eliminated, gives 3 living but 2 active.
    /// </summary>
    internal int CountActivePlayers() { var player = default(PlayerCharacter); var count = 0; foreach (var entry in Players.Values) { player = entry; if (player.IsPaused) continue; if (!player.IsEliminated && player.IsActive && player.Team != Team.XYZ_Spectator && !WeaponModel.IsDeathState(player.Animator.GetMotionState())) count++; } return count; }

    internal GameSession2(GameOptions options, bool watchOnly)
    {
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080581));

        // -------------------------------
        // Initialize the scene manager.
        SetBootstrapper(new EffectLayer(this));
        // Called on the freshly created layer before any sprite is added to it.
        GetBootstrapper().Unload();

        Lobby = new SmokeEmitterConfig();
        Lobby.CreateDefaultDisplay();
        Options = new EffectConfigurator();
        Options.CreateDefaultDisplay();

        // Lobby, Options, Scores and Chat are appended to the foreground sprite list in this
        // order.
        GetBootstrapper().GetForegroundSprites().Add(Lobby);
        GetBootstrapper().GetForegroundSprites().Add(Options);

        Scores = new ParticleSettingsConfigurator();
        Scores.CreateDefaultDisplay();

        GetBootstrapper().GetForegroundSprites().Add(Scores);

        Chat = new SparkEmitterConfig();
        Chat.CreateDefaultDisplay();

        GetBootstrapper().GetForegroundSprites().Add(Chat);

        // -------------------
        // Load configuration
        Config = options;

        isWatchOnly = watchOnly;

        // The IsPaused mode switches off collision and blur for the whole session.
        if (GameState.IsPaused)
        {
            IsCollisionEnabled = false;
            EnableBlur = false;
        }

        // A host names the server key after its own profile, creates the host input object and
        // registers itself as admin; clients clear CurrentInput, which is why LoadContent checks
        // Config.IsHost before using it.
        if (Config.IsHost)
        {
            Config.ServerKey = GameSession.Profile.Name;

            GameState.CurrentInput = new GameHost2(Config, false);

            GameState.CurrentInput.AddAdminByName(GameSession.Profile.Name);
        }
        else
            GameState.CurrentInput = null;

        // ----------------------------------
        // Start Lidgren.Network (UPnP).
        peerConfig = new NetPeerConfiguration(Config.ServerName);

        // peerConfig ends up holding this configuration, whose app identifier comes from
        // ResourceStrings; Lidgren only lets peers with the same identifier connect.
        peerConfig = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142));

        // Lidgren delivers these three message types only when enabled, so discovery replies from
        // DiscoverKnownPeer below would not reach the read loop without this.
        peerConfig.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
        peerConfig.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        peerConfig.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
        peerConfig.EnableUPnP = true;
        if (Debugger.IsAttached)
            peerConfig.ConnectionTimeout = 1800f; // If we are debugging, allow our self 30 minutes due to trace.

        // Initial buffer size in bytes for outgoing messages; recycling then reuses message
        // objects instead of allocating new ones.
        peerConfig.DefaultOutgoingMessageCapacity = 1408;
        peerConfig.UseMessageRecycling = true;

        // ---------------------------------
        // Start Client client.
        if (GameSession.GameNetwork == null)
        {
            // The configuration built above is applied only here, when no client exists yet; a
            // later session reuses the started client as it is.
            GameSession.GameNetwork = new NetClient(peerConfig);

            GameSession.GameNetwork.Start();

            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080600));
        }

        Client = GameSession.GameNetwork;

        // Discover the known peer.
        if (Config.IsLocal)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080629));
            // Local games send discovery straight to the configured address and port.
            Client.DiscoverKnownPeer(new System.Net.IPEndPoint(Config.Address, Config.Port));
        }
        else
        {
            // Open port.
            Client.UPnP.ForwardPort(Config.Port, ResourceStrings.ResolveString(474080526));
            // Online games first ask the router via UPnP to forward the port, then send discovery
            // to the same endpoint.
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474080538));

            Client.DiscoverKnownPeer(new System.Net.IPEndPoint(Config.Address, Config.Port));
        }

        Scoreboard = new ModelLibrary();

        Camera = new CameraRig2();

        // Tick counter, ping and both team scores start at zero for every new session.
        SetTickCounter(0);
        SetPing(0);
        SetBlueScore(0);
        SetRedScore(0);

        GameState.CurrentStage = 255;

        // ------------------------
        // Settings'n'stuff.
        QuadVertices = new VertexBuffer(GameContext.GetDevice(), typeof(BillboardVertex), 8, BufferUsage.WriteOnly);
        QuadIndices = new IndexBuffer(GameContext.GetDevice(), IndexElementSize.SixteenBits, 30, BufferUsage.WriteOnly);

        BillboardVertices = new List<BillboardVertex>();
        QuadIndexData = new short[] { 0, 1, 2, 2, 1, 3, 0, 4, 5, 5, 1, 0, 1, 5, 7, 7, 3, 1, 3, 7, 6, 6, 2, 3, 2, 6, 4, 4, 0, 2 };
        // The result is kept in VertexDataField and may be null, as noted on that field.
        VertexDataField = typeof(List<BillboardVertex>).GetField(ResourceStrings.ResolveString(474080562), BindingFlags.Instance | BindingFlags.NonPublic);

        PathfindingService.Restart();

        // Clan member and friend lists load in the background only for games that are not local.
        if (!Config.IsLocal)
        {
            GameSession.LoadClanMembersInBackground();
            GameSession.LoadFriendsInBackground();
        }

        // Takes the first mod map that is neither a spleef nor a race map. If maps exist but all
        // are spleef or race, ServerIndex and LocalPlayerName keep their field defaults of 0 and
        // an empty string.
        if (GameState2.ModPackages.GetCount() > 0)
        {
            foreach (MapInfo map in GameState2.ModPackages.GetValues())
            {
                if (!map.IsSpleefMap && !map.IsRaceMap)
                {
                    ServerIndex = map.Id;
                    LocalPlayerName = map.Name;
                    break;
                }
            }
        }
        else
        {
            ServerIndex = 0;
            LocalPlayerName = string.Empty;
        }

        MapNameChanged = true;

        ProjectileManager.ResetProjectiles();
    }

    /// <summary>
    /// Same 15 as the normal reach set when fly mode is switched off in HandleInput.
    /// </summary>
    static float baseReachDistance = 15.0f;

    /// <summary>
    /// Rebuilds the round: GameState.Session is replaced before the RoundTimer is created, because
    /// the timer is constructed with that session object.
    /// </summary>
    internal void ResetMatch(bool refreshChunks)
    {
        Scoreboard.LoadContent();
        WorldManager.ResetCollections();
        GameState.Session = new GameSettings2();

        // -------------------------------
        // Create the game manager.
        SetCurrentMatch(new RoundTimer(this, GameState.Session));

        // -------------------------------
        // Create our own player.
        SetLocalPlayer(new PlayerCharacter(255, GameSession.Profile, Team.XYZ_Solo));

        // Only clients force the local team id to 255; a host keeps whatever value the field
        // already holds, 0 for a new session.
        if (!Config.IsHost)
            SetLocalTeamId(255);

        if (GameState.IsPaused || GameState.Session.Mode == GameMode.Spleef)
            GetLocalPlayer().ejh = true;

        // Copies the profile's preorder status onto the local player.
        GetLocalPlayer().emk = GameSession.IsPreorderOwner;

        SetRadar(new HudRenderer());

        // Hud is replaced with a new ChunkRenderer on every reset.
        Hud = new ChunkRenderer();
        Hud.Initialize();

        if (refreshChunks)
            ((ChunkRenderer)Hud).Reset();

        // This call follows the optional Reset, so a renderer that was reset is set up again
        // before use.
        Hud.Initialize();

        ProjectileManager.InitializeEmitters();
    }
    /// <summary>
    /// Load the resources.
    /// </summary>
    internal void LoadContent()
    {
        // CurrentInput exists only for hosts, created in the constructor.
        if (Config.IsHost)
        {
            GameState.CurrentInput.LoadContent();
        }

        Scoreboard.LoadContent();

        Hud.LoadContent();

        // Clearing first keeps the list at exactly ten textures when LoadContent runs again;
        // ApplyMapTexture indexes into this order.
        blockTextures.Clear();
        ArenaModel = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474080455));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080467)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080493)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080511)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080393)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080411)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080437)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080327)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080337)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080355)));
        blockTextures.Add(GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474080381)));

        foreach (var mesh in ArenaModel.Meshes)
        {
            // The foreach casts each effect to BasicEffect and throws if a mesh uses another
            // effect type.
            foreach (BasicEffect effect in mesh.Effects)
            {
                effect.PreferPerPixelLighting = false;

                // Fog distances are set while fog stays off, so enabling FogEnabled alone gives
                // fog from 96 to 128 units.
                effect.FogEnabled = false;
                effect.FogEnd = 128f;
                effect.FogStart = 96f;
                effect.VertexColorEnabled = false;
                effect.LightingEnabled = false;

                // Setup the texture for the first time since load
                effect.TextureEnabled = true;
                // Index 0 matches mapIndex's starting value, so GetMapIndex and the shown texture
                // agree after loading.
                effect.Texture = blockTextures[0];
            }
        }

        GetRadar().LoadLayout();

        HudFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474080264));

        // create back buffer
        PresentationParameters pp = GameContext.GetDevice().PresentationParameters;
        // The scene target is always 1280 by 720, whatever the window size, but takes the back
        // buffer's color and depth formats.
        SceneTarget = new RenderTarget2D(GameContext.GetDevice(), 1280, 720, false, pp.BackBufferFormat, pp.DepthStencilFormat);

        OverlayEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474080291));

        WaterEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474081216));
        WaterTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474081255));

        GetBootstrapper().ResetSprites();
        SceneObject.LoadEffects();

        // Players already in the dictionary get their weapons set up against the content just
        // loaded.
        foreach (var player in Players.Values)
        {
            player.InitWeapons();
        }

        MarkerVertices = null;
        MarkerIndices = null;
        MarkerEffect = null;

        WorldManager.InitializeRendering();

        SegmentedWorm.LoadTextures2();

        // Chunk meshes are generated last, after world rendering is initialized.
        Hud.GenerateChunks();
    }

    /// <summary>
    /// Checks input used by the calling method.
    /// </summary>
    /// <param name="screenManager">The screen manager.</param>
    void HandleInput(ScreenManager screenManager)
    {
        // Used only by the checkpoint reordering further down.
        int index, otherIndex;
        // ---------------------
        // Check keys toggled on release, not on press.
        //
        KeyboardState currentState = Keyboard.GetState();

        if (GameState.IsPaused)
        {
            #region ThirdPerson
            // Cycles between texture index 0 and 1.
            if (InputBindings.IsBinding25Down()) SpriteHelper.currentTextureIndex = (SpriteHelper.currentTextureIndex + 1) % 2;
            #endregion

            #region Fly
            // Toggles fly mode, stored in IsRespawning; vertical and move velocity are zeroed so
            // the player does not keep drifting, and reach becomes 300 in flight and 15 otherwise.
            if (InputBindings.IsBinding50Down())
            {
                GetLocalPlayer().IsRespawning = !GetLocalPlayer().IsRespawning;
                GetLocalPlayer().Velocity.Y = 0;
                ((PlayerController)(GetLocalPlayer().GetBehaviour())).moveVelocity = Vector3.Zero;

                GetLocalPlayer().ReachDistance = GetLocalPlayer().IsRespawning ? 300f : 15f;
            }
            #endregion

            #region Debug Animation
            // Cycles the debug shape through four values: 3 wraps to 0.
            if (InputBindings.IsKey165Pressed()) GameScreen.Shape = (GameScreen.ShapeKind)(((int)GameScreen.Shape + 1) % 4);
            #endregion
        }

        // F5 and F6 are exclusive: each clears the other flag before flipping its own, so at most
        // one is true afterwards.
        if (previousKeyboardState.IsKeyUp(Keys.F5) && currentState.IsKeyDown(Keys.F5))
        {
            GameSession.IsUpdateAvailable = false;
            GameSession.IsRegistering = !GameSession.IsRegistering;
        }
        if (previousKeyboardState.IsKeyUp(Keys.F6) && currentState.IsKeyDown(Keys.F6))
        {
            GameSession.IsRegistering = false;
            GameSession.IsUpdateAvailable = !GameSession.IsUpdateAvailable;
        }

        if (GameState.IsPaused)
        {
            // First press locks the Z boundary at the targeted block's Z, keeping the anchor's X
            // and Y; it needs a targeted block. The next press clears the lock without one.
            if (InputBindings.IsKey77WithoutCtrlShift())
            {
                if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.Z) == 0)
                {
                    if (GetLocalPlayer().TargetBlock != null)
                    {
                        WorldManager.BoundaryAxes |= WorldManager.AxisFlags.Z;
                        WorldManager.TeamAnchor = new GridPoint(WorldManager.TeamAnchor.X, WorldManager.TeamAnchor.Y, GetLocalPlayer().TargetBlock.Value.Model.Z);
                    }
                }
                else
                    WorldManager.BoundaryAxes &= ~WorldManager.AxisFlags.Z;
            }

            // Same as the Z lock above, for the X axis.
            if (InputBindings.IsKey78WithoutCtrlShift())
            {
                if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.X) == 0)
                {
                    if (GetLocalPlayer().TargetBlock != null)
                    {
                        WorldManager.BoundaryAxes |= WorldManager.AxisFlags.X;
                        WorldManager.TeamAnchor = new GridPoint(GetLocalPlayer().TargetBlock.Value.Model.X, WorldManager.TeamAnchor.Y, WorldManager.TeamAnchor.Z);
                    }
                }
                else
                    WorldManager.BoundaryAxes &= ~WorldManager.AxisFlags.X;
            }

            if (IsKeyboardEnabled)
            {
                // 8 and 7 (keypad or top row) shift the chunks up or down by one, and the chunk
                // meshes are regenerated so the view matches.
                if ((previousKeyboardState.IsKeyUp(Keys.NumPad8) && currentState.IsKeyDown(Keys.NumPad8))
                     || (previousKeyboardState.IsKeyUp(Keys.D8) && currentState.IsKeyDown(Keys.D8)))
                {
                    WorldManager.World.ShiftChunksY(1);
                    Hud.GenerateChunks();
                }

                if ((previousKeyboardState.IsKeyUp(Keys.NumPad7) && currentState.IsKeyDown(Keys.NumPad7))
                     || (previousKeyboardState.IsKeyUp(Keys.D7) && currentState.IsKeyDown(Keys.D7)))
                {
                    WorldManager.World.ShiftChunksY(-1);
                    Hud.GenerateChunks();
                }

                if ((previousKeyboardState.IsKeyUp(Keys.NumPad6) && currentState.IsKeyDown(Keys.NumPad6))
                     || (previousKeyboardState.IsKeyUp(Keys.D6) && currentState.IsKeyDown(Keys.D6)))
                {
                    WorldManager.World.CountSpawns();
                    Hud.GenerateChunks();
                }

                // Only Shift together with 2 resets the chunk index.
                if (currentState.IsKeyDown(Keys.LeftShift) || currentState.IsKeyDown(Keys.RightShift))
                {
                    if (previousKeyboardState.IsKeyUp(Keys.D2) && currentState.IsKeyDown(Keys.D2))
                    {
                        WorldManager.World.ResetChunkIndex();
                        Hud.GenerateChunks();
                    }
                }

                // These border and edge-chunk bindings are ignored while the local player's chat
                // console is open, so typing does not edit the world.
                if (!GameContext.Session.GetLocalPlayer().IsChatOpen && InputBindings.IsBinding54DownUnshifted())
                    WorldManager.World.ExpandBorders(true, false);
                if (!GameContext.Session.GetLocalPlayer().IsChatOpen && InputBindings.IsBinding55DownUnshifted())
                    WorldManager.World.ExpandBorders(false, true);

                if (!GameContext.Session.GetLocalPlayer().IsChatOpen && InputBindings.IsBinding56Down())
                    WorldManager.World.UnloadEdgeChunks(true, false);
                if (!GameContext.Session.GetLocalPlayer().IsChatOpen && InputBindings.IsBinding57Down())
                    WorldManager.World.UnloadEdgeChunks(false, true);

                // U toggles chunk height between 128 (0x80) and 255 (0xFF); any height other than
                // 128 switches to 128. Blocked while chat is open or a respawn is pending.
                if ((!GameContext.Session.GetLocalPlayer().IsChatOpen) && (previousKeyboardState.IsKeyUp(Keys.U) && currentState.IsKeyDown(Keys.U)) && (!HasPendingRespawn))
                {
                    if (Chunk.ChunkSize.Y == 0x80)
                        Chunk.Resize(0xFF);
                    else
                        Chunk.Resize(0x80);
                }
            }
        }

        #region Debug Capture Block Color.
        if (HasPendingRespawn)
        {
            // Copies the targeted block's tint into the palette slot selected on the build tool.
            if (previousKeyboardState.IsKeyUp(Keys.Home) && currentState.IsKeyDown(Keys.Home))
                if (GetLocalPlayer().TargetBlock != null)
                    Palette[GetLocalPlayer().GetBuildTool().SelectedIndex()] = GetLocalPlayer().TargetBlock.Value.Target.GetTint();
        }
        #endregion

        System.Tuple<GridPoint, CheckpointData> swapped;
        // Admin only - change block type and checkpoint order.
        if (GameState.IsPaused && GetLocalPlayer().TargetBlock != null)
        {
            if (currentState.IsKeyDown(Keys.LeftControl) || currentState.IsKeyDown(Keys.RightControl))
            {
                // Ctrl+9 swaps the targeted block's type for the build tool's selected type.
                if (previousKeyboardState.IsKeyUp(Keys.D9) && currentState.IsKeyDown(Keys.D9))
                    WorldManager.ReplaceBlockType(GetLocalPlayer().TargetBlock.Value.Target.Type, GetLocalPlayer().GetBuildTool().SelectedBlockType());
            }

            if (GetLocalPlayer().TargetBlock.Value.Target.Type == BlockType.XYZ_Checkpoint)
            {
                var direction = (bool?)null;
                // Down is checked first, so pressing Down and Up in the same frame moves backward.
                if (previousKeyboardState.IsKeyUp(Keys.Down) && currentState.IsKeyDown(Keys.Down))
                    direction = false;
                else if (previousKeyboardState.IsKeyUp(Keys.Up) && currentState.IsKeyDown(Keys.Up))
                    direction = true;

                if (direction is bool)
                {
                    bool forward = direction.Value;

                    // -------------------------
                    // Find out where's the block.
                    index = 0;
                    var checkpoints = WorldManager.Checkpoints;
                    // The scan stops before the last entry, so when no checkpoint matches the
                    // target, index ends at Count - 1.
                    for (; index < checkpoints.Count - 1; index++)
                    {
                        if (checkpoints[index].Item1 == GetLocalPlayer().TargetBlock.Value.Model)
                            break;
                    }

                    // Swaps the target with its neighbor, wrapping at both ends: with four
                    // checkpoints, forward from 3 swaps with 0 and backward from 0 swaps with 3.
                    // An empty list makes the indexer throw.
                    if (forward)
                    {
                        otherIndex = index + 1;
                        if (otherIndex >= checkpoints.Count)
                            otherIndex = 0;
                    }
                    else
                    {
                        otherIndex = index - 1;
                        if (otherIndex < 0)
                            otherIndex = checkpoints.Count - 1;
                    }

                    swapped = checkpoints[otherIndex];
                    checkpoints[otherIndex] = checkpoints[index];
                    checkpoints[index] = swapped;
                }
            }
        }

        #region Chat
        // The chat key opens the round's chat console (the team chat key for the team); Enter in the console sends and closes it.
        if (GameContext.SoundPlayer != null && (InputBindings.IsBinding31Down() || InputBindings.IsBinding32Down()))
        {
            // When both chat keys are down, the team chat binding wins.
            GameContext.SoundPlayer.IsTeamChat = InputBindings.IsBinding32Down();
            GameContext.SoundPlayer.SetOpen(true);
            GameContext.SoundPlayer.IsFading = false;
            // Setting this also blocks the border and chunk bindings above on later calls until
            // chat closes.
            GetLocalPlayer().IsChatOpen = true;
        }
        #endregion

        // ---- End of input check. ------------
        previousKeyboardState = currentState;
    }

    /// <summary>
    /// Shows dialogue to change map.
    /// </summary>
    internal void ShowSettingsForm()
    {
        // Restore the system's mouse dialogue.
        KeyInput.UnregisterMessageFilter();

        // While the form is open, the mouse filter is released so the system cursor and dialogs
        // work.
        WorldMapForm form = new WorldMapForm();
        ExportSelection value = null;

        form.Show();

        // Wait for the form to close.
        while (!form.IsDisposed)
        {
            System.Windows.Forms.Application.DoEvents();

            if (form.ExportReady)
            {
                value = form.Selection;
                form.Dispose();
            }
        }

        // Show to the user that we are saving changes.
        if (value != null)
        {
            // A pending respawn is cancelled and the active block types are reset from the
            // defaults before the new world loads.
            if (HasPendingRespawn)
            {
                HasPendingRespawn = false;
                WorldManager.DefaultBlockTypes.CopyTo(WorldManager.ActiveBlockTypes, 0);
            }

            // Shows a wait cursor on the game window and turns on the loading display during the
            // import.
            var window = (System.Windows.Forms.Form)System.Windows.Forms.Control.FromHandle(GameContext.GetGame().Window.Handle);
            window.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            GameContext.GetGame().SetLoading(true);
            GameContext.GetGame().ShowLoadingProgress = true;
            // The import takes the world path plus the chunk start and count on X and Z from the
            // selection; bounds are then recalculated and chunks loaded before the player is
            // placed at the world center.
            WorldManager.World.ImportMinecraftWorld(value.WorldPath, value.ChunkX, value.ChunkCountX, value.ChunkZ, value.ChunkCountZ);
            WorldManager.RecalculateWorldBounds();
            WorldManager.EnsureChunksLoaded();
            GetLocalPlayer().Position = WorldManager.WorldCenter;

            Hud.GenerateChunks();

            window.Cursor = System.Windows.Forms.Cursors.Default;

            // Placed at the center again through SetPosition after the chunk meshes are rebuilt.
            GetLocalPlayer().SetPosition(WorldManager.WorldCenter);

            GameContext.GetGame().SetLoading(false);
        }

        // Hide the system's mouse dialogue.
        KeyInput.RegisterMessageFilter();
    }

    /// <summary>
    /// Start the connection to the server.
    /// </summary>
    /// <param name="endPoint">The server's end point to send the connection.</param>
    internal void ConnectToServer(System.Net.IPEndPoint endPoint)
    {
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081278) + Config.ServerName + ResourceStrings.ResolveString(474071618) + Config.Port);
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474081182) + Config.ToString());

        // Create the message
        var message = Client.CreateMessage();
        message.Write(GameSession.Profile.Name);
        message.Write(GameSession.IsPreorderOwner);
        message.Write(Config.IsHost);

        // Start the handshake with the computer using the message approved.
        Client.Connect(endPoint, message);
    }

    // Whether the connection to the server is up.
    internal bool IsConnected { get { return Connection != null && Connection.Status == NetConnectionStatus.Connected; } }

    // Lobby state GameLobbyScreen keeps (start request).
    internal bool IsStarting;

    internal bool IsCountingDown;
    internal float Countdown;
    internal bool UseFlatLighting;
    internal bool UseTeamColors;
    internal bool ProtectOwnZone;
    internal bool ShowScoreboard;
    internal int ScoreboardValue;
    internal bool ShowPortrait;
    internal bool FreeCamEnabled;
    internal bool HasMapBounds;
    internal bool IsReplay;
    internal bool igq;
    // The host's pause-menu Options: the lobby's game settings (GameModeMenuScreen) over the running game.
    internal void OpenOptions()
    {
        // Opens one game settings menu for each HostScreen found, and none when no HostScreen is
        // open.
        foreach (Screen screen in GameContext.GetGame().GetScreenManager().GetScreensSnapshot())
            if (screen is HostScreen)
                GameContext.GetGame().GetScreenManager().AddScreen(new GameModeMenuScreen(((HostScreen)screen).lobby), PlayerIndex.One);
    }
    // The editor's exclusive content (behind the preorder check): no member or screen found for it; it does nothing yet.
    internal void OpenExclusiveContent() { }
}
