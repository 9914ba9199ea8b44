using UnityEngine;

// Extensions to achieve particle system adaptations

public static class Particles
{
	// applies the particle system state of one game object recursively to another game object.
	// keeps the identity of particle emitters and particle systems (i.e. their parents) intact.
	public static void Move(GameObject source, GameObject target)
	{	
		// Emitters and systems are paired between the two hierarchies by name alone. With
		// duplicate names, the first target found wins. Sources with no match are skipped.
		ParticleEmitter[] sources = source.GetComponentsInChildren<ParticleEmitter>();
		ParticleEmitter[] targets = target.GetComponentsInChildren<ParticleEmitter>();
		
		foreach(ParticleEmitter system in sources) 
		{
			// Local-space particle positions are relative to their own transform, so copying them
			// would not preserve where they sit in the world.
			if(!system.useWorldSpace) 
			{
				continue;
			}
			
			// find matching emitter
			foreach(ParticleEmitter other in targets) {
				if(system.name == other.name) {
					other.particles = system.particles;
					break;
				}
			}
		}

		ParticleSystem[] sources2 = source.GetComponentsInChildren<ParticleSystem>();
		ParticleSystem[] targets2 = target.GetComponentsInChildren<ParticleSystem>();
		
		foreach(ParticleSystem system in sources2)
		{
			// find matching particle system
			foreach(ParticleSystem other in targets2)
			{
				if(system.name == other.name) {
					// The buffer is sized to the live count, so the target receives exactly that
					// many particles.
					ParticleSystem.Particle[] particles = new ParticleSystem.Particle[system.particleCount];
					system.GetParticles(particles);
					other.SetParticles(particles, particles.Length);
					break;
				}
			}
		}
	}
}
