/*
 * Chunk stages numbered by position: awaiting and active generate, light and build states precede
 * XYZ_Ready (6), followed by rework states and XYZ_ToDelete (10).
 */
namespace WeldaVo.Guncraft.model
{
    enum ChunkState
    {
        XYZ_AwaitingGenerate,
        XYZ_Generating,
        XYZ_AwaitingLighting,
        XYZ_Lighting,
        XYZ_AwaitingBuild,
        XYZ_Building,
        XYZ_Ready,
        XYZ_ShapeChanged,
        XYZ_AwaitingRelighting,
        XYZ_AwaitingRebuild,
        XYZ_ToDelete
    }
}
