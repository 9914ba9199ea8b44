/*
 * Answers spatial questions about a side-on character whose facing is read from its yaw: which way
 * it faces, where a point lies relative to it, whether a target is within sight range, and whether
 * a moving body is heading across it. Static overloads take a Transform or WightCore, and the
 * instance overloads forward to them with Core, so the same math serves other objects. Facing is
 * only Left or Right, and most methods build on CurrentDirection and the direction table.
 * FixedUpdate keeps the positions from the last two physics steps, and RootVelocity turns them
 * into a velocity.
 */
using UnityEngine;
using System.Collections.Generic;
using Galaxy.UnityHelpers;

using System;

public class SpatialHelper : WightHelper
{
	public enum Direction
	{
		Up,
		Right,
		Down,
		Left,
		None
	}

	public enum Rotation
	{
		Front,
		Right,
		Back,
		Left,
		None
	}

	public enum Location
	{
		Front,
		Above,
		Behind,
		Below,
		None
	}

	/// <summary>
	/// Per-sector multipliers on the squared sight distance used by IsVisible; sightAngle sets the
	/// half-width, in degrees, of the front sector in SightFactor.
	/// </summary>
	[Serializable]
	public class SightConfig
	{
		public float front = 1;
		public float behind = 1;
		public float above = 1;
		public float below = 1;
		[UnityEngine.Range(0, 90.0f)]
		public float sightAngle = 45;

		/// <summary>
		/// True only when all four multipliers are 1, and then the
		/// angle test is skipped. A value other than 1 in any sector keeps the angle test in
		/// place.
		/// </summary>
		public bool FullSight()
		{
			return this.front == 1 && this.behind == 1 && this.above == 1 && this.below == 1;
		}
	}

	/// <summary>
	/// Radian values of fractions of π; HalfPI splits quadrants in SightFactorEllipse and
	/// PointOnEllipse, and QuarterPI fixes the sector edges in SightFactorOld.
	/// </summary>
	private const float HalfPI = 1.570796326794897f;
	private const float QuarterPI = 0.7853981633974482f;
	private const float EighthPI = 0.3926990816987241f;

	/// <summary>
	/// Unit vectors in the XY plane for each Direction; None maps to zero, so multiplying by that
	/// entry zeroes the value.
	/// </summary>
	public readonly static Dictionary<Direction, Vector3> direction = new Dictionary<Direction, Vector3>
	{
		{ Direction.Up, new Vector3(0, 1, 0) },
		{ Direction.Right, new Vector3(1, 0, 0) },
		{ Direction.Down, new Vector3(0, -1, 0)},
		{ Direction.Left, new Vector3(-1, 0, 0) },
		{ Direction.None, new Vector3(0, 0, 0) }
	};

	/// <summary>
	/// Yaw in degrees for each Rotation; CurrentDirection compares the object's yaw against the
	/// Left entry.
	/// </summary>
	public readonly static Dictionary<Rotation, Angle> rotation = new Dictionary<Rotation, Angle>
	{
		{ Rotation.Front, new Angle(180, Angle.AngleUnit.Degree) },
		{ Rotation.Right, new Angle(90, Angle.AngleUnit.Degree) },
		{ Rotation.Back, new Angle(0, Angle.AngleUnit.Degree) },
		{ Rotation.Left, new Angle(270, Angle.AngleUnit.Degree) },
		{ Rotation.None, new Angle(0, Angle.AngleUnit.Degree) }
	};

	/// <summary>
	/// Up and Down have no facing of their own and map to Rotation.None, while Direction.None maps
	/// to Front.
	/// </summary>
	public readonly static Dictionary<Direction, Rotation> dirToRot = new Dictionary<Direction, Rotation>
	{
		{ Direction.Up, Rotation.None },
		{ Direction.Right, Rotation.Right },
		{ Direction.Down, Rotation.None },
		{ Direction.Left, Rotation.Left },
		{ Direction.None, Rotation.Front }
	};

	public readonly static Dictionary<Direction, Direction> reverseDir = new Dictionary<Direction, Direction>
	{
		{ Direction.Up, Direction.Down },
		{ Direction.Right, Direction.Left },
		{ Direction.Down, Direction.Up },
		{ Direction.Left, Direction.Right },
		{ Direction.None, Direction.None }
	};

