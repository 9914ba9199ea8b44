using UnityEngine;
using System.Collections;
using Bellafen.Tweener;

/// <summary>
/// Drops a pickup to simulate throwing it.
///
/// The trick here is to move the pickup to a position above the hand
/// and float it there until it's in front of the body to simulate throwing
/// it in front of another.
///
/// The rest is implemented by animation.
/// </summary>
public class DropAction: WightAction {
    

    /// <summary>
    /// Says which slot to drop; DropSlotNone.None means unset, and CanExecute then fills in the
    /// slot from the action.
    /// </summary>
    public class DropWightActionContext : TargetWightActionContext {
        public DropWightActionContext() {
            DropSlotNone = PickupHelper.PickupSlotNone.None;
        }
        public DropWightActionContext(PickupHelper.PickupSlot slot) {
            DropSlot = slot;
        }
        public DropWightActionContext(PickupHelper.PickupSlot slot, bool lose) {
            DropSlot = slot;
            SendLose = lose;
        }
        public DropWightActionContext(PickupHelper.PickupSlotNone slot) {
            DropSlotNone = slot;
        }
        public DropWightActionContext(PickupHelper.PickupSlotNone slot, bool lose) {
            DropSlotNone = slot;
            SendLose = lose;
        }

        public DropWightActionContext(GameObject target) : base(target) {
            DropSlotNone = PickupHelper.PickupSlotNone.None;
        }
        public DropWightActionContext(Vector3 dir) : base(dir) {
            DropSlotNone = PickupHelper.PickupSlotNone.None;
        }

        public PickupHelper.PickupSlotNone DropSlotNone { get; set; }
        public PickupHelper.PickupSlot DropSlot {
            // Both enums share their values, so a slot converts to and from the None-able form by
            // a cast.
            get { return (PickupHelper.PickupSlot)DropSlotNone; }
            set { DropSlotNone = (PickupHelper.PickupSlotNone)value; }
        }
        public bool DropSlotDefined {
            get { return DropSlotNone != PickupHelper.PickupSlotNone.None; }
        }
        public bool SendLose { get; set; }
    }

    /// <summary>
    /// Pickup slot to drop
    /// </summary>
    public PickupHelper.PickupSlot dropSlot = PickupHelper.PickupSlot.Center;

    /// <summary>
    /// Duration from the starting the drop animation to the actual drop
    /// </summary>
    public float timeToAction = 0.1f;
    /// <summary>
    /// Local position the pickup is moved to before it is dropped
    /// </summary>
    public Vector3 dropLocation;
    /// <summary>
    /// Force with which to drop it forward
    /// </summary>
    public float dropStrength = 20f;
    /// <summary>
    /// Direction the player drops the object, where the vector is mirrored based on the actual direction
    /// the player is facing
    /// </summary>
    public Vector3 dropDirection = new Vector3(0.5f, 0);
    /// <summary>
    /// Torque to add when dropping
    /// </summary>
    public float dropTorque = 10f;
    /// <summary>
    /// Distance to the Core to continue ignoring collision with the pickup,
    /// or ignore forever if positive infinity.
    /// </summary>
    public float ignoreCollisionDistance = 2f;
    /// <summary>
    /// Animation to play while dropping
    /// </summary>
    public AnimationDef dropAnimation = new AnimationDef {
        animations = new AnimationClipDef[] {
            new AnimationClipDef { animation = "drop" }
        },
        setup = AnimationConfig.SetupType.Drop
    };
    /// <summary>
    /// Whether to send the lose event even thought the action wasn't triggered
    /// by a behaviour event
    /// </summary>
    public bool sendOnLose = false;

    public float randomDropStrength = 0f;
    public float randomDropTorque = 0f;

    [Helper]
    protected SpatialHelper spatial;
    [Helper]
    protected PickupHelper pickup;
    [Helper]
    protected AnimationHelper animator;
    [Helper]
    protected SoundHelper sounds;

    public DropAction(): base() {
        if(type == null) {
            type = "drop";
        }

        contextType = typeof(DropWightActionContext);
    }

