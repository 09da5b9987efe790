internal sealed class DisplayOptions {
    internal readonly bool IsFullscreen;
    internal readonly int Width;
    internal readonly int Height;
    internal readonly int Padding;
    internal readonly int Spacing;
    internal readonly int Rows;
    internal readonly int Columns;
    internal readonly float Scale;
    internal readonly float Opacity;

    internal DisplayOptions(bool isFullscreen, int width, int height, int padding, int spacing, int columns, int rows,
        float scale, float opacity) {
        IsFullscreen = isFullscreen;
        Width = width;
        Height = height;
        Padding = padding;
        Spacing = spacing;
        Rows = rows;
        Columns = columns;
        Scale = scale;
        Opacity = opacity;
    }
}
