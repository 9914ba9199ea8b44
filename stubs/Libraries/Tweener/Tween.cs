// A small working replacement for the outside tween library Bellafen.Tweener, written from its
// callers: ITween and Tween, one field or property of one target moved from its value at the
// start (or a given one) to a target value over a duration, eased, reporting updates and its end.
using System;
using System.Collections;
using Bellafen.Tweener.Core;
using Bellafen.Tweener.Plugins;
using UnityEngine;

namespace Bellafen.Tweener
{
	public interface ITween
	{
		ITween Ease (EasingMethod easing);
		ITween Timing (TweenTiming timing);
		ITween Delay (float seconds);
		ITween Overwrite (TweenOverwrite overwrite = TweenOverwrite.Immediate);
		/// <summary>false: a member the target lacks is skipped without an error.</summary>
		ITween Validate (bool validate);
		ITween OnUpdate (EventHandler<TweenEventArgs> handler);
		/// <summary>Raised when the tween ends, with CompletedBy Complete, or Cancel when stopped or overwritten.</summary>
		ITween OnComplete (EventHandler<TweenEventArgs> handler);
		/// <summary>Yield it in a coroutine to wait until the tween has ended.</summary>
		IEnumerator WaitForEndOfTween ();
		bool IsDone { get; }
	}

	public class Tween : ITween
	{
		internal readonly object target;
		internal readonly string member;
		internal float duration;
		internal float delay;
		internal EasingMethod easing = Easing.Linear;
		internal TweenTiming timing = TweenTiming.Update;
		internal TweenOverwrite overwrite = TweenOverwrite.Default;
		internal ITweenPlugin plugin;
		bool validate = true;
		object from, to;
		float elapsed;
		bool started;
		MemberAccess access;
		event EventHandler<TweenEventArgs> updated, completed;

		public bool IsDone { get; private set; }

		public static ITween To<T> (object target, float duration, string member, T value)
		{
			return new Tween (target, duration, member, null, value, null);
		}

		internal Tween (object target, float duration, string member, object from, object to, ITweenPlugin plugin)
		{
			this.target = target;
			this.duration = duration;
			this.member = member;
			this.from = from;
			this.to = to;
			this.plugin = plugin;
			TweenRunner.Add (this);
		}

		public ITween Ease (EasingMethod easing) { this.easing = easing ?? Easing.Linear; return this; }

		public ITween Timing (TweenTiming timing) { this.timing = timing; return this; }

		public ITween Delay (float seconds) { delay = seconds; return this; }

		public ITween Overwrite (TweenOverwrite overwrite = TweenOverwrite.Immediate)
		{
			this.overwrite = overwrite;
			if (overwrite == TweenOverwrite.Immediate && !started)
				TweenRunner.Overwrite (this);
			return this;
		}

		public ITween Validate (bool validate) { this.validate = validate; return this; }

		public ITween OnUpdate (EventHandler<TweenEventArgs> handler) { updated += handler; return this; }

		public ITween OnComplete (EventHandler<TweenEventArgs> handler) { completed += handler; return this; }

		public IEnumerator WaitForEndOfTween ()
		{
			while (!IsDone)
				yield return null;
		}

		internal bool Matches (object otherTarget, string otherMember)
		{
			return ReferenceEquals (target, otherTarget) && (otherMember == null || otherMember == member);
		}

		internal bool TargetGone { get { return target == null || (target is UnityEngine.Object && (UnityEngine.Object)target == null); } }

		/// <summary>Moves the tween on by dt seconds of its clock.</summary>
		internal void Tick (float dt)
		{
			if (IsDone)
				return;
			if (TargetGone) {
				IsDone = true;
				return;
			}
			if (delay > 0f) {
				delay -= dt;
				if (delay > 0f)
					return;
				dt = -delay;
			}
			if (!started && !Begin ())
				return;
			elapsed += dt;
			Apply (duration <= 0f ? 1f : Mathf.Clamp01 (elapsed / duration));
			if (updated != null)
				updated (this, new TweenEventArgs (TweenCompletedBy.Complete));
			if (duration <= 0f || elapsed >= duration)
				End (TweenCompletedBy.Complete);
		}

		bool Begin ()
		{
			started = true;
			access = MemberAccess.Find (target, member);
			if (access == null) {
				if (validate)
					Debug.LogError ("Tween: " + target.GetType ().Name + " has no field or property '" + member + "'.");
				IsDone = true;
				return false;
			}
			if (overwrite == TweenOverwrite.Default || overwrite == TweenOverwrite.AvoidDistanceConflicts)
				TweenRunner.Overwrite (this);
			var current = access.Get (target);
			if (plugin != null && !plugin.CanTween (access.Type))
				plugin = null;
			if (plugin != null) {
				from = from ?? plugin.Read (current);
			} else {
				from = from == null ? current : Convert (from, access.Type);
				to = Convert (to, access.Type);
			}
			return true;
		}

		void Apply (float t)
		{
			var eased = easing (t);
			var value = plugin != null
				? plugin.Evaluate (access.Get (target), from, to, eased)
				: Interpolate (from, to, eased);
			access.Set (target, value);
		}

		/// <summary>Ends the tween: finished sets the end value first.</summary>
		internal void End (TweenCompletedBy by, bool finish = false)
		{
			if (IsDone)
				return;
			if (finish && (started || Begin ()) && !IsDone)
				Apply (1f);
			IsDone = true;
			if (completed != null)
				completed (this, new TweenEventArgs (by));
		}

		static object Convert (object value, Type type)
		{
			if (value != null && value.GetType () != type && value is IConvertible && type.IsPrimitive)
				return System.Convert.ChangeType (value, type);
			return value;
		}

		static object Interpolate (object a, object b, float t)
		{
			if (a is float)
				return (float)a + ((float)b - (float)a) * t;
			if (a is double)
				return (double)a + ((double)b - (double)a) * t;
			if (a is int)
				return (int)Math.Round ((int)a + ((int)b - (int)a) * t);
			if (a is Vector2)
				return (Vector2)a + ((Vector2)b - (Vector2)a) * t;
			if (a is Vector3)
				return (Vector3)a + ((Vector3)b - (Vector3)a) * t;
			if (a is Color)
				return (Color)a + ((Color)b - (Color)a) * t;
			if (a is Quaternion)
				return Quaternion.Slerp ((Quaternion)a, (Quaternion)b, t);
			return t < 1f ? a : b;
		}
	}
}
