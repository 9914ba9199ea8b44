using UnityEngine;


/// <summary>
/// Punches the walk-to target just before a head-on approach brings it to proActionBestDistance.
/// The punch is timed so the animation can finish by then.
/// </summary>
public class ProPunchBehavior : WightBehavior {
	public string punchAction;
	public float proActionBestDistance = 1;
	public float punchAnimationTime = 0.5f;
	
	[Helper]
	protected TargetHelper targetHelper;
	[Helper]
	protected LayerHelper layers;
	
	/// <summary>
	/// A squared radius, so targets beyond 50 units are ignored.
	/// </summary>
	protected float proActionCheckSqrRadius = 2500;
	
	private void Update() {
		if (!this.IsLoaded)
			return;
		
		if (targetHelper.WalkTo != null)
			ProAction();
	}
	
	private void ProAction() {
		if (targetHelper.WalkTo == null)
			return;
		
		if ((1 << targetHelper.WalkTo.layer & layers.DefaultActionMask) == 0)
			return;
		
		Vector3 diff = targetHelper.WalkTo.transform.position - Core.transform.position;
		
		if (diff.sqrMagnitude > proActionCheckSqrRadius)
			return;
		
		Vector2 velocityTarget = targetHelper.WalkTo.rigidbody.velocity;
		Vector2 velocitySelf = Core.rigidbody.velocity;
		
		Vector3 velocityDirection = velocityTarget - velocitySelf;
		
		float angleDifference = Vector3.Angle(diff, velocityDirection);
		
		// This goes on only when the relative velocity points more than 135 degrees away from the
		// offset, so the target is closing in roughly head on.
		if (angleDifference <= 135)
			return;
		
		Vector2 normal = new Vector2(diff.y, -diff.x);
		// The intersection is the projection of the relative velocity onto the offset line, so its
		// length is the closing speed.
		Vector2 intersectionPoint = Intersect(Vector2.zero, diff, velocityDirection, normal);
		float pathToCrossvector = intersectionPoint.magnitude;
		
		// For example, a distance of 5, a best distance of 1 and a closing speed of 10 give 0.4 s.
		// Subtracting 0.5 gives -0.1, so the punch fires.
		float angleTime = (diff.magnitude - proActionBestDistance) / pathToCrossvector;
		float timeLeft = angleTime - punchAnimationTime;
		
		
		if (timeLeft < 0) {
			Core.ExecuteAction(punchAction, targetHelper.WalkTo.gameObject);
		}
	}
	
	/// <summary>
	/// Solves the two lines in slope and intercept form, y = m x + n. Parallel lines return the
	/// zero vector.
	/// </summary>
	private Vector2 Intersect(Vector2 s1, Vector2 d1, Vector2 s2, Vector2 d2) {
		float m1 = d1.y / d1.x;
		float n1 = s1.y - m1 * s1.x;

		float m2 = d2.y / d2.x;
		float n2 = s2.y - m2 * s2.x;

		if (m1 == m2) {
			// Parallel lines
			return Vector2.zero;
		}
		
		Vector2 v3 = new Vector2();
		v3.x = (n2-n1)/(m1-m2);
		v3.y = m1 * v3.x + n1;
		
		return v3;
	}
}
