/*
 * Destroys any object that enters this trigger and passes Is for destroyRelation; an empty
 * relation destroys nothing.
 */
using UnityEngine;

public class DestroyerTrigger : MonoBehaviour {
	public string destroyRelation;

	protected void OnTriggerEnter(Collider other) {
		if (string.IsNullOrEmpty(destroyRelation)) {
			return;
		}

		if (other.gameObject.Is(destroyRelation)) {
			Destroy(other.gameObject);
		}
	}
}
