/*
 * Makes the creature eat a nearby target. CanExecute turns the action down when hitpoints are
 * already full, or when the target is missing, inactive or outside eatRadius. Execute plays the
 * eat animation and starts a coroutine. After timeToAction the coroutine checks the target again,
 * then plays the sound, sends OnEat to the target and completes the action.
 */
using IEnumerator = System.Collections.IEnumerator;
using UnityEngine;

public class EatAction : WightAction
{
    [HelperAttribute]
    protected ProximityHelper proximity;
    [HelperAttribute]
    protected SpatialHelper spatial;
    [HelperAttribute]
    protected HitpointsHelper hitpoints;
    [HelperAttribute]
    protected AnimationHelper animator;

    [HelperAttribute]
    protected SoundHelper sounds;

    public float eatRadius = 5f;
    public float timeToAction = 0.2f;
    /// <summary>
    /// When true, eating is refused once Hitpoints has reached MaxHitpoints.
    /// </summary>
    public bool eatOnlyIfNotFull = true;

    public AnimationDef eatAnimation = new AnimationDef()
    {
        animations = new AnimationClipDef[] { 
			new AnimationClipDef() {
				animation = "eat",
				speed = 1f,
			}
		},
        setup = AnimationConfig.SetupType.Eat
    };

    public EatAction()
    {
        if (null == type)
        {
            type = "eat";
        }

        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override bool CanExecute(WightActionContext context)
    {
        // Any value at or above the maximum counts as full.
        if (eatOnlyIfNotFull && hitpoints.Hitpoints >= hitpoints.MaxHitpoints)
        {
            return false;
        }
        TargetWightActionContext targetContext = (TargetWightActionContext)context;
        // Passing no context means a failed check only returns false and aborts nothing.
        return CheckTarget(targetContext.Target, null);
    }

    /// <summary>
    /// Shared by CanExecute and the coroutine. The check fails when the target is null, inactive in
    /// the hierarchy or too far away. A failure aborts only when a context is given.
    /// </summary>
    protected bool CheckTarget(GameObject target, WightActionContext context = null)
    {

        if (null == target || !target.activeInHierarchy)
        {
            if (null != context)
            {
                Abort(context);
            }
            return false;
        }

        // Squared distances avoid a square root. With eatRadius 5 the limit is 25, so a target 4
        // units away (16) passes and one 6 units away (36) fails.
        float distance = (target.transform.position - Core.transform.position).sqrMagnitude;
        if (distance > eatRadius * eatRadius)
        {
            if (null != context)
            {
                Abort(context);
            }
            return false;
        }
        return true;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        TargetWightActionContext targetContext = (TargetWightActionContext)context;
        StartCoroutine(EatCoroutine(targetContext));
    }

    protected IEnumerator EatCoroutine(TargetWightActionContext context)
    {
        animator.PlayOnce(eatAnimation);

        // The recheck runs only after a real delay. With timeToAction at zero or below, the eat
        // happens in the same step with no second check.
        if (timeToAction > 0)
        {
            yield return new WaitForSeconds(timeToAction);
            // The action may have been aborted or replaced during the wait.
            if (!context.IsExecuting)
            {
                yield break;
            }
            if (!CheckTarget(context.Target, context))
            {
                yield break;
            }
        }

        sounds.Play(this, "Eat");

        // The eater's GameObject is passed as the argument. DontRequireReceiver keeps a target
        // with no OnEat handler from raising an error.
        context.Target.SendMessage("OnEat", Core.gameObject, SendMessageOptions.DontRequireReceiver);

        Complete(context);
    }

    override protected void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);
    }
}
