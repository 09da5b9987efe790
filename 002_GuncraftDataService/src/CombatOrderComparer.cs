using System.Collections.Generic;

/// <summary>Scoreboard order in the combat modes: most kills first.</summary>
internal sealed class CombatOrderComparer : IComparer<PlayerCharacter>
{
    public int Compare(PlayerCharacter first, PlayerCharacter second)
    {
        return -first.GetKills().CompareTo(second.GetKills());
    }
}
