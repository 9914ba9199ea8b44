// A small working replacement for the outside tween library Bellafen.Tweener, written from its
// callers: ITweenGroup, the chain made by Animate.On(target) and Animate.Group(). It keeps its
// settings (duration, ease, timing, delay, overwrite, plugin), hands them to each tween it makes
// or is given, and stops, finishes or waits for its tweens.
using System;
using System.Collections;
using System.Collections.Generic;
using Bellafen.Tweener.Plugins;

namespace Bellafen.Tweener
{
	public interface ITweenGroup
	{
		ITweenGroup Over (float duration);
		ITweenGroup Ease (EasingMethod easing);
		ITweenGroup Timing (TweenTiming timing);
		ITweenGroup Delay (float seconds);
		ITweenGroup Overwrite (TweenOverwrite overwrite);
		/// <summary>Uses the plugin for every later member it can tween.</summary>
		ITweenGroup Automate (ITweenPlugin plugin, bool enable);
		/// <summary>Tweens a member of the group's target over the group's duration.</summary>
		ITweenGroup To<T> (string member, T value, ITweenPlugin plugin = null);
		ITweenGroup To<T> (object target, float duration, string member, T value);
		ITweenGroup Add (ITween tween);
		void Stop (object target = null);
		void Finish (object target);
		/// <summary>Yield it in a coroutine to wait until the group's tweens have ended.</summary>
		IEnumerator WaitForTweenDuration ();
	}
}

namespace Bellafen.Tweener.Collections
{
	public class TweenGroup : ITweenGroup
	{
		readonly object target;
		readonly List<Tween> tweens = new List<Tween> ();
		float duration;
		float? delay;
		EasingMethod easing;
		TweenTiming? timing;
		TweenOverwrite? overwrite;
		ITweenPlugin plugin;

		public TweenGroup (object target) { this.target = target; }

		public ITweenGroup Over (float duration) { this.duration = duration; return this; }

		public ITweenGroup Ease (EasingMethod easing) { this.easing = easing; return Apply (); }

		public ITweenGroup Timing (TweenTiming timing) { this.timing = timing; return Apply (); }

		public ITweenGroup Delay (float seconds) { delay = seconds; return Apply (); }

		public ITweenGroup Overwrite (TweenOverwrite overwrite) { this.overwrite = overwrite; return Apply (); }

		public ITweenGroup Automate (ITweenPlugin plugin, bool enable) { this.plugin = enable ? plugin : null; return this; }

		public ITweenGroup To<T> (string member, T value, ITweenPlugin plugin = null)
		{
			return Add (new Tween (target, duration, member, null, value, plugin ?? this.plugin));
		}

		public ITweenGroup To<T> (object target, float duration, string member, T value)
		{
			return Add (new Tween (target, duration, member, null, value, plugin));
		}

		public ITweenGroup Add (ITween tween)
		{
			tweens.RemoveAll (t => t.IsDone);
			tweens.Add ((Tween)tween);
			return Apply ();
		}

		public void Stop (object target = null)
		{
			foreach (var tween in tweens.ToArray ())
				if (target == null || ReferenceEquals (tween.target, target))
					tween.End (TweenCompletedBy.Cancel);
		}

		public void Finish (object target)
		{
			foreach (var tween in tweens.ToArray ())
				if (ReferenceEquals (tween.target, target))
					tween.End (TweenCompletedBy.Complete, true);
		}

		public IEnumerator WaitForTweenDuration ()
		{
			while (tweens.Exists (t => !t.IsDone))
				yield return null;
		}

		ITweenGroup Apply ()
		{
			foreach (var tween in tweens) {
				if (easing != null)
					tween.easing = easing;
				if (timing.HasValue)
					tween.timing = timing.Value;
				if (delay.HasValue)
					tween.delay = delay.Value;
				if (overwrite.HasValue)
					tween.overwrite = overwrite.Value;
			}
			return this;
		}
	}
}
