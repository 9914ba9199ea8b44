/*
 * Homing projectile built on Projectile: Initialize, run from the base Start, adds handlers to the
 * base Active and Dead states and adds a Fleeing state. While Active it is pushed toward the
 * player each physics step, kept clear of the ground and of its creator, and can optionally
 * teleport past the player or charge up and discharge at nearby creatures. A hurt reverses its
 * last movement direction and switches it to Fleeing, or to Dead for despawns. A GAME_OVER event
 * also kills it, and it dies either by an explosion or by a staged particle fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FenfireProjectile : Projectile, IHurt
{
	/// <summary>
	/// Force per physics step toward the player while Active; it also scales the ground-avoidance
	/// force while not fleeing.
	/// </summary>
	public float followSpeed = 40f;
	public float fleeSpeed = 80f;
	
	public float upAvoidForce = 20f;
	public float groundDistance = 3f;
	public float groundForceFactor = 3f;
	
	public float fenfireCollisionImpulse = 40f;
	public float punchCorrection = 15.4f;

	public bool enableZipBy;
	public Range zipByRange = new Range(10f, 20f);
	public float zipByReloadTime = 3f;

	public bool enableCharge;
	public float chargeTime = 5f;
	public float dischargeRange = 10f;

	public GameObject particleLine;

	public bool explode;
	public GameObject explosion;

	protected State StateFleeing;

	/// <summary>
	/// Set by OnShoot; while present, AttackFixedUpdate lifts the projectile to keep it away from
	/// this object.
	/// </summary>
	protected GameObject creator;
	/// <summary>
	/// Unit direction of the last physics step's displacement, updated only in Active; Fleeing
	/// pushes along it after ReceiveHurt flips it.
	/// </summary>
	protected Vector3 moveVector;
	protected Vector3 lastPosition;

	protected float lastZipTime;
	protected float dischargeTime;
	protected float lastRainDrop;

	/// <summary>
	/// Parallel to emitterSizes by index; the sizes are the unscaled originals that AttackCharge
	/// scales from and restores.
	/// </summary>
	protected ParticleEmitter[] emitters;
	protected Range[] emitterSizes;

	protected override void Initialize ()
	{
		base.Initialize();

		// += appends to the handlers from base.Initialize, so Active keeps CheckLifetime in Update
		// and HandleCollision on trigger enter.
		StateActive.FixedUpdate += AttackFixedUpdate;
		StateActive.TriggerEnter += CollisionUpdrift;

		// Assignment replaces the base Die handler, so death goes through FenfireDeathEnter
		// instead.
		StateDead.Enter = FenfireDeathEnter;

		// Fleeing has no Update handler, which is why FleeFixedUpdate calls CheckLifetime itself;
		// it also skips the updrift on trigger enter.
		StateFleeing = new State {
			Name = "Fleeing",
			FixedUpdate = FleeFixedUpdate,
			TriggerEnter = HandleCollision,
		};

		if (enableZipBy) {
			StateActive.Enter += AttackZipByEnter;
			StateActive.FixedUpdate += AttackZipBy;
		}

		if (enableCharge) {
			// Starts the charge timer at spawn, so charging ramps up from zero.
			dischargeTime = Time.time;
			StateActive.FixedUpdate += AttackCharge;
		}

		emitters = GetComponentsInChildren<ParticleEmitter>();
		emitterSizes = emitters
			.Select(e => new Range(e.minSize, e.maxSize))
			.ToArray()
		;

		// Paired with the same call with false in OnDestroy.
		GlobalEvents.Bus.Consume<EventArgs>("GAME_OVER", OnGameOver);

		Transition(StateActive);
	}

	protected void OnDestroy ()
	{
		GlobalEvents.Bus.Consume<EventArgs>("GAME_OVER", OnGameOver, false);
	}

	protected void AvoidGround ()
	{
		// Avoid the ground
		Ray ray = new Ray(transform.position, Vector3.down);
		RaycastHit hit; if (!Physics.Raycast(ray, out hit, groundDistance)) return;

		// Force grows as the ground gets closer: with groundDistance 3 and a hit at 1.5, (1 - 0.5)
		// * 3 = 1.5, times followSpeed 40 gives 60 upward; a hit at 0 gives 120.
		float down = (1f - hit.distance/groundDistance)*groundForceFactor;
		down *= (CurrentState == StateFleeing ? fleeSpeed : followSpeed);
		
		rigidbody.AddForce(Vector3.up*down);
	}

	protected void CollisionUpdrift (Collider other)
	{
		// Every other rigidbody entering the trigger gets an upward impulse of 8, except those of
		// its own identity or tagged FenfireRain.
		if (other.attachedRigidbody != null && !other.gameObject.Is(ownIdentity, "FenfireRain")) {
			other.attachedRigidbody.AddForce(new Vector3(0f, 8f, 0f), ForceMode.Impulse);
		}
	}

	protected override void HandleOwnCollision (GameObject other)
	{
		// Same-identity contact gives an impulse of 1 on each of X and Y, with signs set by
		// RandomizeSigns, to scatter from its kin.
		rigidbody.AddForce(new Vector3(1f, 1f, 0f).RandomizeSigns(VectorAxis.XY), ForceMode.Impulse);
	}

	protected void AttackFixedUpdate ()
	{
		CheckLifetime();
		if (Reference.Player == null) return;
		Transform target = Reference.Player.transform;

		// lastPosition starts at the zero vector, so the first step's vector points away from the
		// world origin.
		moveVector = (transform.position - lastPosition).normalized;
		lastPosition = transform.position;

		Vector3 direction = (target.position-transform.position).normalized;
		
		rigidbody.AddForce(direction*followSpeed);

		if (creator) {
			Vector3 diff = creator.transform.position - transform.position;
			float diffX = diff.x;
			float targetDiffX = (target.position - transform.position).x;

			// && binds tighter than ||: lift when within 8 units of the creator, or when the
			// creator is on the same horizontal side as the player and nearer in x than the player
			// is.
			if (diff.sqrMagnitude < 8*8 || Mathf.Abs(diffX) < Mathf.Abs(targetDiffX) && Mathf.Sign(diffX) == Mathf.Sign(targetDiffX)) {
				rigidbody.AddForce(Vector3.up*upAvoidForce);
			}
		}

		AvoidGround();
	}

	protected void AttackZipByEnter ()
	{
		lastZipTime = Time.time;
	}

	protected void AttackZipBy ()
	{
		// Zips at most once per zipByReloadTime; AttackZipByEnter resets the timer, so no zip can
		// happen right after entering Active.
		if (lastZipTime + zipByReloadTime > Time.time) return;
		if (Reference.Player == null) return;
		Transform target = Reference.Player.transform;

		// diff.x must share the sign of the player's facing, and after the move the new x is the
		// player's x plus diff.x: fenfire at 0, player at 12 facing +x, gives a new x of 24, 12
		// units ahead.
		float mySign = Mathf.Sign(target.forward.x);
		Vector3 diff = target.position - transform.position;
		if (
			Mathf.Sign(diff.x) == mySign &&
			zipByRange.IsInRange(Mathf.Abs(diff.x)) &&
			Mathf.Abs(diff.y) < 5
		) {
			// Player is in range in front of us, glitter off
			emitters
				.Where(e => e.name == "Glitter")
				.ForEach(e => e.emit = false);

			Vector3 startpos = transform.position;

			// Zip by
			Vector3 pos = transform.position;
			pos.x += diff.x*2;

			// Raycast down to avoid falling through ground
			RaycastHit hit;
			float distance = 50f;
			Vector3 rayOrigin = pos + Vector3.up*10f;
			// The ray starts 10 above the target spot and reaches 50 down; with no hit the zip is
			// abandoned and lastZipTime is left unchanged, so it can retry next step.
			if (!Physics.Raycast(rayOrigin, Vector3.down, out hit, distance, (int)gameObject.DefaultLayerMask())) {
				return;
			}
			pos.y = hit.point.y + 3;

			// Particle line
			if (particleLine != null) {
				GameObject line = particleLine.InstantiateAt(transform.position);
				int count = line.ParticlesEmit();
				// The line is spawned before the move, so the curve runs from the old position to
				// the new one.
				line.ParticlesArrange(Arrangement.Curve(startpos, pos, 1f, count));
			}

			// Move
			transform.position = pos;

			// Glitter on
			emitters
				.Where(e => e.name == "Glitter")
				.ForEach(e => e.emit = true);

			lastZipTime = Time.time;
		}
	}

	protected void AttackCharge ()
	{
		// Charge is the fraction of chargeTime since the last discharge: with chargeTime 5, 2.5 s
		// gives 0.5 and sizes of base + base * 0.5 * 2, twice the base; full charge gives three
		// times.
		float charge = Mathf.Clamp01((Time.time - dischargeTime)/chargeTime);
		for (int i = 0; i < emitters.Length; i++) {
			emitters[i].minSize = emitterSizes[i].min + emitterSizes[i].min*charge*2;
			emitters[i].maxSize = emitterSizes[i].max + emitterSizes[i].max*charge*2;
		}

		// The radius must exceed 0.5; with dischargeRange 10 that needs a charge above 0.05, a
		// quarter second at chargeTime 5.
		if (dischargeRange*charge > 0.5f) {
			Collider[] colliders = Physics.OverlapSphere(transform.position, dischargeRange*charge);
			IEnumerable<Collider> targets = colliders.Where(IsDischargeTarget);
			if (targets.Any()) {
				// Resets the charge, and the loop below restores every emitter's original sizes.
				dischargeTime = Time.time;

				foreach (Collider other in targets) {
					Vector3 direction = (other.transform.position - transform.position).normalized;
					// IsDischargeTarget has already excluded colliders without an attached
					// rigidbody.
					other.attachedRigidbody.AddForce(direction*80f, ForceMode.Impulse);

					Hurt.Apply(this, other.gameObject, inflictHurt);
					
					GameObject line = particleLine.InstantiateAt(transform.position);
					int count = line.ParticlesEmit();
					line.ParticlesArrange(Arrangement.Line(transform.position, other.transform.position, count));
				}

				for (int i = 0; i < emitters.Length; i++) {
					emitters[i].minSize = emitterSizes[i].min;
					emitters[i].maxSize = emitterSizes[i].max;
				}
			}
		}
	}

	protected bool IsDischargeTarget (Collider other)
	{
		if (other == base.collider) return false;
		if (other.attachedRigidbody == null) return false;
		if (!other.gameObject.Is("Creature", "Detached") || other.gameObject.Is("Big")) return false;
		return true;
	}

	protected void FleeFixedUpdate ()
	{
		CheckLifetime();

		rigidbody.AddForce(moveVector*fleeSpeed);

		AvoidGround();
	}

	protected void FenfireDeathEnter ()
	{
		// An explosion replaces the projectile at once; otherwise the coroutine stops the
		// emitters, spawns onDeath three times over 0.4 s, the last 1 unit further on z, then
		// removes the object.
		if (explode) {
			explosion.InstantiateAt(transform, Quaternion.identity);
			Destroy(gameObject);

		} else {
			StartCoroutine(DeathCoroutine());
		}
	}

	protected IEnumerator DeathCoroutine ()
	{
		if (onDeath != null) {
			onDeath.InstantiateAt(transform.position);
		}

		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		foreach (ParticleEmitter emitter in emitters) {
			emitter.emit = false;
		}

		yield return new WaitForSeconds(0.25f);

		if (onDeath != null) {
			onDeath.InstantiateAt(transform.position);
		}

		yield return new WaitForSeconds(0.15f);

		if (onDeath != null) {
			onDeath.InstantiateAt(transform.position + new Vector3(0, 0, 1));
		}

		gameObject.DestroyNicely();
	}

	protected void OnShoot (GameObject creator)
	{
		this.creator = creator;
	}

	protected void OnGameOver (object sender, EventArgs args)
	{
		Transition(StateDead);
	}

	public HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType hurtType)
	{
		HurtType category = Hurt.Category(hurtType);
		// Stun always passes this check, even when its category is a blocked stomp or blocked
		// punch.
		if (hurtType != HurtType.Stun && (category == HurtType.BlockedStomp || category == HurtType.BlockedPunch)) {
			return HurtResponse.None;
		}

		if (hurtType == HurtType.Dodged || hurtType == HurtType.StompedIntangible) {
			return HurtResponse.None;
		}

		// Prevent wight from landing on it
		rigidbody.AddForce(Vector3.up*punchCorrection, ForceMode.Impulse);
		
		if (category == HurtType.Despawn) {
			Transition(StateDead);
		} else {
			Transition(StateFleeing);
		}

		// Checked after the transition, so the direction flips only when it actually ended in
		// Fleeing, sending it back the way it came.
		if (CurrentState == StateFleeing) {
			moveVector *= -1;
			Debug.Log("moveVector = " + moveVector);
		}
			
		return HurtResponse.Animate;
	}
}
