/// <summary>
/// Wight uses one many mechanics in an unexpected way.
/// </summary>
public class AchievementCatchFly : AchievementWightAction
{
    public string flyFlyingState;  // Which state for flies?

    public override bool OnExecute(ExecuteActionEventArgs args)
    {
        TargetWightActionContext ctx = (TargetWightActionContext) args.Context;

        // Check if the target is a fly.
        WightCore wightTarget = ctx.Target.GetComponent<WightCore>();
        if (wightTarget == null) {
            return false;
        }

        // Check if the target is our fly.
        if (!wightTarget.initialState.EqualsIgnoreCase(flyFlyingState)) {
            return false;
        }
        return true;
    }
}
