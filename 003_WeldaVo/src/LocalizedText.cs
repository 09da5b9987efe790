/*
 * Holds a resource string looked up by name in the resource culture, together with fixed display
 * styling; Reload can re-read the text later.
 */
using System.Text;

sealed class LocalizedText
{
    public readonly GameContext Source;
    public string Text;
    readonly string name;
    public readonly ItemTier Style;
    public readonly WeaponKind Layout;
    public readonly bool Bold;

    public LocalizedText(GameContext source, string name, ItemTier style, WeaponKind layout, bool bold)
    {
        this.Source = source;
        this.name = name;
        // Reload runs before the styling fields are set, and this works because it reads only
        // name, which is already assigned.
        Reload();
        this.Style = style;
        this.Layout = layout;
        this.Bold = bold;
    }

    public void Reload()
    {
        this.Text = DenyMessages.GetResourceManager().GetString(name, DenyMessages.GetResourceCulture());
    }
}
