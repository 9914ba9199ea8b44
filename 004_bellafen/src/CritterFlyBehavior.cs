/*
 * Steers a flying critter toward its walk-to target while keeping it inside a height band above
 * the ground below it. Each physics tick, FixedUpdate refreshes ground heights through
 * CastGroundRay, which casts at most every 0.1 s, and turns them into GroundRange. It pushes the
 * critter up when it sinks below that band and later pays the push back. It then picks a goal
 * point beside the target, adds a sine wobble and passes the offset to the thrust action. A
 * collision from above lowers the band for a while and publishes BUMPED_HEAD.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CritterFlyBehavior : WightBehavior {

    public const string BUMPED_HEAD = "BUMPED_HEAD";

    [WightAction]
    public string thrustAction;

    public float horizSineSpeed = 1f;
    public float vertSineSpeed = 1f;

    public Range groundDistance;
    public Range targetDistance;

    protected float groundRayInterval = .1f;
    protected float groundMinWidth = 5f;
    /// <summary>
    /// Each ray's float scales groundDistance.max to give its cast length: the straight-down ray
    /// reaches 1.25 times it and the two diagonals 0.35 times it.
    /// </summary>
    protected KeyValuePair<Ray, float>[] groundRays = new KeyValuePair<Ray, float>[] {
        new KeyValuePair<Ray, float>(new Ray(Vector3.zero, Vector3.down), 1.25f),
        new KeyValuePair<Ray, float>(new Ray(Vector3.zero, Vector3.down + Vector3.right), .35f),
        new KeyValuePair<Ray, float>(new Ray(Vector3.zero, Vector3.down + Vector3.left), .35f),
    };

    [NonSerialized]
    public Vector3 targetPosition;

    protected float lastGroundHeight;
    protected float lastAvoidHeight;
    protected float lastGroundRayTime = float.NegativeInfinity;
    protected bool hasGround;
    protected float groundAvoidForceSum;
    protected float groundFactor = 1;
    /// <summary>
    /// One Range instance is reused, so every read of GroundRange overwrites the object returned by
    /// the previous read.
    /// </summary>
    private Range _groundRange = new Range();
    /// <summary>
    /// The lower bound sits groundDistance.min above the highest nearest hit and the upper bound
    /// groundDistance.max above the highest wide ground, both scaled by groundFactor. With avoid
    /// height 2, ground height 0, distances 1..4 and factor 1 the band is 3..4; with avoid height 5
    /// the min is 6 and the max is raised from 4 to 6.
    /// </summary>
    protected Range GroundRange {
        get {
            _groundRange.min = lastAvoidHeight + groundDistance.min * groundFactor;
            _groundRange.max = lastGroundHeight + groundDistance.max * groundFactor;
            if (_groundRange.max < _groundRange.min) {
                _groundRange.max = _groundRange.min;
            }
            return _groundRange;
        }
    }

    protected float headBumpTime;
    protected float headBumpDuration = 2f;
    protected float sineOffset;

    protected EventPublication<EventArgs> BumpedHead;

    [Helper]
    protected TargetHelper targets;

    [Helper]
    protected SpatialHelper spatial;
    
    public override void Initialize() {
        base.Initialize();

        BumpedHead = events.Publish<EventArgs>(BUMPED_HEAD, BumpedHead);

        // Random phase, shared by the horizontal and vertical wobble.
        sineOffset = SingleExtensions.RandomizePositive(Mathf.PI * 2f);
    }

    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        events.Consume<CollisionEventArgs>(WightEvents.COLLISION_ENTER, CollisionEnter, register);
    }

    protected void CollisionEnter(object sender, CollisionEventArgs args) {
        // Contacts whose average normal lies within 90 degrees of straight down count as a head
        // bump: the band shrinks to a third, a downward impulse moves the critter away, and
        // listeners get BUMPED_HEAD.
        if (Vector3.Angle(Vector3.down, args.Collision.AverageNormal()) < 90) {
            headBumpTime = Time.time;
            groundFactor = .33f;
            Core.rigidbody.AddForce(Vector3.down * 3f, ForceMode.Impulse);
            BumpedHead.Fire(this);
        }
    }

    protected void FixedUpdate() {
        if (!IsInitialized || targets.WalkTo == null || string.IsNullOrEmpty(thrustAction)) {
            return;
        }

        // Once headBumpDuration has passed since the bump, groundFactor climbs back by 0.5 per
        // second, so from 0.33 it reaches 1 after about 1.3 s.
        if (headBumpTime + headBumpDuration < Time.time &&  groundFactor < 1) {
            groundFactor = Mathf.Min(1f, groundFactor + Time.deltaTime * .5f);
        }

        CastGroundRay();

        Vector3 pos = Core.transform.position;
        Vector3 target = targets.WalkTo.transform.position;

        Range range = GroundRange;
        // Below the band, and until the accumulated push reaches 50, an upward acceleration grows
        // with depth. Depth 0.5 gives power 4 and force 2; depth 0.1 gives power 1 and force 0.1.
        // No push is added while the critter is already rising at 15 or more.
        if (pos.y < range.min && groundAvoidForceSum < 50) {
            if (Core.rigidbody.velocity.y < 15) {
                float power = Math.Max(1, (range.min - pos.y) * 8);
                float force = Mathf.Abs(range.min - pos.y) * power;
                Core.rigidbody.AddForce(Vector3.up * force, ForceMode.Acceleration);
                groundAvoidForceSum += force * Time.fixedDeltaTime;
            }
        } else if (groundAvoidForceSum > 0) {
            float force = groundAvoidForceSum * 2;
            Core.rigidbody.AddForce(Vector3.down * force, ForceMode.Acceleration);
            groundAvoidForceSum -= force * Time.fixedDeltaTime;
            groundAvoidForceSum = Mathf.Max(0, groundAvoidForceSum);
        }
        
        Vector3 newPos = Vector3.zero;

        // Keeps the critter on its current side of the target, at targetDistance.ValueAt(.5f) from
        // it. Mathf.Sign returns 1 at zero, so a critter directly above the target picks the right
        // side.
        float wantX = target.x + Mathf.Sign(pos.x - target.x) * targetDistance.ValueAt(.5f);
        newPos.x = wantX;

        // With no ground hit, the goal sits groundDistance.max plus min below the critter, but
        // never below the target. If the band's top is under the target, the critter follows the
        // target up; otherwise it aims at the band's middle.
        if (!hasGround) {
            newPos.y = Mathf.Max(pos.y - groundDistance.max - groundDistance.min, target.y);
        } else if (range.max < target.y) {
            newPos.y = target.y;
        } else {
            newPos.y = range.ValueAt(.5f);
        }

        // The x wobble reaches half of targetDistance's width; the y wobble reaches half the
        // narrower of groundDistance and the current band.
        newPos.x += Mathf.Sin(Time.time * horizSineSpeed + sineOffset) * targetDistance.Width / 2f;
        newPos.y += Mathf.Sin(Time.time * vertSineSpeed + sineOffset) * Math.Min(groundDistance.Width, range.Width) / 2f;

        // The thrust action receives the raw offset from the current position; targetPosition
        // exposes the chosen goal to other code.
        Vector3 thrustForce = newPos - pos;
        Core.ExecuteAction(thrustAction, thrustForce);
        targetPosition = newPos;
    }
    
    protected void CastGroundRay() {
        // lastGroundRayTime starts at negative infinity, so the first call always casts.
        if (lastGroundRayTime + groundRayInterval > Time.time) { return; }

        hasGround = false;
        lastGroundHeight = lastAvoidHeight = float.NegativeInfinity;
        lastGroundRayTime = Time.time;

        float dir = Mathf.Sign(targets.WalkTo.transform.position.x - Core.transform.position.x);

        foreach (var item in groundRays) {
            Ray ray = item.Key;
            ray.origin = Core.transform.position + ray.origin * dir;
            // Casts against every layer except layer 2, Unity's built-in Ignore Raycast layer. The
            // sort orders hits highest point first.
            RaycastHit[] hits = DebugViz.RaycastAll(ray, item.Value * groundDistance.max, ~(1 << 2), true);
            Array.Sort(hits, (hit1, hit2) => {
                return -hit1.point.y.CompareTo(hit2.point.y);
            });
            RaycastHit ground = new RaycastHit();
            RaycastHit wideGround = new RaycastHit();
            // The first hit that is not a trigger, is no steeper than 65 degrees and, for diagonal
            // rays, is not on a hinged rigidbody becomes ground. Wide ground is the first such hit
            // that passes Is("Ground") and is either hinged or has an x extent above
            // groundMinWidth; finding it ends the scan.
            foreach (var hit in hits) {
                if (hit.collider.isTrigger) { continue; }
                if (Vector3.Angle(hit.normal, Vector3.up) > 65) { continue; }
                if (item.Key.direction != Vector3.down && hit.rigidbody != null && hit.rigidbody.hingeJoint != null) { continue; }
                if (ground.transform == null) {
                    ground = hit;
                }
                if (hit.transform.gameObject.Is("Ground")) {
                    if (hit.collider.bounds.extents.x > groundMinWidth || (hit.rigidbody != null && hit.rigidbody.hingeJoint != null)) {
                        wideGround = hit;
                        break;
                    }
                }
            }

            hasGround |= ground.transform != null;

            // A ray with no usable hit reports a height groundDistance.max below the critter.
            // Across the rays, the highest value wins for both stored heights.
            float groundHeight = float.NegativeInfinity;
            if (ground.transform != null) {
                groundHeight = ground.point.y;
            } else {
                groundHeight = Core.transform.position.y - groundDistance.max;
            }
            if (lastAvoidHeight < groundHeight) {
                lastAvoidHeight = groundHeight;
            }

            float wideGroundHeight = float.NegativeInfinity;
            if (wideGround.transform != null) {
                wideGroundHeight = wideGround.point.y;
            } else {
                wideGroundHeight = Core.transform.position.y - groundDistance.max;
            }
            if (lastGroundHeight < wideGroundHeight) {
                lastGroundHeight = wideGroundHeight;
            }
        }
    }
}
