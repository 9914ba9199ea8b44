using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component to manage sound queue, that is queued sounds
/// that are played one after the other.
/// 
/// You can start and stop queue by global name and you can
/// queue sounds by target.
/// </summary>
public class SoundQueue : MonoBehaviour
{
	#region Properties

	/// <summary>
	/// Name of the queue.
	/// </summary>
	public string queueName;

	#endregion

	#region Static API

	protected static GameObject container;
	protected static Dictionary<string, SoundQueue> queues;

	/// <summary>
	/// Return a global queue with the given name. If there exists already a queue
	/// with this name, the same one is returned. The created container is parented to
	/// the current <see cref="SoundSystem"/> when there is one or kept across scene
	/// loads when no <see cref="SoundSystem"/> component exists.
	/// </summary>
	/// 
	/// <param name="name">The queue's name</param>
	public static SoundQueue GlobalQueue (string name)
	{
		// The container and the dictionary are created together, so a destroyed container also
		// discards all old queue entries.
		if (container == null) {
			// Create queues container
			container = new GameObject("SoundQueues");

			// Find sound system and parent queues container to it
			var soundSystem = FindObjectOfType(typeof(SoundSystem)) as SoundSystem;
			// Parented queues share the sound system's lifetime; otherwise the container must
			// survive scene loads on its own.
			if (soundSystem != null) {
				container.transform.parent = soundSystem.transform;
			} else {
				// Keep on separate container when no sound system is present
				DontDestroyOnLoad(container);
			}

			queues = new Dictionary<string, SoundQueue>();
		}

		SoundQueue queue = null;
		if (!queues.ContainsKey(name)) {
			queue = container.AddComponent<SoundQueue>();
			queue.queueName = name;
			queues[name] = queue;
		} else {
			queue = queues[name];
		}

		return queue;
	}
	
	#endregion

	#region Queue Management

	/// <summary>
	/// A queued sound with additional internal info.
	/// </summary>
	protected class QueuedSound
	{
		public MonoBehaviour target;
		public SoundDef sound;
		public float minimumTime;
		public float startTime;
		public float playUntil;
		public ISoundSource source;

		public bool Matches (MonoBehaviour otherTarget, SoundDef otherSound)
		{
			// Reference equality on both parts: the same sound for a different target is a
			// different entry.
			return otherTarget == target && otherSound == sound;
		}
	}

	/// <summary>
	/// The currently playing sound.
	/// </summary>
	protected QueuedSound playing;

	/// <summary>
	/// The sound queued to be played.
	/// </summary>
	protected QueuedSound queued;

	/// <summary>
	/// Internal property to store fadeout time when sound cannot
	/// be interruped.
	/// </summary>
	protected float fadeOutDuration = -1;

	/// <summary>
	/// Queue a given sound to be played. This will play the sound
	/// immediatly if no other sound is playing, otherwise play it
	/// when <see cref="playing"/> is finished. If there is already
	/// a sound queued, it will be overwritten.
	/// </summary>
	/// 
	/// <param name="target">
	/// Object that is associated with the sound, usually a character 
	/// or another specific entity. Use <c>null</c> to use the <see cref="SoundQueue"/> component
	/// itself.
	/// </param>
	/// 
	/// <param name="sound">The sound to queue</param>
	/// 
	/// <param name="minimumTime">
	/// Minimum time that this sound has to be played. Once this time
	/// has elapsed, the sound can be interrupted.
	/// </param>
	public void QueueSound (MonoBehaviour target, SoundDef sound, float minimumTime = 0)
	{
		// A null target is stored as this component, so Matches and RetireSound must apply the
		// same substitution.
		if (target == null) {
			target = this;
		}

		// If already queued, do nothing
		if (queued != null && queued.Matches(target, sound)) {
			return;
		}

		// If the same sound is already playing, cancel the stop until
		if (playing != null && playing.Matches(target, sound)) {
			// Resetting playUntil cancels a pending delayed stop, so the already playing sound
			// keeps going instead of restarting.
			playing.playUntil = 0;
			return;
		}

		var item = new QueuedSound() {
			target = target,
			sound = sound,
			minimumTime = minimumTime
		};

		// Remove old queue
		queued = null;

		// Stop playing sounds
		Stop();

		// Stop may have finished the current sound at once; playing is still set only when the
		// minimum time has not elapsed yet.
		if (playing != null) {
			// Queue for later
			queued = item;
		} else {
			// Play the sound
			Play(item);
		}
	}

