/*
 * Counts Execute calls and runs beforeAction until the count reaches targetCount, then afterAction
 * on that call and every call after it.
 */
using UnityEngine;

public class CountDecision : WightDecision
{
	public int currentCount;

	public int targetCount;

	public bool resetOnEnable = true;

	[WightActionAttribute]
	public string beforeAction;

	[WightActionAttribute]
	public string afterAction;

	protected override void OnEnable()
	{
		base.OnEnable();
		if (resetOnEnable)
		{
			currentCount = 0;
		}
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		// The count is incremented before the comparison. With targetCount 3, calls 1 and 2 run
		// beforeAction and call 3 onward runs afterAction.
		currentCount++;
		if (currentCount < targetCount)
		{
			Core.ExecuteAction(beforeAction, context, context.Parameters);
		}
		else
		{
			Core.ExecuteAction(afterAction, context, context.Parameters);
		}
		Complete(context);
	}
}
