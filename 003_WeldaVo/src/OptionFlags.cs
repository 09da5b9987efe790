using Microsoft.Xna.Framework;

internal sealed partial class OptionFlags
{
    internal uint SampleCount = 3u;
    internal bool ShowGrid = true;
    internal bool ShowBorders = true;
    internal bool ShowLabels = true;
    internal bool ShowHud;
    internal bool ShowMinimap;
    internal bool ShowChat;
    internal bool ShowScores;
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
}
