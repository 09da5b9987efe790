/*
 * Holds a light level for one cell together with its block position.
 */
namespace WeldaVo.Guncraft
{
    internal sealed class CellData
    {
        internal byte LightLevel;
        internal BlockPos Position;
    }
}
