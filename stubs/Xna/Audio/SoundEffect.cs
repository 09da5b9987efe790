// Part of the stand-in for the XNA Framework 4: silent sound effects.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Playing,
        Paused,
        Stopped
    }

    public sealed class NoAudioHardwareException : Exception
    {
        public NoAudioHardwareException() { }
        public NoAudioHardwareException(string message) : base(message) { }
    }

    public sealed class SoundEffect : IDisposable
    {
        internal SoundEffect() { }

        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        // Nothing is heard; the sound counts as played.
        public bool Play() { return true; }
        public bool Play(float volume, float pitch, float pan) { return true; }
        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(); }

        public void Dispose() { IsDisposed = true; }
    }

    // A silent sound ends at once; only a looped one plays on until stopped.
    public sealed class SoundEffectInstance : IDisposable
    {
        internal SoundEffectInstance()
        {
            Volume = 1f;
            State = SoundState.Stopped;
        }

        public float Volume { get; set; }
        public bool IsLooped { get; set; }
        public bool IsDisposed { get; private set; }
        public SoundState State { get; private set; }

        public void Play() { State = IsLooped ? SoundState.Playing : SoundState.Stopped; }
        public void Stop() { State = SoundState.Stopped; }
        public void Dispose() { IsDisposed = true; State = SoundState.Stopped; }
    }
}
