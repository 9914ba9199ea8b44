/*
 * On entry, waits 0.05 seconds, spawns dieInstantiate at this object's position and rotation, and
 * then destroys the whole moth object.
 */
using UnityEngine;
using System.Collections;

public class MothMarioGameOver : MothMarioState {

    public GameObject dieInstantiate;

	public override void EnterState(MothMarioState oldState) {

		StartCoroutine(Die());

	}

	public override void ExitState(MothMarioState newState) {
	}

	IEnumerator Die() {

		yield return new WaitForSeconds(0.05f);

		Instantiate(dieInstantiate, transform.position, transform.rotation);

		Destroy(moth.gameObject);
		
	}

}
