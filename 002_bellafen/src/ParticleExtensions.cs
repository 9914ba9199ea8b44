using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// PARTICLE EXTENSIONS
/// Provides convenient methods for handling both Legacy and Shuriken particles
/// on GameObject, ParticleEmitter (Legacy) and ParticleSystem (Shuriken) 
/// without the need to differentiate between the versions.
/// 
/// Adapter that allows adjustments to be done on legacy and new shurikens 
/// without ever having to know which type is actually used.
/// 
/// [USAGE]
/// 
/// ParticleAdapter adapter = ParticleAdapter.Adapt(someParticleEmitterOrSystem);
/// adapter.lifetime = yourNewLifetimeForParticles;
/// adapter.Apply(somePEorPS);
/// adapter.Return(); // only called on shurikens
/// 
/// Most values are supported such as angularVelocity, position, rotation, size, 
/// velocity and more. Can be used as IEnumerable so you can run foreach.
/// 
public struct ParticleAdapter : IEnumerable, IEnumerable<ParticleAdapter> {

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    /// Changes made through enumerated adapters in foreach
    /// write to these arrays.
    /// 

    /// ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --
    /// OWNED BY THE ADAPTER. The shuriken array is returned to the pool
    /// on Apply() or Return().

    public Particle[] legacy;

    /// <summary>
    /// The array may come from the pool and be longer than the particle data. shurikenCount, not
    /// shuriken.Length, is the valid count.
    /// </summary>
    public UnityEngine.ParticleSystem.Particle[] shuriken;
    public int shurikenCount;

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    public int current;

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    public static Component GetParticleComponent(GameObject target) {
        // A legacy emitter wins when both components are present, same as EitherOr.
        ParticleEmitter emitter = target.GetComponent<ParticleEmitter>();
        if (emitter != null) {
            return emitter;
        } else {
            UnityEngine.ParticleSystem system = target.GetComponent<UnityEngine.ParticleSystem>();
            if (system != null) {
                return system;
            } else {
                return null;
            }
        }
    }

    public static ParticleAdapter Adapt(Component target) {
        ParticleAdapter adapter = new ParticleAdapter();
        adapter.Load(target);
        return adapter;
    }

    public static ParticleAdapter Adapt(UnityEngine.ParticleSystem system) {
        ParticleAdapter adapter = new ParticleAdapter();
        adapter.Load(system);
        return adapter;
    }

    public static ParticleAdapter Adapt(ParticleEmitter emitter) {
        ParticleAdapter adapter = new ParticleAdapter();
        adapter.Load(emitter);
        return adapter;
    }

    public void Load(Component target) {
        UnityEngine.ParticleSystem system = target as UnityEngine.ParticleSystem;
        if (system != null) {
            this.Load(system);
        } else {
            ParticleEmitter emitter = target as ParticleEmitter;
            if (emitter != null) {
                this.Load(emitter);
            } else {
                throw new ArgumentException("Component not a ParticleSystem or ParticleEmitter");
            }
        }
    }

    public void Load(UnityEngine.ParticleSystem system) {
        // The count is read before GetParticles so the pooled array is long enough. total and
        // Apply use this count.
        shurikenCount = system.particleCount;
        shuriken = GetArray(shurikenCount);
        system.GetParticles(shuriken);
        // Clearing the other array keeps the adapter to one kind, which every accessor relies on
        // by testing legacy first.
        legacy = null;
        current = 0;
    }

    public void Load(ParticleEmitter emitter) {
        // Edits reach the emitter only when Apply assigns this array back.
        legacy = emitter.particles;
        shuriken = null;
        current = 0;
    }

    public void Apply(Component target) {
        UnityEngine.ParticleSystem system = target as UnityEngine.ParticleSystem;
        if (system != null) {
            this.Apply(system);
        } else {
            ParticleEmitter emitter = target as ParticleEmitter;
            if (emitter != null) {
                this.Apply(emitter);
            } else {
                throw new ArgumentException("Component not a ParticleSystem or ParticleEmitter");
            }
        }
    }

    public void Apply(UnityEngine.ParticleSystem system) {
        if (shuriken != null) {
            system.SetParticles(shuriken, shurikenCount);
            // The array goes back to the pool and the field is cleared, so this adapter holds no
            // particles afterwards and cannot be applied again.
            this.Return();
        } else if (legacy != null) {
            throw new Exception("Cannot apply legacy particles to shuriken.");
        } else {
            throw new Exception("Cannot apply, adapter does not contain any particles.");
        }
    }

    public void Apply(ParticleEmitter emitter) {
        if (legacy != null) {
            emitter.particles = legacy;
            // Cleared so that a second Apply throws rather than reapplying.
            legacy = null;
        } else if (shuriken != null) {
            throw new Exception("Cannot apply shuriken particles to legacy emitter.");
        } else {
            throw new Exception("Cannot apply, adapter does not contain any particles.");
        }
    }

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    public void Return() {
        if (shuriken != null) {
            ReturnArray(shuriken);
            shuriken = null;
        }
    }

