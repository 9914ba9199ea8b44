// Stand-in for the Unity engine: the legacy Animation component, its AnimationStates and
// AnimationClip. No pose is sampled; Advance (called by the Host each frame) moves the time of the
// playing states by their speed and ends, loops, ping-pongs or holds them by their wrap mode.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationClip : Object
	{
		// set by the start or the tests, as Unity's clips come with their length
		public float length { get; set; }
	}

	[Serializable]
	public sealed class AnimationState
	{
		float elapsed, position;

		public string name { get; set; }

		public AnimationClip clip { get; internal set; }

		// a state plays while it is enabled
		public bool enabled { get; set; }

		public float weight { get; set; }

		public float speed { get; set; } = 1f;

		public int layer { get; set; }

		public WrapMode wrapMode { get; set; }

		public float length { get { return clip.length; } }

		public float time {
			get { return position; }
			set { elapsed = position = value; }
		}

		public void AddMixingTransform (Transform mix) { }

		internal void Advance (float dt)
		{
			elapsed += dt * speed;
			var length = clip.length;
			switch (wrapMode) {
			case WrapMode.Loop:
				position = length > 0f ? Mathf.Repeat (elapsed, length) : 0f;
				break;
			case WrapMode.PingPong:
				position = length > 0f ? Mathf.PingPong (elapsed, length) : 0f;
				break;
			case WrapMode.ClampForever:
				position = Mathf.Clamp (elapsed, 0f, length);
				break;
			default:
				position = elapsed;
				if (elapsed >= length || elapsed < 0f) {
					enabled = false;
					time = 0f;
				}
				break;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> animations = new List<Animation> ();
		List<AnimationState> states = new List<AnimationState> ();

		public Animation () { animations.Add (this); }

		public AnimationClip clip { get; set; }

		public bool playAutomatically { get; set; } = true;

		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name] { get { return states.Find (s => s.name == name); } }

		public IEnumerator GetEnumerator () { return states.ToArray ().GetEnumerator (); }

		public void AddClip (AnimationClip clip, string newName)
		{
			var state = this[newName];
			if (state == null)
				states.Add (state = new AnimationState { name = newName, wrapMode = wrapMode });
			state.clip = clip;
		}

		// plays the default clip
		public bool Play ()
		{
			if (clip == null)
				return false;
			if (this[clip.name] == null)
				AddClip (clip, clip.name);
			return Play (clip.name);
		}

		// stops the other states of its layer; a stopped state starts from its time
		public bool Play (string animation)
		{
			var state = this[animation];
			if (state == null)
				return false;
			foreach (var other in states)
				if (other != state && other.layer == state.layer)
					other.enabled = false;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop ()
		{
			foreach (var state in states) {
				state.enabled = false;
				state.time = 0f;
			}
		}

		void OnEnable ()
		{
			if (playAutomatically)
				Play ();
		}

		internal static void Advance (float dt)
		{
			animations.RemoveAll (a => a.destroyed);
			foreach (var a in animations.ToArray ())
				if (a.isActiveAndEnabled)
					foreach (var state in a.states.ToArray ())
						if (state.enabled)
							state.Advance (dt);
		}
	}
}
