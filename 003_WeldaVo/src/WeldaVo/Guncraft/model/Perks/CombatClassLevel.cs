/*
 * Describes one level of a combat class: the block-damage, health, sprint and build-speed bonuses
 * it grants, a bitmask of special effects, and a description text fetched by key from the
 * localized resources.
 */
using WeldaVo.Guncraft.GuncraftResources;

namespace WeldaVo.Guncraft.model.Perks
{
    internal class CombatClassLevel
    {
        internal float BulletBlockDamageMultiplier;
        internal float ExplosiveBlockDamageMultiplier;
        internal int HealthModifier;
        internal float SprintModifier;
        internal float BuildModeSpeedModifier;
        /// <summary>
        /// Bitmask of AddedEffects values. Each flag is a distinct power of two, so one level can
        /// grant several at once; for example, 32 | 512 = 544 gives no fall damage and high jump.
        /// </summary>
        internal int AddedEffect;
        private readonly string _descId;
        internal string Description;

        internal CombatClassLevel(string descId, float bulletBlockDamage, float explosiveBlockDamage, int healthMod,
            float sprintMod, float buildModeSpeedMod, int effect)
        {
            _descId = descId;
            // Description is a stored copy fetched with the current GuncraftStrings.Culture, so
            // RefreshDescription must be called again after the culture changes. If the key is
            // missing, Description becomes null.
            RefreshDescription();
            BulletBlockDamageMultiplier = bulletBlockDamage;
            ExplosiveBlockDamageMultiplier = explosiveBlockDamage;
            HealthModifier = healthMod;
            SprintModifier = sprintMod;
            BuildModeSpeedModifier = buildModeSpeedMod;
            AddedEffect = effect;
        }

        internal void RefreshDescription()
        {
            Description = GuncraftStrings.ResourceManager.GetString(_descId, GuncraftStrings.Culture);
        }

        internal enum AddedEffects
        {
            XYZ_None              =    0,
            XYZ_InfiniteAmmoPrimary   =    1,
            XYZ_InfiniteAmmoSecondary =    2,
            XYZ_InfiniteGrenades =    4,
            XYZ_InfiniteBullets     = 8,
            XYZ_InfiniteBlockBusterAndC4 = 16,
            XYZ_NoFallDamage = 32,
            XYZ_BlocksGenerateResources = 64,
            XYZ_GliderParachute = 128,
            XYZ_MeleeInstantKill = 256,
            XYZ_HighJump = 512

        }
    }
}
