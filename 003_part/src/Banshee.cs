/*
 * Flying enemy that hovers near its target with periodic impulses, drifts sideways when close, and
 * charges up to fire a projectile when in range. Update advances impulsetimer, which Thrust
 * resets, and shootimer, which Fire resets before calling Restart to draw a fresh reload time;
 * while taken, none of this runs. One hurt after a brief spawn invincibility, or a hard impact,
 * kills it, and winning the game switches it to endless random fleeing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Banshee : Critter {
	public int shootradius;
	public int followradius;
	
	public GameObject dieInstantiate;
	
	public float invincibleTime;
	
	public float altitude;
	public float distanceToTarget;
	public float impulsetime;
	public int impulsepower;
	
	public float reloadTime;
	public float wachstumsrate;
	
	public Rigidbody projectile;
	public Vector2 initialSpeed;
	
	[HideInInspector]
	public bool taken;
	
	private float invincibleTimer;
	
	private Vector3 initialScale;
	private float shootimer;
	private float impulsetimer;
	
	private int hitpoints;
	
	private SoundCollection sounds;
	private float baseReloadTime;
	
	public Banshee ()
	{
		shootradius = 20;
		followradius = 35;
		invincibleTime = 0.2f;
		
		altitude = 6;
		distanceToTarget = 9;
		impulsetime = .2f;
		impulsepower = 4000;
		
		reloadTime = 4;
		wachstumsrate = 0.4f;
		
		hitpoints = 1;
		
		sounds = new SoundCollection(this);
	}

	public override void Start ()
	{
		initialScale = this.transform.localScale;
		invincibleTimer = Time.time + invincibleTime;
		// Keeps the inspector value so Restart can redraw reloadTime from it; with the default 4,
		// each charge takes 4 to 5 seconds.
		baseReloadTime = reloadTime;
			
		Restart();
	}


	public override void Update ()
	{
		if (!HasTarget || IsGameWon)
		{
			return;
		}
		
		// Adds a small sine term to the current y scale each frame, so the wobble builds on
		// whatever scale charging or Restart left.
		float scale = transform.localScale.y + Mathf.Sin (Time.time * 6) /150;
		Vector3 localScale = transform.localScale;
		localScale.y = scale;
		transform.localScale = localScale;
		
		if(!taken)
		{
			Vector3 dir = Target.position - this.transform.position;
			float dist = dir.sqrMagnitude;
	
			//activate hover-thrust in targetdirection when attacked
			if (impulsetimer <= impulsetime && dist <= followradius * followradius)
			{
				impulsetimer += Time.deltaTime;
				if (impulsetimer >= impulsetime)
					Thrust();
				
			}
		
			//move sideways at small distances
			if (Mathf.Abs (dir.x) < 10)
			{
				// A target more than one unit below pushes it away horizontally; otherwise it is
				// pushed toward the target and slightly down.
				if (dir.y < -1)
					this.rigidbody.AddForce(Mathf.Sign(dir.x) * -40f, 0, 0);
				
				else
					this.rigidbody.AddForce(Mathf.Sign(dir.x) * 50f, -13, 0);
			}
		
			this.transform.LookAt(Target);
			
			//shoot at longer distance
			if (!IsGameOver && shootimer <= reloadTime && dist <= shootradius * shootradius)
			{
				shootimer += Time.deltaTime;
				//start charging..sound and scale
				if (shootimer >= reloadTime - 1)
				{
					if (!sounds.IsPlaying ("load"))
						sounds.Play ("load");
					
					this.transform.localScale = this.transform.localScale + Vector3.one * wachstumsrate * Time.deltaTime;
				}
				
				if (shootimer >= reloadTime)
				{
					sounds.Stop ("load");
					StartCoroutine (Fire());
				}
			}
		}
	}
	
	public override void OnCollisionEnter (Collision collision)
	{
		//bounce off
		if (collision.transform.position.y < this.transform.position.y)
		{
			rigidbody.AddForce(Vector3.up * 6, ForceMode.Impulse);
			rigidbody.AddRelativeForce(Vector3.forward * -6, ForceMode.Impulse);
		
			// A bump from below during the charge sets the charge back one second, and Restart
			// restores size and stops the sound.
			if (shootimer > reloadTime - 1)
			{
				shootimer -= 1;
				Restart();
			}
		}
		
		//trampling kills
		if (collision.relativeVelocity.sqrMagnitude > 45 * 45)
		{
			StartCoroutine (Die());
		}
	}
	
	public override HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
	{
		// invincibleTimer is set once in Start, so only the first 0.2 seconds after spawning are
		// protected.
		if (invincibleTimer > Time.time)
			return HurtResponse.Ignored;
		
		// hitpoints starts at 1, so the first hurt after invincibility starts Die.
		hitpoints--;
		if (hitpoints > 0)
		{
			return HurtResponse.AlwaysBlock;
		}
		StartCoroutine (Die());
		return HurtResponse.AlwaysBlock | HurtResponse.IgnoreWhenAlreadyHurt;
	}
	
	public override void Restart ()
	{
		//charging stops
		sounds.Stop("load");
		this.transform.localScale = initialScale;
		// Each reset draws the reload time anew, up to a second above the base one.
		reloadTime = baseReloadTime + Random.value;
	}
	
	public override void Thrust ()
	{
		//point towards player but keep some distance

		Vector3 newTargetPosition = Target.position;
		
		// Aims at a point on the Banshee's side of the target, e.g. Banshee at x 20 and target at
		// 0 give x 9, with a height swinging from altitude minus 10 to altitude plus 10.
		newTargetPosition += new Vector3 (distanceToTarget * Mathf.Sign (this.transform.position.x - Target.position.x),
			Mathf.Sin(Time.time * 50) * 10 + altitude,0);
		
		Vector3 dir = (newTargetPosition - this.transform.position).normalized;
		rigidbody.AddForce (dir * impulsepower, ForceMode.Impulse);
		
		impulsetimer = 0;
	}
	
	public override IEnumerator Fire ()
	{
		// Spawns one unit above and ignores collision with its own body for half a second, so the
		// shot cannot hit the shooter.
		Rigidbody instance = (Rigidbody)Instantiate(projectile, this.transform.position + new Vector3(0, 1, 0), this.transform.rotation);
		Physics.IgnoreCollision(instance.collider, collider);
			
		// initialSpeed.x becomes forward speed and initialSpeed.y upward speed in local space.
		instance.velocity = this.transform.TransformDirection(new Vector3(0, initialSpeed.y, initialSpeed.x));
		rigidbody.AddRelativeForce(Vector3.forward * -15, ForceMode.Impulse);
		
		sounds.Play ("shoot");
		
		shootimer = 0;
			
		Restart();
		
		yield return new WaitForSeconds(.5f);
		if(instance)
			Physics.IgnoreCollision(instance.collider, collider, false);
	}
	
	public override void OnPickup ()
	{
		taken = true;
		this.transform.localScale = initialScale;
		// Clearing shootimer means a dropped Banshee starts its charge from zero.
		shootimer = 0;
	}
	
	public override void OnDrop()
	{
		taken = false;
		rigidbody.AddRelativeForce(Vector3.up * Random.Range(-20, 20), ForceMode.Impulse);
	}
	
	public override IEnumerator Die ()
	{	
		yield return new WaitForSeconds(.05f);
		Instantiate (dieInstantiate, this.transform.position, this.transform.rotation);
		Destroy(this.gameObject);
	}
	
	protected override void OnGameWon ()
	{
		StartCoroutine (Flee ());
	}
	
	public override IEnumerator Flee ()
	{
		// Runs until the object is destroyed, pushing in a random upward direction every
		// impulsetime seconds.
		while (true) 
		{
			Vector3 dir = Vector3.zero;
			dir.x = Random.Range (-1f, 1f);
			dir.y = Random.Range (0.2f, 1);
			rigidbody.AddForce (dir.normalized * impulsepower, ForceMode.Impulse);
			yield return new WaitForSeconds (impulsetime);
		}
	}
	
}
