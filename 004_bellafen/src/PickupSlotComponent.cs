/*
 * Shows this object's children when its pickup slot is occupied, or when the slot is empty if
 * enableWhenEmpty is set. The starting state comes from PickupHelper at Initialize, and later
 * PICKED_UP and DROPPED events for the same slot update it.
 */
using UnityEngine;

public class PickupSlotComponent : WightComponent
{
    public PickupHelper.PickupSlot pickupSlot;
    public bool enableWhenEmpty = false;
    
    [Helper]
    protected PickupHelper pickups;

    public override void Initialize()
    {
        base.Initialize();
        
        gameObject.SetChildrenActive(State(pickups.CanUsePickupInSlot(pickupSlot)));
    }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        // Registration passes register, so these consumers are removed
        // when register is false.
        events.Consume<PickupEventArgs>("PICKED_UP", OnPickup, register);
        events.Consume<PickupEventArgs>("DROPPED", OnDrop, register);
    }

    protected void OnPickup(object sender, PickupEventArgs args)
    {
        if (args.Slot == pickupSlot) {
            gameObject.SetChildrenActive(State(true));
        }
    }

    protected void OnDrop(object sender, PickupEventArgs args)
    {
        if (args.Slot == pickupSlot) {
            gameObject.SetChildrenActive(State(false));
        }
    }

    protected bool State(bool occupied)
    {
		// enableWhenEmpty inverts the result, so an empty slot yields true.
		return enableWhenEmpty ? !occupied : occupied;
	}
}
