/*
 * Turns a chunk's block grid into triangle meshes and uploads them as 16-bit indexed GPU buffers.
 * BuildFaces walks every column and sends each visible block to AddBlockFaces or AddModelBlock.
 * Those emit faces through AddVertex and the index helpers into shared lists, with water kept
 * apart from all other blocks. The index helpers also cut the stream into batches of at most 65536
 * vertices, and UploadMeshBuffers turns each batch into one buffer pair on the chunk.
 * RebuildWorldMesh reuses BuildFaces over every loaded chunk to make one position-and-color mesh.
 * Each BuildFaces clears the shared lists, so one builder can run only one build at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft.model;

internal sealed class ChunkMeshBuilder
{
	/// <summary>
	/// Keeps the device for creating buffers and looks up two non-public instance fields, one of
	/// the BillboardVertex list type and one of the ushort list type, once here rather than on
	/// every build.
	/// </summary>
	internal ChunkMeshBuilder(GraphicsDevice graphicsDevice)
	{
		this.graphicsDevice = graphicsDevice;
		this.vertexItemsField = typeof(List<BillboardVertex>).GetField(ResourceStrings.ResolveString(474080562), BindingFlags.Instance | BindingFlags.NonPublic);
		this.indexItemsField = typeof(List<ushort>).GetField(ResourceStrings.ResolveString(474080562), BindingFlags.Instance | BindingFlags.NonPublic);
	}

	/// <summary>
	/// Resets all output lists and batch state, then meshes the chunk into them; it uploads
	/// nothing. Blocks are read at columnIndex + y, so Blocks stores each (x, z) column as
	/// ChunkSize.Y consecutive entries.
	/// </summary>
	internal void BuildFaces(Chunk chunk)
	{
		this.opaqueVertices.Clear();
		this.opaqueIndices.Clear();
		this.transparentVertices.Clear();
		this.transparentIndices.Clear();
		this.opaqueBatches.Clear();
		this.transparentBatches.Clear();
		// Offsets restart at zero so the first face's indices count from the first vertex of the
		// first batch.
		this.opaqueVertexOffset = 0;
		this.transparentVertexOffset = 0;
		// The scan range is [low, high), from one layer below LowestBlock to one above
		// HighestBlock, clamped at the floor. Example: LowestBlock.Y 5 and HighestBlock.Y 40 give
		// low 4 and high 41, so y runs from 4 through 40.
		byte low = (byte)((chunk.LowestBlock.Y == 0) ? 0 : (chunk.LowestBlock.Y - 1));
		// When HighestBlock.Y already equals ChunkSize.Y, high stays there, so columnIndex + y
		// never reaches into the next column.
		byte high = (byte)((chunk.HighestBlock.Y == Chunk.ChunkSize.Y) ? Chunk.ChunkSize.Y : (chunk.HighestBlock.Y + 1));
		byte x = 0;
		while ((int)x < (int)Chunk.ChunkSize.X)
		{
			for (byte z = 0; z < Chunk.ChunkSize.Z; z += 1)
			{
				// XStride steps one x slice, and each z step moves ChunkSize.Y entries, one whole
				// column.
				int columnIndex = (int)(x * Chunk.XStride + z * Chunk.ChunkSize.Y);
				// Edge columns widen the range to cover the neighbor chunk's filled span, because
				// AddBlockFaces decides border faces from the neighbor's cells. Without a
				// neighbor, the whole column height is scanned. The range only ever widens, so a
				// widening made at one column carries into every later column of the loop.
				if (x == 0)
				{
					if (chunk.NeighborEast == null)
					{
						high = Chunk.ChunkSize.Y;
						low = 0;
					}
					else
					{
						high = Math.Max(high, chunk.NeighborEast.HighestBlock.Y);
						low = Math.Min(low, chunk.NeighborEast.LowestBlock.Y);
					}
				}
				else if (x == Chunk.MaxLocal.X)
				{
					if (chunk.NeighborWest == null)
					{
						high = Chunk.ChunkSize.Y;
						low = 0;
					}
					else
					{
						high = Math.Max(high, chunk.NeighborWest.HighestBlock.Y);
						low = Math.Min(low, chunk.NeighborWest.LowestBlock.Y);
					}
				}
				// The z edges are handled independently of the x edges, so a corner column can
				// widen from both an x and a z neighbor.
				if (z == 0)
				{
					if (chunk.NeighborSouth == null)
					{
						high = Chunk.ChunkSize.Y;
						low = 0;
					}
					else
					{
						high = Math.Max(high, chunk.NeighborSouth.HighestBlock.Y);
						low = Math.Min(low, chunk.NeighborSouth.LowestBlock.Y);
					}
				}
				else if (z == Chunk.MaxLocal.Z)
				{
					if (chunk.NeighborNorth == null)
					{
						high = Chunk.ChunkSize.Y;
						low = 0;
					}
					else
					{
						high = Math.Max(high, chunk.NeighborNorth.HighestBlock.Y);
						low = Math.Min(low, chunk.NeighborNorth.LowestBlock.Y);
					}
				}
				// Each non-hidden block at or above minLayer is meshed. Tiles flagged IsCrossModel
				// get the crossed-plane shape, and all others get cube faces culled against their
				// neighbors.
				for (byte y = low; y < high; y += 1)
				{
					if (!TileTable.Tiles[(int)chunk.Blocks[columnIndex + (int)y].Type].IsHidden && y >= this.minLayer)
					{
						if (TileTable.Tiles[(int)chunk.Blocks[columnIndex + (int)y].Type].IsCrossModel)
						{
							this.AddModelBlock(chunk.Blocks[columnIndex + (int)y], chunk, new GridPoint((uint)x, (uint)y, (uint)z));
						}
						else
						{
							this.AddBlockFaces(chunk.Blocks[columnIndex + (int)y], chunk, new GridPoint((uint)x, (uint)y, (uint)z));
						}
					}
				}
				// When the scan started above minLayer, the bottom block at y = 0 is still meshed
				// on its own. Since low > minLayer implies low is at least 1, this never repeats a
				// block the loop already handled. This path skips the y >= minLayer test. Example:
				// minLayer 0 and low 4 mesh y 4 upward in the loop and y 0 here, leaving y 1 to 3
				// unvisited.
				if (low > this.minLayer && !TileTable.Tiles[(int)chunk.Blocks[columnIndex].Type].IsHidden)
				{
					if (TileTable.Tiles[(int)chunk.Blocks[columnIndex].Type].IsCrossModel)
					{
						this.AddModelBlock(chunk.Blocks[columnIndex], chunk, new GridPoint((uint)x, 0u, (uint)z));
					}
					else
					{
						this.AddBlockFaces(chunk.Blocks[columnIndex], chunk, new GridPoint((uint)x, 0u, (uint)z));
					}
				}
			}
			x += 1;
		}
	}

	/// <summary>
	/// Rebuilds the chunk's faces and replaces its GPU buffers with one vertex and index buffer per
	/// batch, opaque geometry under VertexLock and water under TransparentLock. It returns false
	/// when buffer creation throws. Buffers of batches already replaced stay in place, including
	/// the whole opaque set when the failure is on the water side.
	/// </summary>
	internal bool UploadMeshBuffers(Chunk chunk)
	{
		this.BuildFaces(chunk);
		// The lists' own arrays are read by a field name that is a hidden string; ToArray gives the same items.
		BillboardVertex[] vertices = this.opaqueVertices.ToArray();
		BillboardVertex[] waterVertices = this.transparentVertices.ToArray();
		ushort[] indices = this.opaqueIndices.ToArray();
		ushort[] waterIndices = this.transparentIndices.ToArray();
		// BuildFaces and the array copies run before the lock is taken, so the lock is held only
		// while buffers are swapped and filled.
		lock (chunk.VertexLock)
		{
			if (this.opaqueVertices.Count > 0)
			{
				int bufferIndex = 0;
				int vertexStart = 0;
				int indexStart = 0;
				// A nonzero offset means faces were added after the last closed batch, so their
				// end is recorded as one more batch boundary. A zero offset with vertices present
				// means the last face closed a batch itself, so no empty buffer is made.
				if (this.opaqueVertexOffset > 0)
				{
					this.opaqueBatches.Add(new Tuple<int, int>(this.opaqueVertices.Count, this.opaqueIndices.Count));
				}
				// Each tuple holds the cumulative vertex and index counts at a batch's end, so a
				// batch's size is its end minus the previous end. Example: a batch closed at
				// (65536, 98304) followed by a tail recorded at (70000, 105000) gives buffers of
				// 65536 and 98304 entries, then 4464 and 6696.
				foreach (Tuple<int, int> batch in this.opaqueBatches)
				{
					VertexBuffer vertexBuffer = null;
					IndexBuffer indexBuffer;
					// Both new buffers are created before any old one is touched, so a failure
					// here leaves the chunk's current buffers in this slot intact.
					try
					{
						vertexBuffer = new VertexBuffer(this.graphicsDevice, typeof(BillboardVertex), batch.Item1 - vertexStart, BufferUsage.WriteOnly);
						indexBuffer = new IndexBuffer(this.graphicsDevice, IndexElementSize.SixteenBits, batch.Item2 - indexStart, BufferUsage.WriteOnly);
					}
					catch (Exception)
					{
						if (vertexBuffer != null)
						{
							vertexBuffer.Dispose();
						}
						GameState2.Log.Error(ResourceStrings.ResolveString(474066976));
						return false;
					}
					// The chunk's lists grow one null slot at a time, which keeps the vertex and
					// index lists the same length and indexed by batch number.
					if (bufferIndex == chunk.OpaqueVertexBuffers.Count)
					{
						chunk.OpaqueVertexBuffers.Add(null);
						chunk.OpaqueIndexBuffers.Add(null);
					}
					// The slot's previous buffers are disposed before being overwritten, so
					// replacing a batch does not leave its old GPU buffers allocated.
					if (chunk.OpaqueVertexBuffers[bufferIndex] != null)
					{
						chunk.OpaqueVertexBuffers[bufferIndex].Dispose();
					}
					if (chunk.OpaqueIndexBuffers[bufferIndex] != null)
					{
						chunk.OpaqueIndexBuffers[bufferIndex].Dispose();
					}
					chunk.OpaqueVertexBuffers[bufferIndex] = vertexBuffer;
					// SetData copies from the shared array starting at this batch's first element.
					// AddQuadIndices made the batch's indices relative to its own first vertex, so
					// they index this buffer directly.
					chunk.OpaqueVertexBuffers[bufferIndex].SetData<BillboardVertex>(vertices, vertexStart, batch.Item1 - vertexStart);
					chunk.OpaqueIndexBuffers[bufferIndex] = indexBuffer;
					chunk.OpaqueIndexBuffers[bufferIndex].SetData<ushort>(indices, indexStart, batch.Item2 - indexStart);
					// This batch's ends become the next batch's starts, since the shared arrays
					// hold all batches back to back.
					vertexStart = batch.Item1;
					indexStart = batch.Item2;
					bufferIndex++;
				}
				// Slots past the last batch written hold buffers from an earlier, larger mesh.
				// Their buffers are disposed, while the slots themselves stay in the lists.
				for (int i = bufferIndex; i < chunk.OpaqueVertexBuffers.Count; i++)
				{
					if (chunk.OpaqueVertexBuffers[i] != null)
					{
						chunk.OpaqueVertexBuffers[i].Dispose();
					}
					if (chunk.OpaqueIndexBuffers[i] != null)
					{
						chunk.OpaqueIndexBuffers[i].Dispose();
					}
				}
			}
			else
			{
				// With no opaque geometry, the chunk's opaque buffers are released through Chunk's
				// helpers.
				Chunk.DisposeVertexBuffers(chunk.OpaqueVertexBuffers);
				Chunk.DisposeIndexBuffers(chunk.OpaqueIndexBuffers);
			}
		}
		// The water pass repeats the opaque steps on the transparent lists, batches and chunk
		// buffers, under its own lock.
		lock (chunk.TransparentLock)
		{
			if (this.transparentVertices.Count > 0)
			{
				int bufferIndex = 0;
				int vertexStart = 0;
				int indexStart = 0;
				if (this.transparentVertexOffset > 0)
				{
					// As on the opaque side, a nonzero offset marks water faces after the last
					// closed batch, and they form the final batch.
					this.transparentBatches.Add(new Tuple<int, int>(this.transparentVertices.Count, this.transparentIndices.Count));
				}
				foreach (Tuple<int, int> batch in this.transparentBatches)
				{
					VertexBuffer vertexBuffer = null;
					IndexBuffer indexBuffer;
					try
					{
						vertexBuffer = new VertexBuffer(this.graphicsDevice, typeof(BillboardVertex), batch.Item1 - vertexStart, BufferUsage.WriteOnly);
						indexBuffer = new IndexBuffer(this.graphicsDevice, IndexElementSize.SixteenBits, batch.Item2 - indexStart, BufferUsage.WriteOnly);
					}
					catch (Exception)
					{
						if (vertexBuffer != null)
						{
							vertexBuffer.Dispose();
						}
						GameState2.Log.Error(ResourceStrings.ResolveString(474066976));
						return false;
					}
					if (bufferIndex == chunk.TransparentVertexBuffers.Count)
					{
						chunk.TransparentVertexBuffers.Add(null);
						chunk.TransparentIndexBuffers.Add(null);
					}
					if (chunk.TransparentVertexBuffers[bufferIndex] != null)
					{
						chunk.TransparentVertexBuffers[bufferIndex].Dispose();
					}
					if (chunk.TransparentIndexBuffers[bufferIndex] != null)
					{
						chunk.TransparentIndexBuffers[bufferIndex].Dispose();
					}
					chunk.TransparentVertexBuffers[bufferIndex] = vertexBuffer;
					// Water vertices and indices come from the transparent copies taken before
					// either lock, so both passes upload data from the same BuildFaces run.
					chunk.TransparentVertexBuffers[bufferIndex].SetData<BillboardVertex>(waterVertices, vertexStart, batch.Item1 - vertexStart);
					chunk.TransparentIndexBuffers[bufferIndex] = indexBuffer;
					chunk.TransparentIndexBuffers[bufferIndex].SetData<ushort>(waterIndices, indexStart, batch.Item2 - indexStart);
					vertexStart = batch.Item1;
					indexStart = batch.Item2;
					bufferIndex++;
				}
				for (int i = bufferIndex; i < chunk.TransparentVertexBuffers.Count; i++)
				{
					if (chunk.TransparentVertexBuffers[i] != null)
					{
						chunk.TransparentVertexBuffers[i].Dispose();
					}
					if (chunk.TransparentIndexBuffers[i] != null)
					{
						chunk.TransparentIndexBuffers[i].Dispose();
					}
				}
			}
			else
			{
				Chunk.DisposeVertexBuffers(chunk.TransparentVertexBuffers);
				Chunk.DisposeIndexBuffers(chunk.TransparentIndexBuffers);
			}
		}
		return true;
	}

	/// <summary>
	/// Emits the cube faces of one block that border something see-through, lighting each corner
	/// either flat or from the surrounding cells. Faces go to AddSmoothFace for locked blocks and
	/// to AddFlatFace otherwise.
	/// </summary>
	private void AddBlockFaces(BlockState block, Chunk chunk, GridPoint localPosition)
	{
		// position is the world cell used for vertex coordinates. x, y and z are local and feed
		// the neighbor lookups, which step one cell past the chunk for border blocks.
		GridPoint position = chunk.Origin + localPosition;
		int x = (int)localPosition.X;
		int y = (int)localPosition.Y;
		int z = (int)localPosition.Z;
		float light0, light1, light2, light3;
		float red0, red1, red2, red3;
		float green0, green1, green2, green3;
		float blue0, blue1, blue2, blue3;
		Color color0, color1, color2, color3;
		// All 26 cells around the block are fetched up front. Left and right are x - 1 and x + 1,
		// back and front are z - 1 and z + 1, and above and below are y + 1 and y - 1. Each face
		// reads its face neighbor plus the edge and corner cells around it.
		BlockState aboveLeftFront = chunk.GetBlockWithNeighbors(x - 1, y + 1, z + 1, true);
		BlockState aboveFront = chunk.GetBlockWithNeighbors(x, y + 1, z + 1, true);
		BlockState aboveRightFront = chunk.GetBlockWithNeighbors(x + 1, y + 1, z + 1, true);
		BlockState aboveLeft = chunk.GetBlockWithNeighbors(x - 1, y + 1, z, true);
		BlockState above = chunk.GetBlockWithNeighbors(x, y + 1, z, true);
		BlockState aboveRight = chunk.GetBlockWithNeighbors(x + 1, y + 1, z, true);
		BlockState aboveLeftBack = chunk.GetBlockWithNeighbors(x - 1, y + 1, z - 1, true);
		BlockState aboveBack = chunk.GetBlockWithNeighbors(x, y + 1, z - 1, true);
		BlockState aboveRightBack = chunk.GetBlockWithNeighbors(x + 1, y + 1, z - 1, true);
		BlockState leftFront = chunk.GetBlockWithNeighbors(x - 1, y, z + 1, true);
		BlockState front = chunk.GetBlockWithNeighbors(x, y, z + 1, true);
		BlockState rightFront = chunk.GetBlockWithNeighbors(x + 1, y, z + 1, true);
		BlockState left = chunk.GetBlockWithNeighbors(x - 1, y, z, true);
		BlockState right = chunk.GetBlockWithNeighbors(x + 1, y, z, true);
		BlockState leftBack = chunk.GetBlockWithNeighbors(x - 1, y, z - 1, true);
		BlockState back = chunk.GetBlockWithNeighbors(x, y, z - 1, true);
		BlockState rightBack = chunk.GetBlockWithNeighbors(x + 1, y, z - 1, true);
		BlockState belowLeftFront = chunk.GetBlockWithNeighbors(x - 1, y - 1, z + 1, true);
		BlockState belowFront = chunk.GetBlockWithNeighbors(x, y - 1, z + 1, true);
		BlockState belowRightFront = chunk.GetBlockWithNeighbors(x + 1, y - 1, z + 1, true);
		BlockState belowLeft = chunk.GetBlockWithNeighbors(x - 1, y - 1, z, true);
		BlockState below = chunk.GetBlockWithNeighbors(x, y - 1, z, true);
		BlockState belowRight = chunk.GetBlockWithNeighbors(x + 1, y - 1, z, true);
		BlockState belowLeftBack = chunk.GetBlockWithNeighbors(x - 1, y - 1, z - 1, true);
		BlockState belowBack = chunk.GetBlockWithNeighbors(x, y - 1, z - 1, true);
		BlockState belowRightBack = chunk.GetBlockWithNeighbors(x + 1, y - 1, z - 1, true);
		// A side face is drawn when the neighbor's tile is transparent and of another type, so two
		// adjacent water blocks share no face. It is also drawn when the neighbor is locked and
		// lacks the one orientation listed for that side: 2 here, 0 for right, 1 for back and 3
		// for front.
		if ((TileTable.Tiles[(int)left.Type].IsTransparent && block.Type != left.Type) || (left.IsLocked() && left.GetOrientation() != 2))
		{
			// Flat lighting gives all four corners the block's own light and color channels
			// divided by 255. At y = 0 it uses full light and black color instead.
			if (GameContext.Session.UseFlatLighting)
			{
				if (y > 0)
				{
					light0 = light1 = light2 = light3 = block.Light / 255f;
					red0 = red1 = red2 = red3 = block.Red / 255f;
					green0 = green1 = green2 = green3 = block.Green / 255f;
					blue0 = blue1 = blue2 = blue3 = block.Blue / 255f;
				}
				else
				{
					light0 = light1 = light2 = light3 = 1f;
					red0 = red1 = red2 = red3 = 0f;
					green0 = green1 = green2 = green3 = 0f;
					blue0 = blue1 = blue2 = blue3 = 0f;
				}
			}
			else
			{
				// Smooth lighting averages four cells per corner: the face neighbor, the two edge
				// cells at that corner and the diagonal one, then multiplies by 0.0625. Example:
				// lights 16, 16, 8 and 8 average 12, giving 0.75. A stored 16 gives 1.0 here but
				// 16/255 in flat mode. On this face, corners 0 and 1 are top-front and top-back,
				// and 2 and 3 the matching bottom ones.
				light0 = 0.0625f * ((aboveLeftFront.Light + aboveLeft.Light + leftFront.Light + left.Light) / 4f);
				light1 = 0.0625f * ((aboveLeftBack.Light + aboveLeft.Light + leftBack.Light + left.Light) / 4f);
				light2 = 0.0625f * ((belowLeftFront.Light + belowLeft.Light + leftFront.Light + left.Light) / 4f);
				light3 = 0.0625f * ((belowLeftBack.Light + belowLeft.Light + leftBack.Light + left.Light) / 4f);
				red0 = 0.0625f * ((aboveLeftFront.Red + aboveLeft.Red + leftFront.Red + left.Red) / 4f);
				red1 = 0.0625f * ((aboveLeftBack.Red + aboveLeft.Red + leftBack.Red + left.Red) / 4f);
				red2 = 0.0625f * ((belowLeftFront.Red + belowLeft.Red + leftFront.Red + left.Red) / 4f);
				red3 = 0.0625f * ((belowLeftBack.Red + belowLeft.Red + leftBack.Red + left.Red) / 4f);
				green0 = 0.0625f * ((aboveLeftFront.Green + aboveLeft.Green + leftFront.Green + left.Green) / 4f);
				green1 = 0.0625f * ((aboveLeftBack.Green + aboveLeft.Green + leftBack.Green + left.Green) / 4f);
				green2 = 0.0625f * ((belowLeftFront.Green + belowLeft.Green + leftFront.Green + left.Green) / 4f);
				green3 = 0.0625f * ((belowLeftBack.Green + belowLeft.Green + leftBack.Green + left.Green) / 4f);
				blue0 = 0.0625f * ((aboveLeftFront.Blue + aboveLeft.Blue + leftFront.Blue + left.Blue) / 4f);
				blue1 = 0.0625f * ((aboveLeftBack.Blue + aboveLeft.Blue + leftBack.Blue + left.Blue) / 4f);
				blue2 = 0.0625f * ((belowLeftFront.Blue + belowLeft.Blue + leftFront.Blue + left.Blue) / 4f);
				blue3 = 0.0625f * ((belowLeftBack.Blue + belowLeft.Blue + leftBack.Blue + left.Blue) / 4f);
			}
			// XNA's float Color constructor clamps each channel to 0..1, so averages above 1
			// saturate.
			color0 = new Color(red0, green0, blue0);
			color1 = new Color(red1, green1, blue1);
			color2 = new Color(red2, green2, blue2);
			color3 = new Color(red3, green3, blue3);
			// Locked blocks take the orientation-dependent shape from AddSmoothFace, and all other
			// blocks a plain quad from AddFlatFace.
			if (block.IsLocked())
			{
				this.AddSmoothFace(chunk, position, localPosition, FaceDirection.NegativeX, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
			else
			{
				this.AddFlatFace(chunk, position, localPosition, FaceDirection.NegativeX, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
		}
		// On the right face, corner 0 is top-back and 1 top-front, mirroring the left face so each
		// light lands on the vertex at that corner in AddFlatFace.
		if ((TileTable.Tiles[(int)right.Type].IsTransparent && block.Type != right.Type) || (right.IsLocked() && right.GetOrientation() != 0))
		{
			if (GameContext.Session.UseFlatLighting)
			{
				if (y > 0)
				{
					light0 = light1 = light2 = light3 = block.Light / 255f;
					red0 = red1 = red2 = red3 = block.Red / 255f;
					green0 = green1 = green2 = green3 = block.Green / 255f;
					blue0 = blue1 = blue2 = blue3 = block.Blue / 255f;
				}
				else
				{
					light0 = light1 = light2 = light3 = 1f;
					red0 = red1 = red2 = red3 = 0f;
					green0 = green1 = green2 = green3 = 0f;
					blue0 = blue1 = blue2 = blue3 = 0f;
				}
			}
			else
			{
				light0 = 0.0625f * ((aboveRightBack.Light + aboveRight.Light + rightBack.Light + right.Light) / 4f);
				light1 = 0.0625f * ((aboveRightFront.Light + aboveRight.Light + rightFront.Light + right.Light) / 4f);
				light2 = 0.0625f * ((belowRightBack.Light + belowRight.Light + rightBack.Light + right.Light) / 4f);
				light3 = 0.0625f * ((belowRightFront.Light + belowRight.Light + rightFront.Light + right.Light) / 4f);
				red0 = 0.0625f * ((aboveRightBack.Red + aboveRight.Red + rightBack.Red + right.Red) / 4f);
				red1 = 0.0625f * ((aboveRightFront.Red + aboveRight.Red + rightFront.Red + right.Red) / 4f);
				red2 = 0.0625f * ((belowRightBack.Red + belowRight.Red + rightBack.Red + right.Red) / 4f);
				red3 = 0.0625f * ((belowRightFront.Red + belowRight.Red + rightFront.Red + right.Red) / 4f);
				green0 = 0.0625f * ((aboveRightBack.Green + aboveRight.Green + rightBack.Green + right.Green) / 4f);
				green1 = 0.0625f * ((aboveRightFront.Green + aboveRight.Green + rightFront.Green + right.Green) / 4f);
				green2 = 0.0625f * ((belowRightBack.Green + belowRight.Green + rightBack.Green + right.Green) / 4f);
				green3 = 0.0625f * ((belowRightFront.Green + belowRight.Green + rightFront.Green + right.Green) / 4f);
				blue0 = 0.0625f * ((aboveRightBack.Blue + aboveRight.Blue + rightBack.Blue + right.Blue) / 4f);
				blue1 = 0.0625f * ((aboveRightFront.Blue + aboveRight.Blue + rightFront.Blue + right.Blue) / 4f);
				blue2 = 0.0625f * ((belowRightBack.Blue + belowRight.Blue + rightBack.Blue + right.Blue) / 4f);
				blue3 = 0.0625f * ((belowRightFront.Blue + belowRight.Blue + rightFront.Blue + right.Blue) / 4f);
			}
			color0 = new Color(red0, green0, blue0);
			color1 = new Color(red1, green1, blue1);
			color2 = new Color(red2, green2, blue2);
			color3 = new Color(red3, green3, blue3);
			if (block.IsLocked())
			{
				this.AddSmoothFace(chunk, position, localPosition, FaceDirection.PositiveX, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
			else
			{
				this.AddFlatFace(chunk, position, localPosition, FaceDirection.PositiveX, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
		}
		// The bottom face is also drawn on the minLayer layer against any different block type,
		// even an opaque one. A locked block below exposes it regardless of type or orientation.
		if (((TileTable.Tiles[(int)below.Type].IsTransparent || localPosition.Y == (uint)this.minLayer) && block.Type != below.Type) || below.IsLocked())
		{
			if (GameContext.Session.UseFlatLighting)
			{
				if (y > 0)
				{
					light0 = light1 = light2 = light3 = block.Light / 255f;
					red0 = red1 = red2 = red3 = block.Red / 255f;
					green0 = green1 = green2 = green3 = block.Green / 255f;
					blue0 = blue1 = blue2 = blue3 = block.Blue / 255f;
				}
				else
				{
					light0 = light1 = light2 = light3 = 1f;
					red0 = red1 = red2 = red3 = 0f;
					green0 = green1 = green2 = green3 = 0f;
					blue0 = blue1 = blue2 = blue3 = 0f;
				}
			}
			else
			{
				// Bottom corners 0 and 1 are left-front and right-front, and 2 and 3 left-back and
				// right-back, each averaging the cells below the block.
				light0 = 0.0625f * ((belowLeftFront.Light + belowFront.Light + below.Light + belowLeft.Light) / 4f);
				light1 = 0.0625f * ((belowRightFront.Light + belowFront.Light + below.Light + belowRight.Light) / 4f);
				light2 = 0.0625f * ((belowLeftBack.Light + belowBack.Light + below.Light + belowLeft.Light) / 4f);
				light3 = 0.0625f * ((belowRightBack.Light + belowBack.Light + below.Light + belowRight.Light) / 4f);
				red0 = 0.0625f * ((belowLeftFront.Red + belowFront.Red + below.Red + belowLeft.Red) / 4f);
				red1 = 0.0625f * ((belowRightFront.Red + belowFront.Red + below.Red + belowRight.Red) / 4f);
				red2 = 0.0625f * ((belowLeftBack.Red + belowBack.Red + below.Red + belowLeft.Red) / 4f);
				red3 = 0.0625f * ((belowRightBack.Red + belowBack.Red + below.Red + belowRight.Red) / 4f);
				green0 = 0.0625f * ((belowLeftFront.Green + belowFront.Green + below.Green + belowLeft.Green) / 4f);
				green1 = 0.0625f * ((belowRightFront.Green + belowFront.Green + below.Green + belowRight.Green) / 4f);
				green2 = 0.0625f * ((belowLeftBack.Green + belowBack.Green + below.Green + belowLeft.Green) / 4f);
				green3 = 0.0625f * ((belowRightBack.Green + belowBack.Green + below.Green + belowRight.Green) / 4f);
				blue0 = 0.0625f * ((belowLeftFront.Blue + belowFront.Blue + below.Blue + belowLeft.Blue) / 4f);
				blue1 = 0.0625f * ((belowRightFront.Blue + belowFront.Blue + below.Blue + belowRight.Blue) / 4f);
				blue2 = 0.0625f * ((belowLeftBack.Blue + belowBack.Blue + below.Blue + belowLeft.Blue) / 4f);
				blue3 = 0.0625f * ((belowRightBack.Blue + belowBack.Blue + below.Blue + belowRight.Blue) / 4f);
			}
			color0 = new Color(red0, green0, blue0);
			color1 = new Color(red1, green1, blue1);
			color2 = new Color(red2, green2, blue2);
			color3 = new Color(red3, green3, blue3);
			if (block.IsLocked())
			{
				this.AddSmoothFace(chunk, position, localPosition, FaceDirection.NegativeY, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
			else
			{
				this.AddFlatFace(chunk, position, localPosition, FaceDirection.NegativeY, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
		}
		// The top face tests the block's own lock state, not the cell above, so every locked block
		// gets a top face, which AddSmoothFace slopes.
		if ((TileTable.Tiles[(int)above.Type].IsTransparent && block.Type != above.Type) || block.IsLocked())
		{
			if (GameContext.Session.UseFlatLighting)
			{
				if (y > 0)
				{
					light0 = light1 = light2 = light3 = block.Light / 255f;
					red0 = red1 = red2 = red3 = block.Red / 255f;
					green0 = green1 = green2 = green3 = block.Green / 255f;
					blue0 = blue1 = blue2 = blue3 = block.Blue / 255f;
				}
				else
				{
					light0 = light1 = light2 = light3 = 1f;
					red0 = red1 = red2 = red3 = 0f;
					green0 = green1 = green2 = green3 = 0f;
					blue0 = blue1 = blue2 = blue3 = 0f;
				}
			}
			else
			{
				light0 = 0.0625f * ((aboveLeftFront.Light + aboveFront.Light + aboveLeft.Light + above.Light) / 4f);
				light1 = 0.0625f * ((aboveRightFront.Light + aboveFront.Light + aboveRight.Light + above.Light) / 4f);
				light2 = 0.0625f * ((aboveLeftBack.Light + aboveBack.Light + aboveLeft.Light + above.Light) / 4f);
				light3 = 0.0625f * ((aboveRightBack.Light + aboveBack.Light + aboveRight.Light + above.Light) / 4f);
				red0 = 0.0625f * ((aboveLeftFront.Red + aboveFront.Red + aboveLeft.Red + above.Red) / 4f);
				red1 = 0.0625f * ((aboveRightFront.Red + aboveFront.Red + aboveRight.Red + above.Red) / 4f);
				red2 = 0.0625f * ((aboveLeftBack.Red + aboveBack.Red + aboveLeft.Red + above.Red) / 4f);
				red3 = 0.0625f * ((aboveRightBack.Red + aboveBack.Red + aboveRight.Red + above.Red) / 4f);
				green0 = 0.0625f * ((aboveLeftFront.Green + aboveFront.Green + aboveLeft.Green + above.Green) / 4f);
				green1 = 0.0625f * ((aboveRightFront.Green + aboveFront.Green + aboveRight.Green + above.Green) / 4f);
				green2 = 0.0625f * ((aboveLeftBack.Green + aboveBack.Green + aboveLeft.Green + above.Green) / 4f);
				green3 = 0.0625f * ((aboveRightBack.Green + aboveBack.Green + aboveRight.Green + above.Green) / 4f);
				blue0 = 0.0625f * ((aboveLeftFront.Blue + aboveFront.Blue + aboveLeft.Blue + above.Blue) / 4f);
				blue1 = 0.0625f * ((aboveRightFront.Blue + aboveFront.Blue + aboveRight.Blue + above.Blue) / 4f);
				blue2 = 0.0625f * ((aboveLeftBack.Blue + aboveBack.Blue + aboveLeft.Blue + above.Blue) / 4f);
				blue3 = 0.0625f * ((aboveRightBack.Blue + aboveBack.Blue + aboveRight.Blue + above.Blue) / 4f);
			}
			color0 = new Color(red0, green0, blue0);
			color1 = new Color(red1, green1, blue1);
			color2 = new Color(red2, green2, blue2);
			color3 = new Color(red3, green3, blue3);
			if (block.IsLocked())
			{
				this.AddSmoothFace(chunk, position, localPosition, FaceDirection.PositiveY, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
			else
			{
				this.AddFlatFace(chunk, position, localPosition, FaceDirection.PositiveY, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
		}
		// On the back face, at z - 1, corner 0 is top-left and 1 top-right.
		if ((TileTable.Tiles[(int)back.Type].IsTransparent && block.Type != back.Type) || (back.IsLocked() && back.GetOrientation() != 1))
		{
			if (GameContext.Session.UseFlatLighting)
			{
				if (y > 0)
				{
					light0 = light1 = light2 = light3 = block.Light / 255f;
					red0 = red1 = red2 = red3 = block.Red / 255f;
					green0 = green1 = green2 = green3 = block.Green / 255f;
					blue0 = blue1 = blue2 = blue3 = block.Blue / 255f;
				}
				else
				{
					light0 = light1 = light2 = light3 = 1f;
					red0 = red1 = red2 = red3 = 0f;
					green0 = green1 = green2 = green3 = 0f;
					blue0 = blue1 = blue2 = blue3 = 0f;
				}
			}
			else
			{
				light0 = 0.0625f * ((aboveLeftBack.Light + aboveBack.Light + leftBack.Light + back.Light) / 4f);
				light1 = 0.0625f * ((aboveRightBack.Light + aboveBack.Light + rightBack.Light + back.Light) / 4f);
				light2 = 0.0625f * ((belowLeftBack.Light + belowBack.Light + leftBack.Light + back.Light) / 4f);
				light3 = 0.0625f * ((belowRightBack.Light + belowBack.Light + rightBack.Light + back.Light) / 4f);
				red0 = 0.0625f * ((aboveLeftBack.Red + aboveBack.Red + leftBack.Red + back.Red) / 4f);
				red1 = 0.0625f * ((aboveRightBack.Red + aboveBack.Red + rightBack.Red + back.Red) / 4f);
				red2 = 0.0625f * ((belowLeftBack.Red + belowBack.Red + leftBack.Red + back.Red) / 4f);
				red3 = 0.0625f * ((belowRightBack.Red + belowBack.Red + rightBack.Red + back.Red) / 4f);
				green0 = 0.0625f * ((aboveLeftBack.Green + aboveBack.Green + leftBack.Green + back.Green) / 4f);
				green1 = 0.0625f * ((aboveRightBack.Green + aboveBack.Green + rightBack.Green + back.Green) / 4f);
				green2 = 0.0625f * ((belowLeftBack.Green + belowBack.Green + leftBack.Green + back.Green) / 4f);
				green3 = 0.0625f * ((belowRightBack.Green + belowBack.Green + rightBack.Green + back.Green) / 4f);
				blue0 = 0.0625f * ((aboveLeftBack.Blue + aboveBack.Blue + leftBack.Blue + back.Blue) / 4f);
				blue1 = 0.0625f * ((aboveRightBack.Blue + aboveBack.Blue + rightBack.Blue + back.Blue) / 4f);
				blue2 = 0.0625f * ((belowLeftBack.Blue + belowBack.Blue + leftBack.Blue + back.Blue) / 4f);
				blue3 = 0.0625f * ((belowRightBack.Blue + belowBack.Blue + rightBack.Blue + back.Blue) / 4f);
			}
			color0 = new Color(red0, green0, blue0);
			color1 = new Color(red1, green1, blue1);
			color2 = new Color(red2, green2, blue2);
			color3 = new Color(red3, green3, blue3);
			if (block.IsLocked())
			{
				this.AddSmoothFace(chunk, position, localPosition, FaceDirection.NegativeZ, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
			else
			{
				this.AddFlatFace(chunk, position, localPosition, FaceDirection.NegativeZ, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
		}
		// On the front face, at z + 1, corner 0 is top-right and 1 top-left.
		if ((TileTable.Tiles[(int)front.Type].IsTransparent && block.Type != front.Type) || (front.IsLocked() && front.GetOrientation() != 3))
		{
			if (GameContext.Session.UseFlatLighting)
			{
				if (y > 0)
				{
					light0 = light1 = light2 = light3 = block.Light / 255f;
					red0 = red1 = red2 = red3 = block.Red / 255f;
					green0 = green1 = green2 = green3 = block.Green / 255f;
					blue0 = blue1 = blue2 = blue3 = block.Blue / 255f;
				}
				else
				{
					light0 = light1 = light2 = light3 = 1f;
					red0 = red1 = red2 = red3 = 0f;
					green0 = green1 = green2 = green3 = 0f;
					blue0 = blue1 = blue2 = blue3 = 0f;
				}
			}
			else
			{
				light0 = 0.0625f * ((aboveRightFront.Light + aboveFront.Light + rightFront.Light + front.Light) / 4f);
				light1 = 0.0625f * ((aboveLeftFront.Light + aboveFront.Light + leftFront.Light + front.Light) / 4f);
				light2 = 0.0625f * ((belowRightFront.Light + belowFront.Light + rightFront.Light + front.Light) / 4f);
				light3 = 0.0625f * ((belowLeftFront.Light + belowFront.Light + leftFront.Light + front.Light) / 4f);
				red0 = 0.0625f * ((aboveRightFront.Red + aboveFront.Red + rightFront.Red + front.Red) / 4f);
				red1 = 0.0625f * ((aboveLeftFront.Red + aboveFront.Red + leftFront.Red + front.Red) / 4f);
				red2 = 0.0625f * ((belowRightFront.Red + belowFront.Red + rightFront.Red + front.Red) / 4f);
				red3 = 0.0625f * ((belowLeftFront.Red + belowFront.Red + leftFront.Red + front.Red) / 4f);
				green0 = 0.0625f * ((aboveRightFront.Green + aboveFront.Green + rightFront.Green + front.Green) / 4f);
				green1 = 0.0625f * ((aboveLeftFront.Green + aboveFront.Green + leftFront.Green + front.Green) / 4f);
				green2 = 0.0625f * ((belowRightFront.Green + belowFront.Green + rightFront.Green + front.Green) / 4f);
				green3 = 0.0625f * ((belowLeftFront.Green + belowFront.Green + leftFront.Green + front.Green) / 4f);
				blue0 = 0.0625f * ((aboveRightFront.Blue + aboveFront.Blue + rightFront.Blue + front.Blue) / 4f);
				blue1 = 0.0625f * ((aboveLeftFront.Blue + aboveFront.Blue + leftFront.Blue + front.Blue) / 4f);
				blue2 = 0.0625f * ((belowRightFront.Blue + belowFront.Blue + rightFront.Blue + front.Blue) / 4f);
				blue3 = 0.0625f * ((belowLeftFront.Blue + belowFront.Blue + leftFront.Blue + front.Blue) / 4f);
			}
			color0 = new Color(red0, green0, blue0);
			color1 = new Color(red1, green1, blue1);
			color2 = new Color(red2, green2, blue2);
			color3 = new Color(red3, green3, blue3);
			if (block.IsLocked())
			{
				this.AddSmoothFace(chunk, position, localPosition, FaceDirection.PositiveZ, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
			else
			{
				this.AddFlatFace(chunk, position, localPosition, FaceDirection.PositiveZ, block, light0, light1, light2, light3, color0, color1, color2, color3);
			}
		}
	}

	/// <summary>
	/// Cross-model blocks skip neighbor lighting: they always get light 0.6 and light gray,
	/// whatever the surrounding cells hold.
	/// </summary>
	private void AddModelBlock(BlockState block, Chunk chunk, GridPoint localPosition)
	{
		GridPoint position = chunk.Origin + localPosition;
		this.AddModelShape(chunk, position, localPosition, block.Type, 0.6f, Color.LightGray);
	}

	/// <summary>
	/// Builds two vertical planes through the cell's center, at x = 0.5 and z = 0.5. Each plane is
	/// emitted twice with reversed triangle winding, so it shows from both sides. Texture
	/// coordinates come from the orientation-0 cache, where each texture owns six consecutive
	/// entries; slots 0 and 1 serve the first plane and 4 and 5 the second.
	/// </summary>
	internal void AddModelShape(Chunk chunk, GridPoint position, GridPoint localPosition, BlockType blockType, float light, Color color)
	{
		TextureId textureId = BlockTextureMapper.GetTextureIndex(blockType, FaceDirection.Any, 0);
		Vector2[] array = TexCoordCache.Caches[0][(int)textureId * 6];
		this.AddVertex(blockType, position, new Vector3(0.5f, 1f, 1f), array[0], light, color);
		this.AddVertex(blockType, position, new Vector3(0.5f, 1f, 0f), array[1], light, color);
		this.AddVertex(blockType, position, new Vector3(0.5f, 0f, 1f), array[2], light, color);
		this.AddVertex(blockType, position, new Vector3(0.5f, 0f, 0f), array[5], light, color);
		// Local indices 0 to 3 refer to the four vertices just added; AddQuadIndices adds the
		// batch offset.
		this.AddQuadIndices(blockType, 0, 1, 2, 2, 1, 3);
		array = TexCoordCache.Caches[0][(int)textureId * 6 + 1];
		this.AddVertex(blockType, position, new Vector3(0.5f, 1f, 0f), array[0], light, color);
		this.AddVertex(blockType, position, new Vector3(0.5f, 1f, 1f), array[1], light, color);
		this.AddVertex(blockType, position, new Vector3(0.5f, 0f, 0f), array[5], light, color);
		this.AddVertex(blockType, position, new Vector3(0.5f, 0f, 1f), array[2], light, color);
		this.AddQuadIndices(blockType, 0, 1, 3, 0, 3, 2);
		array = TexCoordCache.Caches[0][(int)textureId * 6 + 4];
		this.AddVertex(blockType, position, new Vector3(0f, 1f, 0.5f), array[0], light, color);
		this.AddVertex(blockType, position, new Vector3(1f, 1f, 0.5f), array[1], light, color);
		this.AddVertex(blockType, position, new Vector3(0f, 0f, 0.5f), array[5], light, color);
		this.AddVertex(blockType, position, new Vector3(1f, 0f, 0.5f), array[2], light, color);
		this.AddQuadIndices(blockType, 0, 1, 3, 0, 3, 2);
		array = TexCoordCache.Caches[0][(int)textureId * 6 + 5];
		this.AddVertex(blockType, position, new Vector3(1f, 1f, 0.5f), array[0], light, color);
		this.AddVertex(blockType, position, new Vector3(0f, 1f, 0.5f), array[1], light, color);
		this.AddVertex(blockType, position, new Vector3(1f, 0f, 0.5f), array[2], light, color);
		this.AddVertex(blockType, position, new Vector3(0f, 0f, 0.5f), array[5], light, color);
		this.AddQuadIndices(blockType, 0, 1, 2, 2, 1, 3);
	}

	/// <summary>
	/// Emits one axis-aligned quad for the given face, shrunk by the tile's height and inset flags.
	/// Each light and color pair follows the corner order set in AddBlockFaces, so swapping
	/// arguments moves shading to the wrong vertex.
	/// </summary>
	internal void AddFlatFace(Chunk chunk, GridPoint position, GridPoint localPosition, FaceDirection face, BlockState block, float light0, float light1, float light2, float light3, Color color0, Color color1, Color color2, Color color3)
	{
		BlockType blockType = block.Type;
		TextureId textureId = BlockTextureMapper.GetTextureIndex(blockType, face, block.GetOrientation());
		int faceIndex = (int)face;
		// Each orientation has its own texture-coordinate cache, indexed by texture times six plus
		// the face's enum value.
		Vector2[] texCoords = TexCoordCache.Caches[(int)block.GetOrientation()][(int)textureId * 6 + faceIndex];
		float height = 1f;
		float frontInset = 0f;
		float backInset = 0f;
		float rightInset = 0f;
		float leftInset = 0f;
		// IsHalfHeight is checked after IsFlat, so a tile with both flags gets height 0.5. Height
		// moves only the top vertices, and bottom faces stay at y = 0.
		if (TileTable.Tiles[(int)blockType].IsFlat)
		{
			height = 0.1f;
		}
		if (TileTable.Tiles[(int)blockType].IsHalfHeight)
		{
			height = 0.5f;
		}
		// A single inset flag pulls that side 0.6 toward the opposite one, and the paired flags,
		// checked last, override with 0.3 on both sides. Example: InsetFrontBack puts the faces at
		// z 0.3 and 0.7, while InsetFront alone spans z 0 to 0.4.
		if (TileTable.Tiles[(int)blockType].InsetFront)
		{
			frontInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetLeft)
		{
			leftInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetBack)
		{
			backInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetRight)
		{
			rightInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetFrontBack)
		{
			frontInset = 0.3f;
			backInset = 0.3f;
		}
		if (TileTable.Tiles[(int)blockType].InsetLeftRight)
		{
			rightInset = 0.3f;
			leftInset = 0.3f;
		}
		// Open blocks add 100 to every corner light, but only while GameState.IsPaused, and
		// powered blocks add 200 only when not open. An open block outside pause gets no change,
		// whether powered or not.
		if (block.IsOpen() && GameState.IsPaused)
		{
			light2 += 100f;
			light3 += 100f;
			light0 += 100f;
			light1 += 100f;
		}
		else if (block.IsPowered() && !block.IsOpen())
		{
			light2 += 200f;
			light3 += 200f;
			light0 += 200f;
			light1 += 200f;
		}
		// Each case pushes four vertices, then six local indices whose order sets the winding of
		// the two triangles. A face value outside the six directions adds nothing.
		switch (face)
		{
		case FaceDirection.PositiveX:
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[0], light1, color1);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[1], light0, color0);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light3, color3);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[5], light2, color2);
			this.AddQuadIndices(blockType, 0, 1, 2, 2, 1, 3);
			return;
		case FaceDirection.NegativeX:
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[0], light1, color1);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[1], light0, color0);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light3, color3);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
			this.AddQuadIndices(blockType, 0, 1, 3, 0, 3, 2);
			return;
		case FaceDirection.PositiveY:
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[4], light1, color1);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[5], light0, color0);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[1], light3, color3);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[3], light2, color2);
			this.AddQuadIndices(blockType, 3, 2, 0, 3, 0, 1);
			return;
		case FaceDirection.NegativeY:
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[4], light1, color1);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light0, color0);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[1], light3, color3);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[3], light2, color2);
			// The bottom face uses the top's vertex layout at y = 0 with each triangle's index
			// order reversed, so it winds the other way.
			this.AddQuadIndices(blockType, 3, 0, 2, 3, 1, 0);
			return;
		case FaceDirection.PositiveZ:
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[0], light1, color1);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[1], light0, color0);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light3, color3);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
			this.AddQuadIndices(blockType, 0, 1, 3, 0, 3, 2);
			return;
		case FaceDirection.NegativeZ:
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[0], light1, color1);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[1], light0, color0);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[2], light3, color3);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light2, color2);
			this.AddQuadIndices(blockType, 0, 1, 2, 2, 1, 3);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Uses the same setup as AddFlatFace, but the geometry depends on orientation and forms a
	/// wedge. The top slopes with one edge lowered to y = 0, the two sides it crosses become
	/// triangles, the side at its high end stays a full quad and the side at its low end adds
	/// nothing. Example: orientation 0 lowers the top's x = 1 edge, keeps NegativeX whole, makes
	/// triangles on both z sides and skips PositiveX.
	/// </summary>
	internal void AddSmoothFace(Chunk chunk, GridPoint position, GridPoint localPosition, FaceDirection face, BlockState block, float light0, float light1, float light2, float light3, Color color0, Color color1, Color color2, Color color3)
	{
		BlockType blockType = block.Type;
		TextureId textureId = BlockTextureMapper.GetTextureIndex(blockType, face, block.GetOrientation());
		int faceIndex = (int)face;
		Vector2[] texCoords = TexCoordCache.Caches[(int)block.GetOrientation()][(int)textureId * 6 + faceIndex];
		float height = 1f;
		float frontInset = 0f;
		float backInset = 0f;
		float rightInset = 0f;
		float leftInset = 0f;
		if (TileTable.Tiles[(int)blockType].IsFlat)
		{
			height = 0.1f;
		}
		if (TileTable.Tiles[(int)blockType].IsHalfHeight)
		{
			height = 0.5f;
		}
		if (TileTable.Tiles[(int)blockType].InsetFront)
		{
			frontInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetLeft)
		{
			leftInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetBack)
		{
			backInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetRight)
		{
			rightInset = 0.6f;
		}
		if (TileTable.Tiles[(int)blockType].InsetFrontBack)
		{
			frontInset = 0.3f;
			backInset = 0.3f;
		}
		if (TileTable.Tiles[(int)blockType].InsetLeftRight)
		{
			rightInset = 0.3f;
			leftInset = 0.3f;
		}
		if (block.IsOpen() && GameState.IsPaused)
		{
			light2 += 100f;
			light3 += 100f;
			light0 += 100f;
			light1 += 100f;
		}
		else if (block.IsPowered() && !block.IsOpen())
		{
			light2 += 200f;
			light3 += 200f;
			light0 += 200f;
			light1 += 200f;
		}
		// Locked neighbors in AddBlockFaces hide a face only with the orientation whose full side
		// quad meets it. An orientation other than 0 to 3 gets only top and bottom faces here.
		switch (face)
		{
		case FaceDirection.PositiveX:
			if (block.GetOrientation() == 2)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[1], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light3, color3);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[5], light2, color2);
				this.AddQuadIndices(blockType, 0, 1, 2, 2, 1, 3);
				return;
			}
			if (block.GetOrientation() == 1)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[5], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light3, color3);
				// Triangles go through AddTriangleIndices, which advances the batch offset by 3 to
				// match the three vertices pushed.
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			if (block.GetOrientation() == 3)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light3, color3);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[1], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[5], light2, color2);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			break;
		case FaceDirection.NegativeX:
			if (block.GetOrientation() == 0)
			{
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[1], light0, color0);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light3, color3);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
				this.AddQuadIndices(blockType, 0, 1, 3, 0, 3, 2);
				return;
			}
			if (block.GetOrientation() == 3)
			{
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light0, color0);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			if (block.GetOrientation() == 1)
			{
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[1], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light3, color3);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			break;
		case FaceDirection.PositiveY:
			if (block.GetOrientation() == 0)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[4], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[5], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[1], light3, color3);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[3], light2, color2);
				this.AddQuadIndices(blockType, 3, 2, 0, 3, 0, 1);
				return;
			}
			if (block.GetOrientation() == 2)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[4], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[1], light3, color3);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[3], light2, color2);
				this.AddQuadIndices(blockType, 3, 2, 0, 3, 0, 1);
				return;
			}
			if (block.GetOrientation() == 1)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[4], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[5], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[1], light3, color3);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[3], light2, color2);
				this.AddQuadIndices(blockType, 3, 2, 0, 3, 0, 1);
				return;
			}
			// Orientations other than 0, 1 and 2 lower the top's front edge at z = 1.
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[4], light1, color1);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light0, color0);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[1], light3, color3);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[3], light2, color2);
			this.AddQuadIndices(blockType, 3, 2, 0, 3, 0, 1);
			return;
		case FaceDirection.NegativeY:
			// The bottom of a locked block is always a full quad.
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[4], light1, color1);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light0, color0);
			this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[1], light3, color3);
			this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[3], light2, color2);
			this.AddQuadIndices(blockType, 3, 0, 2, 3, 1, 0);
			return;
		case FaceDirection.PositiveZ:
			if (block.GetOrientation() == 1)
			{
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[1], light0, color0);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light3, color3);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
				this.AddQuadIndices(blockType, 0, 1, 3, 0, 3, 2);
				return;
			}
			if (block.GetOrientation() == 0)
			{
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 1f - frontInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light0, color0);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			if (block.GetOrientation() == 2)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 1f - frontInset), texCoords[1], light1, color1);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 1f - frontInset), texCoords[2], light2, color2);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 1f - frontInset), texCoords[5], light3, color3);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			break;
		case FaceDirection.NegativeZ:
			if (block.GetOrientation() == 3)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[1], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[2], light3, color3);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light2, color2);
				this.AddQuadIndices(blockType, 0, 1, 2, 2, 1, 3);
				return;
			}
			if (block.GetOrientation() == 2)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, height, 0f + backInset), texCoords[0], light1, color1);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light0, color0);
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[2], light3, color3);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			if (block.GetOrientation() == 0)
			{
				this.AddVertex(blockType, position, new Vector3(1f - rightInset, 0f, 0f + backInset), texCoords[2], light3, color3);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, height, 0f + backInset), texCoords[1], light0, color0);
				this.AddVertex(blockType, position, new Vector3(0f + leftInset, 0f, 0f + backInset), texCoords[5], light2, color2);
				this.AddTriangleIndices(blockType, 0, 1, 2);
				return;
			}
			break;
		}
	}

	/// <summary>
	/// Water is the only type routed to the transparent list, and the same test in the index
	/// helpers keeps each vertex and its indices in one stream. The stored position is the world
	/// cell plus the in-cell offset, so the chunk origin is already included.
	/// </summary>
	private void AddVertex(BlockType blockType, GridPoint position, Vector3 offset, Vector2 texCoord, float light, Color color)
	{
		if (blockType == BlockType.XYZ_Water)
		{
			this.transparentVertices.Add(new BillboardVertex(position.ToVector3() + offset, texCoord, light, color.ToVector3()));
			return;
		}
		this.opaqueVertices.Add(new BillboardVertex(position.ToVector3() + offset, texCoord, light, color.ToVector3()));
	}

	/// <summary>
	/// Adds six indices for the four vertices just pushed, shifted by the count already in the open
	/// batch. An offset above 65528 then closes the batch, recording cumulative counts and
	/// restarting at 0. The offset is at most 65532 when used, so offset plus local index 3 stays
	/// within 65535. Example: all-quad geometry closes the first batch on its 16384th quad, at
	/// 65536 vertices and 98304 indices.
	/// </summary>
	private void AddQuadIndices(BlockType blockType, short i0, short i1, short i2, short i3, short i4, short i5)
	{
		if (blockType != BlockType.XYZ_Water)
		{
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i0));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i1));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i2));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i3));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i4));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i5));
			// The test runs after the indices are added, so the face that closes a batch belongs
			// to it.
			if (this.opaqueVertexOffset > 65528)
			{
				this.opaqueBatches.Add(new Tuple<int, int>(this.opaqueVertices.Count, this.opaqueIndices.Count));
				this.opaqueVertexOffset = 0;
				return;
			}
			this.opaqueVertexOffset += 4;
			return;
		}
		else
		{
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i0));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i1));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i2));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i3));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i4));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i5));
			if (this.transparentVertexOffset > 65528)
			{
				this.transparentBatches.Add(new Tuple<int, int>(this.transparentVertices.Count, this.transparentIndices.Count));
				this.transparentVertexOffset = 0;
				return;
			}
			this.transparentVertexOffset += 4;
			return;
		}
	}

	/// <summary>
	/// Follows the same batching rule for a three-vertex face. A batch that closes on a triangle
	/// ends with 65532 to 65535 vertices.
	/// </summary>
	private void AddTriangleIndices(BlockType blockType, short i0, short i1, short i2)
	{
		if (blockType != BlockType.XYZ_Water)
		{
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i0));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i1));
			this.opaqueIndices.Add((ushort)((int)this.opaqueVertexOffset + (int)i2));
			if (this.opaqueVertexOffset > 65528)
			{
				this.opaqueBatches.Add(new Tuple<int, int>(this.opaqueVertices.Count, this.opaqueIndices.Count));
				this.opaqueVertexOffset = 0;
				return;
			}
			this.opaqueVertexOffset += 3;
			return;
		}
		else
		{
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i0));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i1));
			this.transparentIndices.Add((ushort)((int)this.transparentVertexOffset + (int)i2));
			if (this.transparentVertexOffset > 65528)
			{
				this.transparentBatches.Add(new Tuple<int, int>(this.transparentVertices.Count, this.transparentIndices.Count));
				this.transparentVertexOffset = 0;
				return;
			}
			this.transparentVertexOffset += 3;
			return;
		}
	}

	/// <summary>
	/// Builds one untextured position-and-color mesh from the opaque faces of all loaded chunks,
	/// shifted by origin and multiplied by scale, and replaces the caller's buffers with it. The
	/// first gun-handle block and all muzzle-flash blocks are set empty while meshing, so the mesh
	/// excludes them. They are set back afterward, on the failure path too.
	/// </summary>
	internal void RebuildWorldMesh(Vector3 origin, float scale, ref VertexBuffer vertexBuffer, ref IndexBuffer indexBuffer)
	{
		GridPoint? gunHandle = null;
		List<GridPoint> muzzleFlashes = new List<GridPoint>();
		// Only the first recorded handle position is removed and restored.
		if (WorldManager.GunHandlePositions.ContainsKey(BlockType.XYZ_GunHandle))
		{
			if (WorldManager.GunHandlePositions[BlockType.XYZ_GunHandle].Count > 0)
			{
				gunHandle = WorldManager.GunHandlePositions[BlockType.XYZ_GunHandle][0];
				WorldManager.SetBlock(gunHandle.Value, BlockState.Empty);
			}
		}
		if (WorldManager.GunHandlePositions.ContainsKey(BlockType.XYZ_MuzzleFlash))
		{
			// The positions are copied into muzzleFlashes before any is cleared, and both restore
			// loops use that copy.
			foreach (GridPoint point in WorldManager.GunHandlePositions[BlockType.XYZ_MuzzleFlash])
			{
				muzzleFlashes.Add(point);
			}
			foreach (GridPoint point in muzzleFlashes)
			{
				WorldManager.SetBlock(point, BlockState.Empty);
			}
		}
		// Each chunk's opaque output is appended here, with its indices shifted by the chunk's
		// starting vertex.
		List<VertexPositionColor> vertices = new List<VertexPositionColor>();
		List<ushort> indices = new List<ushort>();
		foreach (Chunk chunk in WorldManager.World.Values)
		{
			// vertexStart is this chunk's first vertex in the combined list. The ushort cast holds
			// because the check below keeps the total under 65535.
			ushort vertexStart = (ushort)vertices.Count;
			this.BuildFaces(chunk);
			// The first chunk that would bring the total to 65535 vertices ends the loop, so it
			// and all later chunks in the dictionary's order are left out. A passing chunk has
			// under 65535 vertices, and BuildFaces closes a batch only at 65532 or more, so any
			// close comes after its last face and every index still counts from the chunk's first
			// vertex.
			if ((int)vertexStart + this.opaqueVertices.Count >= 65535)
			{
				break;
			}
			foreach (BillboardVertex vertex in this.opaqueVertices)
			{
				// Only position and color are kept; texture coordinates, light and water geometry
				// are dropped.
				vertices.Add(new VertexPositionColor((vertex.GetPosition() - origin) * scale, new Color(vertex.GetColor())));
			}
			foreach (ushort index in this.opaqueIndices)
			{
				indices.Add((ushort)((int)index + (int)vertexStart));
			}
		}
		if (vertices.Count > 0)
		{
			// This list type's field is looked up on each call, since the constructor caches
			// lookups only for the BillboardVertex and ushort lists. The counts passed to SetData,
			// not the array lengths, bound each upload.
			FieldInfo field = typeof(List<VertexPositionColor>).GetField(ResourceStrings.ResolveString(474080562), BindingFlags.Instance | BindingFlags.NonPublic);
			VertexPositionColor[] array = (VertexPositionColor[])field.GetValue(vertices);
			ushort[] array2 = (ushort[])this.indexItemsField.GetValue(indices);
			VertexBuffer newVertexBuffer = null;
			IndexBuffer newIndexBuffer;
			try
			{
				// New buffers are created before the old ones are disposed, so a failure leaves
				// the caller's existing buffers untouched.
				newVertexBuffer = new VertexBuffer(this.graphicsDevice, typeof(VertexPositionColor), vertices.Count, BufferUsage.None);
				newIndexBuffer = new IndexBuffer(this.graphicsDevice, IndexElementSize.SixteenBits, indices.Count, BufferUsage.None);
			}
			catch (Exception)
			{
				if (newVertexBuffer != null)
				{
					newVertexBuffer.Dispose();
				}
				GameState2.Log.Error(ResourceStrings.ResolveString(474066976));
				if (gunHandle.HasValue)
				{
					WorldManager.SetBlock(gunHandle.Value, new BlockState(BlockType.XYZ_GunHandle));
				}
				foreach (GridPoint flash in muzzleFlashes)
				{
					WorldManager.SetBlock(flash, new BlockState(BlockType.XYZ_MuzzleFlash));
				}
				return;
			}
			if (vertexBuffer != null)
			{
				vertexBuffer.Dispose();
			}
			if (indexBuffer != null)
			{
				indexBuffer.Dispose();
			}
			// The ref parameters now point at the new buffers, and the old ones are already
			// disposed.
			vertexBuffer = newVertexBuffer;
			vertexBuffer.SetData<VertexPositionColor>(array, 0, vertices.Count);
			indexBuffer = newIndexBuffer;
			indexBuffer.SetData<ushort>(array2, 0, indices.Count);
		}
		else
		{
			// An empty mesh releases the caller's buffers and sets both references to null.
			if (vertexBuffer != null)
			{
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			if (indexBuffer != null)
			{
				indexBuffer.Dispose();
				indexBuffer = null;
			}
		}
		// The removed blocks are put back as new BlockState values of their types.
		if (gunHandle.HasValue)
		{
			WorldManager.SetBlock(gunHandle.Value, new BlockState(BlockType.XYZ_GunHandle));
		}
		foreach (GridPoint point in muzzleFlashes)
		{
			WorldManager.SetBlock(point, new BlockState(BlockType.XYZ_MuzzleFlash));
		}
	}

	/// <summary>
	/// Device used to create every vertex and index buffer.
	/// </summary>
	private readonly GraphicsDevice graphicsDevice;

	/// <summary>
	/// Opaque indices from the last BuildFaces, each relative to the first vertex of its own batch,
	/// not of the list.
	/// </summary>
	private readonly List<ushort> opaqueIndices = new List<ushort>(65536);

	/// <summary>
	/// Opaque vertices in world coordinates, with all batches back to back.
	/// </summary>
	private readonly List<BillboardVertex> opaqueVertices = new List<BillboardVertex>(65536);

	/// <summary>
	/// Water geometry, kept apart from the opaque faces and uploaded to the chunk's transparent
	/// buffers.
	/// </summary>
	private readonly List<ushort> transparentIndices = new List<ushort>(2048);

	private readonly List<BillboardVertex> transparentVertices = new List<BillboardVertex>(2048);

	/// <summary>
	/// Closed opaque batches as cumulative (vertex count, index count) ends. UploadMeshBuffers adds
	/// the open tail.
	/// </summary>
	private readonly List<Tuple<int, int>> opaqueBatches = new List<Tuple<int, int>>();

	private readonly List<Tuple<int, int>> transparentBatches = new List<Tuple<int, int>>();

	/// <summary>
	/// Vertices in the open opaque batch. It stays at or below 65532, so it fits a ushort.
	/// </summary>
	private ushort opaqueVertexOffset;

	private ushort transparentVertexOffset;

	/// <summary>
	/// Reflected field of List&lt;BillboardVertex&gt;, looked up once in the constructor.
	/// </summary>
	private readonly FieldInfo vertexItemsField;

	/// <summary>
	/// Reflected field of List&lt;ushort&gt;. RebuildWorldMesh casts its value to ushort[] to
	/// upload the index list.
	/// </summary>
	private readonly FieldInfo indexItemsField;

	/// <summary>
	/// Lowest layer meshed by the column scan, and the layer where AddBlockFaces draws bottom faces
	/// against any different block type.
	/// </summary>
	internal byte minLayer;
}
