/*
 * Achieves when a wight matching wightRelation executes the named action, optionally on a target
 * matching actionTargetRelation, and that action later finishes successfully. The EXECUTE_ACTION
 * consumer is registered only while CanBeAchieved is true. A matching execution subscribes to the
 * context's ActionFinished event, and its handler unsubscribes itself before deciding. Subclasses
 * narrow the match through OnExecute and OnFinish, which accept everything here.
 */
using System;

public class AchievementWightAction : Achievement
{
    public string wightRelation;
    public string action;
    public string actionTargetRelation;


    protected override void OnEnable()
    {
        // Only a null action fails here; an empty string passes this check.
        if (action == null) {
            Fail("Wight action achievement {0}: No action set.", identifier);
            return;
        }

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnCanBeAchieved(bool state)
    {
        base.OnCanBeAchieved(state);

        UpdateConsumers(state);
    }

    protected void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume<EventArgs>("EXECUTE_ACTION", OnExecuteAction, register);
    }

    protected void OnExecuteAction(System.Object sender, EventArgs args)
    {
        // The cast runs before any filtering, so every EXECUTE_ACTION event reaching this handler
        // must carry ExecuteActionEventArgs.
        ExecuteActionEventArgs actionArgs = (ExecuteActionEventArgs) args;

        if (IsAchieved || !CanBeAchieved) {
            return;
        }

        if (!actionArgs.Action.Type.EqualsIgnoreCase(action)) {
            return;
        }

        WightCore wightCore = (WightCore) sender;
        if (!String.IsNullOrEmpty(wightRelation) && !wightCore.gameObject.Is(wightRelation)) {
            return;
        }

        // If there's an action target relation, check it!
        if (!String.IsNullOrEmpty(actionTargetRelation)) {
            TargetWightActionContext targetCtx = actionArgs.Context as TargetWightActionContext;

            // A relation is required here, so contexts without a target are rejected rather than
            // passed.
            if (targetCtx == null || !targetCtx.HasTarget) {
                return;
            }

            if (!targetCtx.Target.Is(actionTargetRelation)) {
                return;
            }
        }

        // Do specific testing.
        if (!OnExecute(actionArgs)) {
            return;
        }

        // Check if the executing hasn't failed.
        actionArgs.Context.ActionFinished += OnActionFinished;
    }

    protected void OnActionFinished(System.Object sender, WightActionContext.WightActionContextEventArgs args)
    {
        // Cleanup.
        WightActionContext ctx = (WightActionContext) sender;
        // Unsubscribing first keeps this handler from running again for the same context, even
        // when the checks below return early.
        ctx.ActionFinished -= OnActionFinished;

        // Check if we're already done or not accepting achievements at the moment.
        if (IsAchieved || !CanBeAchieved) {
            return;
        }

        // Do specific testing.
        if (!OnFinish(args)) {
            return;
        }

        // Check if the execution finished successfully.
        if (args.Success) {
            // A failed execution ends without achieving, but a later execution can subscribe
            // again.
            Achieved();
        }
    }

    public virtual bool OnExecute(ExecuteActionEventArgs args)
    {
        return true;
    }

    public virtual bool OnFinish(WightActionContext.WightActionContextEventArgs args)
    {
        return true;
    }
}
