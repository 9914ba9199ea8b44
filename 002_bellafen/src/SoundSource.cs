using System;
using System.Linq;
using UnityEngine;
using Bellafen.Tweener;

/// <summary>
/// Component used to play sound.
/// 
/// You shouldn't instantiate this directly. Instead, create a prefab with the
/// setup you want, possibly adding Unity's AudioSource component, then pass this
/// prefab as a template to the <see cref="Sound.Play"/> on first use.
/// 
/// #### Prefab Setup
/// 
/// You should not add an <see cref="AudioSource"/> to the object the SoundSource is attached to.
/// This component will inspect the hierarchy below itself to find the <see cref="AudioSource"/>
/// component to use. The hierarchy is inspected depth-first and the first child containing an
/// <see cref="AudioSource"/> component will be used.
/// 
/// It will create another <see cref="AudioSource"/> to be able to schedule
/// sounds one after the other.
/// 
/// You can also optionally add a custom <see cref="ISoundFade"/> implementation as a
/// component on the AudioSource's GameObject. If none is found, one will be added automatically.
/// 
/// #### Instantiation
/// 
/// You can also create a template like this:
/// 
/// <code>
/// var template = new GameObject("Sound Source Template");
/// template.AddComponent<AudioSource>();
/// var source = template.AddComponent<SoundSource>();
/// </code>
/// </summary>
public class SoundSource : SoundSourceBase
{
	#region Public Properties (not accessible through interface)

    /// <summary>
	/// Volume multiplier.
	/// 
	/// This value also takes in account the current sound's volume
	/// and the channel's.
	/// </summary>
	protected float sourceVolume = 1f;

	/// <summary>
	/// Volume multiplied, used for fades.
	/// </summary>
	protected float fadeVolume = 1f;

	/// <summary>
	/// Minimum gap that is forced between scheduled
	/// sounds.
	/// 
	/// This is necessary because AudioSource seems to have a
	/// resolution that is a bit lower. Gaps that are too small
	/// can create additional buzzing noises.
	/// </summary>
	protected const double minScheduleGap = 1;

	#endregion

    #region External API

	public override void Play(SoundDef playSound, float volume = 1,
	                 float pitch = 1)
	{
		Play(playSound, null, null, null, volume, pitch);
	}

	public override void Play(SoundDef playSound,
	                 Playlist<SoundDef.SoundItem> playlist,
	                 float volume = 1, float pitch = 1)
	{
		Play(playSound, null, playlist, null, volume, pitch);
	}

	public override void Play(SoundDef.SoundItem playItem,
	                 string playChannel = null,
	                 float volume = 1, float pitch = 1)
	{
		Play(null, playItem, null, playChannel, volume, pitch);
	}

	public override void Stop(bool skipFadeOut = false)
	{
		// A fade duration of zero or no sound definition means there is nothing to fade, so
		// playback ends at once.
		if (skipFadeOut || sound == null || sound.fadeOutDuration == 0) {
			FinishPlaying(true, true);
		} else {
			FadeOut(sound.fadeOutDuration, true);
		}
	}

	public override void Stop(SoundDef.SoundItem stopItem,
	                 bool skipFade = false)
	{
		// Only the item on the current schedule counts; an item already scheduled next on the
		// other source does not match.
		if (stopItem == null || schedules == null
		    || schedules[currentSchedule].item != stopItem)
		{
			return;
		}
		
		Stop(skipFade);
	}

	public override void Stop(SoundDef stopSound, bool skipFade = false)
	{
		if (stopSound == null || sound != stopSound) {
			return;
		}
		
		Stop(skipFade);
	}

	/// <summary>
	/// Check wether the given <paramref name="checkItem"/> is
	/// currently playing.
	/// 
	/// You should use <see cref="Sound.IsPlaying"/> on the parent instance
	/// instead of using this method.
	/// </summary>
	/// <returns><c>true</c> if this instance is playing the specified item; otherwise, <c>false</c>.</returns>
	/// <param name="checkItem">Item.</param>
	public override bool IsPlaying(SoundDef.SoundItem checkItem)
	{
		return checkItem != null && isPlaying
			&& schedules != null
			&& schedules[currentSchedule].item == checkItem;
	}

