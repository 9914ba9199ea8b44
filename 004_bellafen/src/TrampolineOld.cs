/*
 * Bounces rigidbodies that sit in its trigger: each non-kinematic body gets a SquisherInfo record
 * on entry, FixedUpdate flings the ones that have stayed long enough and were not flung recently,
 * and exit flings any body never flung. Update deforms the SquashHelper toward the first tracked
 * body, and once all have left it springs back with an elastic tween. Without a SquashHelper,
 * Start disables the component and every handler returns early.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Bellafen.Tweener;

public class TrampolineOld : MonoBehaviour
{
	public GameObject particles;

	public float flingTime = 0.2f;
	public float reflingTime = 1f;
	/// <summary>
	/// Multiplies both timing windows and the fling speed for Small or Critter bodies.
	/// </summary>
	public float smallFactor = 0.5f;

	public float threshold = 8f;
	public float speedFactor = 1.6f;
	public float jumpFactor = 2f;
	public Range speedRange = new Range(25f, 45f);
	public float upwardsMultiplayer = 5f;

	protected Dictionary<Rigidbody, SquisherInfo> squishers = new Dictionary<Rigidbody, SquisherInfo>();

	protected Transform squashHelper;
	protected Transform squashHelperChild;

	protected void Start ()
	{
		squashHelper = transform.parent.FindInChildren("SquashHelper");
		if (squashHelper == null) {
			Debug.LogError("SquashHelper not found on trampoline.");
			enabled = false;

			return;
		}

		squashHelperChild = squashHelper.FirstChild();
	}

	protected void OnTriggerEnter (Collider collider)
	{
		if (!enabled) {
			return;
		}

		Rigidbody rigidbody = collider.attachedRigidbody;
		if (rigidbody == null || rigidbody.isKinematic) {
			return;
		}

		SquisherInfo info = new SquisherInfo();
		info.enterTime = Time.time;
		// info.speed is only the downward speed; overwrite needs it to exceed 30% of total speed:
		// (0,-10,0) gives 1 and overwrites, (20,-4,0) gives about 0.2 and only gets an impulse.
		info.speed = Mathf.Max(-rigidbody.velocity.y, 0);
		info.overwrite = info.speed/rigidbody.velocity.magnitude > 0.3f;

		info.factor = 1f;
		if (rigidbody.gameObject.Is(new [] { "Small", "Critter" })) {
			info.factor = smallFactor;
		}

		// Re-entering replaces the record, which resets flingTime to 0.
		squishers[rigidbody] = info;

		if (rigidbody.velocity.y < -15f) {
			// Caps the fall at 15 while keeping direction: (6,-30,0) becomes (3,-15,0); info.speed
			// above still holds the uncapped 30.
			rigidbody.velocity *= 15f / -rigidbody.velocity.y;
			print(rigidbody.velocity);
		}
	}

	protected void OnTriggerExit (Collider collider)
	{
		if (!enabled) {
			return;
		}

		Rigidbody rigidbody = collider.attachedRigidbody;
		if (rigidbody == null || !squishers.ContainsKey(rigidbody)) {
			return;
		}

		// A flingTime of 0 means the body was never flung during this stay.
		if(squishers[rigidbody].flingTime == 0) {
			Fling(rigidbody);
		}

		squishers.Remove(rigidbody);
	}

	protected void Update ()
	{
		RemoveGone();
		if (squishers.Count > 0) {

			if (Animate.Has(squashHelper)) {
				Animate.Stop(squashHelper);
			}

			Rigidbody fling = squishers.First().Key;

			// Calculate squisher point
			Vector3 direction = fling.transform.position - transform.position;
			// Keeps the squash from tilting below horizontal when the body is lower than the
			// trampoline.
			if (direction.y < 0)
				direction.y = 0;

			squashHelper.rotation = Quaternion.FromToRotation(Vector3.up, direction);

			Vector3 point = fling.ClosestPointOnBounds(transform.position);
			float distance = (point-transform.position).magnitude;

			// Distance 1.2 maps to -0.01 and 2.3 or more to 0.99, so scale.y below stays between
			// about 0.798 and 0.998.
			float percent = Mathf.Clamp01((distance - 1.2f)/1.1f) - 0.01f; // We have to clamp it, or it suddenly snaps when leaving the trigger
			
			// Squash
			Vector3 scale = squashHelper.localScale;
			scale.y = (percent/5) + 0.8f;
			squashHelper.localScale = scale;

		} else {
			// Restores once per release: only when deformed and no tween is already running.
			if (squashHelper.localScale != Vector3.one && !Animate.Has(squashHelper)) {

				if (particles != null) {
					Instantiate(particles, transform.position, squashHelper.rotation);
				}

				Animate.On(squashHelper)
					.Over(0.5f)
					.To("localScale", Vector3.one)
					.To("localPosition", Vector3.zero)
					.Ease(Easing.ElasticOut);
			}
		}

		squashHelperChild.rotation = transform.parent.rotation;
	}

	protected void FixedUpdate ()
	{
		RemoveGone();
		// Materialized first because Fling writes back into the dictionary.
		KeyValuePair<Rigidbody, SquisherInfo>[] items = squishers
			.Where(pair => {
				// Example with flingTime 0.2, reflingTime 1 and a small factor of 0.5: first fling
				// 0.1 s after entry, then at most every 0.5 s.
				return Time.time - pair.Value.enterTime > flingTime * pair.Value.factor
					&& Time.time - pair.Value.flingTime > reflingTime * pair.Value.factor;
			})
			.ToArray()
		;

		foreach (KeyValuePair<Rigidbody, SquisherInfo> pair in items) {
			Fling(pair.Key);
		}
	}

	private void RemoveGone ()
	{
		foreach (Rigidbody key in squishers.Keys.Where(k => k == null || !k.gameObject.activeInHierarchy).ToArray()) {
			squishers.Remove(key);
		}
	}

	protected float DirectedSpeed (Rigidbody squisher)
	{
		Vector3 direction = transform.position - squisher.transform.position;
		return Vector3.Project(squisher.velocity, direction).magnitude;
	}

	protected void Fling (Rigidbody squisher)
	{
		SquisherInfo info = squishers[squisher];

		Vector3 direction = squisher.transform.position - transform.position;

		direction += Vector3.up*2;
		if (squisher.gameObject.Is("Player")) {
			// Sign is taken after the +2 lift, so a player more than 2 units below the center is
			// pushed further down instead of up.
			direction += Vector3.up*upwardsMultiplayer*Mathf.Sign(direction.y);
		}
		
		// With info.speed 30: (30 - 8) * 1.6 = 35.2; a player moving up faster than 20 doubles it
		// to 70.4, which speedRange clamps to 45.
		float speed = Mathf.Max(info.speed - threshold, 0)*speedFactor;

		if (squisher.gameObject.Is("Player")) {
			if (squisher.velocity.y > 20f) {
				speed *= jumpFactor;
			}
			WightCore core = squisher.GetComponent<WightCore>();
			if (core != null) {
				EventHelper helper = core.GetHelper<EventHelper>();
				helper.Fire("JUMP_START", this, System.EventArgs.Empty);
			}
		}
		
		speed *= info.factor;
		speed = speedRange.Clamp(speed);

		if (info.overwrite) {
			squisher.velocity = direction.normalized*speed;
		} else {
			squisher.AddForce(Vector3.up*speed*0.5f, ForceMode.Impulse);
		}

		// SquisherInfo is a struct, so the updated copy has to be written back.
		info.flingTime = Time.time;
		squishers[squisher] = info;
	}

	protected struct SquisherInfo
	{
		public float enterTime;
		public float speed;
		public bool overwrite;
		public float flingTime;
		public float factor;
	}
}
