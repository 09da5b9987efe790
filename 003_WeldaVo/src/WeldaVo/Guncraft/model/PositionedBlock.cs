/*
 * One cell of a block ray (World.BlockRay): the cell's world position and the block found there.
 */
namespace WeldaVo.Guncraft.model
{
    internal struct PositionedBlock
    {
        internal readonly Vector3uint Position;
        internal readonly Block Block;

        internal PositionedBlock(Vector3uint position, Block block)
        {
            this.Position = position;
            this.Block = block;
        }
    }
}
