/*
 * Lays a fixed set of particles along the line from this object to target each frame, nudging them
 * diagonally by a sine wave whose frequency swings with time, to draw a wobbling rope.
 */
using System;
using UnityEngine;

[Serializable]
public class BungieSeilParticle : MonoBehaviour {

	public int zigs = 200;
	public float speed = 1;
	public float scale = 0.001f;
	public float size = 0.1f;
	
	public Transform target;
	
	ParticleEmitter pe;
	float oneOverZigs;
	Particle[] particles;
	
	public void Start ()
	{

		pe = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
		
		
		oneOverZigs = (float)(1.0 / (float)zigs);
		pe.emit = false;
		pe.Emit(zigs);
		particles = pe.particles;
	}
	public void Update ()
	{
		if (!target) return;
		
		// Particle i sits at fraction i/zigs of the way; with zigs 200, particle 50 lands a
		// quarter along, and the last stops just short of target.
		for (int i = 0; i < particles.Length; i+=1) {
			float position = oneOverZigs * i;
			
			Vector3 offset = Vector3.Lerp(transform.position, target.position, position);

			Vector3 sinNormal = Vector3.one * Mathf.Sin(position*2*Mathf.PI*Mathf.PingPong(Time.time, 1));
			
			offset += sinNormal*scale;	
			
			particles[i].position = offset;
			particles[i].color = Color.white;
			particles[i].energy = 1;
			particles[i].size = size;
		}
		
		pe.particles = particles;
	}
}
