/*
 * After the same randomized, zero-floored delay as DestroyAfterSpawn, makes this object's collider
 * ignore collisions with seven obstacle colliders; unlike that class it destroys nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyAfterSpawn1 : MonoBehaviour
{
    public float lifeTime;
    public float lifeTimeRandomness;
    public GameObject obstacle1;
    public GameObject obstacle2;
    public GameObject obstacle3;
    public GameObject obstacle4;
    public GameObject obstacle5;
    public GameObject obstacle6;
    public GameObject obstacle7;

    public DestroyAfterSpawn1() => lifeTime = 0.05f;

    public virtual System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(Mathf.Max(lifeTime + UnityEngine.Random.Range(-lifeTimeRandomness, lifeTimeRandomness), 0));
        // Each of the seven fields needs an object with a collider, and this object needs one too;
        // collisions that happen before the delay ends are not ignored.
        Physics.IgnoreCollision(obstacle1.collider, collider);
        Physics.IgnoreCollision(obstacle2.collider, collider);
        Physics.IgnoreCollision(obstacle3.collider, collider);
        Physics.IgnoreCollision(obstacle4.collider, collider);
        Physics.IgnoreCollision(obstacle5.collider, collider);
        Physics.IgnoreCollision(obstacle6.collider, collider);
        Physics.IgnoreCollision(obstacle7.collider, collider);
    }

    public virtual void Main()
    {
    }
}
