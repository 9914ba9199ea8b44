/*
 * Keeps eye2's particles emitting only while this rigidbody moves faster than steckWucht. The
 * check runs every frame.
 */
using UnityEngine;
public class LosingFur : MonoBehaviour {
	public int steckWucht = 20;
	public GameObject eye2;
void Update () {
	if(rigidbody.velocity.magnitude > steckWucht){
		eye2.particleEmitter.emit = true;}
	else eye2.particleEmitter.emit = false;
}
}
