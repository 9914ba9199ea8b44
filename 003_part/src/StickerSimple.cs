/*
 * Freezes the body in place on impact and gives it a random tumble when it is dropped.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class StickerSimple : MonoBehaviour
{
    public int Wucht = 10;
    public bool sticky = true;
    public Transform stickDestroyed;
    public void OnCollisionEnter(Collision collision)
    {
        // Only hits against objects without a rigidbody, at a relative speed above Wucht, make the
        // body kinematic.
        if (sticky) if (collision.gameObject.rigidbody == null) if (collision.relativeVelocity.magnitude > Wucht) rigidbody.isKinematic = true;
    }
    public void OnDrop()
    {
        rigidbody.AddTorque(200 * (UnityEngine.Random.value - 0.5f), 200 * (UnityEngine.Random.value - 0.5f), 800 * (UnityEngine.Random.value - 0.5f));
        // The sideways force ranges from -750 to 750, while the upward force is always 600.
        rigidbody.AddForce(1500 * (UnityEngine.Random.value - 0.5f), 600, 0);
    }
}
