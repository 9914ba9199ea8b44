/*
 * Replaces the object after a short random delay: Start waits, spawns instantiateObject at the
 * same position and rotation, hands its own rigidbody motion to the spawn, and destroys itself.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyAfterSpawn : MonoBehaviour
{
    public float lifeTime;
    public float lifeTimeRandomness;
    public GameObject instantiateObject;

    public DestroyAfterSpawn() => lifeTime = 0.05f;

    public virtual System.Collections.IEnumerator Start()
    {
        // The delay is lifeTime plus a random offset within ±lifeTimeRandomness, floored at 0, so
        // 0.05 with randomness 0.1 spans 0 to 0.15 seconds.
        yield return new WaitForSeconds(Mathf.Max(lifeTime + UnityEngine.Random.Range(-lifeTimeRandomness, lifeTimeRandomness), 0));
        if (instantiateObject != null)
        {
            GameObject nachfolger = (GameObject)Instantiate(instantiateObject, transform.position, transform.rotation);
            if (rigidbody)
            {
                // Every rigidbody in the spawn's hierarchy inherits this object's linear and
                // angular velocity.
                var rigidbodys = nachfolger.GetComponentsInChildren<Rigidbody>();
                for (var i = 0; i < rigidbodys.Length; i++)
                {
                    rigidbodys[i].velocity = rigidbody.velocity;
                    rigidbodys[i].angularVelocity = rigidbody.angularVelocity;
                }
            }
        }
        Destroy(gameObject);
    }

    public virtual void Main()
    {
    }
}
