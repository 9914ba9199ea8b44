using UnityEngine;

/// <summary>
/// Adds several sine offsets together and moves the transform only by the change since last frame,
/// so other movement still adds to it.
/// </summary>
public class SineMover : MonoBehaviour
{
    public SineWave[] waves;

    protected Vector3 lastOffset;

    protected bool wasEnabled;
    protected int observerCount;

    // Enable mover upon becoming target.
    protected void OnBecameTarget()
    {
        ++observerCount;

        if (!enabled) {
            enabled = true;
        }
    }

    protected void OnResignedTarget()
    {
        --observerCount;

        // Disable mover when no one is observing.
        if (!wasEnabled && observerCount == 0) {
            enabled = false;
        }
    }

    protected void Awake()
    {
        // Store enabled state of mover as it was in the editor.
        wasEnabled = enabled;
    }

    protected void Start()
    {
        foreach (SineWave wave in waves) {
            wave.amplitude += wave.randomAmplitude * Random.Range(-1f, 1f);
            wave.speed += wave.randomSpeed * Random.Range(-1f, 1f);
            wave.offset += wave.randomOffset * Random.Range(-1f, 1f);
            // offset is a fraction of a cycle; for example 0.25 gives a starting phase of pi/2.
            wave.time = 2*Mathf.PI*wave.offset;
        }
    }

    protected void Update()
    {
        Vector3 offset = Vector3.zero;
        foreach (SineWave wave in waves) {
            // One full cycle lasts 4*amplitude/speed seconds, so the mean speed matches speed;
            // amplitude 1 and speed 2 give a 2-second period. Zero amplitude adds nothing and is skipped.
            if (wave.amplitude == 0f) {
                continue;
            }
            wave.time += 2*Mathf.PI / (4*wave.amplitude / wave.speed) * Time.deltaTime;
            offset += wave.axis * Mathf.Sin(wave.time) * wave.amplitude;
        }

        // Applying only the delta avoids a drift away from the base position and lets the
        // transform still be moved elsewhere.
        transform.position += offset - lastOffset;

        // Update last offset.
        lastOffset = offset;
    }

    [System.Serializable]
    public class SineWave
    {
        public Vector3 axis;
        public float amplitude;
        public float randomAmplitude;
        public float speed;
        public float randomSpeed;
        public float offset;
        public float randomOffset;
        [System.NonSerialized] public float time;
    }
}
