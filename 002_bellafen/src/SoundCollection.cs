/*
 * Looks up named Sound components on one target and plays them through the shared source pool,
 * tracking which sources each Sound has running. The name table is built lazily by Refresh from
 * the target's own transform and then each direct child, and later entries with the same name
 * replace earlier ones. Play picks a playlist, applies the sound's concurrency rule against its
 * tracked sources, then borrows a source via Sound.GetSource. The FinishedPlaying handler drops
 * that source from the tracking list and returns it to the pool, which is what lets IsPlaying fall
 * back to false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundCollection
{
    protected MonoBehaviour target;

    protected Dictionary<string, Sound> sounds;
    protected Dictionary<Sound, List<ISoundSource>> sources = new Dictionary<Sound, List<ISoundSource>>();

    public SoundCollection(MonoBehaviour target)
    {
        this.target = target;
    }

    // ------------------------------------------------- //
    //                   Shared                          //
    // ------------------------------------------------- //

    public void Refresh()
    {
        // Names match case-insensitively, so "Hit" and "hit" share one entry; the table is rebuilt
        // only here, so components added or enabled later stay unseen until Refresh is called
        // again.
        sounds = new Dictionary<string, Sound>(StringComparer.OrdinalIgnoreCase);

        RefreshFrom(target.transform);
        
        foreach(Transform child in target.transform) {
            RefreshFrom(child);
        }
    }

    public Sound GetSound(string name)
    {
        // The first query of any kind triggers the initial Refresh.
        if(sounds == null) {
            Refresh();
        }

        if(!sounds.ContainsKey(name)) {
            return null;
        }

        return sounds[name];
    }

    public bool HasSound(string name)
    {
        if(sounds == null) {
            Refresh();
        }

        return sounds.ContainsKey(name);
    }

    public IEnumerable<string> AllSounds()
    {
        if(sounds == null) {
            Refresh();
        }

        return sounds.Keys;
    }

    // ------------------------------------------------- //
    //                Sound Playing                      //
    // ------------------------------------------------- //

    public ISoundSource Play(string name)
    {
        var soundObject = GetSound(name);
        if(soundObject == null) {
            return null;
        }

        var sound = soundObject.sound;

        // Get list of items to play
        var list = sound.GetPlaylist();
        // The playlist is fetched, and for non-continuous sounds its shared copy advanced, before
        // the concurrency check, so a play refused below still moves that playlist on.
        if(list == null) {
            return null;
        }

        if(sound.concurrency != SoundConcurrency.Parallel && IsPlaying(soundObject)) {
            if(sound.concurrency == SoundConcurrency.StopFormer) {
                Stop(soundObject);
            }
            else {
                return null;
            }
        }
        
        var source = Sound.GetSource(target, sound.template);

        if(!sources.ContainsKey(soundObject)) {
            sources[soundObject] = new List<ISoundSource>();
        }
        sources[soundObject].Add(source);

        source.FinishedPlaying += (sender, args) => {
            // Removal here is what empties the per-Sound list that IsPlaying checks.
            sources[soundObject].Remove(source);
            Sound.ReturnSource(sound.template, source);
        };

        source.Name = string.Format("{1} playing on {0}", target.name, name);
        source.Play(sound, list);

        return source;
    }

    protected void Stop(Sound sound)
    {
        if(!sources.ContainsKey(sound)) {
            return;
        }

        // Iterates over a copy in case stopping a source fires FinishedPlaying, whose handler
        // removes it from this list.
        foreach(var source in sources[sound].ToArray()) {
            source.Stop(sound.sound, false);
        }
    }

    public void Stop(string name)
    {
        var sound = GetSound(name);
        if(sound == null) {
            return;
        }

        Stop(sound);
    }

    public void StopAll()
    {
        foreach(var source in sources.Keys) {
            Stop(source);
        }
    }

    protected bool IsPlaying(Sound sound)
    {
        if(!sources.ContainsKey(sound)) {
            return false;
        }

        return sources[sound].Count > 0;
    }

    public bool IsPlaying(string name)
    {
        var sound = GetSound(name);
        if(sound == null) {
            return false;
        }

        return IsPlaying(sound);
    }

    // ------------------------------------------------- //
    //                   Helpers                         //
    // ------------------------------------------------- //

    /// <summary>
    /// Collects the sounds on the given transform.
    /// </summary>
    /// <param name="target">Transform to collect the sounds from.</param>
    protected void RefreshFrom(Transform target)
    {
        Sound[] sounds = target.GetComponents<Sound>();
        foreach(Sound sound in sounds) {
            if(!sound.enabled || !sound.gameObject.activeInHierarchy) {
                continue;
            }
            
            // The whole soundName string is the key, without the splitting that Sound.SoundNames
            // applies.
            if(!string.IsNullOrEmpty(sound.soundName)) {
                this.sounds[sound.soundName] = sound;
            }
        }
    }
}
