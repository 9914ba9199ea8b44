/*
 * Fires configured actions as objects of given relations come near, stay near and leave. Every
 * checkInterval, UpdateObject first drops config matches that are now too far or off the action
 * layers, firing onExit. Then CheckObjects scans for new objects and TrackObject adds matches,
 * firing onEnter. Between checks, each FixedUpdate offers every tracked pair to TriggerOnStay. The
 * tracked map, from object to its matched configs, is the shared state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class OldProximityBehavior : WightBehavior {
	[Serializable]
	public class ProximityConfig {
		public string relation;
		public float maxDistance;
		public float minVelocity;
		public bool onlyCollisionCourse;
		public string onEnter;
		public string onStay;
		public string onExit;
		public float stayInterval;
		public float stayMinDistance;
		
		[HideInInspector]
		public float lastStayTime;
	}
	
	public ProximityConfig[] config;
	public float checkInterval = 1;
	
	[Helper]
	protected ProximityHelper proximity;
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected LayerHelper layers;
	
	protected float lastCheckTime;
	
	protected Dictionary<GameObject, List<ProximityConfig>> tracked = new Dictionary<GameObject, List<ProximityConfig>>();
	
	protected void FixedUpdate() {
		if (!IsInitialized)
			return;
		
		if (Time.time > lastCheckTime + checkInterval) {
			lastCheckTime = Time.time;
			UpdateObject();
			
			CheckObjects();
		}
		
		foreach (KeyValuePair<GameObject, List<ProximityConfig>> pair in tracked) {
			// Call actions in given interval
			foreach (ProximityConfig singleConfig in pair.Value) {
				if (!string.IsNullOrEmpty(singleConfig.onStay))
					TriggerOnStay(pair.Key, singleConfig);
			}
		}
	}
	
	protected void TriggerOnStay(GameObject obj, ProximityConfig config) {
		if (config.stayInterval > 0) {
			if (config.lastStayTime + config.stayInterval > Time.time)
				return;
			config.lastStayTime = Time.time;
		}
		
		// onStay is skipped while the object is closer than stayMinDistance, compared squared.
		if (config.stayMinDistance > 0) {
			float dist = (obj.transform.position - Core.transform.position).sqrMagnitude;
			
			if (dist < config.stayMinDistance * config.stayMinDistance)
				return;
		}
		
		Core.ExecuteAction(config.onStay, obj);
	}

	protected void CheckObjects() {
		// The scan radius is the largest maxDistance among configs with a relation. If none is
		// positive, nothing is searched.
		float maxDistance = 0;
		List<string> relations = new List<string>();
		
		foreach (var config in this.config) {
			if (string.IsNullOrEmpty(config.relation))
				continue;
			
			if (config.maxDistance > maxDistance)
				maxDistance = config.maxDistance;
			
			relations.Add(config.relation);
		}
		
		if (maxDistance == 0)
			return;
		
		Collider[] objects = proximity.FindObjects(maxDistance);
		
		foreach (Collider collider in objects) {
			GameObject obj = collider.PhysicsRoot();
			IEnumerable<string> identities = Relations.IdentitiesOf(obj, relations);
			
			if (!identities.Any())
				continue;
			
			TrackObject(obj, identities);
		}
		
		// Remove disappeared objects
		var newDict = new Dictionary<GameObject, List<ProximityConfig>>();
		foreach (KeyValuePair<GameObject, List<ProximityConfig>> pair in tracked) {
			if (pair.Key != null)
				newDict[pair.Key] = pair.Value;
		}
		tracked = newDict;
	}
	
	protected void TrackObject(GameObject obj, IEnumerable<string> idents) {
		float dist = (obj.transform.position - Core.transform.position).sqrMagnitude;
		
		// Check all configs that fit on object and start tracking
		foreach (ProximityConfig config in this.config) {
			// Configs already matched for this object are not re-entered, so onEnter fires once
			// per object and config.
			if (tracked.ContainsKey(obj) && tracked[obj].Contains(config))
				continue;
			
			if (idents.Contains(config.relation, Relations.Comparer)) {
				if (dist > config.maxDistance * config.maxDistance)
					continue;
				
				// Check velocity
				if (obj.rigidbody.velocity.sqrMagnitude < config.minVelocity * config.minVelocity)
					continue;
				
				// Check if the direction is heading us
				if (config.onlyCollisionCourse) {
					SpatialHelper.Location currentLocation = spatial.LocationOf(obj.transform);
					// The object's position is projected far along its velocity. It is kept only
					// if that far point falls in the location reverseLoc pairs with its current
					// one.
					SpatialHelper.Location futureLocation = spatial.LocationOf(obj.transform.position + 10000000 * obj.rigidbody.velocity);
					
					if (SpatialHelper.reverseLoc[currentLocation] != futureLocation)
						continue;
				}
				
				if (!tracked.ContainsKey(obj) || !tracked[obj].Contains(config)) {
					// Add configs to tracked objects
					if (!tracked.ContainsKey(obj))
						tracked[obj] = new List<ProximityConfig>();
					tracked[obj].Add(config);
					
					// Trigger onEnter
					if (!string.IsNullOrEmpty(config.onEnter))
						Core.ExecuteAction(config.onEnter, obj);
				}
			}
		}
	}
	
	protected void UpdateObject() {
		foreach (GameObject obj in tracked.Keys.ToArray()) {
			float dist = float.MaxValue;
			
			// A destroyed object keeps dist at float.MaxValue. The distance test then
			// short-circuits before obj.layer is read, and every config is lost.
			if (obj && obj.transform)
				dist = (obj.transform.position - Core.transform.position).sqrMagnitude;
			
			foreach (ProximityConfig config in tracked[obj].ToArray()) {
				if (dist > config.maxDistance * config.maxDistance || (((1 << obj.layer) & layers.DefaultActionMask) == 0)) {
					LostObject(obj, config);
					
					continue;
				}
			}
		}
	}

	protected void LostObject(GameObject obj, ProximityConfig config) {
		// Trigger onExit of the lost config
		if (!string.IsNullOrEmpty(config.onExit))
			Core.ExecuteAction(config.onExit, obj);
		
		tracked[obj].Remove(config);
		
		// An object with no configs left is removed, so each key in tracked holds at least one
		// config.
		if (!tracked[obj].Any())
			tracked.Remove(obj);
	}
}
