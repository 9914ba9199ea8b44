using UnityEngine;

/// <summary>
/// A line through origin along direction, limited to the parameters in range: a point is
/// origin + direction * t for t in range. Segment(a, b) has range [0, 1].
/// </summary>
public struct Line {
	public Vector3 origin;
	public Vector3 direction;
	public Range range;

	public static Line Segment(Vector3 from, Vector3 to) {
		return new Line { origin = from, direction = to - from, range = new Range(0f, 1f) };
	}
}
