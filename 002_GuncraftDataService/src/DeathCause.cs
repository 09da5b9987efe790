/*
 * Why a player died, the byte after the player id in a Death message. Killed is 1: only then the
 * killer and weapon follow (GameHost2 writes them when the cause is 1).
 */
internal enum DeathCause : byte
{
    Died = 0,
    Killed = 1,
    Fell = 2,
    Lava = 3,
    Drowned = 4,
    Crushed = 5,
    Exploded = 6,
    Void = 7,
    Suicide = 8
}
