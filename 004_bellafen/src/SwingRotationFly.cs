/*
 * Swings this object like SwingRotation, but stops swinging while the fly object is upright or
 * spinning.
 */
using UnityEngine;

public class SwingRotationFly : VisibleMonoBehaviour {
	
	protected float lastValue;
	
	public Vector3 axis = Vector3.right;
	public float period = 1;
	public float amplitude = 30;
	public float currentAmplitude = 30;
	public float offset = 0;
	public float amplitudeOffset = 0;
	public GameObject fly;
	
	protected void Update () {
			// The swing is off while the fly's up is within 90 degrees of world up, or while it
			// spins faster than 5 radians per second.
			if(Vector3.Angle(fly.transform.up, Vector3.up) < 90 || fly.rigidbody.angularVelocity.magnitude > 5){
				currentAmplitude = 0;
			}
			else{
				
				currentAmplitude = amplitude;
			}
			
			float sinus = Mathf.Sin(Time.time * Mathf.PI / period + offset * 2 * Mathf.PI);
			float value = (sinus + amplitudeOffset) * currentAmplitude;
			// When the amplitude drops to zero, value becomes zero and the delta cancels
			// lastValue. The object therefore returns to its unswung rotation in a single frame.
			transform.localEulerAngles += axis * (value - lastValue);
			lastValue = value;
	}
}
