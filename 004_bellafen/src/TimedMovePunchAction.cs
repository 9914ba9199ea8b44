/*
 * Runs the timed punch and, alongside it, executes moveAction once per fixed step for as long as
 * the punch is executing.
 */
using UnityEngine;
using System.Collections;

public class TimedMovePunchAction : TimedPunchAction
{
    public string moveAction = string.Empty;
    
    public TimedMovePunchAction() { }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);

        StartCoroutine(PunchRunCoroutine((EmptyTargetWightActionContext)context));
    }

    protected IEnumerator PunchRunCoroutine(EmptyTargetWightActionContext context)
    {
        // The do-while issues the move at least once, before the executing state is first checked.
        do
        {
            Core.ExecuteAction(moveAction, this);
            yield return new WaitForFixedUpdate();
        }
        while (context.IsExecuting);
    }

}
