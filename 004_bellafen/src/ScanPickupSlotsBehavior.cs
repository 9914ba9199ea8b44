/*
 * On load, checks every pickup slot that maps to a bone and is still free. The first active child
 * of that bone that has a StrangeObject is adopted as the slot's pickup. The child keeps its world
 * position and rotation.
 */
using UnityEngine;

public class ScanPickupSlotsBehavior : WightBehavior {
	
	[Helper]
	protected PickupHelper pickup;
	[Helper]
	protected BoneHelper bones;
	
	
	public override void Load() {
		base.Load();
		
		foreach(PickupHelper.PickupSlot ps in SystemExtensions.GetValues<PickupHelper.PickupSlot>(PickupHelper.PickupSlot.Center)) {
			if(!PickupHelper.slotToBone.ContainsKey(ps))
				continue;
			if(!pickup.IsSlotFree(ps))
				continue;
			
			WightBone slotBone = PickupHelper.slotToBone[ps];
			Transform bone = bones.GetBone(slotBone, false);
			if(bone != null) {
				foreach(Transform child in bone) {
					if(!child.gameObject.activeInHierarchy)
						continue;
					StrangeObject so = child.GetComponent<StrangeObject>();
					if(so == null)
						continue;
					
					// The pose is saved because Attach is given a zero offset; writing it back
					// afterwards keeps the object where it already was.
					Vector3 position = child.position;
					Quaternion rotatoin = child.rotation;
					
					GameObject pick = pickup.PreparePickup(ps, child.gameObject, false);
					pickup.Attach(ps, child.gameObject, pick, Vector3.zero);
					pick.transform.position = position;
					pick.transform.rotation = rotatoin;
					// Only one object is adopted per slot.
					break;
				}
			}
		}
	}
}
