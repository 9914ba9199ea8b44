/*
 * Steers the core's rigidbody toward the context direction, applying one force step per Execute
 * and completing at once. A positive actionInterval applies velocity changes; otherwise forces are
 * accelerations. Each axis gets no push within 0.5 units, braking or approach within
 * slowDownDistance, catchUpForce beyond catchUpDistance, and no push once speed exceeds
 * targetVelocity. The y axis is scaled by yAxisFactor.
 */
using UnityEngine;

public class TargetFlyAction : WightAction
{
	public float actionInterval;

	public float force = 5f;

	public float catchUpForce = 10f;

	public float maxBreakForce = 5f;

	public float targetVelocity = 20f;

	public float minimumVelocity = 5f;

	public float slowDownDistance = 5f;

	public float yAxisFactor = 0.5f;

	public ContextTargetType target = ContextTargetType.Argument;

	/// <summary>
	/// Beyond this distance on an axis the stronger catchUpForce is applied.
	/// </summary>
	protected float catchUpDistance = 40f;

	public TargetFlyAction()
	{
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override bool CanExecute(WightActionContext context)
	{
		TargetWightActionContext targetWightActionContext = (TargetWightActionContext)context;
		targetWightActionContext.TargetType = target;
		return targetWightActionContext.HasDirection;
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		TargetWightActionContext targetWightActionContext = (TargetWightActionContext)context;
		ForceMode mode = ((!(actionInterval > 0f)) ? ForceMode.Acceleration : ForceMode.VelocityChange);
		Vector3 direction = targetWightActionContext.Direction;
		Vector3 velocity = Core.rigidbody.velocity;
		Vector2 zero = Vector2.zero;
		zero.x = ProcessAxis(direction.x, velocity.x, 1f, mode, Vector2.right);
		zero.y = ProcessAxis(direction.y, velocity.y, yAxisFactor, mode, Vector2.up);
		if (zero != Vector2.zero)
		{
			Core.rigidbody.AddForce(zero, mode);
		}
		Complete(context);
	}

	protected float ProcessAxis(float direction, float velocity, float factor, ForceMode mode, Vector3 debugDir)
	{
		float num = Mathf.Abs(direction);
		float num2 = Mathf.Abs(velocity);
		float num3 = force * factor;
		if (num < 0.5f)
		{
			num3 = 0f;
		}
		else if (num < slowDownDistance)
		{
			// Desired speed scales with distance, floored at minimumVelocity: distance 2.5 with
			// slowDownDistance 5 and targetVelocity 20 gives 10. num5 estimates the time to stop
			// over that distance at average speed: at speed 12 it is 2.5/6 ≈ 0.42.
			float num4 = Mathf.Max(num / slowDownDistance * targetVelocity * factor, minimumVelocity);
			float num5 = num / (num2 / 2f);
			if (num2 > num4)
			{
				// Too fast: the force opposes the current velocity. In the example 12/0.42 ≈ 29,
				// capped to maxBreakForce 5.
				direction = velocity * -1f;
				num3 = ((mode != ForceMode.Acceleration) ? Mathf.Min(num2 / (num5 / actionInterval), maxBreakForce) : Mathf.Min(num2 / num5, maxBreakForce));
			}
			else
			{
				// Too slow: acceleration mode closes the speed gap over 0.2 seconds; both modes
				// are capped at force*factor.
				num3 = ((mode != ForceMode.Acceleration) ? Mathf.Min(num4 - num2, force * factor) : Mathf.Min((num4 - num2) / 0.2f, force * factor));
			}
		}
		else if (num > catchUpDistance)
		{
			num3 = catchUpForce * factor;
		}
		else if (num2 > targetVelocity * factor)
		{
			num3 = 0f;
		}
		// The sign comes from direction, which is the negated velocity when braking.
		return num3 * Mathf.Sign(direction);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
	}
}
