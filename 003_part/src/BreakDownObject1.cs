using System;
using UnityEngine;
using System.Collections;

//This Script allows the gameObject it is attached to to be destroyed when it reaches a certain angle after being hit by something
[System.Serializable]
public class BreakDownObject1 : MonoBehaviour, IHurt
{
	public bool breakesByRange = true;									//Decides if the gameObject can break
	public float rangeBreak = 60;										//If breakesByRange is active, this is the break range in degrees
	public float rangeHeadOff = 60;										//If breakesByRange is active this is the range in degrees by when the head will be removed
	private float startRotation;										//Decides the rotation it had when it first spawned, everything beyond this will be added to this (hardcoded because rotations without starting at 0 don't work)
	
	public bool breakesByHitpoints = false;								//Decides if the gameObject can break	
	public int hitpointsBreak = 3;										//If breakesByHitpoints is active, this is the amount of hits the gameObject can take before it gets destroyed
	public int hitpointsHeadOff = 2;									//If breakesByHitpoints is active, this is the amount of hits the gameObject needs to have its head removed
	private float hitpoints;											//The current amount of hits the gameObject has taken
	
	public GameObject head;												//If the gameObject has a head, removing the head causes it to break
	public GameObject damageParticle;									//Spawns this every time the gameObject gets hit
	public bool shootsOnHit = false;									//Determines if the Totem fires every time it gets hit
	
	public virtual void Start()
	{

		startRotation = transform.eulerAngles.z;
		
		if(head != null)
			Physics.IgnoreCollision(head.collider, collider);
	
	}
	
	public virtual void Update()
	{
		if(breakesByRange == true)
		{

			if (head != null && head.GetComponent(typeof(HingeJoint)))
			{
				// eulerAngles.z is always in 0..360, so the absolute difference can wrap; e.g.
				// start 10, now 355 gives 345, which the second check rejects as a small tilt.
				if (Mathf.Abs(transform.eulerAngles.z - startRotation) >= rangeHeadOff)
				{
					// Only differences between rangeHeadOff and 360 - rangeHeadOff count as
					// tipped; with 60 that is 60..300 degrees.
					if (Mathf.Abs(transform.eulerAngles.z - startRotation) <= 360 - rangeHeadOff)
					{
						HeadOff();
					}
				}
			}
		
			// The joint is removed on break, so this check stops BreakDown from running again on
			// later frames.
			if (gameObject.GetComponent(typeof(HingeJoint)))
			{
				if (Mathf.Abs(transform.eulerAngles.z - startRotation) >= rangeBreak)
				{
					if (Mathf.Abs(transform.eulerAngles.z - startRotation) <= 360 - rangeBreak)
					{
						BreakDown();
					}
				}
			}
			
		}
		
	}
	
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType)
	{
		StartCoroutine(TakeAHit());
		return HurtResponse.AdditionalEffects;
	}
	
	public virtual IEnumerator TakeAHit()
	{
		if (shootsOnHit == true && head != null)
		{
			if (head != null)
			{
				if (head.GetComponent(typeof(HingeJoint)))
				{
					if (head.GetComponent(typeof(TotemHead)))
					{
					   StartCoroutine (head.GetComponent<TotemHead>().Fire());
					}
				}
			}
		}
		
		if(damageParticle != null)
			Instantiate(damageParticle, transform.position + new Vector3(0, 0, 0), transform.rotation);
		
		// The spring is switched off briefly so the hit can knock the object over, then re-aimed
		// at its new angle so it rests there instead of springing back.
		if(gameObject.GetComponent(typeof(HingeJoint)))
		{
			hingeJoint.useSpring = false;
			
			yield return new WaitForSeconds(0.08f);
			
			float distance;
			var test = hingeJoint.spring;
			// The target is relative to the start rotation, e.g. start 10 and now 25 gives 15.
			test.targetPosition = distance = transform.eulerAngles.z - startRotation;		//Hardcoded on the middle of the line

			hingeJoint.spring = test;
			
			hingeJoint.useSpring = true;
		}
		
		if(breakesByHitpoints == true)
		{
			
			// Both counters go down on every hit, so with the defaults the head comes off on the
			// second hit and the object breaks on the third.
			hitpointsBreak--;
			hitpointsHeadOff--;
			
			if(hitpointsBreak <= 0)
				BreakDown();
		
			if(hitpointsHeadOff <= 0)
				HeadOff();
		}

	}

	public virtual void HeadOff()
	{
		
		if (head != null && head.GetComponent(typeof(HingeJoint)))
		{
			// Removing the head's joint frees it, and the random sideways force of up to 30 either
			// way makes it fall in a varied direction.
			Destroy(head.GetComponent(typeof(HingeJoint)));
			head.rigidbody.AddForce(Vector3.left * UnityEngine.Random.Range(-30f, 30f));
		}
		
	}

	public virtual void BreakDown()
	{
		
		if(gameObject.GetComponent(typeof(HingeJoint)))
			Destroy(gameObject.GetComponent(typeof(HingeJoint)));
			
		// Only this script is removed, so the object stays in the scene as a loose physics body
		// and stops checking tilt or hits.
		Destroy(this);
		
	}
	
	
}
