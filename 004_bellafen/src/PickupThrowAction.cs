/*
 * Picks up a target and throws it in one timed action. The coroutine fixes a throw direction
 * first: world right or left from the sign of throwDirection.x, or the character's action
 * direction. It can then turn to the target and plays the combined animation and sounds. After
 * timeToPickup it checks range, sends OnPickup and attaches the object to the slot. It holds the
 * object for timeToThrow, pausing both the animation and that timer while the rigidbody is fully
 * frozen, then detaches it and launches it with a velocity of strength over mass plus optional
 * spin. LookAt feature states pushed while the held object is the look-at target are popped after
 * the throw and again in Cleanup, which on failure also unlocks and drops an object still in the
 * slot.
 */
using UnityEngine;
using System.Collections;

public class PickupThrowAction : WightAction
{
	[Helper] protected ProximityHelper proximity;
	[Helper] protected PickupHelper pickup;
	[Helper] protected AnimationHelper animator;
	[Helper] protected SpatialHelper spatial;
	[Helper] protected TargetHelper target;
	[Helper] protected SoundHelper sounds;
	[Helper] protected FeatureHelper features;
	public float pickupRadius = 3f;
	public AnimationDef pickupThrowAnimation;
	public bool turnToTarget = true;
	public bool throwInWorldSpace = false;
	public float timeToPickup = 0.2f;
	public float timeToThrow = 0.2f;
	public Vector3 pickupAttachOffset = new Vector3(-0.7f, 0, 0.7f);
	public PickupHelper.PickupSlot pickupSlot = PickupHelper.PickupSlot.Center;
	public Vector3 throwDirection = new Vector3(1, 0, 0);
	public Vector3 throwPoint;
	public bool aimAtTarget = false;
	public float strength = 85f;
	public float randomStrength = 0f;
	public float angularStrength = 40f;
	public float randomAngularStrength = 0f;
	public float randomAngle = 0;
	/// <summary>
	/// Seconds during which the thrown object and the thrower ignore collisions with each other as
	/// it leaves the hand.
	/// </summary>
	protected float ignoreCollisionTime = 0.5f;
	
