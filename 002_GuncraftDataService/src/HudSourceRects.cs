/*
 * Holds fixed pixel rectangles that pick sub-images out of HUD sprite sheets, so drawing code can
 * pass a named region as a source rectangle instead of repeating coordinates. Every entry is
 * static readonly and is built once when the class is first used. Each Rectangle is X, Y, width,
 * height in pixels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal static class HudSourceRects
{
    /// <summary>
    /// The top and bottom frames split the full frame in half. Both are 62 high, the top starts at
    /// Y 125 and the bottom at 187 (125 + 62), so together they cover the 124-pixel full frame.
    /// </summary>
    internal static readonly Rectangle
        TankFullFrame = new Rectangle(95, 125, 108, 124),
        TankTopFrame = new Rectangle(95, 125, 108, 62),
        TankBottomFrame = new Rectangle(95, 187, 108, 62),
        TankSideFrame = new Rectangle(95, 0, 108, 124);

    internal static readonly Rectangle
        TankSheetPanel = new Rectangle(0, 0, 72, 249);

    internal static readonly Rectangle
        IconSmallSquare = new Rectangle(75, 0, 4, 4),
        IconThinBar = new Rectangle(73, 0, 1, 35),
        IconSmallStrip = new Rectangle(75, 4, 4, 1),
        IconTinyStrip = new Rectangle(79, 0, 1, 4);

    /// <summary>
    /// BulletStripSmall is the last row of BulletSquareSmall: Y 2 inside a 3-high square starting
    /// at Y 0.
    /// </summary>
    internal static readonly Rectangle
        BulletSquareSmall = new Rectangle(91, 0, 3, 3),
        BulletStripSmall = new Rectangle(91, 2, 3, 1),
        BulletSquareMedium = new Rectangle(86, 0, 4, 4),
        BulletSquareMedium2 = new Rectangle(91, 4, 3, 3),
        BulletStripTall = new Rectangle(93, 0, 1, 3);

    internal static readonly Rectangle
        SlotSquare = new Rectangle(75, 0, 10, 10);

    internal static readonly Rectangle
        SlotSquareLarge = new Rectangle(75, 11, 12, 12);

    internal static readonly Rectangle
        ButtonLarge = new Rectangle(73, 37, 18, 18);

    /// <summary>
    /// The button cells sit in one column at X 73, each 16 by 16. They start at Y 56, 73, 90, 107,
    /// 124 and 143.
    /// </summary>
    internal static readonly Rectangle
        ButtonCell = new Rectangle(73, 56, 16, 16);

    internal static readonly Rectangle
        ButtonCellAlt = new Rectangle(73, 73, 16, 16);

    internal static readonly Rectangle
        ButtonCellHover = new Rectangle(73, 90, 16, 16);

    internal static readonly Rectangle
        ButtonCellPressed = new Rectangle(73, 107, 16, 16);

    internal static readonly Rectangle
        ButtonCellDisabled = new Rectangle(73, 124, 16, 16);

    internal static readonly Rectangle
        ButtonCellFocus = new Rectangle(73, 143, 16, 16);
}
