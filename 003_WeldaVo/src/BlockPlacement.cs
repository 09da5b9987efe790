/*
 * Pairs a block position with the block state placed there; both fields are fixed at construction.
 */
using WeldaVo.Guncraft.model;

internal struct BlockPlacement
{
	internal readonly BlockPos Owner;

	internal readonly BlockState Block;

	internal BlockPlacement(BlockPos key, BlockState value)
	{
		this.Owner = key;
		this.Block = value;
	}
}
