/*
 * Emits a brief 0.2-second burst of particles from eye2 on collisions with a relative speed above
 * steckWucht.
 */
using UnityEngine;
using System.Collections;
public class GlitteringByCollision : MonoBehaviour {
	public int steckWucht = 20;
	public GameObject eye2;
IEnumerator OnCollisionEnter(Collision collision) {
	if(collision.relativeVelocity.magnitude > steckWucht) {
		eye2.particleEmitter.emit = true;
		yield return new WaitForSeconds(0.2f);
		eye2.particleEmitter.emit = false;
	}
}
}
