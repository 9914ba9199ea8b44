/*
 * Adds a steady downward force of forceDown, 15 by default, every physics step on top of gravity.
 */
using System;
using UnityEngine;

[Serializable]
public class JumpCorrection : MonoBehaviour
{
    public float forceDown;

    public JumpCorrection() => forceDown = 15;

    public virtual void FixedUpdate()
    {
        if (rigidbody)
        {
            rigidbody.AddForce(Vector3.up * -forceDown);
        }
    }

    public virtual void Main()
    {
    }
}