	/// <summary>
	/// Retire a queued sound.
	/// 
	/// If this sound is going to be played, it is unqueued, if
	/// this sound is playing already, it is stopped.
	/// </summary>
	/// 
	/// <param name="target">
	/// Target associated with the sound as given to `QueueSound`.
	/// </param>
	/// 
	/// <param name="sound">The sound to retire</param>
	public void RetireSound (MonoBehaviour target, SoundDef sound, float fadeOut = -1)
	{
		if (target == null) {
			target = this;
		}

		if (playing != null && playing.Matches(target, sound)) {
			Stop(fadeOut);
		} else if (queued != null && queued.Matches(target, sound)) {
			queued = null;
		}
	}

	/// <summary>
	/// Check if the given sound is queued of playing
	/// for the given target.
	/// </summary>
	/// 
	/// <param name="target">
	/// Target associated with the sound as given to `QueueSound`.
	/// </param>
	/// 
	/// <param name="sound">The sound to check</param>
	public bool IsPlayingOrQueued (MonoBehaviour target, SoundDef sound)
	{
		if (target == null) {
			target = this;
		}

		return (playing != null && playing.Matches(target, sound))
			|| (queued != null && queued.Matches(target, sound));
	}

	/// <summary>
	/// Play the given sound queue.
	/// </summary>
	/// 
	/// <param name="item">
	/// The queue item to play.
	/// </param>
	protected void Play (QueuedSound item)
	{
		// Play can fail and return null; the item is then dropped and playing stays unchanged.
		item.source = Sound.Play(item.target, item.sound);

		if (item.source == null) {
			return;
		}

		// Sounds queued without their own target belong to the global queue, so they must survive
		// level changes.
		if (item.target == this) {
			item.source.IsDontDestroyOnLoad = true;
		}

		playing = item;
		playing.startTime = Time.unscaledTime;

		playing.source.FinishedPlaying += (object sender, FinishedPlayingEventArgs args) => {
			// The handler outlives the item; comparing with the current item keeps late events
			// from a replaced sound from advancing the queue.
			if (playing == item) {
				// Finished playing, queue next
				PlaybackFinished();
			}
		};
	}

	/// <summary>
	/// Internal method called when the playback of the
	/// current sound has finished.
	/// </summary>
	protected void PlaybackFinished ()
	{
		playing = null;
		fadeOutDuration = -1;
		if (queued != null) {
			// Play runs before queued is cleared; a failing Play leaves playing null and the
			// queued item is still discarded.
			Play(queued);
			queued = null;
		}
	}

	protected void Stop (float fadeOut = -1)
	{
		if (playing == null) {
			return;
		}
		
		// Example: started at 10 with minimum 2, a stop at 11 is deferred to 12 and Update
		// performs it then.
		if (playing.startTime + playing.minimumTime >= Time.unscaledTime) {
			// A nonzero playUntil means a deferred stop is already set; keep its time but take the
			// newest fade duration.
			if (playing.playUntil == 0) {
				// Delay stopping until minimum time has passed
				playing.playUntil = playing.startTime + playing.minimumTime;	
			}
			// Remembered for Update, which calls Stop again once playUntil passes.
			fadeOutDuration = fadeOut;
		} else {
			var stopping = playing;
			if (fadeOut > 0) {
				playing.source.FadeOut(fadeOut, true);
			} else {
				playing.source.Stop();
			}
			// The queue advances immediately even while the source is still fading out; a stop
			// without fade has already advanced it through FinishedPlaying.
			if (playing == stopping) {
				PlaybackFinished();
			}
		}
	}

	#endregion

	#region Unity Callbacks

	protected void Update ()
	{
		if (playing == null) {
			return;
		}

		// A destroyed source never raises FinishedPlaying, so this is the only way the queue moves
		// on.
		if (playing.source == null) {
			PlaybackFinished();
		} else if (playing.playUntil > 0 && playing.playUntil <= Time.unscaledTime) {
			Stop(fadeOutDuration);
		}
	}

	#endregion

}
