using System;
using UnityEngine;

/// <summary>
/// A closed interval [min, max] of floats, editable in the inspector. It is valid while
/// min &lt;= max; Sphere.Intersect gives an invalid one (NaN) when there is no intersection.
/// </summary>
[Serializable]
public class Range {
	public float min;
	public float max;

	public Range() {
	}

	public Range(float min, float max) {
		this.min = min;
		this.max = max;
	}

	public bool IsValid {
		get { return min <= max; }
	}

	public float Width {
		get { return max - min; }
	}

	public float Average {
		get { return (min + max) / 2f; }
	}

	/// <summary>A random value inside the range.</summary>
	public float Random() {
		return Random(min, max);
	}

	/// <summary>A random value between a and b; a alone when they are equal (also infinite).</summary>
	public static float Random(float a, float b) {
		return a == b ? a : UnityEngine.Random.Range(a, b);
	}

	public bool IsInRange(float value) {
		return value >= min && value <= max;
	}

	/// <summary>Where value lies in the range: 0 at min, 1 at max, beyond them outside.</summary>
	public float Position(float value) {
		return (value - min) / (max - min);
	}

	/// <summary>Position clamped to 0..1.</summary>
	public float PositionClamped(float value) {
		return Mathf.Clamp01(Position(value));
	}

	/// <summary>The value at position (0 is min, 1 is max), the inverse of Position.</summary>
	public float ValueAt(float position) {
		return min + (max - min) * position;
	}

	public float Clamp(float value) {
		return Mathf.Clamp(value, min, max);
	}
}
