using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Throttles work done in Update: Seconds is true on the first call for a key, then again only
/// once interval seconds of game time have passed since it was last true for that key.
/// </summary>
public static class OnlyEvery {
	private static readonly Dictionary<object, float> lastTimes = new Dictionary<object, float>();

	public static bool Seconds(float interval, object key) {
		float last;
		if (lastTimes.TryGetValue(key, out last) && Time.time < last + interval)
			return false;
		lastTimes[key] = Time.time;
		return true;
	}
}
