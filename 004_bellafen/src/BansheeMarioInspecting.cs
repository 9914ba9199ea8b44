/*
 * Holds the critter on a spring joint to the inspected object for inspectTime while turning it
 * toward the banshee's Target at up to 180 degrees per second, then returns it to the normal
 * state.
 */
using UnityEngine;

public class BansheeMarioInspecting : BansheeMarioState
{
	
	[HideInInspector]
	public Transform inspectTarget;
	[HideInInspector]
	public Vector3 inspectTargetPosition;
	
	private SpringJoint joint;
	
	public float inspectTime = 3f;
	
	public float spring = 100f;
	
	public float springDamper = 1f;
	
	public override void EnterState(BansheeMarioState lastState)
	{
		// Collisions with the target stay ignored for as long as this state lasts; ExitState lifts
		// that again.
		IgnoreCollision.For(gameObject, inspectTarget.gameObject, Mathf.Infinity);
		
		// Set banshee anywhere
		var backup = banshee.transform.position;
		// The joint is created and connected while the critter is moved to inspectTargetPosition,
		// and the real position is restored afterwards, so the joint is set up as if the critter
		// sat at that point.
		banshee.transform.position = inspectTargetPosition;
		
		joint = banshee.gameObject.AddComponent<SpringJoint>();
		joint.spring = spring;
		joint.damper = springDamper;
		joint.axis = Vector3.forward;
		joint.anchor = Vector3.zero;
		joint.connectedBody = inspectTarget.rigidbody;
		
		// Set banshee back
		banshee.transform.position = backup;
	}
	
	public override void ExitState(BansheeMarioState nextState)
	{
		IgnoreCollision.Nomore(gameObject, inspectTarget.gameObject);
		// Removing the joint releases the critter from the target.
		if(joint) {
			Destroy(joint);
		}
	}
	
	
	protected void Update() {
		Vector3 lookDir = banshee.Target.position - transform.position;
		var toRotation = Quaternion.LookRotation( lookDir, Vector3.up );
		transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotation, Time.deltaTime * 180);
		
		if(stateTime >= inspectTime) {
			banshee.SetState<BansheeMarioNormal>();
		}
	}
}
