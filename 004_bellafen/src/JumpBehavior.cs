using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Allow creature to jump
/// </summary>
public class JumpBehavior : WightBehavior
{
    /// <summary>
    /// Raycast in editor.
    /// </summary>
    [Serializable]
    public class EditorRay
    {
        public Vector2 origin = Vector2.zero;
        /// Direction where to look to
        public Vector2 direction = Vector2.zero;
        /// Length of Raycast
        public float length = float.PositiveInfinity;

        public EditorRay(Vector2 origin, Vector2 direction, float length = float.PositiveInfinity)
        {
            this.origin = origin;
            this.direction = direction;
            this.length = length;
        }

        public static implicit operator Ray(EditorRay input)
        {
            return new Ray(input.origin, input.direction);
        }
    }

    /// <summary>
    /// Colliders on this layer count as obstacles only if they also have the Jump relation.
    /// </summary>
    protected const int JumpsLayer = 16;

    [Category("Obstacles")]
    /// Raycasts at obstacles
    /// WARNING : They get flipped when creature turns around !
    public EditorRay[] obstacleRays;
    /// Relation to test agains when raycasting
    public string obstacleRelation;
    /// Maximum ray length factor that still counts as 'will hit'
    public float obstacleAvoidFactor;
    /// How to jump onto an obstacle.
    [WightAction]
    public string obstacleJump = null;
    /// How to jump over / avoid an obstacle.
    [WightAction]
    public string obstacleAvoid = null;

    [Category("Abysses")]
    /// Source of a raycast to find gaps / abysses in the ground to jump over
    public Vector2 abyssRaySource;
    /// Direction components of abyss rays
    public Vector2 abyssRayDirection;
    /// Length of ray to find abysses
    public float abyssRayLength;
    /// How to jump over a gap.
    [WightAction]
    public string abyssJump = null;

    /// Check if jump target is set and premises for jumping over an obstacle are fullfilled.
    public bool jumpTargetDependent = true;

    [Helper]
    protected SpatialHelper spatial = null;
    [Helper]
    protected TargetHelper targets = null;

    protected void FixedUpdate()
    {
        if (!IsLoaded || targets.WalkTo == null)
        {
            return;
        }

        CheckObstacles();
        CheckAbysses();
    }

    protected void CheckObstacles()
    {
        if (jumpTargetDependent)
        {
            float targetDelta = targets.WalkTo.transform.position.x - Core.transform.position.x;
            // Only look for obstacles while facing the walk target.
            if (Mathf.Sign(targetDelta) != SpatialHelper.direction[spatial.CurrentDirection()].x)
            {
                return;
            }
        }

        foreach (var entry in obstacleRays)
        {
            Ray checkRay = new Ray(Core.transform.position + spatial.HorizontalPosition(entry.origin), spatial.HorizontalDirection(entry.direction));

            float length = spatial.ApplyScale(entry.length);
            var rayCastAll = Physics.RaycastAll(checkRay, length);
            if (rayCastAll.Length == 0)
            {
                continue;
            }

            // Hits are sorted by distance so the nearest valid hit is used; a default hit has a
            // null collider.
            var firstHit = rayCastAll.OrderBy(hit => hit.distance).Where(IsJumpHit).FirstOrDefault();
            if (firstHit.collider == null)
            {
                continue;
            }
            if (jumpTargetDependent)
            {
                float hitDelta = firstHit.point.x - Core.transform.position.x;
                float targetDelta = targets.WalkTo.transform.position.x - Core.transform.position.x;
                // An obstacle beyond the target on the same side is ignored, since the target is
                // reached first.
                if (Mathf.Sign(hitDelta) == Mathf.Sign(targetDelta) && Mathf.Abs(hitDelta) > Mathf.Abs(targetDelta))
                {
                    continue;
                }
            }

            // Hits closer than the factor times the ray length avoid, farther ones jump; e.g.
            // factor 0.5 and length 4 avoid under 2.
            if (firstHit.distance / length < obstacleAvoidFactor)
            {
                Core.ExecuteAction(obstacleAvoid, this, firstHit.collider.PhysicsRoot());
            }
            else
            {
                Core.ExecuteAction(obstacleJump, this, firstHit.collider.PhysicsRoot());
            }
        }
    }

    protected bool IsJumpHit(RaycastHit hit)
    {
        // Surfaces tilted under 50 degrees from up are walkable ground, not walls.
        if (Vector3.Angle(Vector3.up, hit.normal) < 50f)
        {
            return false;
        }

        if (hit.collider.gameObject.layer == JumpsLayer && !Relations.Is(hit.collider.gameObject, "Jump"))
        {
            return false;
        }

        if (!Relations.Is(hit.collider.gameObject, obstacleRelation))
        {
            return false;
        }

        return true;
    }

    protected void CheckAbysses()
    {
        if (jumpTargetDependent)
        {
            // A target more than 1.3 units below is reached by dropping into the gap, so no jump
            // is made.
            if (targets.WalkTo.transform.position.y < Core.transform.position.y - 1.3f)
            {
                return;
            }
        }

        Ray checkRay = new Ray(Core.transform.position + spatial.HorizontalPosition(abyssRaySource), spatial.HorizontalDirection(abyssRayDirection).normalized);

        float length = spatial.ApplyScale(abyssRayLength);
        // Any hit means ground ahead; only an empty ray triggers the gap jump.
        var rayCast = Physics.RaycastAll(checkRay, length);
        if (rayCast.Length > 0)
        {
            return;
        }

        Core.ExecuteAction(abyssJump, this);
    }
}
