/*
 * Receives hurt notifications and applies the sender and hurt-type filters. On a match it triggers
 * its effects with the sender as actuator and returns the configured response; a filtered-out hurt
 * returns None.
 */
using UnityEngine;

namespace bellafen.CauseAndEffect {
	/// <summary>
	/// Trigger effects when hurt.
	/// </summary>
	public class HurtCause : Cause, IHurt {
		public HurtType reactOnHurt;
		public HurtType dontReactOnHurt;

		public bool onlyFromPlayer = false;
		public GameObject onlyFrom;

		public HurtResponse response = HurtResponse.None;

		public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
			if (onlyFromPlayer) {
				onlyFrom = Reference.Player;
				if (onlyFrom == null) return HurtResponse.None;
			}
			if (onlyFrom != null && sender.gameObject != onlyFrom) return HurtResponse.None;

			// A filter value that Hurt.IsCategory marks as a category is compared with the
			// category of the incoming type; otherwise the types must match exactly. None turns
			// each filter off.
			if (reactOnHurt != HurtType.None) {
				if (Hurt.IsCategory(reactOnHurt)) {
					if (Hurt.Category(hurtType) != reactOnHurt) return HurtResponse.None;
				}
				else {
					if (hurtType != reactOnHurt) return HurtResponse.None;
				}
			}
			if (dontReactOnHurt != HurtType.None) {
				if (Hurt.IsCategory(dontReactOnHurt)) {
					if (Hurt.Category(hurtType) == dontReactOnHurt) return HurtResponse.None;
				}
				else {
					if (hurtType == dontReactOnHurt) return HurtResponse.None;
				}
			}

			this.Trigger(sender.gameObject);

			return response;
		}

	}

}
