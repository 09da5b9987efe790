/*
 * A short-lived message feed holding at most three lines, drawn upward from a start position with
 * the newest highest. Adding a message resets the timer and opacity. Update fades the lines after
 * 1666 ms and clears all of them at 5000 ms. In team-enabled modes, lines are split at marker
 * substrings, and each half is drawn in its team color.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft.model;

internal sealed class MessageFeed {
    private struct FeedEntry {
        internal string Text;
        internal Team? PrimaryTeam;
        internal Team? SecondaryTeam;
    }

    private readonly Vector2 startPos;
    private SpriteFont font;
    /// <summary>
    /// Line height measured once in LoadContent, which must run before Draw.
    /// </summary>
    private float messageHeight;
    /// <summary>
    /// Milliseconds since the last AddMessage.
    /// </summary>
    private double messageAmount;
    private bool messageIsShowing;
    private readonly List<FeedEntry> messages = new List<FeedEntry>();
    private float alphaMult = 1f;

    internal MessageFeed(Vector2 startPos) {
        this.startPos = startPos;
    }

    internal void LoadContent() {
        font = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474080264));
        messageHeight = font.MeasureString(ResourceStrings.ResolveString(474062706)).Y;
    }

    internal void Update(GameTime gameTime) {
        if (this.messageIsShowing) {
            this.messageAmount += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (this.messageAmount >= 1666) {
                // The fade is per Update call, not per time: alpha reaches zero after 100 calls,
                // about 1.7 s at 60 updates per second.
                this.alphaMult -= 0.01f;
                if (this.messageAmount >= 5000) {
                    this.messageIsShowing = false;
                    this.messages.Clear();
                }
            }
        }
    }

    internal void Draw(SpriteBatch batch) {
        Vector2 pos = startPos;
        foreach (FeedEntry message in messages) {
            // Each entry sits one line height plus 5 pixels above the previous one, so the oldest
            // is nearest startPos.
            pos.Y -= (int)(messageHeight + 5);
            if (GameState.Session.IsEnabledForMode()) {
                int multStart = message.Text.IndexOf(ResourceStrings.ResolveString(474042636), StringComparison.CurrentCultureIgnoreCase);
                int end = message.Text.IndexOf(ResourceStrings.ResolveString(474042641), StringComparison.CurrentCultureIgnoreCase);

                Color color1 = Color.White;
                Color color2 = Color.White;
                // Red team maps to red and any other team to blue; a missing secondary team reuses
                // the primary color.
                if (message.PrimaryTeam != null) {
                    color1 = message.PrimaryTeam.Value == Team.XYZ_Red ? Color.Red : Color.Blue;
                }
                if (message.SecondaryTeam != null) {
                    color2 = message.SecondaryTeam.Value == Team.XYZ_Red ? Color.Red : Color.Blue;
                }
                else {
                    color2 = color1;
                }

                // The marker must follow some leading text and have more than 7 characters after
                // it. Those 7 characters are replaced by the resolved middle string, and the rest
                // is drawn in the second color.
                if (multStart > 0 && multStart + 7 < message.Text.Length) {
                    string startpart = message.Text.Substring(0, multStart);
                    string mid = ResourceStrings.ResolveString(474042668);
                    int checkinvert = message.Text.IndexOf(ResourceStrings.ResolveString(474042674), StringComparison.CurrentCultureIgnoreCase);
                    // If a second marker is present, the whole line is drawn gray instead.
                    if (checkinvert < 0) {
                        string eventpart = message.Text.Substring(multStart + 7);
                        SpriteHelper.DrawOutlinedString(batch, font, startpart + mid, pos, color1 * alphaMult, Color.Black * alphaMult);
                        SpriteHelper.DrawOutlinedString(batch, font, eventpart, new Vector2(pos.X + font.MeasureString(startpart + ResourceStrings.ResolveString(474071252) + mid).X, pos.Y), color2 * alphaMult, Color.Black * alphaMult);
                    }
                    else {
                        SpriteHelper.DrawOutlinedString(batch, font, message.Text, pos, Color.Gray * alphaMult, Color.Black * alphaMult);
                    }
                }
                else {
                    // Otherwise the line splits at another resolved substring, with the left part
                    // in the first color and the remainder in the second.
                    if (end > 0) {
                        string kill = message.Text.Substring(0, message.Text.IndexOf(ResourceStrings.ResolveString(474042563)));
                        SpriteHelper.DrawOutlinedString(batch, font, kill, pos, color1 * alphaMult, Color.Black * alphaMult);
                        SpriteHelper.DrawOutlinedString(batch, font, message.Text.Substring(message.Text.IndexOf(ResourceStrings.ResolveString(474042563))), new Vector2(pos.X + font.MeasureString(kill).X, pos.Y), color2 * alphaMult, Color.Black * alphaMult);
                    }
                    else {
                        SpriteHelper.DrawOutlinedString(batch, font, message.Text, pos, Color.Gray * alphaMult, Color.Black * alphaMult);
                    }
                }
            }
            else {
                // Modes without team support draw every line plain white.
                SpriteHelper.DrawOutlinedString(batch, font, message.Text, pos, (Color.White * alphaMult), Color.Black * alphaMult);
            }
        }
    }

    internal void AddMessage(string message, Team? team1, Team? team2) {
        // The oldest entry is dropped, so at most three remain.
        if (messages.Count >= 3) {
            messages.RemoveAt(0);
        }
        // In team-enabled modes the primary team's label is prefixed to the text.
        if (GameState.Session.IsEnabledForMode() && team1 != null) {
            message = ResourceStrings.ResolveString(474077232) + CategoryLabels.Labels[(byte)team1.Value] + ResourceStrings.ResolveString(474079204) + message;
        }
        messages.Add(new FeedEntry { Text = message, PrimaryTeam = team1, SecondaryTeam = team2 });
        messageIsShowing = true;
        alphaMult = 1;
        messageAmount = 0;
    }
}
