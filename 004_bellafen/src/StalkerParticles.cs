using UnityEngine;

/// Targets the game object with FollowCamera
public class StalkerParticles : MonoBehaviour 
{
	[System.Serializable]
	public class Intensity 
	{
		public Range xRange;

		public float intensity = 1.0f;
	}

	// context-based global particle intensity factor, analogue to the light intensity factors in AmbientLight
	public Intensity[] regions;

	[HideInInspector]
	protected float camZToX; // conversion factor from camera FoV/aspect to width
	[HideInInspector]
	protected float camZToY; // conversion factor from camera FoV to heigth
	
	[HideInInspector]
	protected ParticleEmitter[] emitters; // cache all direct child particle emitters and systems
	[HideInInspector]
	protected ParticleSystem[] systems; // this is waaay faster than a map.
	// have to work with arrays as there's no indexer for the emitters' particle list or a Resize method for particle arrays
	[HideInInspector]
	protected float[,] emitterEmission;
	[HideInInspector]
	protected float[] systemEmission;
	
	[HideInInspector]
	protected float lastUpdateTime; // time (not frame) in seconds
	[HideInInspector]
	protected Vector3 lastUpdatePos;
	
	public float fadeSpeed = 0.2f; // intensity speed
	
	protected float updateInterval = 1.0f; // in seconds
	protected float updateDistance = 5.0f; // in units
	
	public float yOffset = 50.0f; // in units
	public bool preheat = true;
	
	protected float safetyMargin = 5.0f; // in units
	protected float intensity = -1.0f;
	
	/// <summary>
	/// Moves the field onto the camera (raised by yOffset) and caches the base emission values.
	/// </summary>
	protected void Start() {
		// cache component
		FollowCamera cam = FollowCamera.Main;
		cam.Frame.OnFramingChange += OnCameraFramingChange;
		OnCameraFramingChange(FollowCamera.Main.Frame);
		
		emitters = GetComponentsInChildren<ParticleEmitter>();		
		systems = GetComponentsInChildren<ParticleSystem>();
		// With nothing to drive, the component turns itself off and Update never runs.
		if(cam == null || (emitters.Length == 0 && systems.Length == 0)) 
		{
			enabled = false;
			return;
		}
				
		// try to harmonize with camera pos
		Vector3 oldPos = transform.position;
		transform.position = new Vector3(cam.transform.position.x, 
						                             cam.transform.position.y + yOffset,
						                             transform.position.z);
		
		// initialize cached data
		lastUpdatePos = cam.transform.position;
		
		// Base emissions are kept so SetIntensity always scales from the originals instead of
		// compounding.
		emitterEmission = new float[emitters.Length, 2];
		for(int i = 0; i < emitters.Length; i++) {
			emitterEmission[i,0] = emitters[i].minEmission;
			emitterEmission[i,1] = emitters[i].maxEmission;
		}
		
		systemEmission = new float[systems.Length];
		for(int i = 0; i < systems.Length; i++) {
			systemEmission[i] = systems[i].emissionRate;
		}
		
		if(preheat) {
			for(int i = 0; i < emitters.Length; i++) {
				emitters[i].Preheat(0f, 0.02f);
			}
		}
		
		// Existing ParticleSystem particles are shifted by the same jump the object just made, so
		// they keep their place relative to the field.
		Vector3 translation = transform.position - oldPos;
		for(int i = 0; i < systems.Length; i++) {
			ParticleAdapter adapter = ParticleAdapter.Adapt(systems[i]);
			for(int p = 0; p < adapter.total; p++) {
				adapter.current = p;
				adapter.position += translation;
			}
			adapter.Apply(systems[i]);
		}
	}

	protected void OnDisable() {
		FollowCamera cam = FollowCamera.LazyMain;
		if(cam != null)
			cam.Frame.OnFramingChange -= OnCameraFramingChange;
	}

	/// <summary>
	/// camZToY = tan(fov/2) is the half-height of the view per unit of depth. For example, a fov of
	/// 60 gives 0.577, so at depth 10 the half-height is 5.77. An aspect of 16/9 gives a half-width
	/// of 10.26.
	/// </summary>
	protected void OnCameraFramingChange(CameraFraming framing) {
		if(FollowCamera.Main.Cameras[0] == null)
			return;

		camZToY = Mathf.Tan(FollowCamera.Main.Cameras[0].fieldOfView * Mathf.Deg2Rad * .5f);
		camZToX = FollowCamera.Main.Frame.AspectRatio * camZToY;
	}
	
