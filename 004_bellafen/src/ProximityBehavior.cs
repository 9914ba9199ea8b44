/*
 * Tracks nearby objects that match the relation identities and fires enter, stay and exit actions
 * for them. Enabling the behavior registers ProcessProximity with the proximity helper for objects
 * within maxDistance. Each callback removes tracked transforms that are missing or no longer
 * visible, calling Lose and onExit. It then adds new objects that are fast and visible enough,
 * calling Discover and onEnter. FixedUpdate runs onStay for tracked transforms, and OnDisable
 * cancels the request and calls exit for every remaining entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ProximityBehavior : WightBehavior {
	public string relation;
	public float maxDistance;
	public SpatialHelper.SightConfig sight;
	public SpatialHelper.SightConfig targetSight;
	public float minVelocity;
	public bool onlyCollisionCourse;
	
	[WightAction]
	public string onEnter;
	[WightAction]
	public string onStay;
	public float stayInterval;
	public float stayMinDistance;
	[WightAction]
	public string onExit;
	
	public DiscoveryConfig target;
	
	/// <summary>
	/// Shared by ProcessProximity, FixedUpdate and OnDisable; a transform is in this list exactly
	/// between its onEnter and onExit.
	/// </summary>
	protected List<Transform> tracked = new List<Transform>();
	/// <summary>
	/// One timestamp serves all tracked transforms, so at most one onStay runs per stayInterval,
	/// not one per target; with stayInterval 0 it still runs at most once per frame.
	/// </summary>
	protected float lastStayTime;
	
	[Helper]
	protected ProximityHelper proximity;
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected LayerHelper layers;
	[Helper]
	protected TargetHelper targets;
	
	
	protected override void OnComponentEnable() {
		base.OnComponentEnable();
		
		RegisterRequest();
	}
	
	protected void RegisterRequest() {
		proximity.RequestProximity(ProcessProximity, maxDistance, Relations.SplitIdentities(relation));
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		
		if(!IsInitialized)
			return;
		
		// Passes the same delegate and maxDistance that RegisterRequest used.
		proximity.CancelProximityRequest(ProcessProximity, maxDistance);
		foreach(Transform tf in tracked) {
			// Destroyed objects compare equal to null in Unity, so they get no Lose or onExit
			// here.
			if(!tf)
				continue;
			targets.Lose(tf.gameObject, target);
			if(!string.IsNullOrEmpty(onExit))
				Core.ExecuteAction(onExit, this, (object)tf.gameObject);
		}
		tracked.Clear();
	}
	
	protected void FixedUpdate() {
		// Iterates a copy so an action that changes tracked does not break the enumeration.
		foreach(Transform tf in tracked.ToArray()) {
			if(!string.IsNullOrEmpty(onStay) && lastStayTime + stayInterval < Time.time && tf != null) {
				// A stayMinDistance of 0 disables the check; otherwise squared distances are
				// compared, e.g. 2 skips targets with sqrMagnitude under 4.
				if(stayMinDistance != 0 && (tf.transform.position-Core.transform.position).sqrMagnitude < stayMinDistance*stayMinDistance)
					continue;
				lastStayTime = Time.time;
				Core.ExecuteAction(onStay, this, (object)tf.gameObject);
			}
		}
	}
	
	
	/// <summary>
	/// Both directions must hold: this wight sees the target with sight, and the target sees the
	/// wight with targetSight. With onlyCollisionCourse, a target that has a rigidbody must also be
	/// on a crossing path; one without a rigidbody always passes.
	/// </summary>
	public bool IsVisible(ProximityHelper.NearObject info) {
		return spatial.IsVisible(maxDistance, sight, info.transform, info.sqrDistance)
		    && SpatialHelper.IsVisible(info.transform, maxDistance, targetSight, Core.transform, info.sqrDistance)
		    && (!onlyCollisionCourse || info.transform.rigidbody == null || SpatialHelper.WillCross(Core.transform, info.transform.rigidbody));
	}
	
	protected void ProcessProximity(ProximityHelper.NearObject[] near) {
		// Copied because entries are removed inside the loop.
		foreach(Transform t in tracked.ToArray()) {
			Transform tf = t; // closure
			ProximityHelper.NearObject no = near.FirstOrDefault(n => n.transform == tf);
			// No matching entry in this update, or a failed visibility test, ends tracking.
			if(no.transform == null || !IsVisible(no)) {
				tracked.Remove(tf);
				if(tf != null)
					targets.Lose(tf.gameObject, target);
				if(tf != null && !string.IsNullOrEmpty(onExit))
					Core.ExecuteAction(onExit, this, (object)tf.gameObject);
			}
		}
		
		// Compared squared, e.g. minVelocity 0.5 gives 0.25; objects without a rigidbody skip this
		// filter.
		float min = minVelocity*minVelocity;
		foreach(ProximityHelper.NearObject no in near) {
			if(tracked.Contains(no.transform))
				continue;
			
			Rigidbody rb = no.transform.rigidbody;
			if(rb != null && rb.velocity.sqrMagnitude < min)
				continue;
			
			if(!IsVisible(no))
				continue;
			
			tracked.Add(no.transform);
			
			// The object becomes a target only when the config uses it for walking to or looking
			// at.
			if(target.useForWalkTo || target.useForLookAt)
				targets.Discover(no.transform.gameObject, target, false);
			
			if(!string.IsNullOrEmpty(onEnter))
				Core.ExecuteAction(onEnter, this, (object)no.transform.gameObject);
		}
	}
}
