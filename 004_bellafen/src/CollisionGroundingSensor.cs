/*
 * Tracks whether the object stands on something, using collision and joint events rather than
 * rays. A collision whose first contact normal is flatter than groundMaxSlope, and that passes the
 * relation and ignore filters, is offered to GROUND_ARBITRAGE listeners, which may reject it. An
 * accepted collider goes into the touching set and becomes the ground through EnterGround or
 * ChangeGround. Grounding ends when the set is empty and no joint exists; this is checked on
 * collision exit, on joint destruction and in FixedUpdate, and being picked up clears it.
 * GroundingHelper receives the slope, the normal and the touch count.
 */
using UnityEngine;

public class CollisionGroundingSensor : WightSensor {

	// Event names
	protected EventPublication<GroundingSensorEventArgs> GroundingEnter;
	protected EventPublication<System.EventArgs> GroundingLeave;
	protected EventPublication<GroundingSensorEventArgs> GroundChange;
	protected EventPublication<GroundingSensorEventArgs> GroundArbitrage;

	// State
	protected bool grounded;
	protected GameObject ground;
	protected string groundType;

	// Sensing
	protected System.Collections.Generic.HashSet<Collider> touching = new System.Collections.Generic.HashSet<Collider>();

	// Configuration (Inspector)
	public float groundMaxSlope = float.PositiveInfinity;
	public string[] ignoreRelations;

	// Helpers
	[Helper]
	protected GroundingHelper grounding;
	[Helper]
	protected JointHelper joints;

	public override void Initialize() {
		base.Initialize();

		GroundingEnter = events.Publish<GroundingSensorEventArgs>("GROUNDING_ENTER", GroundingEnter);
		GroundingLeave = events.Publish<System.EventArgs>("GROUNDING_LEAVE", GroundingLeave);

		GroundChange = events.Publish<GroundingSensorEventArgs>("GROUND_CHANGE", GroundChange);
		GroundArbitrage = events.Publish<GroundingSensorEventArgs>("GROUND_ARBITRAGE", GroundArbitrage);
	}

	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);

		events.Consume<CollisionEventArgs>("COLLISION_ENTER", CollisionEnter, register);
		events.Consume<CollisionEventArgs>("COLLISION_EXIT", CollisionExit, register);

		events.Consume<JointEventArgs>("JOINT_CREATED", OnJointCreated, register);
		events.Consume<JointEventArgs>("JOINT_DESTROYED", OnJointDestroyed, register);
		events.Consume<System.EventArgs>("WIGHT_PICKED_UP", OnWightPickedUp, register);
	}

	/// <summary>
	/// Touching colliders plus one for an existing joint; for example, two colliders and a joint
	/// give 3.
	/// </summary>
	protected int TouchCount() {
		var count = touching.Count;
		if (joints.HasJoint()) {
			count++;
		}
		return count;
	}

	// Callbacks
	protected void CollisionEnter(object sender, CollisionEventArgs args) {

		var collision = args.Collision;
		// Only the first contact's normal sets the slope, even when the collision has several
		// contacts.
		var normal = collision.contacts[0].normal;

		// Do a quick test if this is a ground candidate
		// Ignore it if not
		if (ignoreRelations != null && ignoreRelations.Length > 0 && Relations.Is(collision.gameObject, ignoreRelations)) {
			return;
		}
		if (IgnoreCollision.Ignores(Core.rigidbody, collision.collider)) {
			return;
		}

		// Check incidence angle
		var slope = Vector2.Angle(normal, Vector3.up);
		if (slope >= groundMaxSlope) {
			// Too steep, ignore it
			return;
		}

		// Create a synthesized grounding event
		var groundArgs = new GroundingSensorEventArgs(null, collision.collider.PhysicsRoot(), collision.collider);
		// Pend the event for arbitration
		GroundArbitrage.Fire(this, groundArgs);
		// Check if rejected
		if (!groundArgs.Accepted) {
			return;
		}

		grounding.GroundSlope = slope;
		grounding.GroundNormal = normal;

		// Are we already grounded from a ray hit?
		if (grounded) {
			ChangeGround(collision.collider.PhysicsRoot(), collision.collider);
		} else {
			// Adopt this collision as our ground
			EnterGround(collision.collider.PhysicsRoot(), collision.collider);
		}

		// Remember to removing grounding when lost
		touching.Add(collision.collider);
		grounding.TouchCount = TouchCount();
	}
	protected void CollisionExit(object sender, CollisionEventArgs args) {
		if (!touching.Remove(args.Collision.collider)) {
			return;
		}
		grounding.TouchCount = TouchCount();
		if (touching.Count == 0 && !joints.HasJoint()) {
			ExitGround();
		}
	}

	/// <summary>
	/// A joint grounds the object only when it is not grounded already, and its connected object
	/// becomes ground without a collider.
	/// </summary>
	protected void OnJointCreated(object sender, JointEventArgs args) {
		if (!grounded && args.ConnectedTo != null) {
			EnterGround(args.ConnectedTo);
		}
	}

	protected void OnJointDestroyed(object sender, JointEventArgs args) {
		if (grounded && touching.Count == 0 && !joints.HasJoint()) {
			ExitGround();
		}
	}

	/// <summary>
	/// GROUNDING_LEAVE fires here even if the object was not grounded.
	/// </summary>
	protected void OnWightPickedUp(object sender, System.EventArgs args) {
		touching.Clear();
		ExitGround();
	}

	protected void FixedUpdate() {
		// HACK: Another catch for destroyed/disabled collider objects
		if (grounded) {
			// A collider that was destroyed or deactivated may never send COLLISION_EXIT, so such
			// colliders are pruned on each physics step.
			touching.RemoveWhere((c) => c == null || !c.gameObject.activeInHierarchy);
			if (touching.Count == 0 && !joints.HasJoint()) {
				ExitGround();
			}
		}
	}

	protected void EnterGround(GameObject newGround, Collider groundCollider = null) {
		grounded = true;
		ground = newGround;

		groundType = grounding.GroundTypeOf(ground);

		GroundingEnter.Fire(this, new GroundingSensorEventArgs(groundType, ground, groundCollider));
	}

	protected void ExitGround() {
		grounded = false;
		ground = null;
		groundType = null;

		GroundingLeave.Fire(this, null);
	}

	/// <summary>
	/// The same root fires no event, so moving between colliders of one physics root stays silent.
	/// </summary>
	protected void ChangeGround(GameObject newGround, Collider groundCollider = null) {
		if (newGround == ground) {
			return;
		}

		ground = newGround;
		groundType = grounding.GroundTypeOf(ground);

		GroundChange.Fire(this, new GroundingSensorEventArgs(groundType, ground, groundCollider));
	}
}
