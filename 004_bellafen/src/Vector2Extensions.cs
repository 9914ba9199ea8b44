using UnityEngine;

/// <summary>Polar form kept in a Vector2: x is the length, y the angle in radians from the +x axis.</summary>
public static class Vector2Extensions {
	public static Vector2 ToPolar(this Vector2 v) {
		return new Vector2(v.magnitude, Mathf.Atan2(v.y, v.x));
	}

	public static Vector2 ToCartesian(this Vector2 polar) {
		return new Polar2(polar.x, polar.y);
	}
}
