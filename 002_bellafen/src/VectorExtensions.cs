using UnityEngine;

public static class VectorExtensions {
	/// <summary>Multiplies component by component.</summary>
	public static Vector3 Multiply(this Vector3 a, Vector3 b) {
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}

	/// <summary>Flips the sign of each of the given axes at random, each on its own.</summary>
	public static Vector3 RandomizeSigns(this Vector3 v, VectorAxis axes = VectorAxis.x | VectorAxis.y | VectorAxis.z) {
		if ((axes & VectorAxis.x) != 0)
			v.x *= MathExtensions.RandomSign;
		if ((axes & VectorAxis.y) != 0)
			v.y *= MathExtensions.RandomSign;
		if ((axes & VectorAxis.z) != 0)
			v.z *= MathExtensions.RandomSign;
		return v;
	}

	/// <summary>Each component becomes a random value between -component and component.</summary>
	public static Vector3 Randomize(this Vector3 v) {
		return new Vector3(v.x.Randomize(), v.y.Randomize(), v.z.Randomize());
	}

	public static Vector2 ToVector2(this Vector3 v) {
		return new Vector2(v.x, v.y);
	}

	/// <summary>The vector with the given axes set to value.</summary>
	public static Vector3 SetAxis(this Vector3 v, VectorAxis axes, float value) {
		if ((axes & VectorAxis.x) != 0)
			v.x = value;
		if ((axes & VectorAxis.y) != 0)
			v.y = value;
		if ((axes & VectorAxis.z) != 0)
			v.z = value;
		return v;
	}

	/// <summary>The component on axis (the first of them when several are given); 0 for none.</summary>
	public static float GetAxis(this Vector3 v, VectorAxis axis) {
		if ((axis & VectorAxis.x) != 0)
			return v.x;
		if ((axis & VectorAxis.y) != 0)
			return v.y;
		if ((axis & VectorAxis.z) != 0)
			return v.z;
		return 0f;
	}

	/// <summary>
	/// Limits the direction's angle (degrees, from the +x axis, counter-clockwise) to range, keeping
	/// its length. With mirrored, a direction pointing left is measured from the -x axis instead
	/// (upward still positive), so one range serves both facings.
	/// </summary>
	public static Vector2 ClampAngle(this Vector2 v, Range range, bool mirrored) {
		bool flip = mirrored && v.x < 0;
		float angle = Mathf.Atan2(v.y, flip ? -v.x : v.x) * Mathf.Rad2Deg;
		angle = range.Clamp(angle) * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(angle) * (flip ? -1 : 1), Mathf.Sin(angle)) * v.magnitude;
	}
}
