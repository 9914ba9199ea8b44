// Stand-in for the Unity engine: the Shuriken ParticleSystem, the legacy ParticleEmitter with its
// Particle, and ParticleAnimator. Nothing is drawn; the particles are kept, Emit adds them at the
// transform, and Advance (one for each kind, called each frame) moves and ages them, drops the dead
// ones and emits at the set rate.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public float angularVelocity { get; set; }
			public float startLifetime { get; set; }
			public float lifetime { get; set; }
			public Color32 color { get; set; }
			public uint randomSeed { get; set; }
		}

		const float StartLifetime = 5f, StartSpeed = 5f, StartSize = 1f;
		static readonly List<ParticleSystem> systems = new List<ParticleSystem> ();
		List<Particle> particles = new List<Particle> ();
		bool paused;
		float toEmit;

		public ParticleSystem () { systems.Add (this); }

		public float emissionRate { get; set; } = 10f;

		public bool enableEmission { get; set; } = true;

		public int particleCount { get { return particles.Count; } }

		public void Play () { paused = false; }

		public void Pause () { paused = true; }

		public bool IsAlive () { return particles.Count > 0 || (!paused && enableEmission && emissionRate > 0f); }

		/// <summary>
		/// Every particle starts at the transform's position and moves along its forward axis at
		/// the default speed. Unity's Emit instead places and aims particles by the system's shape
		/// module, which by default is a cone.
		/// </summary>
		public void Emit (int count)
		{
			for (var i = 0; i < count; i++)
				particles.Add (new Particle {
					position = transform.position,
					velocity = transform.forward * StartSpeed,
					size = StartSize,
					startLifetime = StartLifetime,
					lifetime = StartLifetime,
					color = Color.white,
					randomSeed = (uint)(Random.value * uint.MaxValue)
				});
		}

		// runs the simulation for t seconds and leaves the system paused, as Unity does
		public void Simulate (float t, bool withChildren = true, bool restart = true)
		{
			// The withChildren and restart arguments are ignored, so the particles already alive
			// step on from where they are. Unity, when restart is true, clears the system and
			// simulates from its start.
			Step (t);
			paused = true;
		}

		public int GetParticles (Particle[] particles)
		{
			var n = Mathf.Min (particles.Length, this.particles.Count);
			this.particles.CopyTo (0, particles, 0, n);
			return n;
		}

		public void SetParticles (Particle[] particles, int size) { this.particles = particles.Take (size).ToList (); }

		void Step (float dt)
		{
			for (var i = particles.Count - 1; i >= 0; i--) {
				var p = particles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				if (p.lifetime <= 0f)
					particles.RemoveAt (i);
				else
					particles[i] = p;
			}
			if (!enableEmission)
				return;
			toEmit += emissionRate * dt;
			Emit ((int)toEmit);
			toEmit -= (int)toEmit;
		}

		internal static void Advance (float dt)
		{
			systems.RemoveAll (s => s.destroyed);
			foreach (var s in systems.ToArray ())
				if (!s.paused && !s.gameObject.isAsset && s.gameObject.activeInHierarchy)
					s.Step (dt);
		}
	}

	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
		public float size { get; set; }
		public float rotation { get; set; }
		public float angularVelocity { get; set; }
		public Color color { get; set; }
	}

	public sealed class ParticleEmitter : Component
	{
		static readonly List<ParticleEmitter> emitters = new List<ParticleEmitter> ();
		List<Particle> live = new List<Particle> ();
		float toEmit;

		public ParticleEmitter () { emitters.Add (this); }

		public bool emit { get; set; } = true;

		public float minSize { get; set; } = 0.1f;

		public float maxSize { get; set; } = 0.1f;

		public float minEnergy { get; set; } = 3f;

		public float maxEnergy { get; set; } = 3f;

		public float minEmission { get; set; } = 50f;

		public float maxEmission { get; set; } = 50f;

		public float emitterVelocityScale { get; set; } = 0.05f;

		public Vector3 worldVelocity { get; set; }

		public Vector3 localVelocity { get; set; }

		public Vector3 rndVelocity { get; set; }

		public bool useWorldSpace { get; set; } = true;

		public bool rndRotation { get; set; }

		public float angularVelocity { get; set; }

		public float rndAngularVelocity { get; set; }

		// a copy, as Unity gives
		public Particle[] particles {
			get { return live.ToArray (); }
			set { live = value.ToList (); }
		}

		public int particleCount { get { return live.Count; } }

		// positions at the emitter: in the world, or in its own space when not useWorldSpace
		public void Emit (int count)
		{
			for (var i = 0; i < count; i++) {
				var r = Random.insideUnitSphere;
				var energy = Random.Range (minEnergy, maxEnergy);
				live.Add (new Particle {
					position = useWorldSpace ? transform.position : Vector3.zero,
					velocity = worldVelocity + transform.TransformDirection (localVelocity) + new Vector3 (r.x * rndVelocity.x, r.y * rndVelocity.y, r.z * rndVelocity.z),
					energy = energy,
					startEnergy = energy,
					size = Random.Range (minSize, maxSize),
					rotation = rndRotation ? Random.Range (0f, 360f) : 0f,
					angularVelocity = angularVelocity + Random.Range (-1f, 1f) * rndAngularVelocity,
					color = Color.white
				});
			}
		}

		public void Simulate (float deltaTime) { Step (deltaTime); }

		internal Vector3[] WorldPositions ()
		{
			return live.Select (p => useWorldSpace ? p.position : transform.TransformPoint (p.position)).ToArray ();
		}

		void Step (float dt)
		{
			for (var i = live.Count - 1; i >= 0; i--) {
				var p = live[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				p.rotation += p.angularVelocity * dt;
				if (p.energy <= 0f)
					live.RemoveAt (i);
				else
					live[i] = p;
			}
			if (!emit)
				return;
			toEmit += Random.Range (minEmission, maxEmission) * dt;
			Emit ((int)toEmit);
			toEmit -= (int)toEmit;
		}

		internal static void Advance (float dt)
		{
			emitters.RemoveAll (e => e.destroyed);
			foreach (var e in emitters.ToArray ())
				if (!e.gameObject.isAsset && e.gameObject.activeInHierarchy)
					e.Step (dt);
		}
	}

	/// <summary>
	/// Empty in this stub, so particles get no colour animation, force, damping or autodestruct.
	/// Unity's legacy ParticleAnimator applies all of these to the emitter's particles.
	/// </summary>
	public sealed class ParticleAnimator : Component
	{
	}
}
