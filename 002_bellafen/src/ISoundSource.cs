using System;
using UnityEngine;

/// <summary>
/// A pooled sound emitter as the sound system hands it out (SoundSourceBase and its subclasses).
/// </summary>
public interface ISoundSource
{
    /// <summary>
    /// The component the source lives on; its transform places the sound.
    /// </summary>
    MonoBehaviour Host { get; }
    string Name { get; set; }
    bool IsDontDestroyOnLoad { get; set; }

    event EventHandler<FinishedPlayingEventArgs> FinishedPlaying;

    void Play(SoundDef playSound, Playlist<SoundDef.SoundItem> playlist, float volume = 1.0f, float pitch = 1.0f);
    void Stop(bool skipFadeOut = false);
    void Stop(SoundDef stopSound, bool resetSource = false);
    void FadeOut(float duration, bool stop);
    bool IsOverGameTime();

    ISoundSource Instantiate();
    void SetPosition(Transform target);
    void SetPosition(Vector3 position);
    void SetActive(bool active);
}
