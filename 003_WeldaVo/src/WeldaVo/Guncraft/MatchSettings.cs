/*
 * Bundles a fixed set of match limits and scales that cannot change after construction.
 */
namespace WeldaVo.Guncraft
{
    internal sealed class MatchSettings
    {
        internal readonly bool AllowRespawn;
        internal readonly int MaxKills;
        internal readonly int TimeLimit;
        internal readonly int ScoreLimit;
        internal readonly int MaxPlayers;
        internal readonly int StartingHealth;
        internal readonly int StartingAmmo;
        internal readonly float DamageScale;
        internal readonly float SpeedScale;
        /// <summary>
        /// The constructor takes startingAmmo before startingHealth, the reverse of the field
        /// order. Both are int, so swapped arguments compile without any error.
        /// </summary>
        internal MatchSettings(bool allowRespawn, int maxKills, int timeLimit, int scoreLimit, int maxPlayers, int startingAmmo, int startingHealth, float damageScale, float speedScale)
        {
            this.AllowRespawn = allowRespawn;
            this.MaxKills = maxKills;
            this.TimeLimit = timeLimit;
            this.ScoreLimit = scoreLimit;
            this.MaxPlayers = maxPlayers;
            this.StartingHealth = startingHealth;
            this.StartingAmmo = startingAmmo;
            this.DamageScale = damageScale;
            this.SpeedScale = speedScale;
        }
    }
}
