/*
 * For fleeTime seconds, pushes the moth straight away from fleeFrom plus MothMario's random force,
 * then returns to MothMarioNormal. If fleeFrom is unset, the player is used, and the value is kept
 * for later entries.
 */
using UnityEngine;

public class MothMarioFleeing : MothMarioState {

	[HideInInspector]
	public Transform fleeFrom;

	public float movementForce = 50;
  public float fleeTime = 5;

	public override void EnterState(MothMarioState lastState) {

		if (!fleeFrom)
			fleeFrom = Reference.Player.transform;

	}

	public override void ExitState(MothMarioState nextState) {

	}

	void FixedUpdate() {

		// move away
		Vector3 movement = -(fleeFrom.position - transform.position);

		rigidbody.AddForce(moth.randomForce + movement.normalized * movementForce);
		
	}

	void Update() {

        moth.transform.rotation = Quaternion.LookRotation(transform.position - moth.Target.position);

		if (stateTime > fleeTime) {
			moth.SetState<MothMarioNormal>();
		}

	}

}
