/*
 * Default behaviour: the moth hovers beside the target with a slow bob and turns toward
 * moth.Target. It hands off to MothMarioPrepareForInspecting or MothMarioFleeing when an attractor
 * or distractor message arrives while this state is enabled.
 */
using UnityEngine;

public class MothMarioNormal : MothMarioState {

	public Rigidbody projectile;
	public Vector2 initialSpeed;

	public float movementForce = 100f;
	public float rotationForce = 100f;
	public float inspectInterval = 10;

	public float reloadTime = 4;
	public float wachstumsrate = 0.4f;

	public float shootradius = 20;
	public float altitude = 3;
	public float distanceToTarget = 5;

	public Transform target;

	private float shootimer = 0;
	private float waitForInspectTime;
	private bool readyForInspect;

	public override void EnterState(MothMarioState lastState) {

		// The first state entered, which has no previous state, may inspect at once; later entries
		// wait inspectInterval seconds.
		if (!lastState)
			waitForInspectTime = 0;
		else
			waitForInspectTime = inspectInterval;

	}

	public override void ExitState(MothMarioState nextState) {
	}

	void FixedUpdate() {

		if (target == null) return;

		Vector3 targetPos = target.position;

		// The goal is distanceToTarget units out on the side the moth is already on, at height
		// altitude plus a sine bob of ±3 with a period of about 6.3 seconds.
		targetPos += new Vector3(distanceToTarget * Mathf.Sign(transform.position.x - moth.Target.position.x), Mathf.Sin(Time.time * 1) * 3 + altitude, 0);
		
		Vector3 movement = (targetPos - transform.position).normalized;

		// Force scales with the cosine of the angle between facing and goal: full straight ahead,
		// half at 60°, none at 90°, and backward beyond that.
		rigidbody.AddForce(movement * movementForce * Mathf.Cos(Vector3.Angle(transform.forward, movement) * Mathf.Deg2Rad));
	}

	void Update() {

		waitForInspectTime -= Time.deltaTime;
		readyForInspect = waitForInspectTime <= 0;

		Vector3 targetDir = moth.Target.position - transform.position;
		Quaternion rotation = Quaternion.LookRotation(targetDir, Vector3.up);

		// Yaw turns up to 500° per second; pitch and roll turn up to 100° per second.
		transform.rotation = Quaternion.Euler(
			Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.x, rotation.eulerAngles.x, Time.deltaTime * 100),
			Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.y, rotation.eulerAngles.y, Time.deltaTime * 500),
			Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.z, rotation.eulerAngles.z, Time.deltaTime * 100));
	}

	void OnCollisionEnter(Collision collision) {
		// Bumping something whose origin is lower bounces the moth up and backward.
		if (collision.transform.position.y < transform.position.y) {
			rigidbody.AddForce(Vector3.up * 6, ForceMode.Impulse);
			rigidbody.AddRelativeForce(Vector3.forward * -6, ForceMode.Impulse);

			if (shootimer > reloadTime - 1) {
				shootimer--;
				moth.sounds.Stop("load");
			}
		}
	}

	void OnAttractorEnter(GameObject obj) {
		if (!enabled) return;
		if (!readyForInspect) return;

		moth.GetState<MothMarioPrepareForInspecting>().inspectTarget = obj.transform;
		moth.SetState<MothMarioPrepareForInspecting>();

	}

	void OnDistractorEnter(GameObject obj) {
		if (!enabled) return;

		moth.GetState<MothMarioFleeing>().fleeFrom = obj.transform;
		moth.SetState<MothMarioFleeing>();

	}
}
