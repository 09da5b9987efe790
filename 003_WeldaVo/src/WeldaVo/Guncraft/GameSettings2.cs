/*
 * Holds the settings of a game session: a table of values indexed by mode number, flags derived
 * from the current Mode, and toggles for the running match. The constructor sets Mode to
 * DeathMatch before it calls ApplyModeRules, because that method reads Mode to derive the timer,
 * team and kit values; ResetDefaults runs afterwards. When Mode changes, ApplyModeRules must be
 * called again, since nothing else here refreshes the derived flags. IsModeEnabled uses the
 * current Mode as an index into the table.
 */
namespace WeldaVo.Guncraft
{
    using WeldaVo.Guncraft.model;
    using System.Collections.Generic;

    internal sealed class GameSettings2
    {
        /// <summary>
        /// Length of every per-mode array; a Mode whose numeric value is 12 or more lies outside
        /// them.
        /// </summary>
        internal static int ModeCount;
        /// <summary>
        /// Per-mode arrays, all indexed by the numeric value of GameMode and filled by
        /// ApplyModeRules.
        /// </summary>
        internal bool[] EnabledByMode;
        internal bool[] ShowAmmo;
        internal int[] KillLimits;
        internal bool[] IsScoreBased;
        internal int[] TimeLimits;
        internal int[] RespawnLimits;
        internal bool[] IsSpecial;
        internal bool RespawnEnabled;
        internal int MaxPlayers;
        internal bool HasRoundTimer;
        internal bool IsTeamBased;
        internal bool IsEnabled;
        internal int StartingKitIndex;
        internal bool AllowDrops;
        internal float DamageMultiplier;
        internal bool AllowBuilding;
        internal bool AllowVehicles;
        internal bool AllowSprint;
        internal bool AllowCrouch;
        internal bool AllowWeaponSwap;
        internal bool AllowAim;
        internal bool IsOver;
        internal float SpawnProtection;
        internal float GravityScale;
        internal int RoundCount;
        internal int Difficulty;
        internal bool ShowHud;
        internal bool ShowMinimap;
        internal bool AutoBalance;
        internal SkinId PrimaryWeapon;
        internal uint TimeLimitTicks;
        internal bool ShowScoreboard;
        internal SkinId SecondaryWeapon;
        internal uint ScoreLimit;
        internal bool IsLocked;
        internal SkinId MeleeWeapon;
        internal uint RespawnDelay;
        internal GameMode Mode;
        /// <summary>
        /// Starts as an empty list in the constructor; ResetDefaults does not clear it.
        /// </summary>
        internal List<PlayerLoadout> Spawns;

        static GameSettings2()
        {
            ModeCount = 12;
        }

        /// <summary>
        /// The per-mode arrays must exist before ApplyModeRules writes them. Several of the fields
        /// set here are set again by ResetDefaults.
        /// </summary>
        internal GameSettings2()
        {
            this.EnabledByMode = new bool[ModeCount];
            this.ShowAmmo = new bool[ModeCount];
            this.KillLimits = new int[ModeCount];
            this.IsScoreBased = new bool[ModeCount];
            this.TimeLimits = new int[ModeCount];
            this.RespawnLimits = new int[ModeCount];
            this.IsSpecial = new bool[ModeCount];
            this.IsEnabled = true;
            this.DamageMultiplier = 1f;
            this.AllowBuilding = true;
            this.AllowVehicles = true;
            this.AllowSprint = true;
            this.AllowCrouch = true;
            this.AllowWeaponSwap = true;
            this.AllowAim = true;
            this.SpawnProtection = 5f;
            this.GravityScale = 1f;
            this.Difficulty = 1;
            this.ShowHud = true;
            this.ShowMinimap = true;
            this.Spawns = new List<PlayerLoadout>();
            this.PrimaryWeapon = SkinId.None;
            this.SecondaryWeapon = SkinId.None;
            this.MeleeWeapon = SkinId.None;
            this.Mode = GameMode.DeathMatch;
            this.MaxPlayers = 0x10;
            this.ApplyModeRules();
            this.ResetDefaults();
        }

