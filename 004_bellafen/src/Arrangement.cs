using UnityEngine;

/// <summary>Points laid out between two positions, e.g. for ParticlesArrange.</summary>
public static class Arrangement {
	/// <summary>count points evenly from start to end, both included.</summary>
	public static Vector3[] Line(Vector3 start, Vector3 end, int count) {
		return Curve(start, end, 0f, count);
	}

	/// <summary>
	/// count points from start to end along an upward arc (a parabola) whose middle lies
	/// height * the distance / 4 above the straight line.
	/// </summary>
	public static Vector3[] Curve(Vector3 start, Vector3 end, float height, int count) {
		var points = new Vector3[count];
		float lift = height * Vector3.Distance(start, end) / 4f;
		for (int i = 0; i < count; i++) {
			float t = count > 1 ? (float)i / (count - 1) : 0f;
			points[i] = Vector3.Lerp(start, end, t) + Vector3.up * (4f * lift * t * (1f - t));
		}
		return points;
	}
}
