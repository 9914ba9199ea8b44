// A small working replacement for the outside tween library Bellafen.Tweener, written from its
// callers: the runner, a hidden MonoBehaviour on a DontDestroyOnLoad GameObject made on first use,
// that ticks the running tweens in Update, FixedUpdate or LateUpdate as their TweenTiming says,
// and the access to a target's field or property by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Bellafen.Tweener.Core
{
	public class TweenRunner : MonoBehaviour
	{
		static TweenRunner instance;
		static readonly List<Tween> tweens = new List<Tween> ();

		internal static void Add (Tween tween)
		{
			if (instance == null) {
				var go = new GameObject ("Tweener");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad (go);
				instance = go.AddComponent<TweenRunner> ();
			}
			tweens.Add (tween);
		}

		internal static void Stop (object target, string member, bool finish)
		{
			foreach (var tween in tweens.ToArray ())
				if (!tween.IsDone && tween.Matches (target, member))
					tween.End (finish ? TweenCompletedBy.Complete : TweenCompletedBy.Cancel, finish);
			tweens.RemoveAll (t => t.IsDone);
		}

		internal static bool Has (object target, string member)
		{
			return tweens.Exists (t => !t.IsDone && t.Matches (target, member));
		}

		/// <summary>Cancels the other running tweens of the same target and member.</summary>
		internal static void Overwrite (Tween tween)
		{
			foreach (var other in tweens.ToArray ())
				if (other != tween && !other.IsDone && other.Matches (tween.target, tween.member))
					other.End (TweenCompletedBy.Cancel);
		}

		static void Tick (Func<Tween, bool> here)
		{
			foreach (var tween in tweens.ToArray ()) {
				if (tween.IsDone || !here (tween))
					continue;
				var real = (tween.timing & (TweenTiming.RealTime | TweenTiming.UnscaledTime)) != 0;
				var fixedStep = (tween.timing & (TweenTiming.FixedUpdate | TweenTiming.AfterFixedUpdate)) != 0 && !real;
				tween.Tick (real ? Time.unscaledDeltaTime : fixedStep ? Time.fixedDeltaTime : Time.deltaTime);
			}
			tweens.RemoveAll (t => t.IsDone);
		}

		static bool InFixedUpdate (Tween t)
		{
			// real-time tweens tick in Update, as FixedUpdate stops while the game is paused
			return (t.timing & (TweenTiming.FixedUpdate | TweenTiming.AfterFixedUpdate)) != 0
				&& (t.timing & (TweenTiming.RealTime | TweenTiming.UnscaledTime)) == 0;
		}

		static bool InLateUpdate (Tween t) { return (t.timing & TweenTiming.Delayed) != 0; }

		void Update () { Tick (t => !InFixedUpdate (t) && !InLateUpdate (t)); }

		void FixedUpdate () { Tick (InFixedUpdate); }

		void LateUpdate () { Tick (InLateUpdate); }
	}

	/// <summary>A field or property of a target, found by name, public or not, on its type or a base type.</summary>
	public class MemberAccess
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		FieldInfo fieldInfo;
		PropertyInfo propertyInfo;

		public Type Type { get { return fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType; } }

		public static MemberAccess Find (object target, string name)
		{
			for (var type = target.GetType (); type != null; type = type.BaseType) {
				var fieldInfo = type.GetField (name, Flags);
				if (fieldInfo != null)
					return new MemberAccess { fieldInfo = fieldInfo };
				var propertyInfo = type.GetProperty (name, Flags);
				if (propertyInfo != null && propertyInfo.CanRead && propertyInfo.CanWrite)
					return new MemberAccess { propertyInfo = propertyInfo };
			}
			return null;
		}

		public object Get (object target) { return fieldInfo != null ? fieldInfo.GetValue (target) : propertyInfo.GetValue (target, null); }

		public void Set (object target, object value)
		{
			if (fieldInfo != null)
				fieldInfo.SetValue (target, value);
			else
				propertyInfo.SetValue (target, value, null);
		}
	}
}
