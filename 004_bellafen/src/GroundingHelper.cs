using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A system that manages event processing and generation for ground interaction and status.
/// </summary>
public class GroundingHelper : WightHelper
{
	public enum Restriction
	{
		None,
		Grounded,
		Flying
	}


	/// <summary>
	/// Raw state is the sensor's view; IsGrounded may differ during a jump or while overridden.
	/// </summary>
	private bool _isGrounded = false;
	protected bool? overrideGrounding = null;


	// Custom events
	protected EventPublication<GroundingSensorEventArgs> GroundingEnter;
	protected EventPublication<EventArgs> GroundingLeave;
	
	protected float groundLeaveTime = 0f;
	protected float groundEnterTime = 0f;
	protected float lastJumpTime = 0f;
	
	protected bool groundLeftByJump = false;
	public const string UnknownGroundType = "Unknown";
	public const string SilentGroundType = "Silent";


	//-----
	// Implementation
	//-----

	public GroundingHelper ()
	{
		GroundType = UnknownGroundType;
	}

	/// <summary>
	/// Whether the character is on the ground.
	/// </summary>
	public bool IsGrounded
	{
		get {
			// A non-null override wins over sensor state; passing null to OverrideGrounding
			// restores it.
			if (overrideGrounding != null)
				return overrideGrounding.Value;
			return _isGrounded;
		}
		protected set {
			_isGrounded = value;
		}
	}

	/// <summary>
	/// Whether the raw grounding state is enabled
	/// </summary>
	public bool IsGroundedRaw { get; protected set; }

	/// <summary>
	/// The type of ground the character is standing on.
	/// </summary>
	public string GroundType { get; set; }

	/// <summary>
	/// Any ground the character is standing on.
	/// </summary>
	public GameObject Ground { get; set; }

	/// <summary>
	/// The number of grounds the character is touching.
	/// </summary>
	public int TouchCount { get; set; }

	/// <summary>
	/// The slope of the ground, in degrees.
	/// </summary>
	public float GroundSlope { get; set; }

	/// <summary>
	/// The ground's normal.
	/// </summary>
	public Vector2 GroundNormal { get; set; }

	/// <summary>
	/// Override the grounding status.
	/// </summary>
	public void OverrideGrounding (GameObject ground, bool? state)
	{
		// Events fire only when the effective state flips, so overriding to the current value is
		// silent.
		bool before = IsGrounded;
		overrideGrounding = state;
		bool after = IsGrounded;
		
		// Sync the state
		if (!before && after)
		{
			string type = GroundTypeOf(ground);
			GroundingEnter.Fire(this, new GroundingSensorEventArgs(type, ground, null));
		} else if (before && !after) {
			GroundingLeave.Fire(this, EventArgs.Empty);
		}
	}

	public override void Initialize ()
	{
		base.Initialize();

		// Register bus events
		GroundingEnter = events.Publish<GroundingSensorEventArgs>("GROUNDING_ENTER", GroundingEnter);
		GroundingLeave = events.Publish<EventArgs>("GROUNDING_LEAVE", GroundingLeave);

		events.Consume<GroundingSensorEventArgs>("GROUNDING_ENTER", OnGroundEnter, true);
		events.Consume<EventArgs>("GROUNDING_LEAVE", OnGroundLeave, true);
		events.Consume<GroundingSensorEventArgs>("GROUND_CHANGE", OnGroundChange, true);
		events.Consume<EventArgs>("JUMP_START", OnJumpStart, true);
	}
	
	public void OnGroundEnter (object sender, GroundingSensorEventArgs args)
	{
		Ground = args.Ground;
		IsGrounded = IsGroundedRaw = true;
		GroundType = args.GroundType;
		groundEnterTime = Time.time;
		groundLeftByJump = false;
	}
	
	public void OnGroundLeave (object sender, EventArgs args)
	{
		Ground = null;
		IsGrounded = IsGroundedRaw = false;
		groundLeaveTime = Time.time;
	}
	
	public void OnGroundChange (object sender, GroundingSensorEventArgs args)
	{
		Ground = args.Ground;
		GroundType = args.GroundType;
	}
	
	public void OnJumpStart (object sender, EventArgs args)
	{
		lastJumpTime = Time.time;
		groundLeftByJump = true;
		
		// Damp ground release in jumps
		if (IsGroundedRaw)
		{
			// Grounded is dropped at jump start even though the sensor still reports ground
			// contact.
			IsGrounded = false;
			groundLeaveTime = Time.time;
			
			// Passing the leave time lets the coroutine tell whether a later leave superseded this
			// jump.
			Core.StartCoroutine(CheckJumpCoroutine(groundLeaveTime));
		}
	}

	protected IEnumerator CheckJumpCoroutine (float jumpGroundLeaveTime)
	{
		yield return new WaitForSeconds(0.5f);

		// After 0.5 s, if the sensor still reports ground and no newer leave or landing occurred,
		// the jump is treated as failed and grounding is restored.
		if (IsGroundedRaw && groundLeaveTime == jumpGroundLeaveTime && groundLeftByJump)
		{
			IsGrounded = true;
			groundLeftByJump = false;
		}
	}

	/// <summary>
	/// Return whether the character is grounded with an acceptable tolerance for recent ground leave times.
	/// </summary>
	public bool GroundedWithTolerance (float tolerance)
	{
		// Coyote time: walking off a ledge counts as grounded for tolerance seconds, but leaving
		// by jump never does. Example: left at 10.00, tolerance 0.05, still true at 10.04.
		return IsGrounded || (groundLeaveTime+tolerance>Time.time && !groundLeftByJump);
	}

	public bool CheckRestriction (Restriction restriction)
	{
		if (restriction == Restriction.None)
			return true;
		// Grounded needs GroundedWithTolerance true; Flying needs it false.
		return restriction == Restriction.Grounded == GroundedWithTolerance(0.05f);
	}

	/// <summary>
	/// Return the ground type of an object.
	/// </summary>
	public string GroundTypeOf (GameObject ground)
	{
		string type = StrangeObject.GroundTypeOf(ground);
		if (type != null)
			return type;

		return UnknownGroundType;
	}

	/// <summary>
	/// The velocity of the character, relative to its ground.
	/// </summary>
	public Vector3 RelativeVelocity
	{
		get {
			if (Ground != null && Ground.rigidbody != null)
				return Core.rigidbody.velocity - Ground.rigidbody.velocity;
			return Core.rigidbody.velocity;
		}
	}
	
	/// <summary>
	/// Return whether the specified jump interval has elapsed since the last jump.
	/// </summary>
	public bool CheckJumpInterval (float minJumpInterval, bool landResetsInterval=true)
	{
		// With landResetsInterval, both the last jump and the last landing must be at least
		// minJumpInterval ago.
		return Time.time >= (lastJumpTime + minJumpInterval) && (!landResetsInterval || Time.time >= (groundEnterTime + minJumpInterval));
	}
}
