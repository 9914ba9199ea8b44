/*
 * Abstract MonoBehaviour base for sound sources: subclasses implement playback, fading, stopping
 * and state queries, while the base supplies cloning, positioning, activation, event raising and a
 * volume curve. StartedPlaying is static and shared by every source, but FinishedPlaying belongs
 * to each instance and is cleared once it fires, so listeners must subscribe again for each play.
 */
using System;

using UnityEngine;

public abstract class SoundSourceBase : MonoBehaviour, ISoundSource
{
    public UnityEngine.MonoBehaviour Host { get { return this; } }
    public string Name { get { return name; } set { name = value; } }
    public bool IsDontDestroyOnLoad { get; set; }

    public static event EventHandler<StartedPlayingEventArgs> StartedPlaying;
    public event EventHandler<FinishedPlayingEventArgs> FinishedPlaying;

    public abstract SoundDef Sound { get; }
    public abstract SoundDef.SoundItem Item { get; }
    public abstract float Volume { get; }
    public abstract float Pitch { get; }
    public abstract void Play(SoundDef playSound, float volume = 1.0f, float pitch = 1.0f);
    public abstract void Play(SoundDef playSound, Playlist<SoundDef.SoundItem> playlist, float volume = 1.0f, float pitch = 1.0f);
    public abstract void Play(SoundDef.SoundItem playItem, string playChannel = null, float volume = 1.0f, float pitch = 1.0f);
    public abstract bool PlayNext();
    public abstract void FadeIn(float duration);
    public abstract void Stop(bool skipFadeOut = false);
    public abstract void Stop(SoundDef.SoundItem stopItem, bool skipFade = false);
    public abstract void Stop(SoundDef stopSound, bool skipFade = false);
    public abstract void FadeOut(float duration, bool stop);
    public abstract bool IsPlaying();
    public abstract bool IsPlaying(SoundDef.SoundItem checkItem);
    public abstract bool IsPlaying(SoundDef checkSound);

    public ISoundSource Instantiate()
    {
        // Clones this component through Containers.CreateInstance and returns the copy as an
        // ISoundSource.
        return Containers.CreateInstance<SoundSourceBase>(this, Containers.None);
    }

    public void SetPosition(Transform target)
    {
        // Unity's parent setter keeps the world position, so a null target detaches the source and
        // leaves it where it was.
        transform.parent = target;
        if (target != null)
        {
            transform.localPosition = Vector3.zero;
        }
    }

    public void SetPosition(Transform target, Vector3 localOffset)
    {
        transform.parent = target;
        // Without a null check here, a null target makes the offset a world position.
        transform.localPosition = localOffset;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    protected static void TriggerStartedPlaying(ISoundSource sender, SoundDef sound, SoundDef.SoundItem item, float volume, float pitch)
    {
        if (StartedPlaying != null)
        {
            StartedPlaying(sender, new StartedPlayingEventArgs(sound, item, volume, pitch));
        }
    }

    protected void TriggerFinishedPlaying(bool stopped, bool fadeSkipped)
    {
        if (FinishedPlaying != null)
        {
            FinishedPlaying(this, new FinishedPlayingEventArgs(stopped, fadeSkipped));
            // Clearing the handlers means each subscription fires at most once.
            FinishedPlaying = null;
        }
    }

    /// <summary>
    /// Defaults to false; subclasses may override.
    /// </summary>
    public virtual bool IsOverGameTime() { return false; }

    public static float FadeVolume(float linearVolume)
    {
        // The exponential curve maps 1.0 to about 1.0 (0.0031623 × e^5.757 ≈ 1) and 0.5 to about
        // 0.056.
        float vol = 0.0031623f * Mathf.Exp(linearVolume * 5.757f);
        // Below 0.1 the curve is also scaled linearly, so 0 gives 0 and not 0.0031623; 0.05 gives
        // about 0.0021.
        if (linearVolume < 0.1f)
        {
            vol *= linearVolume * 10.0f;
        }
        return vol;
    }
}
