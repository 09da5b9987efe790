/*
 * Copy B's name for the state both copies of the server share. AppState holds that state and its
 * logic; each member here reads or calls its AppState counterpart, so the two names reach one
 * store. Weapon and item kinds are the same bytes in both copies and are cast across. Only
 * CurrentMapHash and TrebuchetSections have no counterpart in AppState and are held here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.model.Items;

namespace WeldaVo.Guncraft
{
    internal static class GunCraftShared
    {
        internal static uint CurrentMapHash;
        /// <summary>
        /// One entry per build stage of the Siege trebuchet; the client names the four stage files
        /// with hidden strings, and only the count is read here.
        /// </summary>
        internal static readonly string[] TrebuchetSections = new string[4];

        internal static GameLogger Logger { get { return AppState.StorageFile; } }
        internal static Random Rng { get { return AppState.RandomSource; } }
        internal static ObservableCollection<string> Admins { get { return AppState.ApprovedNames; } }
        internal static ObservableCollection<string> BannedUsers { get { return AppState.FlaggedNames; } }
        internal static string ShortVersion { get { return AppState.GetMajorMinorVersion(); } }
        internal static string BackEndServer { get { return AppState.GetInstallPath(); } }
        internal static string BackEndEndPoint { get { return AppState.GetServiceEndpoint(); } }
        internal static string AuthToken { get { return AppState.LogUser; } }
        internal static string ShippedContentDir { get { return AppState.GetActiveFolder(); } }
        internal static bool ServerContentNeedsToBeRefreshed { get { return AppState.ChangesDetected; } set { AppState.ChangesDetected = value; } }
        internal static Dictionary<int, List<float>> FFARankWinLossPercentages { get { return AppState.WeightCurves; } }
        internal static PersistentCache<MapInfo2> Maps { get { return AppState.TempArchives; } }
        internal static PersistentCache<MapFile> CustomGuns { get { return AppState.ModArchives; } }
        internal static Dictionary<WeaponKind, MapInfo> Weapons { get { return AppState.EntityDefinitions; } }
        internal static Dictionary<int, WeaponDefinition> CombatClasses { get { return AppState.TierDefinitions; } }
        internal static Dictionary<int, WeaponProfile> ConstructionClasses { get { return AppState.ClassDefinitions; } }

        internal static void RefreshContent() { AppState.CleanTempArchives(); }
        internal static void LoadCustomGuns() { AppState.CleanModArchives(); }
        internal static void LogThis(string category, string message) { AppState.LogInBackground(category, message); }
        internal static byte ConvertAngleToByte(float angle) { return AppState.EncodeAngle(angle); }
        internal static float ConvertByteToAngle(byte angle) { return AppState.DecodeAngle(angle); }
        internal static bool IsAIWeapon(WeaponId id) { return AppState.IsEnemyKind((WeaponKind)id); }
        internal static bool IsPlayerWeapon(WeaponId id) { return AppState.IsHazardKind((WeaponKind)id); }
        internal static bool IsMeleeWeapon(WeaponId id) { return AppState.IsToolKind((WeaponKind)id); }
        internal static int ItemMaxPassengers(ItemType type) { return AppState.GetRewardGroup((EffectSource)type); }
        internal static float GetLavaLocation(float matchFraction) { return AppState.ComputeCurveValue(matchFraction); }
        internal static Vector3 GetFireDirection(int shot, int shotCount, Vector3 direction) { return AppState.GetRingPosition(shot, shotCount, direction); }

        internal static Dictionary<byte, Tuple<int, int>> CalcTeamRankWinLoss(List<RankPlayerStruct> players)
        {
            return AppState.ComputeAdjustedScores(players.ConvertAll(p => p.ToEntry()));
        }

        internal static List<int> CalcFFARankWinLoss(List<Tuple<RankPlayerStruct, int>> ranking)
        {
            return AppState.ComputeAdjustedScores(ranking.ConvertAll(r => Tuple.Create(r.Item1.ToEntry(), r.Item2)));
        }

        internal struct RankPlayerStruct
        {
            internal byte Index;
            internal Team Team;
            internal int Rank;

            internal AppState.PlayerEntry ToEntry()
            {
                return new AppState.PlayerEntry { PlayerId = Index, Team = (TeamSide)Team, Score = Rank };
            }
        }

        /// <summary>
        /// Puts the highest second item first, as AppState.DescendingPairComparer does.
        /// </summary>
        internal struct FFAPlayerComparer : IComparer<Tuple<RankPlayerStruct, int>>
        {
            public int Compare(Tuple<RankPlayerStruct, int> x, Tuple<RankPlayerStruct, int> y)
            {
                return -x.Item2.CompareTo(y.Item2);
            }
        }
    }
}
