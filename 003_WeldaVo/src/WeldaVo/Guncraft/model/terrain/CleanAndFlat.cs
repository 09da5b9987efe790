/*
 * Fills every chunk with the same flat stack of horizontal layers: lava at the bottom, then rock,
 * sand and dirt, exactly one grass layer, and air above. The constructor turns the layer
 * thicknesses into cumulative upper bounds on chunk-local y, and Generate gives each block the
 * type of the first bound its height falls under.
 */
using WeldaVo.Framework.Collections;
using Ionic.Zlib;
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft.model.terrain
{
    internal class CleanAndFlat : IChunkGenerator
    {
        private readonly int _lavaDepth;
        private readonly int _rockDepth;
        private readonly int _sandDepth;        
        private readonly int _dirtDepth;
        private readonly int _grassDepth;

        /// <summary>
        /// Example: thicknesses 2, 10, 3, 4 give bounds 2, 12, 15, 19 and 20, so y 0–1 is lava,
        /// 2–11 rock, 12–14 sand, 15–18 dirt, 19 grass and 20 up air; a zero thickness simply drops
        /// that layer.
        /// </summary>
        internal CleanAndFlat(int lavaThickness, int rockThickness, int sandThickness, int dirtThickness)
        {
            _lavaDepth = lavaThickness;
            _rockDepth = rockThickness + _lavaDepth;            
            _sandDepth = sandThickness + _rockDepth;            
            _dirtDepth = dirtThickness + _sandDepth;
            _grassDepth = _dirtDepth + 1;
        }        

        public void Generate(Chunk chunk)
        {
            int ySize = Chunk.Size.Y;
            int xSize = Chunk.Size.X;
            int zSize = Chunk.Size.Z;

            // Counters are bytes, so each chunk dimension must stay below 256; every cell is set,
            // air included, so nothing the chunk held before remains.
            for (byte y = 0; y < ySize; y++)
            {
                for (byte x = 0; x < xSize; x++)
                {
                    for (byte z = 0; z < zSize; z++)
                    {
                        BlockType type;
                        if (y < _lavaDepth)
                            type = BlockType.XYZ_Lava;
                        else if (y < _rockDepth)
                            type = BlockType.XYZ_Rock;
                        else if (y < _sandDepth)
                            type = BlockType.XYZ_Sand;
                        else if (y < _dirtDepth)
                            type = BlockType.XYZ_Dirt;
                        else if (y < _grassDepth)
                            type = BlockType.XYZ_Grass;
                        else
                            type = BlockType.XYZ_None;

                        chunk.SetBlock(x, y, z, new Block(type));
                    }
                }
            }
        }
    }
}
