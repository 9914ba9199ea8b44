// Stand-in for the Unity engine: the joints and their settings, and ConstantForce. A joint keeps the
// point where its anchor was when it was set up (on its connected body, or in the world) and pulls
// its body's anchor and that point together each fixed step, moving and turning both bodies by their
// masses and inertias; springs, motors and limits are kept as settings.
using System.Collections.Generic;

namespace UnityEngine
{
	[RequireComponent (typeof(Rigidbody))]
	public class Joint : Component
	{
		Rigidbody connected;
		Vector3 anchorPoint;
		Vector3 pin;
		Quaternion pinRotation = Quaternion.identity;
		bool pinned;

		public Vector3 axis = Vector3.right;
		public bool enableCollision;

		public Rigidbody connectedBody {
			get { return connected; }
			set {
				connected = value;
				Pin ();
			}
		}

		public Vector3 anchor {
			get { return anchorPoint; }
			set {
				anchorPoint = value;
				Pin ();
			}
		}

		void Awake () { Pin (); }

		// remembers where the anchor and the rotation are now, seen from the connected body or the world
		void Pin ()
		{
			var point = transform.TransformPoint (anchorPoint);
			pin = connected != null ? connected.transform.InverseTransformPoint (point) : point;
			pinRotation = connected != null ? Quaternion.Inverse (connected.transform.rotation) * transform.rotation : transform.rotation;
			pinned = true;
		}

		// how far the anchor has strayed from where it was pinned
		internal Vector3 Error ()
		{
			if (!pinned)
				Pin ();
			var target = connected != null ? connected.transform.TransformPoint (pin) : pin;
			return target - transform.TransformPoint (anchorPoint);
		}

		internal Vector3 ConnectedVelocity { get { return connected != null ? connected.velocity : Vector3.zero; } }

		internal virtual void Solve (Rigidbody body, float dt) { Hold (body, Vector3.right, Vector3.up, Vector3.forward); }

		// pulls the anchor and its pinned point together along the given axes and takes away their speed
		// apart on them, as a pull at those points: each body moves and turns by its share of the inverse
		// masses and inertias (a kinematic or missing body takes none)
		internal void Hold (Rigidbody body, params Vector3[] axes)
		{
			foreach (var a in axes) {
				var rb = transform.TransformPoint (anchorPoint) - body.worldCenterOfMass;
				var rc = connected != null ? connected.transform.TransformPoint (pin) - connected.worldCenterOfMass : Vector3.zero;
				Vector3 tb = Vector3.Cross (rb, a), tc = Vector3.Cross (rc, a), ib = body.InverseInertia (tb), ic = connected != null ? connected.InverseInertia (tc) : Vector3.zero;
				var k = Physics.InverseMass (body) + Physics.InverseMass (connected) + Vector3.Dot (tb, ib) + Vector3.Dot (tc, ic);
				if (k <= 0f)
					return;
				var apart = body.GetPointVelocity (body.worldCenterOfMass + rb) - (connected != null ? connected.GetPointVelocity (connected.worldCenterOfMass + rc) : Vector3.zero);
				float move = Vector3.Dot (Error (), a) / k, speed = -Vector3.Dot (apart, a) / k;
				Push (body, a, ib, move, speed);
				if (connected != null)
					Push (connected, -a, -ic, move, speed);
			}
		}

		static void Push (Rigidbody body, Vector3 a, Vector3 turn, float move, float speed)
		{
			var w = Physics.InverseMass (body);
			if (w <= 0f)
				return;
			body.transform.position += body.Freeze (a * (w * move), RigidbodyConstraints.FreezePositionX);
			var angle = turn * move;
			if (angle.sqrMagnitude > 0f)
				body.transform.rotation = Quaternion.AngleAxis (angle.magnitude * Mathf.Rad2Deg, angle.normalized) * body.transform.rotation;
			body.velocity = body.Freeze (body.velocity + a * (w * speed), RigidbodyConstraints.FreezePositionX);
			body.angularVelocity += turn * speed;
		}

		internal void HoldRotation (Rigidbody body)
		{
			body.transform.rotation = connected != null ? connected.transform.rotation * pinRotation : pinRotation;
			body.angularVelocity = connected != null ? connected.angularVelocity : Vector3.zero;
		}
	}

	public class HingeJoint : Joint
	{
		public JointSpring spring;
		public bool useSpring;
		public JointMotor motor;
		public bool useMotor;
		public JointLimits limits;
		public bool useLimits;

		internal override void Solve (Rigidbody body, float dt)
		{
			base.Solve (body, dt);
			var hinge = transform.TransformDirection (axis).normalized;
			var turn = useMotor && motor.force > 0f ? motor.targetVelocity * Mathf.Deg2Rad : Vector3.Dot (body.angularVelocity, hinge);
			body.angularVelocity = body.Freeze (hinge * turn, RigidbodyConstraints.FreezeRotationX);
		}
	}

	public class FixedJoint : Joint
	{
		internal override void Solve (Rigidbody body, float dt)
		{
			base.Solve (body, dt);
			HoldRotation (body);
		}
	}

	public class CharacterJoint : Joint { }

	public class SpringJoint : Joint
	{
		public float spring = 10f;
		public float damper = 0.2f;

		internal override void Solve (Rigidbody body, float dt)
		{
			var pull = spring * Error () - damper * (body.velocity - ConnectedVelocity);
			body.velocity += body.Freeze (pull / body.mass * dt, RigidbodyConstraints.FreezePositionX);
			if (connectedBody != null && !connectedBody.isKinematic)
				connectedBody.velocity -= connectedBody.Freeze (pull / connectedBody.mass * dt, RigidbodyConstraints.FreezePositionX);
		}
	}

	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion yMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion zMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularXMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularYMotion = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularZMotion = ConfigurableJointMotion.Free;
		public SoftJointLimit linearLimit;
		public SoftJointLimit angularZLimit;
		public JointDrive angularYZDrive;
		public bool configuredInWorldSpace;

		// the motions other than Free hold their axis: x along axis, y along the up that is square to it
		internal override void Solve (Rigidbody body, float dt)
		{
			var x = (configuredInWorldSpace ? axis : transform.TransformDirection (axis)).normalized;
			var up = configuredInWorldSpace ? Vector3.up : transform.up;
			var z = Vector3.Cross (x, up).normalized;
			var y = Vector3.Cross (z, x);
			var held = new List<Vector3> ();
			if (xMotion != ConfigurableJointMotion.Free)
				held.Add (x);
			if (yMotion != ConfigurableJointMotion.Free)
				held.Add (y);
			if (zMotion != ConfigurableJointMotion.Free)
				held.Add (z);
			Hold (body, held.ToArray ());
			if (angularXMotion == ConfigurableJointMotion.Locked && angularYMotion == ConfigurableJointMotion.Locked && angularZMotion == ConfigurableJointMotion.Locked)
				HoldRotation (body);
		}
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	public struct JointMotor
	{
		public float targetVelocity { get; set; }
		public float force { get; set; }
	}

	public struct JointLimits
	{
		public float min { get; set; }
		public float max { get; set; }
	}

	public struct JointDrive
	{
		public JointDriveMode mode { get; set; }
		public float positionSpring { get; set; }
		public float positionDamper { get; set; }
	}

	public enum JointDriveMode
	{
		None = 0
	}

	public struct SoftJointLimit
	{
		public float limit { get; set; }
		public float spring { get; set; }
		public float damper { get; set; }
	}

	public enum ConfigurableJointMotion
	{
		Locked,
		Limited,
		Free
	}

	public class ConstantForce : Behaviour { }
}
