using Microsoft.Xna.Framework;

/// <summary>
/// Holds the settings of the current game mode and counts down the round timers.
/// </summary>
internal sealed class RoundTimer
{
    internal GameMode Mode;
    internal bool isSpectating;
    internal int limit;
    internal int duration;
    internal int capacity;
    internal GameSettings2 config;
    internal bool isLocked;
    internal bool isTeamMode;
    internal int quota;
    internal bool isRanked;
    internal int rounds;
    internal bool isTimed;
    internal float timeRemaining;
    internal bool IsPaused;
    internal bool isEnabled;
    private readonly GameSession2 session;
    internal WeaponKind[] loadoutA = new WeaponKind[12];
    internal WeaponKind[] loadoutB = new WeaponKind[12];

    /// <summary>
    /// Creates a timer for a session.
    /// </summary>
    /// <param name="session">The game session.</param>
    /// <param name="settings">The game settings.</param>
    internal RoundTimer(GameSession2 session, GameSettings2 settings)
    {
        this.session = session;
        config = settings;
        Mode = settings.Mode;
        ReadConfig();
    }

    /// <summary>
    /// Reads the settings of the current game mode.
    /// </summary>
    internal void ReadConfig()
    {
        Mode = config.Mode;
        quota = config.Quotas[(int)Mode];
        isLocked = config.TeamLocked[(int)Mode];
        isTeamMode = config.TeamModes[(int)Mode];
        isRanked = config.RankedModes[(int)Mode];
        isSpectating = config.AllowSpectating && !GameState.IsPaused;
        isTimed = config.IsTimed;
        limit = config.Limits[(int)Mode];
        duration = config.Duration;
        capacity = 16;
        rounds = config.RoundCounts[(int)Mode];
        IsPaused = config.IsPaused;
        isEnabled = config.EnabledModes[(int)Mode];
        GameSession.IsPrerelease = IsPaused;
    }

    /// <summary>
    /// Counts down the running timers.
    /// </summary>
    /// <param name="gameTime">The game time.</param>
    internal void UpdateTimers(GameTime gameTime)
    {
        float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
        if (isSpectating || GameContext.Session.EnableBlur)
        {
            if (!GameContext.Session.IsCollisionEnabled && !GameContext.Session.EnableBlur)
            {
                timeRemaining -= seconds;
                if (timeRemaining < 0f)
                {
                    timeRemaining = 0f;
                }
            }
            else if (!GameContext.Session.IsCollisionEnabled)
            {
                GameContext.Session.Friction -= seconds;
                if (GameContext.Session.Friction < 0f)
                {
                    GameContext.Session.Friction = 0f;
                }
            }
        }

        if (GameContext.Session.IsFrozen)
        {
            GameContext.Session.Fov -= seconds;
            if (GameContext.Session.Fov < 0f)
            {
                GameContext.Session.Fov = 0f;
            }
        }
    }
}
