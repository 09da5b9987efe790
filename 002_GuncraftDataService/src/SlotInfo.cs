/// <summary>
/// Holds a row count, a column count and two flags, all set once by the constructor.
/// </summary>
internal sealed class SlotInfo
{
	internal readonly int RowCount;

	internal readonly int ColumnCount;

	internal readonly bool AutoFire;

	internal readonly bool isVisible;

	internal SlotInfo(int row, int column, bool isLocked, bool isVisible)
	{
		this.RowCount = row;
		this.ColumnCount = column;
		this.AutoFire = isLocked;
		this.isVisible = isVisible;
	}
}