    public bool IsValid {
        get {
            return (legacy != null || shuriken != null);
        }
    }

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    public int total {
        get {
            // For shuriken this is shurikenCount, since the pooled array can be longer.
            return (legacy != null ? legacy.Length : shurikenCount);
        }
    }

    /// <summary>
    /// Accessors use legacy when it is set, else shuriken. current must be within [0, total). An
    /// adapter holding neither throws on access.
    /// </summary>
    public float angularVelocity {
        get {
            return (legacy != null ? legacy[current].angularVelocity : shuriken[current].angularVelocity);
        }
        set {
            if (legacy != null) {
                legacy[current].angularVelocity = value;
            } else {
                shuriken[current].angularVelocity = value;
            }
        }
    }

    public Color32 color32 {
        get {
            // Legacy particles store Color, so the value is converted each way.
            return (legacy != null ? (Color32)legacy[current].color : shuriken[current].color);
        }
        set {
            if (legacy != null) {
                legacy[current].color = (Color)value;
            } else {
                shuriken[current].color = value;
            }
        }
    }

    public Color color {
        get {
            return (legacy != null ? legacy[current].color : (Color)shuriken[current].color);
        }
        set {
            if (legacy != null) {
                legacy[current].color = value;
            } else {
                shuriken[current].color = value;
            }
        }
    }

    /// <summary>
    /// Legacy energy and shuriken lifetime are exposed under one name; startLifetime below pairs
    /// startEnergy the same way.
    /// </summary>
    public float lifetime {
        get {
            return (legacy != null ? legacy[current].energy : shuriken[current].lifetime);
        }
        set {
            if (legacy != null) {
                legacy[current].energy = value;
            } else {
                shuriken[current].lifetime = value;
            }
        }
    }

    public Vector3 position {
        get {
            return (legacy != null ? legacy[current].position : shuriken[current].position);
        }
        set {
            if (legacy != null) {
                legacy[current].position = value;
            } else {
                shuriken[current].position = value;
            }
        }
    }

    public float rotation {
        get {
            return (legacy != null ? legacy[current].rotation : shuriken[current].rotation);
        }
        set {
            if (legacy != null) {
                legacy[current].rotation = value;
            } else {
                shuriken[current].rotation = value;
            }
        }
    }

    public float size {
        get {
            return (legacy != null ? legacy[current].size : shuriken[current].size);
        }
        set {
            if (legacy != null) {
                legacy[current].size = value;
            } else {
                shuriken[current].size = value;
            }
        }
    }

    public float startLifetime {
        get {
            return (legacy != null ? legacy[current].startEnergy : shuriken[current].startLifetime);
        }
        set {
            if (legacy != null) {
                legacy[current].startEnergy = value;
            } else {
                shuriken[current].startLifetime = value;
            }
        }
    }

    public Vector3 velocity {
        get {
            return (legacy != null ? legacy[current].velocity : shuriken[current].velocity);
        }
        set {
            if (legacy != null) {
                legacy[current].velocity = value;
            } else {
                shuriken[current].velocity = value;
            }
        }
    }

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --

    public IEnumerator<ParticleAdapter> GetEnumerator() {
        // A copy of this struct that shares its arrays. Setters on the yielded copies write into
        // the same particle data, while this adapter's current stays unchanged.
        ParticleAdapter adapter = this;
        for (int i = 0; i < this.total; i++) {
            adapter.current = i;
            yield return adapter;
        }
    }

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- --
    // POOLING

    static List<UnityEngine.ParticleSystem.Particle[]> arrays;

    public UnityEngine.ParticleSystem.Particle[] GetArray(int length) {
        // The pool is sorted by ascending length, so the last array is the longest; if even it is
        // too short, a new one is allocated. Otherwise the first fit is the smallest that
        // suffices. With pooled lengths 10, 50 and 200, a request for 40 takes the 50 and one for
        // 300 allocates.
        if (arrays == null || arrays.Count == 0 || arrays[arrays.Count - 1].Length < length) {
            return new UnityEngine.ParticleSystem.Particle[length];
        } else {
            for (int i = 0; i < arrays.Count; i++) {
                if (arrays[i].Length >= length) {
                    UnityEngine.ParticleSystem.Particle[] array = arrays[i];
                    arrays.RemoveAt(i);
                    return array;
                }
            }
            throw new Exception("Failed looking for a suitable array.");
        }
    }

    public void ReturnArray(UnityEngine.ParticleSystem.Particle[] array) {
        if (arrays == null) {
            arrays = new List<UnityEngine.ParticleSystem.Particle[]>();
        }
        arrays.Add(array);
        // Sorting keeps the ascending order GetArray depends on. The pool is static and shared by
        // all adapters.
        arrays.Sort((UnityEngine.ParticleSystem.Particle[] a, UnityEngine.ParticleSystem.Particle[] b) => a.Length.CompareTo(b.Length));
    }
}

/// <summary>
/// Automatically detects if it's a Legacy Emitter or Shuriken System and
/// emit particles.
/// 
/// If no explicit count passed, uses the System emitter rate or averages
/// the Legacy Emitter's emission values.
/// </summary>
public static class ParticleExtensions {

