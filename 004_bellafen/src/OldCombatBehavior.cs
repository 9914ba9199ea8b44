using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using static PunchHelper;


/// <summary>
/// Watches nearby moving bodies, predicts where each will be after a punch's lead time, and fires
/// the first punch whose spheres the prediction hits.
/// </summary>
public class OldCombatBehavior : WightBehavior {
	[Serializable]
	public class ActionAdapter : IPunchAction {
		public string type;
		public float timeToAction;
		public BasicPunchSphere[] spheres;
		
		[NonSerialized]
		public WightChannelType channels;
		
		public string Type { get { return type; } }
		public WightChannelType Channels { get { return channels; } }
		public float TimeToAction { get { return timeToAction; } }
		public PunchHelper.BasicPunchSphere[] Spheres { get { return spheres; } }
	}
	
	protected struct MaxVelocity {
		public string identity;
		public float velocity;
		
		public MaxVelocity(string id, float vel) {
			identity = id;
			velocity = vel;
		}
	}
	
	/// <summary>
	/// Kept in the dictionary as a struct, so every change must be written back with
	/// targetData[key] = data.
	/// </summary>
	protected struct TargetData {
		public Rigidbody rigidbody;
		public Vector2 lastVelocity;
		public Vector2 previousVelocity; // lastVelocity of the step before
		public float maxVelocity;
		
		public bool ignore;
		
		public bool visible; // currently visible
		/// <summary>
		/// Cleared after each proximity pass and set again for every object still near. An entry
		/// still false on the next pass is dropped.
		/// </summary>
		public bool seen; // not removed since last check
	}
	
	public float reloadTime;
	public float maxDistance = 30;
	
	public string[] punches;
	public ActionAdapter[] otherActions;
	
	public float punchReloadTime = 3f; // 2-3 should be ok
	
	public string[] relations;
	
	public SpatialHelper.SightConfig sight;
	
	public bool triggerWhenTooFast;
	
	public float minVelocity;
	
	protected float defaultMaxVelocity = 16;
	/// <summary>
	/// Speed caps by identity. The first identity matching an entry wins, so order counts.
	/// Unmatched bodies use defaultMaxVelocity.
	/// </summary>
	protected MaxVelocity[] maxVelocities = new MaxVelocity[] {
		new MaxVelocity("NPC", 16),
		new MaxVelocity("Player", 16),
		new MaxVelocity("Small", 60),
		new MaxVelocity("Big", 20),
		new MaxVelocity("Fenlight", 18),
		new MaxVelocity("Critter", 20)
	};
	protected float maxXAcceleration = 10;
	
	protected Dictionary<Transform, TargetData> targetData = new Dictionary<Transform, TargetData>();
	
	protected bool isRegistered;
	
	[Helper]
	protected ProximityHelper proximity;
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected ActionHelper actions;
	
	protected List<IPunchAction> punchActions;
	
	public float timingErrorMin = 0f;
	public float timingErrorMax = 0f;
	public float ignoreChance;
	
	public DiscoveryConfig target;
	
	[Helper]
	protected TargetHelper targets;
	
	/// <summary>
	/// Per-action cooldown end times. An entry is removed once its time has passed.
	/// </summary>
	protected Dictionary<IPunchAction, float> reloadUntil = new Dictionary<IPunchAction, float>();
	
	protected float lastPunchTime = float.MinValue;
	
	public bool debug;
	
	
	protected override void OnComponentEnable() {
		base.OnComponentEnable();
		
		ownMaxVelocity = FindMaxVelocity(Relations.IdentitiesOf(Core.gameObject));
		
		currentTimingError = UnityEngine.Random.Range(timingErrorMin, timingErrorMax);
	}
	
