/*
 * Reacts only to the camera target: entering locks the follow camera's height under this trigger's
 * identifier, leaving above the trigger's origin unlocks it, and leaving below it applies a fake
 * fall death.
 */
using UnityEngine;

public class AbyssTrigger : MonoBehaviour {

	public float fadeDistance = 5f;

	protected void OnTriggerEnter (Collider other)
	{
		if (other.gameObject != Reference.CameraTarget) return;

		FollowCamera.Main.LockY(this.GetIdentifier(), float.NaN, fadeDistance);
	}

	protected void OnTriggerExit (Collider other)
	{
		if (other.gameObject != Reference.CameraTarget) return;

		if (other.transform.position.y > transform.position.y) {
			FollowCamera.Main.Unlock(this.GetIdentifier());
		} else {
			Hurt.Apply(this, other.gameObject, HurtType.FakeFallDeath);
		}
	}

}
