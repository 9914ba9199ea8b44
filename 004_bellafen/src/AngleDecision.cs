/*
 * Picks one of two follow-up actions by measuring the angle between two chosen directions. Execute
 * builds both vectors with DirectionForType, measures the angle between them after dropping z, and
 * runs belowAction or aboveAction before completing the context.
 */
using UnityEngine;

public class AngleDecision : WightDecision
{
	public enum DirectionType
	{
		Argument,
		WalkTo,
		LookAt,
		Velocity,
		WorldUp
	}

	/// <summary>
	/// Both directions come from DirectionForType. The angle between them does not depend on which
	/// one is first.
	/// </summary>
	public DirectionType direction1;

	public DirectionType direction2;

	/// <summary>
	/// This is the threshold in degrees. Vector2.Angle returns an unsigned value from 0 to 180.
	/// </summary>
	public float angle;

	[WightActionAttribute]
	public string belowAction;

	[WightActionAttribute]
	public string aboveAction;

	[HelperAttribute]
	protected TargetHelper targets;

	public AngleDecision()
	{
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		TargetWightActionContext targetWightActionContext = context as TargetWightActionContext;
		Vector3 lhs = DirectionForType(direction1, targetWightActionContext);
		Vector3 rhs = DirectionForType(direction2, targetWightActionContext);
		// The Vector3 values convert implicitly to Vector2, so z is dropped. For example, Velocity
		// (1,1,0) against WorldUp gives 45; with angle 60 that runs belowAction.
		float num = Vector2.Angle(lhs, rhs);
		// The comparison is strict, so an angle exactly equal to the threshold runs aboveAction.
		if (num < angle)
		{
			if (!string.IsNullOrEmpty(belowAction))
			{
				Core.ExecuteAction(belowAction, context, context.Parameters);
			}
		}
		else if (!string.IsNullOrEmpty(aboveAction))
		{
			Core.ExecuteAction(aboveAction, context, context.Parameters);
		}
		Complete(context);
	}

	/// <summary>
	/// WalkTo and LookAt give the vector from Core to the target. If that target is null, the
	/// method falls through to Vector3.zero.
	/// </summary>
	protected Vector3 DirectionForType(DirectionType type, TargetWightActionContext context)
	{
		if (type == DirectionType.WorldUp)
		{
			return Vector3.up;
		}
		if (type == DirectionType.Argument)
		{
			return context.Direction;
		}
		if (type == DirectionType.WalkTo && targets.WalkTo != null)
		{
			return targets.WalkTo.transform.position - Core.transform.position;
		}
		if (type == DirectionType.LookAt && targets.LookAt != null)
		{
			return targets.LookAt.transform.position - Core.transform.position;
		}
		if (type == DirectionType.Velocity)
		{
			return Core.rigidbody.velocity;
		}
		return Vector3.zero;
	}
}
