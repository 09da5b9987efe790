/// <summary>
/// Holds one progress float and fifteen int counters as plain fields. The constructor zeroes
/// progress, delayTicks and ten of the ints, and the other four start at zero as C# default field
/// values, so every field is zero after construction.
/// </summary>
internal sealed class CounterSet
{
    internal float progress;
    internal int frameIndex;
    internal int frameCount;
    internal int loopCount;
    internal int retryCount;
    internal int scoreValue;
    internal int levelIndex;
    internal int livesLeft;
    internal int comboCount;
    internal int timerTicks;
    internal int spawnCount;
    internal int delayTicks;
    internal int shotCount;
    internal int hitCount;
    internal int missCount;
    internal int bonusCount;

    internal CounterSet()
    {
        progress = 0f;
        delayTicks = 0;
        frameIndex = frameCount = loopCount = retryCount = scoreValue = levelIndex = livesLeft = comboCount = timerTicks = spawnCount = 0;
    }
}
