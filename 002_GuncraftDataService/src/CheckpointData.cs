/// <summary>
/// A race checkpoint's quarter-turn orientation and its size in blocks.
/// </summary>
internal sealed class CheckpointData
{
	internal byte Orientation;
	internal GridPoint Scale;
}
