/*
 * Performs a punch as a coroutine. It starts the animation, may strike once on the side the wight
 * already faces, turns toward the action direction, waits timeToAction and strikes with the sphere
 * set. It then waits out the rest of the animation, completes, and chains a hit or miss follow-up
 * action. After every wait it stops if the action is no longer executing, and Cleanup stops the
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OldPunchAction : WightAction
{
    [Helper]
    protected SpatialHelper spatial;
    [Helper]
    protected AnimationHelper animator;
    [Helper]
    protected PickupHelper pickup;
    [Helper]
    protected PunchHelper punch;

    public float baseStrength = 1500;
    public HurtType hurtType = HurtType.Punch;
    public PunchHelper.PunchSphere[] spheres = new PunchHelper.PunchSphere[] {
        new PunchHelper.PunchSphere() { position = new Vector3(0.75f, 0.50f, 0.00f), radius = 0.5f, strength = 1.00f, direction = new Vector3(1.00f, 0.5f, 0) },
        new PunchHelper.PunchSphere() { position = new Vector3(1.00f, 0.00f, 0.00f), radius = 0.5f, strength = 1.00f, direction = new Vector3(1.00f, -0.5f, 0) },
        new PunchHelper.PunchSphere() { position = new Vector3(0.75f, -0.50f, 0.00f), radius = 0.5f, strength = 1.00f, direction = new Vector3(1.00f, -1.0f, 0) },
    };
    public float timeToAction = 0.5f;
    public PickupHelper.PickupSlotNone onlyWith = PickupHelper.PickupSlotNone.None;
    public bool doublePunchTurn = false;
    public bool debugPunchSpheres = true;

    public string hitFollowAction;
    public string missFollowAction;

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

    public OldPunchAction()
    {
        // Sets the default type only when none is set.
        if (type == null) { type = "punch"; };
        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override bool CanExecute(WightActionContext context)
    {
        if (onlyWith != PickupHelper.PickupSlotNone.None)
        {
            if (!pickup.CanUsePickupInSlot(onlyWith))
            {
                return false;
            }
        }
        return base.CanExecute(context);
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);

        StartCoroutine(PunchCoroutine((EmptyTargetWightActionContext)context));
    }

    protected IEnumerator PunchCoroutine(EmptyTargetWightActionContext context)
    {
        float totalTime = 0;
		// Passed to both SpherePunch calls, so the strikes before and after the turn receive the
		// same set.
		HashSet<GameObject> alreadyHit = new HashSet<GameObject>();
        PunchResult punchResult = PunchResult.NoHit;

        var direction = spatial.ActionDirection(context);

        context.animationData = animator.PlayOnce(punchAnimation);
        totalTime = animator.GetLength(context.animationData);

        // When the wight faces away from the action direction, a first strike mirrored on x lands
        // on the side it currently faces, before it turns around.
        if (doublePunchTurn && spatial.CurrentDirection() != spatial.GetHorizontalDirection(direction))
        {
            punchResult |= punch.SpherePunch(baseStrength, new Vector3(-direction.x, 1, 1), hurtType, spheres, alreadyHit, debugPunchSpheres: debugPunchSpheres);
        }

        // Blocks until the turn action finishes, and this time is not subtracted from the later
        // waits.
        yield return StartCoroutine(Core.ExecuteActionAndWait("turn", direction, 1));

		if (!context.IsExecuting) { yield break; }

        if (timeToAction > 0.0f)
        {
            yield return new WaitForSeconds(timeToAction);
			if (!context.IsExecuting) { yield break; }
        }

		punchResult |= punch.SpherePunch(baseStrength, new Vector3(direction.x, 1, 1), hurtType, spheres, alreadyHit, debugPunchSpheres: debugPunchSpheres);

        // Waits out the animation after the hit point: a 1.0 s animation with timeToAction 0.5
        // waits another 0.5 s, on top of the time the turn took.
        yield return new WaitForSeconds(totalTime - timeToAction);
        if (!context.IsExecuting) { yield break; }

        Complete(context);
        // Results from both strikes are ORed together, so a hit by either one selects
        // hitFollowAction, which runs after Complete.
        if (punchResult != PunchResult.NoHit && !string.IsNullOrEmpty(hitFollowAction))
        {
            Core.ExecuteAction(hitFollowAction, this);
        }
        else if (punchResult == PunchResult.NoHit && !string.IsNullOrEmpty(missFollowAction))
        {
            Core.ExecuteAction(missFollowAction, this);
        }
    }

    protected override void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);

        animator.Stop(context.animationData);
    }
}
