/*
 * Frees Z rotation while the wight is carried and restores the saved constraints and rotation on
 * the first ground contact after it is dropped. Pickup saves the state, drop sets the flag, and
 * ground enter applies and clears it, so the events must come in that order.
 */
using UnityEngine;
using System;

public class StandBehavior : WightBehavior {
	protected bool constrainOnNextGroundEnter;
	protected RigidbodyConstraints constraints;
	protected Vector3 constrainedRotation;
	
	[Helper]
	protected SpatialHelper spatial;
	
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		
		events.Consume<EventArgs>("WIGHT_PICKED_UP", new EventHandler<EventArgs>(OnPickedUp), register);
		events.Consume<EventArgs>("WIGHT_DROPPED", new EventHandler<EventArgs>(OnDropped), register);
		events.Consume<GroundingSensorEventArgs>("GROUNDING_ENTER", new EventHandler<GroundingSensorEventArgs>(OnGroundEnter), register);
	}
	
	protected void OnPickedUp(object sender, EventArgs args) {
		if(!enabled)
			return;
		
		// Picked up again before landing: the state saved at the first pickup is kept instead of
		// the already loosened one.
		if(!constrainOnNextGroundEnter) {
			constrainedRotation = Core.transform.eulerAngles;
			constraints = Core.rigidbody.constraints;
		}
		
		// Clears only the Z rotation freeze bit; other constraint bits stay as they are.
		Core.rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationZ;
	}
	
	protected void OnDropped(object sender, EventArgs args) {
		if(!enabled)
			return;
		constrainOnNextGroundEnter = true;
	}
	
	protected void OnGroundEnter(object sender, GroundingSensorEventArgs args) {
		if(!enabled)
			return;
		
		if(constrainOnNextGroundEnter) {
			Core.rigidbody.constraints = constraints;
			spatial.SetFrozenRotation(Core.gameObject, constrainedRotation);
			constrainOnNextGroundEnter = false;
		}
	}
}
