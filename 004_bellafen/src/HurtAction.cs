/*
 * Applies the configured hurt type either to this creature itself or to the context target, then
 * completes at once.
 */
using UnityEngine;
using IEnumerator = System.Collections.IEnumerator;

public class HurtAction : WightAction
{
    public HurtType hurtType;
    public bool applyToSelf = false;

    public HurtAction()
    {
        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override bool CanExecute(WightActionContext context)
    {
        EmptyTargetWightActionContext emptyTargetContext = (EmptyTargetWightActionContext)context;
        // A self-hurt needs no target, so it can run on an empty context.
        return applyToSelf || emptyTargetContext.HasTarget;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        EmptyTargetWightActionContext emptyTargetContext = (EmptyTargetWightActionContext)context;
        if (applyToSelf)
        {
            // This creature is passed as both the source and the victim.
            Hurt.Apply(Core, Core.gameObject, hurtType);
        }
        else
        {
            Hurt.Apply(Core, emptyTargetContext.Target, hurtType);
        }
        Complete(context);
    }
}
