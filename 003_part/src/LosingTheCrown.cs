/*
 * On the OnEnemyDefeated message, waits 3.4 seconds, hides this crown by scaling it to zero, and
 * launches a physical realCrown at a fixed velocity.
 */
using UnityEngine;
using System.Collections;

public class LosingTheCrown : MonoBehaviour {
	public GameObject realCrown;

	void Update () {
	}
	
	IEnumerator OnEnemyDefeated () {
		yield return new WaitForSeconds (3.4f);
		transform.localScale = new Vector3(0,0,0);
		GameObject crown = (GameObject)Instantiate(realCrown, transform.position + new Vector3(0, 0, 0), transform.rotation);
		crown.rigidbody.velocity = new Vector3(1777, 350, 1777);
	}
}
