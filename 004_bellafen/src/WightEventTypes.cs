/// <summary>
/// Wight event types.
/// Used by the <see cref="WightEventArgs" /> class to encode the event type.
/// </summary>
public enum WightEventTypes
{
	/// <summary>
	/// The Movable began grounding (touched the floor).
	/// </summary>
	GroundingEnter = 0,
	/// <summary>
	/// The Movable ended grounding (stopped touching the floor).
	/// </summary>
	GroundingLeave,
	
	/// <summary>
	/// <see cref="Movable.grounding" /> changed from one Collider to another.
	/// </summary>
	GroundChange = 30,
	/// <summary>
	/// The grounding arbitrage changed.
	/// </summary>
	GroundArbitrage = 33,
	/// <summary>
	/// The Wight jumped off the ground.
	/// </summary>
	JumpStart = 26,
	/// <summary>
	/// The Wight fell down.
	/// </summary>
	JumpDown = 36,
	
	/// <summary>
	/// The Wight collided with something. This refers to a physical
	/// collision present in the Unity device.
	/// </summary>
	CollisionEnter = 2,
	/// <summary>
	/// The Wight is colliding with something.
	/// </summary>
	CollisionStay,
	/// <summary>
	/// The Wight stopped colliding with something.
	/// </summary>
	CollisionExit,
	
	/// <summary>
	/// The Wight entered on trigger Collider.
	/// </summary>
	TriggerEnter,
	/// <summary>
	/// Something entered a trigger Collider attached to a Wight.
	/// </summary>
	TriggerStay,
	/// <summary>
	/// Something left a trigger Collider attached to a Wight.
	/// </summary>
	TriggerExit,
	
	/// <summary>
	/// A <see cref="Sense" /> ray hit something.
	/// </summary>
	RayHit,
	/// <summary>
	/// A <see cref="Sense" /> ray didn't hit anything.
	/// </summary>
	RayMiss,
	
	/// <summary>
	/// The <see cref="Sense" /> found a <see cref="Hitpoints" /> as new target.
	/// </summary>
	TargetFound = 15,
	/// <summary>
	/// The <see cref="Sense" /> changed its current target.
	/// </summary>
	TargetChanged = 10,
	/// <summary>
	/// The <see cref="Sense" /> lost to the targeted Hitpoints.
	/// </summary>
	TargetLost = 16,
	
	/// <summary>
	/// <see cref="Hitpoints.hp" /> has decreased.
	/// </summary>
	HitpointsDecreased = 11,
	/// <summary>
	/// <see cref="Hitpoints.hp" /> has increased (healed).
	/// </summary>
	HitpointsIncreased,
	/// <summary>
	/// <see cref="Hitpoints.hp" /> is zero (dead).
	/// </summary>
	HitpointsDepleted,
	/// <summary>
	/// The Wight received damage.
	/// </summary>
	HitpointsReceived,
	/// <summary>
	/// <see cref="Hitpoints.hp" /> is below <see cref="Hitpoints.critHitpoints" />.
	/// </summary>
	HitpointsCritical = 23,
	
	/// <summary>
	/// The Wight got picked up by another Wight.
	/// </summary>
	WightPickedUp = 17,
	/// <summary>
	/// The Wight got dropped by another Wight.
	/// </summary>
	WightDropped,
	/// <summary>
	/// The Wight got thrown by another Wight.
	/// </summary>
	WightThrown = 37,
	
	/// <summary>
	/// The Wight picked up another Wight.
	/// </summary>
	PickedUp = 21,
	/// <summary>
	/// The Wight dropped a Wight.
	/// </summary>
	Dropped,
	
	/// <summary>
	/// An <see cref="Action" /> performed an action.
	/// </summary>
	ExecuteAction = 24,
	/// <summary>
	/// An <see cref="Action" /> changed its state.
	/// </summary>
	StateChanged,
	
	/// <summary>
	/// The <see cref="Movable.targetVelocity" /> in the <see cref="GoAction" />
	/// changed.
	/// </summary>
	WalkVelocityChanged = 28,
	/// <summary>
	/// The <see cref="GoAction.walkFactor" /> in the <see cref="GoAction" />
	/// has changed.
	/// </summary>
	WalkVelocityFactorChanged,
	
	/// <summary>
	/// The state of a <see cref="UOPFeature" /> changed.
	/// </summary>
	FeatureStateChanged = 31,
	
	/// <summary>
	/// A Wight sent hurt damage.
	/// </summary>
	HurtSent = 32,

	/// <summary>
	/// A joint was created.
	/// </summary>
	JointCreated = 34,
	/// <summary>
	/// A joint was destroyed.
	/// </summary>
	JointDestroyed = 35
}
