// Outcome of checking a saved loadout (GameSettingsLoader.ValidateLoadout).
internal enum LoadResult {
    Valid,
    Repaired,
    Invalid
}
