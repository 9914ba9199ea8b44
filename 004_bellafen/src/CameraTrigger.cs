using UnityEngine;

/// <summary>
/// Executes a change in the camera when the
/// character walks inside this object's collider.
/// </summary>
public class CameraTrigger : MonoBehaviour {
	public enum ResetAction {
		Nothing,
		ResetToPrevious,
		ResetToDefaults
	}

	/// <summary>
	/// Whether to change the reference the camera looks at.
	/// </summary>
	public bool changeOverrideTarget;

	/// <summary>
	/// If <see cref="changeOverrideTarget"/> is set, the new reference.
	/// </summary>
	public GameObject overrideTarget;

	/// <summary>
	/// Whether to change the camera's height offset.
	/// </summary>
	public bool changeHeightOffset;

	/// <summary>
	/// If <see cref="changeHeightOffset"/> is set, the new height offset.
	/// </summary>
	public float newHeightOffset;

	/// <summary>
	/// What to do when the trigger is exited.
	/// </summary>
	public ResetAction onExit;

	/// <summary>
	/// Easing speed of the changes, per second.
	/// </summary>
	public float speed = 1;

	/// <summary>
	/// The follow camera instance.
	/// </summary>
	protected FollowCamera followCamera;

	protected GameObject previousOverrideTarget;
	protected float previousHeightOffset;

	protected bool isTriggered;
	protected GameObject triggerObject;

	#region Unity methods

	protected void Start() {
		// Expects the FollowCamera on the parent of Camera.main; without that component the
		// trigger turns itself off.
		followCamera = Camera.main.transform.parent.GetComponent<FollowCamera>();
		if (followCamera == null) enabled = false;
	}

	protected void OnTriggerEnter(Collider other) {
		// Only the current camera target sets off the trigger.
		if (other.gameObject != Reference.CameraTarget) return;

		isTriggered = true;
		triggerObject = other.gameObject;

		if (changeOverrideTarget) {
			previousOverrideTarget = followCamera.OverrideTarget;
			followCamera.OverrideTarget = overrideTarget;
		}

		if (changeHeightOffset) {
			// The value Tween returns is kept as the height offset that ResetToPrevious restores.
			previousHeightOffset = followCamera.Tween("currentHeightOffset", newHeightOffset, speed);
		}
	}

	protected void OnTriggerExit(Collider other) {
		if (other.gameObject != Reference.CameraTarget) return;

		Exit();
	}

	protected void Exit() {
		isTriggered = false;
		triggerObject = null;

		if (changeOverrideTarget) {
			// Exit always clears the override target, whatever onExit is set to.
			followCamera.OverrideTarget = null;
		}
		
		// With Nothing, the height offset stays at its new value.
		if (onExit == ResetAction.ResetToDefaults) {

			if (changeHeightOffset) {
				followCamera.Reset("currentHeightOffset", speed);
			}

		} else if (onExit == ResetAction.ResetToPrevious) {

			if (changeHeightOffset) {
				followCamera.Tween("currentHeightOffset", previousHeightOffset, speed);
			}

		}
	}

	protected void Update() {
		// A destroyed target compares equal to null and sends no exit event, so the exit is run
		// here.
		if (isTriggered && triggerObject == null) {
			Exit();
		}
	}

	#endregion
}
