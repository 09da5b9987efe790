/*
 * Copies the current game mode's settings from a GameSettings2 into fields and counts down session
 * timers each frame. The per-mode arrays in Settings are indexed by (int)Mode. The constructor
 * calls Restart, and Restart must be called again whenever Settings or its Mode changes, because
 * the fields are snapshots. UpdateTimers subtracts the frame's elapsed seconds from TimeRemaining,
 * or from the session's Friction and Fov, and clamps each at zero.
 */
using Microsoft.Xna.Framework;

/// <summary>
/// Holds the settings of the current game mode and counts down the round timers.
/// </summary>
internal sealed class RoundTimer
{
    internal GameMode Mode;
    internal bool isSpectating;
    internal int DurationMinutes;
    internal int Bounty;
    internal int duration;
    internal int capacity;
    internal GameSettings2 Settings;
    internal bool isLocked;
    internal bool isTeamMode;
    internal int LapLimit;
    internal bool isRanked;
    internal int rounds;
    internal bool isTimed;
    internal float TimeRemaining;
    internal bool IsPaused;
    internal bool UsesStock;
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
        Settings = settings;
        Mode = settings.Mode;
        // Settings must be assigned before this call, since Restart reads every field from it.
        Restart();
    }

    /// <summary>
    /// Reads the settings of the current game mode.
    /// </summary>
    internal void Restart()
    {
        Mode = Settings.Mode;
        // Each per-mode array must have an entry at index (int)Mode, or this line throws
        // IndexOutOfRangeException.
        LapLimit = Settings.ScoreLimits[(int)Mode];
        isLocked = Settings.TeamLocked[(int)Mode];
        isTeamMode = Settings.TeamModes[(int)Mode];
        isRanked = Settings.RankedModes[(int)Mode];
        // Snapshot taken at Restart: a later pause or unpause of GameState does not change it
        // until Restart runs again.
        isSpectating = Settings.IsTimed && !GameState.IsPaused;
        isTimed = Settings.IsTimed;
        DurationMinutes = Settings.TimeLimits[(int)Mode];
        duration = Settings.Duration;
        capacity = 16;
        rounds = Settings.RoundCounts[(int)Mode];
        IsPaused = Settings.IsPaused;
        UsesStock = Settings.IsLocked[(int)Mode];
        // Writes a static flag on GameSession, so every reader of that flag sees this timer's
        // IsPaused.
        GameSession.IsPrerelease = IsPaused;
    }

    /// <summary>
    /// Counts down the running timers.
    /// </summary>
    /// <param name="gameTime">The game time.</param>
    internal void UpdateTimers(GameTime gameTime)
    {
        float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
        // When EnableBlur is set, Friction counts down instead of TimeRemaining, and neither
        // counts while IsCollisionEnabled is set. Example: TimeRemaining 0.01 minus 0.016 seconds
        // gives -0.006, which is clamped to 0.
        if (isSpectating || GameContext.Session.EnableBlur)
        {
            if (!GameContext.Session.IsCollisionEnabled && !GameContext.Session.EnableBlur)
            {
                TimeRemaining -= seconds;
                if (TimeRemaining < 0f)
                {
                    TimeRemaining = 0f;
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

        // Fov counts down whenever IsFrozen is set, independent of the branch above.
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
