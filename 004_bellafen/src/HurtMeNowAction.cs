/*
 * Makes the creature invincible for intermissionTime seconds while a looping intermission
 * animation plays. The coroutine completes the action, stops that animation and turns
 * invincibility off again.
 */
using UnityEngine;
using System.Collections;

public class HurtMeNowAction : WightAction
{
    [HelperAttribute]
    protected AnimationHelper animator;

    [HelperAttribute]
    protected HitpointsHelper hitpoints;

    public float intermissionTime = 0f;

    public AnimationDef intermissionAnimation = new AnimationDef()
    {
        animations = new AnimationClipDef[] { 
			new AnimationClipDef() {
				animation = "intermission",
			}
		},
        setup = AnimationConfig.SetupType.Intermission
    };

    public HurtMeNowAction()
    {
        if (null == type)
        {
            type = "hurtmenow";
        }
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        StartCoroutine(HurtMeNowCoroutine(context));
    }

    protected IEnumerator HurtMeNowCoroutine(WightActionContext context)
    {
        // Invincibility is set before the wait and cleared only at the coroutine's end.
        hitpoints.Invincible = true;

        // The animation handle is kept in the context so it can be stopped after the wait.
        context.animationData = animator.Play(intermissionAnimation, true);
        yield return new WaitForSeconds(intermissionTime);

        Complete(context);

        animator.Stop(context.animationData);
        hitpoints.Invincible = false;
    }
}
