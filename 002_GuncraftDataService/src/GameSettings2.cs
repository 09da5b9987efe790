/*
 * Holds one match's rule set. ApplyModeRules derives the respawn, hide and objective flags from
 * Mode and rewrites twelve parallel per-slot arrays, while ResetDefaults restores the movement,
 * score, seed and progress fields. The constructor picks DeathMatch with 16 players and then runs
 * both, so a new instance is fully populated. IsEnabledForMode reads the slot whose index equals
 * the current Mode's integer value.
 */
using System.Collections.Generic;

internal sealed class GameSettings2
{
	internal bool IsDirty; internal int MaxPlayers; internal bool RespawnEnabled;
	internal bool IsHideMode; internal int ObjectiveMode; internal bool ShowScores;
	internal bool FriendlyFire; internal int ScoreLimit; internal bool IsPaused;
	internal uint Seed; internal bool HasSeed; internal uint ElapsedTicks;
	internal bool IsFinished; internal uint Score; internal GameMode Mode;

	/// <summary>
	/// These are parallel arrays, so index i of each one describes the same slot. They are sized
	/// from the static SlotCount when the instance is created, so changing SlotCount later leaves
	/// existing arrays at their old length.
	/// </summary>
	internal bool[] WaveEnabled = new bool[SlotCount];
	internal bool[] IsHidden = new bool[SlotCount];
	internal int[] MaxCount = new int[SlotCount];
	internal bool[] IsLimited = new bool[SlotCount];
	internal int[] TimeLimitMs = new int[SlotCount];
	internal int[] Weight = new int[SlotCount];
	internal bool[] IsLocked = new bool[SlotCount];
	internal bool ShowHud = true;
	internal float Volume = 1f;
	internal bool AllowJump = true;
	internal bool AllowCrouch = true;
	internal bool AllowSprint = true;
	internal bool AllowShoot = true;
	internal bool AllowReload = true;
	internal bool AllowMelee = true;
	internal float MaxSpeed = 5f;
	internal float SpeedScale = 1f;
	internal int Laps = 1;
	internal bool ShowNames = true;
	internal bool ShowHealth = true;
	internal System.Collections.Generic.List<ClassLoadout> Items = new System.Collections.Generic.List<ClassLoadout>();
	internal AcquisitionMethod Rank = AcquisitionMethod.Max;
	internal AcquisitionMethod SecondaryRank = AcquisitionMethod.Max;
	internal AcquisitionMethod Tier = AcquisitionMethod.Max;

	internal GameSettings2 ( )
	{
		Mode = GameMode.DeathMatch;
		MaxPlayers = 16;
		// Mode must be assigned before ApplyModeRules, which reads it. ResetDefaults leaves Mode,
		// MaxPlayers and the slot arrays alone, so the two calls do not overlap.
		ApplyModeRules();
		ResetDefaults();
	}

	/// <summary>
	/// Static fields are initialized before any instance exists, so the array initializers above
	/// see 12 even though this line comes after them.
	/// </summary>
	internal static int SlotCount = 12;

