/*
 * Lets a character carry objects in bone-mounted slots, each tracked by an entry in the slots
 * dictionary. Pickup runs PreparePickup, which builds the carried instance, hides the original and
 * marks the slot Filling, then Attach, which mounts the instance, marks it Filled unless locked,
 * starts a tracking coroutine and fires PICKED_UP. Dropping runs PrepareDrop, which marks the slot
 * Emptying and moves the objects under the character, then Detach, which removes the entry,
 * restores the original, destroys any separate instance and fires DROPPED.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PickupHelper : WightHelper {
    public enum PickupSlot {
        Center = 1,
        Right,
        Hat,
        Left,
        Back,
        Backpack
    }
    /// <summary>
    /// Mirrors PickupSlot with an extra None (0); ConvertSlot turns None or any other undefined
    /// value into Center.
    /// </summary>
    public enum PickupSlotNone {
        None = 0,
        Center = 1,
        Right,
        Hat,
        Left,
        Back,
        Backpack
    }
    public enum PickupSlotState {
        Empty = 0,
        Filling,
        Filled,
        Emptying
    }

    /// <summary>
    /// Bone each slot mounts on; CheckSlot rejects a slot value with no entry here.
    /// </summary>
    public static Dictionary<PickupSlot, WightBone> slotToBone = new Dictionary<PickupSlot, WightBone> {
        { PickupSlot.Center, WightBone.Center },
        { PickupSlot.Right, WightBone.Right },
        { PickupSlot.Hat, WightBone.Hat },
        { PickupSlot.Left, WightBone.Left },
        { PickupSlot.Back, WightBone.Back },
        { PickupSlot.Backpack, WightBone.Backpack }
    };

    /// <summary>
    /// pickup is the original object and instance is the one actually mounted, which is the
    /// original itself under PickupBehavior.Original. locked stops Attach from marking the slot
    /// Filled until Unlock.
    /// </summary>
    protected class Slot {
        public GameObject pickup;
        public GameObject instance;
        public PickupSlotState state;
        public bool locked;
    }
    protected Dictionary<PickupSlot, Slot> slots = new Dictionary<PickupSlot, Slot>();

    protected EventPublication<PickupEventArgs> PickedUp;
    protected EventPublication<PickupEventArgs> Dropped;

    /// <summary>
    /// Container that hidden originals sit under while a separate instance is carried.
    /// </summary>
    protected Transform originals;

    [Helper]
    protected BoneHelper bones;
    [Helper]
    protected TargetHelper target;

    /// <summary>
    /// Component types kept on a cloned instance, subclasses included. Anything unmatched is
    /// destroyed, and a blacklist match overrides a whitelist match.
    /// </summary>
    protected Type[] whitelist = new Type[] {
            typeof(Transform),
            typeof(Renderer),
            typeof(MeshFilter),
            typeof(Behaviour),
            typeof(AudioSource),
            typeof(ParticleAnimator),
            typeof(ParticleSystem),
            typeof(ParticleEmitter)
        };

    protected Type[] blacklist = new Type[] {
            typeof(StrangeObject),
            typeof(WightCore),
            typeof(WightComponent)
        };

    public override void Initialize() {
        base.Initialize();

        // Reuses an existing container under the instantiated-objects root and creates one only
        // when it is absent.
        originals = Containers.Instantiated.transform.Find("Picked Up Objects");
        if (originals == null) {
            originals = new GameObject("Picked Up Objects").transform;
            originals.parent = Containers.Instantiated.transform;
        }

        PickedUp = events.Publish<PickupEventArgs>("PICKED_UP", PickedUp);
        Dropped = events.Publish<PickupEventArgs>("DROPPED", Dropped);
    }

    protected void OnDestroy() {
        // Destroys the originals, including ones still hidden while their instance is carried.
        foreach (Slot slot in slots.Values) {
            UnityEngine.Object.Destroy(slot.pickup);
        }
    }

    /// <summary>
    /// Counts entries not being emptied, Filling ones included.
    /// </summary>
    public int PickupCount {
        get {
            return (from slot in slots.Values where slot.state != PickupSlotState.Emptying select slot).Count();
        }
    }

    /// <summary>
    /// Only checks for an entry, so a Filling or Emptying slot still counts as taken.
    /// </summary>
    public bool IsSlotFree(PickupSlot slot) {
        return !slots.ContainsKey(slot);
    }

    public bool IsSlotFree(PickupSlotNone noneSlot) {
        PickupSlot slot = ConvertSlot(noneSlot);
        return IsSlotFree(slot);
    }

    public bool CanUsePickupInSlot(PickupSlot slot) {
        return slots.ContainsKey(slot) && slots[slot].state == PickupSlotState.Filled;
    }

    public bool CanUsePickupInSlot(PickupSlotNone noneSlot) {
        PickupSlot slot = ConvertSlot(noneSlot);
        return CanUsePickupInSlot(slot);
    }

    public bool PickupBeingUsed(PickupSlot slot) {
        return slots.ContainsKey(slot) && slots[slot].state == PickupSlotState.Emptying;
    }

    public bool PickupBeingUsed(PickupSlotNone noneSlot) {
        PickupSlot slot = ConvertSlot(noneSlot);
        return PickupBeingUsed(slot);
    }

    /// <summary>
    /// Example: None (0) casts to PickupSlot 0, which is undefined, so Center is returned; Right
    /// (2) maps straight to Right.
    /// </summary>
    protected PickupSlot ConvertSlot(PickupSlotNone slot) {
        var convertedSlot = (PickupSlot) slot;
        if (!Enum.IsDefined(typeof(PickupSlot), convertedSlot))
            convertedSlot = PickupSlot.Center;
        return convertedSlot;
    }

    public GameObject GetPickup(PickupSlot slot) {
        if (slots.ContainsKey(slot) && slots[slot].state != PickupSlotState.Emptying) {
            return slots[slot].pickup;
        }
        return null;
    }

    public GameObject GetInstance(PickupSlot slot) {
        if (slots.ContainsKey(slot) && slots[slot].state != PickupSlotState.Emptying) {
            return slots[slot].instance;
        }
        return null;
    }

    public bool IsCarried(GameObject obj) {
        foreach (KeyValuePair<PickupSlot, Slot> pickupslot in slots) {
            if (obj == pickupslot.Value.pickup || obj == pickupslot.Value.instance) {
                if (pickupslot.Value.state != PickupSlotState.Emptying) {
                    return true;
                }
            }
        }

        return false;
    }

    protected bool CheckSlot(PickupSlot slot, GameObject original = null) {
        // Fails when the slot holds a different pickup. PreparePickup passes null, so any existing
        // entry blocks it: one with a live pickup here, one with a destroyed pickup at the
        // validity check below. Attach and Unlock pass the original, so the same pickup gets
        // through.
        if (slots.ContainsKey(slot) && slots[slot].pickup != original) {
            return false;
        }

        if (!slotToBone.ContainsKey(slot)) {
            return false;
        }

        if (slots.ContainsKey(slot) && !SlotIsValid(slots[slot], null)) {
            return false;
        }

        return true;
    }

    protected bool SlotIsValid(Slot pickupSlot, Transform slotParent = null) {
        if (pickupSlot == null) {
            return false;
        }

        bool valid = pickupSlot.pickup != null;
        valid &= pickupSlot.instance != null;
        // With a parent given, the instance must be that transform's direct child. Unity's
        // overloaded null check treats destroyed objects as null.
        valid = valid && (slotParent == null || pickupSlot.instance.transform.parent == slotParent);

        return valid;
    }

    public GameObject PreparePickup(PickupSlot slot, GameObject original, bool lockPickup = false) {
        if (!CheckSlot(slot)) {
            return null;
        }

        GameObject instance;
        StrangeObject strange = original.GetComponent<StrangeObject>();

        // Chooses the mounted object: the original itself, a copy of its dummy prefab, or a
        // stripped clone. A Dummy setting without a dummy prefab falls through to the clone.
        if (strange.pickup == PickupBehavior.Original) {
            instance = original;
        } else if (strange.pickup == PickupBehavior.Dummy && strange.pickupDummy != null) {
            instance = Containers.CreateInstance<GameObject>(strange.pickupDummy);
        } else {
            instance = Containers.CreateInstance<GameObject>(original);

            // Joints require a Rigidbody, so they are removed first to let the non-whitelisted
            // Rigidbody be destroyed below.
            Joint[] joints = instance.GetComponentsInChildren<Joint>();
            foreach (Joint joint in joints) {
                UnityEngine.Object.DestroyImmediate(joint);
            }

            Component[] components = instance.GetComponentsInChildren<Component>();
            foreach (Component component in components) {
                Type type = component.GetType();
                bool destroy = true;
                bool banned = false;

                // Example: a Light is a Behaviour and is kept, and a Collider or Rigidbody matches
                // nothing and is destroyed. A StrangeObject subclass is destroyed even if it is
                // also a Behaviour.
                foreach (Type blacklistType in blacklist) {
                    if (type.Equals(blacklistType) || type.IsSubclassOf(blacklistType)) {
                        banned = true;
                    }
                }

                if (!banned) {
                    foreach (Type whitelistType in whitelist) {
                        if (type.Equals(whitelistType) || type.IsSubclassOf(whitelistType)) {
                            destroy = false;
                        }
                    }
                }

                if (destroy) {
                    UnityEngine.Object.DestroyImmediate(component);
                }
            }

            // Gives the clone the original's world-space scale as its local scale.
            instance.transform.localScale = original.transform.lossyScale;
        }

        // A separate instance takes over the original's position, particles and camera focus. The
        // original has its velocity zeroed if it is non-kinematic, and is then deactivated.
        if (instance != original) {
            instance.transform.position = original.transform.position;
            Particles.Move(original, instance);

            if (original.rigidbody != null && !original.rigidbody.isKinematic) {
                original.rigidbody.velocity = Vector3.zero;
            }
            original.SetActive(false);

            if (Reference.CameraTarget == original) {
                Reference.CameraTarget = instance;
            }
        }

        if (target.WalkTo == original) {
            target.WalkTo = null;
        }

        // Replaces any stale entry. The slot stays Filling until Attach or Unlock, and the
        // returned instance is what the caller passes to Attach.
        slots[slot] = new Slot {
            pickup = original,
            instance = instance,
            state = PickupSlotState.Filling,
            locked = lockPickup
        };

        return instance;
    }

    public void Attach(PickupSlot slot, GameObject original, GameObject instance, Vector3 offset) {
        if (!CheckSlot(slot, original)) {
            return;
        }

        // When Attach runs without PreparePickup, the new entry starts Empty and unlocked, so it
        // becomes Filled below.
        if (!slots.ContainsKey(slot)) {
            slots[slot] = new Slot();
        }

        slots[slot].pickup = original;
        slots[slot].instance = instance;
        // A locked slot keeps its current state, normally Filling, until Unlock promotes it.
        if (!slots[slot].locked) {
            slots[slot].state = PickupSlotState.Filled;
        }

        // Zeroing localPosition after reparenting makes the handle maths below start from the bone
        // origin.
        instance.transform.parent = bones.GetBone(slotToBone[slot]);
        instance.transform.localPosition = Vector3.zero;

        Transform handle = instance.transform.FindInChildren("PickupHandle");
        if (handle != null) {
            bool matchRotation = true;
            var randomIncrements = Vector3.zero;
            var randomRotation = Vector3.zero;

            var handleComponent = handle.GetComponent<PickupHandle>();
            if (handleComponent != null) {
                matchRotation = handleComponent.matchRotation;
                randomIncrements = handleComponent.randomIncrements;
                randomRotation = handleComponent.randomRotation;
            }

            if (matchRotation) {
                Quaternion rotation = Quaternion.identity;
                // Accumulates the inverse local rotations from the handle up to the instance root,
                // so the handle ends up aligned with the bone's axes.
                for (var r = handle; r != instance.transform; r = r.parent) {
                    rotation = rotation * Quaternion.Inverse(r.localRotation);
                }
                instance.transform.localRotation = rotation;
            }

            // Each non-zero axis adds a random whole multiple of its step. For x = 90, 360 / 90
            // gives 4 choices, Random.Range(0, 4) picks 0 to 3, so 0, 90, 180 or 270 degrees.
            if (randomIncrements != Vector3.zero) {
                if (randomIncrements.x != 0) {
                    var times = Mathf.FloorToInt(360 / randomIncrements.x);
                    var increment = Quaternion.Euler(Vector3.right * randomIncrements.x * UnityEngine.Random.Range(0, times));
                    instance.transform.localRotation *= increment;
                }
                if (randomIncrements.y != 0) {
                    var times = Mathf.FloorToInt(360 / randomIncrements.y);
                    var increment = Quaternion.Euler(Vector3.up * randomIncrements.y * UnityEngine.Random.Range(0, times));
                    instance.transform.localRotation *= increment;
                }
                if (randomIncrements.z != 0) {
                    var times = Mathf.FloorToInt(360 / randomIncrements.z);
                    var increment = Quaternion.Euler(Vector3.forward * randomIncrements.z * UnityEngine.Random.Range(0, times));
                    instance.transform.localRotation *= increment;
                }
            }
            if (randomRotation != Vector3.zero) {
                randomRotation = randomRotation.Randomize();
                instance.transform.localRotation *= Quaternion.Euler(randomRotation);
            }

            // Subtracts the handle's bone-space position so the handle, not the pivot, lands on
            // offset. For example, a handle at (0, 0.2, 0) with a zero offset puts the instance at
            // (0, -0.2, 0).
            offset = offset - instance.transform.parent.InverseTransformPoint(handle.position);
        }

        instance.transform.localPosition = offset;

        if (instance != original) {
            original.transform.parent = originals;
        }

        Core.StartCoroutine(PickupUpdateCoroutine(slot, slots[slot]));

        // Fired with the original, not the mounted instance.
        PickedUp.Fire(this, new PickupEventArgs(original, slot));
    }

    public void Unlock(PickupSlot slot, GameObject original) {
        // Only the pickup recorded in the slot can unlock it, and only a Filling slot changes
        // state.
        if (!CheckSlot(slot, original)) {
            return;
        } else if (!slots.ContainsKey(slot)) {
            return;
        }

        slots[slot].locked = false;

        if (slots[slot].state == PickupSlotState.Filling) {
            slots[slot].state = PickupSlotState.Filled;
        }
    }

    /// <summary>
    /// Runs while this exact Slot object is stored under the key; a later refill replaces it and
    /// ends the old coroutine. It keeps a hidden original at its instance's position each frame,
    /// and detaches the slot once either object is gone or the instance is reparented away from the
    /// bone (except while it is being dropped).
    /// </summary>
    protected IEnumerator PickupUpdateCoroutine(PickupSlot slotType, Slot pickupSlot) {
        Transform slotParent = bones.GetBone(slotToBone[slotType]);

        while (slots.ContainsKey(slotType) && slots[slotType] == pickupSlot) {
            // A slot being emptied has been reparented to the character by PrepareDrop.
            if (SlotIsValid(pickupSlot, pickupSlot.state == PickupSlotState.Emptying ? null : slotParent)) {
                if (pickupSlot.pickup != pickupSlot.instance) {
                    pickupSlot.pickup.transform.position = pickupSlot.instance.transform.position;
                }
            } else {
                // Detach removes the entry, so the loop ends at its next check.
                Detach(slotType);
            }

            yield return null;
        }

        yield break;
    }

    public GameObject PrepareDrop(PickupSlot slot) {
        // Only Filled slots can be dropped; Filling or locked ones return null.
        if (!slots.ContainsKey(slot) || slots[slot].state != PickupSlotState.Filled) {
            return null;
        }

        slots[slot].state = PickupSlotState.Emptying;
        Slot pickupSlot = slots[slot];

        if (pickupSlot.instance == null) {
            return null;
        }

        // Both objects leave the bone for the character. The coroutine tolerates this because
        // Emptying entries skip the parent check.
        pickupSlot.pickup.transform.parent = Core.transform;
        if (pickupSlot.instance != pickupSlot.pickup) {
            pickupSlot.instance.transform.parent = Core.transform;
        }

        return pickupSlot.instance;
    }

    public void DetachAll() {
        // Keys are copied first because Detach removes entries, and that would break enumeration
        // of the live dictionary.
        foreach (PickupSlot slot in slots.Keys.ToArray()) {
            Detach(slot);
        }
    }

    public GameObject Detach(PickupSlot slot) {
        if (!slots.ContainsKey(slot)) {
            return null;
        }

        Slot pickupSlot = slots[slot];
        // Removing the entry first also ends this slot's tracking coroutine.
        slots.Remove(slot);

        // The original takes the carried instance's world pose, so it reappears where it was
        // carried.
        if (pickupSlot.instance != null && pickupSlot.pickup != null && pickupSlot.instance != pickupSlot.pickup) {
            pickupSlot.pickup.transform.position = pickupSlot.instance.transform.position;
            pickupSlot.pickup.transform.rotation = pickupSlot.instance.transform.rotation;
        }

        // Restores the original as an active, unparented object. Any rigidbody becomes
        // non-kinematic, root joints are removed and StrangeObject is re-enabled.
        if (pickupSlot.pickup != null) {
            pickupSlot.pickup.SetActive(true);
            pickupSlot.pickup.transform.parent = null;

            if (pickupSlot.pickup.rigidbody != null) {
                pickupSlot.pickup.rigidbody.isKinematic = false;
            }

            Joint[] joints = pickupSlot.pickup.GetComponents<Joint>();
            if (joints.Length > 0) {
                foreach (Joint joint in joints) {
                    UnityEngine.Object.DestroyImmediate(joint);
                }
            }

            var strange = pickupSlot.pickup.GetComponent<StrangeObject>();
            if (strange != null && !strange.enabled) {
                strange.enabled = true;
            }
        }

        // A separate instance hands its particles and camera focus back to the original and is
        // then destroyed. When the original itself was carried, nothing is destroyed.
        if (pickupSlot.instance != null && pickupSlot.instance != pickupSlot.pickup) {
            if (pickupSlot.pickup != null) {
                Particles.Move(pickupSlot.instance, pickupSlot.pickup);
            }

            if (Reference.CameraTarget == pickupSlot.instance) {
                Reference.CameraTarget = pickupSlot.pickup;
            }
            pickupSlot.instance.transform.parent = null;
            UnityEngine.Object.Destroy(pickupSlot.instance);
        }

        if (pickupSlot.pickup != null) {
            // Tells the dropped object, passing the character's game object; no receiver is not an
            // error.
            pickupSlot.pickup.SendMessage("OnDrop", Core.gameObject, SendMessageOptions.DontRequireReceiver);
        }

        Dropped.Fire(this, new PickupEventArgs(pickupSlot.pickup, slot));

        // Returns the original, which is null if it has been destroyed.
        return pickupSlot.pickup;
    }
}
