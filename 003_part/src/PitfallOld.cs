/*
 * Spike pit. Child trigger colliders get a PitfallOldCollider that forwards their hits here. A
 * body that falls onto the pit from above is hurt. If its physics root is then tagged PlayerDead,
 * the spike sound plays and the root is held by a sprung hinge for 1 to 3 s. Without a joint
 * target, that root is then damped and welded with a FixedJoint. A crate that enters is given a
 * spin and a short spring-loaded hinge about z, so it wobbles.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PitfallOld : MonoBehaviour
{
	public AudioClip spikedSound;
	
	private GameObject audioSource;
	
	
	public GameObject connectJointTo;
	public PitfallOld()
	{
		
	}
	
	public virtual void Start()
	{
	    //Make all triggers PitfallOldTriggerHandling
	    // Adds a PitfallOldCollider to every child whose collider is a trigger, so hits on those
	    // children reach OnTriggerEnter here.
	    foreach (Transform child in transform)
	        if(child.collider && child.collider.isTrigger)
	        {
	        	child.gameObject.AddComponent<PitfallOldCollider>();
	        }

	        // One child audio object serves every spike sound; it is moved to the victim before
	        // each play.
	        audioSource = new GameObject("AudioSource");
	        audioSource.AddComponent<AudioSource>();
	        audioSource.transform.parent = transform;
	}
	
	/// <summary>
	/// Unity runs this as a coroutine for the pit's own triggers, and PitfallOldCollider starts it
	/// for child triggers.
	/// </summary>
	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
	    GameObject root = null;

	    // Only something above the pit and moving down is hurt, and root is set only in that case.
	    if(other.transform.position.y>transform.position.y)
	        if(other.attachedRigidbody.velocity.y<0)
	        {
	            Hurt.Apply(this,other.gameObject,HurtType.Time | HurtType.Fake);
	            root = other.PhysicsRoot();
	        }
	    
	            
	    // The hurt must have turned the root into PlayerDead for it to be pinned.
	    if(root && root.Is("PlayerDead"))
	    {

	        audioSource.transform.position=other.gameObject.transform.position;
	        audioSource.GetComponent<AudioSource>().PlayOneShot(spikedSound);
	        
	        root.AddComponent<HingeJoint>();
	        
	        // With no connectedBody the hinge anchors to the world instead of to connectJointTo.
	        if(connectJointTo && connectJointTo.rigidbody)    root.hingeJoint.connectedBody=connectJointTo.rigidbody;
	        
	        // JointSpring is a struct, so it is read, changed and written back; otherwise the
	        // joint would not see the change.
	        root.hingeJoint.useSpring = true;
			JointSpring spring = root.hingeJoint.spring;
			spring.spring = 100;
			root.hingeJoint.spring = spring;	
			   	
			    	
	       //dont clip ground and other slow heads
	       	yield return new WaitForSeconds(Random.Range(1f,3f));
	       	
	       	//Destroy those joints
	       	Destroy(root.GetComponent<HingeJoint>());
	        
	        // Without a joint target, drag 100 nearly stops the body, and a FixedJoint with no
	        // connected body welds it to the world one second later.
	        if(!connectJointTo)
		        {
		        	root.rigidbody.drag=100;
		        	root.rigidbody.angularDrag=100;
		        	
		        	yield return new WaitForSeconds(1);
		        	root.AddComponent<FixedJoint>();
		        }

	    }
	    
	    
	           
	                
	    // When a rigidbody exists, its object is used, so the crate hinge goes on the body and not
	    // on a child collider.
	    GameObject otherGameObject = other.gameObject;
	    if(other.attachedRigidbody!=null) otherGameObject = other.attachedRigidbody.gameObject;
	            
	            
	    // This check runs after the PlayerDead branch in the same coroutine, so it waits until
	    // that branch's delays end.
	    if(other.gameObject.Is("crate"))
	    {
	        // A random z impulse of up to ±20 tips the crate before the hinge holds it.
	        other.attachedRigidbody.AddTorque(0,0,Random.Range(-20f,20f),ForceMode.Impulse);

            yield return new WaitForSeconds(0.1f);
	        
	        HingeJoint crateJoint;
	        crateJoint = otherGameObject.AddComponent<HingeJoint>();
			crateJoint.axis = Vector3.forward;
	
			// Limits of -5 to 5 and a spring of 200 with damper 5 are written as struct copies,
			// one field at a time.
			JointLimits limits = crateJoint.limits;
			limits.min = -5;
			crateJoint.limits = limits;

			limits = crateJoint.limits;
			limits.max = 5;
			crateJoint.limits = limits;
      
			
	
			JointSpring spring = crateJoint.spring;
			spring.spring = 200;
			crateJoint.spring = spring;			
	
			spring = crateJoint.spring;
			spring.damper = 5;
			crateJoint.spring = spring;
	    }
	    
	 }
}
