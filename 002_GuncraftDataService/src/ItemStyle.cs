internal sealed class ItemStyle
{
    internal bool isEnabled;
    internal float speed;
    internal int width;
    internal int height;
    internal int positionX;
    internal int positionY;
    internal float scale = 1f;
    internal string label = string.Empty;

    public ItemStyle()
    {
    }
}
