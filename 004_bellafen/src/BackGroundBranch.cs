using UnityEngine;
using System.Collections;
using Bellafen.Tweener;

public class BackGroundBranch : MonoBehaviour {
	
	protected Vector3 initialRotation;
	
	protected uint coroutineId;
	protected Range swingStrength = new Range(1.25f, 3.25f);
	protected Range swingInterval = new Range(0f, 20f);
	protected Range swingLength = new Range(6.75f, 11.25f);
	protected float swingPeriods = 2f;
	protected EasingMethod swingEasing = Easing.QuadraticInOut;
	
	protected Range randomRotation = new Range(-30, 10);
	protected Range randomHeight = new Range(-30, 30);
	
	protected void Start() {
		
		// Random destroy
		if(Random.value > 0.95f) {
			// About one branch in twenty is removed before any other setup runs.
			Destroy(gameObject);
			return;
		}
		
		// Random Transforms
		transform.localEulerAngles += Vector3.forward * randomRotation.Random();
		transform.localPosition += Vector3.up * randomHeight.Random();
		if(MathExtensions.RandomSign > 0) transform.localEulerAngles += Vector3.up * 180;
		
		// Remember rotation
		initialRotation = transform.localEulerAngles;
		
		// Do it like this to ensure calls on the play loop
		if(renderer.isVisible) OnBecameVisible();
		else OnBecameInvisible();
	}
	
	/// <summary>
	/// OnBecameVisible is called when the renderer became visible by any camera.
	/// </summary>
	protected void OnBecameVisible() {
		enabled = true;
		StartCoroutine(SwingCoroutine());
	}
	
	/// <summary>
	/// OnBecameInvisible is called when the renderer is no longer visible by any camera.
	/// </summary>
	protected void OnBecameInvisible() {
		enabled = false;
		transform.localEulerAngles = initialRotation;
	}
	
	protected IEnumerator SwingCoroutine()
	{
		// Each new coroutine takes a fresh id, so any older swing loop sees the mismatch and ends
		// instead of running alongside it.
		uint myId = ++coroutineId;
		while(enabled && myId == coroutineId) {
			
			// Idle
			yield return Wait.ForSeconds(swingInterval.Random());
			
			// Do actual "Swinging"
			float startTime = Time.time;
			float duration = swingLength.Random();
			float strength = swingStrength.Random();
			
			// Stops mid-swing when disabled or superseded; OnBecameInvisible restores the rotation
			// afterwards.
			while(enabled && startTime + duration > Time.time && myId == coroutineId) {
			
				// easing
				float pos = swingEasing(((Time.time - startTime) / duration));
				
				// shift for "swinging"
				pos *= swingPeriods * Mathf.PI * 2f;
				
				// shift strenght
				float angle = (initialRotation.z) + Mathf.Sin(pos) * strength;
				// Only z is swung around its remembered value, so the random y flip from Start is
				// kept.
				transform.localEulerAngles = initialRotation.SetAxis (VectorAxis.z, angle);
				yield return null;
			}
		}
	}
}
