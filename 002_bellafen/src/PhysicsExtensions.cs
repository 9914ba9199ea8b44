using System.Linq;
using UnityEngine;

public static class PhysicsExtensions {
	/// <summary>The object that moves the collider: its rigidbody's object, else its own.</summary>
	public static GameObject PhysicsRoot(this Collider collider) {
		return collider.attachedRigidbody != null ? collider.attachedRigidbody.gameObject : collider.gameObject;
	}

	/// <summary>The colliders in the body's hierarchy that move with the body.</summary>
	public static Collider[] AttachedColliders(this Rigidbody body) {
		return body.GetComponentsInChildren<Collider>(true).Where(c => c.attachedRigidbody == body).ToArray();
	}

	public static Vector3 AverageNormal(this Collision collision) {
		Vector3 sum = Vector3.zero;
		foreach (var contact in collision.contacts)
			sum += contact.normal;
		return sum.normalized;
	}

	public static Vector3 AverageContactPoint(this Collision collision) {
		Vector3 sum = Vector3.zero;
		foreach (var contact in collision.contacts)
			sum += contact.point;
		return collision.contacts.Length > 0 ? sum / collision.contacts.Length : sum;
	}
}
