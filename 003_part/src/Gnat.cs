using UnityEngine;
using System.Collections;

[System.Serializable]
public class Gnat : MonoBehaviour, IHurt // This AI creates a severe kind of flying mine that wants to attach itself to its target, too stubborn to let go till it exploded itself, its target or it hits another flying mine.
{
	public Transform target; // This mines's target that it wants to come at.
	public int shootradius = 20; // This sphere-area-radius shows, in which distance the mine starts to attach the target.
	public int followradius = 35; // This sphere-area-radius shows, in which distance the mine starts to consider his target.
	
	public GameObject explosion; // This indicates the explosion caused by this mine in case it hits it's target (which will cause the target itself to explode as well).
	public GameObject explosion2;
	private int hitpoints = 1; // This indicates the hitpoints the mine can receive while idle before death occurs.
	
	public GameObject fur; // In this section the actual critter will be placed and will later on interact with the impaling collider, which will give out the damage.
	public GameObject fur2;
	public float shakeValue = 0.5f;
	
	public bool canImpale = false; // This value shows whether or not the impales is ready to attach, i.e. whether or not the critter is able to use the impaler to harm a target.
	public int myState = 1; // This number indicates which state the critter is actually in.
	// The states are:
	// 1: approaching
	// 2: diving towards the target
	// 3: impaling
	// 4: stuck
	// 5: returning
	
	public float altitude = 6.0f; // This gives out the altitude this critter wants to keep while approaching the target.
	public float distanceToTarget = 9.0f; // This gives out the preferred distance between the target and the critter.
	private float myDistanceToTarget; // In case the target lays nearer than the positive distance preferred to this target, the distance will change its sign and be stored here as myDistanceToTarget.
	public float myAltitude; // In case the target lays below the thrust altitude, the altitude value will turn negative and be stored as myAltitude. 
	public Vector3 realtarget; // This stores the position the critter wants to attach itself to.
	
	private float frequenz = 2.0f; // In order not to confuse, if the target is moving, this value exists to keep the critter circling around it.
	public float impaletime = 4; // The time after which the critter starts to attack his target, no matter if he has got enough time to circle yet.
	public float impalepower = 4000; // The power used to push the critter towards his target.
	private float impaletimer; // This is the timer itself.
	public float impulsetime = 0.2f; // In this case, it is not the time to attack the target, but the time needed to keep the critter away from it.
	public float impulsepower = 4000; // and this value shows, how much power this thruster is able to cause.
	private float impulsetimer;
	
	public bool taken = false; // This value exists, to be able to stop attacking the target while being used as a control target.
	public bool lookAt = true;

	public void Start()
	{
		if(target==null) target = GameObject.Find("Player").transform;
		
		fur.audio.pitch += Random.value*0.1f;

		Restart();
	}
	
	public void Update()
	{
		if(!taken)
		{
			// The critter positions the target: If we're west of the target, set myDistanceToTarget right to the target, else set it to the left.
			// In fact, the critter positions itself, but as the critters will get less important as enemies in later versions, this will probably
			// be discarded then as well.
			if(target.position.x >= transform.position.x)
			myDistanceToTarget = distanceToTarget; else
			myDistanceToTarget = -distanceToTarget;
			
			// The critter almost sets itself above the target, but avoids slamming into it from above.
			if(target.position.y-2 >= transform.position.y)
			myAltitude = -altitude/2; else
			myAltitude = altitude;
			
			// The thrust timer only advances while the target is inside followradius, so a distant
			// target freezes it rather than letting thrusts pile up.
			if(impulsetimer <= impulsetime) // As long as the critter is still waiting for its next thrust, the timer keeps running.
			if(((target.position-transform.position).magnitude) <= followradius) // Also, there is no point in wasting resources while the player is still too far away.
			{
				impulsetimer += 1*Time.deltaTime; // Otherwise we increment the timer and thrust if the moment has arrived.
				// The timer is reset to zero inside Thrust, so one thrust fires every impulsetime
				// seconds while in range.
				if(impulsetimer >= impulsetime) // As soon as the critter may thrust again, it thrusts towards its post.
				{
					Thrust();
				}
			}
			
			// Additional to the thrust-controlling functions above, we make sure that the critter is looking at its target all the time.
			if(myState<3)
			transform.LookAt(target);
			
			//Arming the catapult and detonating it when in right location to deal damage on a certain target is one of the functions of the critter.
			if(impaletimer <= impaletime)
			if(((target.position-transform.position).magnitude) <= shootradius)
			{
				impaletimer += 1*Time.deltaTime;
				
				// From 0.6 seconds before impaling, Play is called every frame, so the arming
				// sound restarts each frame until the dive begins.
				if(impaletimer >= impaletime-0.6f) // shortly before the critter may impale, an "arming sound" is played.
				audio.Play();
				
				// Impale is started again every frame until Restart zeroes impaletimer, so several
				// Impale coroutines can overlap.
				if(impaletimer >= impaletime) // As soon as the critter may impale, the if-function causes the critter to impale and restart.
				StartCoroutine(Impale());
			}
		}
	}
	
