/*
 * A flying sting. On trigger contact it skips other stings, passes part of its velocity to the
 * player or to a movable body, and sends a fake hurt. After a 0.1 s arming delay it sticks into
 * ground. A stuck sting falls after 15 to 30 s and is removed 5 s later. Hurt, or a solid movable
 * body, makes it Bounce instead.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class StingOld : MonoBehaviour, IHurt
{
	private bool readyToStick;
	public StingOld()
	{
		
	}
	
	public virtual IEnumerator Start()
	{
		// Each sting raises its pitch by a random amount up to 1.
		audio.pitch = audio.pitch + Random.value *1;
		
		yield return new WaitForSeconds(0.1f);
		// Until this point a sting cannot stick, even if it touches ground.
		readyToStick = true;
	}
	
	public virtual void Update()
	{		
	}
	
	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
		if(!rigidbody) yield break;
		if(other.gameObject.Is("Sting")) yield break;
		
	    if(other.gameObject.Is("Player")) 
	    {
	        audio.Play();
	        // The player gets a seventh of the sting's velocity, a hinged body a tenth and any
	        // other non-kinematic body a fifth.
	        other.rigidbody.velocity = rigidbody.velocity/7;         
	    }
	    else if(other.attachedRigidbody && !other.attachedRigidbody.isKinematic)
	    {
	        if(other.attachedRigidbody.GetComponent("HingeJoint")) other.attachedRigidbody.velocity = rigidbody.velocity/10; 
	        else other.attachedRigidbody.velocity = rigidbody.velocity/5; 
	        
	        // Only solid colliders make the sting bounce; passing through triggers does not.
	        if(!other.collider.isTrigger) StartCoroutine(Bounce());
	    }
		
		Hurt.Apply(this, other.gameObject, HurtType.Fake | HurtType.OutsideState);
		
		if(readyToStick && other.gameObject.Is("Ground") && !other.collider.isTrigger)
		{
		    // Going kinematic freezes the sting where it struck, and clearing readyToStick stops a
		    // second stick.
		    rigidbody.isKinematic = true;
		    ISoundSource source = Sound.Play(this, "Sticked", 1, 1);
		
		    readyToStick = false;
		    
			yield return new WaitForSeconds(0.1f);
			
            Destroy(collider);
            Destroy(gameObject.GetComponent<RotateToMovement>());
            
            // Parenting the sting to the hit body makes it move with that body.
            if(other.attachedRigidbody) transform.parent = (other.attachedRigidbody.transform).transform;
            
            	yield return new WaitForSeconds(Random.Range(15f,30f));
				// The sting is released with a small z spin and destroyed 5 s later.
				rigidbody.isKinematic = false;
				rigidbody.WakeUp();
				rigidbody.AddTorque(0,0,Random.Range(-5f,5f),ForceMode.Impulse);

				yield return new WaitForSeconds(5);

                    Destroy(gameObject);			
		}
	}
	
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
        StartCoroutine(Bounce());
		
	    return HurtResponse.None; 
	}

	public virtual IEnumerator Bounce()
	{
		// x and y are each scaled by a random factor in [-0.5, 0.5], which can reverse them;
		// (10,4) with -0.3 and 0.5 becomes (-3,2).
		Vector3 velocity = rigidbody.velocity;
		velocity.x = velocity.x * Random.Range(-0.5f,0.5f);
		rigidbody.velocity = velocity;
		velocity = rigidbody.velocity;
		velocity.y = velocity.y * Random.Range(-0.5f,0.5f);
		rigidbody.velocity = velocity;
		rigidbody.AddTorque(0,0,Random.Range(-30f,30f),ForceMode.Impulse);
	
		// Without its collider the sting gets no more trigger contacts, and the object is
		// destroyed 5 s later.
		Destroy(collider);
	
        ISoundSource source = Sound.Play(this, "Bounced", 1, 1);
	
        Destroy(gameObject.GetComponent<RotateToMovement>());
	
		yield return new WaitForSeconds(5);

  		Destroy(gameObject);
	}
}
