/*
 * Applies the configured hurt type to each target, passing along the triggering collection.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	public class HurtEffect : Effect {

		public HurtType hurtType;

		public override void Trigger(Effects collection, GameObject target) {
			Hurt.Apply(collection, target, hurtType);
		}

	}

}
