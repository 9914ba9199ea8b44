using UnityEngine;

/// <summary>
/// Pans the camera be applying speed.
/// Useful when the camera should look somewhere else.
/// </summary>
public class CameraPan : MonoBehaviour {

	/// <summary>
	/// The speed to apply to the camera's position.
	/// </summary>
	public Vector3 speed;

	/// <summary>
	/// The slowdown factor per second.
	/// </summary>
	public float slowdownFactor;

	/// <summary>
	/// The slowdown.
	/// </summary>
	public float slowdown;

	protected void LateUpdate() {
		transform.position += speed * Time.deltaTime * slowdown;
		// slowdown falls linearly; e.g. 1 with factor 0.5 reaches 0 after 2 s and stays at 0
		// after that.
		slowdown = Mathf.Max(0f, slowdown - slowdownFactor * Time.deltaTime);
	}
}
