/*
 * Tells every collider staying in this trigger the physics root of this attractor.
 */
using UnityEngine;

public class Attractor : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}

	void OnTriggerStay(Collider c)
	{
		c.SendMessage("OnAttractorEnter", this.collider.PhysicsRoot(), SendMessageOptions.DontRequireReceiver);
	}
}
