/*
 * Waits the same randomized, zero-floored delay as DestroyAfterSpawn, then destroys only the
 * assigned component and leaves the game object in place.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyComponentAfterSpawn : MonoBehaviour
{
    public float lifeTime;
    public float lifeTimeRandomness;
    public Component component;

    public DestroyComponentAfterSpawn() => lifeTime = 0.05f;

    public virtual System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(Mathf.Max(lifeTime + UnityEngine.Random.Range(-lifeTimeRandomness, lifeTimeRandomness), 0));
        Destroy(component);
    }

    public virtual void Main()
    {
    }
}
