/*
 * Steers the moth toward a point altitude units above inspectTarget, with wings half open and
 * collisions with the target ignored. Once within minDistance, it switches to MothMarioInspecting
 * and passes on the target and that point.
 */
using UnityEngine;

public class MothMarioPrepareForInspecting : MothMarioState {

	[HideInInspector]
	public Transform inspectTarget;

	public float movementForce = 50;
	public float altitude = 1;
	public float minDistance = 0.1f;

	public override void EnterState(MothMarioState lastState) {

		moth.Target = inspectTarget;
		IgnoreCollision.For(gameObject, inspectTarget.gameObject);

		moth.wingsOpen = 0.5f;

	}

	public override void ExitState(MothMarioState nextState) {

		IgnoreCollision.Nomore(gameObject, inspectTarget.gameObject);

		moth.Target = null;
		moth.wingsOpen = 1;

	}

	void FixedUpdate() {

		// move towards next to inpsect
		Vector3 targetPos = moth.Target.position;

		targetPos += new Vector3(0, altitude, 0);
		
		Vector3 movement = targetPos - transform.position;
		float dist = movement.magnitude;
		// Force grows with distance up to 10 units. At 4 units it is 0.4 × movementForce, which is
		// 20 with the default 50; beyond 10 units it stays at 50.
		movement = movement.normalized * Mathf.Clamp(dist, 0, 10) * 0.1f;

		rigidbody.AddForce(movement * movementForce);

		if (dist < minDistance) {

			moth.GetState<MothMarioInspecting>().inspectTarget = inspectTarget;
			moth.GetState<MothMarioInspecting>().inspectTargetPosition = targetPos;
			moth.SetState<MothMarioInspecting>();

		}
	}

	void Update() {
		Vector3 targetDir = moth.Target.position - transform.position;
        Quaternion rotation = Quaternion.LookRotation(targetDir, Vector3.up);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, Time.deltaTime * 180);
	}

}
