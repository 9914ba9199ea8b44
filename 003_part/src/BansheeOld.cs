/*
 * An enemy hovers beside and above a target, which is the object named "Player" if none is set, by
 * pushing itself toward an aim point with short, repeated bursts of force. It charges a shot while
 * the target is in range, swells its body during the last second of the charge, and then fires a
 * projectile. Update drives all of this each frame. Restart resets the body's scale and draws a
 * new reloadTime after a shot or a bounce. A hit from below knocks it back and sets the charge
 * back. Any impact faster than 35 units, or losing its single hitpoint, starts Die, which spawns
 * explosion2 and destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class BansheeOld : MonoBehaviour, IHurt
{
	public Transform target;
	public int shootradius;
	public int followradius;
	public GameObject explosion;
	public GameObject explosion2;
	/// <summary>
	/// Set to 1 in the constructor, so the first ReceiveHurt already brings it below 1.
	/// </summary>
	private int hitpoints;
	public GameObject fur;
	public GameObject loadSound;
	public GameObject body;
	public float altitude;
	public float distanceToTarget;
	/// <summary>
	/// Signed sideways offset of the aim point: positive when the target is left of this object, so
	/// the enemy stays on the side it is already on.
	/// </summary>
	private float mydistanceToTarget;
	public Vector3 realtarget;
	public float impulsetime;
	public int impulsepower;
	private float impulsetimer;
	public float wachstumsrate;
	public Rigidbody projectile;
	public Rigidbody ich;
	public int initialSpeedH;
	public int initialSpeedW;
	private float shootimer;
	public float reloadTime;
	private float baseReloadTime;
	/// <summary>
	/// The body's scale as read in Start, used as the size that Restart and TakeMe return to.
	/// </summary>
	private float mySizex;
	private float mySizey;
	private float mySizez;
	public bool taken;
	public GameObject vapour;	

	public BansheeOld()
	{
		shootradius = 20;
		followradius = 35;
		hitpoints = 1;
		altitude = 6;
		distanceToTarget = 9;
		impulsetime = 0.2f;
		impulsepower = 4000;
		wachstumsrate = 0.02f;
		reloadTime = 4;
	}
	 
	/// <summary>
	/// Runs as a coroutine; the part after the yield turns off the vapour emitter two seconds after
	/// start.
	/// </summary>
	public virtual IEnumerator Start()
	{
		if (target == null)
		{
			target = GameObject.Find("Player").transform;
		}
		mySizex = body.transform.localScale.x;
		mySizey = body.transform.localScale.y;
		mySizez = body.transform.localScale.z;
		fur.audio.pitch += UnityEngine.Random.value * 0.1f;
		loadSound.audio.pitch += UnityEngine.Random.value * 0.1f;
		// Saved before Restart replaces reloadTime, so each new random draw starts from the base
		// value instead of piling up.
		baseReloadTime = reloadTime;
		Restart();
		yield return new WaitForSeconds(2);
		((ParticleEmitter)vapour.gameObject.GetComponent(typeof(ParticleEmitter))).minEnergy = 0;
        ((ParticleEmitter)vapour.gameObject.GetComponent(typeof(ParticleEmitter))).maxEnergy = 0;
        ((ParticleEmitter)vapour.gameObject.GetComponent(typeof(ParticleEmitter))).emit = false;
	}

	 public virtual void Update()
	{
		Vector3 scale = body.transform.localScale;
		// Each frame moves the height by up to 1/150 following a sine of time, so the body pulses
		// while it flies.
		scale.y = scale.y + Mathf.Sin(Time.time * 6) / 150;
		body.transform.localScale = scale;
		// taken changes only when the parent state changes, so TakeMe and ReleaseMe run once per
		// pickup or drop.
		if (transform.parent != null && !taken)
		{
			taken = true;
			TakeMe();
		}
		if (transform.parent == null && taken)
		{
			taken = false;
			ReleaseMe();
		}
		if (!taken)
		{
			if (!(target.position.x >= transform.position.x))
			{
				mydistanceToTarget = distanceToTarget;
			}
			else
			{
				mydistanceToTarget = -distanceToTarget;
			}
			// The thrust timer runs only within followradius (35). Thrust resets it to 0, so a
			// Thrust happens about every 0.2 s while the target is near.
			if (!(impulsetimer > impulsetime))
			{
				if (!((target.position - transform.position).magnitude > followradius))
				{
					impulsetimer = impulsetimer + 1 * Time.deltaTime;
					if (!(impulsetimer < impulsetime))
					{
						Thrust();
					}
				}
			}
			// True when this object is more than 1 unit above the target. Within 10 units sideways
			// it is then pushed away from the target along x. In the other branch it is pushed
			// toward the target and downward.
			if (!(target.position.y + 1 >= transform.position.y))
			{
				if (!(target.position.x - transform.position.x <= -10))
				{
					if (!(target.position.x - transform.position.x >= 0))
					{
						rigidbody.AddForce(Vector3.right * 1500 * Time.deltaTime);
					}
				}
				if (!(target.position.x - transform.position.x >= 10))
				{
					if (!(target.position.x - transform.position.x <= 0))
					{
						rigidbody.AddForce(Vector3.left * 1500 * Time.deltaTime);
					}
				}
			}
			else
			{
				if (!(target.position.x - transform.position.x <= -10))
				{
					if (!(target.position.x - transform.position.x >= 0))
					{
						rigidbody.AddForce(Vector3.right * -2000 * Time.deltaTime);
						rigidbody.AddForce(Vector3.up * -500 * Time.deltaTime);
					}
				}
				if (!(target.position.x - transform.position.x >= 10))
				{
					if (!(target.position.x - transform.position.x <= 0))
					{
						rigidbody.AddForce(Vector3.left * -2000 * Time.deltaTime);
						rigidbody.AddForce(Vector3.up * -500 * Time.deltaTime);
					}
				}
			}
			// Points forward at the target; Fire uses this for the projectile's direction and the
			// backward recoil.
			transform.LookAt(target);
			if (!(shootimer > reloadTime))
			{
				if (!((target.position - transform.position).magnitude > shootradius))
				{
					shootimer = shootimer + 1 * Time.deltaTime;
					// During the last second of the charge each scale axis grows by
					// wachstumsrate·20 per second, for example 0.02·20 = 0.4.
					if (!(shootimer < reloadTime - 1))
					{
						if (!loadSound.audio.isPlaying)
						{
							loadSound.audio.Play();
						}
						scale = body.transform.localScale;
						scale.x = scale.x + wachstumsrate * Time.deltaTime * 20;
						body.transform.localScale = scale;
						scale = body.transform.localScale;
						scale.y = scale.y + wachstumsrate * Time.deltaTime * 20;
						body.transform.localScale = scale;
						scale = body.transform.localScale;
						scale.z = scale.z + wachstumsrate * Time.deltaTime * 20;
						body.transform.localScale = scale;
					}
					if (!(shootimer < reloadTime))
					{
						// Fire resets shootimer and calls Restart, so the charge starts again from
						// zero.
						Fire();
						loadSound.audio.Stop();
					}
				}
			}
		}
	}
	
	public virtual void OnCollisionEnter(Collision collision)
	{
		// Something below it pushes it up and back. If it was in the last second of the charge,
		// shootimer drops by 1 and Restart shrinks the body, which delays the shot.
		if (!(collision.transform.position.y >= transform.position.y))
		{
			rigidbody.AddForce(Vector3.up * 300);
			rigidbody.AddRelativeForce(Vector3.forward * -300);
			if (!(shootimer <= reloadTime - 1))
			{
				shootimer -= 1;
				Restart();
			}
		}
		// Uses the impact speed in any direction, so a fast side or top collision kills too.
		if (!(collision.relativeVelocity.magnitude <= 35))
		{
			StartCoroutine_Auto(Die());
		}
	}

    public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
    {
        hitpoints--;
		HurtResponse h;
        if (hitpoints < 1)
        {
            StartCoroutine_Auto(Die());
            h = HurtResponse.Dead | HurtResponse.Hurt;
        }
        else
        {
            h = HurtResponse.Hurt;
        }
		return h;
    }
	
	/// <summary>
	/// Called from Start, Fire and the bounce in OnCollisionEnter.
	/// </summary>
	public virtual void Restart()
	{
		loadSound.audio.Stop();
		Vector3 scale = body.transform.localScale;
		scale.x = mySizex;
		body.transform.localScale = scale;
		scale = body.transform.localScale;
		scale.y = mySizey;
		body.transform.localScale = scale;
		scale = body.transform.localScale;
		scale.z = mySizez;
		body.transform.localScale = scale;
		// reloadTime is drawn anew, up to one second above the base one.
		reloadTime = baseReloadTime + UnityEngine.Random.value;
	}
	
	public virtual void Thrust()
	{
		// Aim point: mydistanceToTarget to the side and altitude plus sin(50·time)·10 above the
		// target; with altitude 6 the height offset swings from -4 to 16.
		realtarget = target.position + new Vector3(mydistanceToTarget, Mathf.Sin(Time.time * 50) * 10 + altitude, 0);
		// The push is scaled by Time.deltaTime, so its strength depends on the length of the frame
		// in which Thrust runs.
		rigidbody.AddForce((realtarget - transform.position).normalized * impulsepower * Time.deltaTime);
		impulsetimer = 0;
	 }
    
	public virtual void Fire()
	{
		// Spawns 1 unit above the enemy; the velocity is initialSpeedW upward and initialSpeedH
		// forward in the enemy's own frame.
		Rigidbody newProjectile = (Rigidbody)UnityEngine.Object.Instantiate(projectile, transform.position + new Vector3(0, 1, 0), transform.rotation);
        newProjectile.velocity = transform.TransformDirection(new Vector3(0, initialSpeedW, initialSpeedH));
        // Stops the new projectile from colliding with the collider of ich.
        Physics.IgnoreCollision(newProjectile.collider, ich.collider);
        rigidbody.AddRelativeForce(Vector3.forward * -750);
        audio.Play();
		shootimer = 0;
		Restart();
	}
	
	public virtual void ReleaseMe()
	{
	}
	
	public virtual void TakeMe()
	{
		// Sets the object's own transform, not body, to the sizes read from body, and clears the
		// charge.
		Vector3 scale = transform.localScale;
		scale.x = mySizex;
		transform.localScale = scale;
		scale = transform.localScale;
		scale.y = mySizey;
		transform.localScale = scale;
		scale = transform.localScale;
		scale.z = mySizez;
		transform.localScale = scale;
		shootimer = 0;
		((ParticleEmitter)vapour.gameObject.GetComponent(typeof(ParticleEmitter))).emit = false;
	}
	
	/// <summary>
	/// Waits 0.05 s before spawning explosion2 and destroying the object; any call made during that
	/// wait starts another run.
	/// </summary>
	public virtual IEnumerator Die()
	{
        yield return new WaitForSeconds(0.05f);
        UnityEngine.Object.Instantiate(explosion2, transform.position, transform.rotation);
        UnityEngine.Object.Destroy(gameObject);
	 }
}