	public override void Load() {
		base.Load();
		
		// Built only once. Later loads reuse the list, so changes to punches or otherActions after
		// the first load are not picked up.
		if (punchActions == null) {
			punchActions = new List<IPunchAction>();
			
			foreach (string punchType in punches) {
				IWightAction act = actions.FindAction(punchType);
				if (act != null) {
					if (act is IPunchAction)
						punchActions.Add(act as IPunchAction);
					else
						Log.Debug ("Punch action " + act.Type + " must be a PunchAction!");
				}
				else
					Log.Debug ("Punch action " + punchType + " not found!");
			}
			// An adapter whose action is not found is dropped without a log.
			foreach (ActionAdapter adapter in otherActions) {
				IWightAction act = actions.FindAction(adapter.type);
				if (act != null) {
					adapter.channels = act.Channels;
					punchActions.Add(adapter);
				}
			}
			
			// Sorted by shortest lead time, so in FixedUpdate quicker actions are tried first and
			// the first hit wins.
			punchActions.Sort((IPunchAction x, IPunchAction y) => x.TimeToAction.CompareTo(y.TimeToAction));
		}
		
		// Proximity is only requested when there is something to fire.
		if (punchActions.Count > 0)
			RegisterProximity();
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		
		CancelProximity();
		
		// Releases each target handed to the target helper. Entries whose transform is already
		// destroyed are skipped.
		foreach (KeyValuePair<Transform, TargetData> data in targetData) {
			if (data.Key == null)
				continue;
			
			targets.Lose(data.Key.gameObject, target);
		}
		targetData.Clear();
	}
	
	protected void RegisterProximity() {
		if (!isRegistered) {
			isRegistered = true;
			
			proximity.RequestProximity(ProcessProximity, maxDistance, relations);
		}
	}
	
	protected void CancelProximity() {
		if (isRegistered) {
			isRegistered = false;
			
			proximity.CancelProximityRequest(ProcessProximity, maxDistance);
		}
	}
	
	
	protected float currentTimingError;
	protected Vector2 lastOwnVelocity;
	protected float ownMaxVelocity;
	