	/// <summary>
	/// Check wether the source is currently playing the
	/// given sound.
	/// 
	/// You should use <see cref="Sound.IsPlaying"/> on the parent instance
	/// instead of using this method.
	/// </summary>
	/// <returns><c>true</c> if this instance is playing the specified sound; otherwise, <c>false</c>.</returns>
	/// <param name="checkSound">Sound.</param>
	public override bool IsPlaying(SoundDef checkSound)
	{
		return checkSound != null && sound == checkSound && isPlaying;
	}

	public override bool IsPlaying()
	{
		return isPlaying;
	}

	public override void FadeIn(float duration)
	{
		if (!isPlaying) {
			return;
		}
		// Menu timing is used for the fade, and every step reapplies the full volume product
		// rather than setting the source volume directly.
		Animate.To<float>(this, duration, "fadeVolume", 1)
			.Timing(TweenTiming.Menu)
			.Ease(Easing.Linear)
			.OnUpdate((sender, args) => UpdateVolume());
	}
	
	public override void FadeOut(float duration, bool stop)
	{
		if (!isPlaying) {
			return;
		}
		
		Animate.To<float>(this, duration, "fadeVolume", 0)
			.Timing(TweenTiming.Menu)
			.Ease(Easing.Linear)
			.OnUpdate((sender, args) => UpdateVolume())
			.OnComplete((sender, args) => {
				// A fade that is interrupted or replaced must not stop playback; only a completed
				// fade does.
				if (stop && args.CompletedBy == TweenCompletedBy.Complete) {
					Stop(true);
				}
			});
	}

	public void StopFade()
	{
		Animate.Stop(this, "fadeVolume");
	}
	
	#endregion

	#region Playback

	protected bool isPlaying;
	protected SoundDef sound;
	protected Playlist<SoundDef.SoundItem> playlist;
	protected bool firstItem;
	protected SoundDef.SoundItem nextItem;
	protected float sourcePitch;

	public override SoundDef Sound { get { return sound; } }
	public override SoundDef.SoundItem Item { get { return schedules == null ? null : schedules[currentSchedule].item; } }
	public override float Volume { get { return sourceVolume; } }
	public override float Pitch { get { return sourcePitch; } }

	/// <summary>
	/// Schedules the next item of the current sound after the one playing.
	/// </summary>
	public override bool PlayNext() { return UpdateSchedule(); }

	/// <summary>
	/// Holds internal data about how a sound is scheduled on an
	/// <see cref="AudioSource"/> and returns its state back to
	/// its defaults to enable reusing the schedule.
	/// </summary>
	protected class ScheduledItem
	{
		public AudioSource source;
		public ISoundFade fader;

		public SoundDef.SoundItem item;
		public float deltaVolume;
		public float deltaPitch;

		public bool corrected;
		public float startPosition;
		public double startTime;
		public double endTime;

		public void Reset ()
		{
			source.Stop();
			fader.StopFade();
			item = null;
			deltaVolume = 0;
			deltaPitch = 0;
			corrected = false;
			startPosition = 0;
			startTime = 0;
			endTime = 0;
		}
	}

	/// <summary>
	/// Schedules containing all audio sources together with
	/// infos on how the playback is scheduled on this source.
	/// </summary>
	protected ScheduledItem[] schedules;
	
	/// <summary>
	/// Index in the schedules of the schedule currently
	/// playing or last played.
	/// </summary>
	protected int currentSchedule;
	
	/// <summary>
	/// Gets the next schedule.
	/// </summary>
	/// <value>The next schedule.</value>
	protected int NextSchedule {
		get {
			// With two schedules this alternates 0, 1, 0, 1.
			return (currentSchedule + 1) % schedules.Length;
		}
	}

