// Copy A's ItemTier (consumable slot) is copy B's ConsumableCategory: one enum for both copies.
global using ItemTier = WeldaVo.Guncraft.ConsumableCategory;
