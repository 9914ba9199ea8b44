using System;
using UnityEngine;


public class EventComponent : WightComponent
{
	/// <summary>
	/// Name of the game event to listen to
	/// </summary>
	public string eventName;

	public enum ActiveState
	{
		None = 0,
		Toggle,
		Active,
		Inactive,
	}

	[Header("Actions")]
	/// <summary>
	/// Whether the particle system attached to the event source should be played when the event fires
	/// </summary>
	public bool playParticleSystem;
	/// <summary>
	/// Should child objects be made active or inactive when the event fires
	/// </summary>
	public ActiveState setChildrenActive;

	[Header("Instantiate")]
	/// <summary>
	/// Instantiate a prefab when the event fires
	/// </summary>
	public GameObject instantiate;
	/// <summary>
	/// Optional position for instantiated objects, otherwise they're instantiated at the position 
	/// and eventual parenthood of the object the EventComponent is attached to
	/// </summary>
	public Transform instantiatePosition;

	/// <summary>
	/// Optional force to apply to rigidbody attached to instantiated object on the x axis (will be
	/// multiplied by critter direction to reverse it on flipped critters)
	/// </summary>
	public Vector3 instantiateForce;

	/// <summary>
	/// Optional torque to apply to rigidbody attached to instantiated object on the z axis (will be
	/// multiplied by critter direction to reverse it on flipped critters)
	/// </summary>
	public Vector3 instantiateTorque;
	
	/// <summary>
	/// Optional identity to apply to the instantiated object
	/// </summary>
	public string instanceIdentity;

	// Helpers

	[Helper]
	SpatialHelper spatial;

	// Behavior

	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		// Children start in the opposite state to the one the event sets, so Active hides them and
		// Inactive shows them until the event first fires.
		if (setChildrenActive == ActiveState.Active)
			gameObject.SetChildrenActive (false);
		else if (setChildrenActive == ActiveState.Inactive)
			gameObject.SetChildrenActive (true);
	}

	protected override void UpdateConsumers (bool register)
	{
		base.UpdateConsumers (register);

		events.Consume(eventName, OnEvent, typeof(EventArgs), register);
	}

	public void OnEvent(object sender, EventArgs args)
	{
		// Events can still arrive while the component is disabled; they are ignored then.
		if (!enabled) return;

		if (playParticleSystem && particleSystem != null)
		{
			particleSystem.Play();
		}

		if (setChildrenActive != ActiveState.None)
		{
			bool active = setChildrenActive == ActiveState.Active;
			// Toggle reads only the first child's state and applies its inverse to all children,
			// so children that differ become uniform after the first event.
			if (setChildrenActive == ActiveState.Toggle) {
				active = !transform.FirstChild ().gameObject.activeSelf;
			}

			if (active)
				gameObject.SetChildrenActive(true);
			else
				gameObject.SetChildrenActive(false);
		}
		
		if (instantiate != null)
		{
			var instance = instantiate.InstantiateAt<GameObject>(instantiatePosition != null ? instantiatePosition : transform);
			// Keeps the spawned object from colliding with its own critter right after it appears.
			IgnoreCollision.For(Core.gameObject, instance.gameObject, 1);

			if (!string.IsNullOrEmpty(instanceIdentity)) {
				// Assign given identity
				var instanceIdentityComponent = instance.GetComponent<Identity> ();
				if (instanceIdentityComponent != null)
					instanceIdentityComponent.Id = instanceIdentity;
			}

			var rigidbody = instance.rigidbody;
			// The y rotation snaps to 180 when the source faces within 90 degrees of 180,
			// otherwise to 0; x always becomes 0.
			var initialRotation = instance.transform.eulerAngles;
			// If the instance's rigidbody has its z-rotation frozen, initial z-rotation should be 0
			instance.transform.eulerAngles = new Vector3(
				0,
				Mathf.Abs(initialRotation.y % 360 - 180) < 90 ? 180 : 0,
				rigidbody == null || (rigidbody.constraints & RigidbodyConstraints.FreezeRotationZ) == 0 ? initialRotation.z : 0
			);

			if (rigidbody != null)
			{
				var direction = SpatialHelper.direction[spatial.CurrentDirection()];

				var force = instantiateForce;
				// Only the x component is mirrored; y and z of the force keep their sign whichever
				// way the critter faces.
				force.x *= direction.x; //x will be 1 or -1 depending on the critters direction
				rigidbody.AddForce(force, ForceMode.VelocityChange);

				var torque = instantiateTorque;
				// Only the z torque is mirrored, so spin reverses on flipped critters while x and
				// y torque stay unchanged.
				torque.z *= direction.x; //x will be 1 or -1 depending on the critters direction
				rigidbody.AddTorque(torque, ForceMode.VelocityChange);
			}
		}
	}
}
