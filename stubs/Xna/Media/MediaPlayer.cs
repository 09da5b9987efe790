// Part of the stand-in for the XNA Framework 4: a media player that plays no music but keeps its state.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped,
        Playing,
        Paused
    }

    public sealed class Song : IDisposable
    {
        internal Song() { }

        public string Name { get; internal set; }
        public void Dispose() { }
    }

    public static class MediaPlayer
    {
        static float volume = 1f;

        public static bool IsRepeating { get; set; }
        public static MediaState State { get; private set; }
        public static float Volume { get { return volume; } set { volume = MathHelper.Clamp(value, 0f, 1f); } }

        public static void Play(Song song) { State = MediaState.Playing; }
        public static void Stop() { State = MediaState.Stopped; }
        public static void Pause() { if (State == MediaState.Playing) State = MediaState.Paused; }
        public static void Resume() { if (State == MediaState.Paused) State = MediaState.Playing; }
    }
}
