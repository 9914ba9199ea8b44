/*
 * Mirrors the walk velocity and its factor between the inspector fields and SpeedHelper.
 * Initialize and every Update push the field values to the helper. The change events copy the
 * helper's values back into the fields.
 */
using System;
using UnityEngine;

public class SpeedConfig : WightConfig
{
	public float walkVelocity = 15f;

	public float walkVelocityFactor = 1f;

	public SpeedHelper.GroundJumpPenalty[] jumpPenalties;

	public SpeedHelper.GroundJumpPenalty[] pickupPenalties;

	[HelperAttribute]
	protected SpeedHelper speed;

	public override void Initialize()
	{
		base.Initialize();
		speed.WalkVelocity = walkVelocity;
		speed.WalkVelocityFactor = walkVelocityFactor;
	}

	protected override void UpdateConsumers(bool register)
	{
		base.UpdateConsumers(register);
		// Both events share one handler, which copies both values.
		events.Consume<EventArgs>("WALK_VELOCITY_CHANGED", UpdateConfig, register);
		events.Consume<EventArgs>("WALK_VELOCITY_FACTOR_CHANGED", UpdateConfig, register);
	}

	/// <summary>
	/// Without this copy, the next Update would overwrite a change made on the helper with stale
	/// field values.
	/// </summary>
	protected void UpdateConfig(object sender, EventArgs args)
	{
		walkVelocity = speed.WalkVelocity;
		walkVelocityFactor = speed.WalkVelocityFactor;
	}

	/// <summary>
	/// This pushes to the helper every frame, unconditionally.
	/// </summary>
	public void Update()
	{
		speed.WalkVelocity = walkVelocity;
		speed.WalkVelocityFactor = walkVelocityFactor;
	}
}
