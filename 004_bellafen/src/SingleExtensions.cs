using UnityEngine;

public static class SingleExtensions {
	/// <summary>A random value between -f and f.</summary>
	public static float Randomize(this float f) {
		return Random.Range(-f, f);
	}

	/// <summary>A random value between 0 and f.</summary>
	public static float RandomizePositive(this float f) {
		return Random.Range(0f, f);
	}

	public static float Abs(this float f) {
		return Mathf.Abs(f);
	}

	public static float Squared(this float f) {
		return f * f;
	}

	/// <summary>Moves current toward target by at most speed per second of this frame.</summary>
	public static float Gravitate(this float current, float target, float speed) {
		return Mathf.MoveTowards(current, target, speed * Time.deltaTime);
	}
}
