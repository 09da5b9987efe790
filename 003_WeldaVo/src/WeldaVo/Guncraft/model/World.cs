/*
 * Keeps the server's whole world as static state: a ChunkManager of full-height chunk columns
 * indexed by x and z, plus tables of spawns, flags, capture cells, trebuchets and timed respawns
 * that the game modes read. Start resets every table. LoadMap then builds an empty, generated or
 * stored map. HideAndFindSpecialBlocks or SearchForSpecialBlocks scan every block to fill the
 * tables, and CalcWorldExtents sets Extents and Center, which collision, barrier, distance and
 * respawn code all depend on. World coordinates split into a chunk index (divide by Chunk.Size)
 * and a byte offset inside the chunk (modulo). Update is driven by one running Stopwatch, and
 * every respawn time is stored as an absolute number of seconds on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WeldaVo.Guncraft.Managers;
using WeldaVo.Guncraft.model.terrain;
using WeldaVo.Guncraft.model.types;
using WeldaVo.Guncraft.Networking.PC;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using BitFace2.GeometricPrimitives;
using Ionic.Zip;
using System.Diagnostics;
using WeldaVo.Guncraft.model.terrain.biome;
using WeldaVo.Guncraft.model.Items;

namespace WeldaVo.Guncraft.model
{
	internal static class World
	{
		/// <summary>
		/// Chunk index that the sized VisitChunks overloads centre the map on. Radius 2 visits
		/// indices 998 to 1002, and uint arithmetic like Origin - radius stays above zero for any
		/// radius up to this value.
		/// </summary>
		internal const uint Origin = 1000u;
		internal const int MaxMuzzleFlashes = 10;
		internal const int PlayerBlocksSize = 10;

		// all of the block locations to be used in GunCraft modes
		internal static readonly Dictionary<BlockType, List<Vector3uint>> SpecialBlocks = new Dictionary<BlockType, List<Vector3uint>>();
		/// <summary>
		/// Holds one position per flag type. Both scans keep the first flag of a colour they meet
		/// and erase any later duplicates.
		/// </summary>
		internal static readonly Dictionary<BlockType, Vector3uint> FlagLocations = new Dictionary<BlockType, Vector3uint>();
		/// <summary>
		/// Keyed by the flag type (RedFlag or BlueFlag), not by the capture block type. Start must
		/// add both keys, because the scans index them without checking.
		/// </summary>
		internal static readonly Dictionary<BlockType, List<Vector3uint>> FlagCaptureLocations = new Dictionary<BlockType, List<Vector3uint>>();
		internal static readonly Dictionary<BlockType, Vector3uint> TrebuchetLocations = new Dictionary<BlockType, Vector3uint>();
		/// <summary>
		/// Timer is the due time in seconds on the Update stopwatch. Zero means not scheduled, and
		/// UpdateRespawnBlocks skips such entries; an entry is removed once its block has been
		/// restored.
		/// </summary>
		internal static readonly Dictionary<Vector3uint, BlockRespawnInfo> RespawnBlockLocations = new Dictionary<Vector3uint, BlockRespawnInfo>();
		internal static readonly Dictionary<Vector3uint, GameItemRespawnInfo> RespawnItemLocations = new Dictionary<Vector3uint, GameItemRespawnInfo>();
		/// <summary>
		/// Pairs a key of RespawnItemLocations with the elapsed second at which the item reappears.
		/// UpdateRespawnItems looks the key up directly, so every pair needs a matching entry
		/// there.
		/// </summary>
		internal static readonly List<Tuple<Vector3uint, float>> DestroyedRespawnItems = new List<Tuple<Vector3uint, float>>();
		internal static readonly Dictionary<BlockType, List<Vector3uint>> SpecialGunBlocks = new Dictionary<BlockType, List<Vector3uint>>();
		internal static readonly List<Tuple<Vector3uint, CheckpointStruct>> Checkpoints = new List<Tuple<Vector3uint, CheckpointStruct>>();
		/// <summary>
		/// Value is the second at which a race power-up returns, and 0 means it is currently
		/// present. Every access in this class locks the dictionary itself.
		/// </summary>
		internal static readonly Dictionary<Vector3uint, float> PowerUpLocations = new Dictionary<Vector3uint, float>();
		internal static readonly List<Tuple<List<Vector3uint>, List<Vector3uint>>> TeleportBlocks = new List<Tuple<List<Vector3uint>, List<Vector3uint>>>();
		internal static readonly List<Tuple<List<Vector3uint>, List<Vector3uint>>> TrapBlocks = new List<Tuple<List<Vector3uint>, List<Vector3uint>>>();
		/// <summary>
		/// Cleared by ClearSpecialBlocks and by LoadMap in MeteorSurvival mode, but not by Start.
		/// </summary>
		internal static List<SafeZoneInfo> SafeZones = new List<SafeZoneInfo>();

		private static readonly Dictionary<uint, ChunkBuildCommands> _clientBuildCommands = new Dictionary<uint, ChunkBuildCommands>(250);

		internal static ChunkManager Chunks;
		/// <summary>
		/// Drawn once from the shared random generator when the class is first used.
		/// </summary>
		internal static int Seed = GunCraftShared.Rng.Next();
		internal static Vector4 Suncolor = Color.White.ToVector4();
		internal static string Name = "";
		/// <summary>
		/// Generator used by DoGenerate and FillInEmptyChunks until LoadMap replaces it.
		/// </summary>
		internal static IChunkGenerator Generator = new CleanAndFlat(2, 3, 4, 5);
		/// <summary>
		/// Axis-aligned box of all loaded chunks, with Y from 0 to Chunk.Size.Y. It is only valid
		/// after CalcWorldExtents has run.
		/// </summary>
		internal static BoundingBox Extents;
		internal static Vector3 Center = Vector3.Zero;

		internal static SiegeModeBarrierAxis BarrierAxis = SiegeModeBarrierAxis.XYZ_None;
		/// <summary>
		/// A point on the centre line of the siege barrier, set by CreateSiegeBarrier. Only its X
		/// or Z is compared, depending on BarrierAxis.
		/// </summary>
		internal static Vector3uint BarrierPosition;

		private static FieldInfo _fiVertexList = null;

		/// <summary>
		/// Result of FindIfCanBeSiegeMode.
		/// </summary>
		internal static SiegeModeRequirement SiegeModeRequirements = SiegeModeRequirement.XYZ_Allowed;
		/// <summary>
		/// Result of FindIfAllowsPrepPhase; CheckSpawnsForSiegeMode may also set it when a spawn
		/// lies on the wrong side.
		/// </summary>
		internal static SiegeModeRequirement PrepPhaseRequirements = SiegeModeRequirement.XYZ_Allowed;

		internal static int PrefabBlockCount = 0;
		internal static int PrefabCost = 0;
		internal static bool VehiclesOnly = false;
		internal static bool HoverDrones = false;
		internal static bool ForceHookshot = false;
		[Flags]
		internal enum SiegeModeBarrierAxis
		{
			XYZ_None,
			XYZ_XAxis,
			XYZ_ZAxis
		}

		internal enum SiegeModeRequirement
		{
			XYZ_Allowed,
			XYZ_NeedSpawns,
			XYZ_SpawnsOnOppositeSide
		}
		/// <summary>
		/// Buffer reused on each call so that restored positions are removed after the Keys loop
		/// ends; removing them inside the loop would invalidate the enumerator.
		/// </summary>
		private static List<Vector3uint> _positionsToRemove = new List<Vector3uint>();

		/// <summary>
		/// Holds the block to put back at a position and the second at which to put it back.
		/// </summary>
		internal class BlockRespawnInfo
		{
			internal readonly Block Block;

			internal float Timer;

			internal BlockRespawnInfo( Block b )
			{
				this.Block = b;
				Timer = 0f;
			}
		}

		/// <summary>
		/// Describes an item that reappears at a fixed position. ItemId stays -1 until
		/// UpdateRespawnItems creates the item and stores its id here.
		/// </summary>
		internal class GameItemRespawnInfo
		{
			internal short ItemId = -1;

			internal readonly ItemType Type;

			/// <summary>
			/// Packed angle; UpdateRespawnItems turns it into an angle with ConvertByteToAngle.
			/// </summary>
			internal byte Orientation;

			internal GameItemRespawnInfo( ItemType t, byte o )
			{
				this.Type = t;
				this.Orientation = o;
			}
		}
		/// <summary>
		/// Box whose Position is the centre of its bottom face: X and Z extend half of Size each
		/// way, and Y rises by Size.Y. Position (10,5,10) with Size (4,3,4) covers x 8 to 12, y 5
		/// to 8 and z 8 to 12.
		/// </summary>
		internal class SafeZoneInfo
		{
			internal Vector3 Position;
			internal Vector3 Size;

			/// <summary>
			/// All six bounds are inclusive, so a point exactly on a face counts as inside.
			/// </summary>
			internal bool InSafeZone( Vector3 pos )
			{
				return pos.X >= Position.X - Size.X / 2 &&
					   pos.X <= Position.X + Size.X / 2 &&
					   pos.Y >= Position.Y &&
					   pos.Y <= Position.Y + Size.Y &&
					   pos.Z >= Position.Z - Size.Z / 2 &&
					   pos.Z <= Position.Z + Size.Z / 2;
			}

			/// <summary>
			/// Clamps the sphere centre onto the box to find the nearest box point. It then returns
			/// a vector from the centre toward that point whose length is the overlap depth. Centre
			/// x=13, radius 2, box edge at x=12: nearest x=12, distance 1, result (-1,0,0). Null
			/// means no overlap.
			/// </summary>
			internal Vector3? Intersects( BoundingSphere sphere )
			{
				var closestPoint = sphere.Center;

				if ( closestPoint.X < Position.X - Size.X / 2f ) closestPoint.X = Position.X - Size.X / 2f;
				else if ( closestPoint.X > Position.X + Size.X / 2f ) closestPoint.X = Position.X + Size.X / 2f;

				if ( closestPoint.Y < Position.Y ) closestPoint.Y = Position.Y;
				else if ( closestPoint.Y > Position.Y + Size.Y ) closestPoint.Y = Position.Y + Size.Y;

				if ( closestPoint.Z < Position.Z - Size.Z / 2f ) closestPoint.Z = Position.Z - Size.Z / 2f;
				else if ( closestPoint.Z > Position.Z + Size.Z / 2f ) closestPoint.Z = Position.Z + Size.Z / 2f;

				var distance = Vector3.Distance( sphere.Center, closestPoint );

				if ( distance <= sphere.Radius )
					return Vector3.Normalize( closestPoint - sphere.Center ) * ( sphere.Radius - distance );

				return null;
			}
		}
		#region World Management
		/// <summary>
		/// Must run before any scan, because this is where SpecialBlocks and FlagCaptureLocations
		/// get the fixed keys the scans index without checking. It also replaces the ChunkManager,
		/// so all chunks are dropped.
		/// </summary>
		internal static void Start()
		{
			Chunks = new ChunkManager();
			SpecialBlocks.Clear();
			SpecialBlocks.Add( BlockType.XYZ_RedSpawn, new List<Vector3uint>() );
			SpecialBlocks.Add( BlockType.XYZ_BlueSpawn, new List<Vector3uint>() );
			SpecialBlocks.Add( BlockType.XYZ_MonsterSpawn, new List<Vector3uint>() );
			SpecialBlocks.Add( BlockType.XYZ_Spleef, new List<Vector3uint>() );
			SpecialBlocks.Add( BlockType.XYZ_RaceSpawn, new List<Vector3uint>() );
			FlagCaptureLocations.Clear();
			FlagCaptureLocations.Add( BlockType.XYZ_RedFlag, new List<Vector3uint>() );
			FlagCaptureLocations.Add( BlockType.XYZ_BlueFlag, new List<Vector3uint>() );
			FlagLocations.Clear();
			TrebuchetLocations.Clear();
			RespawnBlockLocations.Clear();
			RespawnItemLocations.Clear();
			DestroyedRespawnItems.Clear();
			SpecialGunBlocks.Clear();
			Checkpoints.Clear();
			lock ( PowerUpLocations )
				PowerUpLocations.Clear();
			TeleportBlocks.Clear();
			TrapBlocks.Clear();
			_clientBuildCommands.Clear();
		}

		/// <summary>
		/// Calls the visitor for a square of (2r+1) squared chunk indices around Origin, with Y
		/// always 0. Radius 1 visits x and z from 999 to 1001, nine calls; the visitor's returned
		/// chunk is ignored.
		/// </summary>
		internal static void VisitChunks( Func<Vector3uint, Chunk> visitor, uint radius )
		{
			for ( uint x = Origin - radius; x < Origin + radius + 1; x++ )
			{
				for ( uint z = Origin - radius; z < Origin + radius + 1; z++ )
				{
					visitor( new Vector3uint( x, 0, z ) );
				}
			}
		}

		/// <summary>
		/// Visits exactly xSize by zSize indices. x runs from Origin - (xSize+1)/2 up to, but not
		/// including, Origin + xSize/2. xSize 5 gives 997 to 1001, and xSize 4 gives 998 to 1001,
		/// so odd sizes lean toward lower indices.
		/// </summary>
		internal static void VisitChunks( Func<Vector3uint, Chunk> visitor, uint xSize, uint zSize )
		{
			int chunksVisited = 0;

			for ( uint x = Origin - ( xSize + 1 ) / 2; x < Origin + ( xSize ) / 2; x++ )
			{
				for ( uint z = Origin - ( zSize + 1 ) / 2; z < Origin + ( zSize ) / 2; z++ )
				{
					chunksVisited++;
					visitor( new Vector3uint( x, 0, z ) );
				}
			}

		}

		/// <summary>
		/// Finds the bounding rectangle of the existing chunk indices and visits every index inside
		/// it, including gaps where no chunk exists. With no chunks the low bounds stay at
		/// uint.MaxValue and the high bounds at 0, so nothing is visited.
		/// </summary>
		internal static void VisitChunks( Func<Vector3uint, Chunk> visitor )
		{
			#region Find limits
			uint lowX = uint.MaxValue, lowZ = uint.MaxValue;
			uint highX = 0, highZ = 0;

			foreach ( var chunk in Chunks.Values )
			{
				if ( chunk.Index.X > highX )
				{
					highX = chunk.Index.X;
				}

				if ( chunk.Index.Z > highZ )
				{
					highZ = chunk.Index.Z;
				}

				if ( chunk.Index.X < lowX )
				{
					lowX = chunk.Index.X;
				}

				if ( chunk.Index.Z < lowZ )
				{
					lowZ = chunk.Index.Z;
				}
			} 
			#endregion

			for ( uint x = lowX; x <= highX; x++ )
			{
				for ( uint z = lowZ; z <= highZ; z++ )
				{
					visitor( new Vector3uint( x, 0, z ) );
				}
			}
		}

		/// <summary>
		/// Walks the same rectangle in the same order as the parameterless overload.
		/// </summary>
		internal static void VisitChunks( Func<Vector3uint, Chunk> visitor, int endLoadPercent )
		{
			#region Find limits
			uint lowX = uint.MaxValue, lowZ = uint.MaxValue;
			uint highX = 0, highZ = 0;

			foreach ( var chunk in Chunks.Values )
			{
				if ( chunk.Index.X > highX )
				{
					highX = chunk.Index.X;
				}

				if ( chunk.Index.Z > highZ )
				{
					highZ = chunk.Index.Z;
				}

				if ( chunk.Index.X < lowX )
				{
					lowX = chunk.Index.X;
				}

				if ( chunk.Index.Z < lowZ )
				{
					lowZ = chunk.Index.Z;
				}
			} 
			#endregion

			int processed = 0;
			for ( uint x = lowX; x <= highX; x++ )
			{
				for ( uint z = lowZ; z <= highZ; z++ )
				{
					processed++;
					visitor( new Vector3uint( x, 0, z ) );
				}
			}
		}
		#endregion

		/// <summary>
		/// Truncates each float coordinate toward zero before looking up the block.
		/// </summary>
		internal static Block BlockAt( Vector3 position )
		{
			return BlockAt( (uint)position.X, (uint)position.Y, (uint)position.Z );
		}

		internal static Block BlockAt( Vector3uint position )
		{
			return BlockAt( position.X, position.Y, position.Z );
		}

		/// <summary>
		/// Returns false and leaves the ref block unchanged when the position lies outside any
		/// loaded chunk or above the chunk height.
		/// </summary>
		internal static bool BlockAt( Vector3 position, ref Block block )
		{
			uint worldX = (uint)position.X;
			uint worldY = (uint)position.Y;
			uint worldZ = (uint)position.Z;

			if ( InView( worldX, worldY, worldZ ) )
			{
				var chunk = Chunks[worldX / Chunk.Size.X, worldZ / Chunk.Size.Z];
				block = chunk.BlockAt( (byte)( worldX % Chunk.Size.X ), (byte)( worldY % Chunk.Size.Y ), (byte)( worldZ % Chunk.Size.Z ), false );
				return true;
			}

			return false;
		}

		internal static Chunk ChunkAt( Vector3 worldPosition )
		{
			uint worldX = (uint)worldPosition.X;
			uint worldZ = (uint)worldPosition.Z;

			return ChunkAt( worldX, worldZ );
		}

		internal static Chunk ChunkAt( Vector3uint worldPosition )
		{
			return ChunkAt( worldPosition.X, worldPosition.Z );
		}

		/// <summary>
		/// Divides by the chunk size to get the index. A missing index returns whatever the
		/// ChunkManager indexer gives, which FillInEmptyChunks and BlockRay treat as null.
		/// </summary>
		internal static Chunk ChunkAt( uint worldX, uint worldZ )
		{
			uint chunkX = worldX / Chunk.Size.X;
			uint chunkZ = worldZ / Chunk.Size.Z;

			var chunk = Chunks[chunkX, chunkZ];

			return chunk;
		}

		/// <summary>
		/// Y is always 0 because each chunk is a full-height column. An x of 2 * Chunk.Size.X + 5
		/// gives index 2.
		/// </summary>
		internal static Vector3uint GetChunkIndex( Vector3 position )
		{
			return new Vector3uint( (uint)position.X / Chunk.Size.X, 0u, (uint)position.Z / Chunk.Size.Z );
		}

		/// <summary>
		/// Returns the world coordinate of the chunk's lowest corner; Y is always 0 because the
		/// index Y is 0.
		/// </summary>
		internal static Vector3uint GetChunkPosition( Vector3 position )
		{
			Vector3uint chunkIndex = GetChunkIndex( position );
			return new Vector3uint( chunkIndex.X * Chunk.Size.X, chunkIndex.Y * Chunk.Size.Y, chunkIndex.Z * Chunk.Size.Z );
		}

		/// <summary>
		/// Anything outside a loaded chunk, or at or above Chunk.Size.Y, reads as Block.SunLitNone.
		/// The local y needs no modulo because InView already requires y &lt; Chunk.Size.Y.
		/// </summary>
		internal static Block BlockAt( uint x, uint y, uint z )
		{
			if ( InView( x, y, z ) )
			{
				Chunk chunk = Chunks[x / Chunk.Size.X, z / Chunk.Size.Z];
				return chunk.BlockAt( (byte)( x % Chunk.Size.X ), (byte)y, (byte)( z % Chunk.Size.Z ), false );
			}

			return Block.SunLitNone;
		}

		internal static Vector3byte GetLocalBlockLocation( Vector3 position )
		{
			return new Vector3byte( (byte)( (uint)position.X % Chunk.Size.X ), (byte)( (uint)position.Y % Chunk.Size.Y ), (byte)( (uint)position.Z % Chunk.Size.Z ) );
		}

		internal static void SetBlock( Vector3uint pos, Block block )
		{
			SetBlock( pos.X, pos.Y, pos.Z, block );
		}

		/// <summary>
		/// Does nothing outside a loaded chunk. It stores a new Block built only from the
		/// argument's Type and Attributes.
		/// </summary>
		internal static void SetBlock( uint x, uint y, uint z, Block block )
		{
			if ( InView( x, y, z ) )
			{
				Chunk chunk = Chunks[x / Chunk.Size.X, z / Chunk.Size.Z];

				byte cx = (byte)( x % Chunk.Size.X ), cy = (byte)( y % Chunk.Size.Y ), cz = (byte)( z % Chunk.Size.Z );

				Block oldBlock = BlockAt( x, y, z );
				chunk.SetBlock( cx, cy, cz, new Block( block.Type ) { Attributes = block.Attributes} );

				// When the new block is not solid and the block above needs solid support, that
				// block is cleared too. The recursion climbs until it reaches a block that does
				// not need support, so removing the base of a stack clears the whole stack.
				if ( !BlockAttributeList.Attributes[(int)block.Type].IsSolidBlock )
				{
					if ( BlockAttributeList.Attributes[(int)BlockAt( x, y + 1, z ).Type].NeedsSolidBelow )
					{
						SetBlock( x, y + 1, z, Block.None );
					}
				}
			}
		}

		internal static void SetBlockAttributes( Vector3uint position, byte attr )
		{
			SetBlockAttributes( position.X, position.Y, position.Z, attr );
		}

		/// <summary>
		/// Changes only the attribute byte, leaving the type alone and never triggering the support
		/// check that SetBlock performs.
		/// </summary>
		internal static void SetBlockAttributes( uint x, uint y, uint z, byte attr )
		{
			if ( InView( x, y, z ) )
			{
				Chunk chunk = Chunks[x / Chunk.Size.X, z / Chunk.Size.Z];

				byte cx = (byte)( x % Chunk.Size.X ), cy = (byte)( y % Chunk.Size.Y ), cz = (byte)( z % Chunk.Size.Z );

				chunk.SetBlockAttributes( cx, cy, cz, attr );
			}
		}

		/// <summary>
		/// X and Z are bounded only by whether a chunk exists there; Y must be below the chunk
		/// height.
		/// </summary>
		internal static bool InView( uint x, uint y, uint z )
		{
			return y < Chunk.Size.Y && Chunks.ContainsKey( Chunks.KeyFromCoords( x / Chunk.Size.X, z / Chunk.Size.Z ) );
		}

		/// <summary>
		/// Adds up how far the point lies outside Extents on each axis, and gives 0 inside. With X
		/// extents 0 to 64 and Y extents 0 to 64, a point at x=-3, y=70 gives 3 + 6 = 9.
		/// </summary>
		internal static float GetManhattanDistanceFromWorld( Vector3 position )
		{
			float distance = 0f;
			if ( position.X < Extents.Min.X )
			{
				distance += Extents.Min.X - position.X;
			}
			else if ( position.X > Extents.Max.X )
			{
				distance += position.X - Extents.Max.X;
			}

			if ( position.Y < Extents.Min.Y )
			{
				distance += Extents.Min.Y - position.Y;
			}
			else if ( position.Y > Extents.Max.Y )
			{
				distance += position.Y - Extents.Max.Y;
			}

			if ( position.Z < Extents.Min.Z )
			{
				distance += Extents.Min.Z - position.Z;
			}
			else if ( position.Z > Extents.Max.Z )
			{
				distance += position.Z - Extents.Max.Z;
			}

			// Comparisons with NaN are all false, so without this check a NaN position would score
			// 0 and count as inside the world.
			if ( float.IsNaN( position.X ) || float.IsNaN( position.Y ) || float.IsNaN( position.Z ) )
			{
				distance = float.PositiveInfinity;
			}

			return distance;
		}

		#region Special Blocks
		/// <summary>
		/// Writes marker blocks back at every recorded position, so blocks hidden by
		/// HideAndFindSpecialBlocks become visible again. Capture lists are keyed by flag colour,
		/// so each list is turned back into the matching capture block type.
		/// </summary>
		internal static void ShowSpecialBlocks()
		{
			// show the special blocks
			foreach ( var kvp in SpecialBlocks )
			{
				foreach ( var loc in kvp.Value )
				{
					SetBlock( loc, new Block( kvp.Key ) );
				}
			}

			// show the flag capture blocks
			foreach ( var kvp in FlagCaptureLocations )
			{
				foreach ( var loc in kvp.Value )
				{
					SetBlock( loc, new Block( kvp.Key == BlockType.XYZ_RedFlag ? BlockType.XYZ_RedFlagCapture : BlockType.XYZ_BlueFlagCapture ) );
				}
			}

			// show the flags
			if ( FlagLocations.ContainsKey( BlockType.XYZ_RedFlag ) )
			{
				SetBlock( FlagLocations[BlockType.XYZ_RedFlag], new Block( BlockType.XYZ_RedFlag ) );
			}
			if ( FlagLocations.ContainsKey( BlockType.XYZ_BlueFlag ) )
			{
				SetBlock( FlagLocations[BlockType.XYZ_BlueFlag], new Block( BlockType.XYZ_BlueFlag ) );
			}

			// show the trebuchets
			if ( TrebuchetLocations.ContainsKey( BlockType.XYZ_RedTrebuchet ) )
			{
				SetBlock( TrebuchetLocations[BlockType.XYZ_RedTrebuchet], new Block( BlockType.XYZ_RedTrebuchet ) );
			}
			if ( TrebuchetLocations.ContainsKey( BlockType.XYZ_BlueTrebuchet ) )
			{
				SetBlock( TrebuchetLocations[BlockType.XYZ_BlueTrebuchet], new Block( BlockType.XYZ_BlueTrebuchet ) );
			}
		}

		/// <summary>
		/// Records a red or blue spawn at a cell that is about to be overwritten by a capture or
		/// platform block, so the spawn stays in SpecialBlocks. Race spawns are not checked here.
		/// </summary>
		private static void CheckForSpawn( Vector3 position )
		{
			var block = BlockAt( position );
			if ( block.Type == BlockType.XYZ_BlueSpawn || block.Type == BlockType.XYZ_RedSpawn )
				SpecialBlocks[block.Type].Add( new Vector3uint( (uint)position.X, (uint)position.Y, (uint)position.Z ) );
		}

		/// <summary>
		/// Scans every block of every chunk and records the mode's special positions. Marker blocks
		/// are then erased or rewritten through SetBlock according to CurrentGameMode, so what
		/// stays in the world depends on the mode at the time of the call. Run it after the map is
		/// loaded and before play, since it changes the blocks.
		/// </summary>
		internal static void HideAndFindSpecialBlocks()
		{
			// clear the special block locations
			foreach ( List<Vector3uint> locations in SpecialBlocks.Values )
			{
				locations.Clear();
			}
			FlagLocations.Clear();
			foreach ( List<Vector3uint> locations in FlagCaptureLocations.Values )
			{
				locations.Clear();
			}
			TrebuchetLocations.Clear();
			// Respawning block entries are dropped here only in Onslaught; in other modes pending
			// respawns survive a rescan.
			if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.Onslaught )
			{
				RespawnBlockLocations.Clear();
			}

			lock ( PowerUpLocations )
				PowerUpLocations.Clear();

			foreach ( var chunk in Chunks.Values )
			{
				for ( int i = 0; i < chunk.Blocks.Length; i++ )
				{
					// spawn points
					if ( chunk.Blocks[i].Type == BlockType.XYZ_BlueSpawn ||
						 chunk.Blocks[i].Type == BlockType.XYZ_RedSpawn ||
						 chunk.Blocks[i].Type == BlockType.XYZ_RaceSpawn )
					{
						SpecialBlocks[chunk.Blocks[i].Type].Add( chunk.GetWorldBlockPosition( i ) );
						// Spawn markers are hidden as empty blocks but keep their rotation.
						SetBlock( chunk.GetWorldBlockPosition( i ), new Block( BlockType.XYZ_None ) { Rotation = chunk.Blocks[i].Rotation } );
					}
					// flags
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_BlueFlag ||
							  chunk.Blocks[i].Type == BlockType.XYZ_RedFlag )
					{
						// Only the first flag of each colour found is kept; any later one is
						// erased.
						if ( !FlagLocations.ContainsKey( chunk.Blocks[i].Type ) )
						{
							var type = chunk.Blocks[i].Type;
							FlagLocations.Add( type, chunk.GetWorldBlockPosition( i ) );
							if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.CaptureTheFlag )
							{
								var pos = chunk.GetWorldBlockPosition( i );
								// Builds a 4 by 4 capture area with offsets -2 to 1 on X and Z,
								// which includes the flag's own cell. A flag at x=10, z=20 covers
								// x 8 to 11 and z 18 to 21. Offsets that would go below zero are
								// skipped so the uint coordinates cannot wrap.
								for ( int j = -2; j <= 1; j++ )
								{
									if ( (long)pos.X + j < 0 )
									{
										continue;
									}
									for ( int k = -2; k <= 1; k++ )
									{
										if ( (long)pos.Z + k < 0 )
										{
											continue;
										}
										var newPos = new Vector3uint( pos.X + (uint)j, pos.Y, pos.Z + (uint)k );
										FlagCaptureLocations[type].Add( newPos );
										var flagBlock = type == BlockType.XYZ_RedFlag ? new Block( BlockType.XYZ_RedFlagCapture ) : new Block( BlockType.XYZ_BlueFlagCapture );
										flagBlock.Invincibility = true;
										CheckForSpawn( newPos.asVector3() );
										SetBlock( newPos, flagBlock );
										// Each capture cell also turns the block below it into an
										// invincible flag platform. The block keeps its other data
										// and only its type changes. Row 0 has no cell below, and
										// the check keeps Y - 1 from wrapping.
										if ( newPos.Y > 0 )
										{
											var newPos2 = new Vector3uint( newPos.X, newPos.Y - 1, newPos.Z );
											var platformBlock = BlockAt( newPos2.X, newPos2.Y, newPos2.Z );
											platformBlock.Invincibility = true;
											platformBlock.Type = BlockType.XYZ_FlagPlatform;
											CheckForSpawn( newPos2.asVector3() );
											SetBlock( newPos2, platformBlock );
										}
									}
								}
							}
							// destroy the flag
							else
							{
								SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
							}
						}
						// destroy the flag
						else
						{
							SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
						}
					}
					// flag capture zones
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_RedFlagCapture ||
							  chunk.Blocks[i].Type == BlockType.XYZ_BlueFlagCapture )
					{
						// Capture blocks placed in the map are recorded under their flag colour
						// and made invincible directly in the block array, without going through
						// SetBlock.
						if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.CaptureTheFlag )
						{
							FlagCaptureLocations[chunk.Blocks[i].Type == BlockType.XYZ_RedFlagCapture ? BlockType.XYZ_RedFlag : BlockType.XYZ_BlueFlag].Add( chunk.GetWorldBlockPosition( i ) );
							chunk.Blocks[i].Invincibility = true;
						}
						else
						{
							SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
						}
					}
					// monster spawns
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_MonsterSpawn )
					{
						// Monster spawn markers are always erased and are recorded only in
						// Onslaught.
						if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.Onslaught )
						{
							SpecialBlocks[BlockType.XYZ_MonsterSpawn].Add( chunk.GetWorldBlockPosition( i ) );
						}
						SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
					}
					// trebuchets
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_RedTrebuchet ||
							  chunk.Blocks[i].Type == BlockType.XYZ_BlueTrebuchet )
					{
						// Only the first trebuchet of each colour is recorded in SiegeMode; the
						// markers are erased in every mode.
						if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.SiegeMode )
						{
							if ( !TrebuchetLocations.ContainsKey( chunk.Blocks[i].Type ) )
							{
								TrebuchetLocations.Add( chunk.Blocks[i].Type, chunk.GetWorldBlockPosition( i ) );
							}
						}
						SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
					}
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_Spleef )
					{
						if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.Spleef )
						{
							SpecialBlocks[BlockType.XYZ_Spleef].Add( chunk.GetWorldBlockPosition( i ) );
						}
						SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
					}
					else if ( CurrentGame.Gmmi.CurrentGameMode == WeldaVo.Guncraft.Managers.GameTypes.Onslaught )
					{
						// remove built blocks on matchdone
						if ( chunk.Blocks[i].Invincibility || chunk.Blocks[i].Respawnable )
						{
							SetBlock( chunk.GetWorldBlockPosition( i ), new Block( chunk.Blocks[i].Type ) );
						}
					}
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_Checkpoint )
					{
						// remove checkpoint on matchdone
						SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
					}
					else if ( chunk.Blocks[i].Type == BlockType.XYZ_RacePowerUp )
					{
						// Power-ups are kept and recorded as present (time 0) only in Race with
						// infinite resources; otherwise they are erased.
						if ( CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race && CurrentGame.Gmmi.infiniteResources )
						{
							lock ( PowerUpLocations )
								PowerUpLocations.Add( chunk.GetWorldBlockPosition( i ), 0 );
						}
						else
							SetBlock( chunk.GetWorldBlockPosition( i ), Block.None );
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Tests for intersection between the universe (or its extents) and a bounding sphere.
		/// </summary>
		/// <param name="boundingSphere"></param>
		/// <param name="inSafeZone"></param>
		/// <returns>A vector that indicates the distance that should be send the sphere away from the world. Null if no intersection</returns>
		public static Vector3? Intersects( BoundingSphere boundingSphere, bool inSafeZone )
		{
			// A centre with any negative coordinate is treated as clear of the world, since the
			// uint casts below would wrap.
			if ( boundingSphere.Center.X < 0 || boundingSphere.Center.Y < 0 || boundingSphere.Center.Z < 0 )
				return null;

			Vector3 rtn = Vector3.Zero;

			bool intersection = false;

			// Integer cell range covering the sphere's bounding box. Every unit cell in it is
			// checked against the sphere by clamping the centre into the cell.
			Vector3uint boundingBoxMin = new Vector3uint( (uint)Math.Floor( boundingSphere.Center.X - boundingSphere.Radius ), (uint)Math.Floor( boundingSphere.Center.Y - boundingSphere.Radius ), (uint)Math.Floor( boundingSphere.Center.Z - boundingSphere.Radius ) );
			Vector3uint boundingBoxMax = new Vector3uint( (uint)Math.Floor( boundingSphere.Center.X + boundingSphere.Radius ), (uint)Math.Floor( boundingSphere.Center.Y + boundingSphere.Radius ), (uint)Math.Floor( boundingSphere.Center.Z + boundingSphere.Radius ) );
			float radiusSqrd = boundingSphere.Radius * boundingSphere.Radius;

			for ( uint x = boundingBoxMin.X; x <= boundingBoxMax.X; x++ )
				for ( uint y = boundingBoxMin.Y; y <= boundingBoxMax.Y; y++ )
					for ( uint z = boundingBoxMin.Z; z <= boundingBoxMax.Z; z++ )
					{
						Vector3 closest = new Vector3( MathHelper.Clamp( boundingSphere.Center.X, x, x + 1 ),
													   MathHelper.Clamp( boundingSphere.Center.Y, y, y + 1 ),
													   MathHelper.Clamp( boundingSphere.Center.Z, z, z + 1 ) );
						// Squared distance from the centre to the nearest point of the cell,
						// compared with the squared radius so no square root is needed to reject a
						// cell.
						var dist = ( boundingSphere.Center - closest ).LengthSquared();
						if ( dist <= radiusSqrd )
						{
							var block = BlockAt( x, y, z );
							var type = block.Type;

							if ( BlockAttributeList.Attributes[(int)type].IsSolidBlock )
							{
								// Push vector from the centre toward the cell, with length equal
								// to the overlap depth; only the longest one is returned. Centre
								// (5.5, 3.2, 5.5), radius 0.5, with solid cell y=2: nearest y=3,
								// distance 0.2, vector (0, -0.3, 0).
								var normal = closest - boundingSphere.Center;
								normal = Vector3.Normalize( normal ) * ( boundingSphere.Radius - ( normal ).Length() );
								if ( normal.LengthSquared() > rtn.LengthSquared() )
								{
									rtn = normal;
								}
								intersection = true;
							}
						}
					}

			if ( !intersection ) return null;

			return rtn;
		}

		/// <summary>
		/// Records flags, trebuchets and red, blue, race and spleef spawns while leaving the
		/// markers in the world. It differs from HideAndFindSpecialBlocks, which also removes them.
		/// Duplicate flags and trebuchets are cleared straight in the block array, so SetBlock's
		/// support check does not run for them. Monster spawns and capture cells are not recorded
		/// here.
		/// </summary>
		internal static void SearchForSpecialBlocks()
		{
			FlagLocations.Clear();
			TrebuchetLocations.Clear();
			foreach ( List<Vector3uint> locations in FlagCaptureLocations.Values )
			{
				locations.Clear();
			}
			foreach ( List<Vector3uint> locations in SpecialBlocks.Values )
			{
				locations.Clear();
			}
			TrebuchetLocations.Clear();

			int i;
			foreach ( Chunk c in Chunks.Values )
				for ( i = 0; i < c.Blocks.Length; i++ )
				{
					if ( c.Blocks[i].Type == global::BlockType.XYZ_RedFlag )
					{
						if ( !FlagLocations.ContainsKey( BlockType.XYZ_RedFlag ) )
							FlagLocations.Add( BlockType.XYZ_RedFlag, c.GetWorldBlockPosition( i ) );
						else
							c.Blocks[i].Type = global::BlockType.XYZ_None;
					}
					else if ( c.Blocks[i].Type == global::BlockType.XYZ_BlueFlag )
					{
						if ( !FlagLocations.ContainsKey( BlockType.XYZ_BlueFlag ) )
							FlagLocations.Add( BlockType.XYZ_BlueFlag, c.GetWorldBlockPosition( i ) );
						else
							c.Blocks[i].Type = global::BlockType.XYZ_None;
					}
					else if ( c.Blocks[i].Type == global::BlockType.XYZ_RedSpawn )
					{
						SpecialBlocks[BlockType.XYZ_RedSpawn].Add( c.GetWorldBlockPosition( i ) );
					}
					else if ( c.Blocks[i].Type == global::BlockType.XYZ_BlueSpawn )
					{
						SpecialBlocks[BlockType.XYZ_BlueSpawn].Add( c.GetWorldBlockPosition( i ) );
					}
                    else if ( c.Blocks[i].Type == global::BlockType.XYZ_RaceSpawn )
                    {
                        SpecialBlocks[BlockType.XYZ_RaceSpawn].Add( c.GetWorldBlockPosition( i ) );
                    }
					else if ( c.Blocks[i].Type == global::BlockType.XYZ_RedTrebuchet )
					{
						if ( !TrebuchetLocations.ContainsKey( BlockType.XYZ_RedTrebuchet ) )
							TrebuchetLocations.Add( BlockType.XYZ_RedTrebuchet, c.GetWorldBlockPosition( i ) );
						else
							c.Blocks[i].Type = global::BlockType.XYZ_None;
					}
					else if ( c.Blocks[i].Type == global::BlockType.XYZ_BlueTrebuchet )
					{
						if ( !TrebuchetLocations.ContainsKey( BlockType.XYZ_BlueTrebuchet ) )
							TrebuchetLocations.Add( BlockType.XYZ_BlueTrebuchet, c.GetWorldBlockPosition( i ) );
						else
							c.Blocks[i].Type = global::BlockType.XYZ_None;
					}
					else if ( c.Blocks[i].Type == global::BlockType.XYZ_Spleef )
					{
						SpecialBlocks[BlockType.XYZ_Spleef].Add( c.GetWorldBlockPosition( i ) );
					}
				}
		}

		/// <summary>
		/// Restores every block whose due time has passed. It writes the block into the world and
		/// passes it to the server's AddToBuildCommands, then removes its entry once the loop has
		/// ended.
		/// </summary>
		internal static void UpdateRespawnBlocks( Stopwatch timer )
		{
			_positionsToRemove.Clear();
			foreach ( Vector3uint position in RespawnBlockLocations.Keys )
			{
				var info = RespawnBlockLocations[position];
				if ( info.Timer > 0 )
				{
					if ( info.Timer <= timer.Elapsed.TotalSeconds )
					{
						SetBlock( position, info.Block );
						CurrentGame.Server.AddToBuildCommands( info.Block, position );
						_positionsToRemove.Add( position );
					}
				}
			}

			foreach ( Vector3uint position in _positionsToRemove )
			{
				RespawnBlockLocations.Remove( position );
			}
		}

		/// <summary>
		/// Positions with a pending time are copied first, because writing a value back while
		/// enumerating Keys would invalidate the enumerator on this framework. Resetting a value to
		/// 0 marks the power-up as present again.
		/// </summary>
		internal static void UpdateRacePowerUps( Stopwatch timer )
		{
			List<Vector3uint> powerUpsToUpdate = new List<Vector3uint>();
			lock ( PowerUpLocations )
			{
				foreach ( Vector3uint position in PowerUpLocations.Keys )
				{
					if ( PowerUpLocations[position] > 0 )
						powerUpsToUpdate.Add( position );
				}

				foreach ( Vector3uint position in powerUpsToUpdate )
				{
					if ( PowerUpLocations[position] <= timer.Elapsed.TotalSeconds )
					{
						Block respawnedBlock = new Block( BlockType.XYZ_RacePowerUp );
						SetBlock( position, respawnedBlock );
						CurrentGame.Server.AddToBuildCommands( respawnedBlock, position );
						PowerUpLocations[position] = 0;
					}
				}
			}
		}

		/// <summary>
		/// The index advances only when nothing is removed, so removing an entry does not skip the
		/// next one. A pair whose position is missing from RespawnItemLocations throws
		/// KeyNotFoundException.
		/// </summary>
		internal static void UpdateRespawnItems( Stopwatch timer )
		{
			for ( int i = 0; i < DestroyedRespawnItems.Count; )
			{
				if ( timer.Elapsed.TotalSeconds >= DestroyedRespawnItems[i].Item2 )
				{
					var info = RespawnItemLocations[DestroyedRespawnItems[i].Item1];
					// Positions are sent as half-precision offsets from Center; half precision
					// holds whole numbers exactly only up to a magnitude of 2048.
					HalfSingle posX = new HalfSingle( (float)DestroyedRespawnItems[i].Item1.X - Center.X ),
							   posY = new HalfSingle( (float)DestroyedRespawnItems[i].Item1.Y - Center.Y ),
							   posZ = new HalfSingle( (float)DestroyedRespawnItems[i].Item1.Z - Center.Z );
					var item = new ServerGameItem( CurrentGame.ControllingPlayerIndex, posX.PackedValue, posY.PackedValue, posZ.PackedValue, info.Type, CurrentGame.Server );
					item.PackedOrientation = info.Orientation;
					item.Orientation = GunCraftShared.ConvertByteToAngle( item.PackedOrientation );
					info.ItemId = item.Id;
					// Outside a started match, and when not single-player, the item is built and
					// its id recorded, but it is not added to the game. Its pair is still removed,
					// so it will not be retried.
					if ( CurrentGame.Server.Game.State == ServerGameState.XYZ_MatchStarted || CurrentGame.Server.IsSinglePlayer )
					{
						CurrentGame.Server.Game.GameItems.Add( item );
					}

					// remove it from the list
					DestroyedRespawnItems.RemoveAt( i );
				}
				else
				{
					i++;
				}
			}
		}

		/// <summary>
		/// Called with the same stopwatch that set the respawn times; race power-ups are only
		/// processed in Race mode.
		/// </summary>
		internal static void Update( Stopwatch timer )
		{
			UpdateRespawnBlocks( timer );
			UpdateRespawnItems( timer );
			if ( CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race )
			{
				UpdateRacePowerUps( timer );
			}
		}

		/// <summary>
		/// Extents come from chunk corner positions, and each maximum is the far edge of the last
		/// chunk (position plus Chunk.Size). With no chunks the minimums stay at uint.MaxValue and
		/// the maximums at 0, which gives an inverted box.
		/// </summary>
		internal static void CalcWorldExtents()
		{
			// Extents calc
			uint minX = uint.MaxValue, minZ = uint.MaxValue;
			uint maxX = 0, maxZ = 0;
			foreach ( var c in Chunks.Values )
			{
				if ( c.Position.X < minX )
				{
					minX = c.Position.X;
				}

				if ( c.Position.X + Chunk.Size.X > maxX )
				{
					maxX = c.Position.X + Chunk.Size.X;
				}

				if ( c.Position.Z < minZ )
				{
					minZ = c.Position.Z;
				}

				if ( c.Position.Z + Chunk.Size.Z > maxZ )
				{
					maxZ = c.Position.Z + Chunk.Size.Z;
				}

			}

			Extents = new BoundingBox( new Vector3( minX, 0, minZ ), new Vector3( maxX, Chunk.Size.Y, maxZ ) );
			Center = ( Extents.Max + Extents.Min ) / 2;
		}

		/// <summary>
		/// Returns false for a point inside Extents. Otherwise it tests whether the velocity points
		/// along the outward direction from the nearest point of the box.
		/// </summary>
		internal static bool IsMovingAwayFromWorld( Vector3 position, Vector3 velocity )
		{
			var closest = new Vector3( MathHelper.Clamp( position.X, Extents.Min.X, Extents.Max.X ),
												   MathHelper.Clamp( position.Y, Extents.Min.Y, Extents.Max.Y ),
												   MathHelper.Clamp( position.Z, Extents.Min.Z, Extents.Max.Z ) );
			if ( closest == position ) return false;

			var normal = position - closest;
			return ( Vector3.Dot( normal, velocity ) > 0 );
		}

		/// <summary>
		/// Places the barrier at the centre of Extents, at height 1. A map wider in X gets a ZAxis
		/// barrier, which CheckSpawnsForSiegeMode tests by X and so splits the long X side in half.
		/// A square map starts with XAxis and switches to ZAxis only when the spawns fail that
		/// test.
		/// </summary>
		internal static void CreateSiegeBarrier()
		{
			Vector3 center = ( Extents.Max + Extents.Min ) / 2;
			BarrierPosition = new Vector3uint( (uint)center.X, 1, (uint)center.Z );
			uint xSize = (uint)Extents.Max.X - (uint)Extents.Min.X;
			uint zSize = (uint)Extents.Max.Z - (uint)Extents.Min.Z;
			BarrierAxis = xSize > zSize ? SiegeModeBarrierAxis.XYZ_ZAxis : SiegeModeBarrierAxis.XYZ_XAxis;

			if ( xSize == zSize && !CheckSpawnsForSiegeMode() )
			{
				BarrierAxis = SiegeModeBarrierAxis.XYZ_ZAxis;
			}
		}

		/// <summary>
		/// Siege mode needs a trebuchet of each colour; missing either one marks the map as needing
		/// spawns.
		/// </summary>
		internal static void FindIfCanBeSiegeMode()
		{
			if ( !TrebuchetLocations.ContainsKey( BlockType.XYZ_RedTrebuchet ) ||
				 !TrebuchetLocations.ContainsKey( BlockType.XYZ_BlueTrebuchet ) )
				SiegeModeRequirements = SiegeModeRequirement.XYZ_NeedSpawns;
			else
				SiegeModeRequirements = SiegeModeRequirement.XYZ_Allowed;
		}

		/// <summary>
		/// Extents and the barrier are recalculated first because CheckSpawnsForSiegeMode reads
		/// BarrierAxis and BarrierPosition.
		/// </summary>
		internal static void FindIfAllowsPrepPhase()
		{
			CalcWorldExtents();
			CreateSiegeBarrier();

			if ( !SpecialBlocks.ContainsKey( BlockType.XYZ_RedSpawn ) ||
				 !SpecialBlocks.ContainsKey( BlockType.XYZ_BlueSpawn )
					|| SpecialBlocks[BlockType.XYZ_RedSpawn].Count == 0 ||
					SpecialBlocks[BlockType.XYZ_BlueSpawn].Count == 0 )
			{
				PrepPhaseRequirements = SiegeModeRequirement.XYZ_NeedSpawns;
				return;
			}
			else if ( !CheckSpawnsForSiegeMode() )
			{
				PrepPhaseRequirements = SiegeModeRequirement.XYZ_SpawnsOnOppositeSide;
				return;
			}

			PrepPhaseRequirements = SiegeModeRequirement.XYZ_Allowed;
		}

		/// <summary>
		/// Every red spawn must pass the same side test as the first red spawn, and every blue
		/// spawn must pass the opposite test. Any mismatch returns false and also sets
		/// PrepPhaseRequirements as a side effect. A map without both spawn colours returns false.
		/// </summary>
		internal static bool CheckSpawnsForSiegeMode()
		{
			if ( !SpecialBlocks.ContainsKey( BlockType.XYZ_RedSpawn ) ||
				 !SpecialBlocks.ContainsKey( BlockType.XYZ_BlueSpawn )
					|| SpecialBlocks[BlockType.XYZ_RedSpawn].Count == 0 ||
					SpecialBlocks[BlockType.XYZ_BlueSpawn].Count == 0 )
			{
				return false;
			}

			bool? onPositiveSide = null;
			foreach ( Vector3uint spawn in SpecialBlocks[BlockType.XYZ_RedSpawn] )
			{
				if ( !onPositiveSide.HasValue )
					onPositiveSide = ( ( BarrierAxis == SiegeModeBarrierAxis.XYZ_XAxis && spawn.Z > BarrierPosition.Z ) || ( BarrierAxis != SiegeModeBarrierAxis.XYZ_XAxis && spawn.X > BarrierPosition.X ) );
				else if ( ( onPositiveSide.Value && ( ( BarrierAxis == SiegeModeBarrierAxis.XYZ_XAxis && spawn.Z < BarrierPosition.Z ) || ( BarrierAxis != SiegeModeBarrierAxis.XYZ_XAxis && spawn.X < BarrierPosition.X ) ) ) ||
						  ( !onPositiveSide.Value && ( ( BarrierAxis == SiegeModeBarrierAxis.XYZ_XAxis && spawn.Z > BarrierPosition.Z ) || ( BarrierAxis != SiegeModeBarrierAxis.XYZ_XAxis && spawn.X > BarrierPosition.X ) ) ) )
				{
					PrepPhaseRequirements = SiegeModeRequirement.XYZ_SpawnsOnOppositeSide;
					return false;
				}
			}

			foreach ( Vector3uint spawn in SpecialBlocks[BlockType.XYZ_BlueSpawn] )
			{
				if ( ( onPositiveSide.Value && ( ( BarrierAxis == SiegeModeBarrierAxis.XYZ_XAxis && spawn.Z > BarrierPosition.Z ) || ( BarrierAxis != SiegeModeBarrierAxis.XYZ_XAxis && spawn.X > BarrierPosition.X ) ) ) ||
						  ( !onPositiveSide.Value && ( ( BarrierAxis == SiegeModeBarrierAxis.XYZ_XAxis && spawn.Z < BarrierPosition.Z ) || ( BarrierAxis != SiegeModeBarrierAxis.XYZ_XAxis && spawn.X < BarrierPosition.X ) ) ) )
				{
					PrepPhaseRequirements = SiegeModeRequirement.XYZ_SpawnsOnOppositeSide;
					return false;
				}
			}

			return true;
		}

		internal static void FillInEmptyChunks()
		{
			// The upper chunk index is rounded up with (Max + Size - 1) / Size, so a partly
			// covered chunk column is included. Missing chunks are created, registered and
			// generated with the current Generator.
			for ( uint x = (uint)Extents.Min.X / Chunk.Size.X; x < (uint)( Extents.Max.X + Chunk.Size.X - 1 ) / Chunk.Size.X; x++ )
			{
				for ( uint z = (uint)Extents.Min.Z / Chunk.Size.Z; z < (uint)( Extents.Max.Z + Chunk.Size.Z - 1 ) / Chunk.Size.Z; z++ )
				{
					Chunk c = Chunks[x, z];
					if ( c == null )
					{
						c = Chunk.Create( new Vector3uint( x, 0, z ) );
						Chunks[c.Index.X, c.Index.Z] = c;
						Generator.Generate( c );
					}
				}
			}

		}

		#region GameMode Methods
		/// <summary>
		/// Clears the lists but keeps the dictionary keys, so later scans can still index them.
		/// Unlike Start it also clears SafeZones, but it leaves PowerUpLocations alone.
		/// </summary>
		internal static void ClearSpecialBlocks()
		{
			// clear the special block locations
			foreach ( List<Vector3uint> locations in SpecialBlocks.Values )
			{
				locations.Clear();
			}
			foreach ( List<Vector3uint> locations in FlagCaptureLocations.Values )
			{
				locations.Clear();
			}
			FlagLocations.Clear();
			RespawnBlockLocations.Clear();
			RespawnItemLocations.Clear();
			DestroyedRespawnItems.Clear();
			TrebuchetLocations.Clear();
			Checkpoints.Clear();
			TeleportBlocks.Clear();
			TrapBlocks.Clear();
			SafeZones.Clear();
		}
		#endregion

		#region ManagedTerrainExtensions

		/// <summary>
		/// Lazily yields each cell the segment passes through, paired with its block. The current
		/// chunk is cached, and x and z start at uint.MaxValue so the first cell always looks its
		/// chunk up. Cells above the chunk height, or in missing chunks, yield Block.None.
		/// </summary>
		internal static IEnumerable<PositionedBlock> BlockRay( Vector3 start, Vector3 end )
		{
			Chunk c = null;
			uint x = uint.MaxValue, z = uint.MaxValue;
			BlockRayState state = new BlockRayState( start, end );
			while ( !state.Completed )
			{
				Vector3uint pos = World.BlockRayPositions( ref state );
				Block block;
				if ( pos.Y > Chunk.Max.Y )
				{
					block = Block.None;
				}
				else
				{
					uint cx = pos.X / Chunk.Size.X;
					uint cz = pos.Z / Chunk.Size.Z;
					if ( cx != x || cz != z )
					{
						x = cx;
						z = cz;
						c = Chunks[x, z];
					}

					block = c != null ? c.BlockAt( (byte)( pos.X % Chunk.Size.X ), (byte)( pos.Y % Chunk.Size.Y ), (byte)( pos.Z % Chunk.Size.Z ), false ) : Block.None;
				}

				yield return new PositionedBlock( pos, block );

			}
		}

		/// <summary>
		/// Steps through the grid one cell at a time with a 3D DDA, keeping its progress in the ref
		/// state. The first call sets Cell to the floored start, Max to the ray distance to the
		/// first cell boundary on each axis, Delta to the ray distance per cell, and Step to the
		/// direction's sign.
		/// </summary>
		internal static Vector3uint BlockRayPositions( ref BlockRayState state )
		{
			if ( !state.Started )
			{
				state.Started = true;

				if ( state.Start.Y < 0 )
				{
					state.Completed = true;
					return new Vector3uint();
				}
				// When start and end are equal, only the start cell is returned, and the next call
				// ends the walk.
				if ( state.Start == state.End )
					return new Vector3uint( state.Start );

				state.Ray = new Ray( state.Start, Vector3.Normalize( state.End - state.Start ) );

				state.Cell = new Vector3( (float)Math.Floor( state.Start.X ),
											   (float)Math.Floor( state.Start.Y ),
											   (float)Math.Floor( state.Start.Z ) );

				// For an axis with zero direction these divisions give infinity, so that axis
				// never has the smallest Max and is never stepped.
				state.MaxNeg = ( state.Cell - state.Ray.Position ) / state.Ray.Direction;
				state.MaxPos = ( state.Cell + Vector3.One - state.Ray.Position ) / state.Ray.Direction;

				state.Max = new Vector3( state.Ray.Direction.X < 0 ? state.MaxNeg.X : state.MaxPos.X,
											 state.Ray.Direction.Y < 0 ? state.MaxNeg.Y : state.MaxPos.Y,
											 state.Ray.Direction.Z < 0 ? state.MaxNeg.Z : state.MaxPos.Z );
				state.Step = new Vector3( (float)Math.Sign( state.Ray.Direction.X ),
											  (float)Math.Sign( state.Ray.Direction.Y ),
											  (float)Math.Sign( state.Ray.Direction.Z ) );
				state.Delta = new Vector3( (float)Math.Abs( 1d / state.Ray.Direction.X ),
											   (float)Math.Abs( 1d / state.Ray.Direction.Y ),
											   (float)Math.Abs( 1d / state.Ray.Direction.Z ) );

				return new Vector3uint( state.Cell );
			}

			// Stepping below y = 0 ends the walk before the negative cell would be turned into a
			// uint.
			if ( state.Start == state.End || state.Cell.Y < 0 )
			{
				state.Completed = true;
				return new Vector3uint();
			}

			// The walk ends once the current cell contains End. From (0.5,0.5,0.5) to
			// (2.5,0.5,0.5) it returns x cells 0, 1 and 2, and the next call completes.
			if ( state.End.X >= state.Cell.X && state.End.X <= state.Cell.X + 1 &&
				 state.End.Y >= state.Cell.Y && state.End.Y <= state.Cell.Y + 1 &&
				 state.End.Z >= state.Cell.Z && state.End.Z <= state.Cell.Z + 1 )
			{
				state.Completed = true;
				return new Vector3uint();
			}

			// Steps the axis whose next boundary is nearest; on a tie between X and Y the else
			// branch is taken, so Y or Z moves first.
			if ( state.Max.X < state.Max.Y )
			{
				if ( state.Max.X < state.Max.Z )
				{
					state.Max.X += state.Delta.X;
					state.Cell.X += state.Step.X;
				}
				else
				{
					state.Max.Z += state.Delta.Z;
					state.Cell.Z += state.Step.Z;
				}
			}
			else
			{
				if ( state.Max.Y < state.Max.Z )
				{
					state.Max.Y += state.Delta.Y;
					state.Cell.Y += state.Step.Y;
				}
				else
				{
					state.Max.Z += state.Delta.Z;
					state.Cell.Z += state.Step.Z;
				}
			}

			return new Vector3uint( state.Cell );
		}

		/// <summary>
		/// Passed by ref to BlockRayPositions so the walk's progress stays in the caller's copy
		/// between calls.
		/// </summary>
		internal struct BlockRayState
		{
			// ray parameters
			internal Vector3 Start, End;
			internal Ray Ray;
			// ray walking
			internal Vector3 Cell;
			internal Vector3 MaxNeg, MaxPos;
			internal Vector3 Max;
			internal Vector3 Step;
			internal Vector3 Delta;
			internal bool Started, Completed;

			public BlockRayState( Vector3 start, Vector3 end )
			{
				Start = start;
				End = end;
				Cell = Max = MaxNeg = MaxPos = Step = Delta = Vector3.Zero;
				Started = Completed = false;
				Ray = default( Ray );
			}
		}

		#endregion
		#region Generation
		/// <summary>
		/// Registers the chunk in Chunks before the generator fills it. The Func shape lets
		/// VisitChunks call it for each index.
		/// </summary>
		private static Chunk DoGenerate( Chunk chunk )
		{
			Chunks[chunk.Index.X, chunk.Index.Z] = chunk;
			Generator.Generate( chunk );
			return chunk;
		}
		private static Chunk DoGenerate( Vector3uint chunkIndex )
		{
			Chunk chunk = Chunk.Create( chunkIndex );
			return DoGenerate( chunk );
		}
		#endregion

		/// <summary>
		/// Picks each axis uniformly within Extents, with Y over the full chunk height; the result
		/// is not checked against blocks.
		/// </summary>
		internal static Vector3 GetRandomPosition()
		{
			return new Vector3( RandomHelper.NextFloat( GunCraftShared.Rng, Extents.Min.X, Extents.Max.X ), RandomHelper.NextFloat( GunCraftShared.Rng, Extents.Min.Y, Extents.Max.Y ), RandomHelper.NextFloat( GunCraftShared.Rng, Extents.Min.Z, Extents.Max.Z ) );
		}

		/// <summary>
		/// Chooses one of three map sources: an empty flat map, a generated terrain type, or a
		/// stored level found by map id. A stored map id that yields no content leaves Chunks
		/// unchanged. The empty path clears tables and resets Chunks only in prefab or gun-crafting
		/// mode. Extents are recalculated at the end for every path.
		/// </summary>
		internal static void LoadMap( bool emptyMap, bool prefabMode, bool gunCraftingMode, RandomTerrainType randomTerrain, uint mapId )
		{
			if ( emptyMap )
			{
				World.Chunks.Empty();
				World.Generator = new CleanAndFlat( 2, 3, 4, 5 );
				World.CreateDefaultWorld();

				if ( prefabMode || gunCraftingMode )
				{
					World.ClearSpecialBlocks();
					World.Chunks.Reset();
				}
			}
			else if ( randomTerrain != RandomTerrainType.XYZ_None )
			{
				World.Chunks.Empty();
				switch ( randomTerrain )
				{
					case RandomTerrainType.XYZ_Simple:
						World.Generator = new SimpleTerrain();
						break;
					case RandomTerrainType.XYZ_Rivers:
						World.Generator = new DualLayerTerrainWithMediumValleysForRivers();
						break;
					case RandomTerrainType.XYZ_Caves:
						World.Generator = new TerrainWithCaves();
						break;
					case RandomTerrainType.XYZ_Desert:
						World.Generator = new Desert_Subtropical();
						break;
					case RandomTerrainType.XYZ_Grassland:
						World.Generator = new Grassland_Temperate();
						break;
					case RandomTerrainType.XYZ_Tundra:
						World.Generator = new Tundra_Alpine();
						break;
					default:
						World.Generator = new CleanAndFlat( 2, 3, 4, 5 );
						break;
				}
				
				World.ClearSpecialBlocks();
				World.CreateDefaultWorld();
				// Extents must be current here, because the flag and trebuchet positions below are
				// measured from them.
				World.CalcWorldExtents();
				if ( CurrentGame.Gmmi.CurrentGameMode == GameTypes.CaptureTheFlag )
				{
					// Flags go inset from opposite corners, red at Min + 4 and blue at Max - 5 on
					// X and Z. X extents 0 to 128 place them at x=4 and x=123. The Y offset has no
					// effect, since the height comes from the highest solid block in the column
					// plus one.
					Vector3 center1 = ( World.Extents.Min ) + new Vector3( 4, 10, 4 );
					Vector3 center2 = ( World.Extents.Max ) - new Vector3( 5, 10, 5 );
					Chunk chunk1 = World.ChunkAt( center1 );
					Chunk chunk2 = World.ChunkAt( center2 );
					World.SetBlock( (uint)center1.X,
							   chunk1.HighestSolidBlockInColumn( (byte)( (uint)( center1.X ) % Chunk.Size.X ), (byte)( (uint)center1.Z % Chunk.Size.Z ) ) + 1,
							   (uint)center1.Z, new Block( BlockType.XYZ_RedFlag ) );
					World.SetBlock( (uint)center2.X,
							   chunk2.HighestSolidBlockInColumn( (byte)( (uint)center2.X % Chunk.Size.X ), (byte)( (uint)center2.Z % Chunk.Size.Z ) ) + 1,
							   (uint)center2.Z, new Block( BlockType.XYZ_BlueFlag ) );
				}
				else if ( CurrentGame.Gmmi.CurrentGameMode == GameTypes.SiegeMode )
				{
					// Trebuchets use larger insets, 15 from Min and 16 from Max, and get the same
					// surface height rule as the flags.
					Vector3 center1 = ( World.Extents.Min ) + new Vector3( 15, 10, 15 );
					Vector3 center2 = ( World.Extents.Max ) - new Vector3( 16, 10, 16 );
					Chunk chunk1 = World.ChunkAt( center1 );
					Chunk chunk2 = World.ChunkAt( center2 );
					World.SetBlock( (uint)center1.X,
							   chunk1.HighestSolidBlockInColumn( (byte)( (uint)(center1.X ) % Chunk.Size.X ), (byte)( (uint)center1.Z % Chunk.Size.Z ) ) + 1,
							   (uint)center1.Z, new Block( BlockType.XYZ_RedTrebuchet ) );
					World.SetBlock( (uint)center2.X,
							   chunk2.HighestSolidBlockInColumn( (byte)( (uint)center2.X % Chunk.Size.X ), (byte)( (uint)center2.Z % Chunk.Size.Z ) ) + 1,
							   (uint)center2.Z, new Block( BlockType.XYZ_BlueTrebuchet ) );
				}

				// Records the flags or trebuchets just placed and handles the map's markers for
				// the current mode.
				World.HideAndFindSpecialBlocks();
			}
			else
			{
				var map = GunCraftShared.Maps.GetContent( mapId );
				if ( map != null )
					World.Chunks.LoadGunCraftLevel( map.Filename );
			}

			if ( CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival )
				World.SafeZones.Clear();

			if ( CurrentGame.Gmmi.PrepPhaseLength > 0 )
			{
				// The barrier is built only when a prep phase is configured and the mode is
				// SiegeMode or CaptureTheFlag.
				if ( CurrentGame.Gmmi.CurrentGameMode == GameTypes.SiegeMode || CurrentGame.Gmmi.CurrentGameMode == GameTypes.CaptureTheFlag )
				{
					World.CalcWorldExtents();
					World.CreateSiegeBarrier();
				}
			}
			World.CalcWorldExtents();
		}

		private static void CreateDefaultWorld()
		{
			// Uses a chunk height of 255 or 128 depending on MapTall. The chunk pool is cleared
			// and the height changed only when the current height differs.
			int chunkHeight = CurrentGame.Server.MapTall ? 255 : 128;
			if ( Chunk.Size.Y != chunkHeight )
			{
				Chunk.ClearChunkPool();
				Chunk.SetChunkHeight( (byte)chunkHeight );
			}

			// Generates MapSizeX by MapSizeZ chunks centred on Origin, then links chunk neighbours
			// once every chunk exists.
			World.VisitChunks( DoGenerate, CurrentGame.Server.MapSizeX, CurrentGame.Server.MapSizeZ );

			Chunks.FindChunkNeighbors();
		}
	}
}
