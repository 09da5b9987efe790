// Copy A's AttackMode (weapon style, a byte in custom gun files) is copy B's view.WeaponType: one enum for both copies.
global using AttackMode = WeldaVo.Guncraft.view.WeaponType;
