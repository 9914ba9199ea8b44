/*
 * Runs groundAction when GroundingHelper reports the character grounded within groundingTolerance,
 * and airAction otherwise, then completes the context.
 */
using UnityEngine;

public class GroundingMoveDecision : WightDecision
{
	public float groundingTolerance;

	[WightActionAttribute]
	public string groundAction;

	[WightActionAttribute]
	public string airAction;

	[HelperAttribute]
	protected GroundingHelper grounding;

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		// The tolerance is passed straight to the helper. How it is interpreted is up to
		// GroundedWithTolerance.
		if (grounding.GroundedWithTolerance(groundingTolerance))
		{
			Core.ExecuteAction(groundAction, context, context.Parameters);
		}
		else
		{
			Core.ExecuteAction(airAction, context, context.Parameters);
		}
		Complete(context);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
	}
}
