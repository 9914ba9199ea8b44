/*
 * Turns hits from the named ray into an acceleration that pushes the body away from the surfaces
 * it is approaching. Hits are added up as events arrive, then FixedUpdate applies their average
 * once and resets the sum.
 */
using UnityEngine;

public class RayAvoidBehavior : WightBehavior {
	
	public string rayName;
	public string relation;
	public Range force;
	public float groundDistance = 0.3f;
	
	protected Vector3 avoidForce;
	protected int avoidRays;
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		
		events.Consume<CollisionRayHitEventArgs>("RAY_HIT", OnRayHit, register);
	}
	
	protected void OnRayHit(object sender, CollisionRayHitEventArgs args) {
		if(!rayName.EqualsIgnoreCase(args.Name))
			return;
		
		if(!string.IsNullOrEmpty(relation)) {
			if(!Relations.Is(args.Info.transform.gameObject, relation))
				return;
		}
		
		Vector3 vel = Core.rigidbody.velocity;
		Vector3 normal = args.Info.normal;
		float dot = Vector3.Dot(vel, normal);
		// Only hits where velocity points into the surface count.
		if(dot >= 0)
			return;
		
		// Time until the body is within groundDistance of the surface: distance 1.3,
		// groundDistance 0.3, dot -2 gives time 0.5 and a requested deceleration of 4, limited by
		// force.
		float time = Mathf.Max(0, args.Info.distance-groundDistance) / Mathf.Abs(dot);
		avoidForce += normal * force.Clamp(-dot/time);
		avoidRays += 1;
	}
	
	protected void FixedUpdate() {
		if(avoidRays > 0)
			Core.rigidbody.AddForce(avoidForce/avoidRays, ForceMode.Acceleration);
		
		avoidForce = Vector3.zero;
		avoidRays = 0;
	}
}
