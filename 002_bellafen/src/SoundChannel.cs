using UnityEngine;
using System.Collections.Generic;
using Bellafen.Tweener;
using System;

/// <summary>
/// Assignes a volume channel to the GameObject. Sounds will look for the closest
/// SoundChannel up in the hierarchy and multiply it's volume with the channel volume.
/// </summary>
public class SoundChannel : MonoBehaviour
{
    /// <summary>
    /// The volume multiplier for this channel and all affected sound sources.
    /// </summary>
    [Range(0f, 1f)]
    public float volume = 1f;
    
    /// <summary>
    /// Whether the channel is muted.
    /// </summary>
    public bool mute = false;

    /// <summary>
    /// The absolute volume multiplier combined from all the channels up in the hierarchy.
    /// </summary>
    public float AbsoluteVolume { get; protected set; }
    
    /// <summary>
    /// Whether the channel is muted, combining all muting up in the hierarchy.
    /// </summary>
    public bool AbsoluteMute { get; protected set; }

    /// <summary>
    /// Raised when the channel's absolute volume is changed.
    /// </summary>
    public FEventHandler<EventArgs> VolumeChanged = new FEventHandler<EventArgs>();
    
    /// <summary>
    /// Raised when the channel's muting state is changed.
    /// </summary>
    public FEventHandler<EventArgs> MuteChanged = new FEventHandler<EventArgs>();
    
    // -------------------------------------------------------- //
    
    /// <summary>
    /// Find a channel in all the loaded GameObjects.
    /// </summary>
    /// <returns><c>null</c> - if no such channel was found.</returns>
    public static SoundChannel FindChannel(string name)
    {
        // The cache is built once from the objects loaded at that time; later channels are found
        // only by the GameObject.Find fallback.
        if(channels == null) {
            channels = new Dictionary<string, SoundChannel>();
            var channelinstances = FindObjectsOfType(typeof(SoundChannel)) as SoundChannel[];
            foreach(var instance in channelinstances) {
                // When names are duplicated, the first instance found wins.
                if(channels.ContainsKey(instance.name)) {
                    continue;
                }
                channels[instance.name] = instance;
            }
        }
        
        // A cached channel destroyed by a level load is looked up again by name.
        if(channels.ContainsKey(name) && channels[name] != null) {
            return channels[name];
        }
        
        var go = GameObject.Find(name);
        if(go != null) {
            var channel = go.GetComponent<SoundChannel>();
            if(channel != null) {
                // Added under the object's name, so it is found by key lookup on later calls.
                channels[channel.name] = channel;
                return channel;
            }
        }
        
        return null;
    }

    protected static Dictionary<string, SoundChannel> channels;
    

    /// <summary>
    /// Fades specified channels to a new volume.
    /// </summary>
    public static void FadeChannels(string channels, float duration, float volume)
    {
        if(!string.IsNullOrEmpty(channels)) {
            FadeChannels(channels.SplitCommaSeparated(), duration, volume);
        }
    }

    /// <summary>
    /// Fades specified channels to a new volume.
    /// </summary>
    public static void FadeChannels(string[] channels, float duration, float volume)
    {
        if(channels != null && channels.Length > 0) {
            foreach(var channel in channels) {
                var channelObject = FindChannel(channel);
                if(channelObject != null) {
                    channelObject.FadeTo(duration, volume);
                }
            }
        }
    }

    /// <summary>
    /// Fade this channel to a new volume.
    /// </summary>
    public void FadeTo(float duration, float targetMultiplier)
    {
        // A zero duration sets the value without tweening.
        if(duration == 0f) {
            fadeVolume = targetMultiplier;
            UpdateVolume();
            return;
        }
        
        Animate.To(this, duration, "fadeVolume", targetMultiplier)
            // Use the update call and real time
            .Timing(TweenTiming.Update | TweenTiming.RealTime)
            // Only take one animation at a time. This helps make sure
            // we always fade to the intended target volume.
            .Overwrite(TweenOverwrite.Immediate)
            .OnUpdate((sender, args) => UpdateVolume());
    }
    
    /// <summary>
    /// Stops any currently playing fade
    /// </summary>
    public void StopFade()
    {
        Animate.Stop(this, "fadeVolume");
    }

    protected float fadeVolume = 1f;

    protected void Awake()
    {
        // Seeding the last values keeps Update from recomputing immediately in the first frame.
        lastVolume = volume;
        UpdateVolume();
        lastMute = mute;
        UpdateMute();

        // Set last; the setter recomputes volume and mute from the parent and subscribes to its
        // change events.
        Parent = gameObject.GetComponentInParents<SoundChannel>(false);
    }
    
    protected void Update()
    {
        if(lastVolume != volume) {
            lastVolume = volume;
            UpdateVolume();
        }
        if (lastMute != mute) {
            lastMute = mute;
            UpdateMute();
        }
    }
    
    protected void UpdateVolume()
    {
        float prevVolume = AbsoluteVolume;
        
        if(Parent != null) {
            // The fade factor goes through SoundSourceBase.FadeVolume, so fadeVolume is not used
            // as a plain multiplier.
            AbsoluteVolume = Parent.AbsoluteVolume * volume * SoundSourceBase.FadeVolume(fadeVolume);
        }
        else {
            AbsoluteVolume = volume * SoundSourceBase.FadeVolume(fadeVolume);
        }
        
        // The event fires only on an actual change, which stops redundant propagation down nested
        // channels.
        if(prevVolume != AbsoluteVolume && VolumeChanged.HasListeners) {
            VolumeChanged.Fire(this, EventArgs.Empty);
        }
    }
    
    protected void UpdateMute()
    {
        bool prevMute = AbsoluteMute;

        if(Parent != null) {
            // Muting is inherited: any muted ancestor mutes this channel regardless of its own
            // flag.
            AbsoluteMute = Parent.AbsoluteMute || mute;
        }
        else {
            AbsoluteMute = mute;
        }
        
        if(prevMute != AbsoluteMute && MuteChanged.HasListeners) {
            MuteChanged.Fire(this, EventArgs.Empty);
        }
    }

    protected void OnParentVolumeChange(object sender, EventArgs args)
    {
        UpdateVolume();
    }

    protected void OnParentMuteChange(object sender, EventArgs args)
    {
        UpdateMute();
    }

    private SoundChannel _parent;
    protected float lastVolume;
    protected bool lastMute;
    
    protected SoundChannel Parent { 
        get { return _parent; }
        set {
            // An unchanged parent returns early so handlers are not subscribed twice.
            if(_parent == value) {
                return;
            }
            
            if(_parent != null) {
                _parent.VolumeChanged -= OnParentVolumeChange;
                _parent.MuteChanged -= OnParentMuteChange;
            }
            
            _parent = value;

            if(_parent != null) {
                // Values are recomputed before subscribing, so the cached absolute values reflect
                // the new parent at once.
                UpdateVolume();
                UpdateMute();
                _parent.VolumeChanged += OnParentVolumeChange;
                _parent.MuteChanged += OnParentMuteChange;
            }
        }
    }
}
