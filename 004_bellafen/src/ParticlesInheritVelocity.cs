using UnityEngine;

// Adds a horizontal velocity impulse to all particles of this script's game object's children.
// velocityFactor controls how drastic the impulse is reflected in the particles, randomFactor determines how much each partile's individual impulse varies from this impulse.
public class ParticlesInheritVelocity : MonoBehaviour 
{
	public float velocityFactor = 1;
	public float randomFactor = 1;

	public float maxVelocity = float.PositiveInfinity;

	protected void Start() {	
		// cancel out any rotation of the game object or its parent(s)
		transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Impulses add to the emitters' current velocities and are never reset here, so repeated calls
	/// accumulate.
	/// </summary>
	protected void InstantiateVelocity(Vector3 velocity) 
	{
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter emitter in emitters) 
		{
			// Only x is used. Its magnitude is capped at maxVelocity, and the sign is reapplied
			// below. For example, x = -8 with cap 5 adds -5 * velocityFactor.
			float constrainedVelocity = Mathf.Min(Mathf.Abs(velocity.x), maxVelocity);

			Vector3 worldVelocity = emitter.worldVelocity;
			worldVelocity.x += constrainedVelocity * velocityFactor * Mathf.Sign(velocity.x);
			emitter.worldVelocity = worldVelocity;
			
			Vector3 rndVelocity = emitter.rndVelocity;
			// The random spread grows with the unsigned speed, since it varies in both directions.
			rndVelocity.x += constrainedVelocity * randomFactor;
			emitter.rndVelocity = rndVelocity;
		}
	}
}
