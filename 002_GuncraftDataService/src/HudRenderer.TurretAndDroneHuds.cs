using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class HudRenderer
{
	/// <summary>
	/// Paints a fixed HUD panel from flat rectangles and atlas frames, then a life bar whose tint
	/// and width follow the local player's remaining life. Every coordinate is a literal pixel
	/// position inside a 1280×720 area, so nothing here scales with the viewport, and moving one
	/// piece means moving the neighbours whose edges it shares.
	/// </summary>
	private void DrawStatusPanel(SpriteBatch spriteBatch)
	{
		// Both life values are cast to float before dividing, so 30 remaining of 40 gives 0.75
		// rather than integer division's 0. The same ratio drives both the tint and the bar width
		// below.
		float ratio = (float)GameContext.Session.GetLocalPlayer().RemainingLife / (float)GameContext.Session.GetLocalPlayer().InitialLife;
		// Red is weighted by the lost share and LawnGreen by the remaining share, then the two are
		// summed channel by channel. At ratio 0.75 that is about 0.25×(1, 0, 0) + 0.75×(0.49,
		// 0.99, 0) ≈ (0.61, 0.74, 0), a yellow-green. At 1 it is pure LawnGreen and at 0 it is
		// pure red.
		Color color = Color.Red * (1f - ratio);
		Color color2 = Color.LawnGreen * ratio;
		Vector3 vector = color2.ToVector3() + color.ToVector3();
		// The float constructor takes channels in the 0–1 range and makes the colour opaque, so
		// the summed vector converts back without any scaling by 255.
		Color barColor = new Color(vector.X, vector.Y, vector.Z);
		// Full sprite width at full life; for example, a 200-pixel StatusBar at ratio 0.75 gives
		// 150. The value is truncated to int only when the fill rectangle is built at the end.
		float barWidth = ratio * (float)SpriteAtlas.StatusBar.Width;
		// Outline colour, reused below as the last argument of every DrawShadowedRect call.
		Color borderColor = new Color(84, 84, 84);
		// These 4-pixel strips trace the panel's outer outline clockwise from the top edge,
		// stepping inward around the side notches and returning to the top-left corner. Each strip
		// starts where the previous one ends.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 1280, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1276, 4, 4, 59), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1132, 59, 144, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1132, 63, 4, 284), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1136, 343, 35, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1167, 347, 4, 116), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1171, 459, 109, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1276, 463, 4, 257), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 716, 1276, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 459, 4, 257), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(4, 459, 108, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(108, 343, 4, 116), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(112, 343, 35, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(143, 59, 4, 284), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 59, 143, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 4, 4, 55), borderColor);
		// A second, inner outline in the same colour, again traced clockwise, encloses the open
		// centre of the panel. The area inside it gets no fill in this method.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(173, 115, 933, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1102, 119, 4, 254), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1106, 369, 38, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1140, 373, 4, 90), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(951, 459, 189, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(951, 463, 4, 23), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(324, 482, 627, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(324, 459, 4, 23), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(134, 459, 190, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(134, 369, 4, 90), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(138, 369, 39, 4), borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(173, 119, 4, 250), borderColor);
		// DimGray fills the band between the outer and inner outlines, each piece placed against
		// the adjoining 4-pixel strips.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(4, 4, 1272, 55), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(147, 59, 985, 56), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(147, 115, 26, 254), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(112, 347, 35, 22), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(112, 369, 22, 94), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(4, 463, 320, 253), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1106, 115, 26, 254), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1132, 347, 35, 22), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1144, 369, 23, 94), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(955, 463, 321, 253), Color.DimGray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(324, 486, 632, 230), Color.DimGray);
		// A grey darker than the outline, used for the inset blocks that follow.
		Color darkColor = new Color(50, 50, 50);
		// The next four groups build the same fixture on the left and the right: a DarkGray
		// shadowed frame, a black core 7 pixels in from its sides, and a 45×18 darkColor bar
		// across it at a different height each time. The right pair repeats the left pair shifted
		// 1120 pixels along x.
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(35, 569, 27, 81), Color.DarkGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(42, 576, 13, 67), Color.Black);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(26, 596, 45, 18), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(98, 587, 27, 63), Color.DarkGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(105, 587, 13, 56), Color.Black);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(89, 569, 45, 18), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(1155, 569, 27, 81), Color.DarkGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1162, 576, 13, 67), Color.Black);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1146, 600, 45, 18), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(1218, 569, 27, 63), Color.DarkGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1225, 576, 13, 56), Color.Black);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1209, 632, 45, 18), darkColor);
		// Left black box with three small DimGray frames. Each frame's darkColor block hangs below
		// the frame's bottom edge, except the third, which starts 9 pixels above its frame's top.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(144, 483, 162, 222), Color.Black);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(161, 643, 36, 46), Color.DimGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(171, 661, 18, 37), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(207, 643, 36, 45), Color.DimGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(216, 661, 18, 37), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(252, 643, 36, 45), Color.DimGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(261, 634, 18, 37), darkColor);
		// Central black panel with a darkColor inset 32 pixels from its left and 18 from its top.
		// The four SlotFrame sprites below mark its corners.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(316, 506, 646, 199), Color.Black);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(348, 524, 585, 153), darkColor);
		// Right black box, 832 pixels right of the left one. In this copy it is the middle
		// darkColor block that is raised instead of the third.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(976, 483, 162, 222), Color.Black);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(993, 643, 36, 45), Color.DimGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1002, 661, 18, 37), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(1038, 643, 36, 45), Color.DimGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1047, 634, 18, 37), darkColor);
		SpriteHelper.DrawShadowedRect(spriteBatch, new Rectangle(1083, 643, 36, 45), Color.DimGray, borderColor);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1092, 661, 18, 37), darkColor);
		// LargeFrame is stretched to 122×122 by the destination rectangle. The right copy passes
		// FlipHorizontally, so it mirrors the left one.
		spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(160, 506, 122, 122), new Rectangle?(UiAtlas.LargeFrame), Color.White);
		spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(996, 506, 122, 122), new Rectangle?(UiAtlas.LargeFrame), Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
		// Four 16×16 SlotFrame sprites, one at each corner of the central black panel.
		spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(326, 514, 16, 16), new Rectangle?(UiAtlas.SlotFrame), Color.White);
		spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(326, 680, 16, 16), new Rectangle?(UiAtlas.SlotFrame), Color.White);
		spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(937, 680, 16, 16), new Rectangle?(UiAtlas.SlotFrame), Color.White);
		spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(937, 514, 16, 16), new Rectangle?(UiAtlas.SlotFrame), Color.White);
		// A grid of 23 columns by 3 rows, giving 69 tiles.
		for (int column = 0; column < 23; column++)
		{
			for (int row = 0; row < 3; row++)
			{
				// (column + row) % 7 == 0 gives a diagonal pattern. Row 0 is locked at columns 0,
				// 7, 14 and 21, row 1 at 6, 13 and 20, and row 2 at 5, 12 and 19, so 10 of the 69
				// tiles use the locked frame and the rest use the hover frame.
				Rectangle? rectangle = (column + row) % 7 == 0 ? new Rectangle?(UiAtlas.PanelFrameLocked) : new Rectangle?(UiAtlas.PanelFrameHover);
				// Tiles are 23 pixels square on a 40×31 pitch. The last column therefore starts at
				// 185 + 22×40 = 1065, and the bottom row ends at 20 + 2×31 + 23 = 105, inside the
				// DimGray area above the inner outline.
				spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(185 + column * 40, 20 + row * 31, 23, 23), rectangle, Color.White);
			}
		}
		// The StatusBar sprite is centred on x = 640, with its bottom edge 85 pixels above y =
		// 720. It is tinted with the life colour rather than drawn white.
		spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float)(640 - SpriteAtlas.StatusBar.Width / 2), (float)(720 - SpriteAtlas.StatusBar.Height - 85)), new Rectangle?(SpriteAtlas.StatusBar), barColor);
		// A one-pixel texture stretched to barWidth × 12 at y 652 forms the fill. It shares the
		// sprite's left x, so it grows rightward from there. At zero life its width is 0 and
		// nothing shows.
		spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(640 - SpriteAtlas.StatusBar.Width / 2, 652, (int)barWidth, 12), barColor);
	}

	/// <summary>
	/// Draws a HUD made of green strokes with lime cores, plus a life gauge. The gauge's colour and
	/// fill width come from the same life ratio and red-to-green blend used in DrawStatusPanel.
	/// </summary>
	private void DrawGaugeFrame2(SpriteBatch spriteBatch)
	{
		float ratio = (float)GameContext.Session.GetLocalPlayer().RemainingLife / (float)GameContext.Session.GetLocalPlayer().InitialLife;
		Color color = Color.Red * (1f - ratio);
		Color color2 = Color.LawnGreen * ratio;
		Vector3 vector = color2.ToVector3() + color.ToVector3();
		Color barColor = new Color(vector.X, vector.Y, vector.Z);
		// The fill is 20 pixels shorter than the sprite, and Max keeps it from going negative at
		// low life. For a 220-pixel GaugeBar, ratio 0.5 gives 110 − 20 = 90, while ratio 0.05
		// gives 11 − 20 = −9, which is clamped to 0.
		float barWidth = System.Math.Max(0f, ratio * (float)SpriteAtlas.GaugeBar.Width - 20f);
		// A 2-pixel green border runs around the full 1280×720 area, with a 2-pixel gray border
		// just inside it. Each side spans the full length, so the strips overlap at the corners.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 1280, 2), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 2, 720), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 718, 1280, 2), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1278, 0, 2, 720), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(2, 2, 1276, 2), Color.Gray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(2, 2, 2, 716), Color.Gray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(2, 716, 1276, 2), Color.Gray);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(1276, 2, 2, 716), Color.Gray);
		// Each green stroke is 8 pixels thick, and its lime partner, drawn after it, is 4 thick
		// and set about 2 pixels in, so every piece shows a green rim around a lime core. This
		// group is a vertical scale at x 151 with ticks reaching left. The end ticks are 69 long
		// and the rest alternate 29 and 47, and a three-step wedge around y 344–383 points toward
		// the scale.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(82, 227, 69, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(122, 259, 29, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(104, 291, 47, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(122, 323, 29, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(104, 360, 47, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(122, 395, 29, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(104, 427, 47, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(122, 459, 29, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(82, 491, 69, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(151, 227, 8, 272), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(72, 344, 8, 40), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(80, 352, 8, 24), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(88, 360, 8, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(84, 229, 69, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(124, 261, 29, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(106, 293, 47, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(124, 325, 29, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(106, 362, 47, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(124, 397, 29, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(106, 429, 47, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(124, 461, 29, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(84, 493, 69, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(153, 229, 4, 268), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(74, 346, 4, 36), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(78, 354, 8, 20), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(86, 362, 8, 4), Color.Lime);
		// The same scale laid horizontally along y 147, from x 383 to 894, with ticks rising above
		// it in the same 69/29/47 pattern. Tick spacing varies between 62 and 67 pixels.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(383, 78, 8, 69), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(445, 118, 8, 29), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(507, 100, 8, 47), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(569, 118, 8, 29), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(634, 100, 8, 47), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(701, 118, 8, 29), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(763, 100, 8, 47), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(825, 118, 8, 29), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(887, 78, 8, 69), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(383, 147, 512, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(385, 80, 4, 69), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(447, 120, 4, 29), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(509, 102, 4, 47), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(571, 120, 4, 29), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(636, 102, 4, 47), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(703, 120, 4, 29), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(765, 102, 4, 47), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(827, 120, 4, 29), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(889, 80, 4, 69), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(385, 149, 508, 4), Color.Lime);
		// A cross centred on (640, 360). The horizontal arm spans x 552–727 and the vertical arm
		// spans y 336–384.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(552, 356, 176, 8), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(636, 336, 8, 49), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(554, 358, 172, 4), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(638, 338, 4, 45), Color.Lime);
		// Block shapes built from 6-pixel green strokes with 2-pixel lime cores inset 2 pixels,
		// covering x 198–383 and y 605–652. Where strokes meet, some lime pieces reach into the
		// neighbouring green stroke so the cores join.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(198, 611, 6, 36), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(200, 613, 2, 32), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(204, 605, 18, 6), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(206, 607, 14, 2), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(222, 611, 6, 36), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(224, 613, 2, 32), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(204, 647, 18, 6), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(206, 649, 14, 2), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(234, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(240, 611, 6, 12), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(236, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(238, 613, 6, 8), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(246, 623, 6, 12), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(248, 625, 2, 8), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(258, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(252, 635, 6, 12), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(260, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(254, 637, 6, 8), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(270, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(272, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(276, 647, 24, 6), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(276, 649, 22, 2), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(306, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(308, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(318, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(324, 611, 6, 12), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(320, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(322, 613, 6, 8), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(330, 623, 6, 12), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(332, 625, 2, 8), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(342, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(336, 635, 6, 12), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(344, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(338, 637, 6, 8), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(354, 605, 6, 48), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(360, 605, 24, 6), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(360, 623, 12, 6), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(360, 647, 24, 6), Color.Green);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(356, 607, 2, 44), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(358, 607, 24, 2), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(358, 625, 12, 2), Color.Lime);
		SpriteHelper.FillRect(spriteBatch, new Rectangle(358, 649, 24, 2), Color.Lime);
		// The fill starts at (865, 605), 8 pixels right of the gauge sprite's left edge. It is
		// drawn with FillRect before the sprite rather than with the pixel texture.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(865, 605, (int)barWidth, 12), barColor);
		spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(857f, 414f), new Rectangle?(SpriteAtlas.GaugeBar), barColor);
	}

	/// <summary>
	/// Draws the two equipped-weapon icons just above this renderer's Bounds, choosing each icon by
	/// the weapon's kind.
	/// </summary>
	private void DrawSideIcons(SpriteBatch spriteBatch)
	{
		// The secondary weapon's icon comes from RightIcons, indexed by its Data.Kind cast to int,
		// so every Kind value must be a valid index into that array. It sits 1 pixel left of
		// Bounds.X with its top at Bounds.Top − 10 − RightIcons[0].Height, so an icon as tall as
		// entry 0 ends 10 pixels above Bounds.
		spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float)(this.Bounds.X - 1), (float)(this.Bounds.Top - 10 - SpriteAtlas.RightIcons[0].Height)), new Rectangle?(SpriteAtlas.RightIcons[(int)GameContext.Session.GetLocalPlayer().SecondaryWeapon.Data.Kind]), Color.White);
		// The primary weapon's icon comes from LeftIcons, indexed by Kind in the same way, and
		// starts LeftIcons[0].Width + 2 pixels right of the first icon. That leaves a 2-pixel gap
		// when the first icon is that wide. Its vertical position also uses RightIcons[0].Height,
		// so both tops line up.
		spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float)(this.Bounds.X + 1 + SpriteAtlas.LeftIcons[0].Width), (float)(this.Bounds.Top - 10 - SpriteAtlas.RightIcons[0].Height)), new Rectangle?(SpriteAtlas.LeftIcons[(int)GameContext.Session.GetLocalPlayer().PrimaryWeapon.Data.Kind]), Color.White);
	}
}
