/*
 * Maps each listed WightEventTypes value to a string event name and to the EventArgs type sent
 * with it. The names are the enum names in upper snake case, e.g. GroundingEnter maps to
 * "GROUNDING_ENTER". Both dictionaries have the same 35 keys, one per constant. A key found in one
 * is therefore always found in the other.
 */
using System;
using System.Collections.Generic;

public static class WightEvents
{
	
	/// <summary>
	/// GROUNDING_ENTER, GROUND_CHANGE and GROUND_ARBITRAGE carry GroundingSensorEventArgs, while
	/// GROUNDING_LEAVE carries plain EventArgs.
	/// </summary>
	public const string GROUNDING_ENTER = "GROUNDING_ENTER";
	public const string GROUNDING_LEAVE = "GROUNDING_LEAVE";
	public const string GROUND_CHANGE = "GROUND_CHANGE";
	public const string GROUND_ARBITRAGE = "GROUND_ARBITRAGE";
	/// <summary>
	/// Both jump events carry plain EventArgs.
	/// </summary>
	public const string JUMP_START = "JUMP_START";
	public const string JUMP_DOWN = "JUMP_DOWN";
	/// <summary>
	/// Enter, stay and exit all share CollisionEventArgs.
	/// </summary>
	public const string COLLISION_ENTER = "COLLISION_ENTER";
	public const string COLLISION_STAY = "COLLISION_STAY";
	public const string COLLISION_EXIT = "COLLISION_EXIT";
	/// <summary>
	/// Enter, stay and exit all share TriggerEventArgs.
	/// </summary>
	public const string TRIGGER_ENTER = "TRIGGER_ENTER";
	public const string TRIGGER_STAY = "TRIGGER_STAY";
	public const string TRIGGER_EXIT = "TRIGGER_EXIT";
	/// <summary>
	/// RAY_HIT carries CollisionRayHitEventArgs, while RAY_MISS carries CollisionRayEventArgs.
	/// </summary>
	public const string RAY_HIT = "RAY_HIT";
	public const string RAY_MISS = "RAY_MISS";
	/// <summary>
	/// Only TARGET_CHANGED has its own args type, TargetChangedEventArgs; found and lost send plain
	/// EventArgs.
	/// </summary>
	public const string TARGET_FOUND = "TARGET_FOUND";
	public const string TARGET_CHANGED = "TARGET_CHANGED";
	public const string TARGET_LOST = "TARGET_LOST";
	/// <summary>
	/// Hitpoints events use HitpointsEventArgs, except HITPOINTS_RECEIVED, which carries
	/// HurtEventArgs.
	/// </summary>
	public const string HITPOINTS_DECREASED = "HITPOINTS_DECREASED";
	public const string HITPOINTS_INCREASED = "HITPOINTS_INCREASED";
	public const string HITPOINTS_DEPLETED = "HITPOINTS_DEPLETED";
	public const string HITPOINTS_RECEIVED = "HITPOINTS_RECEIVED";
	public const string HITPOINTS_CRITICAL = "HITPOINTS_CRITICAL";
	/// <summary>
	/// The three WIGHT_ events carry plain EventArgs, while PICKED_UP and DROPPED carry
	/// PickupEventArgs.
	/// </summary>
	public const string WIGHT_PICKED_UP = "WIGHT_PICKED_UP";
	public const string WIGHT_DROPPED = "WIGHT_DROPPED";
	public const string WIGHT_THROWN = "WIGHT_THROWN";
	public const string PICKED_UP = "PICKED_UP";
	public const string DROPPED = "DROPPED";
	/// <summary>
	/// EXECUTE_ACTION carries ExecuteActionEventArgs and STATE_CHANGED carries
	/// StateChangedEventArgs. Both walk-velocity events send plain EventArgs.
	/// </summary>
	public const string EXECUTE_ACTION = "EXECUTE_ACTION";
	public const string STATE_CHANGED = "STATE_CHANGED";
	public const string WALK_VELOCITY_CHANGED = "WALK_VELOCITY_CHANGED";
	public const string WALK_VELOCITY_FACTOR_CHANGED = "WALK_VELOCITY_FACTOR_CHANGED";
	/// <summary>
	/// FEATURE_STATE_CHANGED carries FeatureEventArgs and HURT_SENT carries plain EventArgs. Both
	/// joint events carry JointEventArgs.
	/// </summary>
	public const string FEATURE_STATE_CHANGED = "FEATURE_STATE_CHANGED";
	public const string HURT_SENT = "HURT_SENT";
	public const string JOINT_CREATED = "JOINT_CREATED";
	public const string JOINT_DESTROYED = "JOINT_DESTROYED";
	
