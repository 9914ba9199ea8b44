/*
 * Spawns the spawn prefab where a collider entered the trigger: particles appear at once and the
 * prefab appears 1.25 seconds later. Entry counts for a player-related collider, or any rigidbody
 * when spawnOnRigidbody is set. It is gated by maxAlive, where a negative value means no limit,
 * and by either reloadTime elapsed or more than reloadDistance along x since the last spawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwampSpawner : MonoBehaviour {
	
	public GameObject spawn;
	public GameObject spawnParticles;
	
	public float reloadTime;
	public bool spawnOnRigidbody;
	
	protected bool isSpawning;
	
	public int maxAlive = -1;
	public float reloadDistance = Mathf.Infinity;
	
	protected string actuatorRelation = "Player";
	
	protected List<GameObject> spawned = new List<GameObject>();
	protected float lastSpawnTime = Mathf.NegativeInfinity;
	protected float lastSpawnX = Mathf.NegativeInfinity;
	
	protected void OnTriggerEnter(Collider collider) {
	
		if(isSpawning) return;
		
		if(Relations.Is(collider.gameObject, actuatorRelation) || (spawnOnRigidbody && collider.gameObject.rigidbody)) {
	
			// Remove dead enemies
			for(var i = spawned.Count - 1; i >= 0; i--) {
				if(spawned[i] == null) spawned.RemoveAt(i);
			}
			
			if(maxAlive >= 0 && spawned.Count >= maxAlive) return;
			
			// Select Spawnpoint
			Vector3 spawnPoint = collider.transform.position;
			
			// Determine relaod
			bool reload = Time.time > lastSpawnTime + reloadTime;
			bool reloadDist = Mathf.Abs(spawnPoint.x - lastSpawnX) > reloadDistance;
			
			// Starting from negative infinity, the first entry always passes the time check; with
			// the default infinite reloadDistance the distance check never does.
			if(!reload && !reloadDist) return;
			
			// Actually Spawn
			StartCoroutine(SpawnCoroutine(spawnPoint));
		}
	}
	
	protected IEnumerator SpawnCoroutine(Vector3 spawnPoint) {
		// Set for the whole delay, so OnTriggerEnter ignores further entries until this spawn
		// finishes.
		isSpawning = true;
		Containers.InstantiateAt<GameObject>(spawnParticles, spawnPoint, Quaternion.identity);
		yield return new WaitForSeconds(1.25f);
		spawned.Add(Containers.InstantiateAt<GameObject>(spawn, spawnPoint, Quaternion.identity));
		// The reload clock and position are recorded at the real spawn, after the delay, not at
		// trigger time.
		lastSpawnTime = Time.time;
		lastSpawnX = spawnPoint.x;
		isSpawning = false;
	}
}
