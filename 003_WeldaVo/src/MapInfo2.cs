// Copy A's MapInfo2 (map catalogue entry, AppState.TempArchives) is copy B's model.Map: one class for both copies.
global using MapInfo2 = WeldaVo.Guncraft.model.Map;
