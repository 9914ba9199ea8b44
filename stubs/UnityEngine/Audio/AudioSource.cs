// Stand-in for the Unity engine: AudioSource. No sound is made; a playing source keeps its clip
// position, which Advance (called by the Host each frame) moves on until the clip ends or loops,
// starting scheduled plays and ending at a scheduled end on AudioSettings.dspTime.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public sealed class AudioSource : Behaviour
	{
		static readonly List<AudioSource> sources = new List<AudioSource> ();

		bool playing;
		double startAt = -1, endAt = -1;
		float oneShotLeft;

		public AudioSource () { sources.Add (this); }

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		public bool mute { get; set; }

		public bool playOnAwake { get; set; } = true;

		public bool bypassEffects { get; set; }

		public int priority { get; set; } = 128;

		public float panLevel { get; set; } = 1f;

		public float pan { get; set; }

		public float spread { get; set; }

		public float dopplerLevel { get; set; } = 1f;

		public float minDistance { get; set; } = 1f;

		public float maxDistance { get; set; } = 500f;

		public AudioRolloffMode rolloffMode { get; set; }

		public float time { get; set; }

		public int timeSamples {
			get { return clip == null ? 0 : (int)(time * clip.frequency); }
			set { time = clip == null ? 0f : value / (float)clip.frequency; }
		}

		// true from Play (or a scheduled play, before its start) until the clip ends or Stop
		public bool isPlaying { get { return playing || oneShotLeft > 0f; } }

		// from the start, or from the position set while stopped
		public void Play ()
		{
			if (playing)
				time = 0f;
			playing = clip != null;
			startAt = endAt = -1;
		}

		public void PlayScheduled (double time)
		{
			Play ();
			startAt = time;
		}

		public void SetScheduledEndTime (double time) { endAt = time; }

		public void PlayOneShot (AudioClip clip, float volumeScale = 1f) { oneShotLeft = Mathf.Max (oneShotLeft, clip.length / pitch); }

		public void Stop ()
		{
			playing = false;
			oneShotLeft = 0f;
			time = 0f;
		}

		void OnEnable ()
		{
			if (playOnAwake)
				Play ();
		}

		void OnDisable () { Stop (); }

		internal static void Advance (float dt)
		{
			if (AudioListener.pause)
				return;
			AudioSettings.dspTime += dt;
			sources.RemoveAll (s => s.destroyed);
			foreach (var s in sources.ToArray ()) {
				if (!s.isActiveAndEnabled)
					continue;
				s.oneShotLeft -= dt;
				if (!s.playing)
					continue;
				var step = dt;
				if (s.startAt >= 0) {
					if (s.startAt > AudioSettings.dspTime)
						continue;
					step = Mathf.Min (dt, (float)(AudioSettings.dspTime - s.startAt));
					s.startAt = -1;
				}
				s.time += step * s.pitch;
				if (s.endAt >= 0 && s.endAt <= AudioSettings.dspTime)
					s.Stop ();
				else if (s.time >= s.clip.length) {
					if (s.loop && s.clip.length > 0f)
						s.time %= s.clip.length;
					else
						s.Stop ();
				}
			}
		}
	}
}
