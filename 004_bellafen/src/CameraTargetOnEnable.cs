/*
 * Makes this object the camera target while it is enabled, optionally fades the follow camera's
 * motion in over fadeIn seconds, and releases the target on disable.
 */
using UnityEngine;

public class CameraTargetOnEnable : MonoBehaviour {

	public float fadeIn;
	
	protected void OnEnable() {
		Reference.CameraTarget = gameObject;
		
		if(fadeIn > 0f) {
			FollowCamera.Main.FadeMotionIn(fadeIn);
		}
	}
	protected void OnDisable() {
		// Clears the target only if another object has not taken it over in the meantime.
		if(Reference.CameraTarget == gameObject) {
			Reference.CameraTarget = null;
		}
	}
}
