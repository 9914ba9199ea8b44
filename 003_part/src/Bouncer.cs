/*
 * Bounces rigidbodies off me: on entry, me takes 20% of the entrant's x velocity and the entrant's
 * x velocity reverses at half strength, so 10 gives me 2 and the entrant -5.
 */
using System;
using UnityEngine;

[Serializable]
public class Bouncer : MonoBehaviour
{
    public GameObject me;

    public Bouncer()
    {
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody)
        {
            {
                // me must have a rigidbody; only its x velocity changes.
                var locVel = me.rigidbody.velocity;
                var xVel = other.attachedRigidbody.velocity.x * 0.2f;
                locVel.x = xVel;
                me.rigidbody.velocity = locVel;
            }
            {
                var locVel = other.attachedRigidbody.velocity;
                var xVel = other.attachedRigidbody.velocity.x * -0.5f;
                locVel.x = xVel;
                other.attachedRigidbody.velocity = locVel;
            }
        }
    }

    public virtual void Main()
    {
    }
}
