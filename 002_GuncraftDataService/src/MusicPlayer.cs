/*
 * Plays one of four kinds of background music through the shared MediaPlayer and keeps a flag for
 * each kind, so callers can ask what is playing. Initialize loads the songs and sets the volume.
 * Each Play method then stops the player, sets volume and repeat, starts its song and leaves only
 * its own flag set, while StopAll clears every flag. While GameSession.IsSoundEnabled is true,
 * each play and stop method returns at once, and Initialize sets that value to true when a song
 * fails to load, so after a failed load those calls do nothing. PauseMusic and ResumeMusic act on
 * MediaPlayer directly and leave the flags alone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

internal sealed class MusicPlayer : GameComponent
{
    /// <summary>
    /// Values 0 to 9 index level_themes in declaration order; Max is the array's length, 10, and
    /// passing it to PlayTrack throws IndexOutOfRangeException, which PlayTrack does not catch.
    /// </summary>
    internal enum MusicTrack
    {
        ForestOne = 0,
        ForestTwo = 1,
        Desert,
        WaterRavine,
        Town,
        Rooftop,
        DungeonOne,
        DungeonTwo,
        MachineryShop,
        TechLab,
        Max
    } 

    Song mainTheme;
    Song mainWalk;
    Song[] level_themes;
    Song ambientWar;
    
    /// <summary>
    /// These flags record what was last started, not what MediaPlayer reports; a song that ends or
    /// a Play error that was swallowed leaves its flag set.
    /// </summary>
    bool isPlayingMainTheme;
    bool isPlayingMainWalk;
    bool isPlayingLevelTheme;
    bool isPlayingAmbientWar;

    internal bool IsLoopPlaying()
    {
        return this.isPlayingMainTheme;
    }

    private void SetIsPlayingMainTheme(bool value)
    {
        this.isPlayingMainTheme = value;
    }

    internal bool IsSongPlaying()
    {
        return this.isPlayingMainWalk;
    }

    private void SetIsPlayingMainWalk(bool value)
    {
        this.isPlayingMainWalk = value;
    }

    internal bool IsTrackPlaying()
    {
        return this.isPlayingLevelTheme;
    }

    private void SetIsPlayingLevelTheme(bool value)
    {
        this.isPlayingLevelTheme = value;
    }

    internal bool IsAmbientPlaying()
    {
        return this.isPlayingAmbientWar;
    }

    private void SetIsPlayingAmbientWar(bool value)
    {
        this.isPlayingAmbientWar = value;
    }

    internal MusicPlayer(Game game) : base(game)
    {
    }

    internal static void ApplyVolume()
    {
        // Fullscreen gives volume 0; otherwise a UI scale of 1.0 gives 0.6.
        MediaPlayer.Volume = GameSession.GetIsFullscreen() ? 0.0f : GameSession.GetUiScale() * 0.6f;
    }

    public override void Initialize()
    {
        try
        {
            this.mainTheme = GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474041001));
            this.mainWalk = GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474041019));
            this.level_themes = new Song[(int)MusicTrack.Max]
            {
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474040914)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474040942)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474040954)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474040853)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474040877)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474040894)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474043850)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474043879)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474043900)),
                GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474043798))
            };
            this.ambientWar = GameContext.GetContent().Load<Song>(ResourceStrings.ResolveString(474043810));
        }
        catch (Exception value)
        {
            // Only InvalidOperationException and ArgumentException are absorbed; songs assigned
            // before the failing load keep their value and later ones stay null.
            if (!(value is InvalidOperationException) && !(value is ArgumentException))
            {
                throw;
            }
            GameSession.IsSoundEnabled = true;
        }
        // Runs whether or not loading failed.
        MusicPlayer.ApplyVolume();
    }

    internal void PlayLoopingSong()
    {
        // Returns if the main theme is already flagged, so repeated calls don't restart it.
        if (this.IsLoopPlaying() || GameSession.IsSoundEnabled)
        {
            return;
        }
        MediaPlayer.Stop();
        MusicPlayer.ApplyVolume();
        try
        {
            MediaPlayer.IsRepeating = true;
            // A failed Play is swallowed, and the flags below are still set as if the song had
            // started.
            MediaPlayer.Play(this.mainTheme);
        }
        catch (InvalidOperationException)
        {
        }
        this.SetIsPlayingAmbientWar(false);
        this.SetIsPlayingMainWalk(false);
        this.SetIsPlayingLevelTheme(false);
        this.SetIsPlayingMainTheme(true);
    }

    internal void StopAll()
    {
        if (GameSession.IsSoundEnabled)
        {
            return;
        }
        MediaPlayer.Stop();
        MusicPlayer.ApplyVolume();
        this.SetIsPlayingMainTheme(false);
        this.SetIsPlayingAmbientWar(false);
        this.SetIsPlayingMainWalk(false);
        this.SetIsPlayingLevelTheme(false);
    }

    internal void PlaySong()
    {
        if (this.IsSongPlaying() || GameSession.IsSoundEnabled)
        {
            return;
        }
        MediaPlayer.Stop();
        MusicPlayer.ApplyVolume();
        try
        {
            // Not repeating, so once this song ends its flag stays set and PlaySong won't start it
            // again until another play method or StopAll clears the flag.
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Play(this.mainWalk);
        }
        catch (InvalidOperationException)
        {
        }
        this.SetIsPlayingMainTheme(false);
        this.SetIsPlayingAmbientWar(false);
        this.SetIsPlayingLevelTheme(false);
        this.SetIsPlayingMainWalk(true);
    }

    internal void PlayTrack(MusicPlayer.MusicTrack ambient)
    {
        // There is no already-playing check, so every call stops and restarts the chosen theme,
        // even if it is the same one.
        if (GameSession.IsSoundEnabled)
        {
            return;
        }
        MediaPlayer.Stop();
        // Level and ambient music use 0.2 of the UI scale, a third of ApplyVolume's 0.6, so a
        // scale of 1.0 gives 0.2.
        MediaPlayer.Volume = GameSession.GetIsFullscreen() ? 0.0f : GameSession.GetUiScale() * 0.2f;
        try
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(this.level_themes[(int)ambient]);
        }
        catch (InvalidOperationException)
        {
        }
        this.SetIsPlayingMainTheme(false);
        this.SetIsPlayingAmbientWar(false);
        this.SetIsPlayingMainWalk(false);
        this.SetIsPlayingLevelTheme(true);
    }

    internal void PlayAmbient()
    {
        if (GameSession.IsSoundEnabled || this.IsAmbientPlaying())
        {
            return;
        }
        MediaPlayer.Stop();
        MediaPlayer.Volume = GameSession.GetIsFullscreen() ? 0.0f : GameSession.GetUiScale() * 0.2f;
        try
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(this.ambientWar);
        }
        catch (InvalidOperationException)
        {
        }
        this.SetIsPlayingMainTheme(false);
        this.SetIsPlayingMainWalk(false);
        this.SetIsPlayingLevelTheme(false);
        this.SetIsPlayingAmbientWar(true);
    }

    internal void PauseMusic()
    {
        // Skips the IsSoundEnabled check and leaves every flag as it is.
        MediaPlayer.Pause();
    }

    internal void ResumeMusic()
    {
        MediaPlayer.Resume();
    }
}