	/// <summary>
	/// WillCross uses this to test whether a body ends up on the side opposite its current one;
	/// None maps to itself.
	/// </summary>
	public readonly static Dictionary<Location, Location> reverseLoc = new Dictionary<Location, Location>
	{
		{ Location.Front, Location.Behind },
		{ Location.Above, Location.Below },
		{ Location.Behind, Location.Front },
		{ Location.Below, Location.Above },
		{ Location.None, Location.None }
	};

	
	/// <summary>
	/// Set by UpdateActionDirection; ActionDirection uses it when the context has no direction, and
	/// Vector3.zero means unset.
	/// </summary>
	protected Vector3 actionDirection;
	
	/// <summary>
	/// Positions from the last two FixedUpdate calls. Both start at Vector3.zero, so after a single
	/// step RootVelocity returns the position divided by the step time.
	/// </summary>
	protected Vector3 currentPosition, lastPosition;
	
	public override void Initialize()
	{
		base.Initialize();

		this.WantsFixedUpdate = true;
	}

	protected override void FixedUpdate()
	{
		// Shifting before sampling keeps the pair exactly one physics step apart.
		this.lastPosition = this.currentPosition;
		this.currentPosition = this.Core.transform.position;
	}

	public Direction CurrentDirection()
	{
		return CurrentDirection(this.Core.transform);
	}

    public static Direction CurrentDirection(WightCore target)
    {
        return CurrentDirection(target.transform);
    }

    public static Direction CurrentDirection(Transform target)
	{
        // Facing comes from yaw alone. Within 90 degrees of the Left rotation (270) by
        // Angle.Distance it is Left; anything else, including exactly 90 away, is Right, so Up,
        // Down and None are never returned.
        if(new Angle(target.eulerAngles.y, Angle.AngleUnit.Degree).Distance(rotation[Rotation.Left]) < 90)
			return Direction.Left;
		
		return Direction.Right;
	}

	public Vector3 HorizontalDirection(Vector3 vec)
	{
		return HorizontalDirection(Core, vec);
	}

    public static Vector3 HorizontalDirection(WightCore target, Vector3 vec)
    {
        // Mirrors x for a left-facing target, because the Left vector has x = -1 and Right has x =
        // 1; (2, 1, 0) becomes (-2, 1, 0) when facing left, and y and z are untouched.
        vec.x *= direction[SpatialHelper.CurrentDirection(target)].x;

        return vec;
    }


	public Vector3 HorizontalDirection(Vector3 vec, float dir)
	{
		// Mathf.Sign returns 1 for zero, so dir = 0 leaves x unchanged, the same as facing right.
		vec.x *= Mathf.Sign(dir);
		
		return vec;
	}
	
	public Vector3 HorizontalPosition(Vector3 vec)
	{
		// Mirrors first and then scales, turning an offset given for a right-facing, unit-scale
		// object into one that fits the current facing and size.
		return ApplyScale(HorizontalDirection(vec));
	}

    public static Vector3 HorizontalPosition(WightCore target, Vector3 vec)
    {
        return ApplyScale(target, HorizontalDirection(target, vec));
    }


	public Vector3 HorizontalPosition(Vector3 vec, float dir)
	{
		return ApplyScale(HorizontalDirection(vec, dir));
	}
	
	public Vector3 ApplyScale(Vector3 vec)
	{
		return ApplyScale(Core, vec);
	}

    public static Vector3 ApplyScale(WightCore target, Vector3 vec)
    {
        // Component-wise multiply by localScale; a negative scale on an axis also flips that
        // component.
        vec.x *= target.transform.localScale.x;
        vec.y *= target.transform.localScale.y;
        vec.z *= target.transform.localScale.z;

        return vec;
    }
	
	public float ApplyScale(float num)
	{
		return ApplyScale(Core, num);
	}

    public static float ApplyScale(WightCore target, float num)
    {
        // Uses only the x scale, so scale on y or z has no effect on the scalar version.
        return num * target.transform.localScale.x;
    }


