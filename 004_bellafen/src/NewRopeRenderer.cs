/*
 * Draws a rope as a row of particles stretched between two targets. Update rebuilds the particle
 * array whenever the element count implied by the length settings changes. LateUpdate places each
 * particle on the line with a sine-shaped sag and a damped sway offset, then turns it to face the
 * next one. AddForce collects sway input that LateUpdate uses once and then clears.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class NewRopeRenderer : MonoBehaviour {

	public Transform target1;
	public Transform target2;

	public float elementLength = 1f;
	public float minSize = 0.2f;
	public float maxSize = 0.3f;
	public float maxDistance = 10f;
	public float additionalElasticDistance = 10f;
	public float hangDamping = 1f;
	public float hangCenterForce = 30f;
	public float hangExternalForceMultiplier = 3;

	Vector3 hangPosition;
	Vector3 hangVelocity;
	ParticleSystem pe;
	float oneOverParticleCount;
	ParticleSystem.Particle[] particles;

	void Awake () {
		pe = GetComponent<ParticleSystem>();
		pe.Pause();
	}
	
	void Update () {

		if(!target1 || !target2) return;
		
		// With NewRope's defaults (15 + 2) and elementLength 1, this gives 17 particles.
		int maxParticles = Mathf.CeilToInt((maxDistance + additionalElasticDistance) / elementLength);
		
		if(particles == null || particles.Length != maxParticles) {
			
			oneOverParticleCount = 1f/maxParticles;
			particles = new ParticleSystem.Particle[maxParticles];
			
			for(int i = 0; i < maxParticles; i++) {
				particles[i].size = Random.Range(minSize, maxSize);
				particles[i].color = Color.white;
				particles[i].angularVelocity = 0;
				particles[i].velocity = Vector3.zero;
				particles[i].startLifetime = 1;
				particles[i].lifetime = Random.value;
				particles[i].randomSeed = (uint)(Random.value * uint.MaxValue);
			}
			
			pe.SetParticles(particles, maxParticles);
			pe.Simulate(0.0001f);
			
		}
		
	}

	Vector3 force;

	public void AddForce(Vector3 force) {
		this.force += force * hangExternalForceMultiplier;
	}

	float hangDown = 1;
	
	void LateUpdate() {

		if(!target1 || !target2) {
			particles = null;
			pe.SetParticles(particles, 0);
			return;
		}
		
		// The value is 1 when the targets coincide and 0 at maxDistance or beyond; with
		// maxDistance 15 and targets 5 apart it is 2/3, giving a hangDown of 5.
		float distanceFrac = Mathf.InverseLerp(maxDistance, 0, (target2.position - target1.position).magnitude);
		hangDown = distanceFrac * maxDistance / 2f;

		// The pull back toward zero goes through AddForce, so hangExternalForceMultiplier scales
		// it as well.
		AddForce(-hangPosition * hangCenterForce * Time.deltaTime);

		hangVelocity += force;
		hangPosition += hangVelocity * Time.deltaTime;
		hangPosition *= Mathf.Exp(-Time.deltaTime * hangDamping);

		if(distanceFrac >= 0.99f) {
			hangVelocity = Vector3.zero;
		}

		// Cleared every frame, so only forces added since the previous LateUpdate have an effect.
		force = Vector3.zero;
		
		int len = pe.GetParticles(particles);
		for(int i = 0; i < len; i++) {
			
			// alpha runs from 0 to (n-1)/n, so the sag sine is 0 at target1 and peaks midway; the
			// sway term vanishes when the rope is fully stretched (distanceFrac 0).
			float alpha = oneOverParticleCount * i;
			
			Vector3 pos = Vector3.Lerp (target1.position, target2.position, alpha);

			float alhpaCurve = Mathf.Sin(alpha * Mathf.PI);
			pos += Vector3.down * alhpaCurve * hangDown;
			pos += hangPosition * 0.5f * Mathf.Sin(alhpaCurve * distanceFrac * Mathf.PI * .5f);

			particles[i].position = pos;
			
		}
		
		for(int i = 0; i < len; i++) {
			Vector3 prevDiff;
			if(i == particles.Length-1) {
				prevDiff = target2.position - particles[i].position;
			} else {
				prevDiff = particles[i+1].position - particles[i].position;
			}
			particles[i].rotation = -Mathf.Atan2(prevDiff.y, prevDiff.x) * Mathf.Rad2Deg;
			
			// Seeds are drawn uniformly over the uint range, so roughly half the elements are
			// flipped.
			if(particles[i].randomSeed > int.MaxValue)
				particles[i].rotation += 180;
		}
		
		pe.SetParticles(particles, len);

	}
	
}
