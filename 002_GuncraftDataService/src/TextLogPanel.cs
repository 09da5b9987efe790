/*
 * Keeps a capped list of wrapped chat log lines and draws a 14-line window of it. AddLogMessage
 * formats a message, optionally censors it, wraps it with the shared font and appends the lines
 * while holding a lock on the list. DrawLog takes the same lock to render. LoadFont must run
 * before either method, since both rely on the static font.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

internal sealed class TextLogPanel {
    /// <summary>
    /// Shared by all panels; it stays null until LoadFont runs.
    /// </summary>
    internal static SpriteFont LogFont;
    internal List<LogEntry> entries = new List<LogEntry>();
    /// <summary>
    /// Index of the first drawn entry, recomputed by DrawLog. scrollOffset moves the window back
    /// from the newest line.
    /// </summary>
    internal int firstVisibleIndex;
    internal int scrollOffset;

    internal static void LoadFont() {
        LogFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474062687));
    }
    internal void AddLogMessage(ChatMessage e, int level, Microsoft.Xna.Framework.Color c, Microsoft.Xna.Framework.Color c2) {
        string str = null;
        string text;
        // With a sender, the text is the suffixed name, a separator and then the message, so the
        // name sits at the start of the first wrapped line.
        if (e.GetSender() != null) {
            str = GameSession.FormatPlayerName(e.GetSender(), false);
            text = GameContext.WithSuffix(str) + ResourceStrings.ResolveString(474071252) + e.GetText();
        } else {
            text = e.GetText();
        }
        if (GameSession.ShowMinimap) {
            // Censoring happens before wrapping so the wrapped lines match the displayed text.
            GameState2.FilterBannedWords(text, GameState2.FilterMode.Censor, out text);
        }
        List<string> list = new List<string>();
        // level is passed as the wrap setting, and each resulting line becomes one entry.
        GameSession.WrapTextInto(LogFont, text, level, list);
        LogEntry item;
        if (e.GetSender() != null) {
            // The first line is split in two: the suffixed name is drawn in c, and the rest of
            // that line is drawn in c2 after skipping str.Length + 2 characters.
            item = new LogEntry {
                PrefixStr = GameContext.WithSuffix(str),
                PostfixStr = list[0].Substring(str.Length + 2),
                PrefixColor = c,
                PostfixColor = c2
            };
        } else {
            item = new LogEntry {
                PrefixStr = null,
                PostfixStr = list[0],
                PrefixColor = c,
                PostfixColor = c2
            };
        }
        // Appending and trimming under the lock keeps DrawLog, which locks the same list, from
        // seeing a half-added message.
        lock (entries) {
            entries.Add(item);
            for (int i = 1; i < list.Count; i++) {
                entries.Add(new LogEntry {
                    PrefixStr = null,
                    PostfixStr = list[i],
                    PrefixColor = c,
                    PostfixColor = c2
                });
            }
            // Only the newest 50 lines are kept: with 48 stored and 4 added, the first 2 are
            // removed.
            if (entries.Count > 50) {
                entries.RemoveRange(0, entries.Count - 50);
            }
        }
    }
    internal void DrawLog(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Rectangle debugTextPosition) {
        if (!GameSession.PlayMusic) {
            return;
        }
        int num = 0;
        int count = entries.Count;
        // With more than 14 entries, the window ends scrollOffset lines before the newest: 30
        // entries and an offset of 2 give indices 14 to 27.
        if (entries.Count > 14) {
            firstVisibleIndex = entries.Count - (14 + scrollOffset);
            count = firstVisibleIndex + 14;
        }
        lock (entries) {
            // The extra entries.Count check stops the loop if the list is shorter than the
            // computed end.
            for (int i = firstVisibleIndex; i < count && i < entries.Count; i++) {
                if (entries[i].PrefixStr != null) {
                    spriteBatch.DrawString(LogFont, entries[i].PrefixStr, new Microsoft.Xna.Framework.Vector2((float)debugTextPosition.X, (float)(debugTextPosition.Y + num * 17)), entries[i].PrefixColor);
                    // The postfix starts where the measured prefix width ends, and rows are spaced
                    // 17 pixels apart.
                    spriteBatch.DrawString(LogFont, entries[i].PostfixStr, new Microsoft.Xna.Framework.Vector2((float)debugTextPosition.X + LogFont.MeasureString(entries[i].PrefixStr).X, (float)(debugTextPosition.Y + num * 17)), entries[i].PostfixColor);
                } else {
                    spriteBatch.DrawString(LogFont, entries[i].PostfixStr, new Microsoft.Xna.Framework.Vector2((float)debugTextPosition.X, (float)(debugTextPosition.Y + num * 17)), entries[i].PostfixColor);
                }
                num++;
            }
        }
    }
}
