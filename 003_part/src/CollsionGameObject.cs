/*
 * After a qualifying hit and a delay, applies flag-selected actions to each target and spawns the
 * instantiates prefabs. A hit qualifies if the other object is specificActuator, passes
 * Relations.Is for realtionActuator, or is "player" while playerActuator is set. The ready flag
 * blocks new hits until inactiveFor seconds pass, and triggerOnlyOnce removes the component
 * instead.
 */
using System;
using UnityEngine;
using System.Collections;


	
	
	[System.Serializable]
	public class CollsionGameObject : MonoBehaviour
	{
		
		public bool playerActuator = false;
		public GameObject specificActuator;
		public String realtionActuator;
		public float minImpactSpeed = 0;
		public float delay = 0;
		public GameObject[] targets = new GameObject[0];
		public bool destroy = false;
		public bool activatePhysics = false;
		public bool destroyJoint = false;
		public bool switchJointSpringOnOff = false;
		public bool switchJointLimitOnOff = false;
		public bool destroyCollider = false;
		public bool sendMessageActivate = false;
		public bool sendMessageDeactivate = false;
		public GameObject[] instantiates = new GameObject[0];
		public GameObject instantiatesPosition;
		/// <summary>
		/// False while a triggered sequence runs, so overlapping collisions are ignored until it
		/// resets.
		/// </summary>
		private bool ready = true;
		public bool triggerOnlyOnce = false;
		public float inactiveFor;
		
		
		public virtual void Start()
		{
			
			
		}
		
		public virtual IEnumerator OnCollisionEnter(Collision collision)
		{
			if(ready == true)
			{

				// A collision with no rigidbody, or one slower than minImpactSpeed, is ignored;
				// with minImpactSpeed 0 any speed passes.
				if (collision.gameObject == specificActuator
					|| Relations.Is(collision.gameObject, realtionActuator) || (playerActuator == true
					&& Relations.Is(collision.gameObject, "player")))
						if (collision.rigidbody != null)
							if (!(collision.rigidbody.velocity.magnitude < minImpactSpeed))
			{
				ready = false;
				
				yield return new WaitForSeconds(delay);
				
				foreach (GameObject target in targets)
				{
					if (target == null)
						continue;
					// Destroy takes precedence: when set, no other flag is applied to that target.
					if (destroy == true)
					{
						Destroy(target);
					}
					else
					{
						if (activatePhysics == true)
						{
							if (target.rigidbody != null)
							{
								target.rigidbody.isKinematic = false;
								target.rigidbody.WakeUp();
							
							}
						}
						if (destroyJoint == true)
						{
							if (target.GetComponent(typeof(HingeJoint)) != null)
							{
								
								Destroy(target.GetComponent(typeof(HingeJoint)));
							}
						}
						if (switchJointSpringOnOff == true)
						{
							if (target.GetComponent(typeof(HingeJoint)) != null)
							{
								
								(target.GetComponent(typeof(HingeJoint)) as HingeJoint).useSpring = !(target.GetComponent(typeof(HingeJoint)) as HingeJoint).useSpring;
							}

						}
						if (switchJointLimitOnOff == true)
						{
							if (target.GetComponent(typeof(HingeJoint)) != null)
							{
								
								(target.GetComponent(typeof(HingeJoint)) as HingeJoint).useLimits = !(target.GetComponent(typeof(HingeJoint)) as HingeJoint).useLimits;
								
								// This wait sits inside the loop, so each target with a hinge here
								// delays the ones after it by 0.1 seconds.
								yield return new WaitForSeconds(0.1f);
								// Pushes the target up by 50 and wakes it so it does not stay
								// asleep after the toggle.
								target.rigidbody.AddForce(0,50,0);
								target.rigidbody.WakeUp();
							}

						}
							if (destroyCollider == true)
							{
								if (target.GetComponent(typeof(Collider)) != null)
								{
								
								Destroy(target.GetComponent(typeof(Collider)));
								}
							}
							if (sendMessageActivate == true)
							{

							target.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
							}
							if (sendMessageDeactivate == true)
							{
							target.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
							}
							

					
					}
				}
				
				for (int i=0; i < instantiates.Length; i++)
				{
					GameObject copy;
					// Spawns at instantiatesPosition when given, otherwise at this object's own
					// pose.
					if(instantiatesPosition != null)
						copy = (GameObject)Instantiate(instantiates[i], instantiatesPosition.transform.position, instantiatesPosition.transform.rotation);
					else
						copy = (GameObject)Instantiate(instantiates[i], transform.position, transform.rotation);

						if(copy.rigidbody)
						{
							print("500");
							// VelocityChange adds 500 units per second on each axis directly,
							// ignoring mass.
							copy.rigidbody.AddForce(500,500,500, ForceMode.VelocityChange);
						}

				}
					if (triggerOnlyOnce == true)
					{
						yield return new WaitForSeconds(0.1f);
						Destroy(this);
					}
				// With inactiveFor 0 the object can trigger again on the next collision.
				yield return new WaitForSeconds(inactiveFor);
				ready = true;
			}
			}
		}

	}
