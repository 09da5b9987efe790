/*
 * Whether a map's spawn points (WorldManager.SpawnState) or trebuchets (TrebuchetState) are set
 * as the game modes need them. The editor's map check names the same states Valid, Incomplete
 * and Invalid.
 */
internal enum SpawnStatus
{
    Ok,
    Missing,
    NotSeparated,
    Valid = Ok,
    Incomplete = Missing,
    Invalid = NotSeparated
}
