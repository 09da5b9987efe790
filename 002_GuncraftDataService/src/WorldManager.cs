/*
 * Holds the block world as a static chunk map, along with registries of special blocks such as
 * spawns, flags, capture points, trebuchets, gun handles, checkpoints and race power-ups, and
 * draws the team boundary and checkpoint markers. Reads and writes turn world coordinates into a
 * chunk cell plus a local offset. SetBlockAt keeps the registries in step with edits made while
 * paused, and PlaceBlock only queues edits per chunk for FlushNetworkBlocks to pack into network
 * messages. LoadWorld picks a generator or map file, RebuildSpecialBlocks scans every chunk to
 * refill the registries, and RecalculateWorldBounds and ComputeTeamAnchor derive the bounds,
 * center and split line. ResetCollections must run before the spawn and capture dictionaries are
 * indexed, and InitializeRendering must run before any draw method.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using WeldaVo.Guncraft.model;
using System.Reflection;
using Lidgren.Network;

internal static partial class WorldManager
{
	/// <summary>
	/// Chunk map addressed by chunk cell X and Z. It stays null until ResetCollections assigns a
	/// fresh map, and every block lookup here goes through it.
	/// </summary>
	internal static ChunkMap World;

	/// <summary>
	/// Spawn positions keyed by spawn block type. ResetCollections adds lists for red, blue,
	/// monster and Spleef spawns, and the indexers in SetBlockAt and RebuildSpecialBlocks rely on
	/// those four keys existing.
	/// </summary>
	internal static readonly Dictionary<BlockType, List<GridPoint>> SpawnPoints = new Dictionary<BlockType, List<GridPoint>>();

	/// <summary>
	/// Holds at most one position per flag type. SetBlockAt refuses a second flag of the same color
	/// elsewhere, and the rebuild scans keep only the first flag they meet.
	/// </summary>
	internal static readonly Dictionary<BlockType, GridPoint> FlagPositions = new Dictionary<BlockType, GridPoint>();

	/// <summary>
	/// Keyed by the flag type (XYZ_RedFlag or XYZ_BlueFlag), not by the capture block type, so each
	/// capture type has to be mapped to its flag before lookup.
	/// </summary>
	internal static readonly Dictionary<BlockType, List<GridPoint>> FlagCapturePoints = new Dictionary<BlockType, List<GridPoint>>();

	/// <summary>
	/// Holds at most one position per trebuchet color, with the same first-one-wins rule as
	/// FlagPositions.
	/// </summary>
	internal static readonly Dictionary<BlockType, GridPoint> TrebuchetPositions = new Dictionary<BlockType, GridPoint>();

	/// <summary>
	/// Pending block restores keyed by position. UpdateFlagTimers writes the entry's Block once its
	/// Timer (stopwatch seconds) has passed, and a Timer of zero leaves the entry waiting.
	/// </summary>
	internal static readonly Dictionary<GridPoint, TimedBlock> FlagReturnTimers = new Dictionary<GridPoint, TimedBlock>();

	/// <summary>
	/// Spawn descriptions keyed by position. UpdateProjectiles looks up each due PendingProjectiles
	/// entry here with the indexer, so the key must be present before the time arrives.
	/// </summary>
	internal static readonly Dictionary<GridPoint, ProjectileSpawn> Projectiles = new Dictionary<GridPoint, ProjectileSpawn>();

	/// <summary>
	/// Pairs of a Projectiles key and the stopwatch time in seconds at which it should spawn.
	/// Entries stay in the list until that time has passed.
	/// </summary>
	internal static readonly List<Tuple<GridPoint, float>> PendingProjectiles = new List<Tuple<GridPoint, float>>();

	/// <summary>
	/// Through SetBlockAt, this holds one GunHandle position and up to ten MuzzleFlash positions. A
	/// key is removed as soon as its list empties, so callers must check ContainsKey before
	/// indexing.
	/// </summary>
	internal static readonly Dictionary<BlockType, List<GridPoint>> GunHandlePositions = new Dictionary<BlockType, List<GridPoint>>();

	/// <summary>
	/// Ordered list of checkpoints. The list index decides the label drawn by
	/// DrawAllCheckpointLabels (index plus one), so a new checkpoint is numbered after all existing
	/// ones.
	/// </summary>
	internal static readonly List<Tuple<GridPoint, CheckpointData>> Checkpoints = new List<Tuple<GridPoint, CheckpointData>>();

	internal static readonly Dictionary<GridPoint, float> RacePowerUpTimers = new Dictionary<GridPoint, float>();

	internal static readonly List<Tuple<List<GridPoint>, List<GridPoint>>> BlockPairs = new List<Tuple<List<GridPoint>, List<GridPoint>>>();

	internal static readonly List<Tuple<List<GridPoint>, List<GridPoint>>> PendingBlockPairs = new List<Tuple<List<GridPoint>, List<GridPoint>>>();

	/// <summary>
	/// Box regions checked by BoxRegion's containment and sphere tests. The list is emptied by
	/// ClearSpecialBlocks and when LoadWorld runs in MeteorSurvival mode.
	/// </summary>
	internal static List<BoxRegion> MeteorBlocks = new List<BoxRegion>();

	/// <summary>
	/// Queued outgoing block edits, one handle per chunk. The key is (chunkX &lt;&lt; 16) + chunkZ,
	/// so chunk coordinates below 65536 on Z never collide. FlushNetworkBlocks drains the queue,
	/// disposes each handle and clears the dictionary.
	/// </summary>
	private static readonly Dictionary<uint, ListPoolHandle> pendingNetworkBlocks = new Dictionary<uint, ListPoolHandle>(250);

	/// <summary>
	/// Textured, vertex-colored effect used as the sprite batch effect for billboarded checkpoint
	/// numbers.
	/// </summary>
	private static BasicEffect labelEffect;

	/// <summary>
	/// Six-vertex buffer forming the two triangles of the checkpoint quad built in
	/// InitializeRendering.
	/// </summary>
	private static VertexBuffer checkpointVertexBuffer;

	/// <summary>
	/// Sized for 12 vertices, which is two quads: enough for DrawBoundary to draw both split planes
	/// at once.
	/// </summary>
	private static VertexBuffer boundaryVertexBuffer;

	/// <summary>
	/// Reused scratch list that DrawBoundary clears and refills each frame before copying it into
	/// boundaryVertexBuffer.
	/// </summary>
	private static List<VertexPositionColor> boundaryVertices;

	/// <summary>
	/// Untextured effect shared by the boundary wall and checkpoint quads. Each draw sets its own
	/// world matrix, color and alpha before applying the pass.
	/// </summary>
	private static BasicEffect shapeEffect;

	internal static MusicPlayer.MusicTrack CurrentMap = MusicPlayer.MusicTrack.ForestOne;

	/// <summary>
	/// The ten block types that ActiveBlockTypes starts from.
	/// </summary>
	internal static BlockType[] DefaultBlockTypes = new[]
	{
		BlockType.XYZ_Balsawood,
		BlockType.XYZ_Lantern,
		BlockType.XYZ_Sand,
		BlockType.XYZ_DirtWRock,
		BlockType.Oak,
		BlockType.XYZ_Redwood,
		BlockType.XYZ_Stone,
		BlockType.XYZ_Brick,
		BlockType.XYZ_Concrete,
		BlockType.XYZ_Steel
	};

	/// <summary>
	/// Overwritten in the static constructor with a copy of DefaultBlockTypes, so changes to it
	/// leave the defaults intact.
	/// </summary>
	internal static BlockType[] ActiveBlockTypes = new BlockType[10];

	internal static int Seed = GameState2.RandomSource.Next();

	internal static Vector4 BackgroundColor = Color.White.ToVector4();

	internal static string MapName = string.Empty;

	/// <summary>
	/// Used by EnsureChunksLoaded to fill any chunk it creates. LoadWorld replaces it with the flat
	/// default or the chosen terrain generator.
	/// </summary>
	internal static GeneratorBase Generator = new FlatGenerator(2, 3, 4, 5);

	/// <summary>
	/// Set by RecalculateWorldBounds from the loaded chunks. X and Z cover whole chunks, and Y runs
	/// from 0 to the chunk height.
	/// </summary>
	internal static BoundingBox WorldBounds;

	internal static Vector3 WorldCenter = Vector3.Zero;

	/// <summary>
	/// Decides which plane DrawBoundary draws and which coordinate AreSpawnsSeparated compares. It
	/// is set by ComputeTeamAnchor.
	/// </summary>
	internal static AxisFlags BoundaryAxes;

	/// <summary>Axes of the line that splits the map between the teams.</summary>
	[Flags]
	internal enum AxisFlags
	{
		None = 0,
		X = 1,
		Z = 2,
		/// <summary>
		/// SplitX, MirrorX and XYZ_X all equal X (1), and SplitZ, MirrorZ, XYZ_Z and YZ_Iron all
		/// equal Z (2), so no test can tell the aliases apart.
		/// </summary>
		SplitX = X,
		SplitZ = Z,
		MirrorX = X,
		MirrorZ = Z,
		XYZ_X = X,
		XYZ_Z = Z,
		YZ_Iron = Z
	}

	/// <summary>
	/// The block under the horizontal center of WorldBounds, with Y fixed at 1. The team split
	/// plane passes half a block past its X or Z.
	/// </summary>
	internal static GridPoint TeamAnchor;

	private static FieldInfo listItemsField;

	/// <summary>
	/// Missing unless both trebuchet colors are registered. It is set by UpdateTrebuchetState.
	/// </summary>
	internal static SpawnStatus TrebuchetState = SpawnStatus.Ok;

	/// <summary>
	/// Holds Missing, NotSeparated or Ok, as worked out by UpdateSpawnState. AreSpawnsSeparated can
	/// also set it to NotSeparated on its own.
	/// </summary>
	internal static SpawnStatus SpawnState = SpawnStatus.Ok;

	/// <summary>
	/// Running count of non-air blocks above y = 0. SetBlockAt only updates it while paused,
	/// outside replays and with chat open, so it is only kept under those conditions.
	/// </summary>
	internal static int SolidBlockCount;

	/// <summary>
	/// Running sum of TileTable weights for the same blocks SolidBlockCount counts, changed under
	/// the same conditions.
	/// </summary>
	internal static int SolidBlockWeight;

	/// <summary>
	/// Scratch list of due timer keys, so FlagReturnTimers is not changed while it is being
	/// enumerated.
	/// </summary>
	private static readonly List<GridPoint> expiredFlagTimers = new List<GridPoint>();

	/// <summary>
	/// Sizes ActiveBlockTypes to the default list and copies the defaults in.
	/// </summary>
	static WorldManager()
	{
		ActiveBlockTypes = new BlockType[DefaultBlockTypes.Length];
		DefaultBlockTypes.CopyTo(ActiveBlockTypes, 0);
	}

	/// <summary>
	/// Starts a fresh empty world and empties every registry except MeteorBlocks. It then re-adds
	/// the four spawn lists and two capture lists, because later code indexes those keys without
	/// checking. Queued network edits are dropped without being disposed or sent.
	/// </summary>
	internal static void ResetCollections()
	{
		World = new ChunkMap();
		SpawnPoints.Clear();
		SpawnPoints.Add(BlockType.XYZ_RedSpawn, new List<GridPoint>());
		SpawnPoints.Add(BlockType.XYZ_BlueSpawn, new List<GridPoint>());
		SpawnPoints.Add(BlockType.XYZ_MonsterSpawn, new List<GridPoint>());
		SpawnPoints.Add(BlockType.XYZ_Spleef, new List<GridPoint>());
		FlagCapturePoints.Clear();
		FlagCapturePoints.Add(BlockType.XYZ_RedFlag, new List<GridPoint>());
		FlagCapturePoints.Add(BlockType.XYZ_BlueFlag, new List<GridPoint>());
		FlagPositions.Clear();
		TrebuchetPositions.Clear();
		FlagReturnTimers.Clear();
		Projectiles.Clear();
		PendingProjectiles.Clear();
		GunHandlePositions.Clear();
		Checkpoints.Clear();
		RacePowerUpTimers.Clear();
		BlockPairs.Clear();
		PendingBlockPairs.Clear();
		pendingNetworkBlocks.Clear();
	}

	/// <summary>
	/// Calls generate for a square of grid points around (1000, 0, 1000), covering 1000 - radius to
	/// 1000 + radius inclusive on X and Z. That is (2r+1)² calls: radius 2 gives X and Z 998..1002,
	/// 25 calls. The returned chunks are ignored.
	/// </summary>
	internal static void ForEachBlockInRadius(Func<GridPoint, Chunk> generate, uint radius)
	{
		for (uint x = 1000u - radius; x < 1000u + radius + 1u; x++)
		{
			for (uint z = 1000u - radius; z < 1000u + radius + 1u; z++)
			{
				generate(new GridPoint(x, 0u, z));
			}
		}
	}

	/// <summary>
	/// Calls generate over width × depth grid points around 1000, and moves the loading bar from 0
	/// to 25 as it goes. For width 5, X runs from 1000 - 3 = 997 up to but not including 1000 + 2,
	/// which is 997..1001, five columns.
	/// </summary>
	internal static void ForEachBlockInRect(Func<GridPoint, Chunk> generate, uint width, uint depth)
	{
		int count = 0;
		for (uint x = 1000u - (width + 1u) / 2u; x < 1000u + width / 2u; x++)
		{
			for (uint z = 1000u - (depth + 1u) / 2u; z < 1000u + depth / 2u; z++)
			{
				count++;
				generate(new GridPoint(x, 0u, z));
				// Maps the fraction done onto 0..25. After 10 of 40 calls the bar reads (int)(0.25
				// × 25) = 6.
				GameContext.GetGame().LoadingProgress = (int)(count / (float)(width * depth) * 25f);
			}
		}
		// Sets exactly 25 at the end, since truncation in the loop can leave the bar one short.
		GameContext.GetGame().LoadingProgress = 25;
	}

	/// <summary>
	/// Visits every grid point in the rectangle spanned by the loaded chunk positions, including
	/// holes between chunks. With no chunks the minimums stay at uint.MaxValue and the maximums at
	/// 0, so no call is made.
	/// </summary>
	internal static void ForEachBlockInLoadedArea(Func<GridPoint, Chunk> generate)
	{
		uint minX = uint.MaxValue;
		uint minZ = uint.MaxValue;
		uint maxX = 0u;
		uint maxZ = 0u;
		foreach (Chunk chunk in World.Values)
		{
			if (chunk.Position.X > maxX)
			{
				maxX = chunk.Position.X;
			}
			if (chunk.Position.Z > maxZ)
			{
				maxZ = chunk.Position.Z;
			}
			if (chunk.Position.X < minX)
			{
				minX = chunk.Position.X;
			}
			if (chunk.Position.Z < minZ)
			{
				minZ = chunk.Position.Z;
			}
		}
		for (uint x = minX; x <= maxX; x++)
		{
			for (uint z = minZ; z <= maxZ; z++)
			{
				generate(new GridPoint(x, 0u, z));
			}
		}
	}

	/// <summary>
	/// Works like ForEachBlockInLoadedArea but moves the loading bar from its current value toward
	/// targetProgress, then pins it there at the end.
	/// </summary>
	internal static void ForEachBlockWithProgress(Func<GridPoint, Chunk> generate, int targetProgress)
	{
		int startProgress = GameContext.GetGame().LoadingProgress;
		uint minX = uint.MaxValue;
		uint minZ = uint.MaxValue;
		uint maxX = 0u;
		uint maxZ = 0u;
		foreach (Chunk chunk in World.Values)
		{
			if (chunk.Position.X > maxX)
			{
				maxX = chunk.Position.X;
			}
			if (chunk.Position.Z > maxZ)
			{
				maxZ = chunk.Position.Z;
			}
			if (chunk.Position.X < minX)
			{
				minX = chunk.Position.X;
			}
			if (chunk.Position.Z < minZ)
			{
				minZ = chunk.Position.Z;
			}
		}
		int count = 0;
		for (uint x = minX; x <= maxX; x++)
		{
			for (uint z = minZ; z <= maxZ; z++)
			{
				count++;
				generate(new GridPoint(x, 0u, z));
				// Math.Min stops the interpolated value from ever passing targetProgress.
				GameContext.GetGame().LoadingProgress = Math.Min(startProgress + (int)(count / (float)((maxX - minX) * (maxZ - minZ)) * (targetProgress - startProgress)), targetProgress);
			}
		}
		GameContext.GetGame().LoadingProgress = targetProgress;
	}

	/// <summary>
	/// Truncates each float coordinate to uint before looking up the block.
	/// </summary>
	internal static BlockState GetBlockAt(Vector3 position)
	{
		return GetBlock((uint)position.X, (uint)position.Y, (uint)position.Z);
	}

	internal static BlockState GetBlockAtPosition(GridPoint position)
	{
		return GetBlock(position.X, position.Y, position.Z);
	}

	/// <summary>
	/// Leaves block unchanged and returns false when the position is above chunk height or its
	/// chunk is absent. Otherwise it reads the block through the chunk's local coordinates.
	/// </summary>
	internal static bool TryGetBlock(Vector3 position, ref BlockState block)
	{
		uint x = (uint)position.X;
		uint y = (uint)position.Y;
		uint z = (uint)position.Z;
		if (IsPositionLoaded(x, y, z))
		{
			Chunk chunk = World.GetCell(x / Chunk.ChunkSize.X, z / Chunk.ChunkSize.Z);
			block = chunk.GetLocalBlock((byte)(x % Chunk.ChunkSize.X), (byte)(y % Chunk.ChunkSize.Y), (byte)(z % Chunk.ChunkSize.Z), false);
			return true;
		}
		return false;
	}

	internal static Chunk GetChunkAt(Vector3 position)
	{
		uint x = (uint)position.X;
		uint z = (uint)position.Z;
		return GetChunk(x, z);
	}

	internal static Chunk GetChunkAtPosition(GridPoint position)
	{
		return GetChunk(position.X, position.Z);
	}

	/// <summary>
	/// Converts block coordinates to a chunk cell and returns whatever the map holds there.
	/// EnsureChunksLoaded treats a null from GetCell as an absent chunk.
	/// </summary>
	internal static Chunk GetChunk(uint x, uint z)
	{
		uint chunkX = x / Chunk.ChunkSize.X;
		uint chunkZ = z / Chunk.ChunkSize.Z;
		Chunk chunk = World.GetCell(chunkX, chunkZ);
		return chunk;
	}

	/// <summary>
	/// Chunk cell of a world position, with Y always 0.
	/// </summary>
	internal static GridPoint GetChunkIndex(Vector3 position)
	{
		return new GridPoint((uint)position.X / Chunk.ChunkSize.X, 0u, (uint)position.Z / Chunk.ChunkSize.Z);
	}

	/// <summary>
	/// World coordinates of the chunk's lowest corner. Since the index Y is 0, the origin Y is 0
	/// too.
	/// </summary>
	internal static GridPoint GetChunkOrigin(Vector3 position)
	{
		GridPoint index = GetChunkIndex(position);
		return new GridPoint(index.X * Chunk.ChunkSize.X, index.Y * Chunk.ChunkSize.Y, index.Z * Chunk.ChunkSize.Z);
	}

	/// <summary>
	/// Returns BlockState.Lit for positions that are not loaded or lie above chunk height. Y is
	/// passed through without a modulo, because IsPositionLoaded has already checked it is below
	/// the chunk height.
	/// </summary>
	internal static BlockState GetBlock(uint x, uint y, uint z)
	{
		if (IsPositionLoaded(x, y, z))
		{
			Chunk chunk = World.GetCell(x / Chunk.ChunkSize.X, z / Chunk.ChunkSize.Z);
			return chunk.GetLocalBlock((byte)(x % Chunk.ChunkSize.X), (byte)y, (byte)(z % Chunk.ChunkSize.Z), false);
		}
		return BlockState.Lit;
	}

	/// <summary>
	/// Offset inside the chunk for each axis, taken as the remainder after dividing by the chunk
	/// size.
	/// </summary>
	internal static BlockOffset GetLocalBlockCoords(Vector3 position)
	{
		return new BlockOffset((byte)((uint)position.X % Chunk.ChunkSize.X), (byte)((uint)position.Y % Chunk.ChunkSize.Y), (byte)((uint)position.Z % Chunk.ChunkSize.Z));
	}

	/// <summary>
	/// Packs every queued block edit into ReliableOrdered messages on channel 1. Each message
	/// starts with a zero byte and the local team id. Then, for each chunk group, it writes the
	/// chunk cell X, the chunk cell Z (the handle's CellY), a count byte and that many four-byte
	/// entries. A message is sent once it comes within 9 bytes of the MTU, otherwise the next group
	/// is appended to it.
	/// </summary>
	internal static void FlushNetworkBlocks()
	{
		if (pendingNetworkBlocks.Count > 0)
		{
			NetOutgoingMessage message = null;
			foreach (ListPoolHandle handle in pendingNetworkBlocks.Values)
			{
				int sent = 0;
				while (sent < handle.Items.Count)
				{
					if (message == null)
					{
						message = GameContext.Session.CreateOutgoingMessage();
						message.Write((byte)0);
						message.Write(GameContext.Session.GetLocalTeamId());
					}
					// Each group is limited to 255 entries and to the room left in the message at
					// four bytes each. With an MTU of 1408 and 100 bytes written, (1408 - 7 - 100)
					// / 4 = 325, so the 255 cap applies.
					byte count = (byte)Math.Min(Math.Min(255, handle.Items.Count - sent), (GameContext.Session.Client.Configuration.MaximumTransmissionUnit - 7 - message.LengthBytes) / 4);
					message.Write(handle.CellX);
					message.Write(handle.CellY);
					message.Write(count);
					for (int i = 0; i < count; i++)
					{
						PackedBytes packed = handle.Items[i + sent];
						// Local X goes in the high nibble and local Z in the low nibble, for
						// example x 3, z 9 gives 0x39. This packing keeps X and Z apart only when
						// both are below 16.
						byte position = (byte)((packed.Component1 << 4) + packed.Component3);
						message.Write(position);
						message.Write(packed.Component2);
						message.Write(packed.Component4);
						message.Write(packed.Component5);
					}
					sent += count;
					if (message.LengthBytes > GameContext.Session.Client.Configuration.MaximumTransmissionUnit - 9)
					{
						GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 1);
						message = null;
					}
				}
			}
			if (message != null)
			{
				GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 1);
			}
			// Handles are disposed only after every message is built, because the loop above reads
			// their Items.
			foreach (ListPoolHandle handle in pendingNetworkBlocks.Values)
			{
				handle.Dispose();
			}
			pendingNetworkBlocks.Clear();
		}
	}

	/// <summary>
	/// Does not touch World. It queues the block, or every cell of a shape, for FlushNetworkBlocks
	/// to send. The rotation value is halved and added to the block's orientation modulo 4:
	/// orientation 3 with rotation 4 becomes (3 + 2) % 4 = 1.
	/// </summary>
	internal static void PlaceBlock(uint x, uint y, uint z, BlockState block, BlockFace shape, BlastFlags rotation, bool recordChange)
	{
		block.SetOrientation((byte)((block.GetOrientation() + (byte)rotation / 2) % 4));
		// BlockFace.One means a single block at (x, y, z), with no shape expansion or rotation.
		if (shape == BlockFace.One)
		{
			uint key = (x / Chunk.ChunkSize.X << 16) + z / Chunk.ChunkSize.Z;
			if (!pendingNetworkBlocks.ContainsKey(key))
			{
				pendingNetworkBlocks.Add(key, new ListPoolHandle((short)(x / Chunk.ChunkSize.X), (short)(z / Chunk.ChunkSize.Z)));
			}
			pendingNetworkBlocks[key].Items.Add(new PackedBytes((byte)(x % Chunk.ChunkSize.X), (byte)(y % Chunk.ChunkSize.Y), (byte)(z % Chunk.ChunkSize.Z), (byte)block.Type, block.flags));
		}
		else
		{
			// X and Z run over a centered range 1 - size to size - 1, and Y runs up from 0 (or
			// from Y up to -1 when Y is negative). Shape (2, 3, 2) gives X and Z -1..1 and Y 0..2,
			// which is 27 candidates filtered by IsInsideShape and then rotated.
			for (int offsetX = 1 - shape.X; offsetX < shape.X; offsetX++)
			{
				for (int offsetY = shape.Y < 0 ? shape.Y : 0; offsetY < (shape.Y > 0 ? shape.Y : 1); offsetY++)
				{
					for (int offsetZ = 1 - shape.Z; offsetZ < shape.Z; offsetZ++)
					{
						if (GameScreen.IsInsideShape(shape, offsetX, offsetY, offsetZ))
						{
							BlockFace offset = GameScreen.RotateOffset(rotation, new BlockFace(offsetX, offsetY, offsetZ));
							GridPoint target = new GridPoint((uint)(x + offset.X), (uint)(y + offset.Y), (uint)(z + offset.Z));
							uint key = (target.X / Chunk.ChunkSize.X << 16) + target.Z / Chunk.ChunkSize.Z;
							if (!pendingNetworkBlocks.ContainsKey(key))
							{
								pendingNetworkBlocks.Add(key, new ListPoolHandle((short)(target.X / Chunk.ChunkSize.X), (short)(target.Z / Chunk.ChunkSize.Z)));
							}
							pendingNetworkBlocks[key].Items.Add(new PackedBytes((byte)(target.X % Chunk.ChunkSize.X), (byte)(target.Y % Chunk.ChunkSize.Y), (byte)(target.Z % Chunk.ChunkSize.Z), (byte)block.Type, block.flags));
						}
					}
				}
			}
		}
		// Each position counts only once per session through BlockPositions. Because World has not
		// been written yet, the block read here is still the old one.
		if (recordChange)
		{
			GridPoint position = new GridPoint(x, y, z);
			if (!GameContext.Session.BlockPositions.Contains(position))
			{
				GameContext.Session.BlockPositions.Add(position);
				BlockState previous = GetBlockAtPosition(position);
				// Credits a destroyed block only when air replaces a non-air block.
				if (TileTable.Tiles[(int)block.Type].IsAir && !TileTable.Tiles[(int)previous.Type].IsAir)
				{
					GameContext.Session.GetLocalPlayer().OnBlockDestroyed(position);
					GameContext.Session.GetLocalPlayer().Statistics.BlocksDestroyed++;
				}
				if (block.Type == BlockType.XYZ_RedTeamBlock || block.Type == BlockType.XYZ_BlueTeamBlock)
				{
					GameContext.Session.GetLocalPlayer().OnTeamBlockPlaced(position);
				}
			}
		}
	}

	internal static void PlaceBlockAt(GridPoint position, BlockState block, BlockFace shape, BlastFlags rotation, bool recordChange)
	{
		PlaceBlock(position.X, position.Y, position.Z, block, shape, rotation, recordChange);
	}

	internal static void SetBlock(GridPoint position, BlockState block)
	{
		SetBlockAt(position.X, position.Y, position.Z, block);
	}

	/// <summary>
	/// Writes a block into the world and keeps related state consistent. The registry updates below
	/// run only while paused and outside a replay. Returning early for a duplicate flag, trebuchet
	/// or gun handle means the chunk is left unchanged. After the write it removes a supported
	/// block above a non-solid one and marks the chunk, and any touched neighbor, for rebuild.
	/// </summary>
	internal static void SetBlockAt(uint x, uint y, uint z, BlockState block)
	{
		if (IsPositionLoaded(x, y, z))
		{
			Chunk chunk = World.GetCell(x / Chunk.ChunkSize.X, z / Chunk.ChunkSize.Z);
			byte localX = (byte)(x % Chunk.ChunkSize.X);
			byte localY = (byte)(y % Chunk.ChunkSize.Y);
			byte localZ = (byte)(z % Chunk.ChunkSize.Z);
			BlockState previous = GetBlock(x, y, z);
			if (GameState.IsPaused)
			{
				if (!GameContext.Session.IsReplay)
				{
					// Registry entries of the old block are dropped only when its type actually
					// changes. Rewriting the same type keeps them.
					if (previous.Type != block.Type)
					{
						if (previous.Type == BlockType.XYZ_RedSpawn || previous.Type == BlockType.XYZ_BlueSpawn || previous.Type == BlockType.XYZ_MonsterSpawn || previous.Type == BlockType.XYZ_Spleef)
						{
							SpawnPoints[previous.Type].Remove(new GridPoint(x, y, z));
						}
						else if (previous.Type == BlockType.XYZ_RedFlag || previous.Type == BlockType.XYZ_BlueFlag)
						{
							if (FlagPositions.ContainsKey(previous.Type))
							{
								FlagPositions.Remove(previous.Type);
							}
						}
						else if (previous.Type == BlockType.XYZ_RedFlagCapture || previous.Type == BlockType.XYZ_BlueFlagCapture)
						{
							// Capture blocks are filed under their flag's key, so red capture maps
							// to XYZ_RedFlag.
							FlagCapturePoints[previous.Type == BlockType.XYZ_RedFlagCapture ? BlockType.XYZ_RedFlag : BlockType.XYZ_BlueFlag].Remove(new GridPoint(x, y, z));
						}
						else if (previous.Type == BlockType.XYZ_RedTrebuchet || previous.Type == BlockType.XYZ_BlueTrebuchet)
						{
							if (TrebuchetPositions.ContainsKey(previous.Type))
							{
								TrebuchetPositions.Remove(previous.Type);
							}
						}
						else if ((previous.Type == BlockType.XYZ_GunHandle || previous.Type == BlockType.XYZ_MuzzleFlash) && GunHandlePositions.ContainsKey(previous.Type))
						{
							GunHandlePositions[previous.Type].Remove(new GridPoint(x, y, z));
							if (GunHandlePositions[previous.Type].Count == 0)
							{
								GunHandlePositions.Remove(previous.Type);
							}
						}
						else if (previous.Type == BlockType.XYZ_Checkpoint)
						{
							GridPoint position = new GridPoint(x, y, z);
							for (int i = 0; i < Checkpoints.Count; i++)
							{
								if (Checkpoints[i].Item1 == position)
								{
									Checkpoints.RemoveAt(i);
									break;
								}
							}
						}
					}
					if ((block.Type == BlockType.XYZ_RedSpawn || block.Type == BlockType.XYZ_BlueSpawn || block.Type == BlockType.XYZ_MonsterSpawn || block.Type == BlockType.XYZ_Spleef) && !SpawnPoints[block.Type].Contains(new GridPoint(x, y, z)))
					{
						SpawnPoints[block.Type].Add(new GridPoint(x, y, z));
					}
					else if (block.Type == BlockType.XYZ_RedFlag || block.Type == BlockType.XYZ_BlueFlag)
					{
						if (!FlagPositions.ContainsKey(block.Type))
						{
							FlagPositions.Add(block.Type, new GridPoint(x, y, z));
						}
						else if (FlagPositions[block.Type] != new GridPoint(x, y, z))
						{
							return;
						}
					}
					else if (block.Type == BlockType.XYZ_RedFlagCapture || block.Type == BlockType.XYZ_BlueFlagCapture)
					{
						BlockType flag = block.Type == BlockType.XYZ_RedFlagCapture ? BlockType.XYZ_RedFlag : BlockType.XYZ_BlueFlag;
						if (!FlagCapturePoints[flag].Contains(new GridPoint(x, y, z)))
						{
							FlagCapturePoints[flag].Add(new GridPoint(x, y, z));
						}
					}
					else if (block.Type == BlockType.XYZ_RedTrebuchet || block.Type == BlockType.XYZ_BlueTrebuchet)
					{
						if (!TrebuchetPositions.ContainsKey(block.Type))
						{
							TrebuchetPositions.Add(block.Type, new GridPoint(x, y, z));
						}
						else if (TrebuchetPositions[block.Type] != new GridPoint(x, y, z))
						{
							return;
						}
					}
					else if (block.Type == BlockType.XYZ_GunHandle || block.Type == BlockType.XYZ_MuzzleFlash)
					{
						if (!GunHandlePositions.ContainsKey(block.Type))
						{
							GunHandlePositions.Add(block.Type, new List<GridPoint>());
							GunHandlePositions[block.Type].Add(new GridPoint(x, y, z));
						}
						else if (!GunHandlePositions[block.Type].Contains(new GridPoint(x, y, z)))
						{
							// A further MuzzleFlash is accepted while fewer than ten are
							// registered. Any further GunHandle, or an eleventh MuzzleFlash, is
							// refused without writing.
							if (block.Type == BlockType.XYZ_MuzzleFlash && GunHandlePositions[block.Type].Count < 10)
							{
								GunHandlePositions[block.Type].Add(new GridPoint(x, y, z));
							}
							else
							{
								return;
							}
						}
					}
					else if (block.Type == BlockType.XYZ_Checkpoint)
					{
						// Writing a checkpoint again at a known position replaces its data in
						// place, keeping its number. A new position is appended and gets the next
						// number.
						bool found = false;
						GridPoint position = new GridPoint(x, y, z);
						for (int i = 0; i < Checkpoints.Count; i++)
						{
							if (Checkpoints[i].Item1 == position)
							{
								found = true;
								CheckpointData data = new CheckpointData();
								data.Orientation = block.GetOrientation();
								data.Scale = GridPoint.One;
								Checkpoints[i] = Tuple.Create<GridPoint, CheckpointData>(position, data);
								break;
							}
						}
						if (!found)
						{
							CheckpointData data = new CheckpointData();
							data.Orientation = block.GetOrientation();
							data.Scale = GridPoint.One;
							Checkpoints.Add(Tuple.Create<GridPoint, CheckpointData>(position, data));
						}
					}
					// Solid counters change only with chat open and above the bottom layer. Air to
					// solid adds one block and its weight, and solid to solid swaps one weight for
					// the other.
					if (GameContext.Session.IsChatOpen && y > 0u)
					{
						if (!TileTable.Tiles[(int)previous.Type].IsAir)
						{
							SolidBlockCount--;
							SolidBlockWeight -= (int)TileTable.Tiles[(int)previous.Type].Weight;
						}
						if (!TileTable.Tiles[(int)block.Type].IsAir)
						{
							SolidBlockCount++;
							SolidBlockWeight += (int)TileTable.Tiles[(int)block.Type].Weight;
						}
					}
				}
			}
			// Only Type and flags are carried into the stored state.
			chunk.SetBlockNow(localX, localY, localZ, new BlockState(block.Type) { flags = block.flags });
			GameContext.Session.IsPlayingIntro = true;
			// Removing support clears the block above. The recursive call repeats the check one
			// level higher, so a stack of blocks that need support falls away until a block that
			// doesn't need support, or the top of the chunk, stops it.
			if (!TileTable.Tiles[(int)block.Type].IsSolid && TileTable.Tiles[(int)GetBlock(x, y + 1u, z).Type].NeedsSupport)
			{
				SetBlockAt(x, y + 1u, z, BlockState.Empty);
			}
			// Only a Ready chunk is marked Dirty, so chunks still being generated keep their
			// state.
			if (chunk.State == ChunkState.Ready)
			{
				chunk.State = ChunkState.Dirty;
			}
			// An edit on a chunk edge also dirties the neighbor on that side, whose faces next to
			// this block may change.
			if (localX == 0 && chunk.NeighborEast != null && chunk.NeighborEast.State == ChunkState.Ready)
			{
				chunk.NeighborEast.State = ChunkState.Dirty;
			}
			if (localX == Chunk.MaxLocal.X && chunk.NeighborWest != null && chunk.NeighborWest.State == ChunkState.Ready)
			{
				chunk.NeighborWest.State = ChunkState.Dirty;
			}
			if (localZ == 0 && chunk.NeighborSouth != null && chunk.NeighborSouth.State == ChunkState.Ready)
			{
				chunk.NeighborSouth.State = ChunkState.Dirty;
			}
			if (localZ == Chunk.MaxLocal.Z && chunk.NeighborNorth != null && chunk.NeighborNorth.State == ChunkState.Ready)
			{
				chunk.NeighborNorth.State = ChunkState.Dirty;
			}
		}
	}

	internal static void SetBlockLight(GridPoint position, byte light)
	{
		SetBlockLightAt(position.X, position.Y, position.Z, light);
	}

	/// <summary>
	/// Sets the light level at a world position. Unloaded or out-of-height positions are ignored.
	/// </summary>
	internal static void SetBlockLightAt(uint x, uint y, uint z, byte light)
	{
		if (IsPositionLoaded(x, y, z))
		{
			Chunk chunk = World.GetCell(x / Chunk.ChunkSize.X, z / Chunk.ChunkSize.Z);
			byte localX = (byte)(x % Chunk.ChunkSize.X);
			byte localY = (byte)(y % Chunk.ChunkSize.Y);
			byte localZ = (byte)(z % Chunk.ChunkSize.Z);
			chunk.SetLightLevel(localX, localY, localZ, light);
		}
	}

	/// <summary>
	/// A position counts as loaded when it is below chunk height and its chunk cell is in the map.
	/// </summary>
	internal static bool IsPositionLoaded(uint x, uint y, uint z)
	{
		if (y >= Chunk.ChunkSize.Y)
		{
			return false;
		}
		return World.ContainsKey(World.PackKey(x / Chunk.ChunkSize.X, z / Chunk.ChunkSize.Z));
	}

	/// <summary>
	/// Adds up, per axis, how far the position lies past WorldBounds. With bounds 0..64 on every
	/// axis, (-2, 70, 10) gives 2 + 6 + 0 = 8. A NaN coordinate fails every comparison, so the
	/// final check turns that case into infinity instead of 0.
	/// </summary>
	internal static float DistanceOutsideBounds(Vector3 position)
	{
		float distance = 0f;
		if (position.X < WorldBounds.Min.X)
		{
			distance += WorldBounds.Min.X - position.X;
		}
		else if (position.X > WorldBounds.Max.X)
		{
			distance += position.X - WorldBounds.Max.X;
		}
		if (position.Y < WorldBounds.Min.Y)
		{
			distance += WorldBounds.Min.Y - position.Y;
		}
		else if (position.Y > WorldBounds.Max.Y)
		{
			distance += position.Y - WorldBounds.Max.Y;
		}
		if (position.Z < WorldBounds.Min.Z)
		{
			distance += WorldBounds.Min.Z - position.Z;
		}
		else if (position.Z > WorldBounds.Max.Z)
		{
			distance += position.Z - WorldBounds.Max.Z;
		}
		if (float.IsNaN(position.X) || float.IsNaN(position.Y) || float.IsNaN(position.Z))
		{
			distance = float.PositiveInfinity;
		}
		return distance;
	}

	/// <summary>
	/// Writes every registered spawn, capture point, flag and trebuchet back into the world through
	/// SetBlock. Capture lists are keyed by flag, so they are mapped back to capture block types.
	/// </summary>
	internal static void RestoreSpecialBlocks()
	{
		foreach (KeyValuePair<BlockType, List<GridPoint>> entry in SpawnPoints)
		{
			foreach (GridPoint position in entry.Value)
			{
				SetBlock(position, new BlockState(entry.Key));
			}
		}
		foreach (KeyValuePair<BlockType, List<GridPoint>> entry in FlagCapturePoints)
		{
			foreach (GridPoint position in entry.Value)
			{
				SetBlock(position, new BlockState(entry.Key == BlockType.XYZ_RedFlag ? BlockType.XYZ_RedFlagCapture : BlockType.XYZ_BlueFlagCapture));
			}
		}
		if (FlagPositions.ContainsKey(BlockType.XYZ_RedFlag))
		{
			SetBlock(FlagPositions[BlockType.XYZ_RedFlag], new BlockState(BlockType.XYZ_RedFlag));
		}
		if (FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag))
		{
			SetBlock(FlagPositions[BlockType.XYZ_BlueFlag], new BlockState(BlockType.XYZ_BlueFlag));
		}
		if (TrebuchetPositions.ContainsKey(BlockType.XYZ_RedTrebuchet))
		{
			SetBlock(TrebuchetPositions[BlockType.XYZ_RedTrebuchet], new BlockState(BlockType.XYZ_RedTrebuchet));
		}
		if (TrebuchetPositions.ContainsKey(BlockType.XYZ_BlueTrebuchet))
		{
			SetBlock(TrebuchetPositions[BlockType.XYZ_BlueTrebuchet], new BlockState(BlockType.XYZ_BlueTrebuchet));
		}
	}

	/// <summary>
	/// Keeps a red or blue spawn registered when the flag area is about to overwrite its block. It
	/// adds the position without checking for duplicates.
	/// </summary>
	private static void RecordSpawnAt(Vector3 position)
	{
		BlockState block = GetBlockAt(position);
		if (block.Type == BlockType.XYZ_BlueSpawn || block.Type == BlockType.XYZ_RedSpawn)
		{
			SpawnPoints[block.Type].Add(new GridPoint((uint)position.X, (uint)position.Y, (uint)position.Z));
		}
	}

	/// <summary>
	/// Clears the registries, then scans every block of every chunk to refill them for the current
	/// game mode. Marker blocks not used by the mode are blanked, and spawn markers are replaced by
	/// XYZ_None keeping their orientation. FlagReturnTimers are cleared only in Onslaught.
	/// </summary>
	internal static void RebuildSpecialBlocks()
	{
		foreach (List<GridPoint> points in SpawnPoints.Values)
		{
			points.Clear();
		}
		FlagPositions.Clear();
		foreach (List<GridPoint> points in FlagCapturePoints.Values)
		{
			points.Clear();
		}
		TrebuchetPositions.Clear();
		if (GameState.Session.Mode == GameMode.Onslaught)
		{
			FlagReturnTimers.Clear();
		}
		RacePowerUpTimers.Clear();
		foreach (Chunk chunk in World.Values)
		{
			for (int i = 0; i < chunk.Blocks.Length; i++)
			{
				BlockType type = chunk.Blocks[i].Type;
				if (type == BlockType.XYZ_BlueSpawn || type == BlockType.XYZ_RedSpawn)
				{
					SpawnPoints[type].Add(chunk.ToWorldPosition(i));
					BlockState empty = new BlockState(BlockType.XYZ_None);
					empty.SetOrientation(chunk.Blocks[i].GetOrientation());
					SetBlock(chunk.ToWorldPosition(i), empty);
					chunk.State = ChunkState.Generated;
				}
				else if (type == BlockType.XYZ_BlueFlag || type == BlockType.XYZ_RedFlag)
				{
					if (!FlagPositions.ContainsKey(type))
					{
						// Only the first flag of each color found in scan order is kept. Later
						// ones are cleared in the else branches.
						FlagPositions.Add(type, chunk.ToWorldPosition(i));
						if (GameState.Session.Mode == GameMode.CaptureTheFlag)
						{
							GridPoint flag = chunk.ToWorldPosition(i);
							// Offsets -2..1 lay out a 4 × 4 capture pad around the flag. Cells
							// that would fall below coordinate 0 are skipped: a flag at X 1 gets
							// pad columns 0, 1 and 2 only.
							for (int offsetX = -2; offsetX <= 1; offsetX++)
							{
								if ((long)flag.X + offsetX >= 0L)
								{
									for (int offsetZ = -2; offsetZ <= 1; offsetZ++)
									{
										if ((long)flag.Z + offsetZ >= 0L)
										{
											GridPoint capture = new GridPoint(flag.X + (uint)offsetX, flag.Y, flag.Z + (uint)offsetZ);
											FlagCapturePoints[type].Add(capture);
											BlockState captureBlock = type == BlockType.XYZ_RedFlag ? new BlockState(BlockType.XYZ_RedFlagCapture) : new BlockState(BlockType.XYZ_BlueFlagCapture);
											captureBlock.SetOpen(true);
											RecordSpawnAt(capture.ToVector3());
											SetBlock(capture, captureBlock);
											// The block under each pad cell keeps its other state
											// but becomes an open flag platform. Any spawn there
											// is recorded first so it is not lost.
											if (capture.Y > 0u)
											{
												GridPoint below = new GridPoint(capture.X, capture.Y - 1u, capture.Z);
												BlockState platform = GetBlock(below.X, below.Y, below.Z);
												platform.SetOpen(true);
												platform.Type = BlockType.XYZ_FlagPlatform;
												RecordSpawnAt(below.ToVector3());
												SetBlock(below, platform);
											}
										}
									}
								}
							}
						}
						else
						{
							SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
						}
					}
					else
					{
						SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
					}
				}
				else if (type == BlockType.XYZ_RedFlagCapture || type == BlockType.XYZ_BlueFlagCapture)
				{
					if (GameState.Session.Mode == GameMode.CaptureTheFlag)
					{
						FlagCapturePoints[type == BlockType.XYZ_RedFlagCapture ? BlockType.XYZ_RedFlag : BlockType.XYZ_BlueFlag].Add(chunk.ToWorldPosition(i));
						chunk.Blocks[i].SetOpen(true);
					}
					else
					{
						SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
					}
				}
				else if (type == BlockType.XYZ_MonsterSpawn)
				{
					if (GameState.Session.Mode == GameMode.Onslaught)
					{
						SpawnPoints[BlockType.XYZ_MonsterSpawn].Add(chunk.ToWorldPosition(i));
					}
					SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
				}
				else if (type == BlockType.XYZ_RedTrebuchet || type == BlockType.XYZ_BlueTrebuchet)
				{
					if (GameState.Session.Mode == GameMode.SiegeMode && !TrebuchetPositions.ContainsKey(type))
					{
						TrebuchetPositions.Add(type, chunk.ToWorldPosition(i));
					}
					SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
				}
				else if (type == BlockType.XYZ_Spleef)
				{
					if (GameState.Session.Mode == GameMode.Spleef)
					{
						SpawnPoints[BlockType.XYZ_Spleef].Add(chunk.ToWorldPosition(i));
					}
					SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
				}
				else if (GameState.Session.Mode == GameMode.Onslaught)
				{
					if (chunk.Blocks[i].IsOpen() || chunk.Blocks[i].IsPowered())
					{
						SetBlock(chunk.ToWorldPosition(i), new BlockState(type));
					}
				}
				else if (type == BlockType.XYZ_Checkpoint)
				{
					SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
				}
				else if (type == BlockType.XYZ_RacePowerUp)
				{
					if (GameState.Session.Mode == GameMode.Race && GameState.Session.PowerUpsEnabled)
					{
						// Registers the power-up as present with timer 0. Each position is visited
						// once after the clear above, so Add meets no duplicate.
						RacePowerUpTimers.Add(chunk.ToWorldPosition(i), 0f);
					}
					else
					{
						SetBlock(chunk.ToWorldPosition(i), BlockState.Empty);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the center has a negative coordinate or no solid block overlaps the
	/// sphere. Otherwise it returns the deepest penetration vector, pointing from the center into
	/// the block, with length radius minus distance. Center (5.5, 2.3, 5.5), radius 0.5, solid
	/// block y 1..2 gives (0, -0.2, 0).
	/// </summary>
	public static Vector3? GetSphereContactNormal(BoundingSphere sphere, bool option)
	{
		if (sphere.Center.X < 0f || sphere.Center.Y < 0f || sphere.Center.Z < 0f)
		{
			return null;
		}
		Vector3 correction = Vector3.Zero;
		bool hit = false;
		GridPoint min = new GridPoint((uint)Math.Floor((double)(sphere.Center.X - sphere.Radius)), (uint)Math.Floor((double)(sphere.Center.Y - sphere.Radius)), (uint)Math.Floor((double)(sphere.Center.Z - sphere.Radius)));
		GridPoint max = new GridPoint((uint)Math.Floor((double)(sphere.Center.X + sphere.Radius)), (uint)Math.Floor((double)(sphere.Center.Y + sphere.Radius)), (uint)Math.Floor((double)(sphere.Center.Z + sphere.Radius)));
		float radiusSquared = sphere.Radius * sphere.Radius;
		for (uint x = min.X; x <= max.X; x++)
		{
			for (uint y = min.Y; y <= max.Y; y++)
			{
				for (uint z = min.Z; z <= max.Z; z++)
				{
					// Clamps the center into the unit cube of block (x, y, z) to get that block's
					// closest point to the sphere.
					Vector3 closest = new Vector3(MathHelper.Clamp(sphere.Center.X, (float)x, (float)(x + 1u)), MathHelper.Clamp(sphere.Center.Y, (float)y, (float)(y + 1u)), MathHelper.Clamp(sphere.Center.Z, (float)z, (float)(z + 1u)));
					Vector3 offset = sphere.Center - closest;
					if (offset.LengthSquared() <= radiusSquared)
					{
						BlockState block = GetBlock(x, y, z);
						BlockType type = block.Type;
						if (TileTable.Tiles[(int)type].IsSolid)
						{
							Vector3 push = closest - sphere.Center;
							push = Vector3.Normalize(push) * (sphere.Radius - push.Length());
							// Keeps only the longest push, so the deepest overlapping block sets
							// the result.
							if (push.LengthSquared() > correction.LengthSquared())
							{
								correction = push;
							}
							hit = true;
						}
					}
				}
			}
		}
		if (!hit)
		{
			return null;
		}
		return new Vector3?(correction);
	}

	/// <summary>
	/// Refills the flag, trebuchet, red, blue and Spleef registries from the world without mode
	/// filtering. Duplicate flags and trebuchets are cleared straight in the chunk array, bypassing
	/// SetBlock and chunk dirty marking. Monster spawn and capture lists are emptied but not
	/// refilled.
	/// </summary>
	internal static void RefreshSpecialBlockRegistry()
	{
		FlagPositions.Clear();
		TrebuchetPositions.Clear();
		foreach (List<GridPoint> points in FlagCapturePoints.Values)
		{
			points.Clear();
		}
		foreach (List<GridPoint> points in SpawnPoints.Values)
		{
			points.Clear();
		}
		TrebuchetPositions.Clear();
		foreach (Chunk chunk in World.Values)
		{
			for (int i = 0; i < chunk.Blocks.Length; i++)
			{
				if (chunk.Blocks[i].Type == BlockType.XYZ_RedFlag)
				{
					if (!FlagPositions.ContainsKey(BlockType.XYZ_RedFlag))
					{
						FlagPositions.Add(BlockType.XYZ_RedFlag, chunk.ToWorldPosition(i));
					}
					else
					{
						chunk.Blocks[i].Type = BlockType.XYZ_None;
					}
				}
				else if (chunk.Blocks[i].Type == BlockType.XYZ_BlueFlag)
				{
					if (!FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag))
					{
						FlagPositions.Add(BlockType.XYZ_BlueFlag, chunk.ToWorldPosition(i));
					}
					else
					{
						chunk.Blocks[i].Type = BlockType.XYZ_None;
					}
				}
				else if (chunk.Blocks[i].Type == BlockType.XYZ_RedSpawn)
				{
					SpawnPoints[BlockType.XYZ_RedSpawn].Add(chunk.ToWorldPosition(i));
				}
				else if (chunk.Blocks[i].Type == BlockType.XYZ_BlueSpawn)
				{
					SpawnPoints[BlockType.XYZ_BlueSpawn].Add(chunk.ToWorldPosition(i));
				}
				else if (chunk.Blocks[i].Type == BlockType.XYZ_RedTrebuchet)
				{
					if (!TrebuchetPositions.ContainsKey(BlockType.XYZ_RedTrebuchet))
					{
						TrebuchetPositions.Add(BlockType.XYZ_RedTrebuchet, chunk.ToWorldPosition(i));
					}
					else
					{
						chunk.Blocks[i].Type = BlockType.XYZ_None;
					}
				}
				else if (chunk.Blocks[i].Type == BlockType.XYZ_BlueTrebuchet)
				{
					if (!TrebuchetPositions.ContainsKey(BlockType.XYZ_BlueTrebuchet))
					{
						TrebuchetPositions.Add(BlockType.XYZ_BlueTrebuchet, chunk.ToWorldPosition(i));
					}
					else
					{
						chunk.Blocks[i].Type = BlockType.XYZ_None;
					}
				}
				else if (chunk.Blocks[i].Type == BlockType.XYZ_Spleef)
				{
					SpawnPoints[BlockType.XYZ_Spleef].Add(chunk.ToWorldPosition(i));
				}
			}
		}
	}

	/// <summary>
	/// Restores the stored block for each timer whose positive time has passed, through the input's
	/// RecordBlockChange, and then drops those entries.
	/// </summary>
	internal static void UpdateFlagTimers(Stopwatch stopwatch)
	{
		expiredFlagTimers.Clear();
		foreach (GridPoint position in FlagReturnTimers.Keys)
		{
			TimedBlock timer = FlagReturnTimers[position];
			if (timer.Timer > 0f && timer.Timer <= stopwatch.Elapsed.TotalSeconds)
			{
				GameState.CurrentInput.RecordBlockChange(timer.Block, position);
				expiredFlagTimers.Add(position);
			}
		}
		// Removal happens in a second pass, because the dictionary cannot change while its keys
		// are being enumerated.
		foreach (GridPoint position in expiredFlagTimers)
		{
			FlagReturnTimers.Remove(position);
		}
	}

	/// <summary>
	/// Power-ups with a positive timer are waiting to respawn. Once the stopwatch reaches that
	/// time, a power-up block is recorded at the position and the timer goes back to 0.
	/// </summary>
	internal static void UpdateRacePowerUps(Stopwatch stopwatch)
	{
		// Keys are collected first, so that setting values later does not change the dictionary
		// while it is being enumerated.
		List<GridPoint> active = new List<GridPoint>();
		foreach (GridPoint position in RacePowerUpTimers.Keys)
		{
			if (RacePowerUpTimers[position] > 0f)
			{
				active.Add(position);
			}
		}
		foreach (GridPoint position in active)
		{
			if (RacePowerUpTimers[position] <= stopwatch.Elapsed.TotalSeconds)
			{
				BlockState powerUp = new BlockState(BlockType.XYZ_RacePowerUp);
				GameState.CurrentInput.RecordBlockChange(powerUp, position);
				RacePowerUpTimers[position] = 0f;
			}
		}
	}

	/// <summary>
	/// Spawns every pending projectile whose time has come, as a MonsterActor placed relative to
	/// WorldCenter in half-precision coordinates, and stores the actor's slot in the spawn's Timer.
	/// It registers the actor with the ticker only while playing or when sync is forced. Due
	/// entries are removed either way, and the index does not advance after RemoveAt.
	/// </summary>
	internal static void UpdateProjectiles(Stopwatch stopwatch)
	{
		int index = 0;
		while (index < PendingProjectiles.Count)
		{
			if (stopwatch.Elapsed.TotalSeconds >= PendingProjectiles[index].Item2)
			{
				ProjectileSpawn spawn = Projectiles[PendingProjectiles[index].Item1];
				HalfSingle x = new HalfSingle((float)PendingProjectiles[index].Item1.X - WorldCenter.X);
				HalfSingle y = new HalfSingle((float)PendingProjectiles[index].Item1.Y - WorldCenter.Y);
				HalfSingle z = new HalfSingle((float)PendingProjectiles[index].Item1.Z - WorldCenter.Z);
				MonsterActor monster = new MonsterActor(GameState.CurrentStage, x.PackedValue, y.PackedValue, z.PackedValue, spawn.Model, GameState.CurrentInput);
				monster.Flags = spawn.Variant;
				monster.Yaw = GameState2.ByteToAngle(monster.Flags);
				spawn.Timer = monster.Slot;
				if (GameState.CurrentInput.roundManager.State == MatchPhase.Playing || GameState.CurrentInput.ForceSync)
				{
					GameState.CurrentInput.roundManager.Ticker.Register(monster);
				}
				PendingProjectiles.RemoveAt(index);
			}
			else
			{
				index++;
			}
		}
	}

	internal static void UpdateTimers(Stopwatch stopwatch)
	{
		UpdateFlagTimers(stopwatch);
		UpdateProjectiles(stopwatch);
		if (GameState.Session.Mode == GameMode.Race)
		{
			UpdateRacePowerUps(stopwatch);
		}
	}

	/// <summary>
	/// Builds WorldBounds from chunk origins, extending each maximum by one chunk size, and sets
	/// WorldCenter to its midpoint. With no chunks, the minimums stay at uint.MaxValue and the
	/// maximums at 0, so the box is inverted.
	/// </summary>
	internal static void RecalculateWorldBounds()
	{
		uint minX = uint.MaxValue;
		uint minZ = uint.MaxValue;
		uint maxX = 0u;
		uint maxZ = 0u;
		foreach (Chunk chunk in World.Values)
		{
			if (chunk.Origin.X < minX)
			{
				minX = chunk.Origin.X;
			}
			if (chunk.Origin.X + Chunk.ChunkSize.X > maxX)
			{
				maxX = chunk.Origin.X + Chunk.ChunkSize.X;
			}
			if (chunk.Origin.Z < minZ)
			{
				minZ = chunk.Origin.Z;
			}
			if (chunk.Origin.Z + Chunk.ChunkSize.Z > maxZ)
			{
				maxZ = chunk.Origin.Z + Chunk.ChunkSize.Z;
			}
		}
		WorldBounds = new BoundingBox(new Vector3((float)minX, 0f, (float)minZ), new Vector3((float)maxX, (float)Chunk.ChunkSize.Y, (float)maxZ));
		WorldCenter = (WorldBounds.Max + WorldBounds.Min) / 2f;
	}

	/// <summary>
	/// True only when the position lies outside WorldBounds and the direction has a positive
	/// component along the offset from the nearest point in the box.
	/// </summary>
	internal static bool IsMovingOutward(Vector3 position, Vector3 direction)
	{
		Vector3 clamped = new Vector3(MathHelper.Clamp(position.X, WorldBounds.Min.X, WorldBounds.Max.X), MathHelper.Clamp(position.Y, WorldBounds.Min.Y, WorldBounds.Max.Y), MathHelper.Clamp(position.Z, WorldBounds.Min.Z, WorldBounds.Max.Z));
		if (clamped == position)
		{
			return false;
		}
		return Vector3.Dot(position - clamped, direction) > 0f;
	}

	/// <summary>
	/// Puts the anchor at the horizontal center and splits across the longer side. A 128 × 64 map
	/// gets SplitX, a wall of constant X at anchor X + 0.5. On a square map SplitZ is tried first
	/// and swapped for SplitX when spawns fail the separation test, and that test may set
	/// SpawnState as a side effect.
	/// </summary>
	internal static void ComputeTeamAnchor()
	{
		Vector3 center = (WorldBounds.Max + WorldBounds.Min) / 2f;
		TeamAnchor = new GridPoint((uint)center.X, 1u, (uint)center.Z);
		uint width = (uint)WorldBounds.Max.X - (uint)WorldBounds.Min.X;
		uint depth = (uint)WorldBounds.Max.Z - (uint)WorldBounds.Min.Z;
		BoundaryAxes = width > depth ? AxisFlags.SplitX : AxisFlags.SplitZ;
		if (width == depth && !AreSpawnsSeparated())
		{
			BoundaryAxes = AxisFlags.SplitX;
		}
	}

	/// <summary>
	/// Draws the split as a black, double-sided vertical wall over the full map width and chunk
	/// height. It is a quarter opaque while paused. Otherwise the alpha comes from Friction divided
	/// by 30 × PrepTimeMinutes and is 1 once Friction reaches that product.
	/// </summary>
	internal static void DrawBoundary()
	{
		boundaryVertices.Clear();
		float alpha;
		if (GameState.IsPaused)
		{
			alpha = 0.25f;
		}
		else
		{
			alpha = GameContext.Session.Friction >= 30 * GameState.Session.PrepTimeMinutes ? 1f : GameContext.Session.Friction / (30 * GameState.Session.PrepTimeMinutes);
		}
		if ((BoundaryAxes & AxisFlags.SplitX) != 0)
		{
			// Two triangles make a quad at anchor X + 0.5, spanning WorldBounds on Z and 0..chunk
			// height on Y.
			boundaryVertices.Add(new VertexPositionColor(new Vector3((float)TeamAnchor.X + 0.5f, 0f, WorldBounds.Min.Z), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3((float)TeamAnchor.X + 0.5f, (float)Chunk.ChunkSize.Y, WorldBounds.Min.Z), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3((float)TeamAnchor.X + 0.5f, (float)Chunk.ChunkSize.Y, WorldBounds.Max.Z), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3((float)TeamAnchor.X + 0.5f, 0f, WorldBounds.Min.Z), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3((float)TeamAnchor.X + 0.5f, (float)Chunk.ChunkSize.Y, WorldBounds.Max.Z), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3((float)TeamAnchor.X + 0.5f, 0f, WorldBounds.Max.Z), Color.White));
		}
		if ((BoundaryAxes & AxisFlags.SplitZ) != 0)
		{
			boundaryVertices.Add(new VertexPositionColor(new Vector3(WorldBounds.Min.X, 0f, (float)TeamAnchor.Z + 0.5f), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3(WorldBounds.Min.X, (float)Chunk.ChunkSize.Y, (float)TeamAnchor.Z + 0.5f), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3(WorldBounds.Max.X, (float)Chunk.ChunkSize.Y, (float)TeamAnchor.Z + 0.5f), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3(WorldBounds.Min.X, 0f, (float)TeamAnchor.Z + 0.5f), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3(WorldBounds.Max.X, (float)Chunk.ChunkSize.Y, (float)TeamAnchor.Z + 0.5f), Color.White));
			boundaryVertices.Add(new VertexPositionColor(new Vector3(WorldBounds.Max.X, 0f, (float)TeamAnchor.Z + 0.5f), Color.White));
		}
		if (boundaryVertices.Count > 0)
		{
			// The list's own array is read by a field name that is a hidden string; ToArray gives the same items.
			VertexPositionColor[] vertices = boundaryVertices.ToArray();
			boundaryVertexBuffer.SetData<VertexPositionColor>(vertices, 0, boundaryVertices.Count);
			GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
			GameContext.GetDevice().BlendState = BlendState.AlphaBlend;
			GameContext.GetDevice().RasterizerState = RasterizerState.CullNone;
			shapeEffect.World = Matrix.Identity;
			shapeEffect.View = GameContext.Session.Camera.GetView();
			shapeEffect.Projection = GameContext.Session.Camera.GetProjection();
			shapeEffect.DiffuseColor = Color.Black.ToVector3();
			shapeEffect.Alpha = alpha;
			shapeEffect.CurrentTechnique.Passes[0].Apply();
			GameContext.GetDevice().SetVertexBuffer(boundaryVertexBuffer);
			// Six vertices per plane gives 2 triangles, or 4 when both axis bits are set.
			GameContext.GetDevice().DrawPrimitives(PrimitiveType.TriangleList, 0, boundaryVertices.Count / 3);
		}
	}

	internal static void DrawCheckpointLabels(SpriteBatch spriteBatch, SpriteFont font)
	{
		DrawAllCheckpointLabels(spriteBatch, font);
	}

	/// <summary>
	/// Labels each checkpoint with its list position plus one, placed over the block's center 1.5
	/// blocks above its base.
	/// </summary>
	internal static void DrawAllCheckpointLabels(SpriteBatch spriteBatch, SpriteFont font)
	{
		int index = 0;
		while (index < Checkpoints.Count)
		{
			Vector3 position = Checkpoints[index].Item1.ToVector3() + new Vector3(0.5f, 1.5f, 0.5f);
			string label = (index + 1).ToString();
			DrawBillboardText(spriteBatch, font, position, label);
			index++;
		}
	}

	/// <summary>
	/// Draws text as a billboard that turns toward the camera. Vector3.Down as the up axis matches
	/// the sprite batch's downward Y. Four black copies offset by 0.01 form an outline behind the
	/// white text, at 0.015 world units per font pixel, centered on the measured string. Depth
	/// testing is off when the local player shows labels through walls.
	/// </summary>
	private static void DrawBillboardText(SpriteBatch spriteBatch, SpriteFont font, Vector3 position, string text)
	{
		labelEffect.World = Matrix.CreateConstrainedBillboard(position, position - GameContext.Session.Camera.GetForward(), Vector3.Down, null, null);
		labelEffect.View = GameContext.Session.Camera.GetView();
		labelEffect.Projection = GameContext.Session.Camera.GetProjection();
		Vector2 origin = font.MeasureString(text) / 2f;
		DepthStencilState depthState = GameContext.Session.GetLocalPlayer().ShowLabelsThroughWalls ? DepthStencilState.None : DepthStencilState.DepthRead;
		spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, depthState, RasterizerState.CullNone, labelEffect);
		spriteBatch.DrawString(font, text, new Vector2(-0.01f, -0.01f), Color.Black, 0f, origin, 0.015f, SpriteEffects.None, 0f);
		spriteBatch.DrawString(font, text, new Vector2(0.01f, 0.01f), Color.Black, 0f, origin, 0.015f, SpriteEffects.None, 0f);
		spriteBatch.DrawString(font, text, new Vector2(0.01f, -0.01f), Color.Black, 0f, origin, 0.015f, SpriteEffects.None, 0f);
		spriteBatch.DrawString(font, text, new Vector2(-0.01f, 0.01f), Color.Black, 0f, origin, 0.015f, SpriteEffects.None, 0f);
		spriteBatch.DrawString(font, text, Vector2.Zero, Color.White, 0f, origin, 0.015f, SpriteEffects.None, 0f);
		spriteBatch.End();
	}

	/// <summary>
	/// Indexes outside the list are ignored. The quad is scaled by the checkpoint's Scale, turned a
	/// quarter turn per orientation step (orientation 1 gives π/2), and placed at the block's
	/// horizontal center on its base. It is drawn translucent green, with an optional icon three
	/// blocks above.
	/// </summary>
	internal static void DrawCheckpoint(int index, SpriteBatch spriteBatch, bool drawMarker)
	{
		if (index >= Checkpoints.Count || index < 0)
		{
			return;
		}
		GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
		GameContext.GetDevice().BlendState = BlendState.AlphaBlend;
		GameContext.GetDevice().RasterizerState = RasterizerState.CullNone;
		CheckpointData data = Checkpoints[index].Item2;
		Matrix transform = Matrix.CreateScale((float)data.Scale.X, (float)data.Scale.Y, (float)data.Scale.Z) * Matrix.CreateRotationY(data.Orientation * MathHelper.Pi / 2f);
		GridPoint position = Checkpoints[index].Item1;
		shapeEffect.World = transform * Matrix.CreateTranslation(position.ToVector3() + new Vector3(0.5f, 0f, 0.5f));
		shapeEffect.View = GameContext.Session.Camera.GetView();
		shapeEffect.Projection = GameContext.Session.Camera.GetProjection();
		shapeEffect.DiffuseColor = Color.Green.ToVector3();
		shapeEffect.Alpha = 0.25f;
		shapeEffect.CurrentTechnique.Passes[0].Apply();
		GameContext.GetDevice().SetVertexBuffer(checkpointVertexBuffer);
		GameContext.GetDevice().DrawPrimitives(PrimitiveType.TriangleList, 0, 2);
		if (drawMarker)
		{
			GameSession.DrawPlayerMarker(spriteBatch, Checkpoints[index].Item1.ToVector3() + Vector3.Up * 3f, SpriteHelper.secondaryTexture, SpriteAtlas.CheckpointIcon, Color.White, null, null);
		}
	}

	/// <summary>
	/// Missing unless both red and blue trebuchets are registered.
	/// </summary>
	internal static void UpdateTrebuchetState()
	{
		if (!TrebuchetPositions.ContainsKey(BlockType.XYZ_RedTrebuchet) || !TrebuchetPositions.ContainsKey(BlockType.XYZ_BlueTrebuchet))
		{
			TrebuchetState = SpawnStatus.Missing;
			return;
		}
		TrebuchetState = SpawnStatus.Ok;
	}

	/// <summary>
	/// Bounds and anchor are recomputed first, because the separation test compares spawns against
	/// TeamAnchor along BoundaryAxes.
	/// </summary>
	internal static void UpdateSpawnState()
	{
		RecalculateWorldBounds();
		ComputeTeamAnchor();
		if (!SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) || !SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn) || SpawnPoints[BlockType.XYZ_RedSpawn].Count == 0 || SpawnPoints[BlockType.XYZ_BlueSpawn].Count == 0)
		{
			SpawnState = SpawnStatus.Missing;
			return;
		}
		if (!AreSpawnsSeparated())
		{
			SpawnState = SpawnStatus.NotSeparated;
			return;
		}
		SpawnState = SpawnStatus.Ok;
	}

	/// <summary>
	/// The first red spawn picks red's side of the split. Any later red strictly on the other side,
	/// or any blue strictly on red's side, fails and sets SpawnState to NotSeparated. Points
	/// exactly on the anchor line pass: with SplitX at 64 and red at 70, red at 60 fails, blue at
	/// 65 fails and blue at 64 passes.
	/// </summary>
	internal static bool AreSpawnsSeparated()
	{
		if (!SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) || !SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn) || SpawnPoints[BlockType.XYZ_RedSpawn].Count == 0 || SpawnPoints[BlockType.XYZ_BlueSpawn].Count == 0)
		{
			return false;
		}
		bool? redOnPositiveSide = null;
		foreach (GridPoint red in SpawnPoints[BlockType.XYZ_RedSpawn])
		{
			if (!redOnPositiveSide.HasValue)
			{
				// Any BoundaryAxes value other than SplitZ, including None, compares X.
				redOnPositiveSide = new bool?(BoundaryAxes == AxisFlags.SplitZ ? red.Z > TeamAnchor.Z : red.X > TeamAnchor.X);
				continue;
			}
			if ((redOnPositiveSide.Value && (BoundaryAxes == AxisFlags.SplitZ ? red.Z < TeamAnchor.Z : red.X < TeamAnchor.X)) || (!redOnPositiveSide.Value && (BoundaryAxes == AxisFlags.SplitZ ? red.Z > TeamAnchor.Z : red.X > TeamAnchor.X)))
			{
				SpawnState = SpawnStatus.NotSeparated;
				return false;
			}
		}
		foreach (GridPoint blue in SpawnPoints[BlockType.XYZ_BlueSpawn])
		{
			if ((redOnPositiveSide.Value && (BoundaryAxes == AxisFlags.SplitZ ? blue.Z > TeamAnchor.Z : blue.X > TeamAnchor.X)) || (!redOnPositiveSide.Value && (BoundaryAxes == AxisFlags.SplitZ ? blue.Z < TeamAnchor.Z : blue.X < TeamAnchor.X)))
			{
				SpawnState = SpawnStatus.NotSeparated;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Creates, generates and stores every missing chunk inside WorldBounds. The upper chunk bound
	/// is rounded up: with chunk width 16 and Max.X 40, (40 + 15) / 16 = 3, so chunks 0..2 are
	/// covered. Existing chunks are left untouched.
	/// </summary>
	internal static void EnsureChunksLoaded()
	{
		for (uint chunkX = (uint)WorldBounds.Min.X / Chunk.ChunkSize.X; chunkX < (uint)(WorldBounds.Max.X + Chunk.ChunkSize.X - 1f) / Chunk.ChunkSize.X; chunkX++)
		{
			for (uint chunkZ = (uint)WorldBounds.Min.Z / Chunk.ChunkSize.Z; chunkZ < (uint)(WorldBounds.Max.Z + Chunk.ChunkSize.Z - 1f) / Chunk.ChunkSize.Z; chunkZ++)
			{
				Chunk chunk = World.GetCell(chunkX, chunkZ);
				if (chunk == null)
				{
					chunk = Chunk.Rent(new GridPoint(chunkX, 0u, chunkZ));
					World.SetCell(chunk.Position.X, chunk.Position.Z, chunk);
					Generator.Generate(chunk);
					chunk.State = ChunkState.Generated;
				}
			}
		}
	}

	/// <summary>
	/// Needs the graphics device, and must run before DrawBoundary, DrawCheckpoint or the label
	/// drawing, which use the effects and buffers created here.
	/// </summary>
	internal static void InitializeRendering()
	{
		BasicEffect effect = new BasicEffect(GameContext.GetDevice());
		effect.TextureEnabled = true;
		effect.VertexColorEnabled = true;
		labelEffect = effect;
		boundaryVertexBuffer = new VertexBuffer(GameContext.GetDevice(), typeof(VertexPositionColor), 12, BufferUsage.WriteOnly);
		boundaryVertices = new List<VertexPositionColor>();
		listItemsField = typeof(List<VertexPositionColor>).GetField(ResourceStrings.ResolveString(474080562), BindingFlags.Instance | BindingFlags.NonPublic);
		shapeEffect = new BasicEffect(GameContext.GetDevice());
		List<VertexPositionColor> quad = new List<VertexPositionColor>();
		// The checkpoint quad lies in the plane x = 0, spans Z -1..1 and Y 0..1, and is built from
		// two triangles.
		quad.Add(new VertexPositionColor(new Vector3(0f, 0f, -1f), Color.White));
		quad.Add(new VertexPositionColor(new Vector3(0f, 1f, -1f), Color.White));
		quad.Add(new VertexPositionColor(new Vector3(0f, 1f, 1f), Color.White));
		quad.Add(new VertexPositionColor(new Vector3(0f, 0f, -1f), Color.White));
		quad.Add(new VertexPositionColor(new Vector3(0f, 1f, 1f), Color.White));
		quad.Add(new VertexPositionColor(new Vector3(0f, 0f, 1f), Color.White));
		// The list's own array is read by a field name that is a hidden string; ToArray gives the same items.
		VertexPositionColor[] quadVertices = quad.ToArray();
		checkpointVertexBuffer = new VertexBuffer(GameContext.GetDevice(), typeof(VertexPositionColor), 6, BufferUsage.WriteOnly);
		checkpointVertexBuffer.SetData<VertexPositionColor>(quadVertices, 0, 6);
	}

	/// <summary>
	/// Empties the special-block registries, timers, projectiles, checkpoints, pairs and meteor
	/// regions, but leaves GunHandlePositions and RacePowerUpTimers alone. The four spawn and two
	/// capture keys stay, with empty lists.
	/// </summary>
	internal static void ClearSpecialBlocks()
	{
		foreach (List<GridPoint> points in SpawnPoints.Values)
		{
			points.Clear();
		}
		foreach (List<GridPoint> points in FlagCapturePoints.Values)
		{
			points.Clear();
		}
		FlagPositions.Clear();
		FlagReturnTimers.Clear();
		Projectiles.Clear();
		PendingProjectiles.Clear();
		TrebuchetPositions.Clear();
		Checkpoints.Clear();
		BlockPairs.Clear();
		PendingBlockPairs.Clear();
		MeteorBlocks.Clear();
	}

	/// <summary>
	/// Lazily yields each grid cell the segment from start to end passes through, with its block.
	/// It caches the last chunk looked up, so consecutive cells in one chunk cost one map lookup.
	/// Cells above chunk height, or in absent chunks, yield BlockState.Empty.
	/// </summary>
	internal static IEnumerable<TargetPair> EnumerateRayCells(Vector3 start, Vector3 end)
	{
		Chunk currentChunk = null;
		uint chunkX = uint.MaxValue;
		uint chunkZ = uint.MaxValue;
		RayState rayState = new RayState(start, end);
		while (!rayState.Finished)
		{
			GridPoint cell = StepRay(ref rayState);
			BlockState cellBlock;
			if (cell.Y > Chunk.MaxLocal.Y)
			{
				cellBlock = BlockState.Empty;
			}
			else
			{
				uint cellChunkX = cell.X / Chunk.ChunkSize.X;
				uint cellChunkZ = cell.Z / Chunk.ChunkSize.Z;
				if (cellChunkX != chunkX || cellChunkZ != chunkZ)
				{
					chunkX = cellChunkX;
					chunkZ = cellChunkZ;
					currentChunk = World.GetCell(chunkX, chunkZ);
				}
				cellBlock = (currentChunk != null) ? currentChunk.GetLocalBlock((byte)(cell.X % Chunk.ChunkSize.X), (byte)(cell.Y % Chunk.ChunkSize.Y), (byte)(cell.Z % Chunk.ChunkSize.Z), false) : BlockState.Empty;
			}
			yield return new TargetPair(cell, cellBlock);
		}
	}

	/// <summary>
	/// Advances a grid traversal by one cell, crossing whichever axis boundary the ray reaches
	/// first. The first call sets up the ray and returns the starting cell. From (0.5, 0.5, 0.5) to
	/// (2.5, 0.5, 0.5), calls return cells with X 0, 1 and 2, and the next call finishes because
	/// the target lies inside cell 2.
	/// </summary>
	internal static GridPoint StepRay(ref RayState state)
	{
		if (!state.Started)
		{
			state.Started = true;
			if (state.Cell.Y < 0f)
			{
				state.Finished = true;
				return GridPoint.Zero;
			}
			// When start and target match, the first call returns that cell and the next call sets
			// Finished.
			if (state.Origin == state.Target)
			{
				return new GridPoint(state.Origin);
			}
			state.Ray = new Ray(state.Origin, Vector3.Normalize(state.Target - state.Origin));
			state.Cell = new Vector3((float)Math.Floor((double)state.Origin.X), (float)Math.Floor((double)state.Origin.Y), (float)Math.Floor((double)state.Origin.Z));
			state.TMin = (state.Cell - state.Ray.Position) / state.Ray.Direction;
			state.TMax = (state.Cell + Vector3.One - state.Ray.Position) / state.Ray.Direction;
			state.TNextBoundary = new Vector3(state.Ray.Direction.X < 0f ? state.TMin.X : state.TMax.X, state.Ray.Direction.Y < 0f ? state.TMin.Y : state.TMax.Y, state.Ray.Direction.Z < 0f ? state.TMin.Z : state.TMax.Z);
			state.Step = new Vector3((float)Math.Sign(state.Ray.Direction.X), (float)Math.Sign(state.Ray.Direction.Y), (float)Math.Sign(state.Ray.Direction.Z));
			// An axis with zero direction gets an infinite step cost, so the traversal never picks
			// it.
			state.TDelta = new Vector3((float)Math.Abs(1d / state.Ray.Direction.X), (float)Math.Abs(1d / state.Ray.Direction.Y), (float)Math.Abs(1d / state.Ray.Direction.Z));
			return new GridPoint(state.Cell);
		}
		if (state.Origin == state.Target || state.Cell.Y < 0f)
		{
			state.Finished = true;
			return GridPoint.Zero;
		}
		// Stops once the target point lies in the current cell, boundaries included.
		if (state.Target.X >= state.Cell.X && state.Target.X <= state.Cell.X + 1f && state.Target.Y >= state.Cell.Y && state.Target.Y <= state.Cell.Y + 1f && state.Target.Z >= state.Cell.Z && state.Target.Z <= state.Cell.Z + 1f)
		{
			state.Finished = true;
			return GridPoint.Zero;
		}
		// Steps along the axis with the nearest boundary crossing. On a tie between X and Y the
		// Y/Z branch is taken, and on a tie between Y and Z, Z is stepped.
		if (state.TNextBoundary.X < state.TNextBoundary.Y)
		{
			if (state.TNextBoundary.X < state.TNextBoundary.Z)
			{
				state.TNextBoundary.X += state.TDelta.X;
				state.Cell.X += state.Step.X;
			}
			else
			{
				state.TNextBoundary.Z += state.TDelta.Z;
				state.Cell.Z += state.Step.Z;
			}
		}
		else if (state.TNextBoundary.Y < state.TNextBoundary.Z)
		{
			state.TNextBoundary.Y += state.TDelta.Y;
			state.Cell.Y += state.Step.Y;
		}
		else
		{
			state.TNextBoundary.Z += state.TDelta.Z;
			state.Cell.Z += state.Step.Z;
		}
		return new GridPoint(state.Cell);
	}

	/// <summary>
	/// Picks each coordinate through NextFloat between the matching minimum and maximum of
	/// WorldBounds.
	/// </summary>
	internal static Vector3 RandomWorldPosition()
	{
		return new Vector3(RandomExtensions.NextFloat(GameState2.RandomSource, WorldBounds.Min.X, WorldBounds.Max.X), RandomExtensions.NextFloat(GameState2.RandomSource, WorldBounds.Min.Y, WorldBounds.Max.Y), RandomExtensions.NextFloat(GameState2.RandomSource, WorldBounds.Min.Z, WorldBounds.Max.Z));
	}

	/// <summary>
	/// Re-queues every block of one type as the other through PlaceBlockAt, without recording the
	/// change. The block keeps its orientation but takes the local player's open and powered
	/// settings. World itself is not written here. Each chunk's lock is held while it is scanned,
	/// and the loading bar moves chunk by chunk up to 100.
	/// </summary>
	internal static void ReplaceBlockType(BlockType from, BlockType to)
	{
		if (from == to)
		{
			return;
		}
		GameContext.GetGame().SetLoading(true);
		int processed = 0;
		foreach (Chunk chunk in World.Values)
		{
			lock (chunk.BlockLock)
			{
				for (int i = 0; i < chunk.Blocks.Length; i++)
				{
					if (chunk.Blocks[i].Type == from)
					{
						GridPoint position = chunk.ToWorldPosition(i);
						BlockState replacement = new BlockState(to);
						replacement.SetOrientation(chunk.Blocks[i].GetOrientation());
						replacement.SetOpen(GameContext.Session.GetLocalPlayer().PlaceOpen);
						replacement.SetPowered(GameContext.Session.GetLocalPlayer().PlacePowered);
						PlaceBlockAt(position, replacement, BlockFace.One, BlastFlags.None, false);
					}
				}
			}
			processed++;
			GameContext.GetGame().LoadingProgress = (int)((float)processed / (float)World.Count * 100f);
		}
		GameContext.GetGame().LoadingProgress = 100;
		GameContext.GetGame().SetLoading(false);
	}

	/// <summary>
	/// Takes one of three paths: reset to the flat default world, regenerate with the chosen
	/// generator, or load the map file of the given mod package. Afterwards it clears meteor
	/// regions in MeteorSurvival, places the team anchor for Siege or Capture the Flag when prep
	/// time is set, and finally recomputes the bounds.
	/// </summary>
	internal static void LoadWorld(bool resetToDefault, bool clearBlocks, bool regenerate, ColorChoice generatorChoice, uint packageIndex)
	{
		if (resetToDefault)
		{
			World.ClearWorldData();
			Generator = new FlatGenerator(2, 3, 4, 5);
			SpriteHelper.currentTextureIndex = 1;
			GameContext.Session.Hud.Reset();
			if (clearBlocks || regenerate)
			{
				ClearSpecialBlocks();
				World.ResetChunkIndex();
				GameContext.Session.Hud.GenerateChunks();
			}
			GameContext.Network.PlayTrack(MusicPlayer.MusicTrack.ForestOne);
		}
		else if (generatorChoice != ColorChoice.None)
		{
			World.ClearWorldData();
			SpriteHelper.currentTextureIndex = 1;
			switch (generatorChoice)
			{
			case ColorChoice.Terrain4:
				Generator = new TerrainGenerator4();
				break;
			case ColorChoice.Forest:
				Generator = new ForestGenerator();
				break;
			case ColorChoice.Terrain2:
				Generator = new TerrainGenerator2();
				break;
			case ColorChoice.Terrain3:
				Generator = new TerrainGenerator3();
				break;
			case ColorChoice.Terrain5:
				Generator = new TerrainGenerator5();
				break;
			case ColorChoice.Desert:
				Generator = new DesertGenerator();
				break;
			default:
				Generator = new FlatGenerator(2, 3, 4, 5);
				break;
			}
			ClearSpecialBlocks();
			GameContext.Session.Hud.Reset();
			RecalculateWorldBounds();
			if (GameState.Session.Mode == GameMode.CaptureTheFlag)
			{
				// Flags go 4 blocks in from the low corner and 5 in from the high corner, one
				// above the top solid block of that column. With bounds 0..128 they land at X and
				// Z 4 and 123. The 10 on Y is dropped, because the height comes from GetTopSolidY.
				Vector3 redFlag = WorldBounds.Min + new Vector3(4f, 10f, 4f);
				Vector3 blueFlag = WorldBounds.Max - new Vector3(5f, 10f, 5f);
				Chunk redChunk = GetChunkAt(redFlag);
				Chunk blueChunk = GetChunkAt(blueFlag);
				SetBlockAt((uint)redFlag.X, redChunk.GetTopSolidY((byte)((uint)redFlag.X % Chunk.ChunkSize.X), (byte)((uint)redFlag.Z % Chunk.ChunkSize.Z)) + 1u, (uint)redFlag.Z, new BlockState(BlockType.XYZ_RedFlag));
				SetBlockAt((uint)blueFlag.X, blueChunk.GetTopSolidY((byte)((uint)blueFlag.X % Chunk.ChunkSize.X), (byte)((uint)blueFlag.Z % Chunk.ChunkSize.Z)) + 1u, (uint)blueFlag.Z, new BlockState(BlockType.XYZ_BlueFlag));
			}
			else if (GameState.Session.Mode == GameMode.SiegeMode)
			{
				Vector3 redTrebuchet = WorldBounds.Min + new Vector3(15f, 10f, 15f);
				Vector3 blueTrebuchet = WorldBounds.Max - new Vector3(16f, 10f, 16f);
				Chunk redChunk = GetChunkAt(redTrebuchet);
				Chunk blueChunk = GetChunkAt(blueTrebuchet);
				SetBlockAt((uint)redTrebuchet.X, redChunk.GetTopSolidY((byte)((uint)redTrebuchet.X % Chunk.ChunkSize.X), (byte)((uint)redTrebuchet.Z % Chunk.ChunkSize.Z)) + 1u, (uint)redTrebuchet.Z, new BlockState(BlockType.XYZ_RedTrebuchet));
				SetBlockAt((uint)blueTrebuchet.X, blueChunk.GetTopSolidY((byte)((uint)blueTrebuchet.X % Chunk.ChunkSize.X), (byte)((uint)blueTrebuchet.Z % Chunk.ChunkSize.Z)) + 1u, (uint)blueTrebuchet.Z, new BlockState(BlockType.XYZ_BlueTrebuchet));
			}
			// The flags and trebuchets placed above only enter the registries while paused. This
			// scan registers them in any case and builds the capture pads.
			RebuildSpecialBlocks();
			GameContext.Network.PlayTrack(MusicPlayer.MusicTrack.ForestOne);
		}
		else
		{
			World.LoadMap(GameState2.ModPackages.Get(packageIndex).MapFile);
		}
		if (GameState.Session.Mode == GameMode.MeteorSurvival)
		{
			MeteorBlocks.Clear();
		}
		if (GameState.Session.PrepTimeMinutes > 0)
		{
			if (GameState.Session.Mode == GameMode.SiegeMode || GameState.Session.Mode == GameMode.CaptureTheFlag)
			{
				ComputeTeamAnchor();
			}
		}
		RecalculateWorldBounds();
	}

	/// <summary>
	/// A block to restore at a position once Timer, in stopwatch seconds, is positive and has
	/// passed. Timer starts at 0, which UpdateFlagTimers skips.
	/// </summary>
	internal sealed class TimedBlock
	{
		internal readonly BlockState Block;

		internal float Timer;

		internal TimedBlock(BlockState block)
		{
			this.Block = block;
			this.Timer = 0f;
		}
	}

	/// <summary>
	/// What to spawn for a projectile position. Timer holds -1 until UpdateProjectiles stores the
	/// spawned actor's slot in it, and Variant becomes the actor's flags and yaw.
	/// </summary>
	internal sealed class ProjectileSpawn
	{
		internal ProjectileSpawn(CreatureKind buffNum, byte state)
		{
			this.Timer = -1;
			this.Model = buffNum;
			this.Variant = state;
		}

		internal short Timer;

		internal readonly CreatureKind Model;

		internal byte Variant;
	}

	/// <summary>
	/// An axis-aligned box whose Center is the middle of its base. X and Z extend half the size
	/// each way, and Y runs from Center.Y up to Center.Y + Size.Y. Contains2 includes the faces.
	/// </summary>
	internal sealed class BoxRegion
	{
		internal bool Contains2(Vector3 position)
		{
			return position.X >= this.Center.X - this.Size.X / 2f && position.X <= this.Center.X + this.Size.X / 2f && position.Y >= this.Center.Y && position.Y <= this.Center.Y + this.Size.Y && position.Z >= this.Center.Z - this.Size.Z / 2f && position.Z <= this.Center.Z + this.Size.Z / 2f;
		}

		/// <summary>
		/// Returns the vector from the sphere center toward the box's nearest point, with length
		/// radius minus distance, or null when the box is farther than the radius. A box at the
		/// origin sized (2, 2, 2) and a sphere at (0, 3, 0) with radius 1.5 give (0, 0.5, 0).
		/// </summary>
		internal Vector3? GetSphereOverlap(BoundingSphere sphere)
		{
			Vector3 closest = sphere.Center;
			if (closest.X < this.Center.X - this.Size.X / 2f)
			{
				closest.X = this.Center.X - this.Size.X / 2f;
			}
			else if (closest.X > this.Center.X + this.Size.X / 2f)
			{
				closest.X = this.Center.X + this.Size.X / 2f;
			}
			if (closest.Y < this.Center.Y)
			{
				closest.Y = this.Center.Y;
			}
			else if (closest.Y > this.Center.Y + this.Size.Y)
			{
				closest.Y = this.Center.Y + this.Size.Y;
			}
			if (closest.Z < this.Center.Z - this.Size.Z / 2f)
			{
				closest.Z = this.Center.Z - this.Size.Z / 2f;
			}
			else if (closest.Z > this.Center.Z + this.Size.Z / 2f)
			{
				closest.Z = this.Center.Z + this.Size.Z / 2f;
			}
			float distance = Vector3.Distance(sphere.Center, closest);
			if (distance <= sphere.Radius)
			{
				return new Vector3?(Vector3.Normalize(closest - sphere.Center) * (sphere.Radius - distance));
			}
			return null;
		}

		internal Vector3 Center;

		internal Vector3 Size;
	}

	/// <summary>
	/// Traversal state for StepRay, passed by reference so each call continues where the last one
	/// stopped.
	/// </summary>
	internal struct RayState
	{
		public RayState(Vector3 origin, Vector3 target)
		{
			Vector3 zero = Vector3.Zero;
			this.Origin = origin;
			this.Target = target;
			this.TDelta = zero;
			this.Cell = (this.TNextBoundary = (this.TMin = (this.TMax = (this.Step = zero))));
			this.Finished = (this.Started = false);
			this.Ray = default(Ray);
		}

		internal Vector3 Origin;

		internal Vector3 Target;

		internal Ray Ray;

		/// <summary>
		/// Lower corner of the current grid cell, stored as floats.
		/// </summary>
		internal Vector3 Cell;

		internal Vector3 TMin;

		internal Vector3 TMax;

		/// <summary>
		/// Ray distance at which the next boundary on each axis is crossed. The smallest component
		/// decides the next step.
		/// </summary>
		internal Vector3 TNextBoundary;

		/// <summary>
		/// Sign of the ray direction per axis, either -1, 0 or 1.
		/// </summary>
		internal Vector3 Step;

		/// <summary>
		/// Ray distance between two boundaries on one axis. It is infinite when the direction on
		/// that axis is zero.
		/// </summary>
		internal Vector3 TDelta;

		internal bool Started;

		internal bool Finished;
	}
}