        /// <summary>
        /// Derives the mode flags from Mode and rewrites the whole per-mode table, so any earlier
        /// edits to the table are lost. RespawnEnabled is always cleared. The round timer is on for
        /// every mode except FreeBuild, Onslaught and Race; team play is on only for Race and
        /// HideAndACeek; and StartingKitIndex is 1 only for Onslaught and HideAndACeek.
        /// </summary>
        internal void ApplyModeRules()
        {
            this.RespawnEnabled = false;
            this.HasRoundTimer = (((this.Mode != GameMode.FreeBuild) && (this.Mode != GameMode.Onslaught)) && (this.Mode != GameMode.Race));
            this.IsTeamBased = (this.Mode == GameMode.Race) || (this.Mode == GameMode.HideAndACeek);
            this.StartingKitIndex = ((this.Mode == GameMode.Onslaught) || (this.Mode == GameMode.HideAndACeek)) ? 1 : 0;
            this.IsEnabled = true;
            // Table values in decimal: 0x1388 is 5000, 0x2710 is 10000, 0x19 is 25, 0x270f is 9999
            // and 0x3e8 is 1000. Only indexes 1 to 4 are enabled.
            this.EnabledByMode[0] = false;
            this.KillLimits[0] = 30;
            this.IsScoreBased[0] = false;
            this.TimeLimits[0] = 0x1388;
            this.RespawnLimits[0] = 15;
            this.ShowAmmo[0] = true;
            this.IsSpecial[0] = false;
            this.EnabledByMode[1] = true;
            this.KillLimits[1] = 50;
            this.IsScoreBased[1] = false;
            this.TimeLimits[1] = 0x1388;
            this.RespawnLimits[1] = 20;
            this.ShowAmmo[1] = false;
            this.IsSpecial[1] = false;
            this.EnabledByMode[2] = true;
            this.KillLimits[2] = 3;
            this.IsScoreBased[2] = true;
            this.TimeLimits[2] = 0x2710;
            this.RespawnLimits[2] = 0x19;
            this.ShowAmmo[2] = false;
            this.IsSpecial[2] = false;
            this.EnabledByMode[3] = true;
            this.KillLimits[3] = 100;
            this.IsScoreBased[3] = true;
            this.TimeLimits[3] = 0x1388;
            this.RespawnLimits[3] = 0x19;
            this.ShowAmmo[3] = false;
            this.IsSpecial[3] = false;
            this.EnabledByMode[4] = true;
            this.KillLimits[4] = 0x270f;
            this.IsScoreBased[4] = true;
            this.TimeLimits[4] = 0x2710;
            this.RespawnLimits[4] = 0x19;
            this.ShowAmmo[4] = false;
            this.IsSpecial[4] = false;
            this.EnabledByMode[5] = false;
            this.KillLimits[5] = 0x270f;
            this.IsScoreBased[5] = true;
            this.TimeLimits[5] = 0x2710;
            this.RespawnLimits[5] = 10;
            this.ShowAmmo[5] = true;
            this.IsSpecial[5] = false;
            this.EnabledByMode[6] = false;
            this.KillLimits[6] = 5;
            this.IsScoreBased[6] = true;
            this.TimeLimits[6] = 0x3e8;
            this.RespawnLimits[6] = 1;
            this.ShowAmmo[6] = false;
            // Index 6 is the only entry with IsSpecial set.
            this.IsSpecial[6] = true;
            this.EnabledByMode[7] = false;
            this.KillLimits[7] = 3;
            this.IsScoreBased[7] = true;
            // Indexes 7 and 9 have a time limit of 0.
            this.TimeLimits[7] = 0;
            this.RespawnLimits[7] = 3;
            this.ShowAmmo[7] = false;
            this.IsSpecial[7] = false;
            this.EnabledByMode[8] = false;
            this.KillLimits[8] = 100;
            this.IsScoreBased[8] = false;
            this.TimeLimits[8] = 0x1388;
            this.RespawnLimits[8] = 1;
            this.ShowAmmo[8] = false;
            this.IsSpecial[8] = false;
            this.EnabledByMode[9] = false;
            this.KillLimits[9] = 1;
            this.IsScoreBased[9] = true;
            this.TimeLimits[9] = 0;
            this.RespawnLimits[9] = 10;
            this.ShowAmmo[9] = false;
            this.IsSpecial[9] = false;
            this.EnabledByMode[10] = false;
            // Indexes 10 and 11 use int.MaxValue, the largest int, as their kill limit, and index
            // 11 uses it as its time limit as well.
            this.KillLimits[10] = 0x7fffffff;
            this.IsScoreBased[10] = true;
            this.TimeLimits[10] = 500;
            this.RespawnLimits[10] = 10;
            this.ShowAmmo[10] = false;
            this.IsSpecial[10] = false;
            this.EnabledByMode[11] = false;
            this.KillLimits[11] = 0x7fffffff;
            this.IsScoreBased[11] = true;
            this.TimeLimits[11] = 0x7fffffff;
            this.RespawnLimits[11] = 10;
            this.ShowAmmo[11] = false;
            this.IsSpecial[11] = false;
        }

        /// <summary>
        /// Restores the match toggles, weapons and limits to their starting values. It does not
        /// touch Mode, MaxPlayers, Spawns, the per-mode table or the flags derived by
        /// ApplyModeRules.
        /// </summary>
        internal void ResetDefaults()
        {
            this.DamageMultiplier = 1f;
            this.AllowBuilding = true;
            this.AllowVehicles = true;
            this.AllowSprint = true;
            this.AllowCrouch = true;
            this.AllowWeaponSwap = true;
            this.AllowAim = true;
            this.IsOver = false;
            this.SpawnProtection = 5f;
            this.GravityScale = 1f;
            this.RoundCount = 0;
            this.Difficulty = 1;
            this.ShowHud = true;
            this.ShowMinimap = true;
            this.AutoBalance = false;
            this.PrimaryWeapon = SkinId.None;
            this.TimeLimitTicks = 0;
            this.ShowScoreboard = false;
            this.SecondaryWeapon = SkinId.None;
            this.ScoreLimit = 0;
            this.IsLocked = false;
            this.MeleeWeapon = SkinId.None;
            this.RespawnDelay = 0;
        }

        /// <summary>
        /// With the table written by ApplyModeRules, this returns true only for Mode values 1 to 4;
        /// a value outside 0 to 11 throws IndexOutOfRangeException.
        /// </summary>
        internal bool IsModeEnabled()
        {
            return this.EnabledByMode[(int) this.Mode];
        }
    }
}
