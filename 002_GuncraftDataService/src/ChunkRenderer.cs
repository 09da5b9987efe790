/*
 * Keeps every world chunk lit and meshed, and draws the meshes each frame. Reset and
 * GenerateChunks build the whole world up front on the calling thread while the worker is stopped:
 * they create, light and mesh every chunk. After that, one background thread takes chunks queued
 * by EnqueueMesh, relights them and rebuilds their buffers, preferring loaded chunks near the
 * local player. DrawOpaque and DrawTransparent cull chunks against the camera frustum and set
 * IsLoaded for the worker's ordering. DrawOpaque also re-queues any chunk that is not Done. The
 * dirty list is guarded by its own lock, and the per-chunk locks keep the worker and the draw
 * calls apart.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;


sealed class ChunkRenderer : GameHost
{
    /// <summary>
    /// Flipped by ToggleWireframe; only DrawOpaque reads it.
    /// </summary>
    bool wireframe = false;
    protected Effect opaqueEffect;
    protected Effect transparentEffect;
    private ChunkMeshBuilder meshBuilder;
    /// <summary>
    /// Grows by 0.1 on each DrawTransparent call, so it counts draw calls, not elapsed time.
    /// </summary>
    private float waveTime;
    private Thread chunkBuilderThread;
    /// <summary>
    /// StopWorker sets this to end the worker loop. StartWorker creates a fresh unset event each
    /// time it starts a thread.
    /// </summary>
    private ManualResetEvent exitThreads;
    /// <summary>
    /// Chunks waiting for the worker. Every access locks the list itself, and EnqueueMesh keeps the
    /// entries unique.
    /// </summary>
    private readonly List<Chunk> __dirtyChunks = new List<Chunk>();

    internal ChunkRenderer()
    {
        StartWorker();
    }

    /// <summary>
    /// The wireframe state turns off culling so back faces show too; the solid state culls
    /// counter-clockwise faces.
    /// </summary>
    private static readonly RasterizerState wireframeState = new RasterizerState() { CullMode = CullMode.None, FillMode = FillMode.WireFrame };
    private static readonly RasterizerState solidState = new RasterizerState() { CullMode = CullMode.CullCounterClockwiseFace, FillMode = FillMode.Solid };

    public void UnloadContent()
    {
        StopWorker();
    }

    internal void StopWorker()
    {
        // Blocks until the worker finishes any chunk in progress and sees the signal. Join returns
        // at once if the thread has already exited.
        exitThreads.Set();
        chunkBuilderThread.Join();
    }

    internal void StartWorker()
    {
        // Only one worker ever runs; a live thread is left as it is.
        if (chunkBuilderThread == null || !chunkBuilderThread.IsAlive)
        {
            chunkBuilderThread = new Thread(delegate()
            {
                // WaitOne(0) only polls, so the exit signal is checked between chunks without
                // blocking.
                while (!exitThreads.WaitOne(0))
                {
                    Chunk c = null;

                    lock (__dirtyChunks)
                    {
                        if (__dirtyChunks.Count > 0)
                        {
                            float cdist = float.MaxValue;
                            bool foundLoaded = false;
                            int best = -1;
                            Vector2 playerChunkPos = Vector2.Zero;

                            // With no local player the reference point stays at (0,0).
                            if (GameContext.Session.GetLocalPlayer() != null)
                            { playerChunkPos = new Vector2(GameContext.Session.GetLocalPlayer().Position.X, GameContext.Session.GetLocalPlayer().Position.Z); }

                            // Until a loaded chunk is seen, every candidate competes on distance.
                            // The first loaded one wins even if it is farther away, and after that
                            // only loaded chunks can replace it. Example: A unloaded at 4, B
                            // loaded at 100, C loaded at 9 gives A, then B, then C.
                            for (int i = 0; i < __dirtyChunks.Count; i++)
                            {
                                Chunk candidate = __dirtyChunks[i];
                                if (candidate == null)
                                    GameState2.Log.BufferInfo("What the fucking fuck");
                                if (!foundLoaded || candidate.IsLoaded)
                                {
                                    Vector2 center = new Vector2(candidate.Origin.X + 0.5f, candidate.Origin.Z + 0.5f);
                                    float dist = Vector2.DistanceSquared(center, playerChunkPos);
                                    if (dist < cdist || !foundLoaded && candidate.IsLoaded)
                                    {
                                        cdist = dist;
                                        best = i;
                                        foundLoaded = candidate.IsLoaded;
                                    }
                                }
                            }

                            // Swap-remove: the last entry fills the gap, so removal is O(1) and
                            // the list order is not kept.
                            c = __dirtyChunks[best];
                            int last = __dirtyChunks.Count - 1;
                            if (best != last)
                            {
                                __dirtyChunks[best] = __dirtyChunks[last];
                            }
                            __dirtyChunks.RemoveAt(last);
                        }
                    }

                    if (c != null)
                    {
                        Stopwatch sw = new Stopwatch();
                        sw.Reset();
                        sw.Start();
                        long genTime;
                        // BlockLock holds the chunk's blocks fixed through lighting and meshing.
                        lock (c.BlockLock)
                        {
                            // Modified chunks apply their updates and become UpdatesProcessed,
                            // then only relight pending regions. Freshly Generated chunks get a
                            // full light pass. Dedicated sessions skip lighting and go straight to
                            // meshing.
                            if (!GameContext.Session.Config.IsDedicated)
                            {
                                if (c.State == ChunkState.Modified)
                                {
                                    c.ProcessUpdates();
                                    c.State = ChunkState.UpdatesProcessed;
                                }
                                if (c.State == ChunkState.Generated)
                                {
                                    this.LightChunk(c);
                                }
                                else if (c.State == ChunkState.UpdatesProcessed)
                                {
                                    this.RelightPendingRegions(c);
                                }
                            }
                            // genTime covers the lighting step only; the rest of the stopwatch
                            // time is meshing.
                            genTime = sw.ElapsedMilliseconds;

                            // HasLightChanges marks a chunk as queued. Clearing it even after a
                            // failed build lets DrawOpaque queue the chunk again.
                            if (this.BuildMesh(c))
                            {
                                c.HasLightChanges = false;
                                c.State = ChunkState.Done;
                                c.FlushPending();
                            }
                            else
                            {
                                c.HasLightChanges = false;
                            }
                        }
                        sw.Stop();
                        GameState2.Log.BufferInfo("GENTIME: " + c.Position + " : " + genTime + " : " + (sw.ElapsedMilliseconds - genTime) + " : " + sw.ElapsedMilliseconds);
                    }
                    else
                    {
                        // Roughly one frame of idle wait when nothing is queued.
                        Thread.Sleep(16);
                    }
                }

                return;
            });
            chunkBuilderThread.Name = "Chunk Builder Thread";
            chunkBuilderThread.IsBackground = true;
            // The event must exist before Start, because the loop reads it straight away.
            exitThreads = new ManualResetEvent(false);
            chunkBuilderThread.Start();
        }
    }

    public void Initialize()
    {
        meshBuilder = new ChunkMeshBuilder(GameContext.GetDevice());
    }

    public void Reset()
    {
        StopWorker();
        // Chunk height is 255 while respawning and 128 otherwise. The pool is only cleared and
        // resized when the height changes.
        int alpha = GameContext.Session.IsRespawning ? 255 : 128;
        if (Chunk.ChunkSize.Y != alpha)
        {
            Chunk.ClearPool();
            Chunk.Resize((byte)(alpha));
        }
        // Each chunk is rented, stored in the world and generated, which leaves it in the
        // Generated state before neighbours are linked.
        WorldManager.ForEachBlockInRect(new Func<GridPoint, Chunk>(this.CreateChunk), GameContext.Session.MaxPlayers, GameContext.Session.MaxTeamSize);
        WorldManager.World.LinkChunkNeighbors();
        WorldManager.RecalculateWorldBounds();

        this.GenerateChunks();
        this.StartWorker();
    }

    public void GenerateChunks()
    {
        // Dedicated sessions return here without touching the worker.
        if (GameContext.Session.Config.IsDedicated)
            return;
        StopWorker();
        // Each stage aims about a third of the remaining progress ahead, capped at 99. For
        // example, at 40 the remaining 60 gives 20, so the target is 60.
        int chunksToLoad = (100 - GameContext.GetGame().LoadingProgress) / 3;

        GameState2.Log.BufferStatus("Generating terrain...");
        WorldManager.World.RefreshChunksWithProgress(Math.Min(GameContext.GetGame().LoadingProgress + chunksToLoad, 99));
        // Every chunk is fully lit before any mesh is built, so meshes see their neighbours' final
        // light.
        WorldManager.ForEachBlockWithProgress(new Func<GridPoint, Chunk>((GridPoint pos) =>
        {
            Chunk chunk = WorldManager.World.GetCell(pos.X, pos.Z);
            return this.LightChunk(chunk);
        }), Math.Min(GameContext.GetGame().LoadingProgress + chunksToLoad, 99));

        GameState2.Log.BufferStatus("Generating chunk geometry...");
        WorldManager.ForEachBlockWithProgress(new Func<GridPoint, Chunk>(this.BuildChunkMesh), Math.Min(GameContext.GetGame().LoadingProgress + chunksToLoad, 99));

        GameState2.Log.BufferStatus("Done!");
        GameContext.GetGame().LoadingProgress = 99;
        this.StartWorker();
    }

    public void LoadContent()
    {
        opaqueEffect = GameContext.GetContent().Load<Effect>("Content/Effects/Basic");
        transparentEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474081216));
    }

    /// <summary>
    /// Contains is a linear scan. Setting HasLightChanges stops DrawOpaque from queuing the chunk
    /// again while it waits.
    /// </summary>
    internal void EnqueueMesh(Chunk chunk)
    {
        lock (__dirtyChunks)
        {
            if (!__dirtyChunks.Contains(chunk))
            {
                __dirtyChunks.Add(chunk);
                chunk.HasLightChanges = true;
            }
        }
    }

    internal void DrawOpaque(GameTime gameTime)
    {
        GameContext.GetDevice().RasterizerState = wireframe ? wireframeState : solidState;

        opaqueEffect.Parameters["Projection"].SetValue(GameContext.Session.Camera.GetProjection());
        opaqueEffect.Parameters["View"].SetValue(GameContext.Session.Camera.GetView());
        opaqueEffect.Parameters["Texture"].SetValue(SpriteHelper.GetCurrentTexture());
        opaqueEffect.Parameters["FogColor"].SetValue(WorldManager.BackgroundColor);
        opaqueEffect.Parameters["u_textureSize"].SetValue(SpriteHelper.GetCurrentTexture().Width);
        opaqueEffect.Parameters["u_textureAtlasSize"].SetValue(SpriteHelper.GetCurrentTexture().Width == 1024 ? 6 : 7);

        GameContext.GetDevice().BlendState = BlendState.Opaque;
        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
        foreach (EffectPass pass in opaqueEffect.CurrentTechnique.Passes)
        {
            pass.Apply();
            foreach (Chunk er in WorldManager.World.Values)
            {
                if (er == null)
                { continue; }

                // Only chunks not already queued are added, so each one enters the list at most
                // once per pending build.
                if (er.State != ChunkState.Done && !er.HasLightChanges)
                {
                    this.EnqueueMesh(er);
                    er.ChangeCount++;
                }

                BoundingBox bs = er.GetBounds();
                if (bs.Intersects(GameContext.Session.Camera.Frustum))
                {
                    // The worker ranks chunks by this flag, which is set only here from the
                    // frustum test.
                    er.IsLoaded = true;
                    lock (er.VertexLock) //Buffers being rendered during a rebuild gives disposed vbuffer error
                    {
                        try
                        {
                            for (int m = 0; m < er.OpaqueVertexBuffers.Count; m++)
                            {
                                // Slots with no vertex buffer or with no indices are skipped. The
                                // triangle count is the index count divided by three.
                                if (er.OpaqueVertexBuffers[m] != null && er.OpaqueIndexBuffers[m].IndexCount > 0)
                                {
                                    GameContext.GetDevice().SetVertexBuffer(er.OpaqueVertexBuffers[m]);
                                    GameContext.GetDevice().Indices = er.OpaqueIndexBuffers[m];

                                    GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                                        er.OpaqueVertexBuffers[m].VertexCount, 0,
                                        er.OpaqueIndexBuffers[m].IndexCount / 3);
                                }
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                            // A buffer disposed during drawing makes the chunk drop both buffer
                            // sets and fall back to Lit. A later frame then queues it for a
                            // rebuild.
                            Chunk.DisposeVertexBuffers(er.OpaqueVertexBuffers);
                            Chunk.DisposeVertexBuffers(er.TransparentVertexBuffers);
                            er.State = ChunkState.Lit;
                        }
                    }
                }
                else
                {
                    er.IsLoaded = false;
                }

            }
        }
    }

    internal void DrawTransparent()
    {
        waveTime += 0.1f;
        transparentEffect.Parameters["Projection"].SetValue(GameContext.Session.Camera.GetProjection());
        transparentEffect.Parameters["View"].SetValue(GameContext.Session.Camera.GetView());
        transparentEffect.Parameters["Texture"].SetValue(SpriteHelper.GetCurrentTexture());
        transparentEffect.Parameters["FogColor"].SetValue(WorldManager.BackgroundColor);
        transparentEffect.Parameters[ResourceStrings.ResolveString(474084868)].SetValue(waveTime);
        // Transparent faces blend with non-premultiplied alpha over the opaque pass, still
        // depth-tested.
        GameContext.GetDevice().BlendState = BlendState.NonPremultiplied;
        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
        foreach (EffectPass pass in transparentEffect.CurrentTechnique.Passes)
        {
            pass.Apply();
            foreach (Chunk er in WorldManager.World.Values)
            {

                if (er == null)
                { continue; }
                BoundingBox bs = er.GetBounds();
                if (!bs.Intersects(GameContext.Session.Camera.Frustum))
                { continue; }
                // TransparentLock keeps these buffers stable while they are drawn.
                lock (er.TransparentLock)
                {
                    for (int m = 0; m < er.TransparentVertexBuffers.Count; m++)
                    {
                        if (er.TransparentVertexBuffers[m] != null && er.TransparentIndexBuffers[m].IndexCount > 0)
                        {
                            GameContext.GetDevice().SetVertexBuffer(er.TransparentVertexBuffers[m]);
                            GameContext.GetDevice().Indices = er.TransparentIndexBuffers[m];

                            GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0,
                                er.TransparentVertexBuffers[m].VertexCount, 0,
                                er.TransparentIndexBuffers[m].IndexCount / 3);

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null chunk passes through unchanged. Returning the chunk lets this method serve as a
    /// per-position callback.
    /// </summary>
    private Chunk LightChunk(Chunk chunk)
    {
        if (chunk != null)
        {
            LightSolver.Relight(chunk);
            chunk.State = ChunkState.Lit;
        }
        return chunk;
    }

    private void RelightPendingRegions(Chunk chunk)
    {
        if (chunk != null)
        {
            int i = 0;
            // The index only advances when nothing was removed, so the element shifted into slot i
            // is not skipped.
            while (i < LightSolver.PendingDirtyRegions.Count)
            {
                if (chunk.Intersects(LightSolver.PendingDirtyRegions[i]))
                {
                    LightSolver.RelightRegion(LightSolver.PendingDirtyRegions[i].Min, LightSolver.PendingDirtyRegions[i].Max);
                    LightSolver.PendingDirtyRegions.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }

    private Chunk BuildChunkMesh(GridPoint pos)
    {
        // Looks up the cell a second time to return it, matching the per-position callback shape.
        this.BuildMesh(WorldManager.World.GetCell(pos.X, pos.Z));
        return WorldManager.World.GetCell(pos.X, pos.Z);
    }

    /// <summary>
    /// Returns true for a null chunk. It returns false only when the upload fails, in which case
    /// the state is left unchanged.
    /// </summary>
    private bool BuildMesh(Chunk chunk)
    {
        bool built = true;
        if (chunk != null)
        {
            if (meshBuilder.UploadMeshBuffers(chunk))
            {
                chunk.State = ChunkState.Done;
            }
            else
            {
                built = false;
            }
        }
        return built;
    }

    private Chunk CreateChunk(GridPoint pos)
    {
        // Takes a chunk from the pool, so GenerateChunk must overwrite all of its contents.
        Chunk chunk = Chunk.Rent(pos);
        return this.GenerateChunk(chunk);
    }

    private Chunk GenerateChunk(Chunk chunk)
    {
        WorldManager.World.SetCell(chunk.Position.X, chunk.Position.Z, chunk);
        WorldManager.Generator.Generate(chunk);
        chunk.State = ChunkState.Generated;
        return chunk;
    }

    public void Update(GameTime gameTime)
    {

    }

    public void Draw(GameTime gameTime)
    {



    }

    internal static Color[] ReadMipColors()
    {
        // Picks the mip level that shrinks the texture by 128 when it is 2048 wide, and by 64
        // otherwise. For a 2048×2048 texture, level 7 is 16×16, giving 256 colours.
        int lod = SpriteHelper.GetCurrentTexture().Width == 2048 ? 7 : 6;

        int size = (int)Math.Pow(2, lod);

        // Returns null when the texture is narrower than one block of that size.
        if (SpriteHelper.GetCurrentTexture().Width / size < 1)
            return null;

        Color[] texture = new Color[SpriteHelper.GetCurrentTexture().Width / size * (SpriteHelper.GetCurrentTexture().Height / size)];

        SpriteHelper.GetCurrentTexture().GetData<Color>(lod, null, texture, 0, texture.Length);

        return texture;
    }

    internal void ToggleWireframe()
    {
        wireframe = !wireframe;
    }
}
