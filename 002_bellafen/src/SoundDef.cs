using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A sound an its items played by a SoundSource.
/// </summary>
[Serializable]
public class SoundDef
{
    /// <summary>
    /// Template to load the SoundSource from.
    /// </summary>
    public SoundSourceBase template;

    /// <summary>
    /// Same as channelName in SoundSource.
    /// </summary>
    public string channelName = "Effect";
    
    /// <summary>
    /// Probabilty this sound is played. If lower than 1, there's a chance 
    /// the sound will be ignored and not play.
    /// </summary>
    public float probability = 1f;

    /// <summary>
    /// Same as the mode in SoundSource.
    /// </summary>
    public SoundItemSelection mode;

    /// <summary>
    /// Same as the syncInterval in SoundSource.
    /// </summary>
    public float syncInterval;

    /// <summary>
    /// Same as the continuous in SoundSource.
    /// </summary>
    public bool continuous;

    /// <summary>
    /// Same as the Concurrency in SoundSource.
    /// </summary>
    public SoundConcurrency concurrency;

    /// <summary>
    /// Same as the stopOnDestroy in SoundSource.
    /// </summary>
    public bool stopOnDestroy = true;

    /// <summary>
    /// Same as the volume in SoundSource.
    /// </summary>
    public float volume = 1f;

    /// <summary>
    /// Same as the randomVolume in SoundSource.
    /// </summary>
    public float randomVolume;

    /// <summary>
    /// Same as the pitch in SoundSource.
    /// </summary>
    public float pitch = 1f;

    /// <summary>
    /// Same as the randomPitch in SoundSource.
    /// </summary>
    public float randomPitch;

    /// <summary>
    /// Same as the fadeInDuration in SoundSource.
    /// </summary>
    public float fadeInDuration;

    /// <summary>
    /// Same as the fadeOuDuration in SoundSource.
    /// </summary>
    public float fadeOutDuration;

    /// <summary>
    /// The clips that make up the sound.
    /// </summary>
    public List<SoundItem> items = new List<SoundItem>();
    
    /// <summary>
    /// Stradegies of how to select the next item to play.
    /// </summary>
    public enum SoundItemSelection
    {
        /// <summary>
        /// Play clips one after another.
        /// </summary>
        Sequential,
        
        /// <summary>
        /// Random clip each loop.
        /// </summary>
        Random,
        
        /// <summary>
        /// Random clip each loop, but not the same as played previously.
        /// </summary>
        PartialRandom,
        
        /// <summary>
        /// Always play the first item.
        /// </summary>
        FirstOnly,
    }
    
    // ------------------------------------------------------ //
    
    /// <summary>
    /// Same as the class SoundItem in class SoundSource, outsourced for reusage.
    /// </summary>
    [Serializable]
    public class SoundItem : IPlaylistItem
    {
        /// <summary>
        /// Wheter this item is enabled or shouldn't play.
        /// </summary>
        public bool enabled = true;

        /// <summary>
        /// Clip that is played.
        /// </summary>
        public AudioClip clip;
        
        /// <summary>
        /// An additional volume multiplier for this clip.
        /// </summary>
        public float volume = 1f;
        
        /// <summary>
        /// An additional pitch multiplier for this clip.
        /// </summary>
        public float pitch = 1f;

        /// <summary>
        /// Additional probability for the playback of the item.
        /// </summary>
        public float probability = 1f;
        
        /// <summary>
        /// Delay in seconds before starting the playback of the clip.
        /// </summary>
        public float startDelay;
        
        /// <summary>
        /// Delay in seconds after playing the clip until the next item is played.
        /// </summary>
        public float endDelay;

        /// <summary>
        /// Offset the start of the soundclip by this many seconds.
        /// </summary>
        public float startTrim;

        /// <summary>
        /// Cut off the end of the soundclip this many seconds before the end. 
        /// </summary>
        public float endTrim;

        /// <summary>
        /// Time over which to fade this clip in.
        /// </summary>
        public float fadeIn;

        /// <summary>
        /// Time over which to fade this clip out.
        /// </summary>
        public float fadeOut;

        // Implement IPlaylistItem
        /// <inheritdoc />
        public float Probability {
            get {
                // A disabled item or one without a clip reports 0, which makes Advance skip it and
                // HasEnabledItems ignore it.
                return enabled && clip != null ? probability : 0;
            }
        }

        /// <summary>
        /// Wheter this item does not differ from the default values.
        /// </summary>
        public bool Unchanged()
        {
            // Exact float comparison, so any value even slightly off a default counts as changed.
            return volume == 1 && pitch == 1 && probability == 1
                && startDelay == 0 && endDelay == 0
                && startTrim == 0 && endTrim == 0
                && fadeIn == 0 && fadeOut == 0;
        }

