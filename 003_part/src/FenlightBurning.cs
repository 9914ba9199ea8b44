/*
 * Drives a burning flying enemy that chases the nearer of two targets and burns things it touches.
 * OnEnable registers it with FenlightCounter and OnDisable unregisters it. The Start coroutine
 * holds it frozen for a while, then lifts it upward, and only after that does FixedUpdate steer it
 * with periodic forward thrusts. Collisions, hurts and leaving sight range all end in the shared
 * Die coroutine, which sets isDying so that FixedUpdate jitters the falling body until it is
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class FenlightBurning : MonoBehaviour, IHurt {
	public Transform target;
	public Transform target1;
	public Transform target2;
	public float reloadTime = 0.2f;
	public int impulseForce = 400;
	public int pushUpForce = -500;
	public Transform losingFireStatic;
	public Transform losingFireFalling;
	public int rangeOfSight = 250;
	public int hitpoints = 3;
	private bool isActive;
	private bool isDying;
	private float timer;
	private bool flyingUp;
	private bool started;
	public float flyingUpTime = 1.5f;
	public float flyingUpForce = 60;
	public float startWaitTime = 1.5f;
	private bool readyForAvoidGround=true;

void OnEnable() {
	FenlightCounter kcounter = FindObjectOfType(typeof(FenlightCounter)) as FenlightCounter;
	if(kcounter){
		kcounter.Add();
	}
	// started only becomes true once the frozen wait ends, so an enable before that point starts
	// the sequence again.
	if(!started)StartCoroutine(Start());

}

void OnDisable() {
	FenlightCounter kcounter = FindObjectOfType(typeof(FenlightCounter)) as FenlightCounter;
	if(kcounter){
		kcounter.Remove();
	}
}

IEnumerator Start() {
	if(target1 == null) target1 = GameObject.Find("Player").transform;
	if(target2 == null) {
		GameObject creature = GameObject.Find("CreatureLevel2");
		if(creature) target2 = creature.transform;
	}
	// If no creature is found, target2 falls back to the player so the distance comparison in
	// FixedUpdate always has two targets.
	if(target2 == null) target2 = target1;
	
	if(!rigidbody) yield break;
	rigidbody.constraints = RigidbodyConstraints.FreezeAll;
	yield return new WaitForSeconds (startWaitTime);
		if(!rigidbody) yield break;
	rigidbody.constraints = RigidbodyConstraints.None;
	started = true;
	flyingUp = true;
	yield return new WaitForSeconds (flyingUpTime);
	flyingUp = false;

}

void FixedUpdate () {
	if (target1 == null) return; // no target? no work?
	// Picks the nearer of the two targets each physics step, and target1 wins a tie.
	if ((target1.position - transform.position).magnitude <= (target2.position - transform.position).magnitude) target = target1; else target = target2;
	if(!isActive){
		if((target.position - transform.position).magnitude <= rangeOfSight)isActive = true;
	}
	if(isActive == true){
		// Once active, moving farther than rangeOfSight from the target does not just go idle: it
		// starts the death sequence.
		if((target.position - transform.position).magnitude > rangeOfSight){
			isActive=false;
			StartCoroutine(Die());
		}
		if(flyingUp == true)rigidbody.AddForce(Vector3.up * flyingUpForce);
		else if(started){
			transform.LookAt (target);
			// Time.deltaTime inside FixedUpdate is the fixed step. With reloadTime 0.2 and a 0.02
			// step, about ten steps pass between thrusts, and Flight resets timer to 0.
			if (timer <= reloadTime) {
				timer += 1 * Time.deltaTime;
				if(timer >= reloadTime)	Flight ();
			}
		}
	}
	if (isDying == true) {
		rigidbody.velocity = new Vector3(rigidbody.velocity.x + Random.Range (2f, -2f), rigidbody.velocity.y, rigidbody.velocity.z);
		rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y + Random.Range (2f, -2f), rigidbody.velocity.z);
	}

}

IEnumerator OnTriggerEnter(Collider other) {
	if (isActive == true){
		if(Relations.Is(other.gameObject, "Fenlight") && other.transform.position.y > transform.position.y){
			other.attachedRigidbody.AddForce (Vector3.up*20, ForceMode.Impulse);
		}
		else if(Relations.Is(other.gameObject, "Critter") || Relations.Is(other.gameObject, "Creature")){
			rigidbody.velocity = rigidbody.velocity * -0.5f;
			rigidbody.AddForce (Vector3.up*20, ForceMode.Impulse);
		}

		if(other.attachedRigidbody){
			if(losingFireFalling)Instantiate(losingFireFalling, (transform.position), transform.rotation);
			// Takes on half the velocity of a fast body. For example, a speed of 16 gives this
			// enemy a speed of 8.
			if(other.attachedRigidbody.velocity.magnitude > 10)rigidbody.velocity = other.attachedRigidbody.velocity / 2;
			Hurt.Apply(this, other.gameObject, HurtType.ImpactFire);
		}
		else if(losingFireStatic) Instantiate(losingFireStatic, (transform.position), transform.rotation);

		// Hops off solid static ground on layers 8 or 9, and readyForAvoidGround blocks another
		// hop for 0.5 seconds.
		if(other.attachedRigidbody == null && other.isTrigger == false && !isDying)
			if(other.gameObject.layer == 8 || other.gameObject.layer == 9)
			if(readyForAvoidGround== true && !flyingUp){
				rigidbody.AddForce (Vector3.up*20, ForceMode.Impulse);
				readyForAvoidGround = false;
				yield return new WaitForSeconds(0.5f);
				readyForAvoidGround = true;
			}
	}
}

void OnTriggerStay(Collider other) {
	if(isActive == true){
		// Pushes the body sideways along world x by a random amount. With pushUpForce -500 the
		// force lies between -25 and 25.
		if(other.attachedRigidbody)other.attachedRigidbody.AddForce ((Random.value-0.5f)*pushUpForce*0.1f, 0,0);
	}
}

public void Flight () {
	rigidbody.AddRelativeForce(Vector3.forward * impulseForce);
	timer = 0;
}

public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {
	// Fire impacts do no harm, and neither does anything in the cut category.
	if (type == HurtType.ImpactFire) return HurtResponse.None;
	if (Hurt.Category(type) == HurtType.ImpactCut) return HurtResponse.None;
	if (Hurt.Category(type) == HurtType.ExplosionAttack) {
		StartCoroutine (Die ());
		return HurtResponse.Die | HurtResponse.React;
	} else {
	Instantiate(losingFireStatic, transform.position, transform.rotation);
	// Each non-fatal hurt shrinks the flames by 20% and cuts thrust to 90% using integer math, so
	// 400 becomes 360, then 324.
	foreach (ParticleEmitter i in GetComponentsInChildren(typeof(ParticleEmitter))){
		i.minSize = i.minSize * 0.8f;
		i.maxSize = i.maxSize * 0.8f;}
	

	int percentage = 90;
	impulseForce = impulseForce * percentage / 100;

	hitpoints--;
	// With the default of 3 hitpoints, the third such hurt kills.
	if(hitpoints <= 0){
		StartCoroutine (Die ());
		return HurtResponse.Die | HurtResponse.React;
		}
	else return HurtResponse.React;	
	}
}

public IEnumerator Die () {
	isDying=true;
	// Zeroes the x and y velocity and turns on gravity so the body drops. It spawns falling fire
	// three times, 0.3 seconds apart, then is destroyed after 3.9 seconds in all.
	rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, rigidbody.velocity.z);
	rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
	rigidbody.useGravity = true;
	if(losingFireFalling)Instantiate(losingFireFalling, (transform.position), transform.rotation);
	yield return new WaitForSeconds (0.3f);
	if(losingFireFalling)Instantiate(losingFireFalling, (transform.position + new Vector3(0, 0, 1)), transform.rotation);
	yield return new WaitForSeconds (0.3f);
	if(losingFireFalling)Instantiate(losingFireFalling, (transform.position + new Vector3(0, 0, 1)), transform.rotation);
	yield return new WaitForSeconds (3.3f);
	Destroy(gameObject);
}
}
