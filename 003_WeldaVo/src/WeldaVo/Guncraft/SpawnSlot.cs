/*
 * Immutable grid slot: a column and a row plus flipped and locked flags, all fixed by the
 * constructor.
 */
namespace WeldaVo.Guncraft
{
    internal sealed class SpawnSlot
    {
        internal readonly int Column;
        internal readonly int Row;
        internal readonly bool IsFlipped;
        internal readonly bool IsLocked;

        internal SpawnSlot(int column, int row, bool isFlipped, bool isLocked)
        {
            this.Column = column;
            this.Row = row;
            this.IsFlipped = isFlipped;
            this.IsLocked = isLocked;
        }
    }
}
