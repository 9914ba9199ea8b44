/*
 * Flattens the object onto the z = 0 plane every frame.
 */
using UnityEngine;

public class gc : MonoBehaviour {

	void Update () {
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
	}
}
