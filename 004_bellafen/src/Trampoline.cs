/*
 * Bounces rigidbodies that enter its trigger. OnTriggerEnter records each body's entry time,
 * speed, direction and first matching BounceConfig in squishers. FixedUpdate pushes each body out
 * along its entry direction until it stays too long or starts moving away, and then Fling sets its
 * exit velocity. Players have grounding overridden and Jump disabled while inside, restored on
 * exit or invalidation. Update drives the squash transform from lastSquisher and tweens it back to
 * rest once no bodies remain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bellafen.Tweener.Core;
using Bellafen.Tweener;

public class Trampoline : MonoBehaviour, IHurt {

	public float maxInTime = 0.2f;
	public float retryTime = 1f;
	public float jumpFactor = 1.2f;
	public float jumpTolerance = 0.3f;
	public float playerUpwardsMultiplier = 1f;
	public float pushOutForce = 150;
	public float radialFriction = 1f;
	public float minWiggle = 0.1f;
	public float shrinkFactor = 0.5f;
	[Serializable]
	public class BounceConfig {
		public string relation;
		public float threshold;
		public float factor;
		public Range range;
	}
	public BounceConfig[] bounces;
	public GameObject particles;

	protected Rigidbody lastSquisher;
	protected Dictionary<Rigidbody, SquisherInfo> squishers = new Dictionary<Rigidbody, SquisherInfo>();

	protected Transform squashHelper;
	protected Transform squashHelperChild;
	protected float radius;
	protected float lastJumpTime;

	protected void Start() {
		
		squashHelper = transform.parent.FindInChildren("SquashHelper");
		if(squashHelper == null) {
			Debug.LogError("SquashHelper not found on trampoline.");
			enabled = false;
			return;
		}
		
		// Fallback radius when the collider is not a sphere; a sphere of radius 2 with a z scale
		// of 1.5 gives 3.
		radius = 4;
		if(collider is SphereCollider) {
			radius = (collider as SphereCollider).radius * transform.lossyScale.z;
		}

		squashHelperChild = squashHelper.FirstChild();

	}

	protected void OnTriggerEnter(Collider collider) {
		
		if(!enabled) return;

		Rigidbody rb = collider.attachedRigidbody;
		if(rb == null || rb.isKinematic || Relations.Is(rb.gameObject, "Big", "Sting")) return;
		
		SquisherInfo info = new SquisherInfo();
		info.enterTime = Time.time;
		info.speed = rb.velocity.magnitude;
		info.inDirection = (rb.transform.position - transform.position).normalized;
		info.lastDistance = info.initialDistance = (rb.transform.position - transform.position).magnitude;
		info.collider = collider;

		// The first match wins, and an empty relation matches anything, so a catch-all entry must
		// come last; a body with no match is never tracked.
		foreach(BounceConfig bounce in bounces) {
			if(string.IsNullOrEmpty(bounce.relation) || Relations.Is(rb.gameObject, bounce.relation)) {
				info.bounce = bounce;
				break;
			}
		}
		if(info.bounce == null) return;

		if(Relations.Is(rb.gameObject, "Player")) {

			WightCore core = rb.GetComponent<WightCore>();
			// Players bounce from downward speed only: falling at 8 gives 8, while rising gives 0.
			info.speed = Mathf.Max(-rb.velocity.y, 0);
			info.grounding = core.GetHelper<GroundingHelper>();
			info.grounding.GroundType = "Silent";
			info.grounding.OverrideGrounding(gameObject, true);
			var actions = core.GetHelper<ActionHelper>();
			info.jumpAction = actions.FindAction("Jump") as WightAction;
			if(info.jumpAction != null) info.jumpAction.enabled = false;

		} else if(Relations.Is(rb.gameObject, "Tack")) {
			var core = rb.GetComponent<WightCore>();
			core.ExecuteAction("BlockStick");
		}

		// The indexer overwrites any earlier entry for the same body.
		squishers[rb] = info;
		lastSquisher = rb;
		
		Sound.Play(this, "Enter");

	}

	protected void OnTriggerExit(Collider collider) {

		if(!enabled) return;
		
		Rigidbody rb = collider.attachedRigidbody;
		if(rb == null || !squishers.ContainsKey(rb)) return;

		SquisherInfo info = squishers[rb];
		if(info.grounding != null) info.grounding.OverrideGrounding(gameObject, null);
		if(info.jumpAction != null) StartCoroutine(ReenableJump(info.jumpAction));

		LooseSquisher(rb);
		
	}

	protected IEnumerator ReenableJump(WightAction jump) {
		float waitTime = 0.1f;
		if(jump is JumpAction) waitTime = (jump as JumpAction).groundTolerance;
		yield return new WaitForSeconds(waitTime);
		jump.enabled = true;
	}

	protected void Update() {
		
		// Fling compares this time against jumpTolerance to boost the bounce.
		if(bellafen.Input.Switch.Board.GetKey("Jump")) {
			lastJumpTime = Time.time;
		}

		foreach(Rigidbody rb in squishers.Keys.ToArray()) {
			if(!ValidSquisher(rb)) {
				ReleasePlayer(rb);
				LooseSquisher(rb);
				continue;
			}
		}

		if(squishers.Count > 0) {
			// Any tween on the helper is stopped so that it cannot override the direct scale
			// writes below.
			if(Animate.Has(squashHelper)) Animate.Stop(squashHelper);
			Rigidbody squisher = lastSquisher;
			SquisherInfo info = squishers[squisher];
			Vector3 direction = squisher.transform.position - transform.position;
			if(direction.y < 0) direction.y = 0;
			squashHelper.rotation = Quaternion.FromToRotation(Vector3.up, direction);

			// depth is how far the body has sunk since entry; with an initial distance of 3, a
			// current distance of 2, radius 4 and minWiggle 0.1, wiggle is 0.35, giving a y scale
			// of 0.825 and an x scale of 1.0875 at shrinkFactor 0.5.
			float depth = info.initialDistance - direction.magnitude;
			var wiggle = Mathf.Clamp01(Mathf.Abs(depth / radius) + minWiggle);
			Vector3 scale = squashHelper.localScale;
			scale.y = 1 - wiggle * shrinkFactor;
			scale.x = 1 + wiggle * shrinkFactor/2;
			squashHelper.localScale = scale;

		} else if(squashHelper.localScale != Vector3.one) {

			if(!Animate.Has(squashHelper)) {

				Animate.On(squashHelper)
					.Over(0.75f)
					.To("localScale", Vector3.one)
					.To("localPosition", Vector3.zero)
					.Ease(Easing.ElasticOut)
					.Delay(0.05f);

			}

		}

		// Resets the child to the parent's orientation so it does not follow the helper's
		// rotation.
		squashHelperChild.rotation = transform.parent.rotation;
		
	}
	
	protected void FixedUpdate() {
		
		foreach(Rigidbody rb in squishers.Keys.ToArray()) {

			if(!ValidSquisher(rb)) {
				ReleasePlayer(rb);
				LooseSquisher(rb);
				continue;
			}

			SquisherInfo info = squishers[rb];
			
			// A nonzero flingTime marks a body that was already flung; if it is still inside after
			// retryTime, it is flung again.
			if(info.flingTime > 0) {
				
				if(Time.time - info.flingTime > retryTime)
					Fling(rb);
				
			} else {
				
				// Check if the squisher has been squishing for too long
				if(Time.time - info.enterTime > maxInTime) {
					Fling(rb);
					continue;
				}
				
				// Check if the squisher has reached a dead-end
				Vector3 diff = rb.transform.position - transform.position;
				float distance = diff.magnitude;
				// A growing distance means the body is no longer sinking, so it is released at
				// once.
				if(distance > info.lastDistance) {
					Fling(rb);
					continue;
				}

				// Push the squisher back out along its entry direction
				rb.AddForce(info.inDirection * pushOutForce, ForceMode.Force);

				// Apply radial friction
				Vector3 velocity = rb.velocity;
				// (-y, x) is perpendicular to diff in the XY plane; with radialFriction 1, the
				// acceleration opposing sideways velocity is 25 times its size.
				Vector3 radialVelocity = Vector3.Project(velocity, new Vector3(-diff.y, diff.x));
				rb.AddForce(-radialVelocity * 50 * (radialFriction / (radialFriction+1)), ForceMode.Acceleration);

				info.lastDistance = distance;
				// SquisherInfo is a struct, so the updated copy must be written back.
				squishers[rb] = info;
				
			}

		}
		
	}
	
	protected struct SquisherInfo {
		public float enterTime;
		public float speed;
		public float flingTime;

		public BounceConfig bounce;

		public Vector3 inDirection;
	
		public float initialDistance;
		public float lastDistance;
		public Collider collider;

		public GroundingHelper grounding;
		public WightAction jumpAction;
	}

	#region Hurt

	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
		
		if(Hurt.Category(hurtType) == HurtCategory.MapReset)
			return HurtResponse.None;
		
		Wiggle(sender.transform);
		
		if(!Relations.Is(sender.gameObject, "Sting")) {
			squashHelperChild.BroadcastMessage("Unstick", SendMessageOptions.DontRequireReceiver);
		}
		
		return HurtResponse.None;
	}

	protected void Wiggle(Transform target) {

		// Only a helper at rest gets the nudge; Update's elastic tween then springs it back.
		if(squashHelper.localScale == Vector3.one) {
			squashHelper.localScale = new Vector3(1, 0.9f, 1);
		}
		
		if(particles != null) {
			Instantiate(particles, transform.position, Quaternion.identity);
		}
	}

	#endregion

	#region Squishers

	protected bool ValidSquisher(Rigidbody squisher) {
		// Callers pass only keys of squishers, so the lookup finds an entry; a destroyed collider
		// compares equal to null.
		return squisher != null 
			&& !squisher.isKinematic && squisher.gameObject.activeInHierarchy
			&& squishers[squisher].collider != null;
	}

	/// <summary>
	/// Unlike OnTriggerExit, this re-enables jump at once, without the ground-tolerance delay.
	/// </summary>
	private void ReleasePlayer(Rigidbody squisher) {
		SquisherInfo info = squishers[squisher];
		if(info.grounding != null) info.grounding.OverrideGrounding(gameObject, null);
		if(info.jumpAction != null) info.jumpAction.enabled = true;
	}

	protected void LooseSquisher(Rigidbody squisher) {
		
		squishers.Remove(squisher);
		if(lastSquisher == squisher) {
			lastSquisher = null;
			if(squishers.Count > 0) {
				// The newest remaining body by enterTime takes over driving the squash.
				lastSquisher = squishers.OrderByDescending(i => i.Value.enterTime).First().Key;
			}
		}

		if(particles != null) {
			Instantiate(particles, transform.position, squashHelper.rotation);
		}
		
	}

	protected float DirectedSpeed(Rigidbody squisher) {
		Vector3 direction = transform.position - squisher.transform.position;
		Vector3 projected = Vector3.Project(squisher.velocity, direction);
		return projected.magnitude;
	}

	protected void Fling(Rigidbody squisher) {

		SquisherInfo i = squishers[squisher];
		
		float oldSpeed = i.speed;
		
		Vector3 newVelocity = squisher.transform.position - transform.position;

		// The upward bias makes even a sideways exit point upward.
		newVelocity += Vector3.up * 2;

		// Example: speed 10, threshold 4 and factor 2 give 12; a player who pressed jump within
		// jumpTolerance, with jumpFactor 1.2, gets 14.4, which is then clamped by range and raised
		// to at least the entry speed of 10.
		float speedBonus = Mathf.Max(i.speed - i.bounce.threshold, 0) * i.bounce.factor;
		
		if(i.jumpAction != null) {
			newVelocity += Vector3.up * playerUpwardsMultiplier;
			if(lastJumpTime + jumpTolerance >= Time.time) {
				speedBonus *= jumpFactor;
			}
			var eh = i.jumpAction.Core.GetHelper<EventHelper>();
			eh.Fire("JUMP_START", this, EventArgs.Empty);
		}

		speedBonus = i.bounce.range.Clamp(speedBonus);
		speedBonus = Mathf.Max(speedBonus, oldSpeed);
		
		newVelocity = newVelocity.normalized * speedBonus;
		
		if(Relations.Is(squisher.gameObject, "PlayerDead")) {
			// For a PlayerDead body, every child rigidbody receives the same velocity.
			Rigidbody[] rbs = squisher.GetComponentsInChildren<Rigidbody>();
			foreach(Rigidbody rb in rbs) {
				rb.velocity = newVelocity;
			}
		} else {
			squisher.velocity = newVelocity;
		}

		// Setting flingTime moves this body to FixedUpdate's retry branch.
		i.flingTime = Time.time;
		squishers[squisher] = i;
		
		Sound.Play(this, "Exit");

		squashHelperChild.BroadcastMessage("Unstick", SendMessageOptions.DontRequireReceiver);

	}

	#endregion

}
