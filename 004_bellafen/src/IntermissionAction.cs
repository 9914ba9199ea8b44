/*
 * Holds the creature in an intermission for intermissionTime seconds. It may switch off head
 * look-at, wakefulness or head ground collisions, and may keep turning toward the look-at target.
 * Feature states are pushed under this action's type when the coroutine starts. Cleanup pops them
 * again, stops the looping animation and tells the sound helper the action ended. The flag values
 * must stay the same from start to cleanup, or pushes and pops stop matching.
 */
using UnityEngine;
using System.Collections;

public class IntermissionAction : WightAction
{
    [HelperAttribute]
    protected AnimationHelper animator;

    [HelperAttribute]
    protected SoundHelper sounds;

    [HelperAttribute]
    protected FeatureHelper features;
    [HelperAttribute]
    protected TargetHelper targets;

    public float intermissionTime = 0f;

    public bool headNoLookAt = false;
    public bool headNoGroundCollisions = false;
    /// <summary>
    /// Pushes the "Awake" feature state to false for the duration.
    /// </summary>
    public bool triggerKnockout = false;
    public bool turnToTarget = false;

    /// <summary>
    /// Played once each time a turn toward the target is started and not aborted.
    /// </summary>
    public AnimationDef turnAnimation = null;

    public AnimationDef intermissionAnimation = new AnimationDef()
    {
        animations = new AnimationClipDef[] { 
			new AnimationClipDef() {
				animation = "intermission",
			}
		},
        setup = AnimationConfig.SetupType.Intermission
    };

    public IntermissionAction()
    {
        if (null == type)
        {
            type = "intermission";
        }
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        StartCoroutine(IntermissionCoroutine(context));
    }

    protected IEnumerator IntermissionCoroutine(WightActionContext context)
    {
        // States are pushed under this action's type, the same key Cleanup pops with.
        if (headNoLookAt)
        {
            features.PushState(type, "LookAt", false);
        }
        if (triggerKnockout)
        {
            features.PushState(type, "Awake", false);
        }
        if (headNoGroundCollisions)
        {
            features.PushState(type, "HeadCollisions", false);
        }

        // play intermission animation
        context.animationData = animator.Play(intermissionAnimation, true);

        context.soundData = sounds.Play(this, "Intermission");

        float startTime = Time.time;
        // A do-while loop, so at least one fixed update passes even when intermissionTime is zero.
        do
        {
            // The turn is requested again every physics step, so the creature keeps tracking a
            // moving look-at target.
            if (turnToTarget) 
            {
                if (null != targets.LookAt)
                {
                    // turn to target
                    var ctx = Core.ExecuteAction("turn", this, targets.LookAt);
                    // A null or aborted turn context means no turn took place, so no anticipation
                    // animation plays.
                    if (null != ctx && ctx.State != WightActionState.Aborted)
                    {

                        // play anticipation animation
                        animator.PlayOnce(turnAnimation);

                    }
                }
            }

            yield return new WaitForFixedUpdate();
            
        } while (context.IsExecuting && (Time.time - startTime < intermissionTime));

        Complete(context);
    }

    override protected void Cleanup(WightActionContext context, bool successful)
    {
        if (triggerKnockout)
        {
            features.PopState(type, "Awake");
        }
        if (headNoLookAt)
        {
            features.PopState(type, "LookAt");
        }
        if (headNoGroundCollisions)
        {
            features.PopState(type, "HeadCollisions");
        }

        // stop intermission animation
        animator.Stop(context.animationData);

        sounds.ActionEnded(context);

        base.Cleanup(context, successful);
    }
}
