/*
 * Sets up a physics boulder that starts rolling when Activate runs and hurts what it hits or
 * passes through, as long as it moves fast enough and lands on its target from above. Collision
 * contacts go through CheckCollision, which filters by a speed threshold for each kind of target
 * at the contact point, by contact direction and, for creatures with grounding, by whether they
 * are in the air, before it calls Hurt.Apply. Trigger overlaps go through the simpler
 * CheckTrigger. Activate must run while the body is still kinematic, since that is how it tells a
 * waiting boulder from a released one.
 */
using UnityEngine;
using System.Collections;

public class Boulder : MonoBehaviour
{
	public Vector3 activationForce;
	public float activationTorque;
	
	public float crushMinVelocity = 2f;
	public float playerCrushMinVelocity = 5f;
	public float npcCrushMinVelocity = 15f;
	public float crushMaxAngle = 120f;
	public float crushMinUpAngle = 100f;
	public float crushAirVelocity = 20f;
	
	public float triggerMinVelocity = 10f;
	public float triggerMinTorque = 2f;
	
	/// <summary>
	/// Coroutine, to be run with StartCoroutine. It returns at once if there is no rigidbody or the
	/// body is already non-kinematic, so a second call does nothing.
	/// </summary>
	public IEnumerator Activate()
	{
		if (rigidbody == null || !rigidbody.isKinematic) yield break;

		ISoundSource source = Sound.Play(this, "Activate", 1f, 1f);
		if (source != null)
		{
			source.SetPosition(null);
		}
		
		rigidbody.isKinematic = false;
		// Impulses are applied only after the body turns dynamic. The torque spins it about the z
		// axis by activationTorque.
		rigidbody.AddForce(activationForce, ForceMode.Impulse);
		rigidbody.AddTorque(Vector3.forward * activationTorque, ForceMode.Impulse);
		
		// Release the joint after a moment
		Joint joint = GetComponent<Joint>();
		// The joint, if any, is removed one second after release rather than at once. Without a
		// joint the coroutine ends here.
		if (joint != null)
		{
			yield return new WaitForSeconds(1f);
			Destroy(joint);
		}
	}
	
	protected void OnCollisionEnter(Collision collision)
	{
		CheckCollision(collision);
	}
	
	/// <summary>
	/// Contact is also checked on every physics step, so a boulder resting on a target keeps
	/// testing it and can hurt it later.
	/// </summary>
	protected void OnCollisionStay(Collision collision)
	{
		CheckCollision(collision);
	}
	
	protected void CheckCollision(Collision collision)
	{
		GameObject other = collision.collider.PhysicsRoot();
		// Dead players are excluded from collisions with this boulder for good, so it rolls
		// through them.
		if (other.Is("PlayerDead"))
		{
			IgnoreCollision.For(collision.rigidbody, rigidbody, Mathf.Infinity);
			return;
		}
		
		if (collision.contacts.Length == 0) return;
		
		// Take average contact point, consider angular velocity
		Vector3 contactPoint = collision.AverageContactPoint();
		// This is the velocity of the boulder's surface at the contact and includes spin, so a
		// boulder rolling in place still has speed here.
		Vector3 pointVelocity = rigidbody.GetPointVelocity(contactPoint);
		float speed = pointVelocity.magnitude;
		
		// Too slow?
		float minVelocity = crushMinVelocity;
		if (other.Is("Player")) minVelocity = playerCrushMinVelocity;
		// NPC is tested last, so an object that is both Player and NPC needs 15 by default.
		if (other.Is("NPC")) minVelocity = npcCrushMinVelocity;
		if (speed < minVelocity) return;

		// Inverse because we consider the normals from the receivers perspective
		Vector3 normal = collision.contacts[0].normal * -1;

		// Up?
		float upAngle = Vector2.Angle(Vector2.up, normal);
		// Vector2.Angle drops z. With the default of 100, a normal pointing straight down (180)
		// passes and a sideways one (90) returns.
		if (upAngle < crushMinUpAngle) return;
		
		// Pointing towards collider?
		float angle = Vector2.Angle(normal, pointVelocity);
		// The contact direction and the surface velocity must lie within crushMaxAngle degrees of
		// each other in the XY plane.
		if (angle > crushMaxAngle) return;
		
		// Collider is in the air?
		if (!other.Is("Fly"))
		{
			WightCore otherCore = other.GetComponent<WightCore>();
			GroundingHelper otherGrounding = null;
			if (otherCore != null)
			{
				otherGrounding = otherCore.GetHelper<GroundingHelper>();
			}
			
			if (otherGrounding != null)
			{
				bool isInAir = false;
				// Standing on this boulder counts as airborne, so a target riding it is not
				// crushed at normal speeds.
				if (!otherGrounding.IsGrounded || otherGrounding.Ground == gameObject)
				{
					isInAir = true;
				}
				
				// Tacks touching more than one surface are not considered in the air.
				if (isInAir && other.Is("Tack") && otherGrounding.TouchCount > 1)
				{
					isInAir = false;
				}
				
				// Require extended crush speed for colliders in the air
				if (isInAir)
				{
					// Both the surface speed and the relative speed of the two bodies must reach
					// crushAirVelocity, which is 20 by default.
					if (speed < crushAirVelocity || collision.relativeVelocity.magnitude < crushAirVelocity)
					{
						return;
					}
				}
			}
		}
		
		// Friendly?
		if (other.Is("Player", "Tack"))
		{
			// Collision with players and tacks is turned off permanently before the hurt, so the
			// boulder passes through them afterwards.
			IgnoreCollision.For(collision.rigidbody, rigidbody, Mathf.Infinity);
		}
		else if (other.Is("Log"))
		{
			other.GetComponent<MovingCollision>().enabled = false;
			
			Collider[] child = other.GetComponentsInChildren<Collider>();
			foreach (var col in child)
			{
				col.gameObject.layer = 16;
			}
			
			Rigidbody otherRigidbody = other.rigidbody;
			if (otherRigidbody != null)
			{
				// Logs keep only upward motion. A contact velocity y of -3 gives the log zero
				// velocity, and 4 gives 4 upward.
				otherRigidbody.velocity = Vector3.up * Mathf.Max(pointVelocity.y, 0);
			}
		}
		
		Hurt.Apply(this, other, HurtType.Overlap | HurtType.BreakingBrake | HurtType.BreakingThorns | HurtType.Knock | HurtType.BreakingFeistGate);
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		CheckTrigger(collider);
	}
	
	protected void CheckTrigger(Collider collider)
	{
		// Comparing squared values avoids a square root. The method returns only when linear speed
		// is below 10 and spin is below 2 by default, so either one being high is enough to go on.
		if (rigidbody.velocity.sqrMagnitude < triggerMinVelocity.Squared() &&
			rigidbody.angularVelocity.sqrMagnitude < triggerMinTorque.Squared())
		{
			return;
		}
		
		// Only crush from top
		float lowerBound = collider.bounds.center.y - collider.bounds.extents.y;
		// Example: a collider centred at y 3 with extent 0.5 has its bottom at 2.5, so a boulder
		// whose pivot is at y 2 does nothing to it.
		if (lowerBound > transform.position.y) return;
		
		Hurt.Apply(this, collider.gameObject, HurtType.Overlap | HurtType.BreakingBrake | HurtType.BreakingThorns | HurtType.Knock | HurtType.BreakingFeistGate);		
	}
}
