using Microsoft.Xna.Framework;

/// <summary>
/// Source rectangles of the HUD sprite sheet (SpriteHelper.secondaryTexture). The sheet itself is
/// content that is not in the tree, so each sprite gets its own cell of a fixed grid: the single
/// sprites 64 x 64 cells in rows of 16 from the top, the icon sets 256 cells of 32 x 32 each below them.
/// The crack tiles fill 32 x 32 of their cells: HudRenderer.UpdateTierEffects centres the worst cracks at least
/// 10 cells from each edge of the 1280 x 720 grid, which a 64-pixel cell (12 rows) cannot hold.
/// </summary>
internal static class SpriteAtlas
{
	internal static readonly Rectangle AimMarker = new Rectangle(0, 0, 64, 64);
	internal static readonly Rectangle AmmoPanel = new Rectangle(64, 0, 64, 64);
	internal static readonly Rectangle BorderCorner = new Rectangle(128, 0, 64, 64);
	internal static readonly Rectangle BorderEdge = new Rectangle(192, 0, 64, 64);
	internal static readonly Rectangle BulletIcon = new Rectangle(256, 0, 64, 64);
	internal static readonly Rectangle CheckpointIcon = new Rectangle(320, 0, 64, 64);
	internal static readonly Rectangle ColorBar = new Rectangle(384, 0, 64, 64);
	internal static readonly Rectangle ColorPin = new Rectangle(448, 0, 64, 64);
	internal static readonly Rectangle CrackTile = new Rectangle(512, 0, 32, 32);
	internal static readonly Rectangle CrackTileHeavy = new Rectangle(576, 0, 32, 32);
	internal static readonly Rectangle CrackTileMedium = new Rectangle(640, 0, 32, 32);
	internal static readonly Rectangle Crosshair = new Rectangle(704, 0, 64, 64);
	internal static readonly Rectangle FlagMarker = new Rectangle(768, 0, 64, 64);
	internal static readonly Rectangle GaugeBar = new Rectangle(832, 0, 64, 64);
	internal static readonly Rectangle HealthBarLarge = new Rectangle(896, 0, 64, 64);
	internal static readonly Rectangle HealthBarMedium = new Rectangle(960, 0, 64, 64);
	internal static readonly Rectangle HealthBarSmall = new Rectangle(0, 64, 64, 64);
	internal static readonly Rectangle MagazineIcon = new Rectangle(64, 64, 64, 64);
	internal static readonly Rectangle MarkerSource = new Rectangle(128, 64, 64, 64);
	internal static readonly Rectangle MeleeIcon = new Rectangle(192, 64, 64, 64);
	internal static readonly Rectangle PanelBackground = new Rectangle(256, 64, 64, 64);
	internal static readonly Rectangle Pin = new Rectangle(320, 64, 64, 64);
	internal static readonly Rectangle ReserveIcon = new Rectangle(384, 64, 64, 64);
	internal static readonly Rectangle ScoreboardBgTga = new Rectangle(448, 64, 64, 64);
	internal static readonly Rectangle ScoreboardSkullTga = new Rectangle(512, 64, 64, 64);
	internal static readonly Rectangle ShellIcon = new Rectangle(576, 64, 64, 64);
	internal static readonly Rectangle SlotBackground = new Rectangle(640, 64, 64, 64);
	internal static readonly Rectangle SlotFrame = new Rectangle(704, 64, 64, 64);
	internal static readonly Rectangle SlotOutline = new Rectangle(768, 64, 64, 64);
	internal static readonly Rectangle StatusBar = new Rectangle(832, 64, 64, 64);
	internal static readonly Rectangle TankHullSource = new Rectangle(896, 64, 64, 64);
	internal static readonly Rectangle TankTurretSource = new Rectangle(960, 64, 64, 64);
	internal static readonly Rectangle RadarBackground = new Rectangle(0, 128, 64, 64);
	internal static readonly Rectangle jlq = new Rectangle(64, 128, 64, 64);
	internal static readonly Rectangle jlr = new Rectangle(128, 128, 64, 64);
	internal static readonly Rectangle BlipLevel = new Rectangle(192, 128, 64, 64);
	internal static readonly Rectangle BlipAbove = new Rectangle(256, 128, 64, 64);
	internal static readonly Rectangle BlipBelow = new Rectangle(320, 128, 64, 64);
	internal static readonly Rectangle BlipHidden = new Rectangle(384, 128, 64, 64);
	internal static readonly Rectangle jma = new Rectangle(448, 128, 64, 64);
	internal static readonly Rectangle jmb = new Rectangle(512, 128, 64, 64);
	internal static readonly Rectangle jme = new Rectangle(576, 128, 64, 64);
	internal static readonly Rectangle jmf = new Rectangle(640, 128, 64, 64);
	internal static readonly Rectangle jmg = new Rectangle(704, 128, 64, 64);
	internal static readonly Rectangle FlagBlip = new Rectangle(768, 128, 64, 64);
	internal static readonly Rectangle jnd = new Rectangle(832, 128, 64, 64);
	internal static readonly Rectangle jnf = new Rectangle(896, 128, 64, 64);
	internal static readonly Rectangle jng = new Rectangle(960, 128, 64, 64);
	internal static readonly Rectangle jnh = new Rectangle(0, 192, 64, 64);
	internal static readonly Rectangle jni = new Rectangle(64, 192, 64, 64);
	internal static readonly Rectangle jnn = new Rectangle(128, 192, 64, 64);
	internal static readonly Rectangle DizzyStar = new Rectangle(192, 192, 64, 64);

	internal static readonly Rectangle[] ClassIcons = IconSet(256);
	internal static readonly Rectangle[] Frames = IconSet(768);
	internal static readonly Rectangle[] GrenadeIcons = IconSet(1280);
	internal static readonly Rectangle[] HeaderIcons = IconSet(1792);
	internal static readonly Rectangle[] ItemIcons = IconSet(2304);
	internal static readonly Rectangle[] LeftIcons = IconSet(2816);
	internal static readonly Rectangle[] MedalsTgaSourceRectangle = IconSet(3328);
	internal static readonly Rectangle[] PerkIcons = IconSet(3840);
	internal static readonly Rectangle[] PrimaryLevelIcons = IconSet(4352);
	internal static readonly Rectangle[] RightIcons = IconSet(4864);
	internal static readonly Rectangle[] SecondaryLevelIcons = IconSet(5376);
	internal static readonly Rectangle[] StatIcons = IconSet(5888);
	internal static readonly Rectangle[] WeaponIcons = IconSet(6400);
	internal static readonly Rectangle[] RadarJamFrames = IconSet(6912);

	// 256 icons of 32 x 32 in rows of 16, starting at the given row of pixels.
	private static Rectangle[] IconSet(int top)
	{
		Rectangle[] icons = new Rectangle[256];
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i] = new Rectangle(i % 16 * 32, top + i / 16 * 32, 32, 32);
		}
		return icons;
	}
}