	public Direction GetHorizontalDirection(Vector3 dir)
	{
		if(dir.x == 0)
			return Direction.None;
		
		// Since x is already nonzero, the angle to the Right vector is under 90 exactly when x >
		// 0, so this amounts to a sign test on x.
		if(Vector3.Angle(direction[Direction.Right], dir) < 90)
			return Direction.Right;
		
		return Direction.Left;
	}

	public Direction GetVerticalDirection(Vector3 dir)
	{
		if(dir.y == 0)
			return Direction.None;
		
		// The threshold is 80 rather than 90, so a shallow upward vector counts as Down: (1, 0.1,
		// 0) is about 84 degrees from Up and returns Down.
		if(Vector3.Angle(direction[Direction.Up], dir) < 80)
			return Direction.Up;
		
		return Direction.Down;
	}

    public Vector3 DampedDirection(Vector3 direction, float targetVelocity)
    {
        return DampedDirection(direction, targetVelocity, Core.rigidbody.velocity);
    }

	/// <summary>
	/// Damps each axis as speed along it nears targetVelocity. Below 75% of the target the axis is
	/// kept whole, from 75% to 100% it falls linearly to zero, and at or above the target it is
	/// zero. With target 4, direction.x 1 and velocity.x 3.5, 3.5/4*4-3 = 0.5 gives x = 0.5. An
	/// axis where velocity and direction differ in sign is not damped, Mathf.Sign counts zero as
	/// positive, and z is always 0.
	/// </summary>
	public static Vector3 DampedDirection(Vector3 direction, float targetVelocity, Vector3 currentVelocty)
	{
        Vector3 modifiedDirection = new Vector3(1, 1, 0);

        // A zero target would divide by zero below, so the zero vector is returned instead.
        if(targetVelocity == 0)
            return Vector3.zero;

		if(Mathf.Sign(currentVelocty.x) != Mathf.Sign(direction.x))
			modifiedDirection.x = direction.x;
		else
            modifiedDirection.x = direction.x * (1f - Mathf.Clamp01(System.Math.Abs(currentVelocty.x) / targetVelocity * 4f - 3f));

		if(Mathf.Sign(currentVelocty.y) != Mathf.Sign(direction.y))
            modifiedDirection.y = direction.y;
		else
            modifiedDirection.y = direction.y * (1f - Mathf.Clamp01(System.Math.Abs(currentVelocty.y) / targetVelocity * 4f - 3f));

        return modifiedDirection;
    }

	public void UpdateActionDirection(Vector3 direction)
	{
		this.actionDirection = direction;
	}
	
	/// <summary>
	/// Tries the context's own direction first, then a nonzero stored actionDirection, then the
	/// unit vector of the current facing, so a direction is always returned.
	/// </summary>
	public Vector3 ActionDirection(TargetWightActionContext context)
	{
		if(context.HasDirection)
			return context.GetDirection(Core);
		
		if(this.actionDirection != Vector3.zero)
			return this.actionDirection;
		
		return direction[CurrentDirection()];
	}

    public Location LocationOf(Transform target)
    {
        return LocationOf(Core.transform, target.position);
    }

	public Location LocationOf(Vector3 targetPos)
    {
        return LocationOf(Core.transform, targetPos);
    }

    public static Location LocationOf(WightCore targetCore, Transform targetTransform)
    {
        return LocationOf(targetCore.transform, targetTransform.position);
    }

    public static Location LocationOf(WightCore targetCore, Vector3 targetPos)
    {
        return LocationOf(targetCore.transform, targetPos);
    }

    /// <summary>
    /// Classifies the point by its angle from the facing vector: under 45 degrees is Front, over
    /// 135 is Behind, and the bands in between split by y, with y = 0 counting as Below. For a
    /// right-facing origin, an offset of (1, 2, 0) is about 63 degrees away with y &gt; 0, so it is
    /// Above. None is never returned.
    /// </summary>
    public static Location LocationOf(Transform target, Vector3 targetPos)
    {
        Vector3 targetDir = targetPos - target.position;

        Direction currentDirection = SpatialHelper.CurrentDirection(target);
        Vector3 frontVector = direction[currentDirection];

        float targetAngle = Vector3.Angle(frontVector, targetDir);

        if (targetAngle < 45)
            return SpatialHelper.Location.Front;

        if (targetAngle > 135)
            return SpatialHelper.Location.Behind;

        return targetDir.y > 0 ? SpatialHelper.Location.Above : SpatialHelper.Location.Below;
    }

