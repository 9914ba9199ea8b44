/*
 * Destroys this object when it hits something hard enough, once an initial grace period has
 * passed. It can spawn a replacement object that inherits this rigidbody's velocity.
 */
using UnityEngine;
using System.Collections;

public class DestroyOnCollision : MonoBehaviour {
	
	private bool destroyed = false;
	public GameObject instantiateObject;
	public float minForce = 10.0f;
	public float activateAfter = 1.0f;
	
	void Start () {
	
	}
	
	void Update () {
		// The timer keeps counting below zero, and collisions are accepted once it is at or below
		// zero.
		activateAfter -= Time.deltaTime;
	}
	
	void OnCollisionEnter(Collision c) {
		if (activateAfter > 0) {
			return;
		}
		
		if (destroyed) {
			return;
		}
		
		// relativeVelocity is the closing speed of the two bodies, so a slow touch below minForce
		// is ignored.
		if (c.relativeVelocity.magnitude < minForce) {
			return;
		}
		
		StartCoroutine(Die());
	}
	IEnumerator Die () {
		// The flag is set before the one-frame wait, so further collisions during that frame do
		// not start a second Die.
		destroyed = true;
		yield return 0;
		
		// Instantiate an object and pass on the velocity of this rigidbody
		if (instantiateObject) {
			GameObject obj = Instantiate(instantiateObject, transform.position, transform.rotation) as GameObject;
			if (rigidbody) {
				Rigidbody[] rbs = obj.GetComponentsInChildren<Rigidbody>();
				foreach (Rigidbody rb in rbs) {
					// Every rigidbody in the spawned object gets this body's linear and angular
					// velocity, so the pieces carry on with the same motion.
					rb.velocity = rigidbody.velocity;
		            rb.angularVelocity = rigidbody.angularVelocity;
				}
			}
		}
		Destroy(gameObject);
	}
}