    public override bool CanExecute (WightActionContext context)
    {
        var drop = (DropWightActionContext)context;
        // Writes the action's default slot into the context, so the same slot is used later in
        // Execute.
        if(!drop.DropSlotDefined) {
            drop.DropSlotNone = (PickupHelper.PickupSlotNone)this.dropSlot;
        }
        return drop.DropSlotDefined &&
            pickup.CanUsePickupInSlot(drop.DropSlot);
    }

    public override void Execute(WightActionContext context) {
        base.Execute(context);

        var drop = (DropWightActionContext)context;

        if(CheckPickup(drop)) {
            StartCoroutine(DropCoroutine(drop));
        }
    }

    protected bool CheckPickup(DropWightActionContext context) {
        // A slot that is in use still passes, because the drop itself puts the pickup into use.
        if(!pickup.CanUsePickupInSlot(context.DropSlot) && !pickup.PickupBeingUsed(context.DropSlot)) {
            Abort(context);
            return false;
        }
        return true;
    }

    protected IEnumerator DropCoroutine(DropWightActionContext context) {
        
        PickupHelper.PickupSlot slot = context.DropSlot;

        // Get pickup to drop
        GameObject instance = pickup.PrepareDrop(slot);
        if(instance == null) {
            Complete(context);
            yield break;
        }

        // Do the drop animation
        animator.PlayOnce(dropAnimation);
        sounds.Play(this, "Drop");

        // move drop instance separately from drop animation for more control
        if(timeToAction > 0) {
            // After the tween the context or the pickup may have changed, so it is checked again
            // before detaching.
            yield return Animate.On(instance.transform).Over(timeToAction).To("localPosition", dropLocation).WaitForTweenDuration();
            if(!context.IsExecuting || !CheckPickup(context)) {
                yield break;
            }
        } else {
            instance.transform.localPosition = dropLocation;
        }

        // Get instance from pickup helper
        GameObject pickupObject = pickup.Detach(slot);
        
        // Update position/rotation
        spatial.SetFrozenRotation(pickupObject);
        
        // Send externally initiated drops
        if(sendOnLose || context.SendLose) {
            pickupObject.SendMessage("OnLose", Core.gameObject, SendMessageOptions.DontRequireReceiver);
        }
        
        // Drop the forward a little
        if(pickupObject.rigidbody != null) {
            var direction = spatial.HorizontalDirection(dropDirection).normalized;
            // A zero X is nudged to positive, so the torque sign below is always set.
            if(direction.x == 0) {
                direction.x = 0.0001f;
            }
            pickupObject.rigidbody.AddForce(direction * (dropStrength + randomDropStrength * Random.Range(-1f, 1f)), ForceMode.Impulse);
            // The spin runs against the throw direction on Z: a throw to the right gives a
            // negative spin.
            pickupObject.rigidbody.AddTorque(Vector3.forward * (dropTorque * (direction.x > 0 ? -1 : 1) + randomDropTorque * Random.Range(-1f, 1f)), ForceMode.Impulse);
        }
        
        // Never collide with pickup again
        IgnoreCollision.For(Core.gameObject, pickupObject, Mathf.Infinity);
        
        // Completes before the distance loop, so the action ends while the loop keeps running.
        Complete(context);
        
        // Ignore collision after the fact, after the pickup left
        float sqrDistance = ignoreCollisionDistance * ignoreCollisionDistance;
        float sqrCurrent = 0;
        // Waits each fixed step until the pickup is ignoreCollisionDistance away; at infinity
        // collisions stay off for as long as the pickup stays in the world.
        do {
            yield return new WaitForFixedUpdate();
            if(pickupObject == null) {
                break;
            }
            sqrCurrent = (pickupObject.transform.position - Core.transform.position).sqrMagnitude;
        } while(sqrCurrent < sqrDistance);
        if(pickupObject != null) {
            IgnoreCollision.Nomore(Core.gameObject, pickupObject);
        }

    }
    
    protected override void Cleanup (WightActionContext context, bool successful)
    {
        base.Cleanup (context, successful);

    }
}
