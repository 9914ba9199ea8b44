/*
 * Slows one chosen object while it stays in the trigger by damping its rightward speed.
 */
using System;
using UnityEngine;

[Serializable]
public class NPCStopper : MonoBehaviour
{
    public GameObject specificActuator;
    public string relationActuator;

    public NPCStopper()
    {
    }

    public virtual void OnTriggerStay(Collider other)
    {
        if (other.gameObject == specificActuator)
        {
            // Only x speeds above 1 are damped, by 10% per call, so 10 falls below 1 after 22
            // calls; leftward motion is untouched.
            if (other.attachedRigidbody.velocity.x > 1)
            {
                var newVelocityX = other.attachedRigidbody.velocity.x * 0.9f;
                var vec = other.attachedRigidbody.velocity;
                vec.x = newVelocityX;
                other.attachedRigidbody.velocity = vec;
            }
        }
    }

    public virtual void Main()
    {
    }
}
