using UnityEngine;

// This script damages an IHurt thing on collider enter. Useful for bombs, energy balls, and collision traps.
public class HurtOnCollision : MonoBehaviour {
	/// <summary>
	/// Damage applied to whatever this touches, by collision or trigger.
	/// </summary>
	public HurtType hurtType = HurtType.ImpactBlunt;
	
void OnCollisionEnter(Collision collision) {
	// Every contact hurts, with no speed threshold and no repeat guard.
	Hurt.Apply(this, collision.gameObject, hurtType);
}
	void OnTriggerEnter(Collider collision) {
	Hurt.Apply(this, collision.gameObject, hurtType);
}


}
