/*
 * Swaps a placeholder for a spawned copy: after lifeTime seconds, Start instantiates mate at the
 * cage and destroys dummyMate, and FixedUpdate drives the copy's velocity from the cage's until
 * forcemode is cleared.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroyAfterSpawn2 : MonoBehaviour
{
    public float lifeTime;
    public float forceFactor;
    public float forceTime;
    public bool forcemode;
    public GameObject cage;
    public GameObject mate;
    public GameObject dummyMate;
    private GameObject newmate;

    public DestroyAfterSpawn2()
    {
        lifeTime = 1;
        forceFactor = 1.5f;
        forceTime = 1;
        forcemode = true;
    }

    public virtual System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(lifeTime);
        newmate = (GameObject)Instantiate(mate, cage.transform.position, Quaternion.identity);
        Destroy(dummyMate);
        // Forcing lasts forceTime minus lifeTime: the defaults give 0, while forceTime 3 would
        // force for 2 seconds.
        yield return new WaitForSeconds(forceTime - lifeTime);
        forcemode = false;
    }

    public virtual void FixedUpdate()
    {
        if (forcemode && newmate != null)
        {
            // A cage velocity of (2,0,0) with factor 1.5 gives the copy (3,0,0).
            newmate.rigidbody.velocity = cage.rigidbody.velocity * forceFactor;
        }
    }

    public virtual void Main()
    {
    }
}
