/*
 * Sorts a player list in place with a comparer chosen by game mode, and leaves the order untouched
 * for modes without a ranking.
 */
using System.Collections.Generic;

internal sealed partial class HudRenderer
{
    /// <summary>
    /// Sorting changes the caller's list directly, and modes that share a case share one comparer.
    /// </summary>
    internal static void SortPlayers(GameMode mode, List<PlayerCharacter> players)
    {
        GameMode currentMode = mode;
        switch (currentMode)
        {
            case GameMode.DeathMatch:
            case GameMode.TeamDeathMatch:
            case GameMode.CaptureTheFlag:
            case GameMode.SiegeMode:
                players.Sort(combatComparer);
                return;
            case GameMode.LavaSurvival:
            case GameMode.HideAndACeek:
                players.Sort(hideComparer);
                return;
            case GameMode.Onslaught:
            case GameMode.Spleef:
            case GameMode.MeteorSurvival:
                players.Sort(soundBank);
                return;
            case GameMode.Race:
                players.Sort(defaultComparer);
                return;
            case GameMode.CaptureAndHold:
            case GameMode.FreeBuild:
            // CaptureAndHold, FreeBuild and any unlisted mode return without sorting, so the list
            // keeps the order it came in.
            default:
                return;
        }
    }
}
