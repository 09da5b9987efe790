/*
 * Draws the duel scoreboard, with every position measured from AnchorBounds. It draws a background
 * tinted with the local player's name colour, then the local player's kill count beside a skull
 * icon on the top row. On the lower row it draws each of two participant slots that is not null,
 * showing its kill count and a medal icon picked by team. One shared text buffer is cleared and
 * refilled before each number is drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class HudRenderer {
    //
    // Draws the scoreboard.
    //
    private void DrawPanel(SpriteBatch spriteBatch) {
        // Draw the background
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(this.AnchorBounds.Left, this.AnchorBounds.Top - 6), SpriteAtlas.ScoreboardBgTga, GetLocalPlayer().GetNameColor());

        // Draw our frags
        this.textBuffer.Length = 0;
        // The buffer was just emptied, so it now holds only this player's kill count.
        TextFormatter.AppendInt(this.textBuffer, GetLocalPlayer().GetKills());
        spriteBatch.DrawString(this.Font, this.textBuffer, new Vector2(this.AnchorBounds.Left + 50, this.AnchorBounds.Top + 6), Color.LightGreen);

        // Draw the skull
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(this.AnchorBounds.Left + 23, this.AnchorBounds.Top + 1), SpriteAtlas.ScoreboardSkullTga, Color.White);

        // Draw the frags of the first player
        if (GetLocalPlayer().Participants[GetLocalPlayer().IndexOnStage] != null) {
            // The slot at IndexOnStage goes on the left of the lower row. If that slot is null,
            // both its number and its medal are skipped.
            int frags = GetLocalPlayer().Participants[GetLocalPlayer().IndexOnStage].GetKills();

            this.textBuffer.Length = 0;
            TextFormatter.AppendInt(this.textBuffer, frags);
            // The medal's source rectangle is looked up by the participant's Team, cast to an int
            // index.
            spriteBatch.DrawString(this.Font, this.textBuffer, new Vector2(this.AnchorBounds.Left + 50, this.AnchorBounds.Top + 32), Color.LightGreen);

            // Draw the icon of the first player
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(this.AnchorBounds.Left + 15, this.AnchorBounds.Top + 28), SpriteAtlas.MedalsTgaSourceRectangle[(int)GetLocalPlayer().Participants[GetLocalPlayer().IndexOnStage].Team], Color.White);
        }

        // Draw the frags of the second player
        if (GetLocalPlayer().Participants[(GetLocalPlayer().IndexOnStage + 1) % 2] != null) {
            // (IndexOnStage + 1) % 2 picks the other slot: an IndexOnStage of 0 gives 1, and 1
            // gives 0.
            int frags = GetLocalPlayer().Participants[(GetLocalPlayer().IndexOnStage + 1) % 2].GetKills();

            this.textBuffer.Length = 0;
            TextFormatter.AppendInt(this.textBuffer, frags);
            // The offsets are taken from the Right edge, so this pair sits at the right of the
            // panel whatever its width.
            spriteBatch.DrawString(this.Font, this.textBuffer, new Vector2(this.AnchorBounds.Right - 40, this.AnchorBounds.Top + 32), Color.LightGreen);

            // Draw the icon of the second player
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(this.AnchorBounds.Right - 75, this.AnchorBounds.Top + 28), SpriteAtlas.MedalsTgaSourceRectangle[(int)GetLocalPlayer().Participants[(GetLocalPlayer().IndexOnStage + 1) % 2].Team], Color.White);
        }
    }
}
