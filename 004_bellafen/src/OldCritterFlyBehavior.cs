/*
 * Steers a flying creature around its walk-to target in fixed steps. FixedUpdate casts a downward
 * ray every groundRayInterval to refresh the ground and avoid heights. It picks a new
 * targetPosition on a close or far interval, and fires the thrust action toward that point every
 * thrustInterval. ChooseNewTargetPosition and collisions can instead call Avoid, which moves
 * targetPosition away and fires the avoid action. GroundRange, built from the two heights, bounds
 * the vertical band used for positions.
 */
using UnityEngine;
using System;


public class OldCritterFlyBehavior : WightBehavior {
	public Range approachDistance = new Range(8, 12);
	public Range groundDistance = new Range(5, 20);
	public Vector2 avoidDistance = new Vector2(20, 8);
	
	public float closeUpdateInterval = 1.5f;
	public float farUpdateInterval = 0.5f;
	public float thrustInterval = 0.2f;
	
	[WightAction]
	public string thrustAction;
	[WightAction]
	public string avoidAction;
	
	[Helper]
	protected TargetHelper targets;
	[Helper]
	protected SpatialHelper spatial;
	
	[HideInInspector]
	public Vector3 targetPosition;
	protected Color targetColor;
	
	protected float lastTargetPositionTime;
	
	protected float lastThrustTime;
	
	protected Vector2 lastSector;
	
	protected float lastGroundRayTime;
	protected float groundRayInterval = 0.3f;
	protected float groundRayOffset = 1;
	protected float lastGroundHeight;
	protected float lastAvoidHeight;
	protected bool hasGround;
	
