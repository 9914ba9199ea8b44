/*
 * Runs repeated proximity queries around the Core entity and delivers sorted lists of nearby
 * objects to registered callbacks. Requests whose identity filters are all indexed by StrangeIndex
 * go to a separate list and are answered from that index; all others share one physics overlap
 * sphere sized to the largest requested radius. A coroutine scheduler runs both searches after
 * fixed updates until no requests remain, and a target-update event can force an immediate search.
 * Each request remembers whether it last received an empty result, so empty arrays are sent once
 * per transition rather than every tick.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

public class ProximityHelper : WightHelper
{
	
	// -----------------------------------
	#region Sub Classes
	// -----------------------------------
	
	public struct NearObject
	{
		/// <summary>
		/// Squared distance from the Core position to the nearest point of the object's bounds
		/// (zero when the position is inside them).
		/// </summary>
		public float sqrDistance;
		public Transform transform;
		public IEnumerable<string> identities;
	}

	/// <summary>
	/// One registered query; it is a struct, so any change to a copy must be written back into its
	/// list to persist.
	/// </summary>
	protected struct ProximityRequest
	{
		public float radius, sqrRadius;
		public Action<NearObject[]> callback;
		public string[] identities; // Limiters
		/// <summary>
		/// Set after an empty result has been delivered so later empty searches stay silent;
		/// cleared when a non-empty result is sent.
		/// </summary>
		public bool emptyResult;
	}
	
	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Variables
	// -----------------------------------
	
	[Helper]
	protected LayerHelper layers;
	
	/// <summary>
	/// Frame divisor for periodic searches, chosen in Initialize within 1 to schedulerGroupCount.
	/// </summary>
	protected int schedulerGroup;
	protected int schedulerGroupCount = 1;
	protected List<ProximityRequest> proximityRequests = new List<ProximityRequest>();
	protected List<ProximityRequest> trackedRequests = new List<ProximityRequest>();
	/// <summary>
	/// Set by OnTargetUpdate so the next scheduler tick searches regardless of the frame divisor.
	/// </summary>
	protected bool forceUpdate;
	protected bool schedulerRunning;
	/// <summary>
	/// Covers only proximityRequests; tracked requests use their own radius against the index and
	/// never raise it.
	/// </summary>
	protected float biggestProximityRadius;
	
	/// <summary>
	/// Reused buffer of the last physics search, sorted nearest first.
	/// </summary>
	protected List<NearObject> nearObjects = new List<NearObject>(); // Result List
	
	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Properties
	// -----------------------------------
	
	public int TrackedObjects { get; protected set; }
	
	/// <summary>
	/// The scheduler loop ends when this reaches zero.
	/// </summary>
	public int RequestCount { get { return proximityRequests.Count + trackedRequests.Count; } }

	public float BiggestProximityRadius { get { return biggestProximityRadius; } }
	
	public int NearObjectCount {
		// Reflects the most recent RunObjectSearch.
		get { return nearObjects != null ? nearObjects.Count : 0; }
	}
	
	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Init & Setup
	// -----------------------------------
	
	public override void Initialize ()
	{
		// Random.Range with ints excludes the upper bound, so with schedulerGroupCount of 1 the
		// group is always 1 and every tick matches the frame test.
		this.schedulerGroup = UnityEngine.Random.Range(1, schedulerGroupCount + 1);
		
		base.Initialize();

		GlobalEvents.Bus.Consume<TargetUpdateEventArgs>("TARGET_UPDATE", OnTargetUpdate, true);
	}
	
	public override void Load ()
	{
		base.Load();
		
		// Restarts the scheduler for requests registered before this load.
		if (this.RequestCount > 0)
			Core.StartCoroutine(this.SearchScheduler ());
	}
	
	public override void Unload ()
	{
		base.Unload();

		// Clearing the flag lets a later Load or request start a new scheduler, since
		// SearchScheduler exits at once while the flag is set.
		this.schedulerRunning = false;
	}
	
	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Scheduler Logic
	// -----------------------------------
	
	public void RequestProximity(Action<NearObject[]> callback, float radius, string[] identities = null)
	{
		// An empty filter array registers nothing; null means no filter.
		if (identities != null && identities.Length == 0) return;

		var request = new ProximityRequest {
			radius = radius,
			sqrRadius = radius * radius,
			callback = callback,
			identities = identities,
		};

		// Only when every identity is indexed can StrangeIndex answer the request, so a partly
		// indexed filter falls back to the physics search.
		if (identities != null && identities.All(i => StrangeIndex.IsTracked(i))) {
			this.trackedRequests.Add(request);
			if (!this.schedulerRunning)
				Core.StartCoroutine(SearchScheduler());
			return;
		}
		
		this.proximityRequests.Add(request);
		if (radius > this.biggestProximityRadius)
			this.biggestProximityRadius = radius;
		
		// Start search scheduler if not started yet
		if (!this.schedulerRunning)
			Core.StartCoroutine(SearchScheduler());
	}

	/// <summary>
	/// A request is found by callback plus radius; only the first match is removed, so duplicates
	/// need one call each.
	/// </summary>
	public void CancelProximityRequest(Action<NearObject[]> callback, float radius)
	{
		var sqrRadius = radius * radius;
		var trackedIndex = this.trackedRequests.FindIndex(r => r.radius == radius && r.callback == callback);
		if (trackedIndex >= 0) {
			this.trackedRequests.RemoveAt(trackedIndex);
			return;
		}
		// List.Find returns a default struct with a null callback when nothing matches, which the
		// next check relies on.
		var request = this.proximityRequests.Find(r => r.sqrRadius == sqrRadius && r.callback == callback);
		if (request.callback != null) {
			this.proximityRequests.Remove(request);
			if (radius == this.biggestProximityRadius) {
				// Recomputes the largest remaining radius from squared radii, e.g. radii 3 and 5
				// with 5 cancelled gives sqrt(9) = 3.
				if (this.proximityRequests.Count > 0)
					this.biggestProximityRadius = Mathf.Sqrt(this.proximityRequests.Select(r => r.sqrRadius).Max());
				else
					this.biggestProximityRadius = 0f;
			}
		}
	}
	
	/// <summary>
	/// Only physics requests are checked; a target with a rigidbody inside a request's radius and
	/// matching its filter forces a search on the next tick.
	/// </summary>
	protected void OnTargetUpdate(object sender, TargetUpdateEventArgs args)
	{
		if (args.Target.rigidbody == null || Core == null)
			return;

		var sqrDist = (args.Target.transform.position - Core.transform.position).sqrMagnitude;
		var targetIdentities = Relations.IdentitiesOf(args.Target);
		foreach (var req in this.proximityRequests) {
			if (sqrDist > req.sqrRadius)
				continue;
			
			if (req.identities == null || req.identities.Intersect(targetIdentities).Any()) {
				this.forceUpdate = true;
				break;
			}
		}
	}
	
	/// Search for objects near the entity around the actual requested rate, distributed over multiple frames.
	protected IEnumerator SearchScheduler()
	{
		// Guards against a second scheduler when StartCoroutine is called while one is already
		// looping.
		if (this.schedulerRunning)
			yield break;
		this.schedulerRunning = true;

		while (true) {
			yield return new WaitForFixedUpdate();

			if (this.RequestCount == 0)
				break;

			// A request added after the loop ends starts a new scheduler through RequestProximity.
			if (Time.frameCount % this.schedulerGroup == 0 || this.forceUpdate) {
				this.forceUpdate = false;
				this.RunObjectSearch();
				this.RunObjectSearch3();
			}
		}

		this.schedulerRunning = false;
	}
	
	/// <summary>
	/// One overlap sphere at the largest radius serves every physics request; each request then
	/// takes a prefix of the sorted list.
	/// </summary>
	protected void RunObjectSearch()
	{
		if (this.proximityRequests.Count == 0)
			return;

		Collider[] colliders;
		if (biggestProximityRadius == 0) {
			colliders = new Collider[0];
		} else {
			colliders = Physics.OverlapSphere(Core.transform.position, this.biggestProximityRadius, this.layers.DefaultActionMask);
		}
	
		// Gather near objects

		this.nearObjects.Clear();
		foreach (var collider in colliders) {
			// Results are keyed by physics root, so an object with several colliders can appear
			// once per collider.
			var obj = collider.PhysicsRoot();
			if (obj == Core.gameObject)
				continue;

			var identities = Relations.IdentitiesOf(obj);
			// Objects whose first identity matches the default identity are treated as
			// unclassified and skipped.
			if (Relations.Compare(identities.FirstOrDefault(), Relations.defaultIdentity))
				continue;

			var sqrDist = collider.bounds.SqrDistance(Core.transform.position);
			this.nearObjects.Add(new NearObject {
				sqrDistance = sqrDist,
				transform = obj.transform,
				identities = identities
			});
		}

		if (this.nearObjects.Count == 0) {
			for (var i = 0; i < this.proximityRequests.Count; i++) {
				this.ProcessEmpty(i);
			}
			return;
		}

		// Get the closest first
		this.nearObjects.Sort((NearObject x, NearObject y) => x.sqrDistance.CompareTo(y.sqrDistance));

		// Because the list is sorted ascending, the in-radius objects form a prefix: squared
		// distances 1, 4, 9 with radius 2 (sqrRadius 4) give count 2, since only values greater
		// than sqrRadius stop the scan.
		for (var i = 0; i < this.proximityRequests.Count; i++) {
			var req = this.proximityRequests[i];

			// Count the ones in radius
			int count;
			for (count = 0; count < this.nearObjects.Count; count++) {
				var obj = this.nearObjects[count];
				if (obj.sqrDistance > req.sqrRadius)
					break;
			}
			if (count == 0) {
				this.ProcessEmpty(i);
				continue;
			}

			// Find the objects with the given identities
			NearObject[] result;
			if (req.identities == null) {
				// No filter. Copy range.
				result = new NearObject[count];
				for (var j = 0; j < count; j++)
					result[j] = this.nearObjects[j];
			} else {
				// Find objects that have one of the given identities
				var objList = new List<NearObject>();
				// An object passes if any of its identities matches any requested identity under
				// Relations.Compare.
				for (var j = 0; j < count; j++) {
					var found = false;
					foreach (var queried in req.identities) { // Get one of the required identities
						foreach (var identifier in this.nearObjects[j].identities) {
							if (Relations.Compare(queried, identifier)) {
								found = true;
								break;
							}
						}
						if (found)
							break;
					}
					if (found)
						objList.Add(this.nearObjects[j]);
				}
				result = objList.ToArray();
			}
			
			// Check if there are any left
			if (result.Length == 0) {
				this.ProcessEmpty(i);
				continue;
			}
			
			// Send result
			if (req.emptyResult) {
				req.emptyResult = false;
				this.proximityRequests[i] = req;
			}
			
			req.callback(result);
		}
	}

	/// <summary>
	/// Answers tracked requests from StrangeIndex, which is queried by x range first; exact
	/// distance is then taken as the minimum over the object's collider bounds.
	/// </summary>
	protected void RunObjectSearch3()
	{
		if (this.trackedRequests.Count == 0)
			return;
		
		var pos = Core.transform.position;
		for (var i = 0; i < this.trackedRequests.Count; i++) {
			var req = this.trackedRequests[i];

			// trackedResult is static and shared by every instance; it is cleared per request and
			// each callback receives its own array copy.
			trackedResult.Clear();
			foreach (var obj in StrangeIndex.SharedInstance.Find(pos.x - req.radius, pos.x + req.radius, req.identities)) {
				if (obj.Target == Core.transform)
					continue;

				var sqrDist = float.MaxValue;
				foreach (var col in obj.Colliders) {
					var s = col.bounds.SqrDistance(pos);
					if (s < sqrDist)
						sqrDist = s;
				}
				if (sqrDist > req.sqrRadius)
					continue;
				
				trackedResult.Add(new NearObject {
					sqrDistance = sqrDist,
					transform = obj.Target,
					identities = Relations.IdentitiesOf(obj.Target.gameObject)
				});
			}

			// The first empty search still falls through and delivers an empty array; later empty
			// ones skip the callback until a non-empty result clears the flag.
			if (trackedResult.Count == 0) {
				if (req.emptyResult)
					continue;
				
				req.emptyResult = true;
				trackedRequests[i] = req;
			} else if (req.emptyResult) {
				req.emptyResult = false;
				trackedRequests[i] = req;
			}

			trackedResult.Sort((NearObject a, NearObject b) => a.sqrDistance.CompareTo(b.sqrDistance));
			req.callback(trackedResult.ToArray());
		}
	}
	
	/// <summary>
	/// One shared zero-length array is handed to every empty callback.
	/// </summary>
	protected static NearObject[] EmptyResult = new NearObject[0];
	protected static List<NearObject> trackedResult = new List<NearObject>();
	protected void ProcessEmpty(int index)
	{
		var req = this.proximityRequests[index];
		if (req.emptyResult)
			return;
		
		// The request is a struct, so the changed emptyResult flag is written back into the list,
		// before the callback runs as the callback may change the list.
		req.emptyResult = true;
		this.proximityRequests[index] = req;
		req.callback(EmptyResult);
	}
	
	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Object Finding
	// -----------------------------------
	
	public Collider[] FindObjects(float radius)
	{
		return FindObjects(radius, null);
	}
	
	public Collider[] FindObjects(float radius, Predicate<StrangeObject> match)
	{
		Collider[] colliders = Physics.OverlapSphere(Core.transform.position, radius, this.layers.DefaultActionMask);

		// Keeps colliders whose physics root is not Core, carries a StrangeObject, and passes the
		// optional predicate.
		colliders = Array.FindAll<Collider>(colliders, (Collider collider) => {
			var obj = collider.PhysicsRoot();
			if (obj == Core.gameObject)
				return false;

			var component = obj.GetComponent<StrangeObject>();
			if (component == null)
				return false;

			if (match != null && !match(component))
				return false;

			return true;
		});

		return colliders;
	}
	
	public GameObject FindClosestObject(float radius)
	{
		return FindClosestObject(radius, null);
	}
	
	public GameObject FindClosestObject(float radius, Predicate<StrangeObject> match)
	{
		Collider[] objects = FindObjects(radius, match);
		if (objects.Length == 0)
			return null;

		GameObject closestObject = null;
		float closestDist = Single.MaxValue;
		foreach (Collider col in objects) {
			// Distance is measured from the collider's GameObject position, not its bounds, while
			// the root object is what gets returned.
			float currentDist = (col.gameObject.transform.position - Core.transform.position).sqrMagnitude;
            if (currentDist < closestDist) {
                closestDist = currentDist;
                closestObject = col.PhysicsRoot();
            }
		}

		return closestObject;
	}
	
	/// <returns>The PhysicsRoot of the collider, not the collider's gameObject.</returns>
	public GameObject FindClosest(float radius, string identity)
	{
		// A null or empty identity returns null without searching.
		if (String.IsNullOrEmpty(identity))
			return null;

		return FindClosest(radius, new string[] {identity});
	}
	
	public GameObject FindClosest(float radius, string[] identities)
	{
		if (identities == null || identities.Length == 0)
			return null;

		return FindClosestObject(radius, obj => {
			var targetIdentities = Relations.IdentitiesOf(obj.gameObject);

			foreach (var query in identities) {
				// Matches if any queried identity is among the target's identities under
				// Relations.Comparer.
				bool match = targetIdentities.Contains(query, Relations.Comparer);
				if (match)
					return true;
			}

			return false;
		});
	}

	// -----------------------------------
	#endregion
}
