/*
 * Fires the global bus event mapped from globalEvent, with Core as sender and empty event
 * arguments, then completes at once.
 */
using UnityEngine;
public class GlobalEventAction : WightAction
{
    public GlobalEventTypes globalEvent;

    public GlobalEventAction()
    {
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        GlobalEvents.Bus.Fire(GlobalEvents.typeMapping[globalEvent], Core, System.EventArgs.Empty);
        Complete(context);
    }
}
