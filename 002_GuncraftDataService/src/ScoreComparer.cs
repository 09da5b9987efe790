/*
 * Sorts players with lives left ahead of those with none; within each group, players with more
 * kills come first.
 */
using System.Collections.Generic;

internal sealed class ScoreComparer : IComparer<PlayerCharacter> {
    public int Compare(PlayerCharacter first, PlayerCharacter second) {
        if (first.GetLives() == 0 && second.GetLives() == 0 || first.GetLives() > 0 && second.GetLives() > 0)
            return -first.GetKills().CompareTo(second.GetKills());
        if (first.GetLives() == 0)
            return 1;
        return -1;
    }
}
