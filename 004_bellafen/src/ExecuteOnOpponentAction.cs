/*
 * Makes another creature run a named action: the target must carry a WightCore, and that core is
 * handed the action name with this creature's GameObject as its parameter.
 */
using UnityEngine;

public class ExecuteOnOpponentAction : WightAction
{
    public string opponentAction;

    public ExecuteOnOpponentAction()
    {
        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override bool CanExecute(WightActionContext context)
    {
        TargetWightActionContext targetContext = (TargetWightActionContext)context;
        // GetComponent's result is tested through Unity's object-to-bool conversion, so a target
        // without a WightCore fails.
        return targetContext.HasTarget && targetContext.Target.GetComponent<WightCore>();
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        TargetWightActionContext targetContext = (TargetWightActionContext)context;

        WightCore core = targetContext.Target.GetComponent<WightCore>();
        // With no action name set, the action still completes and does nothing to the opponent.
        if (!string.IsNullOrEmpty(opponentAction))
        {
            core.ExecuteAction(opponentAction, new object[] { Core.gameObject });
        }
        Complete(context);
    }
}
