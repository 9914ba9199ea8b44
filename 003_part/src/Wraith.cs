/*
 * Steers a floating enemy toward a point beside and above its target with periodic impulses.
 * Update clears the rotation, picks which side of the target to aim for, and counts time while the
 * target is within followradius. When that time reaches impulsetime it calls Thrust, which pushes
 * the rigidbody and resets the count.
 */
using System;
using UnityEngine;

[Serializable]
public class Wraith : MonoBehaviour
{
    public Transform target;
    public int shootradius;
    public int followradius;
    public float altitude;
    public float distanceToTarget;
    private float mydistanceToTarget;
    public Vector3 realtarget;
    public float impulsetime;
    public int impulsepower;
    private float impulsetimer;

    public Wraith()
    {
        shootradius = 20;
        followradius = 35;
        altitude = 6;
        distanceToTarget = 9;
        impulsetime = 0.2f;
        impulsepower = 4000;
    }

    public virtual void Start()
    {
        if (target == null)
        {
            // Needs an object named Player when no target is assigned, since Update reads target
            // every frame.
            target = GameObject.Find("Player").transform;
        }
    }

    public virtual void Update()
    {
        {
            var localRotation = transform.rotation;
            var xValue = 0;
            localRotation.x = xValue;
            transform.rotation = localRotation;
        }
        {
            var localRotation = transform.rotation;
            var xValue = 0;
            localRotation.y = xValue;
            transform.rotation = localRotation;
        }
        {
            var localRotation = transform.rotation;
            var xValue = 0;
            localRotation.z = xValue;
            transform.rotation = localRotation;
        }
        // The aim point lies past the target on the far side: with the target to the right,
        // mydistanceToTarget is +9, so the aim point is 9 units beyond the target's x.
        if (target.position.x >= transform.position.x)
        {
            mydistanceToTarget = distanceToTarget;
        }
        else
        {
            mydistanceToTarget = -distanceToTarget;
        }
        if (impulsetimer <= impulsetime)
        {
            // The count only advances inside followradius, so an out-of-range target freezes it;
            // at 60 frames per second, 0.2 seconds is about 12 frames.
            if ((target.position - transform.position).magnitude <= followradius)
            {
                impulsetimer += 1 * Time.deltaTime;
                if (impulsetimer >= impulsetime)
                {
                    Thrust();
                }
            }
        }
    }

    public virtual void Thrust()
    {
        // The aim point bobs on a sine wave between altitude - 3 and altitude + 3 above the
        // target, 3 to 9 units with the defaults.
        realtarget = target.position + new Vector3(mydistanceToTarget, (Mathf.Sin(Time.time * 1) * 3) + altitude, 0);
        // The push is scaled by the last frame's deltaTime, so 4000 × 0.0167 gives about 67.
        rigidbody.AddForce(((realtarget) - (transform.position)).normalized * impulsepower * Time.deltaTime);
        rigidbody.AddForce(Vector3.left * (Mathf.Sin(Time.time * 1.3f) * 9));
        rigidbody.AddForce(Vector3.up * (Mathf.Sin(Time.time * 1) * 5));
        impulsetimer = 0;
    }
}
