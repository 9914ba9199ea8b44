/*
 * State the critter is in while picked up; it adds no behaviour until OnDrop switches states.
 */
using UnityEngine;

public class BansheeMarioTaken : BansheeMarioState
{
	public override void EnterState (BansheeMarioState oldState)
	{
		
	}
	
	public override void ExitState (BansheeMarioState newState)
	{

	}

}