	public PickupThrowAction() {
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
	
	protected bool CheckPickup(GameObject target, WightActionContext context = null)
	{
		if (target == null || !target.activeInHierarchy || !pickup.IsSlotFree(pickupSlot)) {
			if (context != null) {
				Abort(context);
			}
			return false;
		}
		float dist = (target.transform.position - Core.transform.position).sqrMagnitude;
		if (dist > pickupRadius * pickupRadius) {
			if (context != null) {
				Abort(context);
			}
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Used once the object is held: range no longer matters, only that the slot still holds this
	/// exact target; otherwise the context is aborted.
	/// </summary>
	protected bool CheckPickupInSlot(GameObject target, WightActionContext context)
	{
		if (pickup.IsSlotFree(pickupSlot)) {
			Abort(context);
			return false;
		}
		if (pickup.GetPickup(pickupSlot) != target) {
			Abort(context);
			return false;
		}
		return true;
	}

	public override void Execute (WightActionContext context)
	{
		base.Execute (context);
		EmptyTargetWightActionContext c = (EmptyTargetWightActionContext)context;
		StartCoroutine(PickupThrowCoroutine(c));
	}
	
	protected IEnumerator PickupThrowCoroutine(EmptyTargetWightActionContext context)
	{
		float totalTime = 0f;
		Vector3 actionDir;
		// In world space only the sign of throwDirection.x counts: x = -0.3 gives Vector3.left.
		if (throwInWorldSpace) {
			actionDir = Vector3.right * Mathf.Sign(throwDirection.x);
		} else {
			actionDir = spatial.ActionDirection(context);
		}
		
		if (turnToTarget) {
			yield return StartCoroutine(Core.ExecuteActionAndWait("turn", context.Target, 1));
			
			if (!context.IsExecuting || !CheckPickup(context.Target, context)) {
				yield break;
			}
		}
		sounds.Play(this, "PickupThrow");
		context.animationData = animator.Play(pickupThrowAnimation, true);
		totalTime = animator.GetLength(context.animationData);
		sounds.PlaySuffixed("Pickup", this, "PickupThrow");
		
		if (timeToPickup > 0) {
			yield return new WaitForSeconds(timeToPickup);

			if (!context.IsExecuting) {
				yield break;
			}
		}
		
		if (!CheckPickup(context.Target, context)) {
			yield break;
		}

		
		context.Target.SendMessage("OnPickup", Core.gameObject, SendMessageOptions.DontRequireReceiver);
		if (!CheckPickup(context.Target, context)) {
			yield break;
		}
		// LookAt is disabled while carrying the object being looked at; if the character faces
		// away from the throw side, LookAtNoTargetForward is also pushed with actionDir.x.
		bool disableLookAt = target.LookAt == context.Target;
		
		if (disableLookAt) {
			features.PushState(type, "LookAt", false);
			if (spatial.CurrentDirection() != spatial.GetHorizontalDirection(actionDir)) {
				features.PushState(type, "LookAtNoTargetForward", false, actionDir.x);
			}
		}
		GameObject tmpGO = pickup.PreparePickup(pickupSlot, context.Target, true);
		yield return new WaitForFixedUpdate();
		if (!CheckPickupInSlot(context.Target, context)) {
			yield break;
		}
		pickup.Attach(pickupSlot, context.Target, tmpGO, pickupAttachOffset);

		// Starts a turn toward the throw side without waiting; throwDirection is scaled by
		// actionDir.x, so a leftward action negates it.
		Core.ExecuteAction("turn", throwDirection * actionDir.x, 1);
		
		if (timeToThrow > 0) {
			// While the rigidbody has FreezeAll constraints, the animation speed is saved and set
			// to zero and startTime is pushed forward by each step's deltaTime, so frozen time is
			// not counted. The saved speed is restored after the freeze, and the loop also keeps
			// running until it ends. With timeToThrow 0.2 and a 0.5 s freeze, the throw comes
			// about 0.7 s after the hold starts.
			float startTime = Time.time;
            float originalSpeed = 0.0f;
            do {
				if (!context.IsExecuting || !CheckPickupInSlot(context.Target, context)) {
					yield break;
				}
				yield return new WaitForFixedUpdate();
				
                if (context.animationData != null && context.animationData.selectedState != null)
                {
                    if (Core.rigidbody.constraints == RigidbodyConstraints.FreezeAll) {
                        if (context.animationData.selectedState.speed != 0.0f) {
                            originalSpeed = context.animationData.selectedState.speed;
                            context.animationData.selectedState.speed = 0.0f;
                        }
                        startTime += Time.deltaTime;
                    } else if (context.animationData.selectedState.speed == 0.0f) {
                        context.animationData.selectedState.speed = originalSpeed;
                    }
                }
            } while (startTime + timeToThrow > Time.time || Core.rigidbody.constraints == RigidbodyConstraints.FreezeAll);
		}

		
		// If the character turned during the hold, the throw follows the direction it now faces
		// instead of the one captured at the start.
		SpatialHelper.Direction lastDirection = spatial.GetHorizontalDirection(actionDir);
		SpatialHelper.Direction currentDirection = spatial.CurrentDirection();
		if (lastDirection != currentDirection) {
			actionDir = SpatialHelper.direction[currentDirection];
		}

		sounds.PlaySuffixed("Throw", this, "PickupThrow");
		GameObject pickupObject = pickup.Detach(pickupSlot);
		if (disableLookAt) {
			features.PopState(type, "LookAt");
			features.PopState(type, "LookAtNoTargetForward");
		}
		IgnoreCollision.For(Core.gameObject, pickupObject, ignoreCollisionTime);
		

		spatial.SetFrozenRotation(pickupObject);
		
		if (throwPoint != Vector3.zero) {
			pickupObject.transform.position = Core.transform.TransformPoint(throwPoint);
		}
		
		Vector3 direction = throwDirection;
		if (!throwInWorldSpace) {
			direction = spatial.HorizontalDirection(direction, actionDir.x);
		}
		
		// Aiming adds the unit vector toward WalkTo to the base direction before normalizing: base
		// (1,0,0) plus a target straight above gives a 45-degree throw.
		if (aimAtTarget && target.WalkTo != null) {
			direction += (target.WalkTo.transform.position - Core.transform.position).normalized;
		}
		
		// The jitter works in 2D polar form, turning by up to randomAngle degrees either way; the
		// cast to Vector2 drops z.
		if (randomAngle > 0) {
			Vector2 polar = ((Vector2)direction).ToPolar();
			polar.y += randomAngle * Mathf.Deg2Rad * Random.Range(-1f, 1f);
			direction = polar.ToCartesian();
		}
		
		float shotStrength = strength + randomStrength * Random.Range(-1f, 1f);
		
		
		Rigidbody prb = pickupObject.rigidbody;
		// Dividing by mass makes strength act like an impulse: strength 85 on a mass-2 object
		// gives a speed of 42.5.
		prb.velocity = direction.normalized * shotStrength / prb.mass;

		if (angularStrength != 0f || randomAngularStrength != 0f) {
			// The spin sign is opposite to the horizontal throw: rightward throws get negative
			// torque around z.
			int angDir = direction.x > 0 ? -1 : 1;
			pickupObject.rigidbody.AddTorque(Vector3.forward * (angularStrength * angDir + randomAngularStrength * Random.Range(-1f, 1f)), ForceMode.Impulse);
		}
		
		// Waits out what is left of the animation after both fixed delays: a 1 s animation with
		// 0.2 and 0.2 leaves 0.6 s.
		float remainingTime = totalTime - timeToPickup - timeToThrow;
		if (remainingTime > 0) {
			yield return new WaitForSeconds(totalTime - timeToPickup - timeToThrow);
		}
		Complete(context);
	}

	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		// Popping here too releases LookAt states when the action is interrupted before the throw.
		features.PopState(type, "LookAt");
		features.PopState(type, "LookAtNoTargetForward");
		animator.Stop(context.animationData);
		if (!successful) {
			TargetWightActionContext tc = context as TargetWightActionContext;
			if (pickup.GetPickup(pickupSlot) == tc.Target) {
				pickup.Unlock(pickupSlot, tc.Target);
				Core.ExecuteAction("drop", context, pickupSlot);
			}
		}
	}
}
