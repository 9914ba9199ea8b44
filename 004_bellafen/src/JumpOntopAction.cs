/*
 * Jumps onto a target object with a computed ballistic shot. CanExecute does all the work: it
 * picks the target collider nearest horizontally, finds a landing point on its top, rejects jumps
 * that are too far, too high or outside jumpVelocity, and stores direction and speed in a
 * JumpOntopContext. Execute then only sets the rigidbody velocity from those stored values, so it
 * depends on CanExecute having run on the same context.
 */
using System;
using UnityEngine;

public class JumpOntopAction : WightAction
{
    /// <summary>
    /// Carries the results computed in CanExecute over to Execute.
    /// </summary>
    public class JumpOntopContext : TargetWightActionContext
    {
        public Vector3 jumpDirection;
        public float jumpVelocity;

        public JumpOntopContext() : base() { }
        public JumpOntopContext(GameObject tgt) : base(tgt) { }
        public JumpOntopContext(Vector3 vct) : base(vct) { }
        public JumpOntopContext(GameObject tgt, Vector3 vct) : base(tgt, vct) { }
    }

    [HelperAttribute]
    protected GroundingHelper grounding;
    
    [HelperAttribute]
    protected SoundHelper sounds;

    public Range jumpVelocity;
    /// <summary>
    /// Not read by the shown code; the launch angle is derived from the offset instead.
    /// </summary>
    public Range jumpAngle;
    public float groundOffset;
    /// <summary>
    /// Moves the landing point past the chosen collider's near edge, toward the target.
    /// </summary>
    public float landOffset;
    public float minJumpInterval;

    public float maxHeight = 10f;
    public float maxDistance = 10f;
    /// <summary>
    /// Multiplies the computed launch speed to offset air drag.
    /// </summary>
    public float dragCompensation = 1f;  // for air drag

    protected EventPublication<EventArgs> WightJumpStart;

    public JumpOntopAction()
    {
        if (null == type)
        {
            type = "jump";
        }
        contextType = typeof(JumpOntopContext);
    }

    public override void Initialize()
    {
        base.Initialize();
        WightJumpStart = events.Publish<EventArgs>("JUMP_START", WightJumpStart);
    }

    public override bool CanExecute(WightActionContext context)
    {
        JumpOntopContext jumpContext = context as JumpOntopContext;
        if (!grounding.IsGrounded || !jumpContext.HasTarget)
        {
            return false;
        }

        // Here a landing always resets the interval.
        if (!grounding.CheckJumpInterval(minJumpInterval, true))
        {
            return false;
        }

        // check if target has a collider (to land on) and a rigidbody (for velocity predicition)
        var tgt = jumpContext.Target;
        if (tgt.rigidbody == null && tgt.collider == null)
        {
            return false;
        }

        Vector3 diff = (tgt.transform.position - Core.transform.position);

        // select primary collider
        Collider[] colliders = tgt.GetComponentsInChildren<Collider>();
        if (colliders.Length == 0)
        {
            return false;
        }
        Collider primary = null;
        float minDist = Mathf.Infinity;
        float colliderPos = 0f;
        foreach (var collider in colliders)
        {
            // The near edge is min.x when the target lies to the right and max.x when it lies to
            // the left. The collider whose near edge is closest to this creature horizontally
            // wins.
            float boundaryPos = Mathf.Sign(diff.x) == 1 ? collider.bounds.min.x : collider.bounds.max.x;
            float dist = Mathf.Abs(Core.transform.position.x - boundaryPos);
            if (dist < minDist)
            {
                primary = collider;
                minDist = dist;
                colliderPos = boundaryPos;
            }
        }
        colliderPos += Mathf.Sign(diff.x) * landOffset;

        // compute ground position from collider
        Ray ray = new Ray(new Vector3(colliderPos, primary.bounds.max.y + 0.1f), Vector3.down);
        RaycastHit hit;
        float length = primary.bounds.size.y;
        Vector3 landGround;
        if (!primary.Raycast(ray, out hit, length))
        {
            // On a miss the end of the ray is used. With a top of 5 and a height of 2, that is y
            // 3.1.
            landGround = ray.origin + ray.direction * length;
        }
        else
        {
            landGround = hit.point;
        }
        // adjust ground offset 
        landGround += Vector3.up * groundOffset;

        // compute offset
        diff = landGround - Core.transform.position;

        // Only the upward limit is checked, so a landing far below passes the height test.
        if (Mathf.Abs(diff.x) > maxDistance)
        {
            return false;
        }

        if (diff.y > maxHeight)
        {
            return false;
        }

        // The elevation toward the landing point is raised by 0.1π (18°). For a level target the
        // launch is at 18°, and for one at 45° it is 63°.
        float angle = Mathf.Atan2(diff.y, Mathf.Abs(diff.x)) + Mathf.PI * 0.1f;

        // compute needed velocity and apply correction
        float gravity = -Physics.gravity.y;
        StrangeObject strange = Core.GetComponent<StrangeObject>();
        if (null != strange)
        {
            gravity += strange.extraGravity;
        }
        float jVelocity = Trajectory.CalculateShotVelocity(diff, angle, gravity);
        jVelocity *= dragCompensation;
        
        // check parameters
        if (!jumpVelocity.IsInRange(jVelocity))
        {
            return false;
        }

        Vector2 jumpDir = new Polar2(1f, angle);
        // The unit vector is mirrored so it points toward the landing side.
        jumpDir.x *= Mathf.Sign(diff.x);

        jumpContext.jumpDirection = jumpDir;
        jumpContext.jumpVelocity = jVelocity;
        return true;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        JumpOntopContext jumpContext = context as JumpOntopContext;

        // set velocity
        Core.rigidbody.velocity = jumpContext.jumpDirection * jumpContext.jumpVelocity;

        sounds.Play(this, "Jump");
        Complete(context);
        WightJumpStart.Fire(this, null);
    }

    protected override void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);
    }
}
