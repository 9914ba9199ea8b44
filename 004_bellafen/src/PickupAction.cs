/*
 * Runs a timed pickup for a character. CanExecute and CheckPickup accept a target only when it is
 * active, lies within pickupRadius, and the chosen slot is free; Execute then starts
 * PickupCoroutine. The coroutine can first turn toward the target, then plays the pickup animation
 * and sound and applies any pickup speed penalty. After timeToAction it sends OnPickup to the
 * target and attaches it to the slot through PickupHelper, rechecking CheckPickup after each wait
 * and after the message. Once the rest of the animation has run, the slot is unlocked and Complete
 * may hand over to a follow-up action; an interrupted pickup or a follow-up that does not complete
 * drops the item through a "drop" action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PickupAction : WightAction
{
	[Helper] protected ProximityHelper proximity;
	[Helper] protected PickupHelper pickup;
	[Helper] protected AnimationHelper animator;
	[Helper] protected SpatialHelper spatial;
	[Helper] protected SoundHelper sounds;
    [Helper] protected SpeedHelper speed;
	/// <summary>
	/// Compared as a squared distance in CheckPickup, so 3 accepts targets up to 3 units away
	/// (squared 9).
	/// </summary>
	public float pickupRadius = 3f;
	public AnimationDef pickupAnimation = new AnimationDef {
		animations = new AnimationClipDef[] { new AnimationClipDef { animation = "take", speed = 1.4f } },
		setup = AnimationConfig.SetupType.Pickup,
	};
	/// <summary>
	/// Seconds from animation start to the grab; the coroutine later waits totalTime minus this
	/// value, so the two waits together span the animation length.
	/// </summary>
	public float timeToAction = 0.2f;
	public Vector3 pickupAttachOffset = new Vector3(-0.7f, 0, 0.7f);
	public PickupHelper.PickupSlot pickupSlot = PickupHelper.PickupSlot.Center;
	public bool rotateToTarget = true;
	public bool updateActionDirection = false;
	
	public PickupAction() {
		if (type == null) {
			type = "pickup";
		}
		contextType = typeof(EmptyTargetWightActionContext);
		
	}
	
	
	public override bool CanExecute(WightActionContext context)
	{
		EmptyTargetWightActionContext c = (EmptyTargetWightActionContext)context;
		return c.Target != null && CheckPickup(c.Target);
	}
	
	/// <summary>
	/// With a context, a failing check also aborts it, which is how the coroutine stops the action;
	/// CanExecute passes none, so there a failure only returns false.
	/// </summary>
	protected bool CheckPickup(GameObject target, WightActionContext context = null)
	{
		if (target == null || !target.activeInHierarchy || !pickup.IsSlotFree(pickupSlot)) {
			if (context != null) {
				Abort(context);
			}
			return false;
		}
		// Squared distances avoid a square root: a target 2.5 units away gives 6.25, below 9, so
		// it passes.
		float dist = (target.transform.position - Core.transform.position).sqrMagnitude;
		if (dist > pickupRadius * pickupRadius) {
			if (context != null) {
				Abort(context);
			}
			return false;
		}
		return true;
	}
	
	public override void Execute (WightActionContext context)
	{
		base.Execute (context);
		EmptyTargetWightActionContext c = (EmptyTargetWightActionContext)context;
		StartCoroutine(PickupCoroutine(c));
	}
	
	protected IEnumerator PickupCoroutine(EmptyTargetWightActionContext context) 
	{
		float totalTime = 0f;
		
		if (rotateToTarget) {
			yield return StartCoroutine(Core.ExecuteActionAndWait("turn", context.Target, 1));
			
			// The turn runs as a separate action and takes time, so the target may have moved or
			// vanished in between.
			if (!context.IsExecuting || !CheckPickup(context.Target, context)) {
				yield break;
			}
		}
		
		if (updateActionDirection) {
			spatial.UpdateActionDirection(context.GetDirection(Core));
		}
		context.animationData = animator.PlayOnce(pickupAnimation);
		sounds.Play(this, "Pickup");
		
		totalTime = animator.GetLength(context.animationData);
        // When a penalty matches this target it is activated and the vertical velocity is scaled
        // by its jumpPenalty factor; Cleanup deactivates it only on failure.
        SpeedHelper.GroundJumpPenalty penalty = speed.FindPickupPelaty(context.Target);
        
        if (penalty != null) {
            speed.ActivatePenalty(penalty);
            Vector3 velocity = Core.rigidbody.velocity;
            velocity.y *= penalty.jumpPenalty;
            Core.rigidbody.velocity = velocity;
        }
        
		if (timeToAction > 0) {
			yield return new WaitForSeconds(timeToAction);

			if (!context.IsExecuting) {
				yield break;
			}
		}
		if (!CheckPickup(context.Target, context)) {
			yield break;
		}
		
		context.Target.SendMessage("OnPickup", Core.gameObject, SendMessageOptions.DontRequireReceiver);
		// Receivers of OnPickup may change the target, so it is checked again before attaching.
		if (!CheckPickup(context.Target, context)) {
			yield break;
		}
		GameObject tmpGO = pickup.PreparePickup(pickupSlot, context.Target, true);
		// PreparePickup's result is handed to Attach one physics step later.
		yield return new WaitForFixedUpdate();
		pickup.Attach(pickupSlot, context.Target, tmpGO, pickupAttachOffset);
		
		
		
		
		yield return new WaitForSeconds(totalTime - timeToAction);
		pickup.Unlock(pickupSlot, context.Target);
		
		// If the action stopped during the wait, the item already attached is dropped rather than
		// kept.
		if (!context.IsExecuting) {
			if (pickup.CanUsePickupInSlot(pickupSlot)) {
				Core.ExecuteAction("drop", context, pickupSlot);
			}
			yield break;
		}
		
		// Complete may return a follow-up context; it is polled each frame until finished, and any
		// end state other than Completed drops the held item.
		WightActionContext followContext = Complete(context);
		if (followContext != null) {
			while (followContext != null && !followContext.HasFinished) {
				yield return null;
			}
			if (followContext == null || followContext.State != WightActionState.Completed) {
				Core.ExecuteAction("drop", context, pickupSlot);
			}
		}
	}
	
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		animator.Stop(context.animationData);
		// On failure an item still usable in the slot is dropped and the speed penalty started in
		// the coroutine is released.
		if (!successful) {
			EmptyTargetWightActionContext c = (EmptyTargetWightActionContext)context;
				
			if (pickup.CanUsePickupInSlot(pickupSlot)) {
				Core.ExecuteAction("drop", context, pickupSlot);
			}
            SpeedHelper.GroundJumpPenalty penalty = speed.FindPickupPelaty(c.Target);
            
            if (penalty != null) {
                speed.DeactivatePenalty(penalty);
            }
        }
    }
}
