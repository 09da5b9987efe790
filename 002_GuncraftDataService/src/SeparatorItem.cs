using Microsoft.Xna.Framework.Graphics;

// An empty, non-selectable row between groups of menu items (ItemList skips it when moving the selection).
internal sealed class SeparatorItem : MenuItem {
    internal SeparatorItem(SpriteFont font) : base(string.Empty, font) {
    }
}
