/*
 * Homing body that applies steady forces in FixedUpdate rather than timed impulses. Start runs as
 * a coroutine: it clears rotation and spin, then calls Die after lifeTime. While following Target,
 * each physics step records the travel direction into moveVector and lifts when the creator is
 * near or ahead in x. After ReceiveHurt it is pushed along the frozen moveVector by fleeSpeed. A
 * downward raycast adds a force that grows as the ground gets closer, and only the first matching
 * contact tag is handled.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FenfireWitchKing : Critter
{
	public float			lifeTime = 0.1f;
	public int				followSpeed = 400;
	public int				fleeSpeed = -400;
	public int				upAvoidForce = 400;
	public Transform		blitzlicht;
	public Transform		deathlight;
	public float			groundDistance = 3;
	public float			groundForceFactor = 1;
	public float			punchCorrection = -8;
	private int				fenfireCollisionImpulse = 40;
	private bool			isAlive = true;
	
	private GameObject		creator;
	private bool			isFleeing;
	private Vector3			moveVector;
	private Vector3			lastPosition;
	private float			impulseTimer = 0.0f;

	public virtual IEnumerator Start ()
	{
		transform.rotation = Quaternion.identity;
		rigidbody.angularVelocity = Vector3.zero;
		
		yield return new WaitForSeconds(lifeTime);
		StartCoroutine(Die());
	}

	public override void OnShoot (GameObject _creator)
	{
		creator = _creator;
	}

	public virtual void FixedUpdate ()
	{
		if (!isAlive) return;
		
		if (!isFleeing)
		{
			// moveVector stops updating once fleeing, so fleeing keeps the last heading; on the
			// first step lastPosition is zero, so the direction is taken from the world origin.
			moveVector = (transform.position - lastPosition).normalized;
			lastPosition = transform.position;
			
			Vector3 targetDir = (Target.transform.position - transform.position).normalized;

			rigidbody.AddForce(targetDir * followSpeed);

			if (creator)
			{
				Vector3 creatorDiff = creator.transform.position - transform.position;
				float cdX = creatorDiff.x;
				float tdX = (Target.position - transform.position).x;
				
				// Comparing sqrMagnitude with 8 * 8 tests distance below 8 without a square root.
				if (creatorDiff.sqrMagnitude < 8 * 8|| (Mathf.Abs(cdX) < Mathf.Abs(tdX) && Mathf.Sign(cdX) == Mathf.Sign(tdX)))
				{
					rigidbody.AddForce(Vector3.up * upAvoidForce);
				}
			}
		}
		else
		{
			rigidbody.AddForce(moveVector * fleeSpeed);
		}
		
		Ray groundRay = new Ray(transform.position, Vector3.down);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(groundRay, out hit, groundDistance))
		{
			// Force falls linearly from full at contact to zero at groundDistance; with defaults,
			// a hit 1.5 below gives 0.5 × 400 = 200 upward while following, or -200 while fleeing.
			float force = (1 - hit.distance / groundDistance) * groundForceFactor;
			force *= isFleeing ? fleeSpeed : followSpeed;
		
			rigidbody.AddForce(Vector3.up * force);
		}
	}
	
	public virtual void OnTriggerEnter (Collider other)
	{
		if (!isAlive) return;

		Hurt.Apply(this, other.gameObject, HurtType.DAMAGE | HurtType.USE | HurtType.PUNCH);

		// The branches are exclusive, so a Creature contact dies without a flash and a Fenfire
		// contact gets no lift.
		if (Relations.Is(other.gameObject, "Creature"))
		{
			StartCoroutine(Die());
		}
		
		else if(Relations.Is(other.gameObject, "Tack"))
		{
			if(blitzlicht) Instantiate(blitzlicht, transform.position, transform.rotation);
			StartCoroutine(Die());
		}
		
		else if (Relations.Is(other.gameObject, "Fenfire"))
		{
			// Random impulse of up to 40 along x and y.
			rigidbody.AddForce(Random.Range(-1f, 1f) * fenfireCollisionImpulse, Random.Range(-1f, 1f) * fenfireCollisionImpulse, 0, ForceMode.Impulse);
		}
		
		else if (!other.isTrigger)
		{
			if(blitzlicht) Instantiate(blitzlicht, transform.position, transform.rotation);
			if(other.attachedRigidbody) other.attachedRigidbody.AddForce(new Vector3(0, 8, 0), ForceMode.Impulse);
		}
	}

	public override HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
	{
		// Only these exact flag sets are ignored, because the test is equality.
		if (type == (HurtType.DAMAGE | HurtType.USE | HurtType.PUNCH) || type == (HurtType.GROUND | HurtType.CHARACTER))
			return HurtResponse.NONE;

		// On the first hit, orients the stored direction so that fleeSpeed drives it back along
		// its course. A negative fleeSpeed already reverses it.
		if (!isFleeing && fleeSpeed > 0) moveVector *= -1;
		isFleeing = true;
		// With the default punchCorrection of -8 this is a downward impulse.
		rigidbody.AddForce(Vector3.up * punchCorrection, ForceMode.Impulse);
		
		return HurtResponse.BLOCK;
	}

	/// <summary>
	/// isAlive is cleared only after 0.25 s, so contacts still count during the first light.
	/// </summary>
	public override IEnumerator Die ()
	{
		if(deathlight) Instantiate(deathlight, transform.position, transform.rotation);
		
		foreach (ParticleEmitter e in GetComponentsInChildren<ParticleEmitter>())
			e.emit = false;
		
		yield return new WaitForSeconds(0.25f);
		isAlive = false;
		if(deathlight) Instantiate(deathlight, transform.position, transform.rotation);
		yield return new WaitForSeconds(0.15f);
		if(deathlight) Instantiate(deathlight, transform.position + new Vector3(0, 0, 1), transform.rotation);
		
		Destroy(gameObject);
	}
	
	protected override void OnGameOver ()
	{
		StartCoroutine(Die());
	}
}
