// Stand-in for the Unity engine: Physics. Queries (Raycast, RaycastAll, OverlapSphere, a body's
// SweepTest) answer from the colliders' bounds; Simulate, the fixed step, moves the rigidbodies, holds
// the joints, pushes overlapping bodies apart and sends the collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// colliders this close count as touching
		const float Skin = 0.01f;

		class Entry
		{
			public Collider collider;
			public Rigidbody body;
			public Bounds bounds;
		}

		class Contact
		{
			public Collider a, b;
			public bool trigger;
			public Collision forA, forB;
		}

		static readonly HashSet<long> ignored = new HashSet<long> ();
		static Dictionary<long, Contact> touching = new Dictionary<long, Contact> ();

		public static Vector3 gravity { get; set; } = new Vector3 (0f, -9.81f, 0f);

		static long Key (Object a, Object b)
		{
			int x = a.GetInstanceID (), y = b.GetInstanceID ();
			return x < y ? (long)x << 32 | (uint)y : (long)y << 32 | (uint)x;
		}

		public static void IgnoreCollision (Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
				ignored.Add (Key (collider1, collider2));
			else
				ignored.Remove (Key (collider1, collider2));
		}

		// The project's layer collision matrix: every layer collides with every other unless set.
		static readonly HashSet<int> ignoredLayers = new HashSet<int> ();

		static int LayerKey (int a, int b) { return Math.Min (a, b) * 32 + Math.Max (a, b); }

		public static void IgnoreLayerCollision (int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
				ignoredLayers.Add (LayerKey (layer1, layer2));
			else
				ignoredLayers.Remove (LayerKey (layer1, layer2));
		}

		public static bool GetIgnoreLayerCollision (int layer1, int layer2) { return ignoredLayers.Contains (LayerKey (layer1, layer2)); }

		public static bool Raycast (Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Hits (new Ray (origin, direction), distance, layerMask).Count > 0;
		}

		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast (new Ray (origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast (Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Hits (ray, distance, layerMask).Count > 0;
		}

		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = Hits (ray, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit ();
			return hits.Count > 0;
		}

		/// <summary>
		/// Hits come sorted by distance here; Unity gives RaycastAll hits in no set order.
		/// </summary>
		public static RaycastHit[] RaycastAll (Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Hits (ray, distance, layerMask).ToArray ();
		}

		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Hits (new Ray (origin, direction), distance, layerMask).ToArray ();
		}

		public static Collider[] OverlapSphere (Vector3 position, float radius, int layerMask = -1)
		{
			return Colliders ().Where (c => InMask (c, layerMask) && c.bounds.SqrDistance (position) <= radius * radius).ToArray ();
		}

		// the enabled colliders of active objects
		static List<Collider> Colliders ()
		{
			var found = new List<Collider> ();
			foreach (var go in Host.SceneObjects ())
				if (go.activeInHierarchy)
					foreach (var c in go.components)
						if (c is Collider && !c.destroyed && ((Collider)c).enabled)
							found.Add ((Collider)c);
			return found;
		}

		static bool InMask (Collider c, int layerMask) { return (1 << c.gameObject.layer & layerMask) != 0; }

		static List<RaycastHit> Hits (Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit> ();
			float d;
			foreach (var c in Colliders ())
				if (InMask (c, layerMask) && c.Hit (ray, out d) && d <= distance)
					hits.Add (MakeHit (c, ray, d));
			hits.Sort ((x, y) => x.distance.CompareTo (y.distance));
			return hits;
		}

		internal static RaycastHit MakeHit (Collider c, Ray ray, float distance)
		{
			var point = ray.GetPoint (distance);
			return new RaycastHit { collider = c, point = point, distance = distance, normal = c.Normal (point) };
		}

		// the normal of the face of b nearest to point
		internal static Vector3 FaceNormal (Bounds b, Vector3 point)
		{
			Vector3 d = point - b.center, e = b.extents;
			float x = Math.Abs (d.x) / Math.Max (e.x, 1e-6f), y = Math.Abs (d.y) / Math.Max (e.y, 1e-6f), z = Math.Abs (d.z) / Math.Max (e.z, 1e-6f);
			if (x >= y && x >= z)
				return new Vector3 (Mathf.Sign (d.x), 0f, 0f);
			return y >= z ? new Vector3 (0f, Mathf.Sign (d.y), 0f) : new Vector3 (0f, 0f, Mathf.Sign (d.z));
		}

		// the first solid collider that body's colliders would meet moving along direction
		internal static bool Sweep (Rigidbody body, Vector3 direction, float distance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit ();
			var found = false;
			var all = Colliders ();
			foreach (var a in all.Where (c => !c.isTrigger && c.attachedRigidbody == body).ToList ()) {
				var box = a.bounds;
				// Each collider is swept as a box against other boxes grown by its size, where
				// Unity sweeps the actual shapes.
				var ray = new Ray (box.center, direction);
				foreach (var b in all) {
					if (b.isTrigger || b.attachedRigidbody == body || ignored.Contains (Key (a, b)))
						continue;
					var other = b.bounds;
					var grown = new Bounds (other.center, other.size + box.size);
					float d;
					if (!grown.IntersectRay (ray, out d) || grown.Contains (box.center) || d > distance || found && d >= hitInfo.distance)
						continue;
					var point = ray.GetPoint (d);
					hitInfo = new RaycastHit { collider = b, distance = d, normal = FaceNormal (grown, point), point = other.ClosestPoint (point) };
					found = true;
				}
			}
			return found;
		}

		internal static void Simulate (float dt)
		{
			var bodies = new List<Rigidbody> ();
			var joints = new List<Joint> ();
			var entries = new List<Entry> ();
			foreach (var go in Host.SceneObjects ())
				if (go.activeInHierarchy)
					foreach (var c in go.components) {
						if (c.destroyed)
							continue;
						if (c is Rigidbody)
							bodies.Add ((Rigidbody)c);
						else if (c is Joint)
							joints.Add ((Joint)c);
						else if (c is Collider && ((Collider)c).enabled)
							entries.Add (new Entry { collider = (Collider)c });
					}

			foreach (var body in bodies)
				if (!body.isKinematic && !body.sleeping)
					body.Integrate (dt);

			var joined = new HashSet<long> ();
			// joints that move two bodies need each other: they are solved as many times as the bodies' solverIterationCount asks
			var passes = bodies.Count == 0 ? 1 : bodies.Max (b => b.solverIterationCount);
			for (var pass = 0; pass < passes; pass++)
				foreach (var joint in joints) {
					var body = joint.GetComponent<Rigidbody> ();
					if (body == null)
						continue;
					if (!body.isKinematic && !body.sleeping)
						joint.Solve (body, dt / passes);
					if (joint.connectedBody != null && !joint.enableCollision)
						joined.Add (Key (body, joint.connectedBody));
				}

			foreach (var e in entries) {
				e.body = e.collider.attachedRigidbody;
				e.bounds = e.collider.bounds;
			}
			var now = new Dictionary<long, Contact> ();
			for (var i = 0; i < entries.Count; i++)
				for (var j = i + 1; j < entries.Count; j++) {
					Entry a = entries[i], b = entries[j];
					if (a.body == b.body)
						continue;
					var trigger = a.collider.isTrigger || b.collider.isTrigger;
					if (!trigger && Static (a.body) && Static (b.body))
						continue;
					var key = Key (a.collider, b.collider);
					if (ignored.Contains (key) || GetIgnoreLayerCollision (a.collider.gameObject.layer, b.collider.gameObject.layer) || !trigger && a.body != null && b.body != null && joined.Contains (Key (a.body, b.body)))
						continue;
					// Contacts are found from world-aligned bounds, so a sphere or a turned box
					// touches as its bounding box, unlike Unity, which tests the actual shapes.
					Vector3 amin = a.bounds.min, amax = a.bounds.max, bmin = b.bounds.min, bmax = b.bounds.max;
					var lo = new Vector3 (Math.Max (amin.x, bmin.x), Math.Max (amin.y, bmin.y), Math.Max (amin.z, bmin.z));
					var hi = new Vector3 (Math.Min (amax.x, bmax.x), Math.Min (amax.y, bmax.y), Math.Min (amax.z, bmax.z));
					var overlap = hi - lo;
					var margin = trigger ? 0f : -Skin;
					if (overlap.x <= margin || overlap.y <= margin || overlap.z <= margin)
						continue;
					var contact = new Contact { a = a.collider, b = b.collider, trigger = trigger };
					if (!trigger)
						Collide (a, b, (lo + hi) * 0.5f, overlap, contact, entries);
					now[key] = contact;
				}

			var before = touching;
			touching = now;
			foreach (var pair in now) {
				Contact old;
				Send (pair.Value, before.TryGetValue (pair.Key, out old) && old.trigger == pair.Value.trigger ? "Stay" : "Enter");
			}
			foreach (var pair in before) {
				Contact current;
				if (!now.TryGetValue (pair.Key, out current) || current.trigger != pair.Value.trigger)
					Send (pair.Value, "Exit");
			}
		}

		static bool Static (Rigidbody body) { return body == null || body.isKinematic; }

		internal static float InverseMass (Rigidbody body) { return body == null || body.isKinematic || body.sleeping ? 0f : 1f / body.mass; }

		// works out the contact of two overlapping colliders and pushes their bodies apart along the
		// axis of least penetration, taking away the speed with which they close in on each other
		static void Collide (Entry a, Entry b, Vector3 point, Vector3 overlap, Contact contact, List<Entry> entries)
		{
			var axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
			var depth = axis == 0 ? overlap.x : axis == 1 ? overlap.y : overlap.z;
			var apart = a.bounds.center - b.bounds.center;
			var side = (axis == 0 ? apart.x : axis == 1 ? apart.y : apart.z) >= 0f ? 1f : -1f;
			var n = new Vector3 (axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
			Vector3 va = a.body != null ? a.body.velocity : Vector3.zero, vb = b.body != null ? b.body.velocity : Vector3.zero;
			// Each Collision holds one contact at the middle of the bounds' overlap, with a normal
			// along a world axis, whereas Unity reports points on the real surfaces.
			contact.forA = new Collision { collider = b.collider, rigidbody = b.body, relativeVelocity = vb - va,
				contacts = new[] { new ContactPoint { point = point, normal = n } } };
			contact.forB = new Collision { collider = a.collider, rigidbody = a.body, relativeVelocity = va - vb,
				contacts = new[] { new ContactPoint { point = point, normal = -n } } };

			float ia = InverseMass (a.body), ib = InverseMass (b.body);
			if (ia > 0f && ib == 0f && !Static (b.body))
				b.body.WakeUp ();
			if (ib > 0f && ia == 0f && !Static (a.body))
				a.body.WakeUp ();
			if (ia + ib == 0f)
				return;
			if (depth > 0f) {
				Push (a.body, n * depth * ia / (ia + ib), entries);
				Push (b.body, -n * depth * ib / (ia + ib), entries);
			}
			// Only the closing speed along n is taken away, with no friction or bounce, unlike
			// Unity's solver.
			var closing = Vector3.Dot (va - vb, n);
			if (closing >= 0f)
				return;
			var impulse = -closing / (ia + ib);
			if (ia > 0f)
				a.body.velocity = a.body.Freeze (va + n * impulse * ia, RigidbodyConstraints.FreezePositionX);
			if (ib > 0f)
				b.body.velocity = b.body.Freeze (vb - n * impulse * ib, RigidbodyConstraints.FreezePositionX);
		}

		static void Push (Rigidbody body, Vector3 move, List<Entry> entries)
		{
			if (body == null || move == Vector3.zero)
				return;
			body.transform.position += body.Freeze (move, RigidbodyConstraints.FreezePositionX);
			foreach (var e in entries)
				if (e.body == body)
					e.bounds = e.collider.bounds;
		}

		static void Send (Contact c, string phase)
		{
			if (c.trigger) {
				Deliver (c.a, "OnTrigger" + phase, c.b);
				Deliver (c.b, "OnTrigger" + phase, c.a);
			} else {
				Deliver (c.a, "OnCollision" + phase, c.forA);
				Deliver (c.b, "OnCollision" + phase, c.forB);
			}
		}

		// to the collider's object, and to its rigidbody's object where that is another
		static void Deliver (Collider self, string message, object arg)
		{
			if (self.destroyed || !self.gameObject.activeInHierarchy)
				return;
			Host.Send (self.gameObject, message, arg);
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
				Host.Send (body.gameObject, message, arg);
		}
	}
}
