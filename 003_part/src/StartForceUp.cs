/*
 * Pushes up each frame with a force that drops by 1 per frame: 100, 99, down to 0, then it stays
 * at -1, a slight downward push.
 */
using System;
using UnityEngine;

[Serializable]
public class StartForceUp : MonoBehaviour
{
    public float force;

    public StartForceUp() => force = 100;

    public virtual void Update()
    {
        rigidbody.AddForce(Vector3.up * force);
        if (force >= 0)
        {
            force -= 1;
        }
    }

    public virtual void Main()
    {
    }
}
