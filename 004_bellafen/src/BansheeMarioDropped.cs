/*
 * When dropped, gives the critter a random vertical impulse between -20 and 19, then returns it to
 * the normal state once stateTime passes dropTime.
 */
using UnityEngine;

public class BansheeMarioDropped : BansheeMarioState
{
	
	public float dropTime = 1f;
	
	public override void EnterState (BansheeMarioState lastState)
	{
		rigidbody.AddRelativeForce(Vector3.up * Random.Range(-20, 20), ForceMode.Impulse);
	}
	
	public override void ExitState (BansheeMarioState nextState)
	{
	}
	
	private void FixedUpdate() {
		
	}
	
	private void Update() {
		if(stateTime > dropTime)
			banshee.SetState<BansheeMarioNormal>();
	}
}