    public bool IsVisible(float sightDistance, SightConfig sight, Transform target, float sqrTargetDistance = float.NaN)
    {
        return IsVisible(Core.transform, sightDistance, sight, target, sqrTargetDistance);
    }

    /// <summary>
    /// Takes the crosser's velocity relative to the crossee's rigidbody when one exists, projects
    /// the crosser far along it, and returns true when the projected point falls in the sector
    /// opposite the current one, such as Front now and Behind later. The large multiplier makes the
    /// velocity direction dominate the projected offset. Zero relative velocity puts both points in
    /// the same sector, which never equals its own reverse, so the result is false.
    /// </summary>
    public static bool WillCross(Transform crossee, Rigidbody crosser)
    {
        Vector3 crosserVelocity = crosser.velocity;

        if (crossee.rigidbody != null)
            crosserVelocity -= crossee.rigidbody.velocity;

        Location currentLocation = LocationOf(crossee, crosser.position);
        Location velocityLocation = LocationOf(crossee, crosser.position + 10000000f * crosserVelocity);

        return reverseLoc[currentLocation] == velocityLocation;
    }

    /// <summary>
    /// Compares squared distances to avoid a square root; a precomputed squared distance can be
    /// passed in, and NaN means it is computed here.
    /// </summary>
    public static bool IsVisible(Transform origin, float sightDistance, SightConfig sight, Transform target, float sqrTargetDistance = float.NaN)
    {
        float sqrMaxSightDistance = sightDistance * sightDistance;

        if (float.IsNaN(sqrTargetDistance))
            sqrTargetDistance = (target.position - origin.position).sqrMagnitude;

        float sightFactor = 1;

        if (!sight.FullSight())
        {
            Vector3 targetTransform = target.position - origin.position;
            // Angle of the target in the XY plane, from -π to π radians, with 0 pointing along +x.
            float targetAngle = Mathf.Atan2(targetTransform.y, targetTransform.x);

            // For a left-facing origin the angle is mirrored so that 0 again means straight ahead.
            // A target at (-1, 0) gives π, which becomes 0 (front), and one at (1, 0) gives 0,
            // which becomes -π (behind); up stays positive and down stays negative.
            if (CurrentDirection(origin) != Direction.Right)
            {
                if (targetAngle > 0)
                    targetAngle = Mathf.PI - targetAngle;
                else
                    targetAngle = -Mathf.PI - targetAngle;
            }

            sightFactor = SightFactor(sight, targetAngle);
        }

        // The factor scales the squared range, so reach grows by its square root: sightDistance 10
        // with factor 4 gives a limit of 400, which is a reach of 20.
        return sqrTargetDistance <= sqrMaxSightDistance * sightFactor;
    }

    /// <summary>
    /// Picks the quadrant's half-axes, front or behind horizontally and above or below vertically,
    /// and returns the ellipse radius in that direction, so the factor changes smoothly between
    /// sectors instead of stepping.
    /// </summary>
    public static float SightFactorEllipse(SightConfig sight, float angle)
    {
        float result;

        if (angle >= 0 && angle < HalfPI)
            result = PointOnEllipse(sight.front, sight.above, angle).magnitude;
        else if (angle >= HalfPI && angle < Mathf.PI)
            result = PointOnEllipse(sight.behind, sight.above, angle).magnitude;
        else if (angle < 0 && angle > -HalfPI)
            result = PointOnEllipse(sight.front, sight.below, angle).magnitude;
        else
            result = PointOnEllipse(sight.behind, sight.below, angle).magnitude;

        return result;
    }