	internal void ApplyModeRules ()
	{
		// Calling this after changing Mode also discards any pending dirty mark.
		IsDirty = false;
		// Example: DeathMatch gives RespawnEnabled true, IsHideMode false and ObjectiveMode 0.
		// Onslaught gives false, false and 1. HideAndACeek gives true, true and 1.
		RespawnEnabled = Mode != GameMode.FreeBuild && Mode != GameMode.Onslaught && Mode != GameMode.Race;
		IsHideMode = Mode == GameMode.Race || Mode == GameMode.HideAndACeek;
		ObjectiveMode = Mode != GameMode.HideAndACeek && Mode != GameMode.Onslaught ? 0 : 1;
		ShowHud = true;
		// Indexes 0 through 11 are written directly, so every array must hold at least 12 entries
		// or this throws IndexOutOfRangeException.
		WaveEnabled[0] = false;
		MaxCount[0] = 30;
		IsLimited[0] = false;
		TimeLimitMs[0] = 5000;
		Weight[0] = 15;
		IsHidden[0] = true;
		IsLocked[0] = false;
		WaveEnabled[1] = true;
		MaxCount[1] = 50;
		IsLimited[1] = false;
		TimeLimitMs[1] = 5000;
		Weight[1] = 20;
		IsHidden[1] = false;
		IsLocked[1] = false;
		WaveEnabled[2] = true;
		MaxCount[2] = 3;
		IsLimited[2] = true;
		TimeLimitMs[2] = 10000;
		Weight[2] = 25;
		IsHidden[2] = false;
		IsLocked[2] = false;
		WaveEnabled[3] = true;
		MaxCount[3] = 100;
		IsLimited[3] = true;
		TimeLimitMs[3] = 5000;
		Weight[3] = 25;
		IsHidden[3] = false;
		IsLocked[3] = false;
		WaveEnabled[4] = true;
		MaxCount[4] = 9999;
		IsLimited[4] = true;
		TimeLimitMs[4] = 10000;
		Weight[4] = 25;
		IsHidden[4] = false;
		IsLocked[4] = false;
		WaveEnabled[5] = false;
		MaxCount[5] = 9999;
		IsLimited[5] = true;
		TimeLimitMs[5] = 10000;
		Weight[5] = 10;
		IsHidden[5] = true;
		IsLocked[5] = false;
		WaveEnabled[6] = false;
		MaxCount[6] = 5;
		IsLimited[6] = true;
		TimeLimitMs[6] = 1000;
		Weight[6] = 1;
		IsHidden[6] = false;
		IsLocked[6] = true;
		WaveEnabled[7] = false;
		MaxCount[7] = 3;
		IsLimited[7] = true;
		TimeLimitMs[7] = 0;
		Weight[7] = 3;
		IsHidden[7] = false;
		IsLocked[7] = false;
		WaveEnabled[8] = false;
		MaxCount[8] = 100;
		IsLimited[8] = false;
		TimeLimitMs[8] = 5000;
		Weight[8] = 1;
		IsHidden[8] = false;
		IsLocked[8] = false;
		WaveEnabled[9] = false;
		MaxCount[9] = 1;
		IsLimited[9] = true;
		TimeLimitMs[9] = 0;
		Weight[9] = 10;
		IsHidden[9] = false;
		IsLocked[9] = false;
		WaveEnabled[10] = false;
		MaxCount[10] = int.MaxValue;
		IsLimited[10] = true;
		TimeLimitMs[10] = 500;
		Weight[10] = 10;
		IsHidden[10] = false;
		IsLocked[10] = false;
		WaveEnabled[11] = false;
		MaxCount[11] = int.MaxValue;
		IsLimited[11] = true;
		TimeLimitMs[11] = int.MaxValue;
		Weight[11] = 10;
		IsHidden[11] = false;
		IsLocked[11] = false;
	}

	/// <summary>
	/// Restores the per-player and progress fields to their starting values. Rank, SecondaryRank
	/// and Tier all return to AcquisitionMethod.Max, and Seed goes to 0 with HasSeed false.
	/// </summary>
	internal void ResetDefaults ()
	{
		Volume = 1f;
		AllowJump = AllowCrouch = AllowSprint = AllowShoot = AllowReload = AllowMelee = true;
		FriendlyFire = false;
		MaxSpeed = 5f;
		SpeedScale = 1f;
		ScoreLimit = 0;
		Laps = 1;
		ShowNames = ShowHealth = true;
		IsPaused = false;
		Rank = AcquisitionMethod.Max;
		Seed = 0;
		HasSeed = false;
		SecondaryRank = AcquisitionMethod.Max;
		ElapsedTicks = 0;
		IsFinished = false;
		Tier = AcquisitionMethod.Max;
		Score = 0;
	}

	internal bool IsEnabledForMode ()
	{
		// The cast ties Mode's enum value to a slot index, so a mode whose value is 12 or more
		// throws IndexOutOfRangeException.
		return WaveEnabled[(int)Mode];
	}

