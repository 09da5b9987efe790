// The client's state of an Onslaught match (GameSession2.Onslaught): current wave, enemy tier, difficulty,
// round and the damage multiplier the enemies are spawned with.
internal sealed class ItemStyle
{
    internal bool IsWaveActive;
    internal float WaveTimer;
    internal int WaveIndex;
    internal int EnemyTier;
    internal int Difficulty;
    internal int Round;
    internal float DamageMultiplier = 1f;
    internal string WaveText = string.Empty;

    public ItemStyle()
    {
    }
}
