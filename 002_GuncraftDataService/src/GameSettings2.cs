/*
 * Holds one match's rule set. ApplyModeRules derives the timer, hide and prep-time values from
 * Mode and rewrites twelve parallel per-slot arrays, while ResetDefaults restores the movement,
 * score, seed and progress fields. The constructor picks DeathMatch with 16 players and then runs
 * both, so a new instance is fully populated. IsEnabledForMode reads the slot whose index equals
 * the current Mode's integer value.
 */
using System.Collections.Generic;

internal sealed class GameSettings2
{
	internal bool RandomizedTeams; internal int MaxPlayers; internal bool IsTimed;
	internal bool IsHideMode; internal int PrepTimeMinutes; internal bool IsRanked;
	internal bool FriendlyFire; internal int StartingLives; internal bool IsPaused;
	internal uint Seed; internal bool HasSeed; internal uint ElapsedTicks;
	internal bool IsFinished; internal uint Score; internal GameMode Mode;

	/// <summary>
	/// These are parallel arrays, so index i of each one describes the same slot. They are sized
	/// from the static SlotCount when the instance is created, so changing SlotCount later leaves
	/// existing arrays at their old length.
	/// </summary>
	internal bool[] TeamModes = new bool[SlotCount];
	internal bool[] IsHidden = new bool[SlotCount];
	internal int[] ScoreLimits = new int[SlotCount];
	internal bool[] IsLimited = new bool[SlotCount];
	internal int[] RespawnDelays = new int[SlotCount];
	internal int[] TimeLimits = new int[SlotCount];
	internal bool[] IsLocked = new bool[SlotCount];
	internal bool DestructionEnabled = true;
	internal float GravityScale = 1f;
	internal bool AllowJump = true;
	internal bool AllowCrouch = true;
	internal bool AllowSprint = true;
	internal bool AllowShoot = true;
	internal bool AllowReload = true;
	internal bool AllowMelee = true;
	internal float InvincibilityTime = 5f;
	internal float SpeedScale = 1f;
	internal int BlockStrengthModifier = 1;
	internal bool ShowNames = true;
	internal bool ShowHealth = true;
	internal System.Collections.Generic.List<ClassLoadout> ClassOverrides = new System.Collections.Generic.List<ClassLoadout>();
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
		// Calling this after changing Mode also turns randomized teams off.
		RandomizedTeams = false;
		// Example: DeathMatch gives IsTimed true, IsHideMode false and PrepTimeMinutes 0.
		// Onslaught gives false, false and 1. HideAndACeek gives true, true and 1.
		IsTimed = Mode != GameMode.FreeBuild && Mode != GameMode.Onslaught && Mode != GameMode.Race;
		IsHideMode = Mode == GameMode.Race || Mode == GameMode.HideAndACeek;
		PrepTimeMinutes = Mode != GameMode.HideAndACeek && Mode != GameMode.Onslaught ? 0 : 1;
		DestructionEnabled = true;
		// Indexes 0 through 11 are written directly, so every array must hold at least 12 entries
		// or this throws IndexOutOfRangeException.
		TeamModes[0] = false;
		ScoreLimits[0] = 30;
		IsLimited[0] = false;
		RespawnDelays[0] = 5000;
		TimeLimits[0] = 15;
		IsHidden[0] = true;
		IsLocked[0] = false;
		TeamModes[1] = true;
		ScoreLimits[1] = 50;
		IsLimited[1] = false;
		RespawnDelays[1] = 5000;
		TimeLimits[1] = 20;
		IsHidden[1] = false;
		IsLocked[1] = false;
		TeamModes[2] = true;
		ScoreLimits[2] = 3;
		IsLimited[2] = true;
		RespawnDelays[2] = 10000;
		TimeLimits[2] = 25;
		IsHidden[2] = false;
		IsLocked[2] = false;
		TeamModes[3] = true;
		ScoreLimits[3] = 100;
		IsLimited[3] = true;
		RespawnDelays[3] = 5000;
		TimeLimits[3] = 25;
		IsHidden[3] = false;
		IsLocked[3] = false;
		TeamModes[4] = true;
		ScoreLimits[4] = 9999;
		IsLimited[4] = true;
		RespawnDelays[4] = 10000;
		TimeLimits[4] = 25;
		IsHidden[4] = false;
		IsLocked[4] = false;
		TeamModes[5] = false;
		ScoreLimits[5] = 9999;
		IsLimited[5] = true;
		RespawnDelays[5] = 10000;
		TimeLimits[5] = 10;
		IsHidden[5] = true;
		IsLocked[5] = false;
		TeamModes[6] = false;
		ScoreLimits[6] = 5;
		IsLimited[6] = true;
		RespawnDelays[6] = 1000;
		TimeLimits[6] = 1;
		IsHidden[6] = false;
		IsLocked[6] = true;
		TeamModes[7] = false;
		ScoreLimits[7] = 3;
		IsLimited[7] = true;
		RespawnDelays[7] = 0;
		TimeLimits[7] = 3;
		IsHidden[7] = false;
		IsLocked[7] = false;
		TeamModes[8] = false;
		ScoreLimits[8] = 100;
		IsLimited[8] = false;
		RespawnDelays[8] = 5000;
		TimeLimits[8] = 1;
		IsHidden[8] = false;
		IsLocked[8] = false;
		TeamModes[9] = false;
		ScoreLimits[9] = 1;
		IsLimited[9] = true;
		RespawnDelays[9] = 0;
		TimeLimits[9] = 10;
		IsHidden[9] = false;
		IsLocked[9] = false;
		TeamModes[10] = false;
		ScoreLimits[10] = int.MaxValue;
		IsLimited[10] = true;
		RespawnDelays[10] = 500;
		TimeLimits[10] = 10;
		IsHidden[10] = false;
		IsLocked[10] = false;
		TeamModes[11] = false;
		ScoreLimits[11] = int.MaxValue;
		IsLimited[11] = true;
		RespawnDelays[11] = int.MaxValue;
		TimeLimits[11] = 10;
		IsHidden[11] = false;
		IsLocked[11] = false;
	}

	/// <summary>
	/// Restores the per-player and progress fields to their starting values. Rank, SecondaryRank
	/// and Tier all return to AcquisitionMethod.Max, and Seed goes to 0 with HasSeed false.
	/// </summary>
	internal void ResetDefaults ()
	{
		GravityScale = 1f;
		AllowJump = AllowCrouch = AllowSprint = AllowShoot = AllowReload = AllowMelee = true;
		FriendlyFire = false;
		InvincibilityTime = 5f;
		SpeedScale = 1f;
		StartingLives = 0;
		BlockStrengthModifier = 1;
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
		return TeamModes[(int)Mode];
	}

	// Other names callers use for the fields above; each reads the field it names.
	internal int Duration { get { return PrepTimeMinutes; } set { PrepTimeMinutes = value; } }
	internal bool[] RankedModes { get { return IsHidden; } }
	internal bool[] TeamSpawnModes { get { return IsLimited; } }
	internal bool[] TeamLocked { get { return IsLimited; } }
	internal int[] RoundCounts { get { return RespawnDelays; } }
	internal bool MeleeOnly { get { return FriendlyFire; } set { FriendlyFire = value; } }
	internal float MoveSpeedScale { get { return SpeedScale; } set { SpeedScale = value; } }

	// Not in the settings message: set on the client alone.
	internal bool IsStarted;

	internal bool PowerUpsEnabled = true;
	internal bool ShowBlockSlots = true;
	internal bool ShowSlotOutlines = true;
	internal int BotCount;
	internal float AnimationSpeed = 1f;

	// Read by PlayerController only; nothing in the tree sets it.
	internal bool FallDeathEnabled;
}
