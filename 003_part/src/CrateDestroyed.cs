/*
 * Pushes a piece once on spawn, with torque torqueZ about z and force (forceX, forceY) in the x-y
 * plane.
 */
using UnityEngine;

[System.Serializable]
public class CrateDestroyed : MonoBehaviour
{
	public float forceX;
	public float forceY;
	public float torqueZ;
	public CrateDestroyed()
	{
		forceX = 300;
		forceY = 300;
		torqueZ = 200;
	}
	
	public virtual void Start()
	{
		rigidbody.AddTorque(0,0,torqueZ);            
		rigidbody.AddForce(forceX,forceY,0);            
	}
}
