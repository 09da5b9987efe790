/*
 * Holds several game pieces that share one lighting model and one menu framework: particle
 * defaults, a vehicle pickup, a coordinate-keyed dictionary, a world-regeneration menu, a block
 * light solver and a leveled score menu item. The light solver keeps per-block light and RGB in
 * each chunk's block array, indexed as x * XStride + z * ChunkSize.Y + y. SeedSkyLight marks a
 * chunk with HasPendingRelight and PropagateLight clears it, so they must run in that order, as
 * Relight does. The darkening methods share DirtyMin and DirtyMax, which RecordDirtyRegion flushes
 * into PendingDirtyRegions.
 */
#define LOG
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;

/// <summary>
/// Plain bag of particle parameters; each field starts at the initializer shown and is meant to be
/// overwritten by a configurator.
/// </summary>
internal sealed class ParticleSettings
{
	internal string TextureName;
	internal int ParticlesPerFrame = 1;
	internal int MaxParticles = 100;
	internal TimeSpan Lifetime = System.TimeSpan.FromSeconds(1d);
	internal float Rotation;
	internal float Alpha = 1f;
	internal float MinSpeed;
	internal float MaxSpeed;
	internal float Damping;
	internal float Scale;
	internal Vector3 Gravity = Vector3.Zero;
	internal float Turbulence = 1f;
	internal Color StartColor = Color.White;
	internal Color EndColor = Color.White;
	internal float MinRotation;
	internal float MaxRotation;
	internal float FadeInStart = 100f;
	internal float FadeInEnd = 100f;
	internal float FadeOutStart = 100f;
	internal float FadeOutEnd = 100f;
	internal BlendState Blend = BlendState.AlphaBlend;
}

internal sealed class ParticleSettingsConfigurator : EffectConfigBase
{
	/// <summary>
	/// Fields not assigned here (ParticlesPerFrame, Rotation, Alpha, Blend) keep their
	/// ParticleSettings initializers.
	/// </summary>
	protected override void InitializeSettings(ParticleSettings settings)
	{
		settings.TextureName = ResourceStrings.ResolveString(474043254);
		settings.MaxParticles = 2000;
		settings.Lifetime = System.TimeSpan.FromSeconds(2d);
		settings.MinSpeed = 0f;
		settings.MaxSpeed = 2f;
		settings.Damping = - 1f;
		settings.Scale = 1f;
		settings.Gravity = new Vector3(0, - 1, 0);
		settings.Turbulence = 0f;
		settings.StartColor = Color.White;
		settings.EndColor = Color.White;
		settings.MinRotation = 0f;
		settings.MaxRotation = 0f;
		settings.FadeInStart = 0.5f;
		settings.FadeInEnd = 0.5f;
		settings.FadeOutStart = 0.5f;
		settings.FadeOutEnd = 0.5f;
	}
}
internal sealed class EntityRenderer: Entity
{
	/// <summary>
	/// Passes every argument to the base unchanged and sets the stock amount that a refill pickup
	/// consumes to 300.
	/// </summary>
	internal EntityRenderer(VehicleKind kind, string name, int count, string label, bool enabled): base(kind, name, count, label, enabled)
	{
		maxStock = 300u;
	}

	/// <summary>
	/// Only the local player sends the spawn message and may pay stock; ClearSlot runs for every
	/// player, local or not.
	/// </summary>
	internal override void SendPickupRequest(PlayerCharacter player, bool refill)
	{
		if(player == GameContext.Session.GetLocalPlayer())
		{
			VehicleSelector.SendSpawnMessage(CreatureKind.Vehicle, player.Yaw, (float)(System.Math.PI / 2d), 0, 0, player.GetPosition(), player, 0, 0, player.Team, false);
			// Stock is consumed only when the current match uses stock and this is a refill, so a
			// plain pickup spawns without cost.
			if(GameContext.Session.GetCurrentMatch().UsesStock && refill)
			{
				player.ConsumeStock(maxStock);
			}
		}
		ClearSlot(player);
	}
}
/// <summary>
/// Stores values under a single ulong key built from three uint coordinates, so a sparse 3D grid
/// needs only one dictionary lookup.
/// </summary>
internal sealed class VoxelMap<TValue>: System.Collections.Generic.Dictionary<ulong, TValue>
{
	/// <summary>
	/// Returns default(TValue) when no entry exists, because TryGetValue leaves the out value at
	/// its default on a miss.
	/// </summary>
	internal TValue Get(uint x, uint y, uint z)
	{
		TValue value = default(TValue);
		TryGetValue(x + y * 4294967295ul + z * 18446744065119617025ul, out value);
		return value;
	}