	protected void FixedUpdate() {
		if (!IsLoaded)
			return;
		
		// Update own data
		Vector2 previousOwnVelocity = lastOwnVelocity;
		lastOwnVelocity = Core.rigidbody.velocity;
		
		// Own velocity is stored before this exit, so it stays one step old even while nothing is
		// tracked.
		if (targetData.Count == 0)
			return;
		
		// Update target data
		Transform[] targets = targetData.Keys.ToArray();
		foreach (Transform target in targets) {
			// Ignored targets keep their stale velocity and visibility; the ignore flag keeps them
			// out of the punch search below.
			if (target == null || targetData[target].rigidbody == null || targetData[target].ignore)
				continue;
			
			TargetData data = targetData[target];
			
			data.previousVelocity = data.lastVelocity;
			data.lastVelocity = data.rigidbody.velocity;
			
			bool wasVisible = data.visible;
			
			data.visible = spatial.IsVisible(maxDistance, sight, target);
			
			if (this.target.useForWalkTo || this.target.useForLookAt) {
				// lose target, rediscover / restore target?
				if (!wasVisible && data.visible)
					this.targets.Discover(target.gameObject, this.target, false);
				else if (wasVisible && !data.visible)
					this.targets.Lose(target.gameObject, this.target);
			}
			
			targetData[target] = data;
		}
		
		// Do not attack when attacking
		if (lastPunchTime + reloadTime > Time.time)
			return;
		
		Vector2 ownVelocity = Core.rigidbody.velocity;
		
		foreach (IPunchAction action in punchActions) {
			// Skip punch when it is not loaded yet
			if (reloadUntil.ContainsKey(action)) {
				if (reloadUntil[action] > Time.time)
					continue;
				else
					reloadUntil.Remove(action);
			}
			
			// @NOTE: Reaction time of human is 0.3s. Not sure about the find target + rigidbody setup stuff.
			// Estimate: 0.3 + 0.3 * 1.5 = 0.75
			
			// Server delay might screw this.
			float interval = action.TimeToAction + Time.fixedDeltaTime + currentTimingError;
			
			// Get our current velocity (will only be changed if the punch moves us)
			Vector2 ownVelocity2;
			// An action using the Movement channel is expected to change our own motion, so half
			// the current velocity is used instead of extrapolating.
			if (action.Channels.IsSet(WightChannelType.Movement))
				ownVelocity2 = ownVelocity / 2.0f;
			else
				ownVelocity2 = ExtrapolateVelocity(previousOwnVelocity, ownVelocity, interval, ownMaxVelocity);
			
			// Extrapolate the velocity of each target and find out whether it'll hit us
			foreach (Transform target in targets) {
				if (target == null || target.rigidbody == null)
					continue;
				
				TargetData data = targetData[target];
				
				if (!IsVisible(data))
					continue;
				
				Vector2 targetVelocity = data.rigidbody.velocity;
				
				if (targetVelocity.sqrMagnitude < minVelocity * minVelocity)
					continue;
				
				// Calculate acceleration of target and approximate its course
				Vector2 targetVelocity2 = ExtrapolateVelocity(data.previousVelocity, targetVelocity, interval, data.maxVelocity);
				
				// Calculate where the other object will be in the duration of our punch
				Vector2 ownFuture = (targetVelocity - ownVelocity + (targetVelocity2 - ownVelocity2)) / 2.0f;
				
				Vector2 targetRelative = target.position - Core.transform.position;
				Vector2 targetFuture = targetRelative + ownFuture * interval;
				
				if (debug) {
					Log.Debug ("Target at " + targetRelative + " with velocity " + targetVelocity + " @ " + targetVelocity2);
					Log.Debug ("Own velocity: " + ownVelocity + " @ " + ownVelocity2);
					Log.Debug ("Target pos in " + interval + ": " + targetFuture);
				}
				
				foreach (BasicPunchSphere punchSphere in action.Spheres) {
					// Do not hit objects placed behind ourself
					if (punchSphere.position.x > 0 && Mathf.Sign(targetRelative.x) != Mathf.Sign(targetFuture.x))
						continue;
					
					if (CheckSphere(punchSphere, targetRelative, targetFuture)) {
						// A punched target may be ignored from now on. FixedUpdate then stops
						// updating it and never punches it again.
						data.ignore = UnityEngine.Random.value < ignoreChance;
						targetData[target] = data;
						
						StartCoroutine(ExecuteAndBlock(action, target.gameObject, targetFuture));
						
						// Only one punch starts per step.
						return;
					}
				}
			}
		}
	}
	
	protected float FindMaxVelocity(IEnumerable<string> identities) {
		foreach (string identity in identities) {
			foreach (MaxVelocity item in maxVelocities) {
				if (Relations.Compare(identity, item.identity))
					return item.velocity;
			}
		}
		
		return defaultMaxVelocity;
	}
	
	/// <summary>
	/// Returns current plus the last step's acceleration times duration, clamped to maxVelocity. A
	/// cap of zero falls back to the default.
	/// </summary>
	protected Vector2 ExtrapolateVelocity(Vector2 last, Vector2 current, float duration, float maxVelocity) {
		if (maxVelocity == 0)
			maxVelocity = defaultMaxVelocity;
		
		Vector2 acceleration = (current - last) / Time.fixedDeltaTime;
		
		// Handle jumps - one frame can produce really high acceleration
		// Check if we slow down fast, remove acceleration this way.
		// If velocity changes regularly with high gradient...? How to limit?
		// X-axis acceleration makes no sense, while jumping you'd have to adapt your velocity.
		// This is why we limit X-axis acceleration, but it doesn't work well for jump-bounces.
		if (Math.Abs(last.x) > 10 && Math.Abs(current.x) < 1) {
			acceleration.x = 0;
		}
		if (Math.Abs(last.y) > 10 && Math.Abs(current.y) < 1) {
			acceleration.y = 0;
		}
		// Example: with a limit of 10, an x acceleration of -40 becomes -10.
		if (Mathf.Abs(acceleration.x) > maxXAcceleration) {
			acceleration.x = Mathf.Sign(acceleration.x) * maxXAcceleration;
		}
		
		Vector2 extrapolated = current + acceleration * duration;
		
		if (extrapolated.sqrMagnitude > maxVelocity * maxVelocity)
			extrapolated = extrapolated.normalized * maxVelocity;
		
		return extrapolated;
	}
	
