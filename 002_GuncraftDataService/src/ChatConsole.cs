/*
 * Keeps a bounded history of chat lines, draws it in a clipped viewport above a one-line input
 * box, and turns submitted input into either a network chat message or a slash command. Update
 * runs each frame: it reads keyboard and gamepad state, applies a rate limit when Enter is pressed
 * and calls SendMessage, then adjusts the scroll offsets that Draw uses. Typed characters arrive
 * through OnKeyCaptured, which is registered with KeyInput only while SetOpen holds the console
 * open. SendMessage passes input to TryHandleCommand first. Admin commands go to the server as
 * their own message, and other slash commands run locally through ExecuteCommand, whose
 * CommunityFeaturesClient calls return text lines that AddMessage shows. AddMessage, SetSize, Draw
 * and the timestamp reset in Update take m_lock around m_lines, and LoadContent must have set the
 * font before Update measures input or Draw runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Floe.Net;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Handles the collection of, display of, and input to the chat window.
/// </summary>
internal sealed class ChatConsole
{
    /// <summary>
    /// When true, only PageUp/PageDown and the D-pad scroll the history; when false, the Up and
    /// Down arrow keys scroll it as well.
    /// </summary>
    internal bool UsePageKeys;
    /// <summary>
    /// Top-left corner of the history viewport in screen pixels; Draw truncates both coordinates to
    /// int before building the viewport.
    /// </summary>
    internal Vector2 Position;
    /// <summary>
    /// Top-left corner of the one-line input viewport, kept separate from Position so the input box
    /// can be placed apart from the history.
    /// </summary>
    internal Vector2 InputPosition;
    /// <summary>
    /// Width of the input viewport in pixels; Draw caps it to the screen width left to the right of
    /// InputPosition.X.
    /// </summary>
    internal float InputWidth;
    /// <summary>
    /// Read by Update right after SendMessage; only when true does an Enter press close the
    /// console, restamp the history and start fading.
    /// </summary>
    internal bool CanSend;
    /// <summary>
    /// While set, Draw shows only lines stamped within the last 5 seconds and fades each one out
    /// over its final 2 seconds.
    /// </summary>
    internal bool IsFading;
    /// <summary>
    /// Puts the team channel name in front of the text, both on screen and in the outgoing string,
    /// and is written as the last field of the chat message so receivers can tell team chat apart.
    /// </summary>
    internal bool IsTeamChat;
    /// <summary>
    /// Cleared at the start of every Update and set on the frame where Enter is pressed with
    /// non-empty input, so callers see it for exactly one frame.
    /// </summary>
    internal bool WasSubmitted;

    // Private data members.
    private readonly List<ChatLine> m_lines = new List<ChatLine>();
    /// <summary>
    /// Guards m_lines, which AddMessage may fill from outside the frame loop while Draw enumerates
    /// it.
    /// </summary>
    private readonly object m_lock = new object();
    /// <summary>
    /// Size of the history area: X is the wrap width passed to ChatLine.Layout, and Y decides where
    /// the newest line is drawn.
    /// </summary>
    private Vector2 m_dimensions;
    /// <summary>
    /// Open state, changed only through SetOpen so the character handler is added and removed in
    /// matching pairs.
    /// </summary>
    private bool m_chatActive;
    /// <summary>
    /// Pending input text, kept at 255 characters or fewer by OnKeyCaptured and cleared after a
    /// send, a handled command or a rate-limit rejection.
    /// </summary>
    private string m_willBeSent = string.Empty;
    private SpriteFont m_spriteFont;
    /// <summary>
    /// Keyboard state from the previous Update; comparing against it turns a held key into a single
    /// press on the frame it goes down.
    /// </summary>
    private KeyboardState m_lastKeyboardState;
    /// <summary>
    /// Horizontal pixel shift that moves the input text left so its end stays visible; zero when
    /// the text fits.
    /// </summary>
    private float m_sendLineScroll;
    /// <summary>
    /// Number of the newest history entries skipped when drawing; 0 puts the newest entry at the
    /// bottom, and Update clamps it to 0 through Count - 1.
    /// </summary>
    private int m_chatLineScrollIndex;

    /// <summary>
    /// Game-time seconds of recent Enter presses that had text, pruned to a 5-second window to
    /// rate-limit sending.
    /// </summary>
    private readonly List<double> m_lastSentTimes = new List<double>();

    /// <summary>
    /// The chat manages a set of 'strings' that have been added to it, along with position and other data.
    /// </summary>
    internal ChatConsole()
    {
        //Register thyself.
        GameContext.SoundPlayer = this;
    }

    internal Vector2 GetSize()
    {
        return m_dimensions;
    }

    /// <summary>
    /// Re-wraps text only when the size actually changes; every stored line is laid out again at
    /// the new width under the lock, so the wrapped Lines always match m_dimensions.X.
    /// </summary>
    internal void SetSize(Vector2 r_val)
    {
        if (m_dimensions != r_val)
        {
            m_dimensions = r_val;
            lock (m_lock)
            {
                //Update the wrapped text lines.
                foreach (ChatLine m_line in m_lines)
                {
                    // Layout rebuilds this entry's wrapped Lines from its unwrapped Text at the
                    // given width.
                    m_line.Layout(m_spriteFont, GetSize().X);
                }
            }
        }
    }

    internal bool IsOpen()
    {
        return m_chatActive;
    }

    /// <summary>
    /// The inequality check stops OnKeyCaptured from being registered twice or removed when it was
    /// never added.
    /// </summary>
    internal void SetOpen(bool r_val)
    {
        if (m_chatActive != r_val)
        {
            m_chatActive = r_val;
            if (m_chatActive)
            {
                //Listen for Text input events.
                KeyInput.AddCharHandler(OnKeyCaptured);
            }
            else
            {
                KeyInput.RemoveCharHandler(OnKeyCaptured);
            }
        }
    }

    internal string GetInputText()
    {
        return m_willBeSent;
    }

    /// <summary>
    /// Per-frame input step: handles Enter and the rate limit, the input's horizontal scroll, and
    /// history scrolling by keys, D-pad and mouse wheel. Only the reset of WasSubmitted and the
    /// saving of keyboard state happen while the console is closed.
    /// </summary>
    internal void Update(GameTime r_gameTime)
    {
        // Reset first so WasSubmitted stays true only for the frame in which a submit happens.
        WasSubmitted = false;
        KeyboardState newKeyboardState = Keyboard.GetState();
        // When the active input mode is not keyboard/mouse, its value is cast to a PlayerIndex to
        // pick that pad; otherwise player one's pad is polled.
        GamePadState gamePadState = InputBindings.ActivePlayer != InputMode.KeyboardMouse
                                        ? GamePad.GetState((PlayerIndex)InputBindings.ActivePlayer)
                                        : GamePad.GetState(PlayerIndex.One);

        if (IsOpen())
        {
            // if ENTER was released and pressed, and there is anything to send, send it!
            if (newKeyboardState.IsKeyDown(Keys.Enter) && m_lastKeyboardState.IsKeyUp(Keys.Enter))
            {
                // Only non-empty input counts toward the rate limit; an empty Enter skips to the
                // send check below, where SendMessage does nothing but the console can still
                // close.
                if (!string.IsNullOrEmpty(m_willBeSent))
                {
                    //Check our chat message time.
                    m_lastSentTimes.Add(r_gameTime.TotalGameTime.TotalSeconds);
                    // Times are appended in order, so stale entries are always at the front.
                    // Example: presses at 10, 11, 12, 13 and 14 s leave five entries at 14 s
                    // (nothing is below 9), and that press is rejected; at 15.5 s the 10 s entry
                    // drops out but five entries remain, so it is rejected again, because rejected
                    // presses are recorded too.
                    while (m_lastSentTimes.Count > 0 &&
                           m_lastSentTimes[0] < r_gameTime.TotalGameTime.TotalSeconds - 5.0)
                    {
                        m_lastSentTimes.RemoveAt(0);
                    }
                    // Jumps back to the newest lines whenever something is submitted.
                    m_chatLineScrollIndex = 0;

                    // More than four entries means at least the fifth press within 5 seconds; a
                    // warning line is added locally, the input is thrown away, and the send below
                    // is skipped because the count is still above four.
                    if (m_lastSentTimes.Count > 4)
                    {
                        AddMessage(ResourceStrings.ResolveString(474072606) + ResourceStrings2.TooManyChatMessages() +
                                   ResourceStrings.ResolveString(474072615),
                                   GameContext.Session.GetLocalTeamId(), r_gameTime);
                        m_willBeSent = string.Empty;
                    }
                    WasSubmitted = true;
                }
                // Also reached with empty input or after a command; SendMessage returns early in
                // those cases, but a true CanSend still closes the console.
                if (m_lastSentTimes.Count <= 4)
                {
                    SendMessage();
                    if (CanSend)
                    {
                        // Closing removes the character handler, so keys typed after the submit no
                        // longer reach m_willBeSent.
                        SetOpen(false);

                        //Update chat timestamps.
                        bool lockTaken = false;
                        // Monitor.Enter with a ref flag lets the finally block release the lock
                        // only if it was actually taken.
                        try
                        {
                            Monitor.Enter(m_lock, ref lockTaken);
                            foreach (ChatLine line in m_lines)
                            {
                                // Restamping every entry to now makes the whole history visible
                                // again for the 5-second fade after closing, including command
                                // output added with a zero timestamp.
                                line.Timestamp = r_gameTime.TotalGameTime.TotalSeconds;
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(m_lock);
                            }
                        }
                        // From here Draw hides lines older than 5 seconds until IsFading is
                        // cleared again.
                        IsFading = true;

                        // Clears the chat-open flag on the local player once the console closes
                        // after sending.
                        GameContext.Session.GetLocalPlayer().IsChatOpen = false;
                    }
                }
            }
            // Example: input 320 px wide in a 300 px area: 320 > 290, so the scroll is 320 - 300 +
            // 10 = 30, which shifts the text left until its end sits 10 px from the right edge.
            if (m_spriteFont.MeasureString(m_willBeSent).X > GetSize().X - 10)
            {
                m_sendLineScroll = m_spriteFont.MeasureString(m_willBeSent).X - GetSize().X + 10;
            }
            else
            {
                m_sendLineScroll = 0;
            }

            //Check if we are scrolling up or down.
            if (UsePageKeys)
            {
                //Up
                if ((newKeyboardState.IsKeyDown(Keys.PageUp) && m_lastKeyboardState.IsKeyUp(Keys.PageUp)) ||
                    gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    // A higher index skips more of the newest entries and so shows older ones. The
                    // D-pad is tested as held, not as a fresh press, so it scrolls one entry every
                    // frame while held.
                    m_chatLineScrollIndex++;
                }
                //Down
                if ((newKeyboardState.IsKeyDown(Keys.PageDown) && m_lastKeyboardState.IsKeyUp(Keys.PageDown)) ||
                    gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    m_chatLineScrollIndex--;
                }
            }
            else
            {
                //Up
                if ((newKeyboardState.IsKeyDown(Keys.Up) && m_lastKeyboardState.IsKeyUp(Keys.Up)) ||
                    (newKeyboardState.IsKeyDown(Keys.PageUp) && m_lastKeyboardState.IsKeyUp(Keys.PageUp)) ||
                    gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    // Same as the page-key branch, but the arrow keys scroll too.
                    m_chatLineScrollIndex++;
                }
                //Down
                if ((newKeyboardState.IsKeyDown(Keys.PageDown) && m_lastKeyboardState.IsKeyUp(Keys.PageDown)) ||
                    (newKeyboardState.IsKeyDown(Keys.Down) && m_lastKeyboardState.IsKeyUp(Keys.Down)) ||
                    gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    m_chatLineScrollIndex--;
                }
            }

            // The wheel delta is subtracted, so a negative delta raises the index and scrolls
            // toward older lines.
            m_chatLineScrollIndex -= InputBindings.GetWheelDelta();
            // Clamps into 0 through Count - 1; with no lines, Min gives -1 and Max raises it to 0.
            m_chatLineScrollIndex = Math.Max(0,
                                             Math.Min((m_lines.Count - 1), m_chatLineScrollIndex));
        }
        // Saved whether or not the console is open, so a key held while it was closed does not
        // count as a new press on the frame it opens.
        m_lastKeyboardState = newKeyboardState;
    }

    /// <summary>
    /// Draws the history bottom-up in its own viewport, then, if the console is open, the input
    /// line in a second viewport, and restores the caller's viewport at the end. Nothing is drawn
    /// when GameSession.PlayMusic is false.
    /// </summary>
    internal void Draw(SpriteBatch r_spritebatch, GameTime r_gameTime)
    {
        if (!GameSession.PlayMusic)
        {
            return;
        }

        //Draw the history first, then draw the send string.
        Viewport Port = GameContext.GetDevice().Viewport;
        // The width is capped to what remains of the screen: with Port.Width 1280, Position.X 1100
        // and a size of 300, the viewport is 180 px wide.
        try
        {
            GameContext.GetDevice().Viewport = new Viewport((int)Position.X, (int)Position.Y,
                                                            Math.Min(Port.Width - (int)Position.X,
                                                                     (int)GetSize().X),
                                                            (int)GetSize().Y);
        }
        catch (ArgumentException)
        {
            // If assigning the viewport throws ArgumentException, the old viewport, the rejected
            // one and the size of every bound 2D render target are logged before the exception is
            // rethrown.
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474072616) + Port);
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474071493) +
                                      new Viewport((int)Position.X, (int)Position.Y,
                                                   Math.Min(Port.Width - (int)Position.X, (int)GetSize().X),
                                                   (int)GetSize().Y));
            RenderTargetBinding[] renderTargets = GameContext.GetDevice().GetRenderTargets();
            for (int i = 0; i < renderTargets.Length; ++i)
            {
                RenderTarget2D rt2D = renderTargets[i].RenderTarget as RenderTarget2D;
                if (rt2D != null)
                {
                    GameState2.Log.BufferInfo(string.Concat(new object[]
                                                                {
                                                                    ResourceStrings.ResolveString(474071506), i,
                                                                    ResourceStrings.ResolveString(474071535), rt2D.Width,
                                                                    ResourceStrings.ResolveString(474071536), rt2D.Height
                                                                }));
                }
            }
            // Rethrows the original exception so callers still see the failure after the
            // diagnostics are logged.
            throw;
        }

        // Drawing happens in viewport-local coordinates, so x = 0 is the left edge at Position.X.
        r_spritebatch.Begin();

        // Baseline of the newest line: one line height plus a 10 px margin above the bottom. With
        // a height of 200 and LineSpacing 20, drawing starts at y = 170 and moves upward.
        float start_y = GetSize().Y - m_spriteFont.LineSpacing - 10;
        Color lineColor;

        // Lock the collection access so it cannot cause a thread conflict.
        bool lockTaken = false;
        try
        {
            Monitor.Enter(m_lock, ref lockTaken);

            //Draw strings from '(m_lines.Count - 1 - m_chatLineScrollIndex) to 0. [ i.e. go backwards ]
            for (int i = m_lines.Count - 1 - m_chatLineScrollIndex; i >= 0; --i)
            {
                // With scroll index 0 the loop starts at the newest entry; each increment of the
                // index starts one entry older.
                ChatLine line = m_lines[i];
                // When not fading every entry is drawn; when fading, entries stamped 5 or more
                // seconds ago are skipped but the loop goes on to older ones.
                if (!IsFading || line.Timestamp + 5.0 > r_gameTime.TotalGameTime.TotalSeconds)
                {
                    float transparency = 1.0f;

                    if (IsFading)
                    {
                        // Opaque for the first 3 seconds, then linear over 2 seconds. Example: 4 s
                        // old gives 1 - (4 - 3) / 2 = 0.5, and at 5 s it reaches 0.
                        if (line.Timestamp + 3.0 < r_gameTime.TotalGameTime.TotalSeconds)
                        {
                            transparency = 1 -
                                           (float)
                                           ((r_gameTime.TotalGameTime.TotalSeconds - line.Timestamp - 3.0) /
                                            2.0);
                        }
                    }

                    // Wrapped sub-lines are drawn last to first because y moves upward, so the
                    // first sub-line ends up on top.
                    for (int j = line.Lines.Count - 1; j >= 0; --j)
                    {
                        string text = line.Lines[j];

                        // SenderId 255, or a sender no longer in the session's Players, is drawn
                        // in orange; this file uses 255 for every locally generated message.
                        if (line.SenderId == 255 ||
                            !GameContext.Session.Players.ContainsKey(line.SenderId))
                        {
                            SpriteHelper.DrawOutlinedString(r_spritebatch, m_spriteFont, text,
                                                            new Vector2(0, start_y), Color.Orange * transparency,
                                                            Color.Black * transparency);
                        }
                        else
                        {
                            // Known senders are drawn in their player's name color, scaled by the
                            // same fade.
                            lineColor = GameContext.Session.Players[line.SenderId].GetNameColor();
                            SpriteHelper.DrawOutlinedString(r_spritebatch, m_spriteFont, text,
                                                            new Vector2(0, start_y),
                                                            lineColor * transparency, Color.Black * transparency);
                        }
                        // Each wrapped sub-line moves the cursor up by one line height.
                        start_y -= m_spriteFont.LineSpacing;
                    }
                    // Stops once the cursor is more than a full line above the top; the check runs
                    // only after a whole entry, so a tall entry may be partly clipped by the
                    // viewport.
                    if (start_y < -m_spriteFont.LineSpacing)
                    {
                        break;
                    }
                }
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(m_lock);
            }
        }

        //Draw send string
        if (IsOpen())
        {
            // The white rule under the history is drawn inside the history viewport, 4 px above
            // its bottom, and only when the session marks chat as visible.
            if (GameContext.Session.IsChatVisible)
            {
                //Draw the line on the bottom
                SpriteHelper.DrawShadowedRect(r_spritebatch,
                                              new Rectangle(0, (int)(GetSize().Y - 4), (int)GetSize().X, 2),
                                              Color.White, Color.Black);
            }

            // The batch is ended before the viewport changes so the history is flushed while the
            // history viewport is still set.
            r_spritebatch.End();

            // The input viewport is exactly one line tall and, like the history one, is capped to
            // the remaining screen width.
            GameContext.GetDevice().Viewport = new Viewport((int)InputPosition.X, (int)InputPosition.Y,
                                                            Math.Min(Port.Width - (int)InputPosition.X,
                                                                     (int)InputWidth), m_spriteFont.LineSpacing);
            r_spritebatch.Begin();
            string drawString;
            if (IsTeamChat)
            {
                // Uses the same format string and team channel name as SendMessage, so the input
                // box shows the prefix that will be sent.
                drawString = string.Format(ResourceStrings.ResolveString(474071544),
                                           ResourceStrings2.TeamChannelName(), m_willBeSent);
            }
            else
            {
                drawString = m_willBeSent;
            }

            // Drawn at -m_sendLineScroll so the end of long input stays inside the narrow
            // viewport.
            SpriteHelper.DrawOutlinedString(r_spritebatch, m_spriteFont, drawString, new Vector2(-m_sendLineScroll, 0),
                                            Color.White,
                                            Color.Black);
            // Draw the blinking cursor.
            float transparency = (float)((int)r_gameTime.TotalGameTime.TotalSeconds % 2);
            // The cursor sits 2 px after the measured width of drawString (including any team
            // prefix), shifted by the same scroll, and spans from y = 4 to LineSpacing - 4.
            SpriteHelper.DrawShadowedRect(r_spritebatch,
                                          new Rectangle(
                                              (int)
                                              (m_spriteFont.MeasureString(drawString).X + 2 -
                                               m_sendLineScroll),
                                              4, 1, m_spriteFont.LineSpacing - 8), Color.White * transparency,
                                          Color.Black * transparency);
        }

        // This End closes whichever batch is open: the history batch when the console is closed,
        // or the input batch when it is open.
        r_spritebatch.End();
        // Restores the viewport captured at the start so later drawing is not clipped to the chat
        // area.
        GameContext.GetDevice().Viewport = Port;
    }

    internal void LoadContent()
    {
        // AddMessage drops lines until this has set the font, and Update and Draw measure with it.
        m_spriteFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474071432));
    }

    /// <summary>
    /// Does nothing for empty input. Slash input is handed to TryHandleCommand; anything else is
    /// prefixed with the profile name and sent as a chat message. The input is cleared in both
    /// cases.
    /// </summary>
    internal void SendMessage()
    {
        if (string.IsNullOrEmpty(m_willBeSent))
        {
            // Do nothing.
            return;
        }

        // Check if this is a command that we need to execute here in the chat section.
        NetOutgoingMessage om = GameContext.Session.CreateOutgoingMessage();
        // The outgoing message is created first so TryHandleCommand can fill and send it for admin
        // commands; if the command is handled locally, it is left unused.
        if (TryHandleCommand(m_willBeSent, om))
        {
            // This is a command and it was taken care of. Do not send out the message.
            m_willBeSent = string.Empty;
            return;
        }
        // Builds "name + separator + text"; the team prefix is then put around the whole string,
        // name included.
        string sendString = GameSession.Profile.Name + ResourceStrings.ResolveString(474071535) + m_willBeSent;
        if (IsTeamChat)
        {
            sendString = string.Format(ResourceStrings.ResolveString(474071544), ResourceStrings2.TeamChannelName(),
                                       sendString);
        }

        // That the client wants to send something out from chat
        om.Write((byte)2);
        om.Write(GameContext.Session.GetLocalTeamId());
        om.Write(sendString);
        om.Write(IsTeamChat); // Also send out if it's a team message
        // Sent reliable-ordered on channel 13, the same channel as admin commands, so Lidgren
        // keeps chat and commands in order relative to each other.
        GameContext.Session.SendMessage(om, NetDeliveryMethod.ReliableOrdered, 13);

        // we have sent, set its value again to nothing.
        m_willBeSent = string.Empty;
    }

    /// <summary>
    /// Returns false only when the input does not start with '/'; every slash input returns true so
    /// it is never broadcast as chat. The input must be non-empty, which SendMessage ensures. Admin
    /// commands are written to chatNetMessage and sent, the private-message command is handled
    /// here, and the rest go to ExecuteCommand.
    /// </summary>
    internal bool TryHandleCommand(string stringToCheck, NetOutgoingMessage chatNetMessage)
    {
        if (stringToCheck[0] != '/') // Lets assume that all commands will start with  a /
        {
            return false;
        }

        string command;
        string commandString;
        // Splits the pending input at its first space. Example: "/abc def ghi" gives command "ABC"
        // and argument "def ghi", while "/abc" gives "ABC" and an empty argument; upper-casing
        // makes the match case-insensitive.
        int firstSpace = m_willBeSent.IndexOf(' ');
        if (firstSpace == -1)
        {
            // Then this is only the command, and no string after it.
            command = m_willBeSent.Substring(1).ToUpperInvariant();
            commandString = string.Empty;
        }
        else
        {
            // This has a command and a string after it.
            command = m_willBeSent.Substring(1, firstSpace - 1).ToUpperInvariant();
            commandString = m_willBeSent.Substring(firstSpace + 1);
        }

        // Stays null unless an admin command matches, which decides between sending to the server
        // and local handling.
        WeldaVo.Guncraft.AdminCommands? commandToSend = null;
        // With a blank argument only the three no-argument admin commands can match; the
        // argument-taking ones are checked in the else branch.
        if (TextUtility.IsBlank(commandString))
        {
            // Similar commands, where its okay to have no string afterwards
            if (command == ResourceStrings.ResolveString(474071468))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_ListAdmins;
            }
            else if (command == ResourceStrings.ResolveString(474071473))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_ListBans;
            }
            else if (command == ResourceStrings.ResolveString(474071364))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_Status;
            }

            // Regardless if the command will be sent out by a client, we need to clear the local commandString
            commandString = string.Empty;
        }
        else
        {
            if (command == ResourceStrings.ResolveString(474071369))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_Ban;
            }
            else if (command == ResourceStrings.ResolveString(474071388))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_Promote;
            }
            else if (command == ResourceStrings.ResolveString(474071398))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_VoteKick;
            }
            else if (command == ResourceStrings.ResolveString(474071412))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_Demote;
            }
            else if (command == ResourceStrings.ResolveString(474071419))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_Unban;
            }
            else if (command == ResourceStrings.ResolveString(474071304))
            {
                commandToSend = WeldaVo.Guncraft.AdminCommands.XYZ_Kick;
            }
            else if (command == ResourceStrings.ResolveString(474071324))
            {
                // The private-message command needs a chat session: the argument is split into a
                // target and the text, the message is sent, and a confirmation is shown locally.
                // With fewer than two parts nothing is sent or shown, and true is returned in
                // every case.
                if (GameSession.ChatSession != null)
                {
                    string[] targetChannel = ChatLayout.Split(commandString, 2);
                    if (targetChannel.Length > 1)
                    {
                        GameSession.SendPrivateMessage(new IrcTarget(targetChannel[0]), targetChannel[1]);
                        AddMessage(string.Format(ResourceStrings.ResolveString(474071334), targetChannel[0],
                                                 targetChannel[1]), 255, new GameTime());
                    }
                }
                else
                {
                    // Without a chat session the player only gets a notice.
                    AddMessage(ResourceStrings2.CommandOnlyOnServer(), 255, new GameTime());
                }
                return true;
            }
        }
        // Admin command layout: type byte, local team id, command value as a byte, argument
        // string, sent reliable-ordered on channel 13. Nothing is shown locally; any reply must
        // come back from the server.
        if (commandToSend != null)
        {
            // This is a valid command that was sent by someone.
            chatNetMessage.Write((byte)51);
            chatNetMessage.Write(GameContext.Session.GetLocalTeamId());
            chatNetMessage.Write((byte)commandToSend.Value);
            chatNetMessage.Write(commandString);
            GameContext.Session.SendMessage(chatNetMessage, NetDeliveryMethod.ReliableOrdered, 13);
            return true;
        }

        // Commands that are not admin commands run locally; a null result means no local command
        // matched.
        List<string> Result = ExecuteCommand(command, commandString);
        if (Result != null)
        {
            foreach (string text in Result)
            {
                // new GameTime() stamps these lines at zero seconds, so while fading they stay
                // hidden unless Update restamps the history on close.
                AddMessage(text, 255, new GameTime());
            }
            return true; // We have displayed commands from the client side
        }

        // Let the player know that the command was not recognized.
        AddMessage(ResourceStrings2.CommandIgnored(), 255, new GameTime());
        return true;
    }

    /// <summary>
    /// Static entry point for command text from outside the console: splits at the first space
    /// exactly like TryHandleCommand and returns null for text that does not start with '/'. The
    /// text must be non-empty.
    /// </summary>
    internal static List<string> ExecuteCommandText(string text)
    {
        if (text[0] != '/')
        {
            return null;
        }
        string command;
        string commandString;
        int firstSpace = text.IndexOf(' ');
        if (firstSpace == -1)
        {
            command = text.Substring(1).ToUpperInvariant();
            commandString = string.Empty;
        }
        else
        {
            command = text.Substring(1, firstSpace - 1).ToUpperInvariant();
            commandString = text.Substring(firstSpace + 1);
        }
        return ExecuteCommand(command, commandString);
    }

    /// <summary>
    /// Compares the upper-cased command against resolved command names in turn and returns the
    /// first matching branch's output lines, or null if none match. Each network branch opens its
    /// own CommunityFeaturesClient in a using block and turns service faults into message lines
    /// instead of letting them escape.
    /// </summary>
    internal static List<string> ExecuteCommand(string command, string commandString)
    {
        // Every attempt is logged with its command and argument before matching.
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474071345) + command +
                                  ResourceStrings.ResolveString(474071252) + commandString);
        List<string> ResultList = new List<string>();
        if (command == ResourceStrings.ResolveString(474071260))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // FriendsLock is held while the list is fetched and enumerated, so no other
                    // holder of the lock replaces GameSession.Friends halfway through.
                    lock (GameSession.FriendsLock)
                    {
                        GameSession.Friends = client.GetFriendList(GameState2.ClientId);
                        if (GameSession.Friends != null)
                        {
                            foreach (GuncraftDataService.FriendInfo info in GameSession.Friends)
                            {
                                string str6 = info.friend_name + ResourceStrings.ResolveString(474071535) +
                                              info.online_status;
                                // For the two matching online_status values, the part of join_info
                                // after its first space is appended between two resolved strings;
                                // with no space nothing is added. Example: "x y:z" contributes
                                // "y:z".
                                if (info.online_status == ResourceStrings.ResolveString(474071290) ||
                                    info.online_status == ResourceStrings.ResolveString(474071183))
                                {
                                    int index = info.join_info.IndexOf(' ');
                                    if (index != -1)
                                    {
                                        str6 = str6 + ResourceStrings.ResolveString(474071193) +
                                               info.join_info.Substring(index + 1) +
                                               ResourceStrings.ResolveString(474071202);
                                    }
                                }
                                ResultList.Add(str6);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure part-way through keeps the lines already added and appends the error
                // line after them.
                ResultList.Add(ResourceStrings2.ErrorGetFriendList());
            }
            return ResultList;
        }

        if (command == ResourceStrings.ResolveString(474071210))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // The fetched requests are cached on GameSession, where the accept and decline
                    // branches reuse them.
                    GameSession.FriendRequests = client.GetFriendRequests(GameState2.ClientId);
                    if (GameSession.FriendRequests != null && GameSession.FriendRequests.Length > 0)
                    {
                        foreach (GuncraftDataService.FriendRequest request2 in GameSession.FriendRequests)
                        {
                            ResultList.Add(request2.user_name);
                        }
                    }
                    else
                    {
                        ResultList.Add(ResourceStrings2.UserHasNoFriendInvitations());
                    }
                }
            }
            catch (Exception)
            {
                ResultList.Add(ResourceStrings2.ErrorGetFriendRequests());
            }
            return ResultList;
        }

        if (command == ResourceStrings.ResolveString(474071225))
        {
            // A blank name gives an error line without contacting the service.
            if (!TextUtility.IsBlank(commandString))
            {
                try
                {
                    using (CommunityFeaturesClient client =
                        new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    {
                        client.AddFriend(GameState2.ClientId, commandString);
                        // IsClanLoading is set only after AddFriend returns without throwing.
                        GameSession.IsClanLoading = true;
                        ResultList.Add(ResourceStrings2.FriendInvitationHasBeenSent());
                        // A failed refresh of the friend list is only logged; the success line has
                        // already been added.
                        try
                        {
                            lock (GameSession.FriendsLock)
                            {
                                GameSession.Friends = client.GetFriendList(GameState2.ClientId);
                            }
                        }
                        catch (Exception exception)
                        {
                            GameState2.Log.BufferInfo(exception);
                        }
                    }
                }
                catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
                {
                    // Typed service faults carry an ErrorType that is mapped to a specific
                    // message; any other value, or any other exception, gives the generic
                    // friend-request error.
                    GuncraftDataService.DataServiceCustomException.Error error = ex.Detail.ErrorType;
                    switch (error)
                    {
                        case GuncraftDataService.DataServiceCustomException.Error.InvalidUsername:
                            {
                                ResultList.Add(ResourceStrings2.NoUserForAddFriend());
                                break;
                            }
                        case GuncraftDataService.DataServiceCustomException.Error.CannotFriendSelf:
                            {
                                ResultList.Add(ResourceStrings2.SelfFriendingError());
                                break;
                            }
                        case GuncraftDataService.DataServiceCustomException.Error.PlayerHasBeenBlocked:
                            {
                                ResultList.Add(ResourceStrings2.UserIsBlocked());
                                break;
                            }
                        case GuncraftDataService.DataServiceCustomException.Error.AlreadyFriends:
                            {
                                ResultList.Add(ResourceStrings2.ResourceText032());
                                break;
                            }
                        default:
                            {
                                ResultList.Add(ResourceStrings2.ErrorFriendRequest());
                                break;
                            }
                    }
                }
                catch (Exception)
                {
                    ResultList.Add(ResourceStrings2.ErrorFriendRequest());
                }
            }
            else
            {
                ResultList.Add(ResourceStrings2.ErrorNoNameToAdd());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474071118))
        {
            if (!TextUtility.IsBlank(commandString))
            {
                try
                {
                    using (CommunityFeaturesClient client =
                        new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    {
                        // Same flow as adding: blank check, service call, flag, success line, then
                        // a refresh whose failure is only logged.
                        client.RemoveFriend(GameState2.ClientId, commandString);
                        GameSession.IsClanLoading = true;
                        ResultList.Add(string.Format(ResourceStrings2.SuccessfullyUnfriendedX(), commandString));
                        try
                        {
                            lock (GameSession.FriendsLock)
                            {
                                GameSession.Friends = client.GetFriendList(GameState2.ClientId);
                            }
                        }
                        catch (Exception ex)
                        {
                            GameState2.Log.BufferInfo(ex);
                        }
                    }
                }
                catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
                {
                    // Unknown fault types and any other exception become the generic system error
                    // line.
                    GuncraftDataService.DataServiceCustomException.Error error = ex.Detail.ErrorType;
                    switch (error)
                    {
                        case GuncraftDataService.DataServiceCustomException.Error.InvalidUsername:
                            {
                                ResultList.Add(ResourceStrings2.NoUserForAddFriend());
                                break;
                            }
                        case GuncraftDataService.DataServiceCustomException.Error.PlayersNotFriends:
                            {
                                ResultList.Add(ResourceStrings2.ErrorPlayersNotFriends());
                                break;
                            }
                        default:
                            {
                                ResultList.Add(ResourceStrings2.SystemError());
                                break;
                            }
                    }
                }
                catch (Exception)
                {
                    ResultList.Add(ResourceStrings2.SystemError());
                }
            }
            else
            {
                ResultList.Add(ResourceStrings2.ErrorNoNameToRemove());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474071133))
        {
            if (!TextUtility.IsBlank(commandString))
            {
                try
                {
                    using (CommunityFeaturesClient client =
                        new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    {
                        // Requests are fetched only if none are cached, so a request that arrived
                        // after the cached fetch is reported as not found.
                        if (GameSession.FriendRequests == null)
                        {
                            GameSession.FriendRequests = client.GetFriendRequests(GameState2.ClientId);
                        }
                        foreach (GuncraftDataService.FriendRequest request in GameSession.FriendRequests)
                        {
                            // Matching is exact and case-sensitive against user_name; the first
                            // match is accepted and the branch returns at once.
                            if (request.user_name == commandString)
                            {
                                client.FriendRequestResponse(GameState2.ClientId, request.friendship_id, true);
                                GameSession.IsClanLoading = true;
                                // Accepting sets both loading flags, while declining sets only
                                // IsFounderLoading.
                                GameSession.IsFounderLoading = true;
                                ResultList.Add(ResourceStrings2.FriendInvitationAccepted());
                                try
                                {
                                    lock (GameSession.FriendsLock)
                                    {
                                        // After answering, both the requests and the friends list
                                        // are refreshed together under FriendsLock; a failure is
                                        // only logged.
                                        GameSession.FriendRequests = client.GetFriendRequests(GameState2.ClientId);
                                        GameSession.Friends = client.GetFriendList(GameState2.ClientId);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    GameState2.Log.BufferInfo(ex);
                                }
                                return ResultList;
                            }
                        }
                        // Reached only when no cached request matched the given name.
                        ResultList.Add(string.Format(ResourceStrings2.FriendRequestFromXFriendNameWasNotFound(),
                                                     commandString));
                    }
                }
                catch (Exception)
                {
                    ResultList.Add(ResourceStrings2.AcceptFriendRequestError());
                }
            }
            else
            {
                ResultList.Add(ResourceStrings2.ErrorNoNameToAccept());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474071138))
        {
            if (!TextUtility.IsBlank(commandString))
            {
                try
                {
                    using (CommunityFeaturesClient client =
                        new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    {
                        if (GameSession.FriendRequests == null)
                        {
                            GameSession.FriendRequests = client.GetFriendRequests(GameState2.ClientId);
                        }
                        foreach (GuncraftDataService.FriendRequest request in GameSession.FriendRequests)
                        {
                            if (request.user_name == commandString)
                            {
                                // Same lookup as accepting, but the request is answered with
                                // false.
                                client.FriendRequestResponse(GameState2.ClientId, request.friendship_id, false);
                                GameSession.IsFounderLoading = true;
                                ResultList.Add(ResourceStrings2.DeclineFriendRequestSuccess());
                                try
                                {
                                    lock (GameSession.FriendsLock)
                                    {
                                        GameSession.FriendRequests = client.GetFriendRequests(GameState2.ClientId);
                                        GameSession.Friends = client.GetFriendList(GameState2.ClientId);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    GameState2.Log.BufferInfo(ex);
                                }
                                return ResultList;
                            }
                        }
                        ResultList.Add(string.Format(ResourceStrings2.FriendRequestFromXFriendNameWasNotFound(),
                                                     commandString));
                    }
                }
                catch (Exception)
                {
                    ResultList.Add(ResourceStrings2.DeclineFriendRequestError());
                }
            }
            else
            {
                ResultList.Add(ResourceStrings2.ErrorNoNameToDecline());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474071159))
        {
            // The whole lookup, including any service call, runs under FriendsLock so the cached
            // list cannot change during the search.
            lock (GameSession.FriendsLock)
            {
                // The service is asked only when no friend list is cached; a failure returns a
                // single error line at once.
                if (GameSession.Friends == null)
                {
                    try
                    {
                        using (CommunityFeaturesClient client =
                            new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                        {
                            GameSession.Friends = client.GetFriendList(GameState2.ClientId);
                        }
                    }
                    catch (Exception)
                    {
                        ResultList.Add(string.Format(ResourceStrings2.ErrorCheckingFriendX(), commandString));
                        return ResultList;
                    }
                }

                // A list that is still null after the fetch means there are no friends to check.
                if (GameSession.Friends == null)
                {
                    ResultList.Add(ResourceStrings2.AddAFriendToSeeStatus());
                    return ResultList;
                }
                foreach (GuncraftDataService.FriendInfo info in GameSession.Friends)
                {
                    // Null entries are logged and then skipped by the null test in the next
                    // condition.
                    if (info == null)
                    {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474071162));
                    }
                    // Only an accepted friend whose name matches exactly is reported; pending
                    // entries fall through to the not-a-friend line.
                    if (info != null && info.friend_name == commandString &&
                        info.friend_status == GuncraftDataService.FriendInfo.FriendStatus.Accepted)
                    {
                        // An offline friend gets an offline line, but the join check below still
                        // runs on their join_info.
                        if (info.online_status != ResourceStrings.ResolveString(474071290) &&
                            info.online_status != ResourceStrings.ResolveString(474071183))
                        {
                            ResultList.Add(string.Format(ResourceStrings2.FriendXIsOffline(), commandString));
                        }
                        AddJoinStatus(commandString, info.join_info, ref ResultList);
                        return ResultList;
                    }
                }
            }
            // Reached when no accepted friend has that name.
            ResultList.Add(string.Format(ResourceStrings2.ErrorUserIsNotAFriend(), commandString));
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474071095))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // The inner try covers only the block call, so the blocked list is refreshed
                    // whether or not blocking succeeded; the outer catch covers creating and
                    // disposing the client.
                    try
                    {
                        client.BlockUser(GameState2.ClientId, commandString);
                        ResultList.Add(string.Format(ResourceStrings2.SuccessfullyBlockedUser(), commandString));
                    }
                    catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
                    {
                        GuncraftDataService.DataServiceCustomException.Error error = ex.Detail.ErrorType;
                        switch (error)
                        {
                            case GuncraftDataService.DataServiceCustomException.Error.InvalidUsername:
                                {
                                    ResultList.Add(ResourceStrings2.NoUserForAddFriend());
                                    break;
                                }
                            case GuncraftDataService.DataServiceCustomException.Error.CannotBlockSelf:
                                {
                                    ResultList.Add(ResourceStrings2.CannotBlockYourself());
                                    break;
                                }
                            default:
                                {
                                    ResultList.Add(ResourceStrings2.ErrorPlayerBlock());
                                    break;
                                }
                        }
                    }
                    catch (Exception)
                    {
                        ResultList.Add(ResourceStrings2.ErrorPlayerBlock());
                    }
                    // Set after every block attempt, successful or not.
                    GameSession.IsFriendsLoading = true;
                    try
                    {
                        // A failed refresh is ignored and leaves the previous blocked list in
                        // place.
                        GameSession.BlockedUsers = client.GetBlockedList(GameState2.ClientId);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                ResultList.Add(ResourceStrings2.ErrorPlayerBlock());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474071099))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    try
                    {
                        // Mirrors the block branch: the unblock call has its own try, and the list
                        // refresh and flag follow either way.
                        client.UnblockUser(GameState2.ClientId, commandString);
                        ResultList.Add(string.Format(ResourceStrings2.SuccessfullyUnblockedX(), commandString));
                    }
                    catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
                    {
                        GuncraftDataService.DataServiceCustomException.Error error = ex.Detail.ErrorType;
                        // Only an unknown user name gets a specific message; every other fault
                        // gives the generic unblock error.
                        if (error == GuncraftDataService.DataServiceCustomException.Error.InvalidUsername)
                        {
                            ResultList.Add(ResourceStrings2.NoUserForAddFriend());
                        }
                        else
                        {
                            ResultList.Add(ResourceStrings2.ErrorUnblockingPlayer());
                        }
                    }
                    catch (Exception)
                    {
                        ResultList.Add(ResourceStrings2.ErrorUnblockingPlayer());
                    }
                    GameSession.IsFriendsLoading = true;
                    try
                    {
                        GameSession.BlockedUsers = client.GetBlockedList(GameState2.ClientId);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                ResultList.Add(ResourceStrings2.ErrorUnblockingPlayer());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474072009))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // A null result adds the none-blocked line, while an empty array returns an
                    // empty list with no lines.
                    GameSession.BlockedUsers = client.GetBlockedList(GameState2.ClientId);
                    if (GameSession.BlockedUsers != null)
                    {
                        foreach (string str7 in GameSession.BlockedUsers)
                        {
                            ResultList.Add(str7);
                        }
                    }
                    else
                    {
                        ResultList.Add(ResourceStrings2.YouHaveNotBlockedAnyPlayers());
                    }
                }
            }
            catch (Exception)
            {
                ResultList.Add(ResourceStrings2.ErrorGetBlockedPlayers());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474072030))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // No blank-argument check here; the argument goes to the service as typed, and
                    // the service's fault decides the message.
                    client.InviteToClan(GameState2.ClientId, commandString);
                    ResultList.Add(ResourceStrings2.UserHasBeenInvited());
                }
            }
            catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
            {
                GuncraftDataService.DataServiceCustomException.Error error = ex.Detail.ErrorType;
                // Each clan-specific ErrorType maps to its own line; anything else gives the
                // generic invitation error.
                switch (error)
                {
                    case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                        {
                            ResultList.Add(ResourceStrings2.YouAreNotInAClan());
                            break;
                        }
                    case GuncraftDataService.DataServiceCustomException.Error.ClanIsFull:
                        {
                            ResultList.Add(ResourceStrings2.ClanIsFull());
                            break;
                        }
                    case GuncraftDataService.DataServiceCustomException.Error.CannotInviteSelf:
                        {
                            ResultList.Add(ResourceStrings2.CannotInviteYourself());
                            break;
                        }
                    case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                        {
                            ResultList.Add(ResourceStrings2.YourRankIsTooLow());
                            break;
                        }
                    case GuncraftDataService.DataServiceCustomException.Error.ExistingInvitation:
                        {
                            ResultList.Add(ResourceStrings2.ExistingInvitation());
                            break;
                        }
                    default:
                        {
                            ResultList.Add(ResourceStrings2.ErrorInvitingUser());
                            break;
                        }
                }
            }
            catch (Exception)
            {
                ResultList.Add(ResourceStrings2.ErrorInvitingUser());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474072035))
        {
            try
            {
                using (CommunityFeaturesClient client =
                    new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // Like inviting, the argument is sent as typed; the service's InputTypeError
                    // fault is what reports bad input.
                    client.FlagUsername(GameState2.ClientId, commandString);
                    ResultList.Add(string.Format(ResourceStrings2.SuccessfullyFlaggedX(), commandString));
                }
            }
            catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
            {
                GuncraftDataService.DataServiceCustomException.Error error = ex.Detail.ErrorType;
                switch (error)
                {
                    case GuncraftDataService.DataServiceCustomException.Error.InputTypeError:
                        {
                            ResultList.Add(ResourceStrings2.ResourceText031());
                            break;
                        }
                    case GuncraftDataService.DataServiceCustomException.Error.CannotFlagSelf:
                        {
                            ResultList.Add(ResourceStrings2.ErrorCannotSelfFlag());
                            break;
                        }
                    default:
                        {
                            ResultList.Add(ResourceStrings2.ErrorFlaggingPlayer());
                            break;
                        }
                }
            }
            catch (Exception)
            {
                ResultList.Add(ResourceStrings2.ErrorFlaggingPlayer());
            }
            return ResultList;
        }
        if (command == ResourceStrings.ResolveString(474072054))
        {
            // Help is built locally with no service call: a title, the player commands, an empty
            // spacer line, then the administrator commands, each a resolved prefix joined to its
            // description.
            ResultList.Add(GameContext.WithSuffix(ResourceStrings2.ChatHelpTitle()));
            ResultList.Add(ResourceStrings.ResolveString(474072057) + ResourceStrings2.ChatHelp01());
            ResultList.Add(ResourceStrings.ResolveString(474071963) + ResourceStrings2.ChatHelp02());
            ResultList.Add(ResourceStrings.ResolveString(474071988) + ResourceStrings2.ChatHelp03());
            ResultList.Add(ResourceStrings.ResolveString(474071878) + ResourceStrings2.ChatHelp04());
            ResultList.Add(ResourceStrings.ResolveString(474071897) + ResourceStrings2.ChatHelp05());
            ResultList.Add(ResourceStrings.ResolveString(474071934) + ResourceStrings2.ResourceText005());
            ResultList.Add(ResourceStrings.ResolveString(474071825) + ResourceStrings2.ChatHelp06());
            ResultList.Add(ResourceStrings.ResolveString(474071860) + ResourceStrings2.ChatHelp07());
            ResultList.Add(ResourceStrings.ResolveString(474071752) + ResourceStrings2.ChatHelp08());
            ResultList.Add(ResourceStrings.ResolveString(474071778) + ResourceStrings2.ChatHelp09());
            ResultList.Add(ResourceStrings.ResolveString(474071686) + ResourceStrings2.ChatHelp08());
            ResultList.Add(ResourceStrings.ResolveString(474071702) + ResourceStrings2.ChatHelp10());
            ResultList.Add(ResourceStrings.ResolveString(474071721) + ResourceStrings2.ChatHelp11());
            ResultList.Add(string.Empty);
            ResultList.Add(ResourceStrings2.AdministratorCommands() + ResourceStrings.ResolveString(474071618));
            ResultList.Add(ResourceStrings.ResolveString(474071626) + ResourceStrings2.ChatHelp12());
            ResultList.Add(ResourceStrings.ResolveString(474071651) + ResourceStrings2.ResourceText062());
            ResultList.Add(ResourceStrings.ResolveString(474071675) + ResourceStrings2.ChatHelp13());
            ResultList.Add(ResourceStrings.ResolveString(474071581) + ResourceStrings2.ChatHelp14());
            ResultList.Add(ResourceStrings.ResolveString(474071602) + ResourceStrings2.ChatHelp15());
            ResultList.Add(ResourceStrings.ResolveString(474074582) + ResourceStrings2.ChatHelp16());
            ResultList.Add(ResourceStrings.ResolveString(474074601) + ResourceStrings2.ResourceText066());
            ResultList.Add(ResourceStrings.ResolveString(474074623) + ResourceStrings2.ResourceText018());
            return ResultList;
        }
        // null tells callers no command matched, so TryHandleCommand shows its command-ignored
        // line.
        return null;
    }

    /// <summary>
    /// Finds the first LobbyScreen in the screen manager's snapshot and asks it to select a server
    /// from joinInfo. A line is added only when no lobby exists or the selection fails; on success
    /// nothing is added.
    /// </summary>
    internal static void AddJoinStatus(string friendName, string joinInfo, ref List<string> ResultList)
    {
        LobbyScreen GameScreen = null;
        if (GameContext.GetGame() == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074511));
        }
        else if (GameContext.GetGame().GetScreenManager() == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074445));
        }
        Screen[] GameScreens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
        if (GameScreens == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074385));
        }
        // Only the first LobbyScreen found is used.
        foreach (Screen Group in GameScreens)
        {
            if (Group is LobbyScreen)
            {
                GameScreen = Group as LobbyScreen;
                break;
            }
        }
        if (GameScreen == null)
        {
            ResultList.Add(ResourceStrings2.ErrorCheckOnWhichServer());
        }
        else if (!GameScreen.TrySelectServerFromAddress(joinInfo))
        {
            // A false return from the lobby means joinInfo did not match a server it could select.
            ResultList.Add(string.Format(ResourceStrings2.FriendXIsNotOnYourServer(), friendName));
        }
    }

    /// <summary>
    /// Lines are dropped without notice before LoadContent has set the font. Under the lock, the
    /// sender's cached clan tag is put in front of the text in online sessions, the line is
    /// appended and wrapped, and the history is trimmed to the 50 newest entries.
    /// </summary>
    internal void AddMessage(string r_Line, byte senderId, GameTime r_gameTime)
    {
        if (m_spriteFont == null)
        {
            return;
        }
        bool lockTaken = false;
        try
        {
            Monitor.Enter(m_lock, ref lockTaken);
            // The clan tag is added only when the session is not local, the sender is a current
            // player and a tag is cached for that profile name; sender 255 or unknown ids get no
            // tag.
            if (GameContext.Session != null &&
                !GameContext.Session.Config.IsLocal &&
                GameContext.Session.Players.ContainsKey(senderId) &&
                GameSession.HasCachedClanTag(GameContext.Session.Players[senderId].Profile.Name))
            {
                r_Line = GameSession.GetCachedClanTag(GameContext.Session.Players[senderId].Profile.Name) + r_Line;
            }
            ChatLine newChat = new ChatLine();
            // The caller's game time becomes the timestamp that fading compares against; command
            // output passes new GameTime(), which gives zero.
            newChat.Timestamp = r_gameTime.TotalGameTime.TotalSeconds;
            newChat.Text = r_Line;
            newChat.SenderId = senderId;
            m_lines.Add(newChat);
            // The new entry is wrapped at the current width so Draw can use its Lines right away.
            m_lines[m_lines.Count - 1].Layout(m_spriteFont, GetSize().X);
            // Adding a 51st entry removes the oldest, so at most 50 entries are kept.
            if (m_lines.Count > 50)
            {
                m_lines.RemoveAt(0);
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(m_lock);
            }
        }
    }

    /// <summary>
    /// Character handler, active only while the console is open. Backspace removes the last
    /// character, character 22 (produced by Ctrl+V) pastes clipboard text, other control characters
    /// are ignored, and printable characters are appended up to 255.
    /// </summary>
    private void OnKeyCaptured(char key)
    {
        //Remove character if we can.
        if (m_willBeSent.Length > 0)
        {
            // Only runs when there is text to remove; on empty input a backspace falls through and
            // is dropped by the control-character check.
            if (key == 8) //Backspace
            {
                m_willBeSent = m_willBeSent.Remove(m_willBeSent.Length - 1);
                return;
            }
        }

        //Check if we are a clipboard paste.
        if (key == 22 && System.Windows.Forms.Clipboard.ContainsText(System.Windows.Forms.TextDataFormat.UnicodeText))
        {
            // Pasted characters below 32, such as newlines and tabs, are skipped, and pasting
            // stops when the input reaches 255 characters.
            string paste = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.UnicodeText);
            for (int i = 0; i < paste.Length; i++)
            {
                char c = paste[i];

                if (m_willBeSent.Length >= 255) break;

                if (c >= 32) m_willBeSent += c;
            }
        }

        // The paste key is itself below 32, so it ends here after pasting instead of being
        // appended.
        if (key < 32)
        {
            return;
        }
        // A typed character that would push the input past 255 is discarded.
        if (m_willBeSent.Length < 255)
        {
            m_willBeSent += key;
        }
    }

    internal void ResetScroll()
    {
        // Shows the newest lines again without waiting for the next submit.
        m_chatLineScrollIndex = 0;
    }

    /// <summary>
    /// One history entry: the unwrapped Text, its wrapped Lines for the current width, the sender
    /// id (255 for local messages) and the timestamp in seconds that fading uses and that Update
    /// rewrites on close.
    /// </summary>
    private sealed class ChatLine
    {
        internal byte SenderId;
        internal double Timestamp;
        internal string Text;
        internal readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Fills Lines through GameSession.WrapTextInto; callers run it on every width change so
        /// the wrapping matches m_dimensions.X.
        /// </summary>
        internal void Layout(SpriteFont font, float width)
        {
            GameSession.WrapTextInto(font, Text, width, Lines);
        }
    }
}
