using UnityEngine;

/// <summary>
/// Random values that change smoothly with the game time: 1D value noise in -1..1, sampled at
/// Time.time * speed. Different seeds give unrelated curves.
/// </summary>
public static class SmoothRandom {
	public static Vector2 GetVector2(float speed) {
		return GetVector2(speed, 15.73f, 63.94f);
	}

	public static Vector2 GetVector2(float speed, float seedX, float seedY) {
		float t = Time.time * speed;
		return new Vector2(Noise(t, seedX), Noise(t, seedY));
	}

	private static float Noise(float t, float seed) {
		t += seed * 1000f;
		float i = (float)System.Math.Floor(t);
		float f = t - i;
		// Smoothstep between the random values at the two neighbouring whole numbers
		f = f * f * (3f - 2f * f);
		return Mathf.Lerp(Lattice(i), Lattice(i + 1f), f);
	}

	/// <summary>A random value in -1..1 fixed for each whole number i (an integer hash).</summary>
	private static float Lattice(float i) {
		unchecked {
			uint n = (uint)(int)i;
			n ^= n >> 16;
			n *= 0x7feb352d;
			n ^= n >> 15;
			n *= 0x846ca68b;
			n ^= n >> 16;
			return n / 2147483647.5f - 1f;
		}
	}
}
