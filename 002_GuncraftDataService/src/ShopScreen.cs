using Microsoft.Xna.Framework;

// The shop, opened from the in-game menu (MainMenuScreen3.OnOpenShop) in its place, as the round screen is. The code
// sells nothing (no price, no purchase call), so the screen only goes back to the in-game menu, as the round screen does.
internal sealed class ShopScreen : CaptionPanel
{
    internal ShopScreen() : base(ResourceStrings2.ShopText())
    {
        AddItem(ResourceStrings2.ResourceText057(), OnBackRequested);
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        base.HandleBack(playerIndex);
        GetScreenManager().AddScreen(new MainMenuScreen3(), GetControllingPlayer());
    }
}
