using UnityEngine;

/// <summary>
/// Draws a rope as particles laid along a Hermite curve through the control transforms, rewriting
/// positions every frame instead of letting the particle system simulate them.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class RopeSplineRenderer : MonoBehaviour 
{
	public Transform[] controlTransforms;
	public float minSize = 0.5f;
	public float maxSize = 1.5f;
	public int particleCount = 300;
	
	private ParticleSystem pe;	private float oneOverParticleCount;
	private ParticleSystem.Particle[] particles;
	private int[] densities;
	private Vector3[] hermitePoints;
	private int numberOfPoints = 3;

	void LateUpdate () 
	{ 
		// With fewer than two control transforms the rope is cleared; later steps index controlTransforms[0]
		// and [1], so at least two entries are needed past this point.
		if (controlTransforms.Length < 2)
		{
			if (!pe)
			{
				pe = GetComponent<ParticleSystem>();
				pe.Pause();
			}
			particles = null;
			pe.SetParticles(new ParticleSystem.Particle[0], 0);
			return;
		}
		
		// Rebuild when the control count changes or the system no longer holds exactly
		// particleCount particles, so the buffers always match both.
		if (densities == null || densities.Length != controlTransforms.Length || pe.particleCount != particleCount)
		{ 
			Initialize();
		}
		
		// Last frames particles.
		int aliveParticles = pe.GetParticles(particles);
		
		// Update this frames particles.
		UpdateParticles(particles, aliveParticles);
		
		// Engage
		pe.SetParticles(particles, aliveParticles);
		// Simulating zero time with restart and without children applies the new particle data
		// without advancing the effect.
		pe.Simulate(0, true, false);
	}
	
	/// <summary>
	/// Initialize the particle effect array and set up particle properties.
	/// </summary>
	private void Initialize ()
	{
		if (!pe)
		{
			pe = GetComponent<ParticleSystem>();
			// Paused so the system never moves or ages the particles on its own; every position
			// comes from UpdateParticles.
			pe.Pause();
		}
		
		densities = new int[controlTransforms.Length];
		// Each segment between neighbouring controls gets numberOfPoints Hermite points, e.g. 4
		// controls and 3 points give 9.
		hermitePoints = new Vector3[(controlTransforms.Length - 1) * numberOfPoints];
		
		particles = new ParticleSystem.Particle[particleCount];
		for (int i = 0; i < particleCount; i++)
		{
			// Default particle properties.
			particles[i].color = Color.white;
			particles[i].angularVelocity = 0;
			particles[i].velocity = Vector3.zero;
			particles[i].startLifetime = 1;
			
			// A random starting lifetime keeps the particles from all reaching the end of their
			// life in the same frame.
			particles[i].lifetime = Random.value;
			
			// Random value between 0 & 2^32.
			particles[i].randomSeed = (uint)(Random.value * uint.MaxValue);
			
			// Use the random seed to get a randomly interpolated value between maxSize & minSize.
			particles[i].size = GetParticleSize(particles[i].randomSeed);
		}
		UpdateParticles(particles, particleCount);
		
		pe.SetParticles(particles, particleCount);
		pe.Simulate(0, true, false);
	}
	
	private float GetParticleSize (uint randomSeed)
	{
		// Scaling the seed fraction by 4 and keeping the fractional part maps it into 0-1, e.g. a
		// seed at 0.3 of the range gives 1.2 % 1 = 0.2.
		return Mathf.Lerp(minSize, maxSize,(float) randomSeed / uint.MaxValue * 4 % 1);//From3.0 legacy. (float)particles[i].randomSeed / uint.MaxValue was interpolated over the range 0-4 rather than 0-1. % 1 then gave us values between 0 and 1.
	}
	
	private void UpdateParticles (ParticleSystem.Particle[] particles, int particleCount)
	{
		// Calculate all hermite points used for interpolation.
		UpdateHermite();
		
		// Using floats here so I dont keep converting to floats during the particle loop.
		float totalParticles = particleCount - 1;
		float totalControlPoints = controlTransforms.Length - 1;
		float totalHermitePoints = hermitePoints.Length - 1;
		
		Transform prevControl = controlTransforms[0];
		Transform control = controlTransforms[1];
		Transform nextControl = control;
		Vector3 prevHermitePoint = Vector3.zero;
		
		// Seeds above int.MaxValue, about half of them, get a 180 degree flip below, so the
		// particles do not all face one way.
		uint minRandomSeed = int.MaxValue;
		
		for (int i = 0; i < particleCount; i++)
		{
			// t runs from 0 at the first particle to 1 at the last, e.g. 300 particles step by
			// 1/299.
			float t = i / totalParticles;
			
			// Grab the closest transform for size calculations.
			control = controlTransforms[Mathf.CeilToInt(t * totalControlPoints)];
			
			// If there's been a change in the control transform we'll need to update the
			// previous transform so we can interpolate between the 2 properly.
			if (control != nextControl)
			{
				prevControl = nextControl;
			}
			nextControl = control;
			
			// A particle whose segment touches a missing control transform is hidden by giving it
			// zero size.
			if (prevControl != null && control != null)
			{
				particles[i].size = GetParticleSize(particles[i].randomSeed);
			}
			else
			{
				particles[i].size = 0;
			}

	
			// Position along the Hermite point list; the integer part picks the pair of points and
			// the fraction blends between them.
			float unCeiling = t * totalHermitePoints;

			int prevHermiteIndex = (int)unCeiling;
			int nextHermiteIndex = Mathf.CeilToInt(unCeiling);
			// On an exact point both indices match, so one is moved to keep a real pair; the blend
			// weight becomes 1 or 0 and the position still lands on that point.
			if (prevHermiteIndex == nextHermiteIndex)
			{
				if (prevHermiteIndex > 0) {
					prevHermiteIndex--;
				}else if (nextHermiteIndex < totalHermitePoints) {
					nextHermiteIndex++;
				}
			}
			Vector3 prevPos = hermitePoints[prevHermiteIndex];
			Vector3 nextPos = hermitePoints[nextHermiteIndex];

			particles[i].position = Vector3.Lerp(prevPos, nextPos, unCeiling - prevHermiteIndex);
			
			// Hermite points left at the origin, where controls are missing, would pull a particle
			// to the origin, so such particles are hidden.
			if (particles[i].position == Vector3.zero)
			{
				particles[i].size = 0;
			}

			// The first particle has no predecessor, so one is mirrored back from the next point
			// to give it a heading.
			if (prevHermitePoint == Vector3.zero)
			{
				prevHermitePoint = 2 * prevPos - nextPos;
			}

			Vector3 relativePos = particles[i].position - prevHermitePoint;
			// Each particle is turned to face along the rope, from the previous particle to this
			// one.
			particles[i].rotation = -Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg;

			
			if (particles[i].randomSeed > minRandomSeed)
			{
				particles[i].rotation += 180.0f;
			}
			
			prevHermitePoint = particles[i].position;
		}
	}
	
	/// <summary>
	/// Calculate the hermite point positions between the control transforms.
	/// For more info on splines (B-splines, Hermite Splines, Catmull-Rom):
	/// http://en.wikipedia.org/wiki/Spline_interpolation
	/// http://en.wikipedia.org/wiki/B-spline
	/// http://en.wikipedia.org/wiki/Hermite_spline
	/// </summary>
	private void UpdateHermite ()
	{ 
		Vector3 p1 = Vector3.zero;
		Vector3 p2 = Vector3.zero;
		Vector3 m1 = Vector3.zero;
		Vector3 m2 = Vector3.zero;
		
		// numberOfPoints is the amount of hermite points to be created between each of the control transforms.
		for (int i = 0; i < controlTransforms.Length - 1; i++)
		{
			if (controlTransforms[i] && controlTransforms[i + 1])
			{
				p1 = controlTransforms[i].position;
				p2 = controlTransforms[i + 1].position;
			}
			else if (controlTransforms[i])
			{
				if (i > 0 && controlTransforms[i - 1])
				{
					p1 = controlTransforms[i].position;
					// With the next control missing, the segment is carried on straight in the
					// direction of the previous segment.
					p2 = p1 + (p1 - controlTransforms[i - 1].position);
				}
				else
				{
					continue;
				}
			}
			else if (controlTransforms[i + 1])
			{
				if (i < controlTransforms.Length - 2 && controlTransforms[i + 2])
				{
					p2 = controlTransforms[i + 1].position;
					// With the current control missing, the segment is extended backwards from the
					// next two controls.
					p1 = p2 - (controlTransforms[i + 2].position - controlTransforms[i + 1].position);
				}
				else
				{
					continue;
				}
			}
			else 
			{
				for (int j = 0; j < numberOfPoints; j++)
				{
					// Both ends missing: the points are filled with the last segment's end point
					// plus its tangent so the slots still hold a value.
					hermitePoints[i * numberOfPoints + j] = p2 + m2;
				}
				continue;
			}
			
			if (i > 0 && controlTransforms[i - 1] != null)
			{
				// Catmull-Rom tangent: half the distance between the neighbouring controls; with
				// no neighbour the chord p2 - p1 is used.
				m1 = 0.5f * (p2 - controlTransforms[i - 1].position);
			}
			else
			{				
				m1 = p2 - p1;
			}
			
			if (i < controlTransforms.Length - 2 && controlTransforms[i + 2] != null)
			{
				m2 = 0.5f * (controlTransforms[i + 2].position - p1);
			}
			else
			{
				m2 = p2 - p1;
			}
			
			float oneOverNumPoints = 1f / numberOfPoints;
			// This is the last curve.. We don't want to clamp points at the end so we get smooth joins.
			if (i == controlTransforms.Length - 2)
			{
				// On the last segment the step is 1/(n-1), so its final point lands exactly on the
				// last control, e.g. n = 3 gives s = 0, 0.5, 1.
				oneOverNumPoints = 1f / (numberOfPoints - 1);
			}

			for (int j = 0; j < numberOfPoints; j++)
			{
				float s = j * oneOverNumPoints;
				
				// Cubic Hermite basis: the curve starts at p1 with tangent m1 and reaches p2 with
				// tangent m2 at s = 1.
				Vector3 v = (2 * s * s * s - 3 * s * s + 1) * p1
						  + (s * s * s - 2 * s * s + s) * m1
						  + (-2 * s * s * s + 3 * s * s) * p2
						  + (s * s * s - s * s) * m2;
				
				hermitePoints[i * numberOfPoints + j] = v;
			}
		}
	}
	
	private void OnDrawGizmosSelected () 
	{
		if (hermitePoints == null || hermitePoints.Length == 0)
		{
			return;
		}
		
		Gizmos.color = new Color(0, 1, 0, 0.5f);
		
		for (int i = 0; i < hermitePoints.Length; i++)
		{
			Gizmos.DrawSphere(hermitePoints[i], 0.1f);
		}
	}
}
