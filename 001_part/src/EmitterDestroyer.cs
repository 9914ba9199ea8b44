/*
 * Fades out particle emission across a GameObject tree, then destroys it. DestroyNicely puts a
 * master on the root and a slave on each descendant emitter. Each emitter scales its emission down
 * over emitTime, stops emitting, and waits for its particles to die. Slaves report once to the
 * master, which destroys the root once no slave is unfinished and its own emitter, if any, is
 * done.
 */
using System;
using UnityEngine;

[Serializable]
public class EmitterDestroyer : MonoBehaviour
{
	public float emitTime;
	

	private ParticleEmitter pe;
	private float originalMax;
	private float originalMin;
	private float startTime;
	private EmitterDestroyer master;
	private int emitterCount = 0;
	private bool reportedFinished;
	
	
	public static void DestroyNicely(GameObject go, float duration)
	{
		EmitterDestroyer master = (EmitterDestroyer)go.AddComponent(typeof(EmitterDestroyer));
		master.emitTime = duration;
		Component[] comps = go.GetComponentsInChildren(typeof(ParticleEmitter));
		EmitterDestroyer slave = null;

		for (int i = 0; i < comps.Length; i++) {
			if (((ParticleEmitter)comps[i]).gameObject == go) {
				continue;
			}
			slave = (EmitterDestroyer)((ParticleEmitter)comps[i]).gameObject.AddComponent(typeof(EmitterDestroyer));
			slave.emitTime = duration;
			slave.master = master;
			// Counts slaves; the root is destroyed only after each one has called Finished.
			master.emitterCount++;
		}
	}
	
	public virtual void Start()
	{
		if (!GetComponent<ParticleEmitter>()) {
			return;
		}
		
		pe = GetComponent<ParticleEmitter>();
		originalMin = pe.minEmission;
		originalMax = pe.maxEmission;
		startTime = Time.time;
	}
	
	public virtual void Finished()
	{
		emitterCount--;
	}
	
	public virtual void Update()
	{
		// A root without its own emitter is destroyed once all slaves have finished.
		if (!pe && master == null && emitterCount == 0) {
			GameObject.Destroy(gameObject);
		}
		
		if (!pe || emitTime <= 0) {
			return;
		}
		
		if (startTime + emitTime > Time.time) {
			// Linear ramp: with emitTime 2, one second in gives percent 0.5, which halves the
			// stored emission range.
			float percent = 1 - (Time.time - startTime) / emitTime;	
			pe.minEmission = originalMin * percent;
			pe.maxEmission = originalMax * percent;
		}
		else {
			if (pe.emit) {
				pe.emit = false;
			}
			else {
				if (pe.particleCount == 0) {
					if (master) {
						if (!reportedFinished) {
							master.Finished();
							reportedFinished = true;
						}
					}
					else if (emitterCount == 0) {
						GameObject.Destroy(gameObject);
					}
				}
			}
		}
	}
}
