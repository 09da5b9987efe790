/*
 * Draws three alternative full-screen vehicle HUD layouts onto a caller-supplied SpriteBatch,
 * using hard-coded pixel coordinates for a 1280×720 screen. Each method first derives a health
 * tint and a bar width from the local player's controlled vehicle. It then paints its frame from
 * solid rectangles via SpriteHelper.FillRect and atlas sprites from the shared textures, and ends
 * with the health bar sprite and a pixel-texture fill drawn over it. The methods keep no state of
 * their own: they read GameContext.Session and the static atlases on each call, and the caller
 * must have begun the SpriteBatch before calling them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using System.Windows.Forms;
using Substrate;
using BitFactory.Logging;

internal sealed partial class HudRenderer {
    /// <summary>
    /// Draws the stepped outer frame with its centre crosshair and bottom console, which holds a
    /// grid of slot frames and the large health bar. Besides the health values, it reads the
    /// controlled vehicle's Scale and Alpha to place and rotate the translucent banner.
    /// </summary>
    private void DrawMainHud(SpriteBatch spriteBatch) {
        Color healthColor;
        float barWidth;
        if (GameContext.Session.GetLocalPlayer().ControlledVehicle != null) {
            // The ratio is a float division of remaining over initial life, so 30 of 120 gives
            // 0.25. The tint mixes LawnGreen scaled by the ratio with Red scaled by its
            // complement. At 0.5 that is roughly (62,126,0) plus (128,0,0), which is an orange
            // near (190,126,0). The bar width is the same fraction of the sprite width, so a ratio
            // of 0.25 on a 200-pixel sprite gives 50 pixels.
            float healthRatio = (float)GameContext.Session.GetLocalPlayer().ControlledVehicle.RemainingLife / (float)GameContext.Session.GetLocalPlayer().ControlledVehicle.InitialLife;
            Vector3 blended = (Color.LawnGreen * healthRatio).ToVector3() + (Color.Red * (1f - healthRatio)).ToVector3();
            healthColor = new Color(blended.X, blended.Y, blended.Z);
            barWidth = healthRatio * SpriteAtlas.HealthBarLarge.Width;
        }
        else {
            healthColor = Color.LawnGreen;
            barWidth = SpriteAtlas.HealthBarLarge.Width;
        }
        // (640, 360) is the centre of the 1280×720 space that every rectangle in this file is laid
        // out in.
        Vector2 screenCenter = new Vector2(640f, 360f);
        // The banner's X is the screen centre, while its Y falls as the vehicle's Scale grows: a
        // Scale of 0.1 puts it at 500 − 100 = 400, and a Scale of 0.5 puts it at 0.
        Vector2 horizonPosition = new Vector2(screenCenter.X, 500f - 1000f * GameContext.Session.GetLocalPlayer().ControlledVehicle.Scale);
        // The origin is the banner's own centre, so the −Alpha rotation and the 8× scale act
        // around its middle. The tint is green at alpha 64, which keeps the sprite faint.
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, horizonPosition, UiAtlas.TitleBanner, new Color(0, 255, 0, 64), -GameContext.Session.GetLocalPlayer().ControlledVehicle.Alpha, new Vector2((float)(UiAtlas.TitleBanner.Width / 2), (float)(UiAtlas.TitleBanner.Height / 2)), 8f, SpriteEffects.None, 0f);
        // These 4-pixel strips join end to end into a closed outline. It runs along the top edge,
        // steps inward in 32-pixel stairs down both sides to the bottom corners, and also traces
        // an inner line around the lower console. Each strip starts where the previous one ends,
        // so moving one strip means moving its neighbours too.
        Color borderColor = new Color(133, 124, 1);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(28, 4, 4, 49), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(32, 49, 1220, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1248, 0, 4, 49), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1252, 0, 28, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1276, 4, 4, 77), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1244, 77, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1244, 81, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1212, 173, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1212, 177, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1180, 237, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1180, 241, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1148, 301, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1148, 305, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1116, 397, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1116, 401, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1084, 493, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1084, 497, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1052, 589, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1052, 593, 4, 99), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1056, 688, 224, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1276, 692, 4, 28), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 716, 1276, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 688, 4, 28), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(4, 688, 224, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(224, 589, 4, 99), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(192, 589, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(192, 493, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(160, 493, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(160, 397, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(128, 397, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(128, 301, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(96, 301, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(96, 237, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(64, 237, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(64, 173, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(32, 173, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(32, 77, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 77, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 4, 4, 73), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(296, 541, 4, 175), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(300, 541, 678, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(974, 545, 4, 171), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(60, 77, 1160, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1216, 81, 4, 68), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1184, 145, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1184, 149, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1152, 209, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1152, 213, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1120, 273, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1120, 277, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1088, 369, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1088, 373, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1056, 465, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1056, 469, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(993, 561, 63, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(993, 528, 4, 33), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(283, 528, 710, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(283, 532, 4, 33), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(220, 561, 63, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(220, 465, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(188, 465, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(188, 369, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(156, 369, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(156, 273, 4, 96), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(124, 273, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(124, 209, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(92, 209, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(92, 145, 4, 64), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(60, 145, 32, 4), borderColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(60, 81, 4, 64), borderColor);
        // The fill rectangles occupy the bands between the outer outline and the inner stepped
        // line drawn above. They abut those 4-pixel strips without covering them, so the two
        // colours read as border and body.
        Color fillColor = new Color(155, 143, 0);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(4, 4, 24, 73), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(28, 53, 1248, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1252, 4, 24, 49), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1220, 77, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1188, 149, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1188, 173, 24, 64), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1156, 213, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1156, 237, 24, 64), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1124, 277, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1124, 301, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1092, 373, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1092, 397, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1060, 469, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1060, 493, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1052, 565, 9, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(978, 565, 74, 151), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1052, 692, 224, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(978, 532, 15, 33), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(287, 532, 691, 9), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(287, 541, 9, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(228, 565, 68, 151), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(4, 692, 224, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(196, 565, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(196, 469, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(164, 469, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(164, 373, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(132, 373, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(132, 277, 24, 96), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(100, 277, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(100, 213, 24, 64), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(68, 213, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(68, 149, 24, 64), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(36, 149, 32, 24), fillColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(36, 77, 24, 72), fillColor);
        // Crosshair centred on (640, 360): the 8-pixel-wide green bars span 636–644 and 552–728.
        // The 4-pixel lime bars drawn after them sit 2 pixels inside, leaving a green outline
        // around the lime core.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(636, 336, 8, 48), Color.Green);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(552, 356, 176, 8), Color.Green);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(638, 338, 4, 44), Color.Lime);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(554, 358, 172, 4), Color.Lime);
        // Dark console body from y 545 down to the bottom edge. Its edges are the strips at x 296
        // and x 974 and the top strip at y 541, and a black inner screen is drawn over it on the
        // next line.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(300, 545, 674, 175), new Color(20, 20, 20));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(411, 567, 308, 145), Color.Black);
        // A 3×4 grid of locked slot frames, 20×27 each, with rows 31 pixels apart. Each column
        // moves 24 pixels right and 5 up, so the grid slants: column 2, row 3 lands at (323+48,
        // 581−10+93) = (371, 664).
        for (int column = 0; column < 3; column++) {
            for (int row = 0; row < 4; row++) {
                spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(323 + column * 24, 581 - column * 5 + row * 31, 20, 27), UiAtlas.SlotFrameLocked, Color.White);
            }
        }
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(747, 684, 36, 27), UiAtlas.SlotFrameLocked, Color.White);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(786, 684, 62, 27), UiAtlas.SlotFrameLocked, Color.White);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(738, 556, 122, 122), UiAtlas.LargeFrame, Color.White);
        // This overload with zero rotation, no origin and no effects draws the same as the plain
        // rectangle form used on the line above.
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(890, 646, 62, 62), UiAtlas.LargeFrame, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
        // The bar sprite is centred on x 640, then shifted 75 pixels left, and its bottom edge
        // sits 24 pixels above the bottom of the screen. It is tinted with the health colour.
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float)(640 - SpriteAtlas.HealthBarLarge.Width / 2 - 75), (float)(720 - SpriteAtlas.HealthBarLarge.Height - 24)), new Rectangle?(SpriteAtlas.HealthBarLarge), healthColor);
        // The fill starts at the sprite's left edge and is drawn after the sprite, so it lies on
        // top of it. Its width shrinks with health, and it uses the same tint.
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(640 - SpriteAtlas.HealthBarLarge.Width / 2 - 75, 702, (int)barWidth, 12), healthColor);
    }
    /// <summary>
    /// Alternative HUD with two mirrored background panels, a bordered black screen, two side
    /// frames and the medium health bar. Its health tint and width are worked out exactly as in
    /// DrawMainHud, but scaled to HealthBarMedium.
    /// </summary>
    private void DrawDualPanel(SpriteBatch spriteBatch) {
        Color healthColor;
        float barWidth;
        // If there is no controlled vehicle, the bar is drawn full width in plain LawnGreen.
        if (GameContext.Session.GetLocalPlayer().ControlledVehicle != null) {
            float healthRatio = (float)GameContext.Session.GetLocalPlayer().ControlledVehicle.RemainingLife / (float)GameContext.Session.GetLocalPlayer().ControlledVehicle.InitialLife;
            Vector3 blended = (Color.LawnGreen * healthRatio).ToVector3() + (Color.Red * (1f - healthRatio)).ToVector3();
            healthColor = new Color(blended.X, blended.Y, blended.Z);
            barWidth = healthRatio * SpriteAtlas.HealthBarMedium.Width;
        }
        else {
            healthColor = Color.LawnGreen;
            barWidth = SpriteAtlas.HealthBarMedium.Width;
        }
        // The two 363-pixel halves meet at x 640 (277–640 and 640–1003), and both are flipped
        // vertically. Only the left half is also flipped horizontally, which makes the pair mirror
        // each other across the centre line.
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(277, 389, 363, 331), UiAtlas.BackgroundPanel, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0f);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(640, 389, 363, 331), UiAtlas.BackgroundPanel, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipVertically, 0f);
        // The rectangles are nested from the outside in: a black block, a grey (60,60,60) band
        // inset by about 7 pixels, and a black inner area inset a further 4. This forms a framed
        // screen on the left part of the block.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(461, 555, 358, 165), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(468, 561, 253, 140), new Color(60, 60, 60));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(472, 565, 245, 133), Color.Black);
        // Two 62×62 frames are stacked at x 741. The upper one is flipped horizontally, so the
        // pair differ in orientation.
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(741, 566, 62, 62), UiAtlas.LargeFrame, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(741, 639, 62, 62), UiAtlas.LargeFrame, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
        // The medium bar is centred on x 640 and shifted 45 pixels left, with its bottom edge 45
        // pixels above the bottom of the screen. The fill on the next line starts at y 680 over
        // the same left edge.
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float)(640 - SpriteAtlas.HealthBarMedium.Width / 2 - 45), (float)(720 - SpriteAtlas.HealthBarMedium.Height - 45)), new Rectangle?(SpriteAtlas.HealthBarMedium), healthColor);
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(640 - SpriteAtlas.HealthBarMedium.Width / 2 - 45, 680, (int)barWidth, 12), healthColor);
    }
    /// <summary>
    /// Alternative HUD with two mirrored large backgrounds, a grey-framed screen with corner
    /// markers, two small panel frames, a large frame and the small health bar. Its tint and width
    /// follow the same formula, scaled to HealthBarSmall.
    /// </summary>
    private void DrawSidePanels(SpriteBatch spriteBatch) {
        Color healthColor;
        float barWidth;
        // If there is no controlled vehicle, the bar is drawn full width in LawnGreen.
        if (GameContext.Session.GetLocalPlayer().ControlledVehicle != null) {
            float healthRatio = (float)GameContext.Session.GetLocalPlayer().ControlledVehicle.RemainingLife / (float)GameContext.Session.GetLocalPlayer().ControlledVehicle.InitialLife;
            Vector3 blended = (Color.LawnGreen * healthRatio).ToVector3() + (Color.Red * (1f - healthRatio)).ToVector3();
            healthColor = new Color(blended.X, blended.Y, blended.Z);
            barWidth = healthRatio * SpriteAtlas.HealthBarSmall.Width;
        }
        else {
            healthColor = Color.LawnGreen;
            barWidth = SpriteAtlas.HealthBarSmall.Width;
        }
        // The two 366-pixel halves meet at x 637 (271–637 and 637–1003). The right half is the
        // same sprite flipped horizontally.
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(271, 388, 366, 332), UiAtlas.BackgroundLarge, Color.White);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(637, 388, 366, 332), UiAtlas.BackgroundLarge, Color.White, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        // A 7×7 dim grey square sits at each corner of the framed screen, at x 478 or 788 and y
        // 520 or 690. The black 3×3 squares drawn next are offset 2 pixels into each one, which
        // leaves a grey ring.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(478, 520, 7, 7), Color.DimGray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(478, 690, 7, 7), Color.DimGray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(788, 520, 7, 7), Color.DimGray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(788, 690, 7, 7), Color.DimGray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(480, 522, 3, 3), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(480, 692, 3, 3), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(790, 522, 3, 3), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(790, 692, 3, 3), Color.Black);
        // A 4-pixel grey frame encloses x 484–721 and y 529–688. Its left, bottom, right and top
        // strips join at the corners without overlapping.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(484, 529, 4, 159), new Color(70, 70, 70));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(488, 684, 229, 4), new Color(70, 70, 70));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(717, 529, 4, 159), new Color(70, 70, 70));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(488, 529, 229, 4), new Color(70, 70, 70));
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(748, 523, 15, 15), UiAtlas.PanelFrameAlt, Color.White);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(736, 544, 15, 15), UiAtlas.PanelFrameAlt, Color.White);
        spriteBatch.Draw(SpriteHelper.tertiaryTexture, new Rectangle(750, 544, 122, 122), UiAtlas.LargeFrame, Color.White);
        // The small bar is centred on x 640 and shifted 39 pixels left, with its bottom edge 85
        // pixels above the bottom of the screen. The fill on the next line begins at y 652 over
        // that left edge.
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2((float)(640 - SpriteAtlas.HealthBarSmall.Width / 2 - 39), (float)(720 - SpriteAtlas.HealthBarSmall.Height - 85)), new Rectangle?(SpriteAtlas.HealthBarSmall), healthColor);
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(640 - SpriteAtlas.HealthBarSmall.Width / 2 - 39, 652, (int)barWidth, 12), healthColor);
    }
}
