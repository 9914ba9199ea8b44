/*
 * Holds the moth on a spring to the inspected Rigidbody with its wings closed for inspectTime
 * seconds, then returns to MothMarioNormal. Collisions with the target are ignored for the whole
 * stay; on exit they are restored and the joint is removed.
 */
using UnityEngine;

public class MothMarioInspecting : MothMarioState {

	[HideInInspector]
	public Transform inspectTarget;
	[HideInInspector]
	public Vector3 inspectTargetPosition;

  public float inspectTime = 3;
	private SpringJoint joint;

	public float spring = 100;
	public float springDamper = 1;

	public override void EnterState(MothMarioState lastState) {

		IgnoreCollision.For(gameObject, inspectTarget.gameObject);

		// move moth to inspect position
		var saveP = moth.transform.position;
		// The joint is built while the moth stands at inspectTargetPosition, and then the moth is
		// put back where it was.
		moth.transform.position = inspectTargetPosition;

		//create springjoint
		joint = moth.gameObject.AddComponent<SpringJoint>();
		joint.spring = spring;
		joint.damper = springDamper;
		joint.axis = Vector3.forward;
		joint.anchor = Vector3.zero;
		joint.connectedBody = inspectTarget.rigidbody;

		moth.transform.position = saveP;

		moth.wingsOpen = 0;

	}

	public override void ExitState(MothMarioState nextState) {

		IgnoreCollision.Nomore(gameObject, inspectTarget.gameObject);

		if (joint)
			Destroy(joint);

		moth.wingsOpen = 1;

	}

	void Update() {
		Vector3 targetDir = moth.Target.position - transform.position;
        Quaternion rotation = Quaternion.LookRotation(targetDir, Vector3.up);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, Time.deltaTime * 180);
		
		if (stateTime >= inspectTime) {
			moth.SetState<MothMarioNormal>();
        }

	}

}
