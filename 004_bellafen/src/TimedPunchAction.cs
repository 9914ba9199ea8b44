/*
 * Performs a punch whose hit window can span several frames. After issuing a turn and starting the
 * animation, it waits timeToAction, then repeats sphere strikes for punchDuration, recomputing the
 * facing on each pass. It then waits until the animation's length has passed since the start, and
 * chains a hit or miss follow-up chosen by whether anything was hit. onHitAction can instead fire
 * inside the strike loop, and Cleanup stops the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedPunchAction : WightAction
{
    [Helper]
    protected SpatialHelper spatial;
    [Helper]
    protected AnimationHelper animator;
    [Helper]
    protected PunchHelper punch;
    [Helper]
    protected PickupHelper pickup;
    [Helper]
    protected GroundingHelper grounding;

    public float baseStrength;
    public HurtType hurtType = HurtType.Punch;
    public PunchHelper.PunchSphere[] spheres = new PunchHelper.PunchSphere[] {
        new PunchHelper.PunchSphere() { position = new Vector3(0.75f, 0.50f, 0.00f), radius = 0.5f, strength = 1.00f, direction = new Vector3(1.00f, 0.5f, 0) },
        new PunchHelper.PunchSphere() { position = new Vector3(1.00f, 0.00f, 0.00f), radius = 0.5f, strength = 1.00f, direction = new Vector3(1.00f, -0.5f, 0) },
        new PunchHelper.PunchSphere() { position = new Vector3(0.75f, -0.50f, 0.00f), radius = 0.5f, strength = 1.00f, direction = new Vector3(1.00f, -1.0f, 0) },
    };
    public float timeToAction = 0.5f;
    public PickupHelper.PickupSlotNone onlyWith = PickupHelper.PickupSlotNone.None;
    public float punchDuration = 0.0f;
    public bool invertYDirectionWhileFlying = false;
    public bool abortPunchOnHit = false;

    public string hitFollowAction;
    public string missFollowAction;
    public string onHitAction;

    public AnimationDef punchAnimation = new AnimationDef()
    {
        animations = new AnimationClipDef[] {
            new AnimationClipDef() { animation = "punch" },
			new AnimationClipDef() { animation = "snap1" },
			new AnimationClipDef() { animation = "smash" },
			new AnimationClipDef() { animation = "punchReverse1" },
			new AnimationClipDef() { animation = "punchReverse2" },
		},
        setup = AnimationConfig.SetupType.Punch,
    };

    public TimedPunchAction()
    {
        if (type == null) { type = "timedpunch"; };
        contextType = typeof(EmptyTargetWightActionContext);
    }

    /// <summary>
    /// Only the pickup requirement is checked; otherwise this returns true.
    /// </summary>
    public override bool CanExecute(WightActionContext context)
    {
        if (onlyWith != PickupHelper.PickupSlotNone.None)
        {
            if (!pickup.CanUsePickupInSlot(onlyWith))
            {
                return false;
            }
        }
        return true;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);

        StartCoroutine(PunchAnimationCoroutine((EmptyTargetWightActionContext)context));
    }

    protected IEnumerator PunchAnimationCoroutine(EmptyTargetWightActionContext context)
    {
        float totalTime = 0;
        float punchStartTime = Time.time;

        var direction = spatial.ActionDirection(context);
        // The turn is issued without waiting, so the strike timing counts from the start of this
        // action.
        Core.ExecuteAction("turn", direction, 1);
     
        context.animationData = animator.PlayOnce(punchAnimation);
        totalTime = animator.GetLength(context.animationData);

        // Wait for the hit
        if (timeToAction > 0.0f)
        {
            yield return new WaitForSeconds(timeToAction);
			if (!context.IsExecuting){yield break;}
        }

        float punchCollisionStartTime = Time.time;
        HashSet<GameObject> alreadyHit = new HashSet<GameObject>();
        // The loop runs at least once; with punchDuration 0 it strikes once without yielding,
        // because 0 < 0 fails. It ends when the duration has elapsed, when abortPunchOnHit is set
        // and something was hit, or when the action stops executing.
        do
        {
            Vector3 currentDir = Vector3.one;
            // Mirrors the spheres on x to the current facing on each pass, so a turn during the
            // window moves the strikes with it.
            currentDir.x *= SpatialHelper.direction[spatial.CurrentDirection()].x;
            // While airborne with invertYDirectionWhileFlying set, the spheres are flipped
            // vertically.
            currentDir.y *= (invertYDirectionWhileFlying && !grounding.IsGrounded) ? -1 : 1;
			PunchResult punchResult = punch.SpherePunch(baseStrength, currentDir, hurtType, spheres, alreadyHit, true);
			if (punchResult != PunchResult.NoHit && !string.IsNullOrEmpty(onHitAction))
            {
                // When a pass hits something and onHitAction is set, the action completes and
                // onHitAction runs from inside the loop.
                Complete(context);
                Core.ExecuteAction(onHitAction, this);
            }
            if (punchDuration > 0.0f)
            {
                yield return new WaitForEndOfFrame();
            }
        } while (Time.time - punchCollisionStartTime < punchDuration && !(abortPunchOnHit && alreadyHit.Count > 0) && context.IsExecuting);

		if (!context.IsExecuting) { yield break; }

        // Subtracts the time spent since the coroutine started: a 1.2 s animation with 0.7 s
        // elapsed waits 0.5 s more.
        yield return new WaitForSeconds(totalTime - (Time.time-punchStartTime));
		if (!context.IsExecuting) { yield break; }

        Complete(context);
        // Hit or miss is decided by the shared alreadyHit set, not by the PunchResult of any
        // single pass.
        if (alreadyHit.Count == 0 && !string.IsNullOrEmpty(missFollowAction))
        {
            Core.ExecuteAction(missFollowAction, this);
        }
        else if (alreadyHit.Count > 0 && !string.IsNullOrEmpty(hitFollowAction))
        {
            Core.ExecuteAction(hitFollowAction, this);
        }
    }

    protected override void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);

        animator.Stop(context.animationData);
    }
}
