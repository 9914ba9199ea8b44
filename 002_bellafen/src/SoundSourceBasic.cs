using System;
using System.Collections;
using Bellafen.Tweener;
using UnityEngine;

/// <summary>
/// Sound source using Unity's built-in sound playing facilities.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class SoundSourceBasic : SoundSourceBase {

	/// <summary>
	/// Name of the current channel
	/// </summary>
	public string channelName;

	/// <summary>
	/// The item currently playing
	/// </summary>
	public SoundDef.SoundItem item;

	/// <summary>
	/// Play the sounds as soon as the source becomes enable
	/// </summary>
	public bool playOnEnable;

	/// <summary>
	/// The audio source to play the sounds on
	/// </summary>
	protected AudioSource source;

	/// <summary>
	/// The sound we're currently playing
	/// </summary>
	protected SoundDef sound;

	/// <summary>
	/// The playlist the sound item was taken from
	/// </summary>
	protected Playlist<SoundDef.SoundItem> playlist;

	/// <summary>
	/// If true, if we're starting the playback of a new sound definition
	/// (as opposed to the next item of a playlist)
	/// </summary>
	protected bool firstItem;
	
	/// <summary>
	/// Set to true once the first sound item was started
	/// </summary>
	protected bool isPlaying;

	/// <summary>
	/// If true, the source currently waits for a delay to elapse to play 
	/// the sound (or the next of a playlist)
	/// </summary>
	protected bool isDelaying;

	/// <summary>
	/// Additional volume to add to the item and volume [-1,1].
	/// This is to simulate volume variations without adding them to the
	/// actual volume.
	/// Updated with the new sample on each new sound item.
	/// </summary>
	protected float soundDeltaVolume;

	/// <summary>
	/// Additional pitch to add to the item and pitch [-1,1].
	/// This is to simulate pitch variations without actually adding them to
	/// the pitch of the source.
	/// Updated with the new sample on each new sound item.
	/// </summary>
	protected float soundDeltaPitch;

	/// <summary>
	/// The time at which the current sound should be finished if we're capturing
	/// the game.
	/// This is used because the sound gets paused during frame capture.
	/// </summary>
	protected float captureEndTime;

	/// <summary>
	/// Id of the current play coroutine.
	/// This allows the coroutine to detect whether it has been stopped.
	/// </summary>
	protected uint playCoroutineId;

	/// <summary>
	/// Id of the current delay coroutine.
	/// This allows the coroutine to detect whether it has been stopped.
	/// </summary>
	protected uint delayCoroutineId;

	/// <summary>
	/// The last set channel sound
	/// </summary>
	private SoundChannel _channel;
	/// <summary>
	/// The channel this source is playing on
	/// </summary>
	protected SoundChannel Channel {
		get { return _channel; }
		set {

			// Assigning the same channel again returns early, so its listeners are never added
			// twice.
			if (_channel == value) return;

			// Unregister event listeners
			if (_channel != null) {
				_channel.VolumeChanged -= OnChannelVolumeChange;
				_channel.MuteChanged -= OnChannelMuteChange;
			}

			// Listeners are taken off the old channel before the swap, so a released channel can
			// no longer change this source's volume or mute.
			_channel = value;

			// Apply new volume & mute
			if (_channel != null) {
				// Volume and mute are applied right away because the channel may already differ
				// from the source's current settings before any change event fires.
				UpdateVolume();
				UpdateMute();
				// Register event listeners
				_channel.VolumeChanged += OnChannelVolumeChange;
				_channel.MuteChanged += OnChannelMuteChange;
			}
		}
	}

	/// <summary>
	/// The last played sound definition
	/// </summary>
	public override SoundDef Sound {
		get {
			return sound;
		}
	}

	/// <summary>
	/// The last played sound item
	/// </summary>
	public override SoundDef.SoundItem Item {
		get {
			return item;
		}
	}

	
	/// <summary>
	/// The volume passed during playback
	/// </summary>
	protected float sourceVolume = 1;
	public override float Volume { 
		get {
			return sourceVolume;
		}
	}

	/// <summary>
	/// The pitch paseed during playback
	/// </summary>
	protected float sourcePitch = 1;
	public override float Pitch { 
		get {
			return sourcePitch;
		}
	}

	/// <summary>
	/// Volume of the sound definition fade
	/// </summary>
	protected float fadeVolume = 1f;

	/// <summary>
	/// Volume of the sound item fade
	/// </summary>
	protected float itemFadeVolume = 1f;
	
	/// <summary>
	/// Returns wether the source can play sounds
	/// </summary>
	protected bool IsValid() {
		return gameObject.activeInHierarchy && enabled && source.enabled;
	}

	/// <summary>
	/// Start playback of a new sound definition
	/// </summary>
	public override void Play(SoundDef playSound, float volume = 1f, float pitch = 1f) {
		if (!IsValid()) return;

		// A running playback is finished as stopped before the new one starts, so listeners get a
		// finished event for the old sound and all of its state is reset.
		if (isPlaying) {
			FinishPlayback(true, false);
		}

		sound = playSound;
		channelName = sound.channelName;

		isPlaying = true;
		firstItem = true;

		sourceVolume = volume;
		sourcePitch = pitch;

		if (!string.IsNullOrEmpty(channelName)) {
			Channel = SoundChannel.FindChannel(channelName);
		}

		// The fade-in only starts once an item is actually playing; when no item can be taken,
		// playback is finished at once.
		if (PlayNext()) {
			if (sound.fadeInDuration > 0f) {
				fadeVolume = 0f;
				FadeIn(sound.fadeInDuration);
			}
		} else {
			FinishPlayback(true, false);
		}
	}

	/// <summary>
	/// Start playback of the next item on the current sound, if possible
	/// </summary>
	public override bool PlayNext() {
		if (sound == null || !IsValid()) return false;
		// The playlist is fetched once per definition and kept until FinishPlayback clears it, so
		// later calls step through the same list.
		if (playlist == null) {
			playlist = sound.GetPlaylist();
			if (playlist == null) return false;
		}

		item = sound.Next(playlist, firstItem);
		if (item == null) return false;

		// Only the first call after Play passes true to Next, so items that follow come from the
		// playlist order.
		firstItem = false;
		soundDeltaVolume = sound.RandomVolumeSample;
		soundDeltaPitch = sound.RandomPitchSample;

		PlayItem(item, sound.SingleItemLoop);

		return true;
	}

	/// <summary>
	/// Start playback of a sound definition with an externally managed playlist
	/// </summary>
	public override void Play(SoundDef playSound, Playlist<SoundDef.SoundItem> list, float volume = 1f, float pitch = 1f) {
		if (!IsValid()) return;

		if (isPlaying) {
			FinishPlayback(true, false);
		}

		sound = playSound;
		playlist = list;
		channelName = sound.channelName;
		
		isPlaying = true;
		// firstItem stays false because the caller manages the list and playlist.Current is played
		// directly instead of taking a first item.
		firstItem = false;

		sourceVolume = volume;
		sourcePitch = pitch;

		if (!string.IsNullOrEmpty(channelName)) {
			Channel = SoundChannel.FindChannel(channelName);
		}

		soundDeltaVolume = sound.RandomVolumeSample;
		soundDeltaPitch = sound.RandomPitchSample;

		PlayItem(playlist.Current, sound.SingleItemLoop);

		if (sound.fadeInDuration > 0f) {
			fadeVolume = 0f;
			FadeIn(sound.fadeInDuration);
		}
	}

	/// <summary>
	/// Start playback of a single sound item not part of a sound definition
	/// </summary>
	public override void Play(SoundDef.SoundItem playItem, string playChannel = null, float volume = 1f, float pitch = 1f) {
		if (!IsValid()) return;

		if (isPlaying) {
			FinishPlayback(true, false);
		}

		sourceVolume = volume;
		sourcePitch = pitch;
		channelName = playChannel;
		isPlaying = true;

		if (!string.IsNullOrEmpty(channelName)) {
			Channel = SoundChannel.FindChannel(channelName);
		}

		PlayItem(playItem, false);
	}

	/// <summary>
	/// Play the given sound item
	/// </summary>
	protected void PlayItem(SoundDef.SoundItem playItem, bool loop = false) {

		// The started event fires even when trims leave no playable length and the method returns
		// below without playing.
		TriggerStartedPlaying(this, sound, playItem, sourceVolume, sourcePitch);

		StopFade(false, true);
		itemFadeVolume = 1f;

		// Raising both ids stops any earlier play or delay coroutine from acting once its wait
		// ends.
		playCoroutineId++;
		delayCoroutineId++;

		item = playItem;

		source.clip = item.clip;
		source.loop = loop;

		UpdateVolume();
		UpdateMute();
		UpdatePitch();

		// Lengths and trims are divided by the item pitch to turn clip time into real time. For
		// example, a 4 s clip at pitch 2 lasts 2 s, and a 1 s start trim becomes 0.5 s.
		float totalLength = item.clip.length / item.pitch;
		float startTrim = item.startTrim / item.pitch;
		float endTrim = item.endTrim / item.pitch;
		float startDelay = item.startDelay / item.pitch;
		float fadeIn = item.fadeIn / item.pitch;
		float fadeOut = item.fadeOut / item.pitch;

		float lengthRemaining = totalLength - startTrim - endTrim;
		// If the trims add up to the whole clip or more, nothing plays and no end is scheduled.
		if (lengthRemaining <= 0f) {
			return;
		}

		if (startDelay == 0f) {
			PlayInternal(startTrim, fadeIn);
		}

		// The coroutine is only needed for a start delay or for a stop placed before the natural
		// end. Otherwise Update notices when the clip ends.
		if (startDelay + endTrim + fadeOut > 0f) {
			StartCoroutine(PlayCoroutine(startDelay, startTrim, endTrim, fadeIn, fadeOut, lengthRemaining));
		}

		// When frames are captured, the end time comes from game time, since the audio is paused
		// during capture and source.isPlaying cannot show the real end.
		if (Time.captureFramerate > 0) {
			captureEndTime = Time.time + lengthRemaining;
		} else {
			captureEndTime = 0f;
		}
	}


	/// <summary>
	/// Do the actual sound playing & fade in
	/// </summary>
	protected void PlayInternal(float startTrim, float fadeIn) {
		source.Play();

		if (startTrim > 0f) {
			// The seek happens after Play and is given in samples: the trim in seconds times the
			// clip frequency. For example, 0.5 s at 44100 Hz gives sample 22050.
			source.timeSamples = (int)(item.clip.frequency * item.startTrim);
		}

		// This tests the unscaled item.fadeIn, but the duration used is the value already scaled
		// by pitch.
		if (item.fadeIn > 0f) {
			itemFadeVolume = 0f;
			FadeIn(fadeIn, true);
		}
	}

	/// <summary>
	/// Coroutine that takes care of delays and fade outs
	/// </summary>
	protected IEnumerator PlayCoroutine(float startDelay, float startTrim, float endTrim, float fadeIn, float fadeOut, float trimmedLength) {

		// This increment adds to the one in PlayItem; any later PlayItem or FinishPlayback changes
		// the id and ends this coroutine after its next wait.
		uint myId = ++playCoroutineId;

		if (startDelay > 0f) {
			isDelaying = true;
			yield return new WaitForSeconds(startDelay);

			if (myId != playCoroutineId) yield break;

			isDelaying = false;
		}

		PlayInternal(startTrim, fadeIn);

		// With neither an end trim nor a fade-out, the clip runs out on its own and Update detects
		// the end.
		if (endTrim + fadeOut == 0f) {
			yield break;
		}

		// The wait stops at the point where the fade-out must begin, so the fade ends exactly at
		// the trimmed end.
		if (trimmedLength - fadeOut > 0f) {
			yield return new WaitForSeconds(trimmedLength - fadeOut);
			if (myId != playCoroutineId) yield break;
		}
		
		if (fadeOut > 0f) {
			FadeOut(fadeOut, false, true);
			yield return new WaitForSeconds(fadeOut);
			if (myId != playCoroutineId) yield break;
		}

		source.Stop();
		PlaybackStopped(false);
	}

	/// <summary>
	/// Called when playback of an item stopped because the audio ended,
	/// either after an endDelay or to play the next item of the definition.
	/// </summary>
	protected void PlaybackStopped(bool noDelay = false) {

		// Did someone stop the source before we got here?
		// Give up without possibility to resume.
		if (!isPlaying || isDelaying) return;

		// If there's an end delay, start a coroutine that takes care of
		// it and provides information about whether the source was stopped
		// in the mean time.
		if (!noDelay && item.endDelay > 0f) {
			isDelaying = true;
			StartCoroutine(DelayCoroutine(item.endDelay));
		}

		// Play the next on continous definitions or finish the playback
		else if (sound == null || !sound.continuous || !PlayNext()) {
			FinishPlayback(false, false);
		}
	}

	/// <summary>
	/// Coroutine that takes care of delays after playback
	/// </summary>
	protected IEnumerator DelayCoroutine(float delayFor) {

		// Increment delay id to invalidate earlier delay coroutines
		var myId = ++delayCoroutineId;
		yield return new WaitForSeconds(delayFor);

		// Only the latest delay coroutine may resume playback. Stops or new items in the meantime
		// change the id.
		if (myId == delayCoroutineId) {
			isDelaying = false;
			PlaybackStopped(true);
		}
	}

	/// <summary>
	/// Stop the playback of the current sound
	/// </summary>
	/// <param name="skipFadeOut">
	/// Stop the sound immediately and skip the fade out period
	/// </param>
	public override void Stop(bool skipFadeOut = false) {

		// Without a definition fade-out the sound stops at once; otherwise the fade calls
		// Stop(true) when it completes.
		if (skipFadeOut || sound == null || sound.fadeOutDuration == 0f) {
			source.Stop();
			FinishPlayback(true, true);
		} else {
			FadeOut(sound.fadeOutDuration, true);
		}
	}

	/// <summary>
	/// Stop the playback of a specific sound item
	/// </summary>
	public override void Stop(SoundDef.SoundItem stopItem, bool skipFade = false) {
		if (stopItem == null || item != stopItem) return;
		
		Stop(skipFade);
	}

	/// <summary>
	/// Stop the playback of a specific sound definition
	/// </summary>
	public override void Stop(SoundDef stopSound, bool skipFade = false) {
		if (stopSound == null || sound != stopSound) return;
		
		Stop(skipFade);
	}

	/// <summary>
	/// Finish playback and reset state
	/// </summary>
	protected void FinishPlayback(bool stopped, bool fadeSkipped = false) {
		item = null;
		channelName = null;
		// Setting Channel to null removes the channel event listeners through the property setter.
		Channel = null;
		sound = null;
		playlist = null;
		firstItem = false;
		isPlaying = false;
		isDelaying = false;
		IsDontDestroyOnLoad = false;
		soundDeltaVolume = 0f;
		soundDeltaPitch = 0f;

		sourceVolume = 1f;
		sourcePitch = 1f;

		// All fades are stopped without being finished, and both fade volumes are reset so the
		// next playback starts at full level.
		StopFade();
		fadeVolume = 1f;
		itemFadeVolume = 1f;
		// These increments make any play or delay coroutine still waiting exit without acting.
		playCoroutineId++;
		delayCoroutineId++;

		TriggerFinishedPlaying(stopped, fadeSkipped);
	}

	/// <summary>
	/// Wether the given item is playing
	/// </summary>
	public override bool IsPlaying(SoundDef.SoundItem checkItem) {
		return checkItem != null && item == checkItem && isPlaying;
	}

	/// <summary>
	/// Wether the given definition is playing (currently with any item)
	/// </summary>
	public override bool IsPlaying(SoundDef checkSound) {
		return checkSound != null && sound == checkSound && isPlaying;
	}

	/// <summary>
	/// Wether any item is playing
	/// </summary>
	public override bool IsPlaying() {
		return isPlaying;
	}

	/// <summary>
	/// Wether the game time is over the length of the sound
	/// </summary>
	public override bool IsOverGameTime() {
		// A value of 0 means no capture end was recorded. Looping clips have no end time.
		if (captureEndTime == 0f || source.loop) return false;
		
		return Time.time > captureEndTime;
	}

	#region Fade

	/// <summary>
	/// Fade in the currently playing sound
	/// </summary>
	public override void FadeIn(float duration) {
		FadeIn(duration, false);
	}
	protected void FadeIn(float duration, bool itemFade) {
		if (!isPlaying) return;
		
		// The tween uses real time, so fades go on while Time.timeScale is zero. Volume is
		// recomputed on every tween update because the fade field alone is not applied to the
		// source.
		Animate.To(this, duration, itemFade ? "itemFadeVolume" : "fadeVolume", 1f)
			.Timing(TweenTiming.Update | TweenTiming.RealTime)
			.Ease(Easing.Linear)
			.OnUpdate((sender, args) => UpdateVolume());
	}

	/// <summary>
	/// Fade out the currently playing sound
	/// </summary>
	public override void FadeOut(float duration, bool stop) {
		FadeOut(duration, stop, false);
	}
	protected void FadeOut(float duration, bool stop, bool itemFade) {
		if (!isPlaying) return;
		
		Animate.To(this, duration, itemFade ? "itemFadeVolume" : "fadeVolume", 0f)
			.Timing(TweenTiming.Update | TweenTiming.RealTime)
			.Ease(Easing.Linear)
			.OnUpdate((sender, args) => UpdateVolume())
			.OnComplete((sender, args) => {
				// Stop only runs when the tween ran to the end, so a fade that was interrupted or
				// replaced does not stop the source.
				if (stop && args.CompletedBy == TweenCompletedBy.Complete) {
					Stop(true);
				}
			});
	}

	/// <summary>
	/// Stop and optionnaly end any fade animation
	/// </summary>
	protected void StopFade(bool finish = false, bool itemOnly = false) {
		if (finish) {
			Animate.Finish(this, "itemFadeVolume");
			if (!itemOnly) Animate.Finish(this, "fadeVolume");
		} else {
			Animate.Stop(this, "itemFadeVolume");
			if (!itemOnly) Animate.Stop(this, "fadeVolume");
		}
	}

	#endregion
	#region Startup & Shutown
	
	protected void Awake() {

		source = GetComponent<AudioSource>();

		// Delete when the gameobject is instantiated by Unity's default manager.
		// This happens when a SoundSourceBasic is dragged onto a scene in the editor.
		if (source.clip != null) {
			Destroy(gameObject);
		}
	}

	protected void OnEnable() {

		GlobalEvents.Bus.Consume<LoadLevelEventArgs>("LOAD_LEVEL", OnWillLoadLevel, true);

		if (playOnEnable) {
			Play(item, channelName);
		}
	}

	protected void OnDisable() {

		FinishPlayback(true, false);

		GlobalEvents.Bus.Consume<LoadLevelEventArgs>("LOAD_LEVEL", OnWillLoadLevel, false);
	}

	protected void OnWillLoadLevel(object sender, EventArgs args) {
		// Sources marked IsDontDestroyOnLoad keep playing across level loads. FinishPlayback
		// clears this flag again.
		if (!IsDontDestroyOnLoad) {
			FinishPlayback(true, false);
		}
	}

	protected void OnWillDestroy() {
		RescueSource();
	}

	#endregion
	#region Helpers

	/// <summary>
	/// Rescue the sound source when the game object is destroyed.
	/// If the endDelay or fadeOutDuration is set, the source will survive destruction 
	/// and the playback will finish.
	/// </summary>
	protected void RescueSource() {
		// Delink source, so it survives this game object's destruction
		transform.parent = null;

		// Destroy if we don't wait
		if (sound == null || sound.stopOnDestroy) {
			Stop(false);
		}
	}

	#endregion
	#region Update checking
	
	protected void Update() {

		// Check for items that ended
		if (isPlaying && !source.isPlaying && !isDelaying && captureEndTime <= Time.time) {
			PlaybackStopped(false);
		}
	}

	/// <summary>
	/// Update volume of the source
	/// </summary>
	protected void UpdateVolume() {
		if (item == null) return;

		float volume = 1f;
		// Final volume is channel volume × (definition volume + random delta) × item volume ×
		// caller volume × the fade curve of both fades multiplied together.
		if (Channel != null) volume *= Channel.AbsoluteVolume;
		if (sound != null) volume *= sound.volume + soundDeltaVolume;
		volume *= item.volume * sourceVolume;
		volume *= FadeVolume(fadeVolume * itemFadeVolume);
		
		source.volume = volume;
	}

	/// <summary>
	/// Update mute of the source
	/// </summary>
	protected void UpdateMute() {
		// Mute is only applied in play mode, so the editor preview never changes the source's mute
		// state.
		if (Channel != null && Application.isPlaying) {
			source.mute = Channel.AbsoluteMute;
		}
	}

	/// <summary>
	/// Update pitch of the source
	/// </summary>
	protected void UpdatePitch() {
		if (item == null) return;
	
		float pitch = 1f;
		// Pitch works like volume, without fades: (definition pitch + random delta) × item pitch ×
		// caller pitch.
		if (sound != null) pitch *= sound.pitch + soundDeltaPitch;
		pitch *= item.pitch;
		pitch *= sourcePitch;

		source.pitch = pitch;
	}
		
	/// <summary>
	/// When the channel's volume changes
	/// </summary>
	protected void OnChannelVolumeChange(object sender, EventArgs args) {
		UpdateVolume();
	}

	/// <summary>
	/// When the channel's mute changes
	/// </summary>
	protected void OnChannelMuteChange(object sender, EventArgs args) {
		UpdateMute();
	}

	#endregion
}
