/*
 * Models a construction perk as three levels, each carrying block and prefab modifiers plus bit
 * flags for extra effects. ConstructionClassInfo combines the first CurrentLevel levels whenever
 * asked: costs add, speed and prefab cost factors multiply, the instant prefab cost takes the
 * largest value, and effects are found by a flag test. Name and description text come from the
 * GuncraftStrings resources and are reread through the Refresh methods.
 */
using System.Text;
using WeldaVo.Guncraft.GuncraftResources;

namespace WeldaVo.Guncraft.model.Perks
{
    class ConstructionClassLevel
    {
        /// <summary>
        /// Values are bit flags, so one level's AddedEffect can combine them, as 5 for generated
        /// plus doubled resources.
        /// </summary>
        internal enum AddedEffects
        {
            XYZ_None = 0,
            XYZ_GenerateResources = 1,
            XYZ_MaxPrefabTimer = 2,
            XYZ_DoubleResources = 4
        }

        internal int BlockCostModifier;
        internal float BlockPlaceSpeedModifier;
        internal float BlockDestroySpeedModifier;
        internal int InstantPrefabBuildCost;
        internal float PrefabCostModifier;

        internal int AddedEffect;

        internal string Description;
        readonly string _descId;

        internal ConstructionClassLevel(string descId, int blockCost, float blockPlaceSpeed, float blockDestroySpeed, int instantPrefabBuildCost, float prefabCost, int effect)
        {
            _descId = descId;
            RefreshDescription();

            BlockCostModifier = blockCost;
            BlockPlaceSpeedModifier = blockPlaceSpeed;
            BlockDestroySpeedModifier = blockDestroySpeed;
            InstantPrefabBuildCost = instantPrefabBuildCost;
            PrefabCostModifier = prefabCost;
            AddedEffect = effect;
        }

        /// <summary>
        /// Looks up the text for the current GuncraftStrings culture; calling it again after that
        /// culture changes updates Description.
        /// </summary>
        internal void RefreshDescription()
        {
            Description = GuncraftStrings.ResourceManager.GetString(_descId, GuncraftStrings.Culture);
        }
    }

    class ConstructionClassInfo
    {
        internal ConstructionClassId Id;

        internal string Name;
        readonly string _nameId;

        internal ConstructionClassLevel[] Levels;
        /// <summary>
        /// Number of levels counted from the start of Levels; every aggregate below reads indices 0
        /// to CurrentLevel - 1, so it must stay between 0 and Levels.Length or they throw. At 0
        /// they return 0, 1.0, 1.0, 1.0, 0 and false.
        /// </summary>
        internal int CurrentLevel;

        internal int BlockCostModifier
        {
            get
            {
                int sum = 0;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    sum += Levels[i].BlockCostModifier;
                }
                return sum;
            }
        }


        internal float BlockPlaceSpeedModifier
        {
            get
            {
                // Factors compound: level factors 0.9 and 0.8 at CurrentLevel 2 give 0.9 * 0.8 =
                // 0.72.
                float multiplier = 1.0f;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    multiplier *= Levels[i].BlockPlaceSpeedModifier;
                }
                return multiplier;
            }
        }

        internal float BlockDestroySpeedModifier
        {
            get
            {
                float multiplier = 1.0f;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    multiplier *= Levels[i].BlockDestroySpeedModifier;
                }
                return multiplier;
            }
        }

        internal float PrefabCostModifier
        {
            get
            {
                float multiplier = 1.0f;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    multiplier *= Levels[i].PrefabCostModifier;
                }
                return multiplier;
            }
        }

        internal int InstantPrefabBuildCost
        {
            get
            {
                // Keeps the highest cost among active levels rather than a sum, so costs 0, 50 and
                // 30 give 50.
                int maxCost = 0;
                for (int i = 0; i < CurrentLevel; i++)
                {
                    if (Levels[i].InstantPrefabBuildCost > maxCost)
                        maxCost = Levels[i].InstantPrefabBuildCost;
                }
                return maxCost;
            }
        }

        internal ConstructionClassInfo(ConstructionClassId id, string nameId, ConstructionClassLevel levelOne, ConstructionClassLevel levelTwo, ConstructionClassLevel levelThree)
        {
            Id = id;
            _nameId = nameId;
            RefreshName();

            Levels = new ConstructionClassLevel[] { levelOne, levelTwo, levelThree };
            // All three levels start active.
            CurrentLevel = 3;
        }

        internal void RefreshName()
        {
            Name = GuncraftStrings.ResourceManager.GetString(_nameId, GuncraftStrings.Culture);
        }

        internal bool HasEffect(ConstructionClassLevel.AddedEffects effect)
        {
            for (int i = 0; i < CurrentLevel; i++)
            {
                // Passing XYZ_None always returns false, since masking with 0 leaves no bit set.
                if ((Levels[i].AddedEffect & (int) effect) != 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The index is zero-based into Levels and ignores CurrentLevel.
        /// </summary>
        internal string LevelDescription(int i) { return Levels[i].Description; }
    }

}