	private SoundChannel _channel;
	protected SoundChannel Channel {
		get {
			return _channel;
		}
		// Unsubscribing from the old channel first keeps a pooled source from reacting to channels
		// it no longer plays in.
		set {
			if (_channel == value) {
				return;
			}
			if (_channel != null) {
				_channel.VolumeChanged -= OnChannelVolumeChange;
				_channel.MuteChanged -= OnChannelMuteChange;
			}
			_channel = value;
			if (_channel != null) {
				UpdateVolume();
				UpdateMute();
				_channel.VolumeChanged += OnChannelVolumeChange;
				_channel.MuteChanged += OnChannelMuteChange;
			}
		}
	}

	/// <summary>
	/// Checks if the instance is valid, that is it has not been destroyed
	/// and if itself and all child AudioSource are enabled.
	/// </summary>
	/// <returns><c>true</c>, if valid was ised, <c>false</c> otherwise.</returns>
	protected bool IsValid ()
	{
		// Templates are disabled in Awake and have no schedules, so checking enabled first also
		// keeps the All call from running on them.
		var isValid = gameObject.activeInHierarchy
			&& enabled
			&& schedules.All(s => s.source.enabled);

		return isValid;
	}

	/// <summary>
	/// Plays a `SoundDef`.
	/// 
	/// You can either pass a static `SoundDef`, a specific `SoundItem` and an existing
	/// <see cref="Playlist"/> that is used to choose the next sound.
	/// 
	/// This will stop playing any sound this source has already started playing.
	/// </summary>
	/// 
	/// <param name="playSound">
	/// Sound definition to play.
	/// 
	/// If this is <c>null</c>, only the playback of <paramref name="playItem"/> is
	/// possible, and <paramref name="list"/> is not used.
	/// </param>
	/// 
	/// <param name="playItem">
	/// Sound item to play.
	/// 
	/// This will override the selection made by the sound definition (i.e. possible
	/// elements to play, fades and cross-fades).
	/// 
	/// If this is <c>null</c>, the next item is selected according to <paramref name="playSound"/>.
	/// </param>
	/// 
	/// <param name="list">
	/// Playlist to use to select next sound item when <paramref name="playItem"/>
	/// is <c>null</c>.
	/// 
	/// If this is <c>null</c>, a new playlist will be created using `SoundDef.GetPlaylist`.
	/// </param>
	/// 
	/// <param name="channel">
	/// Channel to play in. If this is <c>null</c>, <paramref name="playSound"/>'s
	/// channel or the default channel is used.
	/// 
	/// If this value is not <c>null</c>, it will always be used, regardless of
	/// channel set in <paramref name="playSound"/>'s.
	/// </param>
	/// 
	/// <param name="volume">
	/// Volume multiplier. This multiplies all the other volumes.
	/// 
	/// The done by a multiplication is important to consider when using
	/// scripts to fade this volume. Fade the original volume and set the
	/// volume on the instance instead of fading this directly, as the other
	/// multipliers might be removed after some time and the instance goes out
	/// of sync.
	/// </param>
	/// 
	/// <param name="pitch">
	/// Pitch multiplier. This multiplies all the other pitches.
	/// </param>
	protected void Play (SoundDef playSound, SoundDef.SoundItem playItem,
	                   Playlist<SoundDef.SoundItem> list,
	                   string channel, float volume = 1, float pitch = 1)
	{
		// Invalid instances or calls with nothing to play are ignored without raising
		// FinishedPlaying.
		if (!IsValid() || (playSound == null && playItem == null)) {
	    	return;
	    }

	    if (isPlaying) {
	    	// Finishing resets all state and raises FinishedPlaying for the previous sound before
	    	// the new one is set up.
	    	FinishPlaying(true);
	    }

	    isPlaying = true;
	    sound = playSound;
	    sourceVolume = volume;
	    sourcePitch = pitch;

	    // Choose the next item
	    // (we pick the item now, so that IsPlaying returns the correct item
	    // as soon as Play/PlayItem is called, even though the actual playback
	    // is delayed by a frame so that AudioSource gets the right time for
	    // its scheduling code).
	    if (list != null) {
	    	playlist = list;
	    	nextItem = playlist.Current;
	    } else if (playItem != null) {
	    	nextItem = playItem;
	    } else {
	    	firstItem = true; // This will advance the playlist in AdvancePlayback
	    }

	    // Get channel
	    if (string.IsNullOrEmpty(channel) && sound != null) {
	    	channel = sound.channelName;
	    }

	    // Note: we call FindChannel even if the target channel is null
	    // as null is also the default value for SoundChannel
    	Channel = SoundChannel.FindChannel(channel);

    	// Fades fadeVolume from 0 towards 1.
    	if (sound != null && sound.fadeInDuration > 0) {
			fadeVolume = 0;
			FadeIn(sound.fadeInDuration);
		}

	    // Play sound
	    if (!UpdateSchedule()) {
			// Nothing could be scheduled, so the source resets itself immediately instead of
			// idling as playing.
			FinishPlaying(true);
		}
	}

