/*
 * On a collision, stops colliding with that collider, optionally makes this collider a trigger for
 * one delay1 interval, then spawns createObject.
 */
using System;
using UnityEngine;

[Serializable]
public class OnCollisionTest : MonoBehaviour
{
    public float delay1;
    public GameObject createObject;
    public bool goingTrigger;
    public float delay2;
    public bool destroyMe;
    public Transform explosion;

    public OnCollisionTest()
    {
    }

    public virtual System.Collections.IEnumerator OnCollisionEnter(Collision other)
    {
        var isTrue = true;
        // Ignoring the pair first keeps the same collider from starting this coroutine again.
        Physics.IgnoreCollision(collider, other.collider);
        yield return new WaitForSeconds(delay1);
        if (goingTrigger == isTrue)
        {
            collider.isTrigger = true;
        }
        // Both waits use delay1, so the whole sequence takes twice delay1: 0.5 gives 1 second.
        yield return new WaitForSeconds(delay1);
        if (goingTrigger == isTrue)
        {
            collider.isTrigger = false;
        }
        if (createObject != null)
        {
            Instantiate(createObject, transform.position, transform.rotation);
        }
    }

    public virtual void Main()
    {
    }
}