	/// <summary>
	/// Must build its key with the same formula as Get, otherwise stored values could not be found
	/// again; the indexer overwrites an existing entry instead of throwing.
	/// </summary>
	internal void Set(uint x, uint y, uint z, TValue value)
	{
		ulong key = x + y * 4294967295ul + z * 18446744065119617025ul;
		this[key] = value;
	}
}
internal sealed class WorldMenu: CaptionPanel
{
	// Its title and the labels of its generator items are hidden strings that are not in the tree.
	internal WorldMenu() : base(string.Empty)
	{
	}

	/// <summary>
	/// Each Select handler draws a fresh seed from the shared random source, installs the generator
	/// it constructs and rebuilds every loaded chunk; handler names and generator types differ, so
	/// go by the constructed type.
	/// </summary>
	internal void SelectRoomsGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new FlatGenerator(2, 3, 4, 5);
		RegenerateWorld();
	}

	internal void SelectCaveGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new TerrainGenerator4();
		RegenerateWorld();
	}

	internal void SelectMazeGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new ForestGenerator();
		RegenerateWorld();
	}

	internal void SelectCityGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new TerrainGenerator2();
		RegenerateWorld();
	}

	internal void SelectForestGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new TerrainGenerator3();
		RegenerateWorld();
	}

	internal void SelectIslandGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new TerrainGenerator5();
		RegenerateWorld();
	}

	internal void SelectDesertGenerator(object sender, ClickEventArgs e)
	{
		WorldManager.Seed = GameState2.RandomSource.Next();
		WorldManager.Generator = new DesertGenerator();
		RegenerateWorld();
	}

	/// <summary>
	/// The chunk worker is stopped before any chunk is rewritten and restarted only after
	/// GenerateChunks, and the loading flag spans that whole stretch.
	/// </summary>
	private void RegenerateWorld()
	{
		GameContext.GetGame().SetLoading(true);
		((ChunkRenderer)GameContext.Session.Hud).StopWorker();
		WorldManager.ClearSpecialBlocks();
		GameContext.GetGame().LoadingProgress = 0;
		int processed = 0;
		foreach(Chunk chunk in WorldManager.World.Values)
		{
			// Resetting the state first means a chunk left half-built by earlier work is treated
			// as new by the generator.
			chunk.State = ChunkState.None;
			WorldManager.Generator.Generate(chunk);
			// Progress is the share of chunks done; with 200 chunks, after the 50th it is (int)(50
			// / 200f * 100) = 25. Dividing as float keeps it from truncating to 0.
			GameContext.GetGame().LoadingProgress = (int)((processed = processed + 1) / (float)WorldManager.World.Count * 100f);
		}
		// Set explicitly so an empty world, where the loop never runs, still reports 100.
		GameContext.GetGame().LoadingProgress = 100;
		GameContext.Session.Hud.GenerateChunks();
		((ChunkRenderer)GameContext.Session.Hud).StartWorker();
		GameContext.GetGame().SetLoading(false);
		// Closes the menu for its controlling player, or for PlayerIndex.One when there is none.
		HandleBack(GetControllingPlayer().HasValue ? (PlayerIndex)GetControllingPlayer().Value : PlayerIndex.One);
	}

	protected override void HandleBack(PlayerIndex playerIndex)
	{
		base.HandleBack(playerIndex);
		GameContext.HideMouse();
	}
}
/// <summary>
/// Lights chunks in two passes (sky seeding, then flood fill) and removes light by recursive
/// darkening; every step away from a source keeps 90% of the value, truncated.
/// </summary>
internal static class LightSolver
{
	/// <summary>
	/// Min starts at the largest point and max at zero as an empty-box marker, so the first
	/// ExpandDirtyBounds sets both to that position.
	/// </summary>
	internal static GridPoint DirtyMin = GridPoint.Max;
	internal static GridPoint DirtyMax = GridPoint.Zero;
	internal static System.Collections.Generic.List<LightSolver.DirtyRegion> PendingDirtyRegions = new System.Collections.Generic.List<LightSolver.DirtyRegion>(25);
	public static void Relight(Chunk chunk)
	{
		SeedSkyLight(chunk);
		PropagateLight(chunk);
	}

