// The extras menu, opened from the main menu (MainMenuScreen2).
internal sealed class ExtrasScreen : MenuScreen3
{
    private readonly bool fromMainMenu;

    internal ExtrasScreen(bool fromMainMenu) : base(string.Empty)
    {
        this.fromMainMenu = fromMainMenu;
    }
}
