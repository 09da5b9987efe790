using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

/// <summary>
/// The sound effects in the world: each one plays from an object or a place, as loud as the effects volume
/// and its distance to the listening player allow; at most MaxSoundCount play at once.
/// </summary>
internal static class GraphicsSettings
{
    internal const int MaxSoundCount = 32;
    private const float HearingRange = 64f;

    internal static readonly Dictionary<SoundEffect, List<SoundHandle>> ActiveSounds = new Dictionary<SoundEffect, List<SoundHandle>>();

    /// <summary>One playing sound, where it comes from and how loud it was asked for.</summary>
    internal sealed class SoundHandle
    {
        internal SoundEffectInstance Instance;
        internal SceneObject Source;
        internal Vector3 Position;
        internal float Volume;
        internal float Falloff;
    }

    /// <summary>Plays a sound coming from an object; unless several may overlap, one already playing from it is left alone.</summary>
    internal static void PlayFrom(SoundEffect sound, SceneObject listener, SceneObject source, bool loop, float volume, bool overlap)
    {
        if (!overlap && Find(sound, source, null) != null)
            return;
        Start(sound, source, source.Position, Falloff(listener, source.Position, HearingRange), loop, volume);
    }

    /// <summary>Plays a sound at a place; unless several may overlap, one already playing there is left alone.</summary>
    internal static void PlayAt(SoundEffect sound, SceneObject listener, Vector3 position, bool loop, float volume, bool overlap)
    {
        if (!overlap && Find(sound, null, position) != null)
            return;
        Start(sound, null, position, Falloff(listener, position, HearingRange), loop, volume);
    }

    /// <summary>A shot: the near sound within range of the listener, the far one beyond it.</summary>
    internal static void PlayShot(SoundEffect near, SoundEffect far, SceneObject listener, Vector3 position, int range)
    {
        bool isNear = listener == null || Vector3.Distance(listener.Position, position) <= range;
        Start(isNear ? near : far, null, position, isNear ? Falloff(listener, position, range) : Falloff(listener, position, range * 2f), false, 0.5f);
    }

    /// <summary>Stops the sound coming from an object.</summary>
    internal static void StopFrom(SoundEffect sound, SceneObject source)
    {
        Stop(Find(sound, source, null));
    }

    /// <summary>Stops the sound playing at a place.</summary>
    internal static void StopAt(SoundEffect sound, Vector3 position)
    {
        Stop(Find(sound, null, position));
    }

    /// <summary>Stops every sound coming from an object.</summary>
    internal static void StopAllFrom(SceneObject source)
    {
        foreach (List<SoundHandle> list in ActiveSounds.Values)
        {
            foreach (SoundHandle handle in list.ToArray())
            {
                if (handle.Source == source)
                    Stop(handle);
            }
        }
    }

    /// <summary>Sets the playing sounds to the current effects volume.</summary>
    internal static void UpdateVolumes()
    {
        foreach (List<SoundHandle> list in ActiveSounds.Values)
        {
            foreach (SoundHandle handle in list)
                handle.Instance.Volume = MathHelper.Clamp(handle.Volume * handle.Falloff * GameSession.EffectsVolume * GameSession.MasterVolume, 0f, 1f);
        }
    }

    /// <summary>Forgets the sounds that have ended.</summary>
    internal static void Apply()
    {
        foreach (List<SoundHandle> list in ActiveSounds.Values)
        {
            foreach (SoundHandle handle in list.ToArray())
            {
                if (handle.Instance.IsDisposed || handle.Instance.State == SoundState.Stopped)
                    Stop(handle);
            }
        }
    }

    /// <summary>Stops every sound.</summary>
    internal static void Reset()
    {
        foreach (List<SoundHandle> list in ActiveSounds.Values)
        {
            foreach (SoundHandle handle in list)
            {
                handle.Instance.Stop();
                handle.Instance.Dispose();
            }
        }
        ActiveSounds.Clear();
    }

    private static float Falloff(SceneObject listener, Vector3 position, float range)
    {
        if (listener == null)
            return 1f;
        return MathHelper.Clamp(1f - Vector3.Distance(listener.Position, position) / range, 0f, 1f);
    }

    private static int CountPlaying()
    {
        int count = 0;
        foreach (List<SoundHandle> list in ActiveSounds.Values)
        {
            foreach (SoundHandle handle in list)
            {
                if (!handle.Instance.IsDisposed && handle.Instance.State == SoundState.Playing)
                    count++;
            }
        }
        return count;
    }

    private static void Start(SoundEffect sound, SceneObject source, Vector3 position, float falloff, bool loop, float volume)
    {
        if (sound == null || sound.IsDisposed || falloff <= 0f || CountPlaying() >= MaxSoundCount)
            return;
        SoundHandle handle = new SoundHandle { Instance = sound.CreateInstance(), Source = source, Position = position, Volume = volume, Falloff = falloff };
        handle.Instance.IsLooped = loop;
        handle.Instance.Volume = MathHelper.Clamp(volume * falloff * GameSession.EffectsVolume * GameSession.MasterVolume, 0f, 1f);
        List<SoundHandle> list;
        if (!ActiveSounds.TryGetValue(sound, out list))
        {
            list = new List<SoundHandle>();
            ActiveSounds.Add(sound, list);
        }
        list.Add(handle);
        handle.Instance.Play();
    }

    private static SoundHandle Find(SoundEffect sound, SceneObject source, Vector3? position)
    {
        List<SoundHandle> list;
        if (sound == null || !ActiveSounds.TryGetValue(sound, out list))
            return null;
        foreach (SoundHandle handle in list)
        {
            if (source != null ? handle.Source == source : handle.Source == null && handle.Position == position.Value)
                return handle;
        }
        return null;
    }

    private static void Stop(SoundHandle handle)
    {
        if (handle == null)
            return;
        handle.Instance.Stop();
        handle.Instance.Dispose();
        foreach (List<SoundHandle> list in ActiveSounds.Values)
        {
            if (list.Remove(handle))
                return;
        }
    }
}
