/*
 * Records the receive loop queues for the next batched send, one per event kind, and the
 * comparer that orders players by rank for team balancing. Field shapes follow copy A's nested
 * records in GameServer (PhysicsState, DamageRecord, ChunkUpdate, StatusUpdate,
 * PendingInteraction, BlockSnapshot, ScoreComparer).
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft
{
    internal partial class Server
    {
        /// <summary>
        /// One shot as the shooter reported it, or with killHookshot set, a request to drop the
        /// shooter's hookshot.
        /// </summary>
        internal struct FireInfo
        {
            internal bool instantKill;
            internal float velocity;
            internal float primeTime;
            internal float fireTime;
            internal Vector3 direction;
            internal Vector3 position;
            internal byte projectilePlayerIndex;
            internal byte projectileType;
            internal bool killHookshot;
            internal bool isCustom;
            internal uint customWeapon;
            internal ushort index;
        }

        private struct HitInfo
        {
        }

        private struct KillInfo
        {
            internal byte killedIndex;
            internal byte killerIndex;
            internal byte assistIndex;
            internal byte deathType;
            internal byte weapon;
            internal bool isCustom;
            internal uint customWeapon;
        }

        private struct DeathStruct
        {
            internal byte PlayerIndex;
            internal byte Type;
            internal byte KillerIndex;
            internal byte Weapon;
            internal bool IsCustom;
            internal uint CustomWeapon;
        }

        private struct RaceEnterStruct
        {
            internal short ItemId;
            internal byte PlayerIndex;
            internal bool Passenger;
        }

        /// <summary>
        /// An explosion a client reported; X, Y and Z are relative to the world centre.
        /// </summary>
        internal struct ExplodeData
        {
            internal byte PlayerIndex;
            internal short X;
            internal short Y;
            internal short Z;
            internal byte ExplosionRadius;
            internal byte Id;
            internal ushort Damage;
            internal ushort BlockDamage;
            internal ushort VehicleDamage;
            internal float ExplodeTime;
            internal bool IsCustom;
            internal uint CustomWeapon;
            internal ushort RemoteIndex;
        }

        /// <summary>
        /// Puts the highest rank first.
        /// </summary>
        private struct PlayerRankComparer : IComparer<ServerPlayer>
        {
            public int Compare(ServerPlayer first, ServerPlayer second)
            {
                return -first.PlayerRank.CompareTo(second.PlayerRank);
            }
        }
    }
}
