/// <summary>
/// Stage of a chunk between generation and a built mesh, numbered as the server's ChunkState.
/// </summary>
internal enum ChunkState
{
	None = 0,
	Generating = 1,
	Generated = 2,
	Lighting = 3,
	Lit = 4,
	Ready = 6,
	Modified = 7,
	UpdatesProcessed = 8,
	Dirty = 9,
	Unloaded = 10,

	Loading = Generating,
	Done = Ready,
	BlocksChanged = Modified,
	LightChanged = UpdatesProcessed,
	SkyLightChanged = UpdatesProcessed,
	Lightened = UpdatesProcessed,
	Darkened = UpdatesProcessed
}