	/// <summary>
	/// Looking up an enum value with no entry through the indexer throws KeyNotFoundException, so
	/// each new event type needs an entry here and in argsTypeMapping. readonly fixes only the
	/// reference, so entries can still be changed at runtime.
	/// </summary>
	public static readonly Dictionary<WightEventTypes, string> typeMapping = new Dictionary<WightEventTypes, string>() {
		{WightEventTypes.GroundingEnter, GROUNDING_ENTER},
		{WightEventTypes.GroundingLeave, GROUNDING_LEAVE},
		{WightEventTypes.GroundChange, GROUND_CHANGE},
		{WightEventTypes.GroundArbitrage, GROUND_ARBITRAGE},
		{WightEventTypes.JumpStart, JUMP_START},
		{WightEventTypes.JumpDown, JUMP_DOWN},
		{WightEventTypes.CollisionEnter, COLLISION_ENTER},
		{WightEventTypes.CollisionStay, COLLISION_STAY},
		{WightEventTypes.CollisionExit, COLLISION_EXIT},
		{WightEventTypes.TriggerEnter, TRIGGER_ENTER},
		{WightEventTypes.TriggerStay, TRIGGER_STAY},
		{WightEventTypes.TriggerExit, TRIGGER_EXIT},
		{WightEventTypes.RayHit, RAY_HIT},
		{WightEventTypes.RayMiss, RAY_MISS},
		{WightEventTypes.TargetFound, TARGET_FOUND},
		{WightEventTypes.TargetChanged, TARGET_CHANGED},
		{WightEventTypes.TargetLost, TARGET_LOST},
		{WightEventTypes.HitpointsDecreased, HITPOINTS_DECREASED},
		{WightEventTypes.HitpointsIncreased, HITPOINTS_INCREASED},
		{WightEventTypes.HitpointsDepleted, HITPOINTS_DEPLETED},
		{WightEventTypes.HitpointsReceived, HITPOINTS_RECEIVED},
		{WightEventTypes.HitpointsCritical, HITPOINTS_CRITICAL},
		{WightEventTypes.WightPickedUp, WIGHT_PICKED_UP},
		{WightEventTypes.WightDropped, WIGHT_DROPPED},
		{WightEventTypes.WightThrown, WIGHT_THROWN},
		{WightEventTypes.PickedUp, PICKED_UP},
		{WightEventTypes.Dropped, DROPPED},
		{WightEventTypes.ExecuteAction, EXECUTE_ACTION},
		{WightEventTypes.StateChanged, STATE_CHANGED},
		{WightEventTypes.WalkVelocityChanged, WALK_VELOCITY_CHANGED},
		{WightEventTypes.WalkVelocityFactorChanged, WALK_VELOCITY_FACTOR_CHANGED},
		{WightEventTypes.FeatureStateChanged, FEATURE_STATE_CHANGED},
		{WightEventTypes.HurtSent, HURT_SENT},
		{WightEventTypes.JointCreated, JOINT_CREATED},
		{WightEventTypes.JointDestroyed, JOINT_DESTROYED}
	};
	
	/// <summary>
	/// An entry of plain EventArgs means the event carries no data of its own. Other entries name
	/// the type a handler can cast the argument to.
	/// </summary>
	public static readonly Dictionary<WightEventTypes, Type> argsTypeMapping = new Dictionary<WightEventTypes, Type>() {
		{WightEventTypes.GroundingEnter, typeof(GroundingSensorEventArgs)},
		{WightEventTypes.GroundingLeave, typeof(EventArgs)},
		{WightEventTypes.GroundChange, typeof(GroundingSensorEventArgs)},
		{WightEventTypes.GroundArbitrage, typeof(GroundingSensorEventArgs)},
		{WightEventTypes.JumpStart, typeof(EventArgs)},
		{WightEventTypes.JumpDown, typeof(EventArgs)},
		{WightEventTypes.CollisionEnter, typeof(CollisionEventArgs)},
		{WightEventTypes.CollisionStay, typeof(CollisionEventArgs)},
		{WightEventTypes.CollisionExit, typeof(CollisionEventArgs)},
		{WightEventTypes.TriggerEnter, typeof(TriggerEventArgs)},
		{WightEventTypes.TriggerStay, typeof(TriggerEventArgs)},
		{WightEventTypes.TriggerExit, typeof(TriggerEventArgs)},
		{WightEventTypes.RayHit, typeof(CollisionRayHitEventArgs)},
		{WightEventTypes.RayMiss, typeof(CollisionRayEventArgs)},
		{WightEventTypes.TargetFound, typeof(EventArgs)},
		{WightEventTypes.TargetChanged, typeof(TargetChangedEventArgs)},
		{WightEventTypes.TargetLost, typeof(EventArgs)},
		{WightEventTypes.HitpointsDecreased, typeof(HitpointsEventArgs)},
		{WightEventTypes.HitpointsIncreased, typeof(HitpointsEventArgs)},
		{WightEventTypes.HitpointsDepleted, typeof(HitpointsEventArgs)},
		{WightEventTypes.HitpointsReceived, typeof(HurtEventArgs)},
		{WightEventTypes.HitpointsCritical, typeof(HitpointsEventArgs)},
		{WightEventTypes.WightPickedUp, typeof(EventArgs)},
		{WightEventTypes.WightDropped, typeof(EventArgs)},
		{WightEventTypes.WightThrown, typeof(EventArgs)},
		{WightEventTypes.PickedUp, typeof(PickupEventArgs)},
		{WightEventTypes.Dropped, typeof(PickupEventArgs)},
		{WightEventTypes.ExecuteAction, typeof(ExecuteActionEventArgs)},
		{WightEventTypes.StateChanged, typeof(StateChangedEventArgs)},
		{WightEventTypes.WalkVelocityChanged, typeof(EventArgs)},
		{WightEventTypes.WalkVelocityFactorChanged, typeof(EventArgs)},
		{WightEventTypes.FeatureStateChanged, typeof(FeatureEventArgs)},
		{WightEventTypes.HurtSent, typeof(EventArgs)},
		{WightEventTypes.JointCreated, typeof(JointEventArgs)},
		{WightEventTypes.JointDestroyed, typeof(JointEventArgs)}
	};
}