    /// <summary>
    /// Emit the specified count. Optional. Defaults to average emission from legacy 
    /// or to the emission rate of Shuriken.
    /// </summary>
    public static int ParticlesEmit(this GameObject target, int count = 0) {
        // The lambdas assign to the captured count, so the returned value is the count actually
        // emitted. It is 0 when no component is found.
        if (EitherOr(target,
            (ParticleEmitter pe) => {
                // The cast applies before the division: min 3.5 and max 4 give (int)7.5 = 7, then
                // 7 / 2 = 3.
                if (count <= 0) { count = (int)(pe.minEmission + pe.maxEmission) / 2; }
                pe.Emit(count);
            },
            (UnityEngine.ParticleSystem ps) => {
                // The rate is truncated: 12.7 per second emits 12.
                if (count <= 0) { count = (int)ps.emissionRate; }
                ps.Emit(count);
            })) {
            return count;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Legacy: preheats the emitter - useful if you want to export and import particles into an object before
    /// actually ever instantiating the particles (ie drawing can start right with the first frame). This runs
    /// an accelerated, stepped simulation. The higher the step value, the less accurate, yet the faster the
    /// pre-calcuations are finished. Using 0.02f seems to be a good tradeoff. Played around with automatic assignments
    /// and real world times yet it's not really widely adjustable. If a value cannot be ensured, it's better to pass
    /// a time value that's definitely sufficient rather than the maximum energy of a particle (which might play too short).
    /// </summary>
    public static void Preheat(this ParticleEmitter emitter, float time = 0.0f, float timeStep = 0.02f) {
        if (time <= 0.0f) {
            time = emitter.maxEnergy;
        }
        // Carries fractional emissions between steps. At 30 per second and a 0.02 step, each step
        // adds 0.6, so five steps emit 0, 1, 0, 1, 1: three particles in 0.1 s.
        float uncastEmits = 0.0f;
        // A time of 1 with the default step runs about 50 steps. Emitting before Simulate lets
        // each step's new particles be simulated in that same step.
        for (float timer = 0.0f; timer < time; timer += timeStep) {
            uncastEmits += UnityEngine.Random.Range(emitter.minEmission, emitter.maxEmission) * timeStep;
            emitter.Emit((int)uncastEmits);
            uncastEmits = uncastEmits % 1.0f;
            emitter.Simulate(timeStep);
        }
    }

    /// <summary>
    /// Allows to arrange particles in the array by using the ParticleAdapter.
    /// </summary>
    /// <param name="emitter">Emitter.</param>
    /// <param name="points">Points.</param>
    public static void Arrange(this ParticleEmitter emitter, Vector3[] points) {
        ParticleAdapter adapter = ParticleAdapter.Adapt(emitter);
        // Only the first min(points.Length, total) particles move. Extra points are ignored and
        // other particles keep their positions.
        for (int i = 0; i < points.Length && i < adapter.total; i++) {
            adapter.current = i;
            adapter.position = points[i];
        }
        adapter.Apply(emitter);
    }

    /// <summary>
    /// Allows to arrange particles in the array by using the ParticleAdapter.
    /// </summary>
    /// <param name="system">System.</param>
    /// <param name="points">Points.</param>
    public static void Arrange(this UnityEngine.ParticleSystem system, Vector3[] points) {
        ParticleAdapter adapter = ParticleAdapter.Adapt(system);
        // Same bounds as the legacy overload; Apply here also returns the pooled array.
        for (int i = 0; i < points.Length && i < adapter.total; i++) {
            adapter.current = i;
            adapter.position = points[i];
        }
        adapter.Apply(system);
    }

    /// <summary>
    /// Allows to arrange particles in the array by passing it through the
    /// GameObject directly. Detects the Particle Emitter or Particle System component used.
    /// </summary>
    /// <param name="target">go.</param>
    /// <param name="points">Points.</param>
    public static void ParticlesArrange(this GameObject target, Vector3[] points) {
        Component emitter = ParticleAdapter.GetParticleComponent(target);
        // A default adapter has both arrays null, so IsValid fails and nothing is applied when no
        // component exists.
        ParticleAdapter adapter = emitter != null ? ParticleAdapter.Adapt(emitter) : new ParticleAdapter();
        if (!adapter.IsValid) {
            Debug.LogWarning("v: No emitter found on " + target.name);
            return;
        }
        for (int i = 0; i < points.Length && i < adapter.total; i++) {
            adapter.current = i;
            adapter.position = points[i];
        }
        adapter.Apply(emitter);
    }

    // ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- ---- 
    // INTERNAL

    static bool EitherOr(GameObject target, Action<ParticleEmitter> emitterAction, Action<UnityEngine.ParticleSystem> systemAction) {
        // Legacy is tried first, so an object with both components gets only the emitter call.
        ParticleEmitter emitter = target.GetComponent<ParticleEmitter>();
        if (emitter != null) {
            emitterAction(emitter);
            return true;
        } else {
            UnityEngine.ParticleSystem system = target.GetComponent<UnityEngine.ParticleSystem>();
            if (system != null) {
                systemAction(system);
                return true;
            } else {
                Debug.LogWarning("No particle emitter or system found on " + target.name);
                return false;
            }
        }
    }
}
