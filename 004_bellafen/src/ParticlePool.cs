using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticlePool : MonoBehaviour {
	
	/// <summary>
	/// Tracks an instance whose particle systems must all finish before it goes back to the pool.
	/// </summary>
	protected struct DelayedReturnInfo {
		public GameObject template;
		public GameObject instance;
		public ParticleSystem[] systems;
		
		public bool AnyAlive() {
			foreach(ParticleSystem system in systems) {
				if(system.IsAlive()) {
					return true;
				}
			}
			return false;
		}
	}
	
	protected Dictionary<GameObject, Queue<GameObject>> pool = new Dictionary<GameObject, Queue<GameObject>>();
	protected List<DelayedReturnInfo> delayed = new List<DelayedReturnInfo>();
	
	// Returns an instance of the specified object.
	public GameObject Get(GameObject template) {
		GameObject instance;
		
		// Instances are keyed by their template, so returns must pass the same template they were
		// obtained with.
		if(pool.ContainsKey(template) && pool[template].Count > 0) {
			instance = pool[template].Dequeue();
			
			instance.transform.parent = null;
			instance.SetActive(true);
		} else {
			instance = Containers.CreateInstance<GameObject>(template);
		}
		
		return instance;
	}
	
	// Cleans up the given instance so it can be used later.
	public void Return(GameObject template, GameObject instance) {
		instance.SetActive(false);
		
		// Parking inactive instances under the pool keeps them together; Get detaches them again.
		instance.transform.parent = transform;
		
		if(!pool.ContainsKey(template)) {
			pool[template] = new Queue<GameObject>();
		}
		pool[template].Enqueue(instance);
	}
	
	// Returns the given instance after all particles are dead.
	// The instance is assumed to be fresh and not return to the pool.
	public void DelayedReturn(GameObject template, GameObject instance) {
		ParticleSystem[] systems = instance.GetComponentsInChildren<ParticleSystem>();
		// An instance with no particle systems is never tracked, so it is never returned
		// automatically.
		if(systems.Length == 0) {
			return;
		}
		
		delayed.Add(new DelayedReturnInfo() {
			template = template,
			instance = instance,
			systems  = systems
		});
	}
	
	// Uses an instance to emit particles and returns it to the pool when done.
	public GameObject Oneshot(GameObject template) {
		GameObject instance = Get(template);
		DelayedReturn(template, instance);
		return instance;
	}
	
	protected void Update () {
		// Iterating backwards lets RemoveAt run without skipping the next entry.
		for(int i = delayed.Count - 1; i >= 0; i--) {
			DelayedReturnInfo info = delayed[i];
			if(!info.AnyAlive()) {
				delayed.RemoveAt(i);
				Return(info.template, info.instance);
			}
		}
	}
}
