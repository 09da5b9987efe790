/*
 * Fills one given chunk in place; Generate returns nothing, so its results live in the chunk.
 */
namespace WeldaVo.Guncraft.model.terrain
{
    interface IChunkGenerator
    {
        void Generate(Chunk chunk);
    }
}
