// Copy A's ItemCategory (weapon slot) is copy B's WeaponCategory: one enum for both copies.
global using ItemCategory = WeldaVo.Guncraft.WeaponCategory;
