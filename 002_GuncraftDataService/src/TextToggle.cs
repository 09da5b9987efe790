/// <summary>
/// Holds a mutable enabled flag paired with a text label.
/// </summary>
internal sealed class TextToggle
{
    internal bool Enabled;

    internal string Label;

    internal TextToggle(bool enabled, string label)
    {
        Enabled = enabled;
        Label = label;
    }
}
