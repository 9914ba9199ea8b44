using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Yield instructions for coroutines. ForSeconds follows the scaled game time; the others run a
/// small coroutine on host, so they go on while the game's time scale is zero (pause, fades).
/// </summary>
public static class Wait {
	public static YieldInstruction ForSeconds(float seconds) {
		return new WaitForSeconds(seconds);
	}

	/// <summary>Waits seconds of Time.unscaledTime.</summary>
	public static Coroutine ForUnscaledSeconds(MonoBehaviour host, float seconds) {
		return host.StartCoroutine(UnscaledSeconds(seconds));
	}

	/// <summary>Waits seconds of Time.realtimeSinceStartup.</summary>
	public static Coroutine ForRealSeconds(MonoBehaviour host, float seconds) {
		return host.StartCoroutine(RealSeconds(seconds));
	}

	/// <summary>Waits until condition returns true, checked once a frame.</summary>
	public static Coroutine Until(MonoBehaviour host, Func<bool> condition) {
		return host.StartCoroutine(UntilTrue(condition));
	}

	private static IEnumerator UnscaledSeconds(float seconds) {
		float end = Time.unscaledTime + seconds;
		while (Time.unscaledTime < end)
			yield return null;
	}

	private static IEnumerator RealSeconds(float seconds) {
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}

	private static IEnumerator UntilTrue(Func<bool> condition) {
		while (!condition())
			yield return null;
	}
}
