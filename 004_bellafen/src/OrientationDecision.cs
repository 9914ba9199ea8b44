/*
 * Measures how far this component's local direction, turned into world space, leans away from
 * worldDirection, and runs belowAction or aboveAction on that basis.
 */
using UnityEngine;

public class OrientationDecision : WightDecision
{
	public float angle;

	[WightActionAttribute]
	public string belowAction;

	[WightActionAttribute]
	public string aboveAction;

	public Vector3 worldDirection = Vector3.up;

	public Vector3 localDirection = Vector3.up;

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		// This uses the component's own transform, not Core.transform.
		Vector3 from = base.transform.TransformDirection(localDirection);
		float num = Vector3.Angle(worldDirection, from);
		// With both defaults set to up, an upright transform gives 0 and one lying on its side
		// gives 90. Equality goes to aboveAction.
		if (num < angle)
		{
			Core.ExecuteAction(belowAction, context, context.Parameters);
		}
		else
		{
			Core.ExecuteAction(aboveAction, context, context.Parameters);
		}
		Complete(context);
	}
}