	/// This function is responsible for handling the critter, if it runs into another object, especially the ground.
	public void OnCollisionEnter(Collision collision)
	{
		// Other Gnats are excluded so two mines colliding never hurt or stick to each other.
		if(canImpale && collision.gameObject.GetComponent(typeof(Gnat))==null) // Assuming the critter is able to impale and just runs into another object than a critter, this gets checked.
		{
			// If it hits the player while loosing altitude (i.e. falling because of collision with the ground)...
			if(rigidbody.velocity.magnitude > 40)
			Hurt.Apply(this, collision.gameObject, HurtType.GenericBlunt);//...it's going to shock it.
			
			// If it hits the ground and is falling fast enough, it will remain attached to the ground for a while, waiting to be released and/or things to happen.
			if(!collision.rigidbody)
			if(collision.relativeVelocity.magnitude > 25)
			StartCoroutine(Steck());
		}
		
		// If it hits something after being restarted, it gets pushed away from it vertically.
		if(myState==1)
		if(collision.transform.position.y >= transform.position.y)
		rigidbody.AddForce(-Vector3.up*1500); else
		rigidbody.AddForce(Vector3.up*1500);
	}
	
	
	
	
	/// <summary>
	/// With one hitpoint, the first hurt of any type starts Die and reports Destroyed.
	/// </summary>
	public HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
	{
		hitpoints --;
		if(hitpoints < 1)
		{
			StartCoroutine(Die());
			return HurtResponse.Destroyed;
		}
		return HurtResponse.Received;
	}
	
	
	/// <summary>
	/// The FixedJoint added by Steck is removed here, which frees a stuck mine.
	/// </summary>
	public void Restart() // This function simply restarts all important values, i.e. it is used in the initializing process of the prefab as well as when an impalement is shortly over.
	{
		fur.audio.pitch = 0.75f;
		myState = 1;
		rigidbody.angularDrag = 1;
		shakeValue = 0.05f;
		impaletimer = 0;
		
		if(gameObject.GetComponent("FixedJoint")) Destroy(gameObject.GetComponent("FixedJoint"));
	}
	
	public void Thrust() // The critter has got three states of thrust: While workig on it's thrust, while approaching its target and while using the impales-thruster.
	{ // This function causes the critter to give out thrust, depending on its state.
		impulsetimer = 0;
		// First, we make sure the critter is not trying to fly right away from its target and its preferred distance we had set earlier.
		
		if(myState==1) 
		{
			realtarget = target.position+new Vector3(myDistanceToTarget, myAltitude, 0);
			// Force is scaled by deltaTime, so with impulsepower 4000 at 60 fps each thrust pushes
			// about 67 units toward realtarget.
			rigidbody.AddForce((realtarget-transform.position).normalized*impulsepower*Time.deltaTime);
			
			if(transform.position.y >= realtarget.y)
			rigidbody.AddForce(Vector3.up*-150); else
			rigidbody.AddForce(Vector3.up*450);
		} else
		if(myState==2)
		rigidbody.AddRelativeForce(Vector3.forward*impalepower*Time.deltaTime); else
		if(myState==3)
		rigidbody.AddRelativeForce(Vector3.forward*impalepower*Time.deltaTime);
	}
	
	/// <summary>
	/// Each later step checks for state 4 so that sticking to the ground mid-dive is never
	/// overwritten by the impale sequence.
	/// </summary>
	public IEnumerator Impale() // This function unites the several impales-states.
	{
		// Waits 0.2 seconds
		yield return new WaitForSeconds(0.2f);
		// Diving towards target...
		myState = 2;
		yield return new WaitForSeconds(0.5f);
		// Impale and Slow down
		if(myState!=4) myState = 3;
		// Starts to turn around its own axis
		rigidbody.angularDrag = 0;
		yield return new WaitForSeconds(0.2f);
		// Back to base
		if(myState!=4) myState = 5;
		yield return new WaitForSeconds(1);
		// Restart
		if(myState!=4) Restart();
	}
	
	public IEnumerator Steck() // This function is for the condition when a critter has remained stuck on the ground for a while.
	{
		myState = 4;
		// State 4 is set first so that a running Impale coroutine leaves the mine stuck.
		fur2.audio.Play();
		
		// Becoming a sticky obstacle most generic slime had been beyond imagination...
		gameObject.AddComponent("FixedJoint");
		fur.audio.pitch = 1.1f;
		
		// The critter remains stuck for 5 seconds...
		yield return new WaitForSeconds(5);
		
		// ...and then lifts itself up and restarts.
		float h = transform.position.y+2;
		// Lifting by 2 units before Restart keeps the mine from touching the ground again right
		// after the joint is removed.
		Vector3 p = transform.position;
		p.y = h;
		transform.position = p;
		Restart();
	}
	
	public void TakeMe() // This is the OnPickup-like function for when the critter is taken as the target ball.
	{
		// Only the impale timer is reset; taken is left to OnPickup and OnDrop.
		impaletimer = 0;
	}
	
	public void ReleaseMe() // This function determines, how the critter acts, when being released of being used as the target ball.
	{
		Restart();
	}
	
	public IEnumerator Die() // This function determines, how the critter will die as soon as there are no hitpoints left.
	{
		// The short delay lets ReceiveHurt return Destroyed before the object is destroyed.
		yield return new WaitForSeconds(0.05f);
		Instantiate(explosion2, transform.position, transform.rotation);
		Destroy(gameObject);
	}
	
	public void OnPickup() // This function determines what the mine does as soon as it got picked up.
	{
		taken = true;
	}
	
	public void OnDrop() // This function determines what the mine does as soon as it is dropped.
	{
		taken = false;
		Restart();
	}
}