	// The settings message (GameSettings) carries these fields in this order; callers name each
	// slot differently (obfuscated h.. names, and other names), so each name below reads the
	// field that takes the same place in the message, as in the server's GameSettings2.
	internal GameMode hnk { get { return Mode; } set { Mode = value; } }
	internal GameMode currentGameMode { get { return Mode; } set { Mode = value; } }
	internal GameMode CurrentGameMode { get { return Mode; } set { Mode = value; } }
	internal GameMode CurrentMode { get { return Mode; } set { Mode = value; } }
	internal int hmg { get { return MaxPlayers; } set { MaxPlayers = value; } }
	internal int maxTileSetY { get { return MaxPlayers; } set { MaxPlayers = value; } }
	internal bool hmh { get { return RespawnEnabled; } set { RespawnEnabled = value; } }
	internal bool defaultTileSetY { get { return RespawnEnabled; } set { RespawnEnabled = value; } }
	internal bool TimeLimitEnabled { get { return RespawnEnabled; } set { RespawnEnabled = value; } }
	internal bool IsTimed { get { return RespawnEnabled; } set { RespawnEnabled = value; } }
	internal bool AllowSpectating { get { return RespawnEnabled; } set { RespawnEnabled = value; } }
	internal int[] hmd { get { return Weight; } }
	internal int[] WaterCounts { get { return Weight; } }
	internal int[] TimeLimits { get { return Weight; } }
	internal int[] Limits { get { return Weight; } }
	internal int[] hma { get { return MaxCount; } }
	internal int[] TotalBlueBlockBuffS { get { return MaxCount; } }
	internal int[] ScoreLimits { get { return MaxCount; } }
	internal int[] Quotas { get { return MaxCount; } }
	internal int hmk { get { return ObjectiveMode; } set { ObjectiveMode = value; } }
	internal int fog { get { return ObjectiveMode; } set { ObjectiveMode = value; } }
	internal int PrepTimeMinutes { get { return ObjectiveMode; } set { ObjectiveMode = value; } }
	internal int RoundMinutes { get { return ObjectiveMode; } set { ObjectiveMode = value; } }
	internal int BuildMinutes { get { return ObjectiveMode; } set { ObjectiveMode = value; } }
	internal int Duration { get { return ObjectiveMode; } set { ObjectiveMode = value; } }
	internal bool[] hlz { get { return IsHidden; } }
	internal bool[] TotalRedBlockBuffS { get { return IsHidden; } }
	internal bool[] RankedModes { get { return IsHidden; } }
	internal bool[] EnabledModes { get { return IsLocked; } }
	internal bool hmf { get { return IsDirty; } set { IsDirty = value; } }
	internal bool daytimeLength { get { return IsDirty; } set { IsDirty = value; } }
	internal bool[] hly { get { return WaveEnabled; } }
	internal bool[] TotalGreenBlockBuffS { get { return WaveEnabled; } }
	internal bool[] TeamModes { get { return WaveEnabled; } }
	internal bool[] hmb { get { return IsLimited; } }
	internal bool[] BlueSecondaryCounts { get { return IsLimited; } }
	internal bool[] TeamSpawnModes { get { return IsLimited; } }
	internal bool[] TeamLocked { get { return IsLimited; } }
	internal int[] hmc { get { return TimeLimitMs; } }
	internal int[] RedSecondaryCounts { get { return TimeLimitMs; } }
	internal int[] Options { get { return TimeLimitMs; } }
	internal int[] RoundCounts { get { return TimeLimitMs; } }
	internal int[] RespawnDelays { get { return TimeLimitMs; } }
	internal bool hmi { get { return IsHideMode; } set { IsHideMode = value; } }
	internal bool numGreenInitialBlocks { get { return IsHideMode; } set { IsHideMode = value; } }
	internal bool hmj { get { return ShowHud; } set { ShowHud = value; } }
	internal bool numBlueInitialBlocks { get { return ShowHud; } set { ShowHud = value; } }
	internal bool hml { get { return ShowScores; } set { ShowScores = value; } }
	internal bool canRespawn { get { return ShowScores; } set { ShowScores = value; } }
	internal bool IsRanked { get { return ShowScores; } set { ShowScores = value; } }
	internal bool hmr { get { return AllowReload; } set { AllowReload = value; } }
	internal bool eNoStomp { get { return AllowReload; } set { AllowReload = value; } }
	internal bool hmo { get { return AllowCrouch; } set { AllowCrouch = value; } }
	internal bool rMACases { get { return AllowCrouch; } set { AllowCrouch = value; } }
	internal bool hmq { get { return AllowShoot; } set { AllowShoot = value; } }
	internal bool startDaylight { get { return AllowShoot; } set { AllowShoot = value; } }
	internal bool hms { get { return AllowMelee; } set { AllowMelee = value; } }
	internal bool aTF { get { return AllowMelee; } set { AllowMelee = value; } }
	internal bool hmn { get { return AllowJump; } set { AllowJump = value; } }
	internal bool damageFactor { get { return AllowJump; } set { AllowJump = value; } }
	internal bool hmy { get { return ShowNames; } set { ShowNames = value; } }
	internal bool startDaylightTime { get { return ShowNames; } set { ShowNames = value; } }
	internal bool hmp { get { return AllowSprint; } set { AllowSprint = value; } }
	internal bool moonSizeMultiplier { get { return AllowSprint; } set { AllowSprint = value; } }
	internal int hmx { get { return Laps; } set { Laps = value; } }
	internal int spectatorModeAllowed { get { return Laps; } set { Laps = value; } }
	internal int LapCount { get { return Laps; } set { Laps = value; } }
	internal float hmm { get { return Volume; } set { Volume = value; } }
	internal float buildingAllowed { get { return Volume; } set { Volume = value; } }
	internal float GravityScale { get { return Volume; } set { Volume = value; } }
	internal float ElapsedSeconds { get { return Volume; } set { Volume = value; } }
	internal float hmu { get { return MaxSpeed; } set { MaxSpeed = value; } }
	internal float canZoom { get { return MaxSpeed; } set { MaxSpeed = value; } }
	internal bool hmt { get { return FriendlyFire; } set { FriendlyFire = value; } }
	internal bool hasStamina { get { return FriendlyFire; } set { FriendlyFire = value; } }
	internal bool MeleeOnly { get { return FriendlyFire; } set { FriendlyFire = value; } }
	internal int hmw { get { return ScoreLimit; } set { ScoreLimit = value; } }
	internal int defaultSpawnPoint { get { return ScoreLimit; } set { ScoreLimit = value; } }
	internal int StartingLives { get { return ScoreLimit; } set { ScoreLimit = value; } }
	internal int LivesLimit { get { return ScoreLimit; } set { ScoreLimit = value; } }
	internal float hmv { get { return SpeedScale; } set { SpeedScale = value; } }
	internal float spawnTimer { get { return SpeedScale; } set { SpeedScale = value; } }
	internal float MoveSpeedScale { get { return SpeedScale; } set { SpeedScale = value; } }
	internal bool hmz { get { return ShowHealth; } set { ShowHealth = value; } }
	internal bool hasDefaultKit { get { return ShowHealth; } set { ShowHealth = value; } }
	internal bool ShowRadar { get { return ShowHealth; } set { ShowHealth = value; } }
	internal bool hnb { get { return IsPaused; } set { IsPaused = value; } }
	internal bool userDefinedName { get { return IsPaused; } set { IsPaused = value; } }
	internal bool NeutralMirroredSkins { get { return IsPaused; } set { IsPaused = value; } }
	internal AcquisitionMethod hnc { get { return Rank; } set { Rank = value; } }
	internal AcquisitionMethod userDefinedRedUnit { get { return Rank; } set { Rank = value; } }
	internal AcquisitionMethod LocalPlayerSkinNeutral { get { return Rank; } set { Rank = value; } }
	internal uint hnd { get { return Seed; } set { Seed = value; } }
	internal uint userDefinedRedName { get { return Seed; } set { Seed = value; } }
	internal uint NeutralMirroredSkinId { get { return Seed; } set { Seed = value; } }
	internal bool hne { get { return HasSeed; } set { HasSeed = value; } }
	internal bool userDefinedBlue { get { return HasSeed; } set { HasSeed = value; } }
	internal bool RedTeamMirroredSkins { get { return HasSeed; } set { HasSeed = value; } }
	internal AcquisitionMethod hnf { get { return SecondaryRank; } set { SecondaryRank = value; } }
	internal AcquisitionMethod userDefinedBlueUnit { get { return SecondaryRank; } set { SecondaryRank = value; } }
	internal AcquisitionMethod LocalPlayerSkinRedTeam { get { return SecondaryRank; } set { SecondaryRank = value; } }
	internal uint hng { get { return ElapsedTicks; } set { ElapsedTicks = value; } }
	internal uint userDefinedBlueName { get { return ElapsedTicks; } set { ElapsedTicks = value; } }
	internal uint RedTeamMirroredSkinId { get { return ElapsedTicks; } set { ElapsedTicks = value; } }
	internal bool hnh { get { return IsFinished; } set { IsFinished = value; } }
	internal bool userDefinedMap { get { return IsFinished; } set { IsFinished = value; } }
	internal bool BlueTeamMirroredSkins { get { return IsFinished; } set { IsFinished = value; } }
	internal AcquisitionMethod hni { get { return Tier; } set { Tier = value; } }
	internal AcquisitionMethod predefinedMap { get { return Tier; } set { Tier = value; } }
	internal AcquisitionMethod LocalPlayerSkinBlueTeam { get { return Tier; } set { Tier = value; } }
	internal uint hnj { get { return Score; } set { Score = value; } }
	internal uint mapId { get { return Score; } set { Score = value; } }
	internal uint BlueTeamMirroredSkinId { get { return Score; } set { Score = value; } }
	internal List<ClassLoadout> hna { get { return Items; } set { Items = value; } }
	internal List<ClassLoadout> classOverrides { get { return Items; } set { Items = value; } }
	internal List<ClassLoadout> ClassOverrides { get { return Items; } set { Items = value; } }

	// Not in the settings message: set on the client alone.
	internal bool IsStarted;
	internal bool IsRunning { get { return IsStarted; } set { IsStarted = value; } }
	internal bool IsRaceStarted { get { return IsStarted; } set { IsStarted = value; } }
	internal bool IsRoundActive;

	internal bool PowerUpsEnabled = true;
	internal bool DestructionEnabled = true;
	internal bool ShowBlockSlots = true;
	internal bool ShowSlotOutlines = true;
	internal int BotCount;
	internal float AnimationSpeed = 1f;

	internal void hnl ()
	{
		ApplyModeRules();
	}

	internal bool hnn ()
	{
		return IsEnabledForMode();
	}

	internal bool IsTeamMode ()
	{
		return IsEnabledForMode();
	}

	internal bool IsTeamGame ()
	{
		return IsEnabledForMode();
	}

	internal bool IsTeamBased ()
	{
		return IsEnabledForMode();
	}
	// Read by PlayerController only; nothing in the tree sets it.
	internal bool FallDeathEnabled;
}
