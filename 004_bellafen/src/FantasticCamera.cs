using UnityEngine;

/// <summary>
/// The little tweaks so that the fantastic look of the game 
/// is more noticeable.
/// </summary>
public class FantasticCamera : MonoBehaviour {

	/// <summary>
	/// Horizontal repositioning range.
	/// </summary>
	public Range xRange;

	/// <summary>
	/// Vertical repositioning range.
	/// </summary>
	public Range yRange;

	/// <summary>
	/// The maximum speed at which the camera
	/// can be repositioned.
	/// </summary>
	public float maxSpeed = 500;

	protected void OnDrawGizmos() {
		// Draw the place the character can be on screen.
		Camera cam = Camera.main;
		// Gizmo lines are drawn halfway between the clip planes, measured from the camera.
		float z = (cam.nearClipPlane + cam.farClipPlane) / 2;
		float h = 0.05f;
		for (int i = 0; i < 4; i++) {
			float y = i < 2 ? yRange.min : yRange.max;
			Gizmos.color = i < 2 ? Color.red : Color.green;
			// A range value r maps to viewport 0.5 ± r/2; e.g. 0.4 gives 0.3 and 0.7.
			float fY = 0.5f + y * 0.5f * ((i % 2) * 2 - 1);
			Vector3 from = cam.ViewportToWorldPoint(new Vector3(0.5f - h, fY, z));
			Vector3 to = cam.ViewportToWorldPoint(new Vector3(0.5f + h, fY, z));
			Gizmos.DrawLine(from, to);
		}
		for (int i = 0; i < 4; i++) {
			float x = i < 2 ? xRange.min : xRange.max;
			Gizmos.color = i < 2 ? Color.red : Color.green;
			float fX = 0.5f + x * 0.5f * ((i % 2) * 2 - 1);
			Vector3 from = cam.ViewportToWorldPoint(new Vector3(fX, 0.5f - h, z));
			Vector3 to = cam.ViewportToWorldPoint(new Vector3(fX, 0.5f + h, z));
			Gizmos.DrawLine(from, to);
		}
	}

	protected void LateUpdate() {
		if (Reference.CameraTarget == null) return;

		Camera cam = Camera.main;
		Vector3 target = Reference.CameraTarget.transform.position;
		Vector3 screenPos = cam.WorldToViewportPoint(target);
		Vector3 directionVector = target - transform.position;
		Vector3 movement = directionVector.normalized;

		// The target's distance from the screen centre on each axis: 0 at the centre and 1 at the
		// edge, before Range.Position.
		Vector2 posFactor = new Vector2(
			xRange.Position(Mathf.Abs((screenPos.x - 0.5f) * 2)),
			yRange.Position(Mathf.Abs((screenPos.y - 0.5f) * 2))
		);

		// Handle x axis
		if (posFactor.x < 0) {
			movement.x = 0;
		} else if (posFactor.x > 1) {
			movement.x = directionVector.x;
		} else {
			movement.x *= posFactor.x * maxSpeed * Time.deltaTime;
		}

		// Handle y axis
		if (posFactor.y < 0) {
			movement.y = 0;
		} else if (posFactor.y > 1) {
			movement.y = directionVector.y;
		} else {
			movement.y *= posFactor.y * maxSpeed * Time.deltaTime;
		}

		// Apply movement
		movement.z = 0;
		transform.position += movement;
	}
}