	/// <summary>
	/// The first region containing xPos wins. With no regions or no match, the factor is 1.
	/// </summary>
	protected float GetIntensity(float xPos) {
		if(regions == null || regions.Length == 0) {
			return 1.0f;
		}
		
		for(int i = 0; i < regions.Length; i++) {
			if(regions[i].xRange.IsInRange(xPos)) {
				return regions[i].intensity;
			}
		}
		
		return 1.0f;
	}
	
	protected void SetIntensity(float factor) {
		intensity = factor;
		for(int i = 0; i < emitters.Length; i++) {
			emitters[i].minEmission = emitterEmission[i,0] * factor;
			emitters[i].maxEmission = emitterEmission[i,1] * factor;
		}
		for(int i = 0; i < systems.Length; i++) {
			systems[i].emissionRate = systemEmission[i] * factor;
		}
	}
	
	protected void Update() 
	{
		// cache component
		FollowCamera cam = FollowCamera.Main;

		// A negative intensity marks "not set yet", so the first frame snaps to the region value
		// without fading.
		if(intensity < 0)
			SetIntensity(GetIntensity(cam.transform.position.x));
		else {
			// Later frames move toward the region value, and emission is only rewritten when the
			// value actually changes.
			float targetIntensity = intensity.Gravitate(GetIntensity(cam.transform.position.x), fadeSpeed);
			if(targetIntensity != intensity) 
				SetIntensity(targetIntensity);
		}

		Vector3 camVelocity = cam.transform.position - lastUpdatePos;

		// Relocation runs at most once per updateInterval, unless the camera has moved at least
		// updateDistance. The squared compare (25 for 5 units) avoids a square root.
		if(Time.time - lastUpdateTime < updateInterval && 
		   camVelocity.sqrMagnitude < updateDistance * updateDistance) {
			return;
		}
		
		// Turns displacement into average velocity over the time since the last relocation.
		camVelocity /= (Time.time - lastUpdateTime);
		
		transform.position = new Vector3(cam.transform.position.x, 
						                             cam.transform.position.y + yOffset,
						                             transform.position.z);
		
		for(int i = 0; i < emitters.Length; i++) {
			Stalk(emitters[i], camVelocity);
		}
		for(int i = 0; i < systems.Length; i++) {
			Stalk(systems[i], camVelocity);
		}		

		lastUpdateTime = Time.time;
		lastUpdatePos = cam.transform.position;
	}
	
	/// <summary>
	/// Particles outside the view that keep moving further out are moved to the opposite edge, so
	/// the field always covers the screen.
	/// </summary>
	protected void Stalk(Component particleSystem, Vector3 camVelocity) 
	{
		ParticleAdapter adapter = ParticleAdapter.Adapt(particleSystem);

		Vector3 camPos = FollowCamera.Main.transform.position;

		// track whether the system has changed
		bool changed = false;

		// iterate all particles
		for(int p = 0; p < adapter.total; p++) {
			adapter.current = p;

			// check whether this particle is output of the camara frustum
			Vector3 dist = adapter.position - camPos;
			// Half the view extent at the particle's depth, plus a margin so wrapping happens just
			// off screen.
			float panX = (camZToX * dist.z) + safetyMargin;
			bool outOfX = Mathf.Abs(dist.x) > (camZToX * dist.z) + safetyMargin;
			float panY = (camZToY * dist.z) + safetyMargin;
			bool outOfY = Mathf.Abs(dist.y) > (camZToY * dist.z) + safetyMargin;
			if(!outOfX && !outOfY) {
				continue;
			}				
			
			// check whether the particle is moving away from the camera
			Vector3 velocity = adapter.velocity - camVelocity;
			
			// straight on relocation to the other side of the frustum/ screen
			Vector3 newPos = adapter.position;
			// Only particles moving outward wrap. For example, with panX 10 and dist.x 13,
			// newPos.x = camPos.x - 10 - 3, which lands 13 on the other side.
			if(outOfX && Mathf.Sign(dist.x) == Mathf.Sign(velocity.x)) {
				newPos.x = (camPos.x - panX * Mathf.Sign(dist.x)) - dist.x % panX;
			}
			if(outOfY && Mathf.Sign(dist.y) == Mathf.Sign(velocity.y)) {
				newPos.y = (camPos.y - panY * Mathf.Sign(dist.y)) - dist.y % panY;
			}
			if(newPos != adapter.position) {
				adapter.position = newPos;
				changed = true;
			}
		}

		// apply if necessary; avoids overhead
		if(changed) {
			// Particles are written back only when one moved; otherwise the adapter is returned
			// unapplied.
			adapter.Apply(particleSystem);
		} else { 
			adapter.Return();
		}
	}
};	
