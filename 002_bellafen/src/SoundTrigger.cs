using UnityEngine;

/// <summary>
/// Plays the attached Sound when a matching object enters the trigger and
/// stops it when it leaves, or routes it through a named sound queue.
/// </summary>
public class SoundTrigger : MonoBehaviour {

	/// <summary>
	/// Name of the queue to write into
	/// </summary>
	public string queueName;

	/// <summary>
	/// Don't participate in the queue ruleset, play globaly
	/// </summary>
	public bool persistentGlobalSound;

	/// <summary>
	/// Tags to get sound for
	/// </summary>
	public string relation;

	/// <summary>
	/// The minimum time until this sound is considered for retirement
	/// </summary>
	public float minimumTime;

	/// <summary>
	/// The sound we play
	/// </summary>
	protected Sound sound;

	protected void Start() {
		
		// With no relation set, no object can match, so the trigger turns itself off.
		if (string.IsNullOrEmpty(relation)) {
			enabled = false;
			return;
		}

		// A global sound only has meaning through a queue, so the combination without a queue name
		// turns the trigger off.
		if (persistentGlobalSound && string.IsNullOrEmpty(queueName)) {
			enabled = false;
			return;
		}

		sound = GetComponent<Sound>();
	}

	protected void OnTriggerEnter(Collider other) {
		if (!enabled) return;

		var agent = other.gameObject;
		if (!Relations.Is(agent, relation)) return;

		if (string.IsNullOrEmpty(queueName)) {
			Sound.Play(this, sound.sound, 1f, 1f);
		} else {
			// With a null source the queue treats the sound as global instead of belonging to this
			// trigger.
			var source = persistentGlobalSound ? null : this;
			SoundQueue.GlobalQueue(queueName).QueueSound(source, sound.sound, minimumTime);
		}
	}

	protected void OnTriggerExit(Collider other) {
		if (!enabled) return;

		var agent = other.gameObject;
		if (!Relations.Is(agent, relation)) return;

		if (string.IsNullOrEmpty(queueName)) {
			Sound.Stop(this, sound.sound);
		} else {
			var source = persistentGlobalSound ? null : this;
			// The same source value as on enter is used, so the retire call matches the queued
			// entry.
			SoundQueue.GlobalQueue(queueName).RetireSound(source, sound.sound, -1);
		}
	}
}
