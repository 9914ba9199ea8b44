/*
 * Listens on the global event bus for the configured event type while enabled, and triggers its
 * effects with the sending object as actuator once the sender filters pass.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	public class EventCause : Cause {

		// Config
		public GlobalEventTypes eventType;

		public bool onlyFromPlayer = false;
		public string onlyFromRelation;
		public GameObject onlyFrom;

		// Activation / Deactivation

		protected void OnEnable() {
			UpdateConsumers(true);
		}
		
		protected void OnDisable() {
			UpdateConsumers(false);
		}

		protected void UpdateConsumers(bool register) {
			// OnEnable registers and OnDisable unregisters, so a disabled cause gets no events.
			GlobalEvents.Bus.Consume(GlobalEvents.typeMapping[eventType], OnEvent, GlobalEvents.argsTypeMapping[eventType], register);
		}

		// Handling
		
		protected void OnEvent(object sender, System.EventArgs args) {
			if (onlyFromPlayer) {
				// The player is looked up again on each event and stored into onlyFrom, so the
				// object filter below applies it; with no player the event is dropped.
				onlyFrom = Reference.Player;
				if (onlyFrom == null) return;
			}

			var script = sender as MonoBehaviour;
			if (script == null) return;
			if (onlyFrom != null && script.gameObject != onlyFrom) return;
			if (!string.IsNullOrEmpty(onlyFromRelation) && !Relations.Is(script.gameObject, onlyFromRelation)) return;

			this.Trigger(script.gameObject);
		}

	}
}
