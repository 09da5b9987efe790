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
}
