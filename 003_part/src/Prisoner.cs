/*
 * A sleeping prisoner wakes when a moving body hits it above relative speed 1, on any hit above
 * 20, or at start if sleeping is false. Once awake it jumps at random. Collisions in the first 2 s
 * are ignored, and so are all collisions when hasAPrisoner is false.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Prisoner : MonoBehaviour, IHurt
{
	public bool hasAPrisoner = true;
	public bool sleeping = true;
	public float timeToRandomJump = 2;
	
	private float timer;
	private bool waitForStart = true;
	private bool myHeadIsleeping = true;
	
	public Prisoner()
	{
		
	}
	
	public virtual IEnumerator Start()
	{
		if(!sleeping && hasAPrisoner) WakeUpNow();
		yield return new WaitForSeconds(2);
		waitForStart=false;
	}
	
	public virtual void Update()
	{
	    // Once the timer passes the limit, Update stops counting, so one Jump starts; Jump resets
	    // the timer 0.05 s later.
	    if(!sleeping && !(timer>timeToRandomJump))
	    {
	        timer+=1*Time.deltaTime;
	        if(timer>=timeToRandomJump) StartCoroutine(Jump());
	    }
	}
	
	public virtual void OnCollisionEnter(Collision collision)
	{
		// waitForStart goes false only after Start's 2 s wait.
		if(waitForStart || (!hasAPrisoner)) return;
	        
	    if(collision.rigidbody)
	        if(collision.relativeVelocity.magnitude>1)
	             WakeUpNow();
	        
	            
	    if(collision.relativeVelocity.magnitude>20) WakeUpNow();
    }
    
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
	    return HurtResponse.None;
	}
	
	public virtual IEnumerator Jump()
	{
	    if(rigidbody)
	    {
	        // Each jump pushes up to 2000 upward and up to ±1100 sideways, with random spin.
	        rigidbody.AddForce(Vector3.up*(Random.value*2000+0));
	        rigidbody.AddForce(Vector3.left*2200*(Random.value-0.5f));
	        
	        rigidbody.AddTorque(1000*(Random.value-0.5f), 2000*(Random.value-0.5f), 2000*(Random.value-0.5f));
	    }
	    
	    yield return new WaitForSeconds(0.05f);
	    
	    // The timer restarts at a random point in [0, timeToRandomJump]; with a limit of 2 and a
	    // value of 0.5, it restarts at 1 and jumps again about 1 s later.
	    timer = 0 + Random.value * timeToRandomJump;
	   
	}
	
	public virtual void WakeUpNow()
	{
	    rigidbody.isKinematic = false;
        rigidbody.WakeUp();
        
        sleeping=false;
	}
	
	public virtual void OnPickup()
	{
	    
	}
	
	public virtual void OnDrop()
	{
        
	}
}
