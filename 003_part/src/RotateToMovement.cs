/*
 * Turns the rigidbody so forwardAxis points along its velocity, but only at speeds whose square
 * reaches sqrVelocityThreshold.
 */
using System;
using UnityEngine;

[Serializable]
public class RotateToMovement : MonoBehaviour
{
    public Vector3 forwardAxis;
    public float sqrVelocityThreshold;

    public RotateToMovement()
    {
        forwardAxis = Vector3.up;
        sqrVelocityThreshold = 10;
    }

    public virtual void FixedUpdate()
    {
        // The default 10 means speeds of about 3.16 or more; slower bodies keep their last
        // rotation.
        if (rigidbody && rigidbody.velocity.sqrMagnitude >= sqrVelocityThreshold)
        {
            rigidbody.MoveRotation(Quaternion.FromToRotation(forwardAxis, rigidbody.velocity));
        }
    }

    public virtual void Main()
    {
    }
}
