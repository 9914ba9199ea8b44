using UnityEngine;

namespace bellafen.CauseAndEffect {
	public class DestroyEffect : Effect {

		/// <summary>
		/// Names other than GameObject go to GetComponent(string).
		/// </summary>
		[StringPopup("AudioSource,Collider,GameObject,Joint,ParticleEmitter,ParticleSystem,Renderer,Rigidbody")]
		public string destroyType = "GameObject";

		public override void Trigger(Effects collection, GameObject target) {

			// Check if target is GameObject
			if (destroyType == "GameObject") {
				target.DestroyNicely();
			}
			else {

				// If not, check for component on target
				var component = target.GetComponent(destroyType);
				if (component != null) {
					Destroy(component);
				}
			}
		}

	}

}
