/*
 * Softly caps a boulder's speed. In each frame where the rigidbody moves faster than maxSpeed, its
 * x and y velocity are scaled by 0.9 and z is left as is.
 */
using UnityEngine;

[System.Serializable]
public class BoulderMaxSpeed : MonoBehaviour
{
	public float maxSpeed = 40;
	public BoulderMaxSpeed()
	{
		
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
		// For example, at velocity (30,40,0), speed 50, one frame gives (27,36,0), speed 45, so it
		// comes down to maxSpeed over several frames.
		if(rigidbody.velocity.magnitude>maxSpeed)
		{
			Vector3 velocity = rigidbody.velocity;
			velocity.x = velocity.x*0.9f;
			rigidbody.velocity = velocity;
			velocity = rigidbody.velocity;
			velocity.y = velocity.y*0.9f;
			rigidbody.velocity = velocity;
		}
	}

	public virtual void Activate()
	{
		Destroy(gameObject);
		maxSpeed = 10;
	}
}
