using System.Collections.Generic;

/// <summary>Race order: most laps first, then most checkpoints in the current lap, then the earlier time at the last one.</summary>
internal sealed class DefaultOrderComparer : IComparer<PlayerCharacter>
{
    public int Compare(PlayerCharacter first, PlayerCharacter second)
    {
        int result = -first.LapTimes.Count.CompareTo(second.LapTimes.Count);
        if (result != 0 || first.LapTimes.Count == 0)
            return result;
        List<float> a = first.LapTimes[first.LapTimes.Count - 1];
        List<float> b = second.LapTimes[second.LapTimes.Count - 1];
        result = -a.Count.CompareTo(b.Count);
        if (result != 0 || a.Count == 0)
            return result;
        return a[a.Count - 1].CompareTo(b[b.Count - 1]);
    }
}
