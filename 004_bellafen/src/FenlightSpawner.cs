/*
 * Spawns the spawn prefab at spawnOrigin while a player-related collider, or any rigidbody when
 * spawnOnRigidbody is set, stays in the trigger. A spawn needs fewer than maxAlive tracked spawns
 * alive, where a negative value means no limit, and either reloadTime elapsed or spawnOrigin moved
 * more than reloadDistance along x. With spawnOnlyOnce, the spawner destroys itself after its
 * first spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class FenlightSpawner : MonoBehaviour {
	
	public GameObject spawn;
	public GameObject spawnOrigin;
	
	public float reloadTime;
	public bool spawnOnRigidbody;
	
	protected bool isSpawning;
	
	public bool spawnOnlyOnce = true;
	public int maxAlive = -1;
	public float reloadDistance = Mathf.Infinity;
	
	protected string actuatorRelation = "Player";
	
	protected List<GameObject> spawned = new List<GameObject>();
	protected float lastSpawnTime = Mathf.NegativeInfinity;
	protected float lastSpawnX = Mathf.NegativeInfinity;
	
	protected void OnTriggerStay(Collider collider) {
		
		if(isSpawning) return;
		
		if(Relations.Is(collider.gameObject, actuatorRelation) || (spawnOnRigidbody && collider.gameObject.rigidbody)) {
	
			// Remove dead enemies
			for(var i = spawned.Count - 1; i >= 0; i--) {
				// Destroyed objects compare equal to null in Unity, so spawns that have died drop
				// out of the maxAlive count.
				if(spawned[i] == null) spawned.RemoveAt(i);
			}
			
			if(maxAlive >= 0 && spawned.Count >= maxAlive) return;
			
			// Select Spawnpoint
			Vector3 spawnPoint = spawnOrigin.transform.position;
			
			// Determine relaod
			bool reload = Time.time > lastSpawnTime + reloadTime;
			// With the default infinite reloadDistance this check never passes, since the distance
			// from negative infinity is itself infinite, so only time gates spawning; the first
			// spawn always passes on time.
			bool reloadDist = Mathf.Abs(spawnPoint.x - lastSpawnX) > reloadDistance;
			
			if(!reload && !reloadDist) return;
			
			// Actually Spawn
			spawned.Add(Containers.InstantiateAt<GameObject>(spawn, spawnPoint, Quaternion.identity));
			lastSpawnTime = Time.time;
			lastSpawnX = spawnPoint.x;
			
			// Destroy Spawner
			if(spawnOnlyOnce) {
				Destroy (gameObject);
			}
		}
	}
}
