/*
 * Moves a short-lived homing physics body. Start sets its speed and starts a lifetime coroutine
 * that ends in Die. While alive, Update pushes it toward Target in impulses spaced by reloadTime.
 * It lifts when the creator is near or between it and the target. Once ReceiveHurt sets isFleeing,
 * it is pushed along fleeVector with extra down force instead. deltaPos smooths recent planar
 * movement, and ReceiveHurt and OnTriggerEnter use it to aim fleeing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Fenfire : Critter
{
	public float			lifeTime = 0.1f;
	public int				followSpeed = 400;
	public int				fleeSpeed = -400;
	private Vector3			fleeVector;
	public bool				isFleeing;
	private bool			isAlive = true;
	public int				upAvoidForce = 400;
	private float			moveSpeed;
	private Vector3			prevPos;
	private Vector3			deltaPos;

	private GameObject		creator;

	public Transform		blitzlicht;
	public Transform		deathlight;
	
	public int				sichtradius = 25;
	
	public float			reloadTime = 0.2f;
	public bool				aktive;
	
	public int				groundAvoid = 300;
	public int				groundAvoidFleeing = 600;
	public float			downForce = 20;
	
	public bool				vulnerable;
	
	public float			snakespeed = 0.05f;
	public int				snakemovement = 600;
	
	private float			impulseTimer = 0.0f;

	public virtual void Start ()
	{
		moveSpeed = followSpeed;
		StartCoroutine(LifeSpanTimer());
	}

	public override void OnShoot (GameObject _creator)
	{
		creator = _creator;
	}

	public virtual void Update ()
	{
		if (!isAlive) return;
	
		if (!isFleeing)
		{
			// impulseTimer adds up frame time and the push fires once it reaches reloadTime,
			// scaled by that time; at 60 fps and reloadTime 0.2 the push comes about every 12
			// frames.
			if (impulseTimer <= reloadTime)
			{
				impulseTimer += 1 * Time.deltaTime;
				if (impulseTimer >= reloadTime)
				{
					Vector3 targetDir = (Target.transform.position - transform.position).normalized;
					rigidbody.AddForce(targetDir * moveSpeed * impulseTimer);
					impulseTimer = 0;
				}
			}

			if (creator != null)
			{
				Vector3 creatorDiff = creator.transform.position - transform.position;
				float cdX = creatorDiff.x;
				float tdX = (Target.position - transform.position).x;
				
				// Lift when within 8 units of the creator, or when the creator lies on the same x
				// side as the target and closer than it.
				if (creatorDiff.magnitude < 8)
				{
					rigidbody.AddForce(Vector3.up * upAvoidForce * Time.deltaTime);
				}
				else if (Mathf.Abs(cdX) < Mathf.Abs(tdX) && Mathf.Sign(cdX) == Mathf.Sign(tdX))
				{
					rigidbody.AddForce(Vector3.up * upAvoidForce * Time.deltaTime);
				}
			}
		}
		else
		{
			// While fleeing, a constant down force is applied and spin is cleared on every frame.
			rigidbody.AddForce(Vector3.down * downForce);
			rigidbody.angularVelocity = new Vector3(0, 0, 0);
	
			if (impulseTimer <= reloadTime)
			{
				impulseTimer += 1 * Time.deltaTime;
				if (impulseTimer >= reloadTime)
				{
					Vector3 fleeDir = fleeVector * fleeSpeed * impulseTimer;
					rigidbody.AddForce(fleeDir);
					impulseTimer = 0;
				}
			}
		}
		
		// Both wobble forces share one cosine of real time over snakespeed; at the default 0.05
		// one cycle takes about 0.31 s.
		rigidbody.AddForce(transform.InverseTransformDirection(Vector3.up) * snakemovement * Mathf.Cos(Time.realtimeSinceStartup / snakespeed) / Mathf.PI * Time.deltaTime);
		rigidbody.AddForce(transform.InverseTransformDirection(Vector3.left) * snakemovement * Mathf.Cos(Time.realtimeSinceStartup / snakespeed) / Mathf.PI * Time.deltaTime);
		
		// diff points from the current position back to the last recorded one, ignoring z;
		// deltaPos averages it with its old value, so each older step counts half as much.
		Vector3 diff = prevPos - transform.position;
		diff.z = 0;
		if (diff.magnitude != 0)
		{
			deltaPos = deltaPos*0.5f + diff*0.5f;
			prevPos = transform.position;
		}
	}
	
	public virtual void OnCollisionEnter (Collision collider)
	{
		if (collider.rigidbody) Target = collider.transform;
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		if (!isAlive) return;

		// Every trigger contact hurts the other object before any tag is checked, so several
		// branches below can apply together.
		Hurt.Apply(this, other.gameObject, HurtType.DAMAGE | HurtType.USE | HurtType.PUNCH);

		if(Relations.Is(other.gameObject, "tack"))
		{
			Instantiate(blitzlicht, transform.position, transform.rotation);
			StartCoroutine(Die());
		}
		if(Relations.Is(other.gameObject, "fenfire"))
		{
			rigidbody.AddForce((Random.value-0.5f) * 1500, (Random.value-0.5f) * 1500, 0);
		}
		// A contact with no attached rigidbody either turns fleeing downward along the smoothed x
		// motion or gives an upward push.
		if(other.attachedRigidbody == false)
		{
			if(isFleeing)
				fleeVector = new Vector3(deltaPos.x, -1, 0);
			else
				rigidbody.AddForce(Vector3.up * groundAvoid);
		}
		
		if (!other.isTrigger)
		{
			if(blitzlicht) Instantiate(blitzlicht, transform.position, transform.rotation);
			if(other.attachedRigidbody) other.attachedRigidbody.AddForce(0, 800, 0);
		}
		
		if(Relations.Is(other.gameObject, "creature"))
			StartCoroutine(Die());
	}

	public override HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
	{
		// Equality is tested, so only these exact flag sets are ignored, one of them being the set
		// this class sends in OnTriggerEnter.
		if (type == (HurtType.DAMAGE | HurtType.USE | HurtType.PUNCH) || type == (HurtType.GROUND | HurtType.CHARACTER))
			return HurtResponse.NONE;

		isFleeing = true;
		rigidbody.AddForce(Vector3.up * 5, ForceMode.Impulse);
		// Opposite of deltaPos, so it points along the recent planar motion.
		fleeVector = -(new Vector3(deltaPos.x, deltaPos.y, 0)).normalized;
		
		return HurtResponse.BLOCK;
	}

	public virtual IEnumerator LifeSpanTimer ()
	{
		yield return new WaitForSeconds(lifeTime);
		StartCoroutine(Die());
	}

	/// <summary>
	/// Die can be started by the lifetime, by contacts or by game over; each run spawns its own
	/// lights and destroys the object after 0.4 s.
	/// </summary>
	public override IEnumerator Die ()
	{
		if(deathlight) Instantiate(deathlight, transform.position, transform.rotation);
		
		Component[] emitters = GetComponentsInChildren(typeof(ParticleEmitter));
		foreach(ParticleEmitter e in emitters)
			e.emit = false;
		
		yield return new WaitForSeconds(0.25f);
		// Clearing isAlive stops Update and trigger handling while the last lights play.
		isAlive = false;
		if(deathlight) Instantiate(deathlight, transform.position, transform.rotation);
		moveSpeed = 0;
		yield return new WaitForSeconds(0.15f);
		isAlive = false;
		if(deathlight) Instantiate(deathlight, transform.position + new Vector3(0, 0, 1), transform.rotation);
		
		Destroy(gameObject);
	}
	
	protected override void OnGameOver ()
	{
		StartCoroutine(Die());
	}
}
