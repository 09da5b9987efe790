internal sealed class SlotInfo
{
	internal readonly int row;

	internal readonly int column;

	internal readonly bool isLocked;

	internal readonly bool isVisible;

	internal SlotInfo(int row, int column, bool isLocked, bool isVisible)
	{
		this.row = row;
		this.column = column;
		this.isLocked = isLocked;
		this.isVisible = isVisible;
	}
}
