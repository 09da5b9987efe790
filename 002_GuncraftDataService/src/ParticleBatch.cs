using WeldaVo.Guncraft.BlockParticleSystems;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

internal sealed class ParticleBatch
{
    /// <summary>
    /// Number of particles in use.
    /// </summary>
    protected internal int ParticleCount;

    /// <summary>
    /// Array containing the particles.
    /// </summary>
    protected internal Particle[] particles = new Particle[50];

    Texture2D texture;
    Vector2 textureAdd;
    BoundingBox boundingBox;

    // For spawning particles with perfectly random traits.
    protected static Random random = new Random();

    // Array of precomputed particle positions for a unit cube centered at origin.
    private struct CubeFace
    {
        internal Vector3 Normal;
        internal Vector3 CornerOne, CornerTwo, CornerThree, CornerFour;
    }
    private static CubeFace[] cubeVertices;

    // Cached static information used by all particle systems.
    private static VertexBuffer vertexBuffer;

    private static BasicEffect particleEffect;

    int activeParticlesCount;

    // Only one particle system may be drawn to the graphics device between
    private static Texture2D lastTexture;

    static int verticesDrawnCount;

    // Constructor.
    protected internal ParticleBatch()
    {
        // Share a single static effect between all particle systems.
        if (particleEffect == null)
        {
            particleEffect = new BasicEffect(GameContext.GetDevice());
            particleEffect.World = Matrix.Identity;
            particleEffect.LightingEnabled = true;
            particleEffect.TextureEnabled = true;
            particleEffect.VertexColorEnabled = true;
            particleEffect.AmbientLightColor = Color.Gray.ToVector3();
        }

        // Create the shared particle VertexBuffer if it doesn't already exist.
        if (vertexBuffer == null)
        {
            vertexBuffer = new VertexBuffer(GameContext.GetDevice(),
                                            typeof(VertexPositionNormalTextureColor),
                                            180000,
                                            BufferUsage.WriteOnly);
        }

        // Are we still spinning up the 3D graphics hardware?
        if (cubeVertices == null)
        {
            // We need to compute unit normals for each face of our cube.
            CubeFace[] cube = new CubeFace[6]
            {
                new CubeFace { Normal = new Vector3( 0,  0,  1) },
                new CubeFace { Normal = new Vector3( 0,  0, -1) },
                new CubeFace { Normal = new Vector3( 1,  0,  0) },
                new CubeFace { Normal = new Vector3(-1,  0,  0) },
                new CubeFace { Normal = new Vector3( 0,  1,  0) },
                new CubeFace { Normal = new Vector3( 0, -1,  0) },
            };

            for (int i = 0; i < cube.Length; i++)
            {
                Vector3 up = new Vector3(cube[i].Normal.Y, cube[i].Normal.Z, cube[i].Normal.X);
                Vector3 side = Vector3.Cross(cube[i].Normal, up);
                cube[i].CornerOne = (cube[i].Normal - side - up) / 2;
                cube[i].CornerTwo = (cube[i].Normal + side - up) / 2;
                cube[i].CornerThree = (cube[i].Normal + side + up) / 2;
                cube[i].CornerFour = (cube[i].Normal - side + up) / 2;
            }

            cubeVertices = cube;
        }
    }

    static readonly VertexPositionNormalTextureColor[] sharedVertices = new VertexPositionNormalTextureColor[180000];

    internal int GetVisibleCount()
    {
        return activeParticlesCount;
    }

    private void SetActiveParticlesCount(int activeParticlesCount_)
    {
        activeParticlesCount = activeParticlesCount_;
    }

    /// <summary>
    /// Gets the particle for an even distribution over a sheet
    /// </summary>
    /// <param name="texture">The texture to find the sheet</param>
    /// <param name="totalCols">How many rows and columns of texture in the sheet</param>
    /// <returns>Random point within the texture coordinates</returns>
    protected internal Vector2 GetTileOrigin(Texture2D texture, int totalCols)
    {
        return GetRandomTileOrigin(texture, new Rectangle(0, 0, texture.Width, texture.Height), totalCols);
    }

    /// <summary>
    /// Returns a particle from a custom rectangle within a texture
    /// </summary>
    /// <param name="texture">The texture to find the sheet</param>
    /// <param name="rectangle">The area to find the texture from</param>
    /// <param name="totalCols">How many rows and columns of texture within the rectangle</param>
    /// <returns>Random point within the texture coordinates</returns>
    protected internal Vector2 GetRandomTileOrigin(Texture2D texture, Rectangle rectangle, int totalCols)
    {
        this.texture = texture;
        textureAdd = new Vector2(((float)rectangle.Width / totalCols) / this.texture.Width, ((float)rectangle.Height / totalCols) / this.texture.Height);

        return new Vector2(
            RandomExtensions.NextFloat(random, (float)rectangle.X / this.texture.Width, (float)rectangle.Right / this.texture.Width - textureAdd.X),
            RandomExtensions.NextFloat(random, (float)rectangle.Y / this.texture.Height, (float)rectangle.Bottom / this.texture.Height - textureAdd.Y));
    }

    /// <summary>
    /// Pull a particle texture from the texture of a block
    /// </summary>
    /// <param name="block">The block whose texture is used</param>
    /// <returns>Random point within the block's texture coordinates</returns>
    protected internal Vector2 GetBlockTileOrigin(BlockState block)
    {
        texture = SpriteHelper.GetCurrentTexture();
        textureAdd = new Vector2(0.02f, 0.02f);

        Vector2[] values = TexCoordCache.GetTexCoords((int)BlockTextureMapper.GetTextureIndex(block.Type, FaceDirection.None, 0), FaceDirection.None, 0);

        return new Vector2(
            RandomExtensions.NextFloat(random, values[0].X, values[5].X - textureAdd.X),
            RandomExtensions.NextFloat(random, values[0].Y, values[5].Y - textureAdd.Y));
    }

