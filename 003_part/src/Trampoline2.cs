/*
 * Doubles the full velocity of each non-kinematic, non-trigger rigidbody as it leaves the trigger,
 * so (0, 10, 3) becomes (0, 20, 6).
 */
using System;
using UnityEngine;

[Serializable]
public class Trampoline2 : MonoBehaviour
{
    private float reverseSpeedFactor = 4f;
    private float treshhold = 9;
    private float minReverseSpeed = 25;

    public void OnTriggerExit(Collider other)
    {
        if ((bool) other.rigidbody && !other.rigidbody.isKinematic && !other.isTrigger)
            other.rigidbody.velocity = other.rigidbody.velocity * 2;
    }
}
