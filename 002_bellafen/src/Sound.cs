using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Place on a gameObject to play a sound started with another object
/// called "SoundSource on gameObject".
/// 
/// The SoundSource can be obtained by calling GetSource with the current object.
/// </summary>
public class Sound : MonoBehaviour
{
    /// <summary>
    /// Name of the sound contained in this Sound object.
    /// </summary>
    public string soundName = string.Empty;

    /// <summary>
    /// The sound definition.
    /// </summary>
    public SoundDef sound = new SoundDef();

    private string[] _soundNames;

    /// <summary>
    /// List of names this sound object is registered for.
    /// </summary>
    public string[] SoundNames
    {
        get
        {
            if (_soundNames == null)
            {
                // Computed once and cached; changes to soundName after the first access are not
                // seen.
                _soundNames = soundName.Split(
                    Relations.SplitStrings,
                    StringSplitOptions.RemoveEmptyEntries
                );
            }

            return _soundNames;
        }
    }
    
    /// <summary>
    /// If true, this sound will play automatically as soon as the GameObject is enabled.
    /// </summary>
    public bool playOnEnable;
    
    protected static SoundPool pool;
    
    /// <summary>
    /// Find a sound definition related to the target by name.
    /// 
    /// This will first search on the target itself, followed by it's children.
    /// </summary>
    public static SoundDef FindSound(MonoBehaviour target, string name)
    {
        if (target == null)
        {
            return null;
        }

        SoundDef result = FindSoundInternal(target.transform, name);
        if (result != null)
        {
            return result;
        }

        // Only direct children are searched, not deeper descendants.
        foreach (Transform child in target.transform)
        {
            result = FindSoundInternal(child, name);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Find a sound definition by name on the components of the given transform.
    /// </summary>
    protected static SoundDef FindSoundInternal(Transform target, string name)
    {
        Sound[] sounds = target.GetComponents<Sound>();
        foreach(Sound sound in sounds) {
            // Disabled components and inactive objects are skipped, so the same name can resolve
            // to a different Sound as objects toggle.
            if(!sound.enabled || !sound.gameObject.activeInHierarchy) {
                continue;
            }

            // Case-insensitive match against each registered name, so a name matches whichever
            // entry of the split list it equals.
            if(sound.SoundNames.Contains(name, StringComparer.OrdinalIgnoreCase)) {
                return sound.sound;
            }
        }

        return null;
    }

    /// <summary>
    /// Get the available source instance for this MonoBehaviour.
    /// </summary>
    public static ISoundSource GetSource(MonoBehaviour target, ISoundSource template)
    {
        if (pool == null) {
            // The pool is found or created once and cached in a static field; if that object is
            // destroyed, the destroyed reference remains.
            pool = UnityEngine.Object.FindObjectOfType(typeof(SoundPool)) as SoundPool;
            if(pool == null) {
                GameObject go = new GameObject("SoundPool");
                pool = go.AddComponent<SoundPool>();
            }
        }

        ISoundSource source = pool.Get(template);
        source.Name = string.Format("SoundSource on {0}", target.name);
        source.SetPosition(target.transform);

        return source;
    }

    public static void ReturnSource(ISoundSource template, ISoundSource instance)
    {
        // Assumes GetSource already created the pool; calling this first throws on the null pool.
        pool.Return(template, instance);
    }
    
    /// <summary>
    /// Play the sound with the passed name.
    /// </summary>
    /// <returns>The SoundSource the sound is played on.</returns>
    /// <param name="target">The MonoBehaviour the play request originates from.</param>
    /// <param name="name">Name of the sound to play.</param>
    public static ISoundSource Play(MonoBehaviour target, string name, float volume = 1f, float pitch = 1f)
    {
        SoundDef def = FindSound(target, name);
        if(def == null) {
            return null;
        }
        
        return Play(target, def, volume, pitch);
    }
    
    /// <summary>
    /// Play the passed sound definition.
    /// </summary>
    /// <returns>The SoundSource the sound is played on.</returns>
    /// <param name="target">The MonoBehaviour the play request originates from.</param>
    /// <param name="sound">The sound definition to play.</param>
    public static ISoundSource Play(MonoBehaviour target, SoundDef sound, float volume = 1f, float pitch = 1f)
    {
        // Sounds other than Parallel check only SoundSourceBase components on direct children of
        // the target.
        if(sound.concurrency != SoundConcurrency.Parallel && IsPlaying(target, sound)) {
            if(sound.concurrency == SoundConcurrency.StopFormer) {
                Stop(target, sound);
            }
            else {
                return null;
            }
        }
        
        // Get list of items to play
        Playlist<SoundDef.SoundItem> list = sound.GetPlaylist();
        if(list == null) {
            return null;
        }
        
        ISoundSource source = GetSource(target, sound.template);
        source.Play(sound, list, volume, pitch);
        // The handler is added after Play starts; a source that finishes synchronously inside Play
        // is not returned to the pool.
        source.FinishedPlaying += (sender, args) => {
                ReturnSource(sound.template, source);
			};
        
        return source;
    }
    
    /// <summary>
    /// Stop playback of the given sound on the passed MonoBehaviour.
    /// </summary>
    public static void Stop(MonoBehaviour target, string name)
    {
        SoundDef def = FindSound(target, name);
        if(def == null) {
            return;
        }
        
        Stop(target, def);
    }
    
    /// <summary>
    /// Stop playback of the given sound on the passed MonoBehaviour.
    /// </summary>
    public static void Stop(MonoBehaviour target, SoundDef sound)
    {
        foreach(Transform child in target.transform) {
            var source = child.GetComponent<SoundSourceBase>();
            if(source != null) {
                source.Stop(sound, false);
            }
        }
    }

    /// <summary>
    /// Returns a bool indicating whether the passed sound is already playing.
    /// </summary>
    public static bool IsPlaying(MonoBehaviour target, string name)
    {
        SoundDef def = FindSound(target, name);
        if(def == null) {
            return false;
        }
        
        return IsPlaying(target, def);
    }

    /// <summary>
    /// Returns a bool indicating whether the passed sound is already playing.
    /// </summary>
    public static bool IsPlaying(MonoBehaviour target, SoundDef sound)
    {
        foreach(Transform child in target.transform) {
            var source = child.GetComponent<SoundSourceBase>();
            if(source != null && source.IsPlaying(sound)) {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Play the sound of this object on the currently assigned object.
    /// </summary>
    public ISoundSource Play(float volume = 1f, float pitch = 1f)
    {
        // Passes this as the target, so concurrency checks and Stop look at this object's own
        // children.
        return Play(this, transform.position, volume, pitch);
    }

    /// <summary>
    /// Play the sound of this object on the given MonoBehaviour at the given position.
    /// </summary>
    public ISoundSource Play(MonoBehaviour target, Vector3 position, float volume = 1f, float pitch = 1f)
    {
        // This check is repeated inside the static Play; after StopFormer has stopped the former
        // sound, the second check finds nothing playing.
        if(sound.concurrency != SoundConcurrency.Parallel && IsPlaying(target, sound)) {
            if(sound.concurrency == SoundConcurrency.StopFormer) {
                Stop(target, sound);
            }
            else {
                return null;
            }
        }
        
        ISoundSource source = Play(target, sound, volume, pitch);

        if (source != null)
        {
            source.SetPosition(position);

            if (!string.IsNullOrEmpty(soundName))
            {
                // Runs after the static Play has already set a default name, so it replaces that
                // name.
                source.Name = string.Format("{0} playing on {1}", soundName, target.name);
            }
        }

        return source;
    }

    /// <summary>
    /// Stop the sound of this object on the currently assigned object. 
    /// </summary>
    public void Stop()
    {
        Stop(this, sound);
    }

    /// <summary>
    /// Stop the sound of this object on the given MonoBehaviour.
    /// </summary>
    public void Stop(MonoBehaviour target)
    {
        Stop(target, sound);
    }
    
    protected virtual void OnEnable()
    {
        if(playOnEnable) {
            Play();
        }
    }
}