	/// <summary>
	/// Select the next sound item.
	/// </summary>
	/// <returns><c>true</c> if the next item to play is was selected, <c>false</c> otherwise.</returns>
	protected bool AdvancePlaylist ()
	{
		if (sound == null) {
			return false;
	    }

	    if (playlist == null) {
	    	playlist = sound.GetPlaylist();
	    	if (playlist == null) {
				return false;
	    	}
	    }

		// The firstItem flag lets the sound definition choose its starting item; it is consumed by
		// the first advance only.
		nextItem = sound.Next(playlist, firstItem);
		firstItem = false;

		return nextItem != null;
	}

	/// <summary>
	/// Schedules the next <see cref="SoundDef.SoundItem"/> with an
	/// <see cref="AudioSource"/>.
	/// 
	/// The second AudioSource is used to schedule the following item
	/// right after the current one.
	/// </summary>
	/// <returns><c>true</c> if the item was scheduled successfully
	/// or pending, <c>false</c> on error.</returns>
	protected bool UpdateSchedule()
	{
		if (sound == null && nextItem == null) {
			return false;
		}

		// `sound` is null when a SoundItem is played directly,
		// then we just need to schedule the item
		if (sound == null) {
			// A directly played item is scheduled once, on the current source, with no follow-up.
			ScheduleItem(schedules[currentSchedule], nextItem, -1);
			nextItem = null;
			return true;
		}

		// Check if there is already a source ready to schedule
		var nextSchedule = NextSchedule;
		// The following slot is occupied, so this call has nothing to add.
		if (schedules[nextSchedule].source.isPlaying) {
			// This can happen when the subclass triggers an update,
			// but scheduling has already been triggered with Unity's
			// Update method or vice versa.
			return false;
		}

		// Advance playlist if nextItem is empty
		if (nextItem == null && !AdvancePlaylist()) {
			return false;
		}

		// If the current one is playing, schedule the next one after it
		if (schedules[currentSchedule].source.isPlaying) {
			// Gapless chaining: the next clip starts at the current schedule's end time including
			// its end delay.
			ScheduleItem(schedules[nextSchedule],
			    nextItem, schedules[currentSchedule].endTime);
	    	// Prefetches the item after that, so Update has one ready when this schedule becomes
	    	// current.
	    	AdvancePlaylist();
	    	return true;
		}

		// Schedule the next sound
		ScheduleItem(schedules[currentSchedule], nextItem);
	    
		if (sound.SingleItemLoop) {
			// Special case when a single clip is playing in a loop, `nextItem` will
			// stay the same sound item. In that case, we just schedule it on the
			// first AudioSource with loop on.
			schedules[currentSchedule].source.loop = true;
			nextItem = null;
		} else if (AdvancePlaylist()) {
			// We schedule the next clip after the one currently being scheduled
			ScheduleItem(schedules[nextSchedule], nextItem,
			    schedules[currentSchedule].endTime);
			AdvancePlaylist();
		}

		return true;
    }

