/*
 * Draws a particle rope from this object to target that waves sideways within the XY plane, with a
 * random phase per instance and no work while its particle renderer is off screen.
 */
using System;
using UnityEngine;

[Serializable]
public class Seil : MonoBehaviour {
	public int zigs = 200;
	public float speed = 1;
	public float scale = 0.001f;
	public float size = 0.1f;
	
	public Transform target;
	
	ParticleEmitter pe;
	ParticleRenderer pr;
	float oneOverZigs;
	Particle[] particles;
	
	float random;
	
	public void Start ()
	{
		
		pe = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
		pr = (ParticleRenderer)GetComponentInChildren(typeof(ParticleRenderer));
		oneOverZigs = (float)(1.0 / (float)zigs);
		pe.emit = false;
		pe.Emit(zigs);
		particles = pe.particles;
		random = UnityEngine.Random.value * 1;
	}
	public void Update ()
	{
		if (!target || !pr.isVisible) return;
		
		Vector3 normal = target.position - transform.position;
		// Swapping components gives the in-plane perpendicular: a target straight to the right,
		// (1,0,0), gives normal (0,-1,0).
		normal = new Vector3(normal.y, -normal.x, 0).normalized;
		
		for (int i = 0; i < particles.Length; i+=1) {
			float position = oneOverZigs * i;
			
			Vector3 offset = Vector3.Lerp(transform.position, target.position, position);

			// PingPong over 5, times 5, shifts the phase anywhere between 0 and 25 radians.
			Vector3 sinNormal = normal * Mathf.Sin(position*2*Mathf.PI + 5*Mathf.PingPong(Time.time + random, 5));
			
			offset += sinNormal*scale;	
			
			particles[i].position = offset;
			particles[i].color = Color.white;
			particles[i].energy = 1;
			particles[i].size = size;
		}
		
		pe.particles = particles;
	}
}
