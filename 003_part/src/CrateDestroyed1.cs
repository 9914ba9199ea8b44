/*
 * Flings a debris piece on spawn with a random torque on each axis, up to half of torqueForce
 * either way, and a random x-y force. After lifeTime seconds it destroys the piece.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CrateDestroyed1 : MonoBehaviour
{
	private float force;
	public float torqueForce;
	public float lifeTime;
	public CrateDestroyed1()
	{
		force = 300;
		torqueForce = 200;
		lifeTime = 3;
	}
	
	public virtual IEnumerator Start()
	{
		rigidbody.AddTorque(torqueForce*(Random.value-0.5f),torqueForce*(Random.value - 0.5f),torqueForce*(Random.value-0.5f));            
		// The int overload of Random.Range excludes the maximum, so x falls in -150..399 and y in
		// 0..399.
		rigidbody.AddForce(Random.Range(-150,400),Random.Range(0,400),0);            
		// A lifeTime of infinity keeps the piece forever.
		if (lifeTime<Mathf.Infinity)
		{
			yield return new WaitForSeconds (lifeTime);
			Destroy(gameObject);
		}			
	}
}
