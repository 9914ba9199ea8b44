/*
 * Enables, disables or toggles a target object or one named component on it. State turns the
 * configured action and the current flag into the new flag, and each component kind maps that flag
 * onto its own switch.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	public class EnableEffect : Effect {

		public enum Action {
			Enable,
			Disable,
			Toggle,
		}

		public Action action;
		
		[StringPopup("AudioSource,Collider,GameObject,Joint,ParticleEmitter,ParticleSystem,Renderer,Rigidbody")]
		public string enableType = "GameObject";

		public override void Trigger(Effects collection, GameObject target) {

			if (enableType == "GameObject") {
				target.SetActive(State(target.activeSelf));
			}
			else {
				var component = target.GetComponent(enableType);
				if (component != null) {
					// Behaviour is tested first, so any component deriving from it uses its
					// enabled property; an unlisted or missing type only logs an error.
					if (component is Behaviour) {
						var behaviour = component as Behaviour;
						behaviour.enabled = State(behaviour.enabled);
					}
					else if (component is Collider) {
						var col = component as Collider;
						col.enabled = State(col.enabled);
					}
					else if (component is Renderer) {
						var rend = component as Renderer;
						rend.enabled = State(rend.enabled);
					}
					else if (component is ParticleEmitter) {
						var emit = component as ParticleEmitter;
						emit.emit = State(emit.emit);
					}
					else if (component is ParticleSystem) {
						var emit = component as ParticleSystem;
						emit.enableEmission = State(emit.enableEmission);
					}
					else if (component is Rigidbody) {
						var rb = component as Rigidbody;
						// A rigidbody counts as enabled when it is not kinematic, so the flag is
						// inverted going in and coming out; toggling a kinematic body gives
						// State(false) = true and sets isKinematic to false.
						rb.isKinematic = !State(!rb.isKinematic);
					}
					else {
						Debug.LogError("EnableEffect: Cannot enable/disable type: " + enableType);
					}
				}
				else {
					Debug.LogError("EnableEffect: Type " + enableType + " not found on target " + target + ".");
				}
			}
		}

		protected bool State(bool oldState) {
			if (action == Action.Enable) return true;
			if (action == Action.Disable) return false;
			return !oldState;
		}

	}

}
