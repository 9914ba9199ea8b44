/*
 * Keeps a child particle emitter off until a collision faster than 2 units, then emits for 0.3
 * seconds.
 */
using UnityEngine;
using System.Collections;
public class FirNeedle : MonoBehaviour {
	public int steckWucht = 20;
	public GameObject eye2;
void Start () {
	eye2.particleEmitter.emit = false;
}
IEnumerator OnCollisionEnter(Collision collision) {
	if(collision.relativeVelocity.magnitude > 2) {
		eye2.particleEmitter.emit = true;
		yield return new WaitForSeconds(0.3f);
		eye2.particleEmitter.emit = false;
	}
}
}
