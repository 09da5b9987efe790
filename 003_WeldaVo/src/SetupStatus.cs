/*
 * Whether a map's trebuchets or spawns are placed as the game mode needs them.
 */
enum SetupStatus
{
    Ready,
    Misplaced,
    Missing
}
