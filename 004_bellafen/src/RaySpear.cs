/*
 * Moves a spear by its set velocity each physics step once Shoot has given it one. After it leaves
 * activationDistance, a ray along the step finds the nearest surface it sticks in, and a sphere
 * behind the tip hurts bodies. Edge spears of a volley spare bodies lying on their outer side
 * unless their own ray touches them. A hits set shared by the volley keeps each body from being
 * hurt twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RaySpear : MonoBehaviour {
    #region Public Fields

    public Range stickDepth = new Range(0.8f, 1.5f);
    public float stickRandomRotation = 3.0f;
    public float hurtDistance = 1.8f;
    public float activationDistance = 2.0f;
    #endregion

    #region Protected Fields

    /// <summary>
    /// Layers 12, 16, 17 and 18; every cast and overlap below uses the complement, so these layers
    /// are never hit.
    /// </summary>
    protected int ignoreMask = 1<<12 | 1<<16 | 1<<17 | 1<<18;

    protected string[] stickIn = new[] { "Ground", "Big", "Mushroom" };
    protected string[] stickNotIn = new[] { "Cage", "Boulder" };

    protected Vector3 startPosition;
    protected float startTime;
    protected Vector3 velocity;
    protected float linearVelocity;
    /// <summary>
    /// Shared by every spear of one volley, so a body is hurt at most once per volley.
    /// </summary>
    protected HashSet<GameObject> trapHits;

    /// <summary>
    /// -1 for the leftmost spear, 1 for the rightmost, 0 otherwise; only a nonzero border allocates
    /// spared and rayHits.
    /// </summary>
    protected int border;
    protected HashSet<GameObject> spared;
    protected HashSet<GameObject> rayHits;

    #endregion

    #region Public Methods

    public void Shoot(Vector3 flyVelocity, HashSet<GameObject> hits, int trapBorder)
    {
        this.velocity = flyVelocity;
        this.linearVelocity = this.velocity.magnitude;
        this.trapHits = hits;
        this.border = trapBorder;
        if (this.border != 0)
        {
            this.spared = new HashSet<GameObject>();
            this.rayHits = new HashSet<GameObject>();
        }

        this.transform.rotation = Quaternion.FromToRotation(Vector3.up, this.velocity);
    }
    #endregion

    #region MonoBehaviour Methods

    protected void Start()
    {
        this.startPosition = this.transform.position;
        this.startTime = Time.time;
    }

    protected void FixedUpdate()
    {
        var frameDelta = this.velocity * Time.deltaTime;
        var distance = frameDelta.magnitude;
        
        var nextPosition = this.transform.position + frameDelta;

        // Nothing is tested until the spear is more than activationDistance (2 units by default)
        // from its start.
        if ((this.transform.position - this.startPosition).sqrMagnitude > this.activationDistance.Squared())
        {
            var ray = new Ray(this.transform.position, this.velocity);
            
            var hits = DebugViz.RaycastAll(ray, distance, ~ignoreMask, true);
            if (hits.Length > 0)
            {
                // Sorted nearest first so the loop stops at the first surface the spear sticks in,
                // ignoring hits beyond it.
                Array.Sort(hits, (hit1, hit2) => hit1.distance.CompareTo(hit2.distance));
                foreach (var hit in hits)
                {
                    if (this.border != 0) 
                    {
                        var hitRoot = hit.collider.PhysicsRoot();
                        // A body spared by an earlier sphere test is hit after all once this
                        // spear's ray touches it.
                        if (this.spared.Contains(hitRoot))
                        {
                            HitObject(hitRoot, hit.collider, hit.rigidbody, hit.point);
                        }
                        this.rayHits.Add(hit.collider.PhysicsRoot());
                    }

                    if (hit.transform.gameObject.Is(this.stickIn) && !hit.transform.gameObject.Is(this.stickNotIn))
                    {
                        Sound.Play(this, "Sticked");
                        // Destroy takes effect after this step, so the sphere test and the move
                        // below still run this once.
                        Destroy(this);
                        distance = (hit.point - this.transform.position).magnitude;

                        if (hit.transform.gameObject.Is(new[] {"Big", "Mushroom"}))
                        {
                            this.stickDepth = new Range(1.2f, 2.0f);
                        }
                        // Ends a random depth past the hit point: 0.8 to 1.5, or 1.2 to 2.0 in Big
                        // or Mushroom.
                        nextPosition = hit.point + this.velocity.normalized*this.stickDepth.Random();

                        if (this.stickRandomRotation != 0.0f)
                        {
                            var euler = this.transform.eulerAngles;
                            euler.z += this.stickRandomRotation.Randomize();
                            this.transform.eulerAngles = euler;
                        }

                        // Parenting makes the spear follow what it stuck in.
                        this.transform.parent = hit.collider.transform;
                        break;
                    }
                }
            }

            // The sphere's centre sits hurtDistance behind the tip, so with 1.8 it covers from the
            // tip back 3.6 units.
            ray.origin -= this.velocity.normalized * this.hurtDistance;
            var colliders = Physics.OverlapSphere(ray.origin, this.hurtDistance, ~ignoreMask);
            if (colliders.Length > 0)
            {
                foreach (var c in colliders)
                {
                    var root = c.PhysicsRoot();
                    var point = c.ClosestPointOnBounds(ray.origin);

                    if (this.border != 0 && !c.bounds.IntersectRay(ray))
                    {
                        // x is how far the closest point lies right (positive) or left of the
                        // spear's line at that point's height; a straight-up spear at x=5 and a
                        // point at x=6 give x=1.
                        var t = (ray.origin.y - point.y) / ray.direction.y;
                        var x = point.x + ray.direction.x * t - ray.origin.x;
                        
                        // A body only on an edge spear's outer side that this spear's ray has not
                        // touched is spared; a NaN offset is not spared.
                        if (!float.IsNaN(x) && this.border == Math.Sign(x) && !this.rayHits.Contains(c.collider.PhysicsRoot()))
                        {
                            this.spared.Add(root);
                            continue;
                        }
                    }
                    HitObject(root, c, root.rigidbody, point);
                }
            }
        }

        this.transform.position = nextPosition;
    }

    protected void HitObject(GameObject root, Collider cldr, Rigidbody rb, Vector3 hitPoint)
    {
        // Roots are added before the player check, so a shielded player is skipped by every later
        // spear of the volley.
        if (this.trapHits.Contains(root))
        {
            return;
        }
        
        this.trapHits.Add(root);

        if (root.Is("Player"))
        {
            // Check if Wight caught by Sticky walls
            var bounds = cldr.bounds;
            var corners = new[]
                              {
                                  (Vector2)(bounds.center + Vector3.right * bounds.extents.x),
                                  (Vector2)(bounds.center + Vector3.left * bounds.extents.x),
                                  (Vector2)(bounds.center + Vector3.up * bounds.extents.y),
                              };

            var isCaught = false;
            // Rays in the xy plane run from the spear's start to the right, left and top points of
            // the bounds; the player is caught only if all three meet a stickable surface, and the
            // first clear ray ends the loop.
            foreach (var corner in corners)
            {
                isCaught = false;
                var direction = corner - (Vector2)this.startPosition;
                var woodHits = DebugViz.RaycastAll(this.startPosition, (Vector3)direction.normalized, direction.magnitude, ~this.ignoreMask, true);
                Array.Sort(woodHits, (hit1, hit2) => hit1.distance.CompareTo(hit2.distance));
                foreach (var hit in woodHits)
                {
                    var hitObject = hit.transform.gameObject;
                    isCaught = hitObject.Is(this.stickIn) && !hitObject.Is(this.stickNotIn);
                    if (isCaught)
                    {
                        break;
                    }
                }

                if (!isCaught)
                {
                    break;
                }
            }
            if (isCaught)
            {
                return;
            }
        }

        Hurt.Apply(this, root, HurtType.Yes);
        var hitVelocity = this.velocity;
        var angularVelocity = Vector3.forward * this.linearVelocity * (float)MathExtensions.RandomSign;

        if (root.Is("Player"))
        {
            Sound.Play(this, "Sticked");
            // The player moves on with a fifth of the spear's velocity, 20 for a 100 shot.
            hitVelocity *= 0.2f;
            rb.velocity = hitVelocity;
        }
        else if (root.Is("PlayerDead", "NPC", "Rope"))
        {
            // These are hurt above but get no push.
            return;
        }
        else if (rb != null)
        {
            // Other bodies get an impulse at the hit point: a tenth of the spear's velocity for
            // Larva, a fifth for hinged bodies, 0.8 otherwise.
            if (root.Is("Larva"))
            {
                hitVelocity *= 0.1f;
            }
            else if (rb.hingeJoint != null)
            {
                hitVelocity *= 0.2f;
                angularVelocity *= 0.2f;
            }
            else
            {
                hitVelocity *= 0.8f;
                angularVelocity *= 0.8f;
            }
            rb.AddForceAtPosition(hitVelocity, hitPoint, ForceMode.Impulse);
        }
        else
        {
            return;
        }
    }
    #endregion
}
