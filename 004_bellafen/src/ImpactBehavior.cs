/*
 * Fires impactAction when a collision or trigger enter passes the configured filters. The
 * collision path checks the surface angle and passes the collision's relative velocity and average
 * contact point. The trigger path works out a velocity itself and passes a zero contact point.
 * Process then checks, in order, rigidbody and hinge presence, speed and relation. It runs the
 * action with either the other root object or the contact offset.
 */
using UnityEngine;
using System;

/// <summary>
/// Actions are fired on incoming impacts.
/// </summary>
public class ImpactBehavior : WightBehavior
{
    /// <summary>
    /// CollisionDirection becomes GameObject whenever the contact point is zero, which is always
    /// the case for triggers.
    /// </summary>
    public enum ImpactArgument
    {
        GameObject, // other gameobject
        CollisionDirection, // direction of collision
    }

    public enum VelocityLimit
    {
        RelativeVelocity, // velocity relative to creature
        OwnVelocity, // creature's own velocity
        OtherVelocity, // velocity of other object
    }

    [WightAction]
    public string impactAction = null;
    public ImpactArgument argument = ImpactArgument.GameObject;
    public VelocityLimit impactSpeed = VelocityLimit.RelativeVelocity;

    public float minImpactSpeed = 0f;
    public float maxImpactSpeed = float.PositiveInfinity;
    /// <summary>
    /// The default of 0 to 180 covers every angle, so the angle test is skipped.
    /// </summary>
    public Range impactAngle = new Range(0f, 180f);
    public string impactRelation = null;
    public Condition impactRigidbody = Condition.DontCare;
    public Condition impactHingeJoint = Condition.DontCare;

    /// Allow relation test to succeed or fail?
    public Condition relation = Condition.Positive;
    /// Trigger action in collision events or in trigger events?
    public Condition trigger = Condition.Negative;

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);

        // Positive listens only to triggers. Negative listens only to collisions unless the
        // wight's own collider is a trigger. DontCare listens to both.
        if (trigger != Condition.Positive)
        {
            events.Consume<CollisionEventArgs>("COLLISION_ENTER", CollisionEnter, register);
        }
        if (trigger != Condition.Negative || (Core.collider != null && Core.collider.isTrigger))
        {
            events.Consume<TriggerEventArgs>("TRIGGER_ENTER", TriggerEnter, register);
        }
    }

    protected void CollisionEnter(object sender, CollisionEventArgs args)
    {
        if (string.IsNullOrEmpty(impactAction))
        {
            return;
        }

        // Measures the angle from world up to the average contact normal. A floor normal pointing
        // straight up gives 0 and a wall gives 90.
        if (impactAngle.min > 0f || impactAngle.max < 180f)
        {
            float angle = Vector3.Angle(Vector3.up, args.Collision.AverageNormal());
            if (!impactAngle.IsInRange(angle))
            {
                return;
            }
        }

        Process(args, args.Collision.relativeVelocity, args.Collision.AverageContactPoint());
    }

    protected void TriggerEnter(object sender, TriggerEventArgs args)
    {
        if (string.IsNullOrEmpty(impactAction))
        {
            return;
        }

        // Checks the other collider's isTrigger flag against the trigger condition.
        if (!trigger.Allows(args.Collider.isTrigger))
        {
            return;
        }

        // Stays zero when neither body has a rigidbody, or when another speed mode is used,
        // because Process then reads the velocities itself.
        Vector3 velocity = Vector3.zero;
        if (impactSpeed == VelocityLimit.RelativeVelocity)
        {
            if (Core.rigidbody != null && args.Rigidbody != null)
            {
                // Other minus own: other (3,0,0) and own (1,0,0) give (2,0,0), a speed of 2.
                velocity = args.Rigidbody.velocity - Core.rigidbody.velocity;
            }
            else if (args.Rigidbody != null)
            {
                velocity = args.Rigidbody.velocity;
            }
            else if (Core.rigidbody != null)
            {
                velocity = Core.rigidbody.velocity;
            }
        }
        Process(args, velocity, Vector3.zero);
    }

    protected void Process(PhysicsEventArgs args, Vector3 relativeVelocity, Vector3 contactPoint)
    {
        if (!impactRigidbody.Allows(args.Rigidbody != null))
        {
            return;
        }
        if (!impactHingeJoint.Allows(args.HingeJoint != null))
        {
            return;
        }

        // The speed test is skipped when the minimum is 0 and the maximum is infinite.
        if (minImpactSpeed > 0f || !float.IsPositiveInfinity(maxImpactSpeed))
        {
            float velocity = 0f;

            if (impactSpeed == VelocityLimit.RelativeVelocity)
            {
                velocity = relativeVelocity.magnitude;
            }
            else if (impactSpeed == VelocityLimit.OwnVelocity)
            {
                velocity = Core.rigidbody.velocity.magnitude;
            }
            else if (args.Rigidbody != null)
            {
                velocity = args.Rigidbody.velocity.magnitude;
            }

            if (velocity < minImpactSpeed || velocity > maxImpactSpeed)
            {
                return;
            }
        }

        // Runs only when a relation is named. The relation condition decides whether a match or a
        // mismatch passes.
        if (!string.IsNullOrEmpty(impactRelation) && !relation.Allows(Relations.Is(args.Root, impactRelation)))
        {
            return;
        }

        if (argument == ImpactArgument.GameObject || contactPoint == Vector3.zero)
        {
            Core.ExecuteAction(impactAction, this, args.Root);
        }
        else
        {
            // Zeroes the contact's z before subtracting the wight's position, which gives the
            // argument as an offset from the wight.
            contactPoint.z = 0f;
            Core.ExecuteAction(impactAction, this, contactPoint - Core.transform.position);
        }
    }
}
