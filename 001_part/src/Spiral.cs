/*
 * Pushes the rigidbody around target with a force that is mostly sideways plus an inward pull,
 * reversing the orbit every few seconds or on hitting something without a rigidbody.
 */
using System;
using UnityEngine;

[Serializable]
public class Spiral : MonoBehaviour {
	
	public Transform target;
	
	public float power = 5;
	public float speed = 5;

	float direction = 1;
	
	float nextChange;
	
	public void Update ()
	{
		if (!target) return;
		
		if (nextChange < Time.time) ChangeDirection ();
		
		Vector3 orbitDir = target.position - transform.position;
		
		Vector3 normal = (Quaternion.Euler(0,0,90*direction)*orbitDir).normalized;
		
		Vector3 pullDir = orbitDir.normalized;
		
		Vector3 finalDir = (normal + pullDir*0.8f).normalized;
		
		rigidbody.AddForce(finalDir*power);
	}

	public void ChangeDirection ()
	{
		direction *= -1;
		// The integer overload of Random.Range excludes its maximum, so the next flip comes after
		// 2, 3 or 4 seconds.
		nextChange = Time.time + UnityEngine.Random.Range(2,5);
	}
	
	public void OnCollisionEnter (Collision info)
	{
		if (!info.rigidbody) ChangeDirection();
	}
}
