/*
 * Carries the settings of one custom-built gun as plain fields with no behaviour; fields without a
 * default start at zero or false.
 */
using WeldaVo.Guncraft.view;

namespace WeldaVo.Guncraft.model {
	internal class CustomGunPointSpread {
		internal string IronsightsFile = "";
		internal CustomGunArchetype Archetype = CustomGunArchetype.XYZ_None;
		internal int PlayerDamage;
		internal int BlockDamage;
		internal int VehicleDamage;
		internal int FiringSpeed;
		internal bool RedDot;
		internal bool Scope;
		internal int Zoom;
		internal int HipFireSpread;
		internal int ScopeSpread;
		internal int BulletsPerShot;
		internal bool Automatic;
		internal int ClipSize;
		internal int NumberOfClips;
		internal bool Explosive;
		internal int Radius;
		internal int Speed;
		internal bool AffectedByGravity;
		internal int WeaponSoundSetIndex;
		/// <summary>
		/// Defaults to half scale, unlike the zero-initialised numeric fields.
		/// </summary>
		internal float GunScale = 0.5f;
		internal WeaponType WeaponStyle;
	}
}