        /// <summary>
        /// Compare to another sound item.
        /// </summary>
        public bool Equals(SoundItem other)
        {
            if(other == null) {
                return false;
            }

            // Clip is compared with the UnityEngine.Object operator, so two destroyed clips
            // compare equal.
            return enabled == other.enabled && clip == other.clip
                && volume == other.volume && pitch == other.pitch
                && probability == other.probability && startDelay == other.startDelay
                && endDelay == other.endDelay && startTrim == other.startTrim
                && endTrim == other.endTrim && fadeIn == other.fadeIn
                && fadeOut == other.fadeOut;
        }

        /// <summary>
        /// Write object to the stream.
        /// </summary>
        public static void Write(BinaryWriter stream, SoundItem obj)
        {
            // The field order here must match Read exactly; adding or reordering a field breaks
            // every stream written before.
            stream.WriteCookie("SI");
            stream.Write(obj.enabled);
            stream.WriteUnityObject(obj.clip);
            stream.Write(obj.volume);
            stream.Write(obj.pitch);
            stream.Write(obj.probability);
            stream.Write(obj.startDelay);
            stream.Write(obj.endDelay);
            stream.Write(obj.startTrim);
            stream.Write(obj.endTrim);
            stream.Write(obj.fadeIn);
            stream.Write(obj.fadeOut);
        }

        /// <summary>
        /// Read obect from the stream.
        /// </summary>
        public static SoundItem Read(BinaryReader stream)
        {
            // The cookie check runs before any field is read, so a misaligned stream is caught
            // before values are misread.
            stream.VerifyCookie("SI");
            return new SoundItem() {
                enabled = stream.ReadBoolean(),
                clip = stream.ReadUnityObject<AudioClip>(),
                volume = stream.ReadSingle(),
                pitch = stream.ReadSingle(),
                probability = stream.ReadSingle(),
                startDelay = stream.ReadSingle(),
                endDelay = stream.ReadSingle(),
                startTrim = stream.ReadSingle(),
                endTrim = stream.ReadSingle(),
                fadeIn = stream.ReadSingle(),
                fadeOut = stream.ReadSingle()
            };
        }
    }
    
    // ---------------------------- //
    // SoundSource player handlers  //
    // ---------------------------- //
    
    protected Playlist<SoundItem> sharedPlaylist;
    
    /// <summary>
    /// Get a playlist to use for this sound, either a shared one or a new per playback.
    /// </summary>
    public Playlist<SoundItem> GetPlaylist()
    {
        // Checked before any playlist is built, so a sound with probability 0 or no playable item
        // never allocates or advances one.
        if(probability <= 0 || !HasEnabledItems) {
            return null;
        }
        
        Playlist<SoundItem> list = null;
        // A continuous sound gets its own playlist so two loops of it do not advance each other's
        // position or lastItem.
        if(continuous) {
            // Continuous sounds need to keep track of their playlist on their own
            list = CreatePlaylist();
        }
        else {
            // Non-continuous sounds can all share a playlist
            if(sharedPlaylist == null) {
                // Created lazily on first use and then kept, so later changes to mode are not
                // picked up by the shared playlist.
                sharedPlaylist = CreatePlaylist();
            }
            list = sharedPlaylist;
        }
        
        // Advance to first item
        if(!list.Advance()) {
            return null;
        }
        
        return list;
    }

    /// <summary>
    /// Get next item in the playlist.
    /// </summary>
    public SoundItem Next(Playlist<SoundItem> list, bool firstItem)
    {
        // Finish if we're not looping or only have one sound
        if(!firstItem && !continuous) {
            // A one-shot sound plays only its first item; only continuous sounds keep getting
            // items.
            return null;
        }
        
        // Roll to continue looping
        if(probability < 1f && UnityEngine.Random.value > probability) {
            return null;
        }
        
        // Advance playlist
        if(!list.Advance()) {
            return null;
        }
        
        return list.Current;
    }
    
