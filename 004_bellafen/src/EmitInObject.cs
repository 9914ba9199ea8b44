/*
 * When instantiated, renders the instantiator's silhouette to a texture, skipping particle
 * renderers, and treats dark pixels as the shape. It finds their mean pixel position and their
 * mean distance from it. Each configured emitter then emits, and its particles are spread across
 * those pixels, weighted toward or away from the center, with inherited and optional radial
 * velocity. The component then removes itself.
 */
using UnityEngine;
using System;

public class EmitInObject : MonoBehaviour {
	
	[Serializable]
	public class EmitterConfig  {
		public ParticleEmitter emitter;
		public ParticleSystem system;
		
		public int   particleCount;
		public float particleCenterBias;
		
		public float radialVelocity;
		public float velocityCenterBias;
	}
	
	public EmitterConfig[] emitters;
	
	public float inheritVelocity;
	public float cutoff     = 1f;
	public int   resolution = 100;
	
	protected bool IsColored(Color pixel) {
		// A pixel counts when its brightest channel is below cutoff; with the default of 1, only
		// pixels with no channel at full value count.
		return Mathf.Max(Mathf.Max(pixel.r, pixel.g), pixel.b) < cutoff;
	}
	
	protected Vector2 PixelCoord(int index, float width) {
		// x is the index modulo width; y is the index divided by width, without rounding down.
		return new Vector2(index % width, index / width);
	}
	
	protected Vector3 WorldXYPoint(Vector2 bottomLeft, Vector2 texCoord) {
		// Each world unit spans resolution pixels, measured from bottomLeft; z stays zero.
		return new Vector3(
			bottomLeft.x + texCoord.x / resolution,
			bottomLeft.y + texCoord.y / resolution
		);
	}
	
	protected void Relocate(Transform target) {
		if(emitters == null || emitters.Length == 0) {
			return;
		}
		
		Vector3 inheritedVelocity = Vector3.zero;
		if(inheritVelocity > 0 && target.rigidbody != null) {
			inheritedVelocity = target.rigidbody.velocity * inheritVelocity;
		}
		
		Vector2 bottomLeft;
		Texture2D silhouette = UnityRenderObject.RenderObject(
			target,
			resolution,
			out bottomLeft,
			(r) => !(r is ParticleRenderer)
		);
		Color[] pixels = silhouette.GetPixels();
		
		int count = 0;
		Vector2 silhouetteCenter = Vector2.zero;
		for(int i = 0; i < pixels.Length; i++) {
			if(IsColored(pixels[i])) {
				count++;
				
				Vector2 coord = PixelCoord(i, silhouette.width);
				silhouetteCenter += coord;
			}
		}
		silhouetteCenter /= count;
		
		// Holds the mean distance of counted pixels from the center, so centerness below is zero
		// at that distance and positive inside it.
		float silhouetteMaxRadius = 0;
		for(int i = 0; i < pixels.Length; i++) {
			if(IsColored(pixels[i])) {
				Vector2 coord = PixelCoord(i, silhouette.width);
				silhouetteMaxRadius += (coord - silhouetteCenter).magnitude;
			}
		}
		silhouetteMaxRadius /= count;
		
		foreach(EmitterConfig emParams in emitters) {
			Component budgetComponent = null;
			if(emParams.system != null) {
				budgetComponent = emParams.system;
				emParams.system.Emit(emParams.particleCount);
			} else if(emParams.emitter != null) {
				budgetComponent = emParams.emitter;
				emParams.emitter.Emit(emParams.particleCount);
			} else {
				continue;
			}
			
			ParticleAdapter particles = ParticleAdapter.Adapt(budgetComponent);
			
			// Particles per counted pixel: 500 particles over 1000 pixels gives 0.5.
			float budget = ((float)particles.total) / (float)count;
			
			float sum = 0;
			int j = 0;
			for(int i = 0; i < pixels.Length; i++) {
				if(!IsColored(pixels[i])) {
					continue;
				}
				
				Vector2 coord = PixelCoord(i, silhouette.width);
				
				float centerness = (silhouetteMaxRadius - (coord - silhouetteCenter).magnitude) / silhouetteMaxRadius;
				centerness = Mathf.Max(centerness, -1);
				
				// Each pixel adds its weighted share. Whenever the sum passes 1, whole particles
				// are placed at that pixel, and j carries over so each particle is placed at most
				// once.
				sum += budget + budget * centerness * emParams.particleCenterBias;
				
				if(sum > 1) {
					Vector3 worldPoint = WorldXYPoint(bottomLeft, coord);
					
					for(; sum > 1 && j < particles.total; j++, sum--) {
						particles.current  = j;
						particles.position = worldPoint;
						particles.velocity = inheritedVelocity;
						
						if(emParams.radialVelocity != 0) {
							Vector3 radialDirection = (Vector3)(coord - silhouetteCenter).normalized;
							particles.velocity += radialDirection * (
								emParams.radialVelocity + emParams.radialVelocity * centerness * emParams.velocityCenterBias
							);
						}
					}
				}
			}
			
			particles.Apply(budgetComponent);
		}
		
		UnityEngine.Object.Destroy(silhouette);
	}
	
	public void InstantiatedBy(GameObject instatiator) {
		Relocate(instatiator.transform);
		
		Destroy(this);
	}
}
