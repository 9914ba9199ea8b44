using UnityEngine;

/// <summary>
/// pickup infinite loot at start in any state
/// </summary>
public class PickupAtStartBehavior : WightBehavior
{
    public GameObject prefab = null; /// Pickup
    public PickupHelper.PickupSlot slot;
    /// <value>Where to pickup at.</value>
    public Vector3 offset;

    [Helper]
    protected PickupHelper pickup = null;

    public override void Initialize()
    {
        base.Initialize();

        if ((prefab == null))
        {
            return;
        }

        // An occupied slot is left as it is; nothing is created.
        if (!pickup.IsSlotFree(slot))
        {
            return;
        }

        GameObject item = Containers.CreateInstance<GameObject>(prefab);
        // The collider from PreparePickup must be handed to Attach with the item.
        GameObject collider = pickup.PreparePickup(slot, item, false);

        pickup.Attach(slot, item, collider, offset);
    }
}