	protected bool IsVisible(TargetData data) {
		return data.visible && !data.ignore;
	}
	
	protected bool CheckSphere(BasicPunchSphere punchSphere, Vector2 currentP, Vector2 futureP) {
		// The sphere is placed for the side the target will be on, taken from futureP.x.
		Vector3 center = spatial.HorizontalPosition(punchSphere.position, futureP.x);
		float radius = spatial.ApplyScale(punchSphere.radius);
		
		Sphere punch = new Sphere(center, radius);
		
		bool hit = false;
		
		if (!triggerWhenTooFast) {
			// Only trigger when target is inside the sphere in the end. Ignores fast moving targets.
			hit = punch.IsInside(futureP);
		}
		else {
			// Calculate intersection for the whole target velocity vector.
			// Ignores sphere size of target.
			Line velocity = Line.Segment(currentP, futureP);
			
			hit = punch.Intersect(velocity).IsValid;
		}
		
		return hit;
	}
	
	
	protected void ProcessProximity(ProximityHelper.NearObject[] near) {
		TargetData data;
		
		// Update existing data and add new ones
		foreach (var object_ in near) {
			// Bodies without a rigidbody cannot be extrapolated, so they are never tracked.
			if (object_.transform.rigidbody == null)
				continue;
			
			// Get (and maybe add) target entry
			if (!targetData.ContainsKey(object_.transform)) {
				// The ignore roll is made once when the object first appears. Ignored entries get
				// no rigidbody, and FixedUpdate skips them.
				bool ignore = UnityEngine.Random.value < ignoreChance;
				
				if (ignore) {
					data = new TargetData() {
						ignore = true,
						seen = true
					};
				}
				else {
					data = new TargetData {
						rigidbody = object_.transform.rigidbody,
						lastVelocity = object_.transform.rigidbody.velocity,
						
						visible = spatial.IsVisible(maxDistance, sight, object_.transform, object_.sqrDistance),
						
						seen = true,
						
						maxVelocity = FindMaxVelocity(object_.identities)
					};
				}
				
				targetData[object_.transform] = data;
				
				if (IsVisible(data)) {
					if (target.useForWalkTo || target.useForLookAt) {
						targets.Discover(object_.transform.gameObject, target, false);
					}
				}
			}
			else {
				data = targetData[object_.transform];
				data.seen = true;
				targetData[object_.transform] = data;
			}
		}
		
		// Remove all disappeared object
		foreach (Transform key in targetData.Keys.ToArray()) {
			data = targetData[key];
			
			if (!data.seen) {
				targetData.Remove(key);
				
				// The key may already be destroyed. Unity's null check then skips Lose.
				if (key != null)
					targets.Lose(key.gameObject, target);
			}
			else {
				TargetData data2 = targetData[key];
				data2.seen = false;
				targetData[key] = data2;
			}
		}
	}
	
	/// <summary>
	/// The cooldowns start only if the action is still running one physics step later. Aborted or
	/// impossible actions leave both reloads untouched.
	/// </summary>
	protected IEnumerator ExecuteAndBlock(IPunchAction action, GameObject target, Vector3 direction) {
		WightActionContext context = Core.ExecuteAction(action.Type, this, target, direction);
		
		// Execution impossible
		if (context == null)
			yield break;
		
		// Wait a frame, otherwise the action might have aborted already
		yield return new WaitForFixedUpdate();
		
		// Action aborted?
		if (context.State == WightActionState.Aborted)
			yield break;
	
		lastPunchTime = Time.time;
		reloadUntil[action] = Time.time + punchReloadTime;
	
		currentTimingError = UnityEngine.Random.Range(timingErrorMin, timingErrorMax);
	}
}
