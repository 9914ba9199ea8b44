/*
 * When dropped, gives the rigidbody a one-off push and spin from the configured impulse and torque
 * vectors.
 */
using UnityEngine;

public class ForceOnDrop : MonoBehaviour {
	
	public Vector3 impulse;
	public Vector3 torque;
	
	public void OnDrop(GameObject dropper) {
		rigidbody.AddForce(impulse, ForceMode.Impulse);
		rigidbody.AddTorque(torque, ForceMode.Impulse);
	}
}
