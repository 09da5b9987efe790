// The shop, opened from the in-game menu (MainMenuScreen3.OnOpenShop).
internal sealed class ShopScreen : MenuScreen3
{
    internal ShopScreen() : base(string.Empty)
    {
    }
}
