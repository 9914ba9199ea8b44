/*
 * Keeps objects that Relations.Is reports as "Mate" moving through this trigger: slow ones that
 * enter are bounced back, and ones lingering inside are sped up along their current direction.
 */
using UnityEngine;

[System.Serializable]
public class MateDontHideTrigger : MonoBehaviour
	{
	public float reboundUnderSpeed;
	public float reboundSpeed;
	public float accelerateBySpeed;
    public float accelerateSpeed;
    
	public MateDontHideTrigger()
		{
		reboundUnderSpeed = 5;
		reboundSpeed = -5;
		accelerateBySpeed = 10;
		accelerateSpeed = 15;
		}

	public virtual void OnTriggerEnter(Collider other)
	    {
	    if (Relations.Is(other.gameObject, "Mate"))
	           {
	           // Below reboundUnderSpeed (5), the body stops colliding with this collider and its
	           // x speed flips to magnitude 5 in the other direction; Mathf.Sign returns 1 for
	           // zero, so a resting body goes to -5.
	           if(Mathf.Abs(other.attachedRigidbody.velocity.x) < reboundUnderSpeed)
	               {
	               Physics.IgnoreCollision(collider,other);
	               Vector3 velocity = other.attachedRigidbody.velocity;
	               velocity.x = Mathf.Sign(other.attachedRigidbody.velocity.x) * reboundSpeed;
	               other.attachedRigidbody.velocity = velocity;
	               Vector3 angularVelocity = other.attachedRigidbody.angularVelocity;
	               // Sign reads the velocity written just above, so x = 2 becomes -5 and the z
	               // spin becomes -5.
	               angularVelocity.z = Mathf.Sign(other.attachedRigidbody.velocity.x) * -reboundSpeed;
	               other.attachedRigidbody.angularVelocity = angularVelocity;
                   }
               }
	    }
	
	public virtual void OnTriggerStay(Collider other)
	    {
	    if (Relations.Is(other.gameObject, "Mate"))
	           {
	           // Below accelerateBySpeed (10), x speed is raised to 15 in the same direction, with
	           // z spin against it; x = 3 gives 15 and a spin of -15.
	           if(Mathf.Abs(other.attachedRigidbody.velocity.x) < accelerateBySpeed)
	               {
	               Vector3 velocity = other.attachedRigidbody.velocity;
	               velocity.x = Mathf.Sign(other.attachedRigidbody.velocity.x) * accelerateSpeed;
	               other.attachedRigidbody.velocity = velocity;
	               Vector3 angularVelocity = other.attachedRigidbody.angularVelocity;
	               angularVelocity.z = Mathf.Sign(other.attachedRigidbody.velocity.x) * -accelerateSpeed;
	               other.attachedRigidbody.angularVelocity = angularVelocity;
                   }
               }
	    }
	}