    /// <summary>
    /// Sectors are measured from straight ahead: within ±sightAngle is front, the band up to π -
    /// sightAngle is above, its mirror is below, and the rest is behind. With sightAngle 45, an
    /// angle of 60 degrees gives above and 150 gives behind; at 90 the above and below bands are
    /// empty.
    /// </summary>
    public static float SightFactor(SightConfig sight, float angle)
    {
        float result;

        float sightAngleRads = sight.sightAngle * Mathf.Deg2Rad;
        if (Mathf.Abs(angle) <= sightAngleRads)
            result = sight.front;
        else if (angle > sightAngleRads && angle < Mathf.PI - sightAngleRads)
            result = sight.above;
        else if (angle < -sightAngleRads && angle > -Mathf.PI + sightAngleRads)
            result = sight.below;
        else
            result = sight.behind;

        return result;
    }

    /// <summary>
    /// Same sectoring as SightFactor, with the front half-width fixed at 45 degrees instead of read
    /// from sightAngle.
    /// </summary>
    public static float SightFactorOld(SightConfig sight, float angle)
    {
        float result;

        if (Mathf.Abs(angle) <= QuarterPI)
            result = sight.front;
        else if (angle > QuarterPI && angle < 3 * QuarterPI)
            result = sight.above;
        else if (angle < -QuarterPI && angle > -3 * QuarterPI)
            result = sight.below;
        else
            result = sight.behind;

        return result;
    }

    /// <summary>
    /// Finds the point where a ray at the given angle from the centre meets an axis-aligned
    /// ellipse. Both formulas yield magnitudes, and the signs are then set from the quadrant. For
    /// half-axes 2 and 1 at angle 0, tan is 0, so x = 2/1 = 2, and y divides by an infinite root to
    /// 0, giving (2, 0).
    /// </summary>
    public static Vector2 PointOnEllipse(float halfWidth, float halfHeight, float angle)
    {
        Vector2 result = new Vector2(
            halfHeight * halfWidth / Mathf.Sqrt(Mathf.Pow(halfHeight, 2) + Mathf.Pow(halfWidth, 2) * Mathf.Pow(Mathf.Tan(angle), 2)),
            halfHeight * halfWidth / Mathf.Sqrt(Mathf.Pow(halfWidth, 2) + Mathf.Pow(halfHeight, 2) / Mathf.Pow(Mathf.Tan(angle), 2))
        );
        

        if (angle > HalfPI || angle < -HalfPI)
            result.x *= -1;

        if (angle < 0)
            result.y *= -1;

        return result;
    }
	
	public void SetFrozenRotation(GameObject target)
	{
		// Creatures get a yaw of 90 times MathExtensions.RandomSign; other objects get zero on
		// their frozen axes.
		if (Relations.Is(target, "Creature"))
            SetFrozenRotation(target, new Vector3(0, 90 * MathExtensions.RandomSign, 0));
        else
            SetFrozenRotation(target, Vector3.zero);
	}
	
	public void SetFrozenRotation(GameObject target, Vector3 baseEulerAngles)
	{
		Vector3 eulerAngles = target.transform.eulerAngles;
		RigidbodyConstraints constraints = target.rigidbody.constraints;
		
		
		// Only the axes the rigidbody has frozen take baseEulerAngles, and free axes keep their
		// current angle; when IsSet reports the full FreezeRotation, all three are replaced at
		// once.
		if (constraints.IsSet(RigidbodyConstraints.FreezeRotation))
		{
			target.transform.eulerAngles = baseEulerAngles;
			return;
		}
		
		if (constraints.IsSet(RigidbodyConstraints.FreezeRotationX))
			eulerAngles.x = baseEulerAngles.x;
		
		if (constraints.IsSet(RigidbodyConstraints.FreezeRotationY))
            eulerAngles.y = baseEulerAngles.y;
		
		if (constraints.IsSet(RigidbodyConstraints.FreezeRotationZ))
            eulerAngles.z = baseEulerAngles.z;
		
		target.transform.eulerAngles = eulerAngles;
	}
	
	public Vector3 RootVelocity()
	{
		// Measures transform movement between the last two FixedUpdate calls over one step, not
		// the rigidbody's reported velocity.
		return (this.currentPosition - this.lastPosition) / Time.fixedDeltaTime;
	}
}
