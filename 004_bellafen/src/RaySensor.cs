/*
 * Casts one named ray at most every rayCheckInterval seconds and publishes RAY_HIT or RAY_MISS
 * with the ray and its scaled length, plus the RaycastHit on a hit. Source and direction are
 * configured in 2D and turned into world vectors by SpatialHelper's horizontal conversion.
 */
using UnityEngine;
using System;

public class CollisionRayEventArgs : EventArgs {
	public CollisionRayEventArgs(string name, Ray ray, float length) {
		Name = name;
		Ray = ray;
		Length = length;
	}

	public string Name {
		get;
		protected set;
	}
	public Ray Ray {
		get;
		protected set;
	}
	public float Length {
		get;
		protected set;
	}
}

public class CollisionRayHitEventArgs : CollisionRayEventArgs, ITargetEventArgs {
	public CollisionRayHitEventArgs(string name, Ray ray, float length, RaycastHit info) : base(name, ray, length) {
		Info = info;
	}

	public RaycastHit Info {
		get;
		protected set;
	}

	/// <summary>
	/// The hit collider's object, for consumers that work through ITargetEventArgs.
	/// </summary>
	public GameObject Target {
		get {
			return Info.collider.gameObject;
		}
	}
}

public class RaySensor : WightSensor {
	public string rayName;
	public Vector2 raySource;
	public Vector2 rayDirection;
	public float rayLength;


	// Event names
	protected EventPublication<CollisionRayHitEventArgs> CollisionRayHit;
	protected EventPublication<CollisionRayEventArgs> CollisionRayMiss;

	// Configuration (Inspector)
	public LayerMask collisionBitmask = ~0;
	public bool debugRays = true;
	public float rayCheckInterval = 0.2f;

	// State
	private float lastRayCheckTime;

	// Helpers
	[Helper]
	protected SpatialHelper spatial;

	public override void Initialize() {
		base.Initialize();
		CollisionRayHit = events.Publish<CollisionRayHitEventArgs>("RAY_HIT", CollisionRayHit);
		CollisionRayMiss = events.Publish<CollisionRayEventArgs>("RAY_MISS", CollisionRayMiss);
	}

	protected void FixedUpdate() {
		if (!IsLoaded) {
			return;
		}

		// With an interval of 0.2 and the last check at 1.0, casts resume at 1.2 or later; the
		// time is stored before the cast, so hits and misses count alike.
		if (lastRayCheckTime + rayCheckInterval > Time.time) {
			// Not yet
			return;
		}
		lastRayCheckTime = Time.time;

		RaycastHit hit = new RaycastHit();
		// The direction is normalized so that length alone sets how far the ray reaches.
		Ray ray = new Ray(Core.transform.position +
			spatial.HorizontalPosition(raySource),
			spatial.HorizontalDirection(rayDirection).normalized);
		float length = spatial.ApplyScale(rayLength);
		bool collide = DebugViz.Raycast(ray, out hit, length, collisionBitmask, debugRays);

		// Hits on ignored pairs are reported as misses rather than dropped.
		if (collide && IgnoreCollision.Ignores(Core.gameObject, hit.collider.gameObject)) {
			collide = false;
		}

		if (collide) {
			CollisionRayHit.Fire(this, new CollisionRayHitEventArgs(rayName, ray, length, hit));
		} else {
			CollisionRayMiss.Fire(this, new CollisionRayEventArgs(rayName, ray, length));
		}
	}
}
