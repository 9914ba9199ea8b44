/*
 * Keeps a rope between two targets and feeds its settings and a sway force to the NewRopeRenderer
 * on the same object. In physics steps it pulls the targets' rigidbodies together once they are
 * farther apart than maxDistance, with the force rising across the elastic band. Past that band it
 * cancels velocity that separates them and adds impulses that scale with the overshoot. A target
 * whose object is inactive falls back to the player's rigidbody.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NewRope : MonoBehaviour {

	public Transform target1;
	public Transform target2;

	NewRopeRenderer _ropeRenderer;
	/// <summary>
	/// Caches the sibling renderer; Unity's overloaded bool test also fetches it again if the
	/// cached component was destroyed.
	/// </summary>
	NewRopeRenderer ropeRenderer {
		get {
			if(!_ropeRenderer) {
				_ropeRenderer = GetComponent<NewRopeRenderer>();
			}
			return _ropeRenderer;
		}
	}

	public float maxDistance = 15f;
	public float additionalElasticDistance = 2f;
	public float elasticForce = 300f;

	void Start () {
	
	}

	void Update () {

		// Settings are pushed before the target check, so the renderer also sees cleared targets
		// and, under ExecuteInEditMode, values edited in the editor.
		ropeRenderer.target1 = target1;
		ropeRenderer.target2 = target2;
		ropeRenderer.maxDistance = maxDistance;
		ropeRenderer.additionalElasticDistance = additionalElasticDistance;

		if(!target1 || !target2) return;

		transform.position = Vector3.Lerp(target1.position, target2.position, 0.5f);

		Rigidbody rb1 = Reference.Player.rigidbody;
		Rigidbody rb2 = Reference.Player.rigidbody;
		
		if(target1.gameObject.activeInHierarchy)
			rb1 = target1.gameObject.GetComponentInParents<Rigidbody>(true);

		if(target2.gameObject.activeInHierarchy)
			rb2 = target2.gameObject.GetComponentInParents<Rigidbody>(true);

		if(!rb1 || !rb2) return;

		// The summed velocities, reversed and scaled by frame time, become sway for the drawn
		// rope; the renderer multiplies them again by its hangExternalForceMultiplier.
		ropeRenderer.AddForce(-(rb1.velocity + rb2.velocity) * Time.deltaTime);

	}

	void OnPickup(GameObject obj) {
		print(obj);
		target1 = Reference.Player.transform;
	}

	void FixedUpdate () {

		if(!target1 || !target2) return;

		Rigidbody rb1 = Reference.Player.rigidbody;
		Rigidbody rb2 = Reference.Player.rigidbody;

		if(target1.gameObject.activeInHierarchy)
			rb1 = target1.gameObject.GetComponentInParents<Rigidbody>(true);

		if(target2.gameObject.activeInHierarchy)
			rb2 = target2.gameObject.GetComponentInParents<Rigidbody>(true);

		if(!rb1 && !rb2) return;

		if((target2.position - target1.position).sqrMagnitude > maxDistance * maxDistance) {

			Vector3 directionalVector = (target2.position - target1.position);
			float distance = directionalVector.magnitude;
			Vector3 normal = directionalVector / distance;
			Vector3 normalized = normal.normalized;

			// InverseLerp ramps from 0 to 1 across the elastic band: with maxDistance 15 and
			// additionalElasticDistance 2, a distance of 16 gives 0.5, so each body gets 150 of
			// the default 300 force toward the other target.
			if(rb1)
				rb1.AddForceAtPosition(normal * 
				                       Mathf.InverseLerp(maxDistance, maxDistance + additionalElasticDistance, distance) *
				                       elasticForce, target1.position);
			if(rb2)
				rb2.AddForceAtPosition(- normal * 
				                       Mathf.InverseLerp(maxDistance, maxDistance + additionalElasticDistance, distance) *
				                       elasticForce, target2.position);

			if((target2.position - target1.position).sqrMagnitude >= Mathf.Pow(maxDistance + additionalElasticDistance, 2)) {

				Vector3 component1 = Vector3.zero;
				Vector3 component2 = Vector3.zero;

				if(rb1) {
					// Keeps only the part of rb1's velocity that points away from target2; the
					// angle test zeroes a component pointing toward it.
					component1 = Vector3.Project(rb1.velocity, -normalized);
					if(Vector3.Angle(-normal, component1) > 90) {
						component1 = Vector3.zero;
					}
				}

				if(rb2) {
					component2 = Vector3.Project(rb2.velocity, normalized);
					if(Vector3.Angle(normal, component2) > 90) {
						component2 = Vector3.zero;
					}
				}

				Vector3 resultV = component2 + component1;

				Debug.DrawLine(transform.position, transform.position + resultV);

				// When resultV lines up with component1, rb1 is separating faster, so rb1 is
				// pushed back along the rope and rb2 is dragged after it; the next block is the
				// mirror case for rb2.
				if(Vector3.Angle(resultV, component1) < 90) {
					if(rb1) rb1.AddForceAtPosition(-resultV, target1.position, ForceMode.Impulse);
					if(rb2) rb2.AddForceAtPosition(resultV, target2.position, ForceMode.Impulse);
				}
				if(Vector3.Angle(resultV, component2) < 90) {
					if(rb1) rb1.AddForceAtPosition( resultV, target1.position, ForceMode.Impulse);
					if(rb2) rb2.AddForceAtPosition(-resultV, target2.position, ForceMode.Impulse);
				}
				
				// Each body also gets an impulse toward the other equal to the overshoot, e.g. 18
				// apart with a 17 limit gives 1.
				float excessDistance = distance - (maxDistance + additionalElasticDistance);
				if(rb1) rb1.AddForceAtPosition( normalized * excessDistance, target1.position, ForceMode.Impulse);
				if(rb2) rb2.AddForceAtPosition(-normalized * excessDistance, target2.position, ForceMode.Impulse);

			}
		}
	}
}