	/// <summary>
	/// Skips a chunk already seeded and waiting for PropagateLight, so its seeded values are not
	/// redone.
	/// </summary>
	internal static void SeedSkyLight(Chunk chunk)
	{
		if(chunk.HasPendingRelight)
		{
			return;
		}
		BlockState[] blocks = chunk.Blocks;
		int index;
		byte x, z;
		short y;
		bool covered;
		OptionFlags tile;
		// Columns are scanned down to one block below the chunk's lowest block, clamped at 0.
		int lowest = System.Math.Max(0, chunk.LowestBlock.Y - 1);
		for(x = 0; x < Chunk.ChunkSize.X; x++)
		{
			for(z = 0; z < Chunk.ChunkSize.Z; z++)
			{
				int column = x * Chunk.XStride + z * Chunk.ChunkSize.Y;
				covered = false;
				// y is a short so the loop can reach -1 and stop when lowest is 0; a byte counter
				// would wrap to 255 and never end.
				for(y = Chunk.MaxLocal.Y; y >= lowest; y--)
				{
					index = column + y;
					tile = TileTable.Tiles[(int)(byte)blocks[index].Type];
					// Once a tile that does not show on the minimap is met, covered stays true, so
					// it and every block below it get light 0 while blocks above get 16.
					if(!tile.ShowMinimap)
					{
						covered = true;
					}
					ref BlockState block = ref blocks[index];
					block.Light = (byte)(!covered ? 16 : 0);
					// Colors are reset to the tile's background color, replacing any colored light
					// stored earlier.
					Color color = tile.BackgroundColor;
					blocks[index].Red = color.R;
					blocks[index].Green = color.G;
					blocks[index].Blue = color.B;
				}
			}
		}
		chunk.HasPendingRelight = true;
	}

	/// <summary>
	/// Pushes attenuated light from every lit block to its six neighbors in the chunk and pulls
	/// light in across chunk borders from the facing block of each neighbor chunk.
	/// </summary>
	internal static void PropagateLight(Chunk chunk)
	{
		byte y, x, z;
		int column;
		byte light;
		Color color;
		int stride;
		BlockOffset size = Chunk.ChunkSize;
		stride = Chunk.XStride;
		for(x = 0; x < size.X; x++)
		{
			for(z = 0; z < size.Z; z++)
			{
				column = x * stride + z * size.Y;
				for(y = (byte)System.Math.Max(0, chunk.LowestBlock.Y - 1); y < size.Y; y++)
				{
					if(TileTable.Tiles[(int)(byte)chunk.Blocks[column + y].Type].ShowScores || TileTable.Tiles[(int)(byte)chunk.Blocks[column + y].Type].ShowMinimap)
					{
						// A value of 1 is skipped because Attenuate(1) is 0 and would spread
						// nothing.
						if(chunk.Blocks[column + y].Light > 1 || chunk.Blocks[column + y].Red > 1 || chunk.Blocks[column + y].Green > 1 || chunk.Blocks[column + y].Blue > 1)
						{
							light = Attenuate(chunk.Blocks[column + y].Light);
							color = new Color((int)Attenuate(chunk.Blocks[column + y].Red), (int)Attenuate(chunk.Blocks[column + y].Green), (int)Attenuate(chunk.Blocks[column + y].Blue));
							if(x > 0)
							{
								SpreadLight(chunk, (byte)(x - 1), y, z, light, color, chunk.State);
							}
							if(x < Chunk.MaxLocal.X)
							{
								SpreadLight(chunk, (byte)(x + 1), y, z, light, color, chunk.State);
							}
							if(y > 0)
							{
								SpreadLight(chunk, x, (byte)(y - 1), z, light, color, chunk.State);
							}
							if(y < Chunk.MaxLocal.Y)
							{
								SpreadLight(chunk, x, (byte)(y + 1), z, light, color, chunk.State);
							}
							if(z > 0)
							{
								SpreadLight(chunk, x, y, (byte)(z - 1), light, color, chunk.State);
							}
							if(z < Chunk.MaxLocal.Z)
							{
								SpreadLight(chunk, x, y, (byte)(z + 1), light, color, chunk.State);
							}
						}
						// A block on this chunk's x == 0 face takes the attenuated light of the
						// east neighbor's block at MaxLocal.X, the facing cell; the other three
						// checks pair faces the same way.
						if(chunk.NeighborEast != null && x == 0)
						{
							BlockState east = chunk.NeighborEast.GetLocalBlock(Chunk.MaxLocal.X, y, z, false);
							SpreadLight(chunk, x, y, z, Attenuate(east.Light), AttenuateColor(east.GetTint()), chunk.State);
						}
						if(chunk.NeighborWest != null && x == Chunk.MaxLocal.X)
						{
							BlockState west = chunk.NeighborWest.GetLocalBlock(0, y, z, false);
							SpreadLight(chunk, x, y, z, Attenuate(west.Light), AttenuateColor(west.GetTint()), chunk.State);
						}
						if(chunk.NeighborSouth != null && z == 0)
						{
							BlockState south = chunk.NeighborSouth.GetLocalBlock(x, y, Chunk.MaxLocal.Z, false);
							SpreadLight(chunk, x, y, z, Attenuate(south.Light), AttenuateColor(south.GetTint()), chunk.State);
						}
						if(chunk.NeighborNorth != null && z == Chunk.MaxLocal.Z)
						{
							BlockState north = chunk.NeighborNorth.GetLocalBlock(x, y, 0, false);
							SpreadLight(chunk, x, y, z, Attenuate(north.Light), AttenuateColor(north.GetTint()), chunk.State);
						}
					}
				}
			}
		}
		// Clearing the flag lets SeedSkyLight process this chunk again later.
		chunk.HasPendingRelight = false;
	}

