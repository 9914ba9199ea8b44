/*
 * Uses torque to tip the target rigidbody toward a resting angle while it is inside this trigger.
 * The resting angle is the nearest multiple of 90 degrees plus a slope offset. The trigger
 * callbacks keep the inTrigger flag current, and FixedUpdate reads it.
 */
using UnityEngine;


public class BoxTamer : MonoBehaviour {
	
	
	private bool inTrigger;
	
	public Rigidbody target;
	public float slope = -15f;
	public float force = 1000f;
	public float cushion = 5f;
	public float ramp = 10f;
	public float maxTorque = 50f;
	
	protected void OnTriggerEnter(Collider collider) {
		if(collider.transform != target.transform) {
			return;
		}
		inTrigger = true;
	}
	protected void OnTriggerExit(Collider collider) {
		if(collider.transform != target.transform) {
			return;
		}
		inTrigger = false;
	}
	
	protected void FixedUpdate () {
		if(!inTrigger || target == null) {
			return;
		}
		
		// No torque is added while the body spins faster than maxTorque, so a fast tumble is left
		// alone.
		if(System.Math.Abs(target.angularVelocity.z) > maxTorque) {
			return;
		}
		
		float angles = target.transform.eulerAngles.z;
		float nearestAngles = Mathf.Round(angles / 90f);
		float slopeAngles = WrapAngle(nearestAngles * 90f + slope);
		float delta = slopeAngles - angles;
		// Wraps delta into the range -180 to 180 so the torque takes the shorter way round.
		if(delta > 180f) {
			delta -= 360f;
		}
		else if(delta < -180f) {
			delta += 360f;
		}
		// For example, at 100 degrees the nearest step is 1, so the target is wrap(90 - 15) = 75
		// and delta is -25. With the defaults, (25 - 5) / 10 = 2, giving a torque of -2000. Within
		// 5 degrees of the target the torque is zero.
		float multiplier = (Mathf.Max(0f, Mathf.Abs(delta) - cushion) / ramp);
		target.AddTorque(Vector3.forward * Mathf.Sign(delta) * force * multiplier);
	}
	
	protected float WrapAngle(float angle) {
		return (360f + angle) % 360f;
	}
}