    /// <summary>
    /// Schedule a sound item on one of the AudioSources this instance has.
    /// </summary>
    /// <param name="schedule">Schedule to use.</param>
    /// <param name="item">Sound item to schedule.</param>
    /// <param name="startTime">
    /// AudioSettings.dspTime at which the item should start playing.
    /// Pass -1 if the item should start playing as soon as possible.
    /// </param>
    protected void ScheduleItem(ScheduledItem schedule, SoundDef.SoundItem item, double startTime = -1)
    {
    	schedule.item = item;
		schedule.source.clip = item.clip;
		UpdatePitch(schedule);

		// Convert the item timings to actual time, taking into account
		// that the source is resampled by its pitch.
		var sourcePitch = schedule.source.pitch;
		// Times shrink with higher pitch: a 4 s clip at pitch 2 plays for 2 s, and a 1 s trim
		// becomes 0.5 s.
		var clipLength = (double) item.clip.length / sourcePitch;
		var startTrim = (double) item.startTrim / sourcePitch;
		var endTrim = (double) item.endTrim / sourcePitch;
		var startDelay = (double) item.startDelay / sourcePitch;
		var endDelay = (double) item.endDelay / sourcePitch;
		var fadeIn = (double) item.fadeIn / sourcePitch;
		var fadeOut = (double) item.fadeOut / sourcePitch;
		var playLength = clipLength - startTrim - endTrim;

		if (startTime < 0) {
			// Starting at least the minimum gap ahead gives the audio thread time to honour the
			// schedule.
			startTime = AudioSettings.dspTime + minScheduleGap;

			if (sound != null && sound.syncInterval > 0) {
				// Align the start time to the sound's sync interval
				startTime += sound.syncInterval - (startTime % sound.syncInterval);
			}
		}
		startTime += startDelay;

		var noFadeStartTime = startTime + playLength;
		var fadeEndTime = noFadeStartTime + endDelay;

		// No length left for sound, don't bother
		if (playLength <= 0) {
			// Trims that consume the whole clip leave the schedule with its item set but nothing
			// playing.
			return;
		}

		// Start fade
		schedule.fader.ScheduleFade(startTime, fadeIn, noFadeStartTime, fadeOut);

		// Silence until the start has been corrected
		schedule.corrected = false;
		// Silent until Update has checked the real start position, so an early start at position 0
		// is not heard.
		schedule.fader.SetVolume(0, 1);
		schedule.startPosition = item.startTrim;
		// Clip time is set in source seconds, untouched by pitch, unlike the scaled values above.
		schedule.source.time = item.startTrim;

		// Start playback
		schedule.startTime = startTime;
		schedule.source.PlayScheduled(startTime);
		schedule.endTime = fadeEndTime;

		// Remaining cleanup gets scheduled if necessary
		if (endTrim > 0) {
			// Without an end trim the clip runs to its natural end, so no explicit end time is
			// needed.
			schedule.source.SetScheduledEndTime(noFadeStartTime);
		}
    }

    protected void FinishPlaying(bool stopped, bool fadeSkipped = false)
    {
    	// Reset this instance so that it can be reused from the pool
    	schedules.ForEach(s => s.Reset());
		StopFade();

    	isPlaying = false;
    	sound = null;
    	playlist = null;
    	firstItem = false;
    	nextItem = null;
    	// Clearing the channel unsubscribes its events before the instance goes back to the pool.
    	Channel = null;
    	IsDontDestroyOnLoad = false;
		sourceVolume = 1;
		sourcePitch = 1;
    	fadeVolume = 1f;

    	// Raised last so listeners see a fully reset source and can start it again.
    	TriggerFinishedPlaying(stopped, fadeSkipped);
    }
    
	#endregion

	#region Volume and Pitch

	/// <summary>
  	/// Set the volumes of the AudioSources according to current settings.
  	/// </summary>
  	protected void UpdateVolume()
  	{
  		foreach (var schedule in schedules) {
			UpdateVolume(schedule);
		}
    }