	/// <summary>
	/// Relights a world-space box grown by one block on each side, raising each block's color to at
	/// least its tile's background color before spreading it like PropagateLight.
	/// </summary>
	internal static void RelightRegion(GridPoint min, GridPoint max)
	{
		Chunk chunk;
		byte localX, localY, localZ;
		uint index, worldY, worldX, worldZ;
		byte light;
		Color color;
		OptionFlags tile;
		int stride;
		uint startX, startY, startZ, endX, endY, endZ, column;
		BlockOffset size = Chunk.ChunkSize;
		stride = Chunk.XStride;
		// A zero bound stays at 0 instead of wrapping to UInt32.MaxValue.
		startX = min.X == 0u ? 0u : min.X - 1u;
		startY = min.Y == 0u ? 0u : min.Y - 1u;
		startZ = min.Z == 0u ? 0u : min.Z - 1u;
		endX = max.X == System.UInt32.MaxValue ? System.UInt32.MaxValue : max.X + 1u;
		endY = max.Y == System.UInt32.MaxValue ? System.UInt32.MaxValue : max.Y + 1u;
		endZ = max.Z == System.UInt32.MaxValue ? System.UInt32.MaxValue : max.Z + 1u;
		for(worldX = startX; worldX <= endX; worldX++)
		{
			for(worldZ = startZ; worldZ <= endZ; worldZ++)
			{
				// The column offset depends only on world x and z reduced to local chunk
				// coordinates, so it is computed once per column.
				column = (uint)(worldX % size.X * (ulong)stride + (ulong)(worldZ % size.Z * size.Y));
				for(worldY = startY; worldY <= endY; worldY++)
				{
					// Rows at or above the chunk height are skipped, which keeps index = column +
					// worldY inside the chunk.
					if(worldY < size.Y)
					{
						chunk = WorldManager.GetChunkAt(new Vector3(worldX, worldY, worldZ));
						if(chunk != null)
						{
							// Visited chunks have their pending flag cleared so a later
							// SeedSkyLight can seed them again.
							chunk.HasPendingRelight = false;
							localX = (byte)(worldX % Chunk.ChunkSize.X);
							localY = (byte)(worldY % Chunk.ChunkSize.Y);
							localZ = (byte)(worldZ % Chunk.ChunkSize.Z);
							index = column + worldY;
							tile = TileTable.Tiles[(int)(byte)chunk.Blocks[index].Type];
							if(tile.ShowMinimap || tile.ShowScores)
							{
								Color tileColor = tile.BackgroundColor;
								chunk.Blocks[index].Red = System.Math.Max(chunk.Blocks[index].Red, tileColor.R);
								chunk.Blocks[index].Green = System.Math.Max(chunk.Blocks[index].Green, tileColor.G);
								chunk.Blocks[index].Blue = System.Math.Max(chunk.Blocks[index].Blue, tileColor.B);
								if(chunk.Blocks[index].Light > 1 || chunk.Blocks[index].Red > 1 || chunk.Blocks[index].Green > 1 || chunk.Blocks[index].Blue > 1)
								{
									light = Attenuate(chunk.Blocks[index].Light);
									color = new Color((int)Attenuate(chunk.Blocks[index].Red), (int)Attenuate(chunk.Blocks[index].Green), (int)Attenuate(chunk.Blocks[index].Blue));
									if(localX > 0)
									{
										SpreadLight(chunk, (byte)(localX - 1), localY, localZ, light, color, chunk.State);
									}
									if(localX < Chunk.MaxLocal.X)
									{
										SpreadLight(chunk, (byte)(localX + 1), localY, localZ, light, color, chunk.State);
									}
									if(localY > 0)
									{
										SpreadLight(chunk, localX, (byte)(localY - 1), localZ, light, color, chunk.State);
									}
									if(localY < Chunk.MaxLocal.Y)
									{
										SpreadLight(chunk, localX, (byte)(localY + 1), localZ, light, color, chunk.State);
									}
									if(localZ > 0)
									{
										SpreadLight(chunk, localX, localY, (byte)(localZ - 1), light, color, chunk.State);
									}
									if(localZ < Chunk.MaxLocal.Z)
									{
										SpreadLight(chunk, localX, localY, (byte)(localZ + 1), light, color, chunk.State);
									}
								}
								if(chunk.NeighborEast != null && localX == 0)
								{
									BlockState east = chunk.NeighborEast.GetLocalBlock(Chunk.MaxLocal.X, localY, localZ, false);
									SpreadLight(chunk, localX, localY, localZ, Attenuate(east.Light), AttenuateColor(east.GetTint()), chunk.State);
								}
								if(chunk.NeighborWest != null && localX == Chunk.MaxLocal.X)
								{
									BlockState west = chunk.NeighborWest.GetLocalBlock(0, localY, localZ, false);
									SpreadLight(chunk, localX, localY, localZ, Attenuate(west.Light), AttenuateColor(west.GetTint()), chunk.State);
								}
								if(chunk.NeighborSouth != null && localZ == 0)
								{
									BlockState south = chunk.NeighborSouth.GetLocalBlock(localX, localY, Chunk.MaxLocal.Z, false);
									SpreadLight(chunk, localX, localY, localZ, Attenuate(south.Light), AttenuateColor(south.GetTint()), chunk.State);
								}
								if(chunk.NeighborNorth != null && localZ == Chunk.MaxLocal.Z)
								{
									BlockState north = chunk.NeighborNorth.GetLocalBlock(localX, localY, 0, false);
									SpreadLight(chunk, localX, localY, localZ, Attenuate(north.Light), AttenuateColor(north.GetTint()), chunk.State);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Recursive flood fill: raises a block to the incoming light and color, then forwards the
	/// attenuated values to its six neighbors, crossing into neighbor chunks at the borders.
	/// </summary>
	internal static void SpreadLight(Chunk chunk, byte x, byte y, byte z, byte light, Color color, ChunkState state)
	{
		byte nextLight;
		Color nextColor;
		int index = x * Chunk.XStride + z * Chunk.ChunkSize.Y + y;
		if(index > chunk.Blocks.Length)
		{
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474023146));
			BufferedLogger log = GameState2.Log;
			object[] parts =
			{
				ResourceStrings.ResolveString(474075632),
				x,
				ResourceStrings.ResolveString(474069729),
				y,
				ResourceStrings.ResolveString(474069729),
				z,
				ResourceStrings.ResolveString(474071202)
			};
			log.BufferInfo(string.Concat(parts));
		}
		BlockState block = chunk.Blocks[index];
		// Nothing to raise when the block already has at least this light and every color channel
		// at least as strong, which is what ends the recursion.
		if(block.Light >= light)
		{
			if(block.Red >= color.R && block.Green >= color.G && block.Blue >= color.B)
			{
				return;
			}
		}
		if((byte)block.Type > TileTable.Tiles.Length)
		{
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474023061));
			GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474022996) + block.Type);
		}
		// Tiles hidden from the minimap block light, so they keep their values and do not pass
		// light on.
		if(!TileTable.Tiles[(int)(byte)block.Type].ShowMinimap)
		{
			return;
		}
		// A Ready chunk is marked Lightened so the change is visible to code that checks chunk
		// state.
		if(chunk.State == ChunkState.Ready)
		{
			chunk.State = ChunkState.Lightened;
		}
		// The copy is raised channel by channel, each to the larger of stored and incoming, and
		// then written back over the array element.
		block.Light = System.Math.Max(block.Light, light);
		block.Red = System.Math.Max(block.Red, color.R);
		block.Green = System.Math.Max(block.Green, color.G);
		block.Blue = System.Math.Max(block.Blue, color.B);
		ref BlockState target = ref chunk.Blocks[index];
		target = block;
		if(color.R > 1 || color.G > 1 || color.B > 1 || light > 1)
		{
			byte fadedLight;
			// A channel spreads further only if the incoming value won or tied here; otherwise the
			// block was already brighter in that channel and forwards 0 for it. Example: light 16
			// into a block at 5 stores 16 and forwards 14; light 14 into a block at 16 forwards 0.
			if(block.Light != light)
			{
				fadedLight = 0;
			}
			else
			{
				fadedLight = Attenuate(light);
			}
			nextLight = fadedLight;
			int red;
			if(block.Red != color.R)
			{
				red = 0;
			}
			else
			{
				red = Attenuate(color.R);
			}
			int green;
			if(block.Green != color.G)
			{
				green = 0;
			}
			else
			{
				green = Attenuate(color.G);
			}
			int blue;
			if(block.Blue != color.B)
			{
				blue = 0;
			}
			else
			{
				blue = Attenuate(color.B);
			}
			nextColor = new Color(red, green, blue);
			// Sky light 16 fades 16, 14, 12, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, so it reaches about a
			// dozen blocks before the > 1 check stops it.
			if(x > 0)
			{
				SpreadLight(chunk, (byte)(x - 1), y, z, nextLight, nextColor, state);
			}
			if(x < Chunk.MaxLocal.X)
			{
				SpreadLight(chunk, (byte)(x + 1), y, z, nextLight, nextColor, state);
			}
			if(y > 0)
			{
				SpreadLight(chunk, x, (byte)(y - 1), z, nextLight, nextColor, state);
			}
			if(y < Chunk.MaxLocal.Y)
			{
				SpreadLight(chunk, x, (byte)(y + 1), z, nextLight, nextColor, state);
			}
			if(z > 0)
			{
				SpreadLight(chunk, x, y, (byte)(z - 1), nextLight, nextColor, state);
			}
			if(z < Chunk.MaxLocal.Z)
			{
				SpreadLight(chunk, x, y, (byte)(z + 1), nextLight, nextColor, state);
			}
			// At a chunk border the fill continues in the neighbor chunk on its opposite face,
			// such as MaxLocal.X of the east chunk when x is 0.
			if(x == 0 && chunk.NeighborEast != null)
			{
				SpreadLight(chunk.NeighborEast, Chunk.MaxLocal.X, y, z, nextLight, nextColor, state);
			}
			if(x == Chunk.MaxLocal.X && chunk.NeighborWest != null)
			{
				SpreadLight(chunk.NeighborWest, 0, y, z, nextLight, nextColor, state);
			}
			if(z == 0 && chunk.NeighborSouth != null)
			{
				SpreadLight(chunk.NeighborSouth, x, y, Chunk.MaxLocal.Z, nextLight, nextColor, state);
			}
			if(z == Chunk.MaxLocal.Z && chunk.NeighborNorth != null)
			{
				SpreadLight(chunk.NeighborNorth, x, y, 0, nextLight, nextColor, state);
			}
		}
	}

	/// <summary>
	/// Recursively clears light that came from a removed source, stopping at blocks that hold at
	/// least the source's light, as those must be lit from elsewhere; cleared blocks are not relit
	/// here.
	/// </summary>
	internal static void DarkenLight(GridPoint position, byte previousLight)
	{
		if(position.Y < 0u || position.Y >= Chunk.ChunkSize.Y || previousLight < 1)
		{
			return;
		}
		Chunk chunk = WorldManager.GetChunkAt(position.ToVector3());
		if(chunk == null)
		{
			return;
		}
		int index = (int)(position.X % Chunk.ChunkSize.X * (ulong)Chunk.XStride + (ulong)(position.Z % Chunk.ChunkSize.Z * Chunk.ChunkSize.Y) + (ulong)position.Y);
		// Example: a block at 14 next to a removed 16 is cleared and passes 14 on; a neighbor at
		// 12 is then cleared, while one at 16, lit by another source, is kept.
		if(chunk.Blocks[index].Light >= previousLight || chunk.Blocks[index].Light == previousLight && previousLight == 16 || chunk.Blocks[index].Light == 0)
		{
			return;
		}
		// Every cleared block grows the shared dirty box so the affected area can be queued by
		// RecordDirtyRegion.
		ExpandDirtyBounds(position);
		byte light = chunk.Blocks[index].Light;
		chunk.Blocks[index].Light = 0;
		if(chunk.State == ChunkState.Ready)
		{
			chunk.State = ChunkState.Darkened;
		}
		// Each neighbor gets the value this block had before it was cleared, so the threshold
		// falls as the clearing moves outward.
		DarkenLight(new GridPoint(position.X + 1u, position.Y, position.Z), light);
		DarkenLight(new GridPoint(position.X - 1u, position.Y, position.Z), light);
		DarkenLight(new GridPoint(position.X, position.Y + 1u, position.Z), light);
		DarkenLight(new GridPoint(position.X, position.Y - 1u, position.Z), light);
		DarkenLight(new GridPoint(position.X, position.Y, position.Z + 1u), light);
		DarkenLight(new GridPoint(position.X, position.Y, position.Z - 1u), light);
	}

	/// <summary>
	/// Like DarkenLight but for RGB, with depth limiting how many steps the clearing can travel.
	/// </summary>
	internal static void DarkenColoredLight(GridPoint position, Color color, int depth)
	{
		if(depth <= 0 || position.Y < 0u || position.Y >= Chunk.ChunkSize.Y || color.R <= 1 && color.G <= 1 && color.B <= 1)
		{
			return;
		}
		Chunk chunk = WorldManager.GetChunkAt(position.ToVector3());
		if(chunk == null)
		{
			return;
		}
		int index = (int)(position.X % Chunk.ChunkSize.X * (ulong)Chunk.XStride + (ulong)(position.Z % Chunk.ChunkSize.Z * Chunk.ChunkSize.Y) + (ulong)(position.Y % Chunk.ChunkSize.Y));
		// Stops when the block is at least as bright in every channel, already uncolored, or its
		// tile shows on the scoreboard.
		if(chunk.Blocks[index].Red >= color.R && chunk.Blocks[index].Green >= color.G && chunk.Blocks[index].Blue >= color.B || chunk.Blocks[index].Red == 0 && chunk.Blocks[index].Green == 0 && chunk.Blocks[index].Blue == 0 || TileTable.Tiles[(int)(byte)chunk.Blocks[index].Type].ShowScores)
		{
			return;
		}
		ExpandDirtyBounds(position);
		// The tint is read before channels are zeroed, so neighbors are compared against this
		// block's former color.
		Color tint = chunk.Blocks[index].GetTint();
		// Only channels no brighter than the incoming color are cleared; a brighter channel keeps
		// its value.
		if(chunk.Blocks[index].Red <= color.R)
		{
			chunk.Blocks[index].Red = 0;
		}
		if(chunk.Blocks[index].Green <= color.G)
		{
			chunk.Blocks[index].Green = 0;
		}
		if(chunk.Blocks[index].Blue <= color.B)
		{
			chunk.Blocks[index].Blue = 0;
		}
		if(chunk.State == ChunkState.Ready)
		{
			chunk.State = ChunkState.Darkened;
		}
		DarkenColoredLight(new GridPoint(position.X + 1u, position.Y, position.Z), tint, depth - 1);
		DarkenColoredLight(new GridPoint(position.X - 1u, position.Y, position.Z), tint, depth - 1);
		DarkenColoredLight(new GridPoint(position.X, position.Y + 1u, position.Z), tint, depth - 1);
		DarkenColoredLight(new GridPoint(position.X, position.Y - 1u, position.Z), tint, depth - 1);
		DarkenColoredLight(new GridPoint(position.X, position.Y, position.Z + 1u), tint, depth - 1);
		DarkenColoredLight(new GridPoint(position.X, position.Y, position.Z - 1u), tint, depth - 1);
	}

	/// <summary>
	/// Keeps 90% and truncates: 16 gives 14 and 255 gives 229, while 1 gives 0.
	/// </summary>
	private static byte Attenuate(byte value)
	{
		return (byte)(value * 0.9f);
	}

	private static Color AttenuateColor(Color color)
	{
		// The three-int Color constructor sets alpha to 255.
		return new Color((int)Attenuate(color.R), (int)Attenuate(color.G), (int)Attenuate(color.B));
	}

	/// <summary>
	/// Queues the accumulated box only when both bounds have moved from their empty markers, then
	/// resets them for the next batch.
	/// </summary>
	internal static void RecordDirtyRegion()
	{
		if(DirtyMax != GridPoint.Zero && DirtyMin != GridPoint.Max)
		{
			System.Collections.Generic.List<LightSolver.DirtyRegion> regions = PendingDirtyRegions;
			LightSolver.DirtyRegion region;
			region = default(LightSolver.DirtyRegion);
			region.Min = DirtyMin;
			region.Max = DirtyMax;
			regions.Add(region);
			DirtyMax = GridPoint.Zero;
			DirtyMin = GridPoint.Max;
		}
	}

	internal static void ExpandDirtyBounds(GridPoint position)
	{
		// Grows the box one axis at a time, so min and max may take components from different
		// positions.
		DirtyMin = new GridPoint(System.Math.Min(position.X, DirtyMin.X), System.Math.Min(position.Y, DirtyMin.Y), System.Math.Min(position.Z, DirtyMin.Z));
		DirtyMax = new GridPoint(System.Math.Max(position.X, DirtyMax.X), System.Math.Max(position.Y, DirtyMax.Y), System.Math.Max(position.Z, DirtyMax.Z));
	}
	internal struct DirtyRegion
	{
		internal GridPoint Min;
		internal GridPoint Max;
	}
}
/// <summary>
/// Pairs a text label with an integer priority.
/// </summary>
internal sealed class LabeledValue
{
	internal string Label;
	internal int Priority;
	internal LabeledValue(string label, int priority)
	{
		Label = label;
		Priority = priority;
	}
}
/// <summary>
/// Menu item that shows a level and a score computed as BaseValue + Multiplier * level, where
/// selecting raises the level by Step.
/// </summary>
internal sealed class ScoreDisplay: MenuItem
{
	internal int Slot = 1;
	internal float BaseValue;
	internal float Multiplier;
	private readonly bool showAsInteger;
	internal int Step;
	internal int MaxLevel;
	private int level;
	/// <summary>
	/// All tuning numbers are copied from stats at construction, and the level starts at 0.
	/// </summary>
	internal ScoreDisplay(string text, SpriteFont font, bool showAsInteger, PartStats stats): base(text, font)
	{
		BaseValue = stats.BaseValue;
		Multiplier = stats.Multiplier;
		this.showAsInteger = showAsInteger;
		Step = stats.Step;
		MaxLevel = stats.MaxLevel;
		SetLevel(0);
	}

	internal float ComputeScore()
	{
		return BaseValue + Multiplier * GetLevel();
	}

	internal int GetLevel()
	{
		return level;
	}

	internal void SetLevel(int value)
	{
		level = value;
	}

	protected internal override void Select(PlayerIndex playerIndex)
	{
		// The level rises only if the whole step fits; with Step 2 and MaxLevel 5 it goes 0, 2, 4
		// and then stays at 4.
		if(GetLevel() + Step <= MaxLevel)
		{
			SetLevel(GetLevel() + Step);
		}
	}

	internal override void Draw2(bool isSelected, GameTime gameTime, float scrollOffset, bool isActive)
	{
		base.Draw2(isSelected, gameTime, scrollOffset, isActive);
		SpriteBatch levelBatch = GameContext.GetGame().GetScreenManager().GetSpriteBatch();
		SpriteFont levelFont = Font;
		int currentLevel = GetLevel();
		// The level is drawn centered at x = 564 and the score at x = 661, both vertically
		// centered on the item and shifted by the scroll offset.
		SpriteHelper.DrawCenteredString(levelBatch, levelFont, currentLevel.ToString(), new Vector2(564, Position.Y + GetHeight() / 2 - scrollOffset + 2f), GetTextColor(false), GetTextColor(true));
		SpriteBatch scoreBatch = GameContext.GetGame().GetScreenManager().GetSpriteBatch();
		SpriteFont scoreFont = Font;
		string scoreText;
		if(showAsInteger)
		{
			// Integer mode truncates the score toward zero instead of rounding it.
			int score = (int)ComputeScore();
			scoreText = score.ToString();
		}
		else
		{
			float score = ComputeScore();
			scoreText = score.ToString(ResourceStrings.ResolveString(474051135));
		}
		SpriteHelper.DrawCenteredString(scoreBatch, scoreFont, scoreText, new Vector2(661, Position.Y + GetHeight() / 2 - scrollOffset + 2f), GetTextColor(false), GetTextColor(true));
	}

	internal void Reset()
	{
		SetLevel(0);
	}

	internal void Decrease()
	{
		// Lowering by a full step only when the level is at least Step keeps it from going below
		// 0.
		if(GetLevel() >= Step)
		{
			SetLevel(GetLevel() - Step);
		}
	}

	internal override int GetTextWidth()
	{
		// The text width reaches a fixed right edge at 680, so it shrinks as the item moves right.
		float right = 680f;
		return (int)(right - Position.X);
	}

	internal override void UpdateBounds(float scrollOffset)
	{
		int padding = 6;
		Vector2 origin = new Vector2(Position.X, Position.Y - scrollOffset);
		// Bounds start 3 pixels left of and 3 pixels below the item's scrolled origin (half of the
		// 6-pixel padding).
		Bounds = new Rectangle((int)origin.X - padding / 2, (int)origin.Y + padding / 2, GetTextWidth(), GetHeight());
	}
}
