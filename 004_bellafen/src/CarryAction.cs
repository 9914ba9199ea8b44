/*
 * Keeps a carry animation playing while the action executes, and aborts it once the centre pickup
 * slot can no longer be used. Execute only starts the coroutine, which stores the animation handle
 * in the context so that Cleanup can stop that same animation however the action ends.
 */
using UnityEngine;
using System.Collections;

public class CarryAction : WightContinuousAction {

    public AnimationDef carryAnimation = new AnimationDef {
        animations = new AnimationClipDef[] {
            new AnimationClipDef { animation = "walkCarry" }
        },
        setup = AnimationConfig.SetupType.Carry
    };

    [Helper]
    protected AnimationHelper animator;
    [Helper]
    protected PickupHelper pickup;

    public CarryAction () {
        if(type == null) {
            type = "carry";
        }
    }
    
    public override void Execute (WightActionContext context) {
        base.Execute (context);

        StartCoroutine(CarryCoroutine(context));
    }

    protected IEnumerator CarryCoroutine(WightActionContext context) {
        context.animationData = animator.Play(carryAnimation, true);
        while(context.IsExecuting) {
            // The yield comes before the check, so the slot is first tested one frame after the
            // animation starts and then once every frame.
            yield return null;
            // check pickup
            if(!pickup.CanUsePickupInSlot(PickupHelper.PickupSlot.Center)) {
                Abort(context);
                yield break;
            }
        }
    }
    
    protected override void Cleanup (WightActionContext context, bool successful)
    {
        base.Cleanup (context, successful);
        
        animator.Stop(context.animationData);
    }

}
