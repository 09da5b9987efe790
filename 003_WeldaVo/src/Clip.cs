using System.Collections.Generic;

/// <summary>
/// Contains the steps of a single stage.
/// </summary>
internal sealed class Clip
{
	internal uint ClipId;
	internal List<Frame> Frames = new List<Frame>();

}
