// Copy A's ClassKind (construction class of a loadout) is copy B's ConstructionClassId: one enum for both copies.
global using ClassKind = WeldaVo.Guncraft.ConstructionClassId;
