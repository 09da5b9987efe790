/*
 * Builds a title menu with a single continue item, plus a table of fixed source rectangles for UI
 * sprites. Choosing the item resets the session's match and closes the screen. Update does the
 * same thing on its own once the session is counting down and the countdown reaches zero. Whenever
 * focus is reset, the screen removes any main menu, round or lobby screen from the screen manager.
 * Back input and connector drawing are overridden to do nothing.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class TitleScreen3 : MenuScreen3
{
    internal TitleScreen3()
           : base(ResourceStrings2.TitleScreenTitle())
    {
        LayoutFixed = true;
        Menu.ListPosition = new Vector2(400f, 400f);
        GameContext.ShowMouse();

        // The handler resets the match before ExitScreen, so the session is already reset when the
        // screen closes.
        AddItem(ResourceStrings2.ContinueLabel(), new EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
        {
            GameContext.Session.ResetMatch();
            ExitScreen();
        }));

        // The continue item is the only entry, at index 0; clearing its focus shows the menu with
        // nothing highlighted.
        Menu.Items[0].IsFocused = false;
    }

    internal override void LoadContent()
    {
        base.LoadContent();

        Position = new Vector2(640f, 130f);
    }

    /// <summary>
    /// Left empty so back input cannot dismiss this screen.
    /// </summary>
    protected override void HandleBack(PlayerIndex playerIndex)
    {
    }

    internal override void Update(GameTime t0, bool shold, bool s3)
    {
        // Both tests are needed: the countdown has to be running, and it has to be at or below
        // zero, before the screen resets the match and closes.
        if (GameContext.Session.IsCountingDown && GameContext.Session.Countdown <= 0f)
        {
            GameContext.Session.ResetMatch();
            ExitScreen();
        }

        base.Update(t0, shold, s3);
    }

    internal override void ResetFocus()
    {
        base.ResetFocus();

        // Each screen of the three listed kinds found in the snapshot is removed, so those screens
        // do not stay beneath this one.
        Screen[] screens = GetScreenManager().GetScreensSnapshot();

        foreach (Screen v in screens)
        {
            if (v is MainMenuScreen3 || v is RoundScreen || v is LobbyScreen)
            {
                GetScreenManager().RemoveScreen(v);
            }
        }
    }

    /// <summary>
    /// Left empty, so this menu draws no connectors.
    /// </summary>
    internal override void DrawConnectors(SpriteBatch spriteBatch2)
    {
    }
}

/// <summary>
/// Holds named source rectangles for drawing UI pieces from texture sheets.
/// </summary>
static class UiAtlas
{
    /// <summary>
    /// Each fill sits 2 pixels inside its 18 × 18 frame: the frame at (0, 0) has its 14 × 14 fill
    /// at (2, 2), and the same offset holds for the other frame and fill pairs.
    /// </summary>
    internal static readonly Rectangle SlotFrame = new Rectangle(0, 0, 18, 18);
    internal static readonly Rectangle SlotFill = new Rectangle(2, 2, 14, 14);

    internal static readonly Rectangle SlotFrameAlt = new Rectangle(18, 0, 18, 18);
    internal static readonly Rectangle SlotFillAlt = new Rectangle(20, 2, 14, 14);
    internal static readonly Rectangle SlotFrameActive = new Rectangle(36, 0, 18, 18);

    internal static readonly Rectangle SlotFillActive = new Rectangle(38, 2, 14, 14);

    internal static readonly Rectangle SlotFrameLocked = new Rectangle(54, 0, 18, 18);

    internal static readonly Rectangle WideSlotFrame = new Rectangle(72, 2, 18, 18);
    internal static readonly Rectangle ButtonFrame = new Rectangle(90, 0, 18, 18);

    /// <summary>
    /// The 10 × 10 icon sits 4 pixels inside the button frame at (90, 0), which leaves it centred.
    /// </summary>
    internal static readonly Rectangle ButtonIcon = new Rectangle(94, 4, 10, 10);

    internal static readonly Rectangle PanelFrame = new Rectangle(0, 18, 18, 18);

    internal static readonly Rectangle PanelFill = new Rectangle(2, 20, 14, 14);

    internal static readonly Rectangle PanelFrameAlt = new Rectangle(18, 18, 18, 18);
    internal static readonly Rectangle PanelFillAlt = new Rectangle(20, 20, 14, 14);
    internal static readonly Rectangle PanelFrameActive = new Rectangle(36, 18, 18, 18);

    internal static readonly Rectangle PanelFillActive = new Rectangle(38, 20, 14, 14);
    internal static readonly Rectangle PanelFrameLocked = new Rectangle(0, 36, 18, 18);
    internal static readonly Rectangle PanelFillLocked = new Rectangle(2, 38, 14, 14);

    internal static readonly Rectangle PanelFrameHover = new Rectangle(18, 36, 18, 18);

    internal static readonly Rectangle PanelFillHover = new Rectangle(20, 38, 14, 14);

    internal static readonly Rectangle PanelFrameDisabled = new Rectangle(36, 36, 18, 18);
    internal static readonly Rectangle TooltipFrame = new Rectangle(0, 54, 18, 18);
    internal static readonly Rectangle TooltipFill = new Rectangle(2, 56, 14, 14);
    /// <summary>
    /// This frame is 60 × 60, unlike the 18 × 18 frames around it.
    /// </summary>
    internal static readonly Rectangle LargeFrame = new Rectangle(54, 18, 60, 60);

    internal static readonly Rectangle BackgroundPanel = new Rectangle(0, 0, 365, 330);

    internal static readonly Rectangle BackgroundLarge = new Rectangle(9, 331, 356, 332);

    internal static readonly Rectangle TitleBanner = new Rectangle(0, 73, 52, 34);
}
