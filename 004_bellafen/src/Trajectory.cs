using UnityEngine;

/// <summary>
/// Ballistic shots without drag: the target lies at (x, y) from the start, angles are in radians
/// above the horizontal, gravity is the downward acceleration (positive). Only the distance of x
/// counts, the shot goes toward the target's side. Both give NaN when no shot reaches the target.
/// </summary>
public static class Trajectory {
	/// <summary>The speed that reaches target when fired at angle.</summary>
	public static float CalculateShotVelocity(Vector2 target, float angle, float gravity) {
		float x = Mathf.Abs(target.x);
		float cos = Mathf.Cos(angle);
		float rise = x * Mathf.Tan(angle) - target.y;
		if (rise <= 0f || cos <= 0f)
			return float.NaN;
		return Mathf.Sqrt(gravity * x * x / (2f * cos * cos * rise));
	}

	/// <summary>The lower (flatter) of the two angles that reach target at speed.</summary>
	public static float CalculateShotAngle(Vector2 target, float speed, float gravity) {
		float x = Mathf.Abs(target.x);
		float v2 = speed * speed;
		float discriminant = v2 * v2 - gravity * (gravity * x * x + 2f * target.y * v2);
		if (discriminant < 0f)
			return float.NaN;
		return Mathf.Atan2(v2 - Mathf.Sqrt(discriminant), gravity * x);
	}
}