  	/// <summary>
  	/// Set the volume of an AudioSource according to current settings.
  	/// </summary>
  	protected void UpdateVolume(ScheduledItem schedule)
  	{
  		// Schedules not yet corrected stay at the silent volume set in ScheduleItem.
  		if (schedule.item == null || !schedule.corrected) {
  			return;
  		}

  		// Example: source 0.5, item 0.8, channel 1, sound 1 with delta 0 gives 0.4 before the fade
  		// factor.
  		var volume = sourceVolume * schedule.item.volume;
  		
	  	if (Channel != null) {
  			volume *= Channel.AbsoluteVolume;
	  	}
		
  		if (sound != null) {
  			volume *= sound.volume + schedule.deltaVolume;
  		}

  		if (schedule.fader != null) {
			schedule.fader.SetVolume(volume, fadeVolume);
		} else {
			schedule.source.volume = volume;
		}
  	}

	/// <summary>
	/// Update the pitch of the AudioSources according to current settings.
	/// </summary>
	protected void UpdatePitch()
  	{
  		foreach (var schedule in schedules) {
			UpdatePitch(schedule);
		}
	}

	/// <summary>
	/// Update the pitch of the AudioSources according to current settings.
	/// </summary>
	protected void UpdatePitch(ScheduledItem schedule)
  	{
		if (schedule.item == null) {
  			return;
  		}

  		var pitch = sourcePitch * schedule.item.pitch;
  		
  		if (sound != null) {
  			pitch *= sound.pitch + schedule.deltaPitch;
  		}
		
  		schedule.source.pitch = pitch;
  	}

  	/// <summary>
  	/// Update the AudioSource mute according to current channel settings.
  	/// </summary>
  	protected void UpdateMute()
  	{
  		foreach (var schedule in schedules) {
  			UpdateMute(schedule);
  		}
  	}

  	protected void UpdateMute(ScheduledItem schedule)
  	{
  		// Mute is left as it is when there is no channel.
  		if (Channel != null && Application.isPlaying) {
  			// Calling into Unity while not playing will complain as the Audiosource
  			// will want to be set in a prefab :-/
  			schedule.source.mute = Channel.AbsoluteMute;
  		}
  	}

	#endregion

	#region Events

	/// <summary>
	/// Callback for when the current <see cref="Channel"/>'s volume changes.
	/// 
	/// This updates the source accordingly.
	/// </summary>
	/// <param name="sender">The sender (can be <c>null</c>).</param>
	/// <param name="args">Arguments for the changed event.</param>
	protected void OnChannelVolumeChange(object sender, EventArgs args)
	{
		UpdateVolume();
	}

	/// <summary>
	/// Callback for when the current <see cref="Channel"/>'s mute changes.
	/// 
	/// This updates the source accordingly.
	/// </summary>
	/// <param name="sender">The sender (can be <c>null</c>).</param>
	/// <param name="args">Arguments for the changed event.</param>
	protected void OnChannelMuteChange(object sender, EventArgs args)
	{
		UpdateMute();
	}

	/// <summary>
	/// Reacts on `WillLoadLevel` to stop leftovers from the previous level.
	/// </summary>
	/// <param name="sender">Sender (can be null).</param>
	/// <param name="args">Event args.</param>
	protected void OnWillLoadLevel (object sender, EventArgs args)
	{
		if (!IsDontDestroyOnLoad) {
			FinishPlaying(true);
		}
	}

	#endregion

	#region Unity Callbacks
	
	/// <summary>
	/// Called before the object is destroyed, rescues the source.
	/// </summary>
	protected void OnWillDestroy()
	{
		RescueSource();
	}

	protected void RescueSource ()
	{
		transform.parent = null;
		// A source playing a sound that does not stop on destroy keeps playing, detached from the
		// parent being destroyed.
		if (sound == null || sound.stopOnDestroy) {
			Stop();
		}
	}

