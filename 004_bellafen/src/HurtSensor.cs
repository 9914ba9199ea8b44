/*
 * Answers a hurt request by firing HITPOINTS_RECEIVED and comparing hitpoints before and after to
 * build a HurtResponse flag set. Listeners that change hitpoints do so during that fire. A
 * HITPOINTS_CRITICAL event raised in the same window adds the Critical flag, and any flags in
 * HitpointsHelper.Response are merged in last.
 */
using UnityEngine;
using System;

public class HurtEventArgs : EventArgs {
	public HurtEventArgs(MonoBehaviour sender, HurtType type) {
		Sender = sender;
		Type = type;
	}

	public MonoBehaviour Sender {
		get;
		protected set;
	}
	public HurtType Type {
		get;
		protected set;
	}
}

public class HurtSensor : WightSensor, IHurt {

	// Event names
	protected EventPublication<HurtEventArgs> ReceivedHurt;

	// Helpers
	[Helper]
	protected HitpointsHelper hitpoints;

	// State
	protected bool wasCritical;

	public override void Initialize() {
		base.Initialize();
		ReceivedHurt = events.Publish<HurtEventArgs>("HITPOINTS_RECEIVED", ReceivedHurt);
	}

	protected override void UpdateConsumers(bool register) {
		events.Consume<HitpointsEventArgs>("HITPOINTS_CRITICAL", OnHitpointsCritical, register);
	}

	// Callbacks
	protected void OnHitpointsCritical(object sender, EventArgs args) {
		// We were critical'd
		wasCritical = true;
	}

	// General interfaces
	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {

		hitpoints.HandlingOnHurt = true;

		var startHp = hitpoints.Hitpoints;

		// Reset before firing, so only a critical raised during this hurt counts.
		wasCritical = false;
		ReceivedHurt.Fire(this, new HurtEventArgs(sender, type));

		// Determine response
		HurtResponse response = 0;
		// Example: start 10, end 7 gives Hurt; end 0 also adds Dead; a rise to 12 gives OverHurt
		// instead. Dead needs startHp above zero, so hurting a target already at zero does not
		// report Dead again.
		if (hitpoints.Hitpoints < startHp) {
			response |= HurtResponse.Hurt;
		} else if (hitpoints.Hitpoints > startHp) {
			response |= HurtResponse.OverHurt;
		}
		if (hitpoints.Hitpoints <= 0 && startHp > 0) {
			response |= HurtResponse.Dead;
		}
		if (wasCritical) {
			response |= HurtResponse.Critical;
		}

		// Apply whatever the script may have recommended
		response |= hitpoints.Response;

		hitpoints.HandlingOnHurt = false;

		return response;
	}
}
