/*
 * Runs one of three actions depending on where the helper's hitpoints fall relative to
 * minHitpoints and maxHitpoints, then completes the context.
 */
using UnityEngine;

public class HitpointsDecision : WightDecision
{
	public int minHitpoints;

	public int maxHitpoints;

	[WightActionAttribute]
	public string belowActon;

	[WightActionAttribute]
	public string insideAction;

	[WightActionAttribute]
	public string aboveAction;

	[HelperAttribute]
	protected HitpointsHelper hitpoints;

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		// Both bounds are inclusive. With min 3 and max 6, a value of 2 is below, 3 to 6 are
		// inside and 7 is above. If min exceeds max, insideAction is never reached.
		if (hitpoints.Hitpoints < minHitpoints)
		{
			Core.ExecuteAction(belowActon, context, context.Parameters);
		}
		else if (hitpoints.Hitpoints > maxHitpoints)
		{
			Core.ExecuteAction(aboveAction, context, context.Parameters);
		}
		else
		{
			Core.ExecuteAction(insideAction, context, context.Parameters);
		}
		Complete(context);
	}
}
