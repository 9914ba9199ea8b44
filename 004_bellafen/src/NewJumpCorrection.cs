/*
 * Adjusts physics on this rigidbody. When the component is enabled at Start it sets drag and mass,
 * then pushes the body along its local down axis every frame. One second after Start it writes
 * movement, jump and fly tuning into the WalkAction, JumpAction and FlyAction found in its
 * children.
 */
using UnityEngine;
using System.Collections;

public class NewJumpCorrection : MonoBehaviour {
	public float myMass = 2f;
	public float myDrag = 1f;
	
	public float forceDown = 15f;
	public float moveVelocity = 75f;
	public float moveStrength = 16f;
	public float switchPhysicMaterialFor = 1f;
	public float jumpStrength = 23f;
	public float flyStrength = 16f;
	public float flyVelocity = 60f;
	
	void Start() {
		if (this.enabled) {
			rigidbody.drag = myDrag;
			rigidbody.mass = myMass;
			StartCoroutine(JumpForceOverwrite());
		}
	}
	
	void Update() {
		// A relative force, so "down" follows the body's own rotation, scaled by forceDown (15 by
		// default).
		rigidbody.AddRelativeForce(Vector3.up * -forceDown);
	}

	IEnumerator JumpForceOverwrite() {
		// The child actions are looked up only after this delay, and any that is missing is
		// skipped.
		yield return new WaitForSeconds(1f);
		
		WalkAction someScriptA = GetComponentInChildren<WalkAction>();
		if (someScriptA) {
			someScriptA.targetVelocity = moveVelocity;
			someScriptA.strength = moveStrength;
			someScriptA.switchPhysicMaterialFor = switchPhysicMaterialFor;
		}
		
		JumpAction someScriptB = GetComponentInChildren<JumpAction>();
		if (someScriptB) {
			someScriptB.jumpStrength = jumpStrength;
		}
		
		FlyAction someScriptC = GetComponentInChildren<FlyAction>();
		if (someScriptC) {
			someScriptC.targetVelocity = flyVelocity;
			someScriptC.strength = flyStrength;
		}
	}
}
