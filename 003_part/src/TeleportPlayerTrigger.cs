/*
 * When the player enters, moves the player's body to targetPosition and shifts the camera's parent
 * by the same offset.
 */
using UnityEngine;
using Boo.Lang;

public class TeleportPlayerTrigger : MonoBehaviour {
	public Transform targetPosition;
	
	public virtual void OnTriggerEnter(Collider collider) {
		if (Relations.Is(collider.gameObject, new string[]{"player"})) {
			// The offset must be taken before the body moves, because afterwards it would be zero.
			Camera.main.transform.parent.position += (targetPosition.position - collider.attachedRigidbody.transform.position);
			collider.attachedRigidbody.transform.position = targetPosition.position;
		}
	}
}
