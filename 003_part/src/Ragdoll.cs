/*
 * When withForce is set, gives the body a random upward force between 0 and 2000 at start.
 */
using UnityEngine;

public class Ragdoll : MonoBehaviour {

	public bool withForce = true;

	void Start () {
		if(withForce == true)(transform.rigidbody as Rigidbody).AddForce (0, 2000*Random.value, 0);
}
}
