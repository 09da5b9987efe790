/// <summary>
/// Pairs a resource key with its looked-up display text, plus fixed grenade, slot, weapon and
/// visibility data. The text is read from the resource manager in the resource culture current at
/// lookup time.
/// </summary>
internal sealed class LocalizedLabel
{
    internal readonly GrenadeKind owner;
    internal string text;
    private readonly string resourceKey;
    internal readonly GrenadeSlot category;
    internal readonly WeaponKind Weapon;
    internal readonly bool isVisible;

    internal LocalizedLabel(GrenadeKind owner, string resourceKey, GrenadeSlot category, WeaponKind layout, bool isVisible)
    {
        this.owner = owner;
        this.resourceKey = resourceKey;
        // Called from the constructor and callable again later to re-read the string for the same
        // key.
        ResolveText();
        this.category = category;
        this.Weapon = layout;
        this.isVisible = isVisible;
    }

    internal void ResolveText()
    {
        this.text = ResourceStrings2.GetResourceManager().GetString(this.resourceKey, ResourceStrings2.GetResourceCulture());
    }
}