    /// <summary>
    /// Updates the particle system and retires old particles.
    /// </summary>
    internal void UpdateBounds(GameTime gameTime)
    {
        SetActiveParticlesCount(0);

        float timeSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        float minZ = float.MaxValue;
        float maxZ = float.MinValue;

        // Loop over all particles
        for (int i = 0; i < ParticleCount; i++)
        {
            // Make sure particle is active
            Particle particle = particles[i];
            if (particle.secondsLifetime > timeSeconds)
            {
                SetActiveParticlesCount(GetVisibleCount() + 1);

                // Shift the particle from it's current position
                particles[i].Refresh(timeSeconds);

                if (GetVisibleCount() == 1)
                {
                    minX = maxX = particle.position.X;
                    minY = maxY = particle.position.Y;
                    minZ = maxZ = particle.position.Z;
                }
                else
                {
                    if (particle.position.X < minX)
                    {
                        minX = particle.position.X;
                    }
                    else if (particle.position.X > maxX)
                    {
                        maxX = particle.position.X;
                    }

                    if (particle.position.Y < minY)
                    {
                        minY = particle.position.Y;
                    }
                    else if (particle.position.Y > maxY)
                    {
                        maxY = particle.position.Y;
                    }

                    if (particle.position.Z < minZ)
                    {
                        minZ = particle.position.Z;
                    }
                    else if (particle.position.Z > maxZ)
                    {
                        maxZ = particle.position.Z;
                    }
                }
            }
        }

        boundingBox = new BoundingBox(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
    }

    /// <summary>
    /// Draws the particle system.
    /// </summary>
    internal void Render(GameTime gameTime)
    {
        // If the bounding box intersects, then draw
        if (!GameContext.Session.Camera.Frustum.Intersects(boundingBox))
        {
            // Outside of the view, end the function
            return;
        }

        if (lastTexture != texture || verticesDrawnCount + (ParticleCount * 36) > 180000)
        {
            FlushBatch();
        }

        for (int index = 0; index < ParticleCount; index++)
        {
            if (particles[index].secondsLifetime <= 0) continue;
            AddFaceVertices(ref particles[index]);
        }

        lastTexture = texture;
    }

    /// <summary>
    /// Flush all sprites that have been drawn so far to the device.
    /// </summary>
    internal static void FlushBatch()
    {
        if (0 < verticesDrawnCount)
        {
            GameContext.GetDevice().SetVertexBuffer(null);

            vertexBuffer.SetData(sharedVertices, 0, verticesDrawnCount);

            GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
            GameContext.GetDevice().BlendState = BlendState.AlphaBlend;

            GameContext.GetDevice().SetVertexBuffer(vertexBuffer);
            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                particleEffect.Texture = lastTexture;

                particleEffect.View = GameContext.Session.Camera.GetView();
                particleEffect.Projection = GameContext.Session.Camera.GetProjection();

                pass.Apply();
                GameContext.GetDevice().DrawPrimitives(PrimitiveType.TriangleList, 0, verticesDrawnCount / 3);
            }

            // Reset to zero.
            verticesDrawnCount = 0;
        }
    }

    /// <summary>
    /// Adds six faces, each containing two triangles, to the vertex buffer.
    /// </summary>
    unsafe private void AddFaceVertices(ref Particle particle)
    {
        // Compute particle fade in/out based on time
        float normalizedAge = (float)(particle.secondsLifetime / particle.GetBaseTime());
        normalizedAge = 1f - normalizedAge;
        normalizedAge = 1f - normalizedAge * normalizedAge;
        Vector4 particleColor = particle.color * normalizedAge;

        Vector3 position = particle.position;
        float size = particle.scale;
        Vector2 tc_tl = particle.texturePosition, tc_br = particle.texturePosition + textureAdd, tc_tr = particle.texturePosition + new Vector2(0, textureAdd.Y), tc_bl = particle.texturePosition + new Vector2(textureAdd.X, 0);

        fixed (VertexPositionNormalTextureColor* vertices_ = &sharedVertices[verticesDrawnCount])
        {
            VertexPositionNormalTextureColor* vertices = vertices_;

            // Look up its cube vertex positions.
            foreach (CubeFace cubeVertex in cubeVertices)
            {
                Vector3 p1 = cubeVertex.CornerOne * size;
                Vector3 p3 = cubeVertex.CornerThree * size;

                vertices->Position = position + p1;
                vertices->Normal = cubeVertex.Normal;
                vertices->TextureCoordinate = tc_tl;
                vertices->Color = particleColor;

                ++vertices;

                vertices->Position = position + cubeVertex.CornerTwo * size;
                vertices->Normal = cubeVertex.Normal;
                vertices->TextureCoordinate = tc_tr;
                vertices->Color = particleColor;

                ++vertices;

                vertices->Position = position + p3;
                vertices->Normal = cubeVertex.Normal;
                vertices->TextureCoordinate = tc_br;
                vertices->Color = particleColor;

                ++vertices;

                vertices->Position = position + p1;
                vertices->Normal = cubeVertex.Normal;
                vertices->TextureCoordinate = tc_tl;
                vertices->Color = particleColor;

                ++vertices;

                vertices->Position = position + p3;
                vertices->Normal = cubeVertex.Normal;
                vertices->TextureCoordinate = tc_br;
                vertices->Color = particleColor;

                ++vertices;

                vertices->Position = position + cubeVertex.CornerFour * size;
                vertices->Normal = cubeVertex.Normal;
                vertices->TextureCoordinate = tc_bl;
                vertices->Color = particleColor;

                ++vertices;
            }
        }

        verticesDrawnCount += 36;
    }
}