	public override void Initialize() {
		base.Initialize();
	}
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		
		events.Consume<CollisionEventArgs>("COLLISION_ENTER", CollisionEnter, register);
	}
	
	/// <summary>
	/// Only the first contact's normal is used as the direction to flee.
	/// </summary>
	protected void CollisionEnter(object sender, CollisionEventArgs args) {
		ContactPoint contact = args.Collision.contacts[0];
		
		Avoid(contact.normal.normalized);
	}
	
	/// <summary>
	/// The direction is turned by at most 45 degrees toward up, or toward down once targetPosition
	/// is above the band's top. The new goal lies that way from the creature, scaled by
	/// avoidDistance.
	/// </summary>
	protected void Avoid(Vector3 avoidDirection) {
		Range range = GroundRange;
		Vector3 axis = Vector3.up;
		if (range.IsValid && targetPosition.y > range.max)
			axis = Vector3.down;
		
		avoidDirection = Vector3.RotateTowards(avoidDirection, axis, 45f * Mathf.Deg2Rad, 0);
		
		targetPosition = Core.transform.position + avoidDirection.Multiply(avoidDistance);
		lastTargetPositionTime = Time.time;
		targetColor = Color.red;
		
		Core.ExecuteAction(avoidAction, avoidDirection);
	}
	
	/// <summary>
	/// With the default approachDistance of 8 to 12, the target is too close under 6 units, or when
	/// it is above the creature and within 5 units horizontally.
	/// </summary>
	protected bool IsTargetInAvoidRegion() {
		Vector3 diff = targets.WalkTo.transform.position - Core.transform.position;
		
		return diff.magnitude < approachDistance.min * 0.75f || (diff.y > 0 && Mathf.Abs(diff.x) < 5);
	}
	
	/// <summary>
	/// The lower bound sits groundDistance.min above the highest solid hit, and the upper bound
	/// sits groundDistance.max above the wide ground hit. A fresh value is written on each read.
	/// </summary>
	protected Range GroundRange {
		get {
			this._groundRange.min = lastAvoidHeight + groundDistance.min;
			this._groundRange.max = lastGroundHeight + groundDistance.max;
			return this._groundRange;
		}
	}
	
	private Range _groundRange = new Range();
	
	protected bool IsInsideGroundRegion() {
		if (!hasGround)
			return false;
		
		Range range = GroundRange;
		
		// An invalid range counts as inside, so a bad band never forces an avoid. No ground hit at
		// all counts as outside.
		return (!range.IsValid) || (targetPosition.y >= range.min && targetPosition.y <= range.max);
	}
	
	
	protected void CastGroundRay() {
		// The ray starts groundRayOffset to the side facing the target, so it probes the ground
		// the creature is moving toward.
		float dir = Mathf.Sign(targets.WalkTo.transform.position.x - Core.transform.position.x);
		
		Ray ray = new Ray(Core.transform.position + Vector3.right * groundRayOffset * dir, Vector3.down);
		
		RaycastHit[] hits = DebugViz.RaycastAll(ray, groundDistance.max, -5);
		// Hits are sorted highest point first, so the first solid hit is the nearest surface
		// below.
		Array.Sort(hits, (RaycastHit hit1, RaycastHit hit2) => -hit1.point.y.CompareTo(hit2.point.y));
		
		RaycastHit lastHit = new RaycastHit();
		RaycastHit ground = new RaycastHit();
		
		foreach (RaycastHit hit in hits) {
			if (hit.collider.isTrigger)
				continue;
			
			if (lastHit.transform == null)
				lastHit = hit;
			
			if (Relations.Is(hit.transform.gameObject, "Ground")) {
				// Only wide colliders, with x extent over 20, or bodies with a hinge joint count
				// as ground. Smaller Ground objects only raise the avoid height.
				if (hit.collider.bounds.extents.x > 20 || (hit.rigidbody != null && hit.rigidbody.hingeJoint != null)) {
					ground = hit;
					break;
				}
			}
		}
		
		hasGround = lastHit.transform != null;
		if (lastHit.transform != null) {
			lastAvoidHeight = lastHit.point.y;
		}
		else {
			// With no hit, both heights fall back to y - max - min. With the defaults 5 and 20
			// that is y - 25, which gives a band from y - 20 to y - 5.
			lastAvoidHeight = Core.transform.position.y - groundDistance.max - groundDistance.min;
		}
		
		if (ground.transform != null) {
			lastGroundHeight = ground.point.y;
		}
		else {
			lastGroundHeight = Core.transform.position.y - groundDistance.max - groundDistance.min;
		}
	}
	
	protected void ChooseNewTargetPosition() {
		if (targets.WalkTo == null)
			return;
		
		Vector3 diff = targets.WalkTo.transform.position - Core.transform.position;
		Vector3 position;
		// This is minus the sign of the gap, so positions land on the creature's side of the
		// target: a target to the right gives -1, a point left of it.
		float horizontal = -Mathf.Sign(diff.x);
		
		// Avoid horizontal position, target can shoot easily
		if (IsTargetInAvoidRegion()) {
			Avoid(Vector3.right * -Mathf.Sign(diff.x));
			return;
		}
		
		if (!IsInsideGroundRegion()) {
			// Keep minimum distance to ground
			if (Core.transform.position.y < lastAvoidHeight + groundDistance.min) {
				Avoid(Vector3.up);
				return;
			}
			
			if (Core.transform.position.y > lastGroundHeight + groundDistance.max) {
				Avoid(Vector3.down * 2);
				return;
			}
		}
		
		// When beyond approachDistance.max, the creature heads to approachDistance.min off the
		// target, at mid height of the band.
		if (diff.sqrMagnitude > approachDistance.max.Squared()) {
			position = new Vector3(
				targets.WalkTo.transform.position.x + approachDistance.min * horizontal,
				(lastAvoidHeight + groundDistance.min + lastGroundHeight + groundDistance.max) / 2
			);
		}
		else {
			// The loop runs at least once, because sector starts equal to lastSector. It draws an
			// integer 0 to 2 that differs from the last one, so the horizontal third changes each
			// time, while y flips between 0 and 1 to alternate the lower and upper half of the
			// band.
			Vector2 sector = lastSector;
			while (this.lastSector.x == sector.x)
				sector.x = UnityEngine.Random.Range(0, 3);
			sector.y = Mathf.Abs(sector.y - 1);
			this.lastSector = sector;
			
			position = new Vector3(
				targets.WalkTo.transform.position.x + approachDistance.ValueAt((sector.x + UnityEngine.Random.value) / 3) * horizontal,
				GroundRange.ValueAt((sector.y + UnityEngine.Random.value) / 2), 0
			);
		}
		
		targetPosition = position;
		lastTargetPositionTime = Time.time;
		targetColor = Color.blue;
	}
	
	protected void FixedUpdate() {
		if (!this.IsInitialized || targets.WalkTo == null)
			return;
		
		if (lastGroundRayTime + groundRayInterval < Time.time) {
			lastGroundRayTime = Time.time;
			
			CastGroundRay();
		}
		
		float diffX = targets.WalkTo.transform.position.x - Core.transform.position.x;
		float distanceX = Mathf.Abs(diffX);
		
		float targetPositionInterval = farUpdateInterval;
		
		// Near, unthreatened and inside the band, positions refresh on the slower
		// closeUpdateInterval (1.5 s by default) instead of every 0.5 s.
		if (distanceX < approachDistance.max && !IsTargetInAvoidRegion() && IsInsideGroundRegion()) {
			targetPositionInterval = closeUpdateInterval;
		}
		
		// The zero check makes the first step choose a position before any thrust.
		if (lastTargetPositionTime + targetPositionInterval < Time.time || targetPosition == Vector3.zero) {
			ChooseNewTargetPosition();
		}
		
		if (lastThrustTime + thrustInterval < Time.time) {
			Vector3 diff = targetPosition - Core.transform.position;
			
			// The thrust gets the full offset to targetPosition, not a normalized direction.
			Core.ExecuteAction(thrustAction, diff);
			
			lastThrustTime = Time.time;
		}
	}
}
