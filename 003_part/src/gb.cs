/*
 * Destroys this object when the object named Player enters its trigger.
 */
using UnityEngine;

public class gb : MonoBehaviour {
    public GameObject player;

void Start () {
	player = GameObject.Find ("Player");
}
		
void Update () {
}

void OnTriggerEnter(Collider other) {
    if (other.gameObject == player) {
		Destroy(gameObject);
}
}
}
