/*
 * Falling weight that steps Hanging, Falling, Crushing, Landed based on its vertical speed and
 * downward raycasts toward non-rigidbody ground. A PhysicsEventRedirector added to the crush
 * trigger feeds stay events to OnChildTriggerEnter, which crushes NPCs, and critters and the
 * player only while Crushing. Other loose rigidbodies are frozen, parented to the weight and
 * destroyed a frame later. Without a crush trigger the component disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TrapWeight : MonoBehaviour
{
	protected const float minFallVelocity = -5f;

	protected float landDistance = 0.6f;
	public Collider crushTrigger;

	protected Collider ownCollider;
	protected State weightState;
	protected float crushDistance;
	protected HashSet<GameObject> hit = new HashSet<GameObject>();

	protected enum State
	{
		Hanging,
		Falling,
		Crushing,
		Landed
	}

	protected void Start ()
	{
		rigidbody.maxAngularVelocity = 2f;

		if (crushTrigger == null) {
			enabled = false;
			return;
		}

		ownCollider = GetComponentsInChildren<Collider>()
			.Where(collider => collider.attachedRigidbody == rigidbody)
			.FirstOrDefault()
		;

		PhysicsEventRedirector redirector = crushTrigger.gameObject.AddComponent<PhysicsEventRedirector>();
		// Stay events drive the handler, so it runs on every step a body remains inside the
		// trigger.
		redirector.TriggerStay += OnChildTriggerEnter;
		redirector.TriggerExit += OnChildTriggerExit;

		crushDistance = Mathf.Abs(crushTrigger.transform.position.y-transform.position.y);
		// Vertical offset to the trigger plus its full height: an offset of 2 and extents.y of 1
		// give 4.
		crushDistance += 2f*crushTrigger.bounds.extents.y;
	}

	protected void FixedUpdate ()
	{
		if (weightState == State.Hanging) {
			if (rigidbody.velocity.y <= minFallVelocity) {
				weightState = State.Falling;

			} else {
				return;
			}

		} else if (weightState == State.Falling || weightState == State.Crushing) {
			RaycastHit[] hits = DebugViz.RaycastAll(transform.position, Vector3.down, crushDistance, Physics.DefaultRaycastLayers, true);
			// Negated comparison sorts by hit height, highest first.
			System.Array.Sort(hits,
				(RaycastHit a, RaycastHit b) => -a.point.y.CompareTo(b.point.y)
			);

			// The first hit without a rigidbody is static ground; with none, the default hit has a
			// null collider and the step ends.
			RaycastHit hit = hits.FirstOrDefault(h => h.rigidbody == null);
			if (hit.collider != null) {
				if (weightState == State.Falling) {
					weightState = State.Crushing;

				} else if (hit.distance < crushDistance*landDistance) {
					weightState = State.Landed;
					OnLanded();
				}

			} else {
				return;
			}
		}

		if (weightState == State.Crushing) {
			// Crushing also ends when the weight slows, such as at a vertical velocity of -3.
			if (rigidbody.velocity.y > minFallVelocity) {
				weightState = State.Landed;
				OnLanded();
			}
		}
	}

	protected void OnChildTriggerEnter (object sender, PhysicsEventRedirector.PhysicsEventArgs args)
	{
		Collider other = args.Collider;

		// Only Hanging is filtered out; Landed still reaches the checks below, so NPCs can be
		// crushed after landing.
		if (weightState < State.Falling) return;
		GameObject target = other.PhysicsRoot();

		if (target.Is("Rope")) return;

		if (target.Is("NPC")) {
			Hurt.Apply(this, target, HurtType.Crush);
		} else if (target.Is("Critter")) {
			if (weightState == State.Crushing) {
				Hurt.Apply(this, target, HurtType.Crush);
			}
		} else if (target.Is("Player")) {
			if (weightState == State.Crushing) {
				IgnoreCollision.For(target.rigidbody, ownCollider, 5f);
				Hurt.Apply(this, target, HurtType.Crush);
			}
		} else if (target.Is("PlayerDead")) {
			IgnoreCollision.For(target.rigidbody, ownCollider, float.PositiveInfinity);
		} else {
			// hit.Add rejects bodies already taken, so repeated stay events absorb each one once.
			if (target.rigidbody != null && !target.rigidbody.isKinematic && hit.Add(target)) {
				target.rigidbody.isKinematic = true;
				target.transform.parent = transform;
				StartCoroutine(DestroyDelayed(target));
			}
		}
	}

	protected void OnChildTriggerExit (object sender, PhysicsEventRedirector.PhysicsEventArgs args)
	{
	}

	protected IEnumerator DestroyDelayed (GameObject target)
	{
		// Waits one frame before DestroyLogic.
		yield return null;
		target.DestroyLogic();
	}

	protected void OnLanded ()
	{
	}
}
