/*
 * Event data naming the carried object and its slot; Target exposes that object for
 * ITargetEventArgs.
 */
using UnityEngine;
using System;

public class PickupEventArgs : EventArgs, ITargetEventArgs {
	public PickupEventArgs(GameObject pickup, PickupHelper.PickupSlot slot) {
		this.Pickup = pickup;
		this.Slot = slot;
	}

	public GameObject Pickup { get; protected set; }

	public PickupHelper.PickupSlot Slot { get; protected set; }

	public GameObject Target { get { return Pickup; } }
}
