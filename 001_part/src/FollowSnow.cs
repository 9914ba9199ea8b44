/*
 * Keeps a snow particle system centred on the camera's x and wraps particles that leave the
 * camera's horizontal view, so the snow looks endless. Awake gathers the child emitters, picks the
 * camera and stores full emission values. Update optionally fades emission by camera x. When the
 * camera has moved far enough or enough time has passed, it then moves the system and mirrors
 * off-screen particles to the opposite side.
 */
using System;
using UnityEngine;

[Serializable]
public class FollowSnow : MonoBehaviour
{
	public Transform cameraTransform;
	public float diffThreshold = 1;
	public float timeThreshold = 1;
	public int particleDirection = -1;
	public float yOffset = 10;
	public bool enableFadeIn;
	public float startFadeInAt;
	public float fadeInLength;
	public bool enableFadeOut;
	public float startFadeOutAt;
	public float fadeOutLength;
	
	protected bool running = true;
	protected bool fading;
	protected float xDiffThreshold = 0.1f;
	protected ParticleEmitter[] particleEmitters;
	protected float[,] fullValues; // array of particleEmitter, min, max;
	protected float lastMove;
	protected float lastCameraX;
	protected Camera cam;
	
	public virtual void Awake()
	{
		if (particleDirection != 0) {
			// Reduces any non-zero direction to -1 or 1 to match the comparisons in Update; a
			// direction of 0 picks neither wrap branch while the camera is still.
			particleDirection = (int)Mathf.Sign(particleDirection);
		}
		
		Component[] comp = gameObject.GetComponentsInChildren(typeof(ParticleEmitter));
		particleEmitters = new ParticleEmitter[comp.Length];
		for (int i = 0; i < comp.Length; i++) {
			particleEmitters[i] = (ParticleEmitter)comp[i];
		}
		
		if (particleEmitters.Length == 0) {
			enabled = false;
			return;
		}
		
		if (!cameraTransform || !cameraTransform.GetComponent<Camera>()) {
			cam = Camera.main;
		}
		else {
			cam = cameraTransform.GetComponent<Camera>();
		}
		
		if (!cameraTransform) {
			cameraTransform = Camera.main.transform;
		}
		
		Vector3 position = transform.position;
		position.x = cameraTransform.position.x;
		transform.position = position;
		lastCameraX = cameraTransform.position.x;
		
		if (enableFadeIn || enableFadeOut) {
			// Full emission is stored only when a fade is enabled, and SetStrength reads these
			// values, so it depends on this allocation.
			fullValues = new float[particleEmitters.Length, 2];
			for (int i = 0; i < particleEmitters.Length; i++) {
				fullValues[i,0] = particleEmitters[i].minEmission;
				fullValues[i,1] = particleEmitters[i].maxEmission;
			}
		}
	}
	
	public virtual void SetStrength(float strength)
	{
		for (int i = 0; i < particleEmitters.Length; i++) {
			particleEmitters[i].minEmission = strength * fullValues[i,0];
			particleEmitters[i].maxEmission = strength * fullValues[i,1];
		}
	}
	
	public virtual void Update()
	{
		if (enableFadeIn || enableFadeOut) {
			// we calculate checks now only 2 times per second. this shouldn't be
			// a problem - hopefully.
			if (OnlyEvery.Seconds(0.5f, this)) {
				if ((enableFadeIn && cameraTransform.position.x > startFadeInAt && cameraTransform.position.x < startFadeInAt+fadeInLength) ||
				    (enableFadeOut && cameraTransform.position.x > startFadeOutAt && cameraTransform.position.x < startFadeOutAt+fadeOutLength)) {
					fading = true;
					float strength;
					// Fade-out wins where both ranges apply. Example: startFadeOutAt 100,
					// fadeOutLength 20 and camera x 105 give strength 0.75; fade-in with the same
					// numbers would give 0.25.
					if (enableFadeOut && cameraTransform.position.x >= startFadeOutAt) {
						strength = 1 - (cameraTransform.position.x - startFadeOutAt) / fadeOutLength;
					}
					else {
						strength = (cameraTransform.position.x - startFadeInAt) / fadeInLength;
					}
					SetStrength(strength);
				}
				else {
					// Outside both fade ranges: restore full strength between them, or silence the
					// snow before fade-in or after fade-out.
					if (!running && 
					    (!enableFadeIn || cameraTransform.position.x > startFadeInAt) && 
					    (!enableFadeOut || cameraTransform.position.x < startFadeOutAt)) {
						running = true;
						fading = false;
						SetStrength(1);
					}
					if (running && 
					    ((enableFadeIn && cameraTransform.position.x < startFadeInAt) || 
					 (enableFadeOut && cameraTransform.position.x > startFadeOutAt + fadeOutLength))) {
						running = false;
						fading = false;
						SetStrength(0);
					}
				}
				
				if (!running && !fading) {
					return;
				}
			}
		}
		
		float diff = cameraTransform.position.x - lastCameraX;
		// Repositions when timeThreshold seconds have passed since the last move or the camera has
		// moved more than diffThreshold since then; lastCameraX only updates here, so small moves
		// add up.
		if (lastMove + timeThreshold < Time.time || Mathf.Abs(diff) > diffThreshold) {
			Vector3 position = transform.position;
			position.x = cameraTransform.position.x;
			position.y = cameraTransform.position.y + yOffset;
			transform.position = position;
		
			// Horizontal half-width of the view per unit of depth: aspect 1.6 and 60 degrees fov
			// give about 0.92, so at depth 10 the visible edge is about 9.2 units from camera x.
			float near = cam.aspect * Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad/2);

			float z = cameraTransform.position.z;
			float cx = cameraTransform.position.x;


			// Treats jitter below xDiffThreshold as no movement, letting particleDirection choose
			// the side to wrap.
			if (Mathf.Abs(diff) < xDiffThreshold) diff = 0;
			
			for (int i = 0; i < particleEmitters.Length; i++) {
				Particle[] particles = particleEmitters[i].particles;
	
		        for (int j=0;j<particles.Length;j++) {
					float particleNear = near * Mathf.Abs(particles[j].position.z - z);
					
		        	// Particles past the trailing edge are mirrored across camera x (2·cx − x):
		        	// with cx 0, a particle at x −12 moves to 12.
		        	if (diff > 0 || (diff == 0 && particleDirection == -1)) {
		        		if (particles[j].position.x < cx - particleNear) {
							Vector3 particlePosition = particles[j].position;
							particlePosition.x = particlePosition.x + 
								(cx - particlePosition.x)*2;
							particles[j].position = particlePosition;
						}
		        	}
					else if (diff < 0 || (diff == 0 && particleDirection == 1)) {
						if (particles[j].position.x > cx + particleNear) {
							Vector3 particlePosition = particles[j].position;
						 	particlePosition.x = particlePosition.x - 
								(particlePosition.x - cx)*2;
							particles[j].position = particlePosition;
						}
					}
				}
				
		        // Writing the array back is what applies the changed positions to the emitter.
		        particleEmitters[i].particles = particles;
			}
			
			lastCameraX = cameraTransform.position.x;
			lastMove = Time.time;
		}
	}
}
