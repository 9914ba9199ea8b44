/*
 * Kills a Gnat hit at more than 5 units of speed when this body is no more than 1 unit below it.
 */
using UnityEngine;

public class KillTheGnat : MonoBehaviour {

void OnCollisionEnter (Collision collision) {
	if (collision.gameObject.GetComponent(typeof(Gnat)))
	if(rigidbody.velocity.magnitude > 5)
	if(transform.position.y > collision.transform.position.y - 1)
	StartCoroutine ((collision.gameObject.GetComponent(typeof(Gnat)) as Gnat).Die());

}
}
