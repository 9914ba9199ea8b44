/*
 * Applies a punch from a set of spheres placed around the Core entity: each sphere's overlap hits
 * are reduced to distinct physics roots other than Core, then force and hurt are applied to them.
 * In single-shot mode an alreadyHit set stops an object from being hit twice, within one call or
 * across calls that share the set; continuous mode ignores it, records into newHits and uses
 * ForceMode.Force instead of Impulse. The total strength is split across every dynamic rigidbody
 * hit, and the outcome of every hit is folded into PunchResult flags.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

public class PunchHelper : WightHelper
{
	// -----------------------------------
	#region Interfaces
	// -----------------------------------

	public interface IPunchAction
	{
		/// <summary>
		/// Describes an action that triggers a punch through these spheres.
		/// </summary>
		string Type {get;}
		WightChannelType Channels { get; }
		float TimeToAction {get;}
		BasicPunchSphere[] Spheres {get;}
	}

	// -----------------------------------
	#endregion

	// -----------------------------------
	#region Subclasses
	// -----------------------------------
	
	[Serializable]
	public class BasicPunchSphere
	{
		/// <summary>
		/// Offset from Core, turned into a world position through SpatialHelper.HorizontalPosition.
		/// </summary>
		public Vector3 position;
		/// <summary>
		/// Scaled through SpatialHelper.ApplyScale before the overlap test.
		/// </summary>
		public float radius;
	}
	
	[Serializable]
	public class PunchSphere : BasicPunchSphere
	{
		/// <summary>
		/// Multiplier on the base strength passed to SpherePunch.
		/// </summary>
		public float strength;
		/// <summary>
		/// Combined with the base direction through Multiply.
		/// </summary>
		public Vector3 direction;
	}
	
	// -----------------------------------
	#endregion

	// -----------------------------------
	#region Variables
	// -----------------------------------

	[Helper]
	protected SpatialHelper spatial;

	[Helper]
	protected LayerHelper layers;
	
	[Helper]
	protected GroundingHelper grounding;

	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Spheres
	// -----------------------------------

	public static Vector3 LowestPoint(PunchHelper.BasicPunchSphere[] spheres)
	{
		// Picks the sphere with the lowest bottom (y minus radius): y 1 radius 0.5 gives 0.5, y
		// 0.8 radius 0.2 gives 0.6, so the first wins; an empty array yields Vector3.zero.
		BasicPunchSphere sphere = null;
		foreach (var punchSphere in spheres) {
			if (sphere == null || sphere.position.y - sphere.radius > punchSphere.position.y - punchSphere.radius)
				sphere = punchSphere;
		}
		if (sphere == null)
			return Vector3.zero;
		return sphere.position + Vector3.down * sphere.radius;
	}

	// Always call with either alreadyHit or both newHits.
	public PunchResult SpherePunch(float baseStrength, Vector3 baseDirection, HurtType hurtType, BasicPunchSphere[] spheres,
		HashSet<GameObject> alreadyHit,
		bool ignoreGround = false, List<GameObject> newHits = null, bool debugPunchSpheres = true,
		bool continuous = false)
	{
		
		// A fresh set only prevents duplicates within this call; continuous mode drops the set so
		// every call can hit the same objects again.
		if (!continuous && alreadyHit == null)
			alreadyHit = new HashSet<GameObject>();
		else if (continuous) {
			alreadyHit = null;
			if (newHits == null)
				newHits = new List<GameObject>();
		}

		var result = PunchResult.NoHit;
		var colliders = new GameObject[spheres.Length][];
		var punchedCount = 0;

		// Check for collisions on spheres
		for (var i = 0; i < spheres.Length; i++) {
			var sphere = spheres[i];
			
			var spherePos = Core.transform.position + spatial.HorizontalPosition(sphere.position);
			var scaledRadius = spatial.ApplyScale(sphere.radius);
			var hits = Physics.OverlapSphere(spherePos, scaledRadius, layers.DefaultActionMask);
			if (debugPunchSpheres)
				DebugViz.Sphere(spherePos, scaledRadius, Color.magenta, 1f);

			if (hits.Length == 0)
				continue;

			// Rewrite response array
			var validColliders = hits.Select(coll => coll.PhysicsRoot())
				.Where(go => go != Core.gameObject)
				.Distinct();
			// Excluding earlier hits here means a shared set suppresses repeat hits across calls.
			if (alreadyHit != null)
				validColliders = validColliders.Except(alreadyHit);
			colliders[i] = validColliders.ToArray();

			if (colliders[i].Length == 0)
				continue;
			
			// Add to already hit list
			foreach (var obj in colliders[i]) {
				if (alreadyHit != null)
					alreadyHit.Add(obj);
				if (newHits != null)
					newHits.Add(obj);
			}
		}

		// Counts dynamic rigidbodies across the whole hit set, including objects from earlier
		// calls that shared alreadyHit.
		punchedCount = ((IEnumerable<GameObject>)alreadyHit ?? newHits).Where(hit => hit != null &&
			hit.rigidbody != null && !hit.rigidbody.isKinematic).Count();

		// Add up velocity to each colliding sphere which has its own force/strength
		for (var i = 0; i < spheres.Length; i++) {
			if (colliders[i] == null || colliders[i].Length == 0)
				continue;
			
			var sphere = spheres[i];
			
			var direction = baseDirection;
			var strength = baseStrength;
			if (sphere is PunchSphere) {
				var ps = sphere as PunchSphere;
				direction = ps.direction.Multiply(baseDirection);
				strength *= ps.strength;
			}
			
			var velocityPerHit = direction.normalized * strength;
			float factor = 1f;

			// Punch each found object
			velocityPerHit /= punchedCount;
			foreach (var col in colliders[i]) {
				var r = col.rigidbody;
				if (r != null && !r.isKinematic && (!ignoreGround || col != grounding.Ground)) {
					// Hits a rigidbody and is not the ground plane (that's included in the Detectables layer, but we don't want to know that in IsHarmful)
					result |= PunchResult.HitRigidbodies;
					
					// Remove velocities for nice punch
					if (!Relations.Is(Core.gameObject, "Player"))
						r.velocity = Vector3.zero;
					
					// Apply force
					var strobj = r.GetComponent<StrangeObject>();
					if (strobj != null)
						factor = strobj.punchStrengthFactor;
					else
						factor = 1;
					var spherePos = Core.transform.position + spatial.HorizontalPosition(sphere.position);
					// Force is applied at the point of the body's bounds nearest the sphere
					// centre, so off-centre hits also add torque.
					var closestPoint = r.ClosestPointOnBounds(spherePos);
					r.AddForceAtPosition(velocityPerHit * factor, closestPoint, 
			            continuous ? ForceMode.Force : ForceMode.Impulse);

					// Briefly ignores collisions between Core and such targets, as decided by
					// Relations.Is, unless Core is a Player.
					if (Relations.Is(r.gameObject, "Small", "Fenlight") && !Relations.Is(Core.gameObject, "Player"))
						IgnoreCollision.For(Core.rigidbody, r, 0.5f);
				}
				else if (col.collider != null && col.collider.isTrigger) {
					// Hits a trigger collider
					result |= PunchResult.HitTriggers;
				}
				else {
					// Hits a regular collider
					result |= PunchResult.HitColliders;
				}
				
				// Hurting
				var hurtResponse = Hurt.Apply(Core, col, hurtType);
				if (hurtResponse.IsSet(HurtResponse.Hurting))
					result |= PunchResult.HitHurt;
				if (hurtResponse.IsSet(HurtResponse.Critical))
					result |= PunchResult.HitHurtCritical;
				if (hurtResponse.IsSet(HurtResponse.DropItem))
					result |= PunchResult.DropWeapon;
				if (hurtResponse.IsSet(HurtResponse.BreakItem))
					result |= PunchResult.BreakWeapon;
			}
		}
		
		return result;
	}

	// -----------------------------------
	#endregion
}
