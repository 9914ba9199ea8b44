// A small working replacement for the outside tween library Bellafen.Tweener, written from its
// callers in the game's files: Animate (To, FromTo, Stop, Finish, Has, On, Group), the this.To
// extension, the enums and the event args. Tweens really move a field or property over the
// stand-in engine's frames (see Core/TweenRunner.cs).
using System;
using Bellafen.Tweener.Collections;
using Bellafen.Tweener.Core;
using Bellafen.Tweener.Plugins;

namespace Bellafen.Tweener
{
	/// <summary>Where a tween is ticked and which clock it uses.</summary>
	[Flags]
	public enum TweenTiming
	{
		Default = 0,
		Update = 1,
		FixedUpdate = 2,
		AfterFixedUpdate = 4,
		// ticked in LateUpdate, after the frame's other updates
		Delayed = 8,
		UnscaledTime = 16,
		RealTime = 32,
		RealtimeNormal = Update | RealTime,
		Menu = Update | RealTime,
		// named as a timing by DragBehavior; ticks as Update
		EaseInOutElastic = 64
	}

	/// <summary>What a new tween does to the running tweens of the same member.</summary>
	public enum TweenOverwrite
	{
		// the others are cancelled when the new tween starts (after its delay)
		Default,
		// the others are cancelled as soon as the new tween is made
		Immediate,
		None,
		ConcurrentAll,
		AvoidDistanceConflicts
	}

	public enum TweenCompletedBy
	{
		Complete,
		Cancel
	}

	public class TweenEventArgs : EventArgs
	{
		public TweenCompletedBy CompletedBy { get; private set; }

		public TweenEventArgs (TweenCompletedBy completedBy) { CompletedBy = completedBy; }
	}

	public static class Animate
	{
		public static ITween To<T> (object target, float duration, string member, T value)
		{
			return Tween.To<T> (target, duration, member, value);
		}

		public static ITween FromTo<T> (object target, float duration, string member, T from, T to, ITweenPlugin plugin = null)
		{
			return new Tween (target, duration, member, from, to, plugin);
		}

		/// <summary>Cancels the target's tweens (of one member, or all when member is null).</summary>
		public static void Stop (object target, string member = null)
		{
			TweenRunner.Stop (target, member, false);
		}

		/// <summary>Sets the target's tweens to their end values and completes them.</summary>
		public static void Finish (object target, string member = null)
		{
			TweenRunner.Stop (target, member, true);
		}

		public static bool Has (object target, string member = null)
		{
			return TweenRunner.Has (target, member);
		}

		/// <summary>Starts a chain of tweens on one target: On(t).Over(d).To("a", x).To("b", y).</summary>
		public static ITweenGroup On (object target)
		{
			return new TweenGroup (target);
		}

		public static ITweenGroup Group ()
		{
			return new TweenGroup (null);
		}
	}

	public static class TweenExtensions
	{
		public static ITween To<T> (this UnityEngine.Object target, float duration, string member, T value)
		{
			return Tween.To<T> (target, duration, member, value);
		}
	}
}
