/*
 * Holds a set of defaulted switches, a colour and a count, and then exposes read-only aliases over
 * them. Each alias returns the current value of one field, and several aliases share the same
 * field. Changing one field therefore changes every alias mapped to it.
 */
using Microsoft.Xna.Framework;

internal sealed partial class OptionFlags
{
    /// <summary>
    /// Defaults to 3, and both Durability and Weight read it.
    /// </summary>
    internal uint SampleCount = 3u;
    internal bool ShowGrid = true;
    internal bool ShowBorders = true;
    internal bool ShowLabels = true;
    internal bool ShowHud;
    internal bool ShowMinimap;
    internal bool ShowChat;
    internal bool ShowScores;
    /// <summary>
    /// Defaults to black, and Tint reads it.
    /// </summary>
    internal Color BackgroundColor = Color.Black;
    internal bool EnableSound = true;
    internal bool InvertY;
    internal bool InvertX;
    internal bool AutoSave;
    internal bool ConfirmExit;
    internal bool FullScreen;
    internal bool VSync;
    internal bool Fog;
    internal bool Shadows;
    internal bool Bloom;
    internal bool EnableMusic = true;
    internal bool EnableHints = true;
    internal bool Particles;
    internal bool Subtitles;
    internal bool IsBouncy;
    internal bool IsStatic;

    // The client's names for these fields (by the blocks TileTable.cs sets them on).
    internal bool IsTransparent { get { return ShowHud; } }
    /// <summary>
    /// Both IsTransparent and IsRendered read ShowHud, so they are always equal.
    /// </summary>
    internal bool IsRendered { get { return ShowHud; } }
    internal Color Tint { get { return BackgroundColor; } }
    /// <summary>
    /// IsEmpty, IsAir and IsHidden all read Subtitles.
    /// </summary>
    internal bool IsEmpty { get { return Subtitles; } }
    internal bool IsAir { get { return Subtitles; } }
    internal bool NeedsSupport { get { return Particles; } }
    internal uint Durability { get { return SampleCount; } }
    internal uint Weight { get { return SampleCount; } }
    /// <summary>
    /// Breakable and Removable both read EnableSound, which defaults to true.
    /// </summary>
    internal bool Breakable { get { return EnableSound; } }
    internal bool Removable { get { return EnableSound; } }
    internal bool IsCrossModel { get { return ShowChat; } }
    internal bool IsHalfHeight { get { return AutoSave; } }
    internal bool IsFlat { get { return InvertX; } }
    internal bool InsetFront { get { return Fog; } }
    internal bool InsetBack { get { return FullScreen; } }
    internal bool InsetLeft { get { return ConfirmExit; } }
    internal bool InsetRight { get { return VSync; } }
    internal bool InsetFrontBack { get { return Shadows; } }
    internal bool InsetLeftRight { get { return Bloom; } }
    /// <summary>
    /// Both of these invert ShowGrid, so with its default of true they read false.
    /// </summary>
    internal bool noCollsion { get { return !ShowGrid; } }
    internal bool IsPassable { get { return !ShowGrid; } }
    internal bool IsHidden { get { return Subtitles; } }
}
