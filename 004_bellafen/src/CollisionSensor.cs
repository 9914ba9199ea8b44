/*
 * Relays Unity's collision and trigger callbacks as published COLLISION_* and TRIGGER_* events.
 * Each event's args resolve the hit object, its collider, its rigidbody root and any HingeJoint on
 * that root. The collision grounding sensor and trigger restrictions consume these event names.
 */
using UnityEngine;
using System;

/// <summary>
/// Root is the rigidbody's object when the collider has one and the collider's own object
/// otherwise; without a rigidbody, HingeJoint stays null.
/// </summary>
public class PhysicsEventArgs : EventArgs, ITargetEventArgs {
	protected PhysicsEventArgs(Collider collider) {
		Target = collider.gameObject;
		Collider = collider;
		Rigidbody = collider.attachedRigidbody;
		if (Rigidbody != null) {
			Root = Rigidbody.gameObject;
			HingeJoint = Root.GetComponent<HingeJoint>();
		} else {
			Root = Target;
		}
	}
	/// <summary>
	/// For collisions, Target and Rigidbody are read from the Collision itself, not from its
	/// collider.
	/// </summary>
	protected PhysicsEventArgs(Collision collision) {
		Collider = collision.collider;
		Target = collision.gameObject;
		Rigidbody = collision.rigidbody;
		if (collision.rigidbody != null) {
			Root = collision.rigidbody.gameObject;
			HingeJoint = Root.GetComponent<HingeJoint>();
		} else {
			Root = Target;
		}
	}

	public GameObject Root {
		get;
		private set;
	}

	public GameObject Target {
		get;
		private set;
	}

	public Collider Collider {
		get;
		private set;
	}

	public Rigidbody Rigidbody {
		get;
		private set;
	}

	public HingeJoint HingeJoint {
		get;
		private set;
	}
}

public class CollisionEventArgs : PhysicsEventArgs, ITargetEventArgs {
	public CollisionEventArgs(Collision collision) : base(collision) {
		Collision = collision;
	}

	/// <summary>
	/// Keeps the raw Collision so consumers can read its contacts, as the grounding sensor does.
	/// </summary>
	public Collision Collision {
		get;
		protected set;
	}
}
public class TriggerEventArgs : PhysicsEventArgs, ITargetEventArgs {
	public TriggerEventArgs(Collider collider) : base(collider) {}
}

public class CollisionSensor : WightSensor {

	// Event names
	protected EventPublication<CollisionEventArgs> CollisionEnter;
	protected EventPublication<CollisionEventArgs> CollisionStay;
	protected EventPublication<CollisionEventArgs> CollisionExit;
	protected EventPublication<TriggerEventArgs> TriggerEnter;
	protected EventPublication<TriggerEventArgs> TriggerStay;
	protected EventPublication<TriggerEventArgs> TriggerExit;

	/// <summary>
	/// Each Publish call is passed the current field and returns the publication that is stored
	/// back into it.
	/// </summary>
	public override void Initialize() {
		base.Initialize();
		CollisionEnter = events.Publish<CollisionEventArgs>("COLLISION_ENTER", CollisionEnter);
		CollisionStay = events.Publish<CollisionEventArgs>("COLLISION_STAY", CollisionStay);
		CollisionExit = events.Publish<CollisionEventArgs>("COLLISION_EXIT", CollisionExit);

		TriggerEnter = events.Publish<TriggerEventArgs>("TRIGGER_ENTER", TriggerEnter);
		TriggerStay = events.Publish<TriggerEventArgs>("TRIGGER_STAY", TriggerStay);
		TriggerExit = events.Publish<TriggerEventArgs>("TRIGGER_EXIT", TriggerExit);
	}

	// Callbacks
	protected void OnCollisionEnter(Collision info) {
		CollisionEnter.Fire(this, new CollisionEventArgs(info));
	}
	protected void OnCollisionStay(Collision info) {
		CollisionStay.Fire(this, new CollisionEventArgs(info));
	}
	protected void OnCollisionExit(Collision info) {
		CollisionExit.Fire(this, new CollisionEventArgs(info));
	}

	protected void OnTriggerEnter(Collider other) {
		TriggerEnter.Fire(this, new TriggerEventArgs(other));
	}
	protected void OnTriggerStay(Collider other) {
		TriggerStay.Fire(this, new TriggerEventArgs(other));
	}
	protected void OnTriggerExit(Collider other) {
		TriggerExit.Fire(this, new TriggerEventArgs(other));
	}
}
