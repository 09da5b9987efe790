using System.Collections.Generic;

internal sealed class ScoreComparer : IComparer<PlayerCharacter> {
    public int Compare(PlayerCharacter first, PlayerCharacter second) {
        if (first.eop() == 0 && second.eop() == 0 || first.eop() > 0 && second.eop() > 0)
            return -first.GetKills().CompareTo(second.GetKills());
        if (first.eop() == 0)
            return 1;
        return -1;
    }
}
