// Copy A's GameContext (consumable kind) is copy B's ConsumableId: one enum for both copies.
global using GameContext = WeldaVo.Guncraft.ConsumableId;
