/*
 * Default behaviour of the critter. FixedUpdate steers it toward a hovering point beside the
 * banshee's Target, and Update turns it toward the Target. While the Target is within shootradius,
 * Update counts a reload timer, plays a "load" sound during the last second and fires a projectile
 * when the timer is full. An inspect cooldown runs down at the same time. Attractor and distractor
 * messages switch the critter to the preparing-to-inspect or fleeing state.
 */
using UnityEngine;
using System.Collections;

public class BansheeMarioNormal : BansheeMarioState
{
	
	public Rigidbody projectile;
	public Vector2 initialSpeed;
	
	public float movementForce = 100f;
	public float rotationForce = 100f;
	public float inspectInterval = 10f;
	
	public float reloadTime = 4;
	public float wachstumsrate = .4f;
	public float shootradius = 20;
	public float altitude = 3f;
	public float distanceToTarget = 5f;
	
	private float shootimer;
	private float waitForInspectTime;
	private bool readyForInspect;
	private float baseReloadTime;
	
	private void Awake() {
		// Kept because Fire overwrites reloadTime after every shot.
		baseReloadTime = reloadTime;
	}
	
	public override void EnterState (BansheeMarioState lastState)
	{
		// With no previous state (the first SetState from Start), the critter may inspect at once;
		// when it returns from any other state, it must first wait inspectInterval seconds.
		if(!lastState){
			waitForInspectTime = 0;
		}else{
			waitForInspectTime = inspectInterval;
		}
	}
	
	public override void ExitState (BansheeMarioState nextState)
	{
		// Stops a charge sound that would otherwise keep playing in the next state.
		banshee.sounds.Stop ("load");
	}
	
	private void FixedUpdate() {
		
		Vector3 courseTarget = banshee.Target.position;
		// The point sits distanceToTarget away on the side the critter is already on, e.g. critter
		// at x 8 and Target at x 2 gives x 7; it is altitude above the Target, bobbing 3 units up
		// and down.
		courseTarget += new Vector3(distanceToTarget * Mathf.Sign(transform.position.x - banshee.Target.position.x), Mathf.Sin(Time.time * 50f) * 3 + altitude, 0);
		
		Vector3 d = (courseTarget - transform.position).normalized;
		// The force is scaled by the cosine of the angle between facing and course: at 0° the full
		// 100, at 60° it is 50, and past 90° the force turns negative and brakes.
		rigidbody.AddForce (d * movementForce * Mathf.Cos (Vector3.Angle (transform.forward, d) * Mathf.Deg2Rad));
	}
	
	private void Update() {
		
		// relative Attack?
		Vector3 lookDir = banshee.Target.position - transform.position;
		// Fire starts synchronously and resets shootimer to 0 before its first yield, so the timer
		// counts again from the next frame.
		if (!banshee.IsGameOver && shootimer <= reloadTime && lookDir.sqrMagnitude <= shootradius * shootradius) {
			
			shootimer += Time.deltaTime;
			// With reloadTime 4, the "load" sound starts once shootimer reaches 3.
			if (shootimer >= reloadTime - 1 && !banshee.sounds.IsPlaying ("load")) {
				banshee.sounds.Play ("load");
			}
			
			if (shootimer >= reloadTime) {
				banshee.sounds.Stop ("load");
				StartCoroutine (Fire ());
			}
		}
		
		// ready for inspection?
		waitForInspectTime -= Time.deltaTime;
		// OnAttractorEnter checks this flag before starting an inspection.
		readyForInspect = waitForInspectTime <= 0;
		
		// Adjust rotation
		Vector3 to = banshee.Target.position - transform.position;
		var toRotation = Quaternion.LookRotation (to, Vector3.up);
		// Yaw turns at up to 500 degrees per second, while pitch and roll turn at up to 100.
		transform.rotation = Quaternion.Euler (
			Mathf.MoveTowardsAngle (transform.rotation.eulerAngles.x, toRotation.eulerAngles.x, Time.deltaTime * 100),
			Mathf.MoveTowardsAngle (transform.rotation.eulerAngles.y, toRotation.eulerAngles.y, Time.deltaTime * 500),
			Mathf.MoveTowardsAngle (transform.rotation.eulerAngles.z, toRotation.eulerAngles.z, Time.deltaTime * 100));
	}
	
	private void OnCollisionEnter(Collision collision) {
	
		// Collided from below
		if(collision.transform.position.y < transform.position.y) {
			// A hit from below bounces the critter up and backward. During the last second of
			// charging, it also costs the critter one second of reload, e.g. shootimer 3.5 of 4
			// drops to 2.5, and silences the sound.
			rigidbody.AddForce(Vector3.up * 6, ForceMode.Impulse);
			rigidbody.AddRelativeForce(Vector3.forward * -6, ForceMode.Impulse);
			
			// reset shootimer?
			if (shootimer > reloadTime - 1) {
				shootimer--;
				banshee.sounds.Stop ("load");
			}
		}
	}
	
	private void OnAttractorEnter(GameObject obj) {
		// Attractor and distractor messages also reach this component while another state is
		// active, so they are ignored unless this state is enabled.
		if(!enabled)
			return;
		
		if(!readyForInspect)
			return;
		
		// The target must be assigned before SetState, because the preparing state's EnterState
		// reads it.
		banshee.GetState<BansheeMarioPrepareForInspecting>().inspectTarget = obj.transform;
		banshee.SetState<BansheeMarioPrepareForInspecting>();
	}
	
	private void OnDistractorEnter(GameObject obj) {
		if(!enabled)
			return;
		
		print(obj);
		banshee.GetState<BansheeMarioFleeing>().fleeFrom = obj.transform;
		banshee.SetState<BansheeMarioFleeing>();
	}
	
	private IEnumerator Fire() {
		// The projectile spawns one unit above the critter and does not collide with it;
		// initialSpeed.x becomes its local forward speed and initialSpeed.y its upward speed.
		Rigidbody instance = (Rigidbody) Instantiate (projectile, transform.position + new Vector3 (0, 1f, 0f), transform.rotation);
		Physics.IgnoreCollision (instance.collider, collider);
		                
		//set initial speed
		instance.rigidbody.velocity = transform.TransformDirection (new Vector3 (0, initialSpeed.y, initialSpeed.x));
		                
		//recoil
		Vector3 projectedDir = Vector3.forward;
		projectedDir.z = 0f;
		projectedDir.Normalize ();
		                
		// Recoil pushes the critter backward along its own forward axis with an impulse of 15.
		rigidbody.AddRelativeForce (projectedDir * -15f, ForceMode.Impulse);
		banshee.sounds.Play ("shoot");
		
		
		shootimer = 0;
		// Each shot draws the next reload anew, up to one second above the base one.
		reloadTime = baseReloadTime + Random.value;
		
		yield return new WaitForSeconds(0.5f);
		
	}
}
