/*
 * Bundles a combat class's three levels and derives the active bonuses from the levels up to
 * CurrentLevel. Multipliers are multiplied across the active levels, health bonuses are summed,
 * and effects are found by testing each active level's bitmask. The name is a localized copy that
 * must be refreshed after a culture change.
 */
using System;
using WeldaVo.Guncraft.GuncraftResources;

namespace WeldaVo.Guncraft.model.Perks
{
    internal class CombatClassInfo
    {
        internal CombatClassId Id;
        internal string Name;
        private readonly string _nameId;
        internal CombatClassLevel[] Levels;
        private int _currentLevel;

        internal int CurrentLevel
        {
            get { return _currentLevel; }
            // Clamps the value into 1..3, so 0 becomes 1 and 5 becomes 3; this keeps the level
            // loops below inside the three-element Levels array.
            set { _currentLevel = Math.Max(1, Math.Min(value, 3)); }
        }

        internal CombatClassInfo(CombatClassId id, string nameId, CombatClassLevel levelOne, CombatClassLevel levelTwo,
            CombatClassLevel levelThree)
        {
            Id = id;
            _nameId = nameId;
            RefreshName();
            Levels = new[] { levelOne, levelTwo, levelThree };
            // A new class starts with all three levels active.
            CurrentLevel = 3;
        }

        internal void RefreshName()
        {
            Name = GuncraftStrings.ResourceManager.GetString(_nameId, GuncraftStrings.Culture);
        }

        internal float BulletBlockDamageMultiplier
        {
            get
            {
                float mult = 1f;
                // Levels stack multiplicatively. With level multipliers 1.1 and 1.2 and
                // CurrentLevel 2, the result is 1.1 * 1.2 = 1.32, and level three's value is
                // ignored until that level is reached.
                for (int i = 0; i < CurrentLevel; i++)
                {
                    mult *= Levels[i].BulletBlockDamageMultiplier;
                }
                return mult;
            }
        }

        internal float ExplosiveBlockDamageMultiplier
        {
            get
            {
                float mult = 1f;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    mult *= Levels[i].ExplosiveBlockDamageMultiplier;
                }
                return mult;
            }
        }

        internal int HealthModifier
        {
            get
            {
                // Health bonuses are added up from 0 rather than multiplied: level values 10, 15
                // and 20 give 45 at level three.
                int hmod = 0;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    hmod += Levels[i].HealthModifier;
                }
                return hmod;
            }
        }

        internal float SprintModifier
        {
            get
            {
                float smod = 1f;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    smod *= Levels[i].SprintModifier;
                }
                return smod;
            }
        }

        internal float BuildModeSpeedModifier
        {
            get
            {
                float bmod = 1f;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    bmod *= Levels[i].BuildModeSpeedModifier;
                }
                return bmod;
            }
        }

        internal bool HasEffect(CombatClassLevel.AddedEffects effect)
        {
            // An effect counts as granted if any active level has its bit set, so effects from
            // lower levels are kept at higher ones.
            for (int i = 0; i < CurrentLevel; i++)
            {
                if ((Levels[i].AddedEffect & (int)effect) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a zero-based index into Levels, unlike the one-based CurrentLevel; values outside
        /// 0..2 throw IndexOutOfRangeException.
        /// </summary>
        internal string LevelDescription(int i)
        {
            return Levels[i].Description;
        }
    }
}
