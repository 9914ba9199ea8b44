// A small working replacement for the outside tween library Bellafen.Tweener, written from its
// callers: the easing curves they name, mapping a tween's progress 0..1 to its eased progress.
using UnityEngine;

namespace Bellafen.Tweener
{
	public delegate float EasingMethod (float t);

	public static class Easing
	{
		public static readonly EasingMethod Linear = t => t;

		public static readonly EasingMethod QuadraticOut = t => -t * (t - 2f);

		public static readonly EasingMethod QuadraticInOut = t => t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;

		public static readonly EasingMethod CubicOut = t => (t - 1f) * (t - 1f) * (t - 1f) + 1f;

		public static readonly EasingMethod CircularIn = t => 1f - Mathf.Sqrt (1f - t * t);

		public static readonly EasingMethod CircularOut = t => Mathf.Sqrt ((2f - t) * t);

		public static readonly EasingMethod ElasticOut = t =>
			t <= 0f || t >= 1f ? t : Mathf.Pow (2f, -10f * t) * Mathf.Sin ((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
	}
}
