/*
 * On entering, waits 0.05 seconds, spawns dieInstantiate at the critter's position and rotation,
 * and destroys the whole critter object; exiting does nothing.
 */
using UnityEngine;
using System.Collections;

public class BansheeMarioGameOver : BansheeMarioState
{
	
	public GameObject dieInstantiate;
	
	public override void EnterState (BansheeMarioState oldState)
	{
		StartCoroutine(Die());
	}
	
	public override void ExitState (BansheeMarioState newState)
	{
		
	}
	
	private IEnumerator Die() {
		yield return new WaitForSeconds(0.05f);
		Instantiate(dieInstantiate, transform.position, transform.rotation);
		Destroy(banshee.gameObject);
	}
}
