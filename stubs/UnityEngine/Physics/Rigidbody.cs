// Stand-in for the Unity engine: Rigidbody and its enums. It keeps velocity, mass, drag and the forces
// added since the last fixed step; Physics.Simulate moves it by them.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 linearVelocity, spin;
		internal Vector3 force, acceleration, torque;
		internal bool sleeping;

		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Never read here; Unity uses it to smooth the transform between fixed steps.
		/// </summary>
		public RigidbodyInterpolation interpolation;
		/// <summary>
		/// Stays where it is set, zero by default; Unity works it out from the colliders.
		/// </summary>
		public Vector3 centerOfMass;
		public int solverIterationCount = 6;
		/// <summary>
		/// Neither sleep threshold is read, so a body sleeps only through Sleep(), whereas Unity
		/// puts slow bodies to sleep itself.
		/// </summary>
		public float sleepVelocity = 0.14f;
		public float sleepAngularVelocity = 0.14f;
		public float maxAngularVelocity = 7f;

		public Vector3 velocity {
			get { return linearVelocity; }
			set {
				linearVelocity = value;
				sleeping = false;
			}
		}

		public Vector3 angularVelocity {
			get { return spin; }
			set {
				spin = value;
				sleeping = false;
			}
		}

		/// <summary>
		/// Read-only here; Unity's Rigidbody.position can also be set.
		/// </summary>
		public Vector3 position { get { return transform.position; } }

		internal Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		public void AddForce (Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			sleeping = false;
			switch (mode) {
			case ForceMode.Force:
				this.force += force;
				break;
			case ForceMode.Acceleration:
				acceleration += force;
				break;
			case ForceMode.Impulse:
				linearVelocity += force / mass;
				break;
			default:
				linearVelocity += force;
				break;
			}
		}

		public void AddForce (float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce (new Vector3 (x, y, z), mode); }

		public void AddRelativeForce (Vector3 force, ForceMode mode = ForceMode.Force) { AddForce (transform.TransformDirection (force), mode); }

		public void AddRelativeForce (float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce (new Vector3 (x, y, z), mode); }

		public void AddTorque (Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			sleeping = false;
			var inertia = mode == ForceMode.Force || mode == ForceMode.Impulse ? Inertia () : Vector3.one;
			var change = new Vector3 (torque.x / inertia.x, torque.y / inertia.y, torque.z / inertia.z);
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
				this.torque += change;
			else
				spin += change;
		}

		public void AddTorque (float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque (new Vector3 (x, y, z), mode); }

		public void AddRelativeTorque (Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque (transform.TransformDirection (torque), mode); }

		public void AddForceAtPosition (Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce (force, mode);
			AddTorque (Vector3.Cross (position - worldCenterOfMass, force), mode);
		}

		public Vector3 GetPointVelocity (Vector3 worldPoint) { return linearVelocity + Vector3.Cross (spin, worldPoint - worldCenterOfMass); }

		/// <summary>
		/// Moves the transform at once, where Unity applies MovePosition during the next physics
		/// step.
		/// </summary>
		public void MovePosition (Vector3 position) { transform.position = position; }

		public void MoveRotation (Quaternion rot) { transform.rotation = rot; }

		public void Sleep ()
		{
			sleeping = true;
			linearVelocity = spin = Vector3.zero;
		}

		public bool IsSleeping () { return sleeping; }

		public void WakeUp () { sleeping = false; }

		public bool SweepTest (Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity)
		{
			return Physics.Sweep (this, direction.normalized, distance, out hitInfo);
		}

		// the bounds of the colliders attached to this body; a unit box at its position if it has none
		Bounds AttachedBounds ()
		{
			var bounds = new Bounds (transform.position, Vector3.one);
			var found = false;
			foreach (var c in GetComponentsInChildren<Collider> ())
				if (c.attachedRigidbody == this) {
					if (found)
						bounds.Encapsulate (c.bounds);
					else
						bounds = c.bounds;
					found = true;
				}
			return bounds;
		}

		public Vector3 ClosestPointOnBounds (Vector3 position) { return AttachedBounds ().ClosestPoint (position); }

		// the moments of inertia of a solid box as big as the body's colliders
		Vector3 Inertia ()
		{
			// A box the size of the colliders' world bounds, split along world axes, stands in for
			// Unity's inertia tensor from the shapes.
			var size = AttachedBounds ().size;
			var m = mass / 12f;
			return new Vector3 (Math.Max (m * (size.y * size.y + size.z * size.z), 1e-4f),
				Math.Max (m * (size.x * size.x + size.z * size.z), 1e-4f),
				Math.Max (m * (size.x * size.x + size.y * size.y), 1e-4f));
		}

		// the turn that a unit pull of moment t gives: t by the inverse of the inertia, in the body's axes,
		// less the frozen rotations
		internal Vector3 InverseInertia (Vector3 t)
		{
			if (Physics.InverseMass (this) <= 0f)
				return Vector3.zero;
			var local = Quaternion.Inverse (transform.rotation) * t;
			var inertia = Inertia ();
			return Freeze (transform.rotation * new Vector3 (local.x / inertia.x, local.y / inertia.y, local.z / inertia.z), RigidbodyConstraints.FreezeRotationX);
		}

		internal void Integrate (float dt)
		{
			if (useGravity)
				linearVelocity += Physics.gravity * dt;
			linearVelocity += (force / mass + acceleration) * dt;
			linearVelocity *= Mathf.Clamp01 (1f - drag * dt);
			spin += torque * dt;
			spin *= Mathf.Clamp01 (1f - angularDrag * dt);
			if (spin.magnitude > maxAngularVelocity)
				spin = spin.normalized * maxAngularVelocity;
			linearVelocity = Freeze (linearVelocity, RigidbodyConstraints.FreezePositionX);
			spin = Freeze (spin, RigidbodyConstraints.FreezeRotationX);
			force = acceleration = torque = Vector3.zero;
			transform.position += linearVelocity * dt;
			var angle = spin.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0f)
				transform.rotation = Quaternion.AngleAxis (angle, spin.normalized) * transform.rotation;
		}

		// zeroes the parts of v on the axes that constraints freeze; x is FreezePositionX or FreezeRotationX
		internal Vector3 Freeze (Vector3 v, RigidbodyConstraints x)
		{
			int c = (int)constraints, bit = (int)x;
			return new Vector3 ((c & bit) != 0 ? 0f : v.x, (c & bit << 1) != 0 ? 0f : v.y, (c & bit << 2) != 0 ? 0f : v.z);
		}
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation
	{
		None,
		Interpolate
	}
}
