/*
 * Tracks grounding by casting configured rays from the object, throttled by time and by movement.
 * Each FixedUpdate that passes NextRayThisFrame calls RayCheck, which returns the first ray hit
 * that clears the ignore, slope, relation and arbitration filters, or else an empty hit. That
 * result moves the state into, out of or between grounds, firing the matching event. Initialize
 * runs one check at once so the starting state is published, and accepted hits write the slope and
 * normal to GroundingHelper.
 */
using UnityEngine;

public class RayGroundingSensor : WightSensor {

	[System.Serializable]
	public class GroundingSensorRay {
		public Vector3 position;
		public Vector3 direction;
		public float length;
	}

	// Event names
	protected EventPublication<GroundingSensorEventArgs> GroundingEnter;
	protected EventPublication<System.EventArgs> GroundingLeave;
	protected EventPublication<GroundingSensorEventArgs> GroundChange;

	protected EventPublication<GroundingSensorEventArgs> GroundArbitrage;

	// State
	protected float lastRayTime;
	protected Vector2 lastRayPosition;
	protected bool grounded;
	protected GameObject ground;
	protected string groundType;

	// Configuration (Inspector)
	public float rayTimeInterval = 0.05f;
	public float maxRayTimeInterval = 1f;
	public float squareRaysMinDistance = 0.25f;
	public GroundingSensorRay[] rays = new GroundingSensorRay[] {
		new GroundingSensorRay() {
			position = new Vector3(0f, 0f, 0f),
			direction = new Vector3(0f, -1f, 0f),
			length = 1f
		}
	};
	public bool debugRays = true;
	public string[] ignoreRelations;
	public float groundMaxSlope = 70f;

	// Helpers
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected GroundingHelper grounding;
	[Helper]
	protected LayerHelper layers;

	public override void Initialize() {
		base.Initialize();

		// Publish manifest
		GroundingEnter = events.Publish<GroundingSensorEventArgs>("GROUNDING_ENTER", GroundingEnter);
		GroundingLeave = events.Publish<System.EventArgs>("GROUNDING_LEAVE", GroundingLeave);

		GroundChange = events.Publish<GroundingSensorEventArgs>("GROUND_CHANGE", GroundChange);

		GroundArbitrage = events.Publish<GroundingSensorEventArgs>("GROUND_ARBITRAGE", GroundArbitrage);

		// Check initial status
		RaycastHit hit = RayCheck();
		if (hit.collider != null) {
			// Enter ground
			EnterGround(hit);
		} else {
			// Fires GROUNDING_LEAVE even at start, so listeners learn the initial state either
			// way.
			ExitGround();
		}
	}

	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		
		events.Consume<System.EventArgs>("WIGHT_PICKED_UP", OnWightPickedUp, register);
	}

	// Callbacks
	protected void OnWightPickedUp(object sender, System.EventArgs args) {
		// We get thrown away, uh-oh
		ExitGround();
	}

	// Loop
	protected void FixedUpdate() {

		if (!IsInitialized) {
			return;
		}

		// Checks
		if (!NextRayThisFrame()) {
			return;
		}

		// Do the ray work
		RaycastHit groundHit = RayCheck();

		// A hit while not grounded enters, no hit while grounded leaves, and a hit while grounded
		// may change the ground; no hit while not grounded does nothing.
		if (groundHit.collider != null && !grounded) {
			// Entering ground state
			EnterGround(groundHit);
		} else if (groundHit.collider == null && grounded) {
			// Exiting ground state
			ExitGround();
		} else if (grounded) {
			ChangeGround(groundHit);
		}
	}

	protected void EnterGround(RaycastHit groundInfo) {
		grounded = true;
		ground = groundInfo.collider.PhysicsRoot();

		groundType = grounding.GroundTypeOf(ground);

		GroundingEnter.Fire(this, new GroundingSensorEventArgs(groundType, ground, groundInfo.collider));
	}

	protected void ExitGround() {
		grounded = false;
		ground = null;
		groundType = null;

		GroundingLeave.Fire(this, null);
	}

	protected void ChangeGround(RaycastHit groundInfo) {
		var newGround = groundInfo.collider.PhysicsRoot();
		if (newGround == ground) {
			return;
		}

		ground = newGround;
		groundType = grounding.GroundTypeOf(ground);

		GroundChange.Fire(this, new GroundingSensorEventArgs(groundType, ground, groundInfo.collider));
	}

	/// <summary>
	/// Example with interval 0.05 and the last cast at 1.00: at 1.03 the gap of 0.03 returns false.
	/// At 1.06, movement of 0.3 units (0.09 squared, below 0.25) still returns false, unless more
	/// than maxRayTimeInterval has passed.
	/// </summary>
	protected bool NextRayThisFrame() {
		// Throttle
		var timeSinceRayCheck = Time.time - lastRayTime;
		bool forceCheck = timeSinceRayCheck > maxRayTimeInterval;

		// Doesn't apply
		bool throttleTime = rayTimeInterval != 0f;
		if (throttleTime && !forceCheck && timeSinceRayCheck < rayTimeInterval) {
			// Not enough relative time has passed
			return false;
		}

		var squaredDistance = ((Vector2)Core.transform.position - lastRayPosition).sqrMagnitude;
		if (squaredDistance < squareRaysMinDistance && !forceCheck) {
			// Doesn't clear distance threshold
			return false;
		}

		// Time and position are stored only when a cast is allowed, so distance keeps adding up
		// from the last real cast.
		lastRayTime = Time.time;
		lastRayPosition = Core.transform.position.ToVector2();
		return true;
	}

	// HACK: Rays don't really make much sense for our floating implementation
	protected RaycastHit RayCheck() {
		// Rays are tried in array order; the first accepted hit wins and later rays are not cast.
		foreach (var ray in rays) {
			RaycastHit groundInfo;
			if (DebugViz.Raycast(Core.transform.position + spatial.ApplyScale(ray.position),
				ray.direction, out groundInfo,
				spatial.ApplyScale(ray.length), layers.DefaultCollisionMask, debugRays)) {

				// Ignore physics pairs which we are configured to ignore
				if (IgnoreCollision.Ignores(Core.gameObject, groundInfo.collider.gameObject)) {
					continue;
				}

				// Measured in the XY plane, as Vector2.Angle drops z.
				var slope = Vector2.Angle(groundInfo.normal, Vector3.up);
				if (slope >= groundMaxSlope) {
					// Too steep, ignore it
					continue;
				}

				if (Relations.Is(groundInfo.collider.gameObject, ignoreRelations)) {
					continue;
				}

				// Create a synthesized grounding event
				var args = new GroundingSensorEventArgs(null,
					groundInfo.collider.PhysicsRoot(), groundInfo.collider);
				// Pend the event for arbitration
				GroundArbitrage.Fire(this, args);
				// Check if rejected
				if (!args.Accepted) {
					continue;
				}

				grounding.GroundSlope = slope;
				grounding.GroundNormal = groundInfo.normal;

				return groundInfo;
			}
		}
		// An empty RaycastHit has a null collider, which callers test to mean no ground.
		return new RaycastHit();
	}
}
