/*
 * When dropped, waits explodeDelay seconds, then explodes this transform around its own position.
 * It then destroys itself and spawns the prefab in its place.
 */
using UnityEngine;
using System;
using System.Collections;

public class ExplodeOnDrop : MonoBehaviour {
	public GameObject prefab;
	public float explodeDelay = 1;

	protected IEnumerator OnDrop() {
		yield return Wait.ForSeconds(explodeDelay);
		transform.Explode(new UnityExtensions.ExplosionOptions() {
					explosionCenter=transform.position-Vector3.up*0,
					explosionForce=10,
			processor = delegate(Transform target) {
				// A target named PlayerCaged is destroyed here and returns false. Every other
				// target returns true.
				if(target.name=="PlayerCaged"){
					UnityEngine.Object.Destroy(target.gameObject);
					return false;
				}
				return true;
			},
			cleanupHost=IgnoreCollision.Instance
		});
		Destroy (transform.gameObject);
		// The prefab is placed at the position this object had before its destruction takes
		// effect.
		Containers.InstantiateAt(prefab,this.transform.position);
	}
}
