/*
 * Briefly shakes the main camera and turns on motion blur whenever the player loses hitpoints. It
 * subscribes to the HITPOINTS_DECREASED bus event while enabled, but only if a CameraMotionBlur
 * exists among its children. Each hit starts one coroutine that fades the effect out over
 * blurTime.
 */
using UnityEngine;
using System.Collections;


public class CameraHurtBlur : MonoBehaviour {
	
	
	protected CameraMotionBlur blur;
	protected float blurTime = 0.5f;
	protected float velocityScale = 0.5f;
	
	protected void OnEnable() {
		if(blur == null) {
			blur = GetComponentInChildren<CameraMotionBlur>();
		}
		if(blur != null) {
			GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DECREASED", OnHitpointsDecreased, true);
		}
	}
	protected void OnDisable() {
		if(blur != null) {
			GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DECREASED", OnHitpointsDecreased, false);
			blur.enabled = false;
		}
	}
	
	private void OnHitpointsDecreased(object sender, HitpointsEventArgs args) {
		// While blur.enabled is true, a burst is already running, so new hits are ignored until
		// the coroutine turns it off.
		if(blur == null || blur.enabled) {
			return;
		}
		
		WightCore wight = sender as WightCore;
		// Only damage reported by the current player's WightCore triggers the effect.
		if(wight == null || Reference.Player == null || wight.gameObject != Reference.Player) {
			return;
		}
		
		StartCoroutine(BlurCoroutine());
	}
	
	private IEnumerator BlurCoroutine() {
		float time = 0f;
		Vector2 forceVector = SmoothRandom.GetVector2(10f, 0.1f, 1f);
		blur.enabled = true;
		
		while(time < blurTime) {
			time += Time.deltaTime;
			float lerp = time / blurTime;
			// The product (1 - l) * l is zero at both ends and peaks at 0.25 at the midpoint. The
			// offset therefore grows to 0.125 times forceVector and then returns to zero.
			// Mathf.Lerp clamps l, so the last frame lands exactly at zero.
			Camera.main.transform.localPosition = forceVector * Mathf.Lerp(1f, 0f, lerp) * Mathf.Lerp(0f, 1f, lerp) * 0.5f;
			blur.velocityScale = Mathf.Lerp(1f, 0f, lerp) * velocityScale;
			yield return null;
		}
		
		// The extra second keeps blur.enabled true, which blocks new bursts for one more second
		// after the visible effect ends.
		yield return new WaitForSeconds(1f);
		
		blur.enabled = false;
	}

}
