// Stand-in for the Unity engine: the colliders, PhysicMaterial, and what physics hands back
// (RaycastHit, Collision, ContactPoint). A collider's bounds come from its transform and its shape.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// This stub's physics never reads sharedMaterial, so friction and bounce play no part,
		/// unlike Unity.
		/// </summary>
		public PhysicMaterial sharedMaterial;

		public Rigidbody attachedRigidbody {
			get {
				for (var t = transform; t != null; t = t.parent)
					foreach (var c in t.gameObject.components)
						if (c is Rigidbody && !c.destroyed)
							return (Rigidbody)c;
				return null;
			}
		}

		public Bounds bounds { get { return WorldBounds (); } }

		/// <summary>
		/// Any collider that doesn't override this, including MeshCollider, CharacterController,
		/// WheelCollider and TerrainCollider, gets a unit box scaled and turned by its transform,
		/// where Unity uses each one's own shape.
		/// </summary>
		internal virtual Bounds WorldBounds () { return WorldBox (Vector3.zero, Vector3.one); }

		public Vector3 ClosestPointOnBounds (Vector3 position) { return bounds.ClosestPoint (position); }

		public bool Raycast (Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit ();
			float distance;
			if (!enabled || !gameObject.activeInHierarchy || !Hit (ray, out distance) || distance > maxDistance)
				return false;
			hitInfo = Physics.MakeHit (this, ray, distance);
			return true;
		}

		// the distance along ray to where it enters this collider; false if it misses or starts inside
		internal virtual bool Hit (Ray ray, out float distance)
		{
			var b = bounds;
			return b.IntersectRay (ray, out distance) && !b.Contains (ray.origin);
		}

		internal virtual Vector3 Normal (Vector3 point) { return Physics.FaceNormal (bounds, point); }

		// the world-aligned box around a local box of this collider's object
		internal Bounds WorldBox (Vector3 center, Vector3 size)
		{
			var t = transform;
			var s = t.lossyScale;
			var r = t.rotation;
			var x = r * new Vector3 (size.x * s.x * 0.5f, 0f, 0f);
			var y = r * new Vector3 (0f, size.y * s.y * 0.5f, 0f);
			var z = r * new Vector3 (0f, 0f, size.z * s.z * 0.5f);
			var extents = new Vector3 (Math.Abs (x.x) + Math.Abs (y.x) + Math.Abs (z.x),
				Math.Abs (x.y) + Math.Abs (y.y) + Math.Abs (z.y), Math.Abs (x.z) + Math.Abs (y.z) + Math.Abs (z.z));
			return new Bounds (t.TransformPoint (center), extents * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Bounds WorldBounds () { return WorldBox (center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter { get { return transform.TransformPoint (center); } }

		float WorldRadius {
			get {
				var s = transform.lossyScale;
				return radius * Math.Max (Math.Abs (s.x), Math.Max (Math.Abs (s.y), Math.Abs (s.z)));
			}
		}

		internal override Bounds WorldBounds () { return new Bounds (WorldCenter, Vector3.one * WorldRadius * 2f); }

		internal override bool Hit (Ray ray, out float distance)
		{
			var offset = ray.origin - WorldCenter;
			float b = Vector3.Dot (offset, ray.direction), c = offset.sqrMagnitude - WorldRadius * WorldRadius;
			var d = b * b - c;
			distance = -b - (float)Math.Sqrt (Math.Max (d, 0f));
			return c > 0f && d >= 0f && distance >= 0f;
		}

		internal override Vector3 Normal (Vector3 point) { return (point - WorldCenter).normalized; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		/// <summary>
		/// A CapsuleCollider is bounded and hit as a box here, unlike Unity, which uses its rounded
		/// ends.
		/// </summary>
		internal override Bounds WorldBounds ()
		{
			var size = Vector3.one * radius * 2f;
			var length = Math.Max (height, radius * 2f);
			if (direction == 0)
				size.x = length;
			else if (direction == 1)
				size.y = length;
			else
				size.z = length;
			return WorldBox (center, size);
		}
	}

	public class MeshCollider : Collider { }

	public class CharacterController : Collider { }

	public class WheelCollider : Collider { }

	public struct WheelFrictionCurve { }

	public class TerrainCollider : Collider { }

	public class PhysicMaterial : Object { }

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }

		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }

		public Transform transform {
			get {
				var body = rigidbody;
				return body != null ? body.transform : collider != null ? collider.transform : null;
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }

		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }

		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
	}
}
