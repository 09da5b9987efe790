/*
 * Builds terrain where each block column of a chunk is grass up to a noise-derived level and empty
 * above it. GenerateBlockColumn overrides the base generator's per-column step: GetWorldHeight
 * gives a base height from two low-frequency noise samples, and GetGrassLevel adds a finer offset
 * scaled to half the chunk height.
 */
using System;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.Managers.Terrain;
using Microsoft.Xna.Framework;

/// <summary>
/// Responsável por criar o terreno do jogo.
/// </summary>
internal sealed class TerrainGenerator5 : TerrainGenerator4
{
    protected sealed override void GenerateBlockColumn(
        Chunk chunk, byte x, byte z, uint worldX, uint worldZ)
    {
        float height = GetWorldHeight(chunk, worldX, worldZ);
        int level = GetGrassLevel(chunk, worldX, worldZ, height);
        // Every local y from the top down to zero is written, so the column's earlier contents are
        // always replaced.
        for (int y = Chunk.MaxLocal.Y; y >= 0; y--)
        {
            BlockType type = BlockType.XYZ_None;

            // Blocks strictly above level stay empty; a level below zero leaves the whole column
            // empty, and one at or above MaxLocal.Y fills it.
            if (y > level)
                type = BlockType.XYZ_None;
            else
                type = BlockType.XYZ_Grass;

            chunk.SetBlockNow(x, (byte)y, z, new BlockState(type));
        }
    }

    /// <summary>
    /// Ajusta as camadas de superfície do chunk.
    /// </summary>
    private void ReTextureVoxel(Chunk chunk)
    {
        for (byte x = 0; x < Chunk.ChunkSize.X; x++)
        {
            for (byte z = 0; z < Chunk.ChunkSize.Z; z++)
            {
                // Base index of the column in Blocks; adding y addresses one block, so y is the
                // innermost offset.
                int index = (x * Chunk.XStride) + (z * Chunk.ChunkSize.Y);
                byte y;

                // Walks down from 22 to 6 and stops at the first non-empty block; blocks passed on
                // the way are rewritten as empty.
                for (y = 22; y >= 6; y--)
                {
                    BlockType noneType = BlockType.XYZ_None;

                    if (chunk.Blocks[index + y].Type != BlockType.XYZ_None)
                        break;
                    else
                        chunk.SetBlockNow(x, y, z, new BlockState(noneType));
                }

                for (y = 40; y >= 13; y--)
                {
                    if (y > 11 && chunk.Blocks[index + y].Type == BlockType.XYZ_Grass)
                        chunk.SetBlockNow(x, y, z, new BlockState(BlockType.XYZ_Grass));

                    // Both dirt and grass between 40 and 13 end up as grass.
                    if (chunk.Blocks[index + y].Type == BlockType.XYZ_Dirt
                        || chunk.Blocks[index + y].Type == BlockType.XYZ_Grass)
                    {
                        chunk.SetBlockNow(x, y, z, new BlockState(BlockType.XYZ_Grass));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Retorna o nível da grama, somando ruídos à altura do mundo.
    /// </summary>
    private static int GetGrassLevel(
        Chunk chunk, uint worldX, uint worldZ, float height)
    {
        // The x input is shifted by 50 before scaling; the 0.0125 frequency is sampled twice,
        // giving it a combined weight of 0.09.
        float factor =
            (PerlinSimplexNoise.noise((worldX + 50) * 0.0002f, worldZ * 0.0002f) * 0.05f) +
            (PerlinSimplexNoise.noise((worldX + 50) * 0.0005f, worldZ * 0.0005f) * 0.135f) +
            (PerlinSimplexNoise.noise((worldX + 50) * 0.0025f, worldZ * 0.0025f) * 0.150f) +
            (PerlinSimplexNoise.noise((worldX + 50) * 0.0125f, worldZ * 0.0125f) * 0.05f) +
            (PerlinSimplexNoise.noise((worldX + 50) * 0.025f, worldZ * 0.025f) * 0.015f) +
            (PerlinSimplexNoise.noise((worldX + 50) * 0.0125f, worldZ * 0.0125f) * 0.04f);

        // Factor and height are truncated separately: with height 15.7 the base adds 15, and a
        // negative factor lowers the level.
        int level = (int)(factor * (Chunk.ChunkSize.Y / 2f)) + (int)height;
        return level;
    }

    /// <summary>
    /// Calcula a altura base do mundo a partir de dois ruídos.
    /// </summary>
    private static float GetWorldHeight(Chunk chunk, uint worldX, uint worldZ)
    {
        float factor =
            (PerlinSimplexNoise.noise(worldX * 0.0001f, worldZ * 0.0001f) * 0.50f) +
            (PerlinSimplexNoise.noise(worldX * 0.0005f, worldZ * 0.0005f) * 0.35f);

        float height = factor;
        // Maps factor linearly: 0 gives 6, 0.5 gives 15.
        height = (height * (18)) + (6);
        return height;
    }
}
