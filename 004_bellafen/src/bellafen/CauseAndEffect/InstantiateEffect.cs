/*
 * Spawns the prefab at the given transform's position and rotation, or at this object's own when
 * none is set; the target is not used.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	public class InstantiateEffect : Effect {

		public GameObject prefab;
		public Transform position;

		public override void Trigger(Effects collection, GameObject target) {
			if (prefab == null) return;

			var source = position != null ? position : transform;

			Instantiate(prefab, source.position, source.rotation);
		}

	}

}
