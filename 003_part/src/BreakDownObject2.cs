//This Script handles GameObjects than can break, specifically for the Troll Boss in this case
using System;
using UnityEngine;
using System.Collections;


//This Script handles GameObjects than can break, specifically for the Troll Boss in this case
[System.Serializable]
public class BreakDownObject2 : MonoBehaviour, IHurt
{
	int hitpoints = 2;											//Hitpoints of the GameObject
	public GameObject defenceInstantiate;							//Instantiates the break down prefab
	public GameObject defenceParticle;							//Instantiates the particle prefab that creates the dust cloud etc.
	public GameObject eye1;										//Destroys these eyes when the GameObject breaks down
	public GameObject eye2;
	public GameObject head;										//If there is a head it can be destroyed too
	private float startRotation;
	
	public BreakDownObject2()
	{


	}
	
	public virtual void Start()
	{
		startRotation = transform.eulerAngles.z;


	}
	
	public virtual void Update()
	{
		
	}
	
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType)
	{
		// Only hurt categories at or above DirectionalHit crack the defence; weaker hits get
		// normal effects.
		if ((int) Hurt.Category(hurtType) >= (int) HurtType.DirectionalHit)
		{
			
			StartCoroutine ( BreakDown() );
			
			return HurtResponse.AdditionalEffects;
			
		}

		return HurtResponse.NormalEffects;
	}
	
	public virtual IEnumerator BreakDown()
	{
		
		// Hitpoints start at 2, so the first qualifying hit leaves 1 and the second leaves 0; the
		// hitpoints == 2 branch below is never reached.
		hitpoints--;
	
		
		//These are the different break versions
		if (defenceInstantiate != null)
			Instantiate(defenceInstantiate, transform.position + new Vector3(0, 3, 0), transform.rotation);
			
		if(defenceParticle != null)
			Instantiate(defenceParticle, transform.position + new Vector3(0, 3, 0), transform.rotation);

		// Only one eye is destroyed per hit, eye1 first and then eye2.
		if(eye1 != null)
			Destroy(eye1);
		else if(eye2 != null)
			Destroy(eye2);
			
			
		if (hitpoints == 2 && gameObject.GetComponent("HingeJoint"))
		{
			
			int distance;
			var test = hingeJoint.spring;
			test.targetPosition = distance = -10;

			hingeJoint.spring = test;
			
		}
		
		
		// The spring is released and then re-aimed at the current relative angle so the object
		// settles where the hit left it.
		if (hitpoints == 1 && gameObject.GetComponent("HingeJoint"))
		{
			
			hingeJoint.useSpring = false;
			
			yield return new WaitForSeconds(0.075f);
			
			float distance;
			var test = hingeJoint.spring;
			test.targetPosition = distance = transform.eulerAngles.z - startRotation;		//Hardcoded on the middle of the line

			hingeJoint.spring = test;
			
			hingeJoint.useSpring = true;
			
		}

		

		
		if (hitpoints <= 0)
		{
			
			// On the final hit the spring target is pushed to -30 before the joint is destroyed,
			// and the joint is only destroyed when a collider exists.
			if (gameObject.GetComponent("HingeJoint"))
			{
				int distance;
				var test = hingeJoint.spring;
				test.targetPosition = distance = -30;

				hingeJoint.spring = test;
			
				if (gameObject.GetComponent("Collider"))
					Destroy(gameObject.GetComponent("HingeJoint"));
	
				yield return new WaitForSeconds(0.1f);

				// The head is made non-kinematic so it falls loose once the body has started to
				// topple.
				if(head != null)
					head.rigidbody.isKinematic = false;
				
				yield return new WaitForSeconds(1.5f);
				
				if (defenceInstantiate != null)
					Instantiate(defenceInstantiate, transform.position + new Vector3(0, 0, 0), transform.rotation);
				
			}
			
			// The wreck stays for 15 seconds before it is removed, even when there is no joint.
			yield return new WaitForSeconds(15);
			Destroy(gameObject);
			
		}
		

	}

}
