using UnityEngine;

public struct Sphere {
	public Vector3 center;
	public float radius;

	public Sphere(Vector3 center, float radius) {
		this.center = center;
		this.radius = radius;
	}

	public bool IsInside(Vector3 point) {
		return (point - center).sqrMagnitude <= radius * radius;
	}

	/// <summary>
	/// The parameters of the line (see Line) that lie inside the sphere; not IsValid when the line
	/// misses it.
	/// </summary>
	public Range Intersect(Line line) {
		// |origin + direction * t - center|^2 = radius^2, solved for t
		Vector3 offset = line.origin - center;
		float a = Vector3.Dot(line.direction, line.direction);
		float b = 2f * Vector3.Dot(offset, line.direction);
		float c = Vector3.Dot(offset, offset) - radius * radius;
		float discriminant = b * b - 4f * a * c;

		if (a == 0f)
			return c <= 0f ? new Range(line.range.min, line.range.max) : new Range(float.NaN, float.NaN);
		if (discriminant < 0f)
			return new Range(float.NaN, float.NaN);

		float root = Mathf.Sqrt(discriminant);
		return new Range(
			Mathf.Max((-b - root) / (2f * a), line.range.min),
			Mathf.Min((-b + root) / (2f * a), line.range.max));
	}
}
