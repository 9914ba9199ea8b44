using UnityEngine;

/// <summary>A 2D vector in polar form: a length and an angle in radians from the +x axis.</summary>
public struct Polar2 {
	public float radius;
	public float angle;

	public Polar2(float radius, float angle) {
		this.radius = radius;
		this.angle = angle;
	}

	public static implicit operator Vector2(Polar2 p) {
		return new Vector2(Mathf.Cos(p.angle) * p.radius, Mathf.Sin(p.angle) * p.radius);
	}
}
