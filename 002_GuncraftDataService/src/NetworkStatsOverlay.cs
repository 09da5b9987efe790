/*
 * Draws a two-row debug bar of Lidgren peer statistics: client figures on the first row and, when
 * ServerStats is set, server figures on a pink second row. Once more than a second of game time
 * has built up, Update turns the cumulative byte counters into per-second rates and keeps the peak
 * rates. Draw counts its own calls so Update can report draws per second. LoadContent must run
 * before Draw, because Draw uses the batch, font and texture it creates.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

sealed class NetworkStatsOverlay
{
    private SpriteBatch _spriteBatch;
    private SpriteFont _sFont;

    /// <summary>
    /// Either statistics object may be null; its section is then neither measured nor drawn.
    /// </summary>
    internal NetPeerStatistics ClientStats;
    internal NetPeerStatistics ServerStats;

    /// <summary>
    /// Draw calls since the last rate window; Update divides this by the window length and resets
    /// it.
    /// </summary>
    int _updates = 0;

    TimeSpan _elapsedTimeCounter = TimeSpan.Zero;

    /// <summary>
    /// A 1x1 white texture that is stretched and tinted to paint the row backgrounds.
    /// </summary>
    private Texture2D _merp;
    /// <summary>
    /// Counter values from the last window. They start at zero, so the first window's rate includes
    /// every byte the peer counted before then.
    /// </summary>
    private int _lastSentBytes = 0;
    private int _lastReceivedBytes = 0;

    private int _curUpd;
    private int _curSnp;
    private int _curRec;
    private int _curPreSend;
    private int _curPreRec;
    internal int PeakClientSentBytes=0;
    internal int PeakClientReceivedBytes=0;
    private int _lastPreSendBytes=0;
    private int _lastPreReceivedBytes=0;
    internal int PeakServerSentBytes;
    internal int PeakServerReceivedBytes;

    public NetworkStatsOverlay()
    {

    }

    internal void LoadContent()
    {
        _spriteBatch = new SpriteBatch(GameContext.GetDevice());

        _sFont = GameContext.GetContent().Load<SpriteFont>("defaultFont");

        _merp = new Texture2D(GameContext.GetDevice(), 1, 1);
        _merp.SetData(
        new[] { Color.White });// fill the texture with white
    }

    public void Update(GameTime gameTime)
    {
        _elapsedTimeCounter += gameTime.ElapsedGameTime;

        // A window ends on the first update past one second, so its length varies slightly; the
        // divisions use the actual length.
        if (_elapsedTimeCounter > TimeSpan.FromSeconds(1))
        {
            // For example, 61 draws over a 1.016 s window give 60 draws per second.
            _curUpd = (int)(_updates / _elapsedTimeCounter.TotalSeconds);
            _updates = 0;

            if (ClientStats != null)
            {
                // The rate is the counter's growth divided by the window, so 10,000 to 13,000
                // bytes over 1.0 s gives 3,000 per second.
                _curSnp = (int)((ClientStats.SentBytes - _lastSentBytes) / _elapsedTimeCounter.TotalSeconds);
                _curRec = (int)((ClientStats.ReceivedBytes - _lastReceivedBytes) / _elapsedTimeCounter.TotalSeconds);
                _lastSentBytes = ClientStats.SentBytes;
                _lastReceivedBytes = ClientStats.ReceivedBytes;

                // Peaks only ever grow; nothing here resets them.
                PeakClientSentBytes = Math.Max(PeakClientSentBytes, _curSnp);
                PeakClientReceivedBytes = Math.Max(PeakClientReceivedBytes, _curRec);
            }

            if (ServerStats != null)
            {
                _curPreSend = (int)((ServerStats.SentBytes - _lastPreSendBytes) / _elapsedTimeCounter.TotalSeconds);
                _curPreRec = (int)((ServerStats.ReceivedBytes - _lastPreReceivedBytes) / _elapsedTimeCounter.TotalSeconds);
                _lastPreSendBytes = ServerStats.SentBytes;
                _lastPreReceivedBytes = ServerStats.ReceivedBytes;

                PeakServerSentBytes = Math.Max(PeakServerSentBytes, _curPreSend);
                PeakServerReceivedBytes = Math.Max(PeakServerReceivedBytes, _curPreRec);
            }

            _elapsedTimeCounter = TimeSpan.Zero;
        }
    }

    public void Draw(GameTime gameTime)
    {
        int _startX=0;
        _updates++;

        _spriteBatch.Begin();


        // The first row's background is 1280 pixels wide at 75% opacity, whatever the screen
        // width.
        _spriteBatch.Draw(_merp, new Rectangle(0, 0, 1280, 20), Color.White * .75f);

        int _texturePosX = 3;
        int _texturePosY = 3;

        // Labels are short codes drawn as given; each item sits a fixed number of pixels after the
        // one before it.
        _spriteBatch.DrawString(_sFont, "m_u", new Vector2(_texturePosX, _texturePosY), Color.Black);
        _texturePosX += 35;

        _spriteBatch.DrawString(_sFont, _curUpd.ToString(), new Vector2(_texturePosX, _texturePosY), Color.Black);
        _texturePosX += 30;

        if (ClientStats != null)
        {
            // Remembers where the client section starts so the server row lines up under it;
            // without ClientStats it stays 0.
            _startX = _texturePosX;
            _spriteBatch.DrawString(_sFont, "m_s", new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 15;

            // The "000 k" format pads to at least three digits and appends a literal " k" without
            // scaling, so 42 shows as "042 k" and 12345 as "12345 k".
            _spriteBatch.DrawString(_sFont, ClientStats.SentMessages.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
            _spriteBatch.DrawString(_sFont, ClientStats.SentPackets.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
            _spriteBatch.DrawString(_sFont, ClientStats.SentBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 65;

            _spriteBatch.DrawString(_sFont, _curSnp.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
            _spriteBatch.DrawString(_sFont, PeakClientSentBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;

            _spriteBatch.DrawString(_sFont, "m_r", new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 15;

            _spriteBatch.DrawString(_sFont, ClientStats.ReceivedMessages.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
            _spriteBatch.DrawString(_sFont, ClientStats.ReceivedPackets.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
            _spriteBatch.DrawString(_sFont, ClientStats.ReceivedBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 65;

            _spriteBatch.DrawString(_sFont, _curRec.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
            _spriteBatch.DrawString(_sFont, PeakClientReceivedBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;

            _spriteBatch.DrawString(_sFont, "S_B", new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 15;

            _spriteBatch.DrawString(_sFont, ClientStats.StorageBytesAllocated.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 45;
        }

        // Moves down one 20-pixel row for the server figures.
        _texturePosY += 20;

        if (ServerStats != null)
        {
            // The pink background is drawn only when server statistics exist.
            _spriteBatch.Draw(_merp, new Rectangle(0, 20, 1280, 20), Color.LightPink * .6f);

            _texturePosX = _startX;
            _spriteBatch.DrawString(_sFont, "m_s", new Vector2(_texturePosX, _texturePosY), Color.Black);
            // Server columns step by 10, 40 and 60 pixels, narrower than the client row's 15, 45
            // and 65.
            _texturePosX += 10;

            _spriteBatch.DrawString(_sFont, ServerStats.SentMessages.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
            _spriteBatch.DrawString(_sFont, ServerStats.SentPackets.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
            _spriteBatch.DrawString(_sFont, ServerStats.SentBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 60;

            _spriteBatch.DrawString(_sFont, _curPreSend.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
            _spriteBatch.DrawString(_sFont, PeakServerSentBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;

            _spriteBatch.DrawString(_sFont, "m_r", new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 10;

            _spriteBatch.DrawString(_sFont, ServerStats.ReceivedMessages.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
            _spriteBatch.DrawString(_sFont, ServerStats.ReceivedPackets.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
            _spriteBatch.DrawString(_sFont, ServerStats.ReceivedBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 60;

            _spriteBatch.DrawString(_sFont, _curPreRec.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
            _spriteBatch.DrawString(_sFont, PeakServerReceivedBytes.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;

            _spriteBatch.DrawString(_sFont, "S_B", new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 10;

            _spriteBatch.DrawString(_sFont, ServerStats.StorageBytesAllocated.ToString("000 k"), new Vector2(_texturePosX, _texturePosY), Color.Black);
            _texturePosX += 40;
        }
        _spriteBatch.End();
    }
}
