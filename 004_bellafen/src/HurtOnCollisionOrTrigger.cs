/*
 * Applies Hurt of the chosen hurtType to objects that enter this trigger or collide with this
 * object. An empty hurtRelation hurts every such object; otherwise only objects that pass Is for
 * that relation are hurt.
 */
using UnityEngine;

public class HurtOnCollisionOrTrigger : MonoBehaviour {
	public string hurtRelation;
	public HurtType hurtType;

	protected void OnTriggerEnter(Collider other) {
		if (string.IsNullOrEmpty(hurtRelation) || other.gameObject.Is(hurtRelation)) {
			Hurt.Apply(this, other.gameObject, hurtType);
		}
	}

	protected void OnCollisionEnter(Collision collision) {
		if (string.IsNullOrEmpty(hurtRelation) || collision.gameObject.Is(hurtRelation)) {
			Hurt.Apply(this, collision.gameObject, hurtType);
		}
	}
}
