/*
 * Moves a creature in an endless loop of random pauses and jumps. PrepareTeleport waits 0.5 to 5
 * seconds, then starts Teleport. Teleport spawns the effect, lifts the creature 100 units out of
 * sight and lands it sideways at the target's height plus extraHeight. It then restarts
 * PrepareTeleport.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

public class TeleportCreature : MonoBehaviour {
	public GameObject instantiate;
	public GameObject target;
	public float extraHeight = 3;

	public virtual void Start() { StartCoroutine_Auto(PrepareTeleport()); }
	public virtual IEnumerator PrepareTeleport() {
		yield return new WaitForSeconds(Random.Range(0.5f, 5f));
		StartCoroutine_Auto(Teleport());
	}

	public virtual IEnumerator Teleport() {
		yield return new WaitForSeconds(0.3f);
		Instantiate(instantiate, transform.position, Quaternion.identity);
		float jumpdistance = Random.Range(10f, 40f);
		var jumpPosition = transform.position;
		jumpPosition.y = target.transform.position.y + extraHeight;
		transform.position = new Vector3(transform.position.x, transform.position.y + 100, transform.position.z);
		yield return new WaitForSeconds(0.5f);
		// The creature's x and the target's height are read before the 0.5 s wait, but the
		// target's side is read after it. Example: creature at x 0, target at 12, distance 25
		// gives x 25 and yaw -90.
		if (target.transform.position.x>jumpPosition.x) {
			jumpPosition.x += jumpdistance;
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, -90, transform.eulerAngles.z);
		} else {
			jumpPosition.x -= jumpdistance;
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, 90, transform.eulerAngles.z);
		}
		transform.position = jumpPosition;
		Instantiate(instantiate, transform.position, Quaternion.identity);
		StartCoroutine_Auto(PrepareTeleport());
	}
}
