/*
 * Tosses a debris piece on spawn with random spin and force, then removes it after lifeTime
 * seconds; a lifeTime of infinity keeps it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Debris : MonoBehaviour
{
	public float force;
	public float torqueForce;
	public float lifeTime;
	public Debris()
	{
		force = 200;
		torqueForce = 200;
		lifeTime = 3;
	}
	
	public virtual IEnumerator Start()
	{
		rigidbody.AddTorque(torqueForce*(Random.value-0.5f),torqueForce*(Random.value - 0.5f),torqueForce*(Random.value-0.5f));            
		// Horizontal force lies within ±force/2 and vertical force between force/2 and 1.5·force,
		// which is 100 to 300 at the default 200, so pieces always go up.
		rigidbody.AddForce(force*(Random.value-0.5f),force*Random.value + force/2,0);            
		if (lifeTime<Mathf.Infinity)
		{
			yield return new WaitForSeconds (lifeTime);
			Destroy(gameObject);
		}			
		
	}
}
