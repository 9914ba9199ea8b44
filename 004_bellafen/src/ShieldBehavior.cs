/*
 * Blocks incoming hurt while the shield has charges left. The hurt must not be mechanical or
 * radiation, the required pickup must be held, and the source must lie inside the shield angle.
 * Every PICKED_UP event refills the charges to shieldHitpoints, whatever the slot.
 */
using UnityEngine;

public class ShieldBehavior : WightBehavior {
	
	public int shieldHitpoints = 1;
	public PickupHelper.PickupSlotNone pickupSlot;
	public string pickupRelation;
	
	public bool dropShield;
	public Vector3 shieldDirection;
	public float shieldAngleSize;
	
	protected int currentHitpoints;
	
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected PickupHelper pickups;
	[Helper]
	protected HitpointsHelper hitpoints;
	
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);

		events.Consume<HurtBehaviour.HurtArbitrageEventArgs>("HURT_ARBITRAGE", HurtArbitrage, register);
		events.Consume<PickupEventArgs>("PICKED_UP", OnPickedUp, register);
	}
	
	
	protected void OnPickedUp(object sender, PickupEventArgs args) {
		currentHitpoints = shieldHitpoints;
	}
	
	protected void HurtArbitrage(object sender, HurtBehaviour.HurtArbitrageEventArgs args) {
		HurtType type = Hurt.Category(args.HurtEvent.Type);
		// These categories always go through the shield.
		if(type == HurtType.Mechanical || type == HurtType.Radiation)
			return;
		
		if(pickupSlot != PickupHelper.PickupSlotNone.None) {
			GameObject pickup = pickups.GetPickup((PickupHelper.PickupSlot)pickupSlot);
			if(pickup == null || (!string.IsNullOrEmpty(pickupRelation) && !Relations.Is(pickup, pickupRelation)))
				return;
		}
		
		// Values of 180 or more disable the check; Vector3.Angle is a half-angle, so 45 covers 45
		// degrees on either side of shieldDir.
		if(shieldAngleSize < 180f) {
			Vector3 hurtDir = args.HurtEvent.Sender.transform.position - Core.transform.position;
			Vector3 shieldDir = spatial.HorizontalDirection(shieldDirection);
			if(Vector3.Angle(shieldDir, hurtDir) > shieldAngleSize)
				return;
		}
		
		// Example with shieldHitpoints 1: after pickup the first hit goes to 0, is rejected and
		// can drop the shield, and a second hit goes to -1 and passes through. Before any pickup,
		// the count starts at 0, so no hit is blocked.
		currentHitpoints -= 1;
		
		if(currentHitpoints < 0)
			return;
		
		if(dropShield && currentHitpoints == 0 && pickupSlot != PickupHelper.PickupSlotNone.None)
			Core.ExecuteAction("drop", this, pickupSlot, true);
		
		hitpoints.Respond(HurtResponse.Dynamics);
		args.Reject();
	}
}
