/*
 * Swings this object back and forth about an axis by a sine wave. Each frame it adds only the
 * change since the last frame, so rotation from other sources is kept.
 */
using UnityEngine;

public class SwingRotation : VisibleMonoBehaviour {
	
	protected float lastValue;
	
	public Vector3 axis = Vector3.right;
	public float period = 1;
	public float amplitude = 30;
	public float offset = 0;
	public float amplitudeOffset = 0;
	
	protected void Update () {
		// A full swing takes 2 × period seconds. offset is measured in whole cycles, so 0.5 puts
		// the swing half a cycle behind.
		float sinus = Mathf.Sin(Time.time * Mathf.PI / period + offset * 2 * Mathf.PI);
		float value = (sinus + amplitudeOffset) * amplitude;
		transform.localEulerAngles += axis * (value - lastValue);
		lastValue = value;
	}
}
