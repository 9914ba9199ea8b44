/*
 * On start, spawns one copy of each projectile prefab near this object and launches each toward
 * the target with a random impulse. The new copies ignore collisions with this object and with
 * each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ClusterMunition : MonoBehaviour
{
    public Rigidbody[] projectiles;
    public float forceMin;
    public float forceMax;
    public float hightOffsetMin;
    public float hightOffsetMax;
    private GameObject target = null;

    public void Start()
    {
        // target is private and starts null, so this always takes Reference.Player.
        if (target == null) target = Reference.Player;
        var spawnedProjectiles = new List<Rigidbody>();
        foreach (Rigidbody proj in projectiles)
        {
            // The vertical offset grows with the spawn count: the first copy sits 2 units below,
            // the second level, and the third 2 above.
            var random_dist = spawnedProjectiles.Count * 2 - 2;
            var proj1 = Instantiate(proj, transform.position + new Vector3(0, random_dist, 0), UnityEngine.Random.rotation) as Rigidbody;
            Physics.IgnoreCollision(proj1.collider, gameObject.collider);
            var hight_offset = UnityEngine.Random.Range(hightOffsetMin, hightOffsetMax);
            var force = UnityEngine.Random.Range(forceMin, forceMax);
            // The aim point is the target raised by a random height. The direction is normalized,
            // so only force sets the impulse size.
            proj1.rigidbody.AddForce((target.transform.position + new Vector3(0, hight_offset, 0) - transform.position).normalized * force, ForceMode.Impulse);
            // Each new copy is paired with every earlier copy, so no two spawned projectiles
            // collide.
            foreach(Rigidbody proj2 in spawnedProjectiles)
            {
                Physics.IgnoreCollision(proj1.collider, proj2.collider);
            }
            spawnedProjectiles.Add(proj1);
        }
    }
}
