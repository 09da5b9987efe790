/*
 * Draws a fixed-layout heads-up overlay for a 1280 by 720 surface out of solid rectangles and two
 * atlas sprites, choosing one of three layouts from the session state. When the local player is
 * alive in a tank, that tank's yaw and health fraction drive a rotated hull icon, a green-to-red
 * tint and a health bar. When the local player is spectating a live tank, the same icon is drawn
 * at full health with that tank's yaw. Otherwise a gray frame with empty boxes and a centre cross
 * is drawn, and the method returns early. All geometry is literal pixel coordinates, so moving one
 * piece usually means moving the neighbouring rectangles that share its edges.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

internal sealed partial class HudRenderer
{
    /// <summary>
    /// Only issues Draw calls on the given batch, so the caller must already have begun it and must
    /// end it afterwards.
    /// </summary>
    private void DrawGaugeFrame(SpriteBatch spriteBatch)
    {
        // gaugeColor, barWidth and rotation must be assigned in every branch that falls through to
        // the shared drawing below. The compiler enforces this, and the fallback branch avoids the
        // requirement by returning.
        Color damageColor;
        Color gaugeColor;
        Color backgroundColor;
        float healthFraction;
        float barWidth;
        float rotation;
        // The tests run in order and short-circuit. Spectators are excluded first, and the local
        // player's own tank counts only when it is neither respawning nor destroyed.
        if (GameContext.Session.GetLocalPlayer().Team!= Team.XYZ_Spectator && !GameContext.Session.GetLocalPlayer().IsRespawning && !GameContext.Session.GetLocalPlayer().IsDestroyed() && GameContext.Session.GetLocalPlayer().Vehicle is TankUnit)
        {
            // The float casts make this a real ratio. For example, 30 remaining of 120 initial
            // gives 0.25.
            healthFraction=((float)GameContext.Session.GetLocalPlayer().Vehicle.RemainingLife)/((float)GameContext.Session.GetLocalPlayer().Vehicle.InitialLife);
            // Multiplying a Color by a float scales all four channels. Red fades out as health
            // rises and is at full strength at zero health.
            damageColor=Color.Red*(1f-healthFraction);
            // ToVector3 drops alpha, so only the RGB parts mix. At 0.25, LawnGreen (124,252,0)
            // scales to about (31,63,0) and the red to about (191,0,0), which sums to about
            // (222,63,0), an orange-red. At 1 the sum is pure LawnGreen, and at 0 it is pure red.
            Vector3 blended = (Color.LawnGreen*healthFraction).ToVector3()+damageColor.ToVector3();
            // The three-float constructor yields a fully opaque colour, whatever alpha the scaled
            // colours carried.
            gaugeColor= new Color(blended.X,blended.Y,blended.Z);
            // The bar shrinks in step with health. For example, a hull sprite 100 pixels wide at
            // 0.25 health gives a 25-pixel bar.
            barWidth=healthFraction*SpriteAtlas.TankHullSource.Width;
            // Passed straight to SpriteBatch.Draw as its rotation, which that method treats as
            // radians.
            rotation=((TankUnit)GameContext.Session.GetLocalPlayer().Vehicle).yaw;
        }
        else if (GameContext.Session.Players.ContainsKey(GameContext.Session.GetLocalPlayer().GetSpectatedId()) && !GameContext.Session.Players[GameContext.Session.GetLocalPlayer().GetSpectatedId()].IsDestroyed() && GameContext.Session.Players[GameContext.Session.GetLocalPlayer().GetSpectatedId()].Vehicle is TankUnit)
        {
            // Spectating branch. ContainsKey is tested first, so the indexer is never reached for
            // a missing id. The spectated tank's life is not read, so the icon gets full-health
            // colour and width.
            gaugeColor=Color.LawnGreen;
            barWidth=(float)SpriteAtlas.TankHullSource.Width;
            rotation=((TankUnit)GameContext.Session.Players[GameContext.Session.GetLocalPlayer().GetSpectatedId()].Vehicle).yaw;
        }
        else
        {
            // Fallback layout. These twenty dark-gray strips join end to end into one closed,
            // stepped outline around the screen centre. For example, the first runs along y 11
            // from x 477 to 803, and the next drops from its right end.
            SpriteHelper.FillRect(spriteBatch, new Rectangle(477, 11, 326, 5), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(798, 16, 5, 37), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(803, 47, 169, 6), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(966, 53, 6, 168), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(972, 215, 90, 6), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(1055, 221, 7, 279), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(967, 500, 95, 6), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(967, 506, 8, 170), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(798, 669, 169, 7), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(798, 676, 6, 33), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(476, 704, 322, 5), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(476, 669, 6, 35), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(305, 669, 171, 7), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(305, 500, 8, 169), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(218, 500, 87, 6), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(218, 215, 7, 285), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(225, 215, 89, 6), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(308, 47, 6, 168), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(314, 47, 168, 6), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(477, 16, 5, 31), Color.DarkGray);
            // Four boxes sit above, left of, below and right of the centre (640, 360). Each has a
            // light-gray rim, a black body inset 1 pixel and a gray core inset 3 more.
            SpriteHelper.FillRect(spriteBatch, new Rectangle(631, 20, 18, 130), Color.LightGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(632, 21, 16, 128), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(635, 24, 10, 122), Color.Gray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(248, 351, 130, 18), Color.LightGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(249, 352, 128, 16), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(252, 355, 122, 10), Color.Gray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(631, 570, 18, 130), Color.LightGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(632, 571, 16, 128), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(635, 574, 10, 122), Color.Gray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(902, 351, 130, 18), Color.LightGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(903, 352, 128, 16), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(906, 355, 122, 10), Color.Gray);
            // The centre cross is built in three layers, dark gray, green and lime, each 1 pixel
            // smaller per side than the last.
            SpriteHelper.FillRect(spriteBatch, new Rectangle(634, 271, 12, 85), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(551, 354, 85, 12), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(634, 364, 12, 85), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(644, 354, 85, 12), Color.DarkGray);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(635, 272, 10, 83), Color.Green);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(552, 355, 83, 10), Color.Green);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(635, 365, 10, 83), Color.Green);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(645, 355, 83, 10), Color.Green);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(637, 274, 6, 79), Color.Lime);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(554, 357, 79, 6), Color.Lime);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(637, 367, 6, 79), Color.Lime);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(647, 357, 79, 6), Color.Lime);
            // Black fills cover everything outside the stepped outline, out to the screen edges.
            // Each one abuts an outline strip without overlapping it.
            SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 218, 720), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(218, 0, 90, 215), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(308, 0, 169, 47), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(477, 0, 326, 11), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(803, 0, 169, 47), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(972, 0, 90, 215), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(1062, 0, 218, 720), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(975, 506, 87, 214), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(804, 676, 171, 44), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(476, 709, 328, 11), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(305, 676, 171, 44), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(218, 506, 87, 214), Color.Black);
            // Returning here skips the shared drawing, which would otherwise read unassigned gauge
            // values.
            return;
        }
        // Eleven strips trace the outer outline as a closed loop. At the bottom it has a notch
        // between x 413 and 867, where the instrument panel sits.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(61, 16, 1159, 3), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1217, 19, 3, 37), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1220, 53, 42, 3), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1259, 56, 3, 521), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(864, 574, 395, 3), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(864, 533, 3, 41), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(413, 533, 3, 44), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(18, 574, 395, 3), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(18, 53, 3, 521), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(21, 53, 43, 3), Color.DarkGreen);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(61, 19, 3, 37), Color.DarkGreen);
        // A gray band, about 42 pixels thick, runs along the inside of that outline and follows
        // the same path.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(105, 19, 1069, 42), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1175, 19, 42, 79), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1217, 56, 42, 518), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(867, 532, 350, 42), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(864, 491, 47, 41), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(369, 491, 47, 42), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(21, 532, 392, 42), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(21, 56, 42, 476), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(63, 56, 43, 42), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(64, 19, 41, 37), Color.Gray);
        // Six black 13-pixel squares sit in the band's corners.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(83, 35, 13, 13), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(37, 77, 13, 13), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(37, 544, 13, 13), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1228, 544, 13, 13), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1228, 77, 13, 13), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1182, 35, 13, 13), Color.Black);
        // A (0,100,0) line traces the band's inner edge. Along the bottom it spans x 366 to 911,
        // which forms the top of the panel notch.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(106, 61, 1069, 3), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1172, 64, 3, 37), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1175, 98, 42, 3), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1214, 101, 3, 431), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(911, 529, 303, 3), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(911, 488, 3, 41), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(366, 488, 545, 4), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(366, 491, 3, 41), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(63, 529, 303, 3), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(63, 98, 3, 431), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(66, 98, 43, 3), new Color(0, 100, 0));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(106, 64, 3, 34), new Color(0, 100, 0));
        // This tint fills the margin outside the outer outline out to the screen edges, including
        // the whole 143-pixel strip below y 577.
        backgroundColor=new Color(0, 70, 0);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 0, 61, 53), backgroundColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(61, 0, 1159, 16), backgroundColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1220, 0, 60, 53), backgroundColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(1262, 53, 18, 524), backgroundColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 577, 1280, 143), backgroundColor);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(0, 53, 18, 524), backgroundColor);
        // A smaller centre cross uses the same three-layer scheme. Its arms span x 551 to 729 and
        // y 303 to 417 around (640, 360).
        SpriteHelper.FillRect(spriteBatch, new Rectangle(635, 303, 10, 114), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(551, 355, 178, 10), Color.Gray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(636, 304, 8, 112), Color.Green);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(552, 356, 176, 8), Color.Green);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(638, 306, 4, 108), Color.Lime);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(554, 358, 172, 4), Color.Lime);
        // The bottom panel runs from x 416 to 864 down to the screen edge. It has a darker inset,
        // a horizontal ridge and four small 13-pixel squares.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(416, 491, 448, 229), new Color(80, 80, 80));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(420, 499, 440, 217), new Color(60, 60, 60));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(420, 544, 440, 19), new Color(80, 80, 80));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(420, 548, 440, 11), Color.DimGray);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(427, 524, 13, 13), new Color(80, 80, 80));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(490, 569, 13, 13), new Color(80, 80, 80));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(839, 524, 13, 13), new Color(80, 80, 80));
        SpriteHelper.FillRect(spriteBatch, new Rectangle(839, 569, 13, 13), new Color(80, 80, 80));
        // A black display well spans x 488 to 792. The tank icons and the bar drawn next are
        // placed inside it, centred on x 640.
        SpriteHelper.FillRect(spriteBatch, new Rectangle(488, 507, 304, 213), Color.Black);
        SpriteHelper.FillRect(spriteBatch, new Rectangle(490, 509, 300, 209), new Color(40, 40, 40));
        // The destination X and Y give where the origin lands, and the origin is the sprite's
        // centre. So the hull is centred at x 640, its centre Height/2+35 pixels above the bottom
        // edge, and it turns about that centre by rotation. Because the destination size equals
        // the source size, no scaling occurs.
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Rectangle(640, 720-SpriteAtlas.TankHullSource.Height/2-35, SpriteAtlas.TankHullSource.Width, SpriteAtlas.TankHullSource.Height), new Rectangle?(SpriteAtlas.TankHullSource), gaugeColor, rotation, new Vector2((float)(SpriteAtlas.TankHullSource.Width/2), (float)(SpriteAtlas.TankHullSource.Height/2)), SpriteEffects.None, 0f);
        // The turret is drawn with rotation 0, so it stays upright while the hull turns. Both
        // offsets are computed from the hull height, so the turret's centre sits 20 pixels above
        // the hull's.
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Rectangle(640, 720-SpriteAtlas.TankHullSource.Height/2-55, SpriteAtlas.TankTurretSource.Width, SpriteAtlas.TankTurretSource.Height), new Rectangle?(SpriteAtlas.TankTurretSource), gaugeColor, 0f, new Vector2((float)(SpriteAtlas.TankTurretSource.Width/2), (float)(SpriteAtlas.TankTurretSource.Height/2)), SpriteEffects.None, 0f);
        // The 12-pixel-tall bar starts at the hull icon's left edge (640 minus half its width) and
        // grows rightward, truncating to whole pixels. For example, a 100-pixel hull at 0.25
        // health gives a bar from x 590 that is 25 pixels wide.
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(640-SpriteAtlas.TankHullSource.Width/2, 696, (int)barWidth, 12), gaugeColor);
    }
}