	/// <summary>
	/// Unity's Awake method. We implement our own behaviour here:
	/// 
	/// - Disable this instance if the first AudioSource found is on the object itself
	/// (the instance is a template).
	/// - Otherwise create the additional AudioSource and the schedules.
	/// </summary>
	protected void Awake()
	{
		// Find first AudioSource in children
		var audioSource = GetComponentInChildren<AudioSource>();

		// No further initialization if this is the template itself
		if (audioSource.transform == transform) {
			enabled = false;
			return;
		}

		// Two streams are enough for alternating gapless scheduling; NextSchedule depends on this
		// length.
		var streams = new AudioSource[2];
		streams[0] = audioSource;
		for (var i = 1; i < streams.Length; i++) {
			streams[i] = Containers.CreateInstance<AudioSource>(audioSource, gameObject);

			var streamTransform = streams[i].transform;
			streamTransform.localPosition = Vector3.zero;
			streamTransform.localRotation = Quaternion.identity;
		}

		schedules = new ScheduledItem[streams.Length];
		for (var i = 0; i < streams.Length; i++) {
			// A custom fader on the stream object takes priority over the default one.
			var fader = streams[i].gameObject.GetComponentImplementing<ISoundFade>();
			if (fader == null) {
				// Create default fader
				fader = streams[i].gameObject.AddComponent<SoundFade>();
			}
			
			schedules[i] = new ScheduledItem() {
				source = streams[i],
				fader = fader
			};
		}
	}

	/// <summary>
	/// Unity's OnEnable method. Subscribes to level loads to stop
	/// leftovers from the previous level.
	/// </summary>
	protected void OnEnable()
	{
		// The final argument subscribes here and unsubscribes in OnDisable, so disabled instances
		// ignore level loads.
		GlobalEvents.Bus.Consume<LoadLevelEventArgs>(
			"LOAD_LEVEL", OnWillLoadLevel, true);
	}

	/// <summary>
  	/// Unity's OnDisable method. Unsubscribes from level loads.
  	/// </summary>
	protected void OnDisable()
	{
		GlobalEvents.Bus.Consume<LoadLevelEventArgs>(
			"LOAD_LEVEL", OnWillLoadLevel, false);
	}
	
	/// <summary>
  	/// Unity's Update method. We implement our own behaviour here:
  	/// 
  	/// - Checks if all audio clips actually started at the scheduled time,
  	/// otherwise correct this
  	/// - Schedule next clip if current one is finished
  	/// - Stop if nothing is left to play
  	/// </summary>
	protected void Update()
	{
		// While audio is paused the DSP clock stops, so corrections and end checks would misfire.
		if (!isPlaying || AudioListener.pause) {
			return;
		}
		
		// Check if sample corrections are necessary
		var deltaNoBug = Time.deltaTime < 0.2f && Time.frameCount > 2;
		foreach (var schedule in schedules) {
			// Check if this schedule needs correcting
			if (schedule.corrected || !schedule.source.isPlaying) {
				continue;
			}

			// Wait for the scheduled start unless frame timing is regular
			if (!deltaNoBug && schedule.startTime > AudioSettings.dspTime) {
				continue;
			}

			if (schedule.startTime > AudioSettings.dspTime) {
				// If this started early, Unity resets the position to 0
				schedule.source.time = schedule.startPosition;
			}
			// A schedule is corrected only once per ScheduleItem, which resets the flag.
			schedule.corrected = true;

			UpdateVolume();
		}

		// Schedule the next sound when current one ends
		if (schedules[currentSchedule].source.isPlaying) {
			return;
		}
		// The prefetched item has already been scheduled on the other source, which becomes
		// current; UpdateSchedule then queues the item after it.
		if (nextItem != null) {
			currentSchedule = NextSchedule;
			UpdateSchedule();
		} else if (!schedules[NextSchedule].source.isPlaying
				&& schedules[NextSchedule].endTime <= AudioSettings.dspTime)
		{
			// Nothing playing and nothing left to schedule
			FinishPlaying(false);
		}
	}

	#endregion
}
