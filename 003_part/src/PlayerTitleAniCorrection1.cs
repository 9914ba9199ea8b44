/*
 * Locks the world y position to yposition after animation each frame.
 */
using UnityEngine;

public class PlayerTitleAniCorrection1 : MonoBehaviour {
	public float yposition;
void LateUpdate () {
	transform.position = new Vector3(transform.position.x, yposition, transform.position.z);
}
}
