/*
 * Filters physics trigger and collision callbacks into calls of the inherited Trigger. Each Unity
 * callback checks its enter, stay or exit flag, turns the collider or collision into an actuator
 * object and a speed, and passes both to the shared check. That check drops the event unless every
 * configured actuator filter passes. The actuator is the object holding the attached rigidbody
 * when there is one, so a child collider counts as its body.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	/// <summary>
	/// Trigger effects on trigger or collision events.
	/// </summary>
	public class ColliderCause : Cause {

		// Config
		public bool triggerOnEnter;
		public bool triggerOnStay;
		public bool triggerOnExit;

		public bool playerActuator;
		public GameObject specificActuator;
		public string relationActuator;
		public bool rigidbodyActuator;
		public float minImpactSpeed = 0;

		// ------- Processing -------

		protected void Process(GameObject actuator, Vector3 impactVelocity) {
			// Check conditions
			if (playerActuator && !Relations.Is(actuator, "Player"))
				return;
			if (specificActuator != null && actuator != specificActuator)
				return;
			if (!string.IsNullOrEmpty(relationActuator) && !Relations.Is(actuator, relationActuator))
				return;
			if (rigidbodyActuator && actuator.rigidbody == null)
				return;
			if (minImpactSpeed > impactVelocity.magnitude)
				return;
			
			// All conditions met
			Trigger(actuator);
		}

		// Convert triggers to processing
		protected void Process(Collider collider) {
			var actuator = collider.gameObject;
			var velocity = Vector3.zero;
			// Trigger colliders report the rigidbody's velocity, or zero without one, so any
			// positive minimum speed rejects a collider without a rigidbody entering a trigger.
			if (collider.attachedRigidbody != null) {
				actuator = collider.attachedRigidbody.gameObject;
				velocity = collider.attachedRigidbody.velocity;
			}
			Process(actuator, velocity);
		}

		// Convert collisions to processing
		protected void Process(Collision collision) {
			var actuator = collision.collider.gameObject;
			if (collision.rigidbody != null) {
				actuator = collision.rigidbody.gameObject;
			}
			// Collisions use the relative velocity of the two bodies rather than the actuator's
			// own velocity.
			Process(actuator, collision.relativeVelocity);
		}

		// ------- Unity calls -------

		protected void OnTriggerEnter(Collider collider) {
			if (triggerOnEnter)
				Process(collider);
		}

		protected void OnTriggerStay(Collider collider) {
			if (triggerOnStay)
				Process(collider);
		}

		protected void OnTriggerExit(Collider collider) {
			if (triggerOnExit)
				Process(collider);
		}

		protected void OnCollisionEnter(Collision collision) {
			if (triggerOnEnter)
				Process(collision);
		}

		protected void OnCollisionStay(Collision collision) {
			if (triggerOnStay)
				Process(collision);
		}

		protected void OnCollisionExit(Collision collision) {
			if (triggerOnExit)
				Process(collision);
		}

	}

}