    /// <summary>
    /// Create a new playlist.
    /// </summary>
    protected Playlist<SoundItem> CreatePlaylist()
    {
        switch(mode) {
            case SoundItemSelection.Sequential:
                return new Playlist<SoundItem>.Sequential(items);
            case SoundItemSelection.Random:
                return new Playlist<SoundItem>.Random(items);
            case SoundItemSelection.PartialRandom:
                return new Playlist<SoundItem>.PartialRandom(items);
            case SoundItemSelection.FirstOnly:
                return new Playlist<SoundItem>.FirstOnly(items);
            default:
                // Reached only for a mode value outside the enum, such as a cast integer read from
                // a stream.
                throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// A bool indicating wheter any enabled item exists.
    /// </summary>
    public bool HasEnabledItems {
        get {
            return items != null && items.Count > 0
                && items.Any(i => i.Probability > 0);
        }
    }
    
    /// <summary>
    /// A bool indicating if there is only one enabled item while being in continuous mode.
    /// </summary>
    /// <value><c>true</c> if single item loop; otherwise, <c>false</c>.</value>
    public bool SingleItemLoop {
        get {
            return continuous && items != null && items.Count > 0
                && items.Count(i => i.Probability > 0) == 1;
        }
    }
    
    //
    // Helpers
    //

    public float RandomVolumeSample {
        get {
            // Uniform in [-randomVolume, randomVolume]; with volume 1 and randomVolume 0.2, the
            // sample lies between 0.8 and 1.2 before the item multiplier.
            return randomVolume * UnityEngine.Random.Range(-1f, 1f);
        }
    }

    public float ItemVolume(SoundDef.SoundItem item)
    {
        // A new random sample is drawn on every call, so two calls for the same item give
        // different volumes.
        return (volume + RandomVolumeSample) * item.volume;
    }
        
    public float RandomPitchSample {
        get {
            return randomPitch * UnityEngine.Random.Range(-1f, 1f);
        }
    }
    
    public float ItemPitch(SoundDef.SoundItem item)
    {
        // Same scheme as ItemVolume: pitch 1, randomPitch 0.1 and item pitch 2 give a value
        // between 1.8 and 2.2.
        return (pitch + RandomPitchSample) * item.pitch;
    }

    /// <summary>
    /// Compare to another sound definition.
    /// </summary>
    public bool Equals(SoundDef other)
    {
        if(other == null) {
            return false;
        }
        
        bool equal = template == other.template
            && channelName == other.channelName
            && mode == other.mode
            && probability == other.probability
            && syncInterval == other.syncInterval
            && continuous == other.continuous
            && concurrency == other.concurrency
            && stopOnDestroy == other.stopOnDestroy
            && volume == other.volume
            && randomVolume == other.randomVolume
            && pitch == other.pitch
            && randomPitch == other.randomPitch
            && fadeInDuration == other.fadeInDuration
            && fadeOutDuration == other.fadeOutDuration;

        if(!equal) {
            return false;
        }

        // If either list is null, the two sounds are equal only when both are null.
        if(items == null || other.items == null) {
            return items == other.items;
        }
        
        if(items.Count != other.items.Count) {
            return false;
        }
        
        for(int i = 0; i < items.Count; i++) {
            // If items[i] is null and the other is also null, the right-hand side calls Equals on
            // null and throws.
            if(items[i] == null && other.items[i] != null || !items[i].Equals(other.items[i])) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Write object to the stream.
    /// </summary>
    public static void Write(BinaryWriter stream, SoundDef obj)
    {
        // Enums are written as int, so renumbering SoundItemSelection or SoundConcurrency changes
        // the meaning of saved data.
        stream.WriteCookie("SD");
        stream.WriteUnityObject(obj.template);
        stream.Write(obj.channelName);
        stream.Write((int) obj.mode);
        stream.Write(obj.probability);
        stream.Write(obj.syncInterval);
        stream.Write(obj.continuous);
        stream.Write((int) obj.concurrency);
        stream.Write(obj.stopOnDestroy);
        stream.Write(obj.volume);
        stream.Write(obj.randomVolume);
        stream.Write(obj.pitch);
        stream.Write(obj.randomPitch);
        stream.Write(obj.fadeInDuration);
        stream.Write(obj.fadeOutDuration);
        // Items are written last and read last in Read; keep this position in step with Read.
        stream.Write(obj.items, SoundItem.Write);
    }
    
    /// <summary>
    /// Read obect from the stream.
    /// </summary>
    public static SoundDef Read(BinaryReader stream)
    {
        stream.VerifyCookie("SD");
        // Object initializer members are evaluated in written order, so this order is the stream
        // order and must mirror Write.
        return new SoundDef() {
            template = stream.ReadUnityObject<SoundSourceBase>(),
            channelName = stream.ReadString(),
            mode = (SoundItemSelection) stream.ReadInt32(),
            probability = stream.ReadSingle(),
            syncInterval = stream.ReadSingle(),
            continuous = stream.ReadBoolean(),
            concurrency = (SoundConcurrency) stream.ReadInt32(),
            stopOnDestroy = stream.ReadBoolean(),
            volume = stream.ReadSingle(),
            randomVolume = stream.ReadSingle(),
            pitch = stream.ReadSingle(),
            randomPitch = stream.ReadSingle(),
            fadeInDuration = stream.ReadSingle(),
            fadeOutDuration = stream.ReadSingle(),
            items = stream.ReadList((reader) => SoundItem.Read(reader))
        };
    }
}
