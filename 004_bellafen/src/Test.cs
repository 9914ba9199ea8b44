/*
 * Spawns the prefab at this transform with the given velocity. When unlock is set, after one
 * second it spawns an inactive copy at the first instance's transform, destroys the first
 * instance, waits one physics step, offsets the copy randomly and activates it.
 */
using UnityEngine;
using System;
using System.Collections;

public class Test : MonoBehaviour {
	public Rigidbody prefab;
	public Vector3 velocity;
	public bool unlock;
	public Rigidbody ignore;
	
	
	public IEnumerator Start() {
		Rigidbody instance = prefab.InstantiateAt<Rigidbody>(transform);
		instance.velocity = velocity;
		
		if (unlock) {
			yield return new WaitForSeconds(1f);
			Rigidbody copy = prefab.InstantiateAt<Rigidbody>(instance.transform);
			copy.gameObject.SetActive(false);
			Destroy(instance.gameObject);
			
			// By the time the next physics step has run, the destroyed original has left the
			// scene.
			yield return new WaitForFixedUpdate();
			
			// Random.value lies in [0,1], so the copy shifts by the same amount, up to 1, along
			// both x and y.
			copy.transform.position += new Vector3(1, 1, 0) * UnityEngine.Random.value;
			copy.gameObject.SetActive(true);
		}
	}
}
