// Copy A's TierKind (combat class of a loadout) is copy B's CombatClassId: one enum for both copies.
global using TierKind = WeldaVo.Guncraft.CombatClassId;
