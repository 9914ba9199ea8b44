/*
 * Pushes the critter away from fleeFrom on each physics step, adding the shared randomForce
 * jitter, and turns it to face away from the banshee's Target; after fleeTime it returns to the
 * normal state.
 */
using UnityEngine;

public class BansheeMarioFleeing : BansheeMarioState
{
	
	[HideInInspector]
	public Transform fleeFrom;
	
	public float fleeTime = 5f;
	
	public float movementForce = 50f;
	
	public override void EnterState (BansheeMarioState lastState)
	{
		// Falls back to the player when nothing set a source before entering.
		if(!fleeFrom)
			fleeFrom = Reference.Player.transform;
	}
	
	public override void ExitState (BansheeMarioState nextState)
	{
	}
	
	private void FixedUpdate() {
		Vector3 targetDir = -(fleeFrom.position - transform.position);
		
		rigidbody.AddForce(banshee.randomForce + targetDir.normalized * movementForce);
	}
	
	private void Update() {
		banshee.transform.rotation = Quaternion.LookRotation( transform.position - banshee.Target.position );
		
		if(stateTime > fleeTime)
			banshee.SetState<BansheeMarioNormal>();
	}
}
