/*
 * Fires a projectile rigidbody at a context target along a ballistic arc. CanExecute requires a
 * target within maxDistance and a trial shot from the core's position that is not clamped. Execute
 * then runs a coroutine that plays the shoot animation and waits timeToAction. It turns toward the
 * action direction, recomputes the shot from a bone-based muzzle point, spawns the projectile with
 * that velocity and applies optional recoil, then waits out the animation before completing.
 * CalculateShot picks a random angle and speed, or solves one while keeping the other in its
 * Range, and flags resultClamped when no in-range solution fits.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShootNewAction : WightAction
{
	public enum AimType
	{
		None,
		Velocity,
		Angle
	}

	/// <summary>
	/// On the solved paths angle is in radians. resultClamped is set when line of sight is blocked,
	/// or when the solved angle or speed had no solution or had to be clamped into range.
	/// </summary>
	protected struct ShotInfo
	{
		public float angle;

		public float velocity;

		public bool resultClamped;
	}

	public ContextTargetType target;

	public AimType aimUsing;

	public Range shootVelocity;

	public Range shootAngle;

	/// <summary>
	/// Compared squared against the target distance, so the infinite default never rejects a
	/// target.
	/// </summary>
	public float maxDistance = float.PositiveInfinity;

	public float randomAngle;

	public bool requireLineOfSight;

	public Vector2 recoil;

	public Rigidbody projectile;

	public Vector2 initialPositionOffset;

	public WightBone bone = WightBone.None;

	public float timeToAction = 0.05f;

	public AnimationDef shootAnimation = new AnimationDef
	{
		animations = new AnimationClipDef[3]
		{
			new AnimationClipDef { animation = "punch" },
			new AnimationClipDef { animation = "punchReverse1" },
			new AnimationClipDef { animation = "punchReverse2" }
		},
		setup = AnimationConfig.SetupType.Shoot
	};

	[Helper]
	protected SpatialHelper spatial;

	[Helper]
	protected AnimationHelper animator;

	[Helper]
	protected TargetHelper targets;

	[Helper]
	protected SoundHelper sounds;

	[Helper]
	protected BoneHelper bones;

	/// <summary>
	/// Seconds during which the spawned projectile ignores collisions with the core's rigidbody.
	/// </summary>
	private float collisionActivateTime = 0.5f;

	public ShootNewAction()
	{
		if (type == null)
		{
			type = "shoot";
		}
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override bool CanExecute(WightActionContext context)
	{
		// The context must be an EmptyTargetWightActionContext, matching contextType. TargetType
		// must be set before HasTarget so the context resolves the configured target.
		EmptyTargetWightActionContext emptyTargetWightActionContext = context as EmptyTargetWightActionContext;
		emptyTargetWightActionContext.TargetType = target;
		if (!emptyTargetWightActionContext.HasTarget)
		{
			return false;
		}
		// Squared distances avoid a square root: with maxDistance 10, a target at 11 units gives
		// 121 > 100 and is rejected.
		if ((emptyTargetWightActionContext.Target.transform.position - Core.transform.position).sqrMagnitude > maxDistance * maxDistance)
		{
			return false;
		}
		// The trial shot uses the core position rather than the muzzle and may use random values,
		// so a clamped result here only approximates the real shot.
		if (CalculateShot(emptyTargetWightActionContext, Core.transform.position).resultClamped)
		{
			return false;
		}
		return true;
	}

	protected ShotInfo CalculateShot(TargetWightActionContext context, Vector3 shootFrom)
	{
		ShotInfo shotInfo = new ShotInfo();
		// The ray runs from the core toward the target on the projectile's layer mask. A hit whose
		// physics root is not the target marks the shot clamped, but aiming still continues so
		// Execute gets a usable shot.
		if (requireLineOfSight)
		{
			Vector3 vector = context.Target.transform.position - Core.transform.position;
			RaycastHit hitInfo;
			if (Physics.Raycast(Core.transform.position, vector, out hitInfo, vector.magnitude, projectile.gameObject.layer.DefaultLayerMask()) && hitInfo.collider.PhysicsRoot() != context.Target)
			{
				shotInfo.resultClamped = true;
			}
		}
		if (aimUsing == AimType.None)
		{
			shotInfo.angle = shootAngle.Random();
			shotInfo.velocity = shootVelocity.Random();
			return shotInfo;
		}
		// Uses the gravity magnitude, plus the projectile's extraGravity when it has a
		// StrangeObject.
		float num = Mathf.Abs(Physics.gravity.y);
		StrangeObject component = projectile.GetComponent<StrangeObject>();
		if (component != null && component.extraGravity != 0f)
		{
			num += component.extraGravity;
		}
		GameObject target = context.Target;
		Vector3 vector2 = target.transform.position - shootFrom;
		// Leads a moving target. Horizontal speeds under 5 count as 0, and larger ones are capped
		// at 20 with their sign kept. Flight time is distance over closing speed at the average
		// shot speed: dx 30, average 20, target vx 10 gives t = 30/10 = 3, so dx becomes 60.
		if (target.rigidbody != null)
		{
			Vector3 velocity = target.rigidbody.velocity;
			velocity.x = ((!(Mathf.Abs(velocity.x) < 5f)) ? (Mathf.Min(Mathf.Abs(velocity.x), 20f) * Mathf.Sign(velocity.x)) : 0f);
			float t = Mathf.Abs(vector2.x / (shootVelocity.Average * Mathf.Sign(vector2.x) - velocity.x));
			vector2.x += velocity.x * t;
		}
		// A led aim point behind the facing direction is solved as zero horizontal distance rather
		// than a backward shot.
		if (Mathf.Sign(vector2.x) != Mathf.Sign(spatial.ActionDirection(context).x))
		{
			vector2.x = 0f;
		}
		if (aimUsing == AimType.Angle)
		{
			CalculateShotAngle(ref shotInfo, vector2, num);
		}
		else
		{
			CalculateShotVelocity(ref shotInfo, vector2, num);
		}
		return shotInfo;
	}

	/// <summary>
	/// Picks a random speed in range and solves the angle for the absolute horizontal distance. NaN
	/// means the target is unreachable at that speed and falls back to the maximum angle; an
	/// out-of-range angle is clamped.
	/// </summary>
	protected void CalculateShotAngle(ref ShotInfo info, Vector3 targetDirection, float gravity)
	{
		info.velocity = shootVelocity.Random();
		targetDirection.x = Mathf.Abs(targetDirection.x);
		info.angle = Trajectory.CalculateShotAngle(targetDirection, info.velocity, gravity);
		if (float.IsNaN(info.angle))
		{
			info.resultClamped = true;
			info.angle = shootAngle.max * Mathf.Deg2Rad;
			return;
		}
		// Rad2Deg converts radians to degrees because shootAngle is kept in degrees.
		float num = info.angle * Mathf.Rad2Deg;
		if (!shootAngle.IsInRange(num))
		{
			info.resultClamped = true;
			info.angle = shootAngle.Clamp(num) * Mathf.Deg2Rad;
		}
	}

	protected void CalculateShotVelocity(ref ShotInfo info, Vector3 targetDirection, float gravity)
	{
		// The angle interpolates shootAngle by horizontal distance and reaches the maximum at 30
		// units, so a target 15 units away uses ValueAt(0.5).
		info.angle = shootAngle.ValueAt(Mathf.Clamp01(Mathf.Abs(targetDirection.x) / 30f)) * Mathf.Deg2Rad;
		info.velocity = Trajectory.CalculateShotVelocity(targetDirection, info.angle, gravity);
		if (float.IsNaN(info.velocity))
		{
			info.resultClamped = true;
			info.velocity = shootVelocity.max;
		}
		else if (!shootVelocity.IsInRange(info.velocity))
		{
			info.resultClamped = true;
			info.velocity = shootVelocity.Clamp(info.velocity);
		}
		// Adds random spread of up to ±5 degrees (PI/36 radians) after clamping, so the final
		// speed fits the range but the angle may drift.
		info.angle += (float)Math.PI / 36f * UnityEngine.Random.Range(-1f, 1f);
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		StartCoroutine(ShootCoroutine((TargetWightActionContext)context));
	}

	protected IEnumerator ShootCoroutine(TargetWightActionContext context)
	{
		float totalTime = 0f;
		// The load sound plays while the animation winds up and is stopped only after the turn,
		// just before firing.
		SoundDef loadData = sounds.PlaySuffixed("Load", this, "Shoot");
		context.animationData = animator.PlayOnce(shootAnimation);
		totalTime = animator.GetLength(context.animationData);
		yield return new WaitForSeconds(timeToAction);
		// Each check after a yield drops the shot if the action was ended during the wait.
		if (!context.IsExecuting)
		{
			yield break;
		}
		Vector3 actionDir = spatial.ActionDirection(context);
		yield return StartCoroutine(Core.ExecuteActionAndWait("turn", actionDir, 1));
		if (!context.IsExecuting)
		{
			yield break;
		}
		sounds.Stop(loadData);
		Transform boneTf = bones.GetBone(bone);
		if (boneTf == null)
		{
			boneTf = Core.transform;
		}
		// The muzzle offset is mirrored by the facing sign, so x points forward on either side.
		Vector3 sourcePosition = boneTf.position + spatial.HorizontalPosition(initialPositionOffset, actionDir.x);
		ShotInfo info = CalculateShot(context, sourcePosition);
		info.angle += randomAngle.Randomize() * Mathf.Deg2Rad;
		Rigidbody shot = UnityEngine.Object.Instantiate(projectile, sourcePosition, Core.transform.rotation) as Rigidbody;
		// Converts (speed, angle) from polar to Cartesian, then mirrors it to the facing side.
		Vector3 velocity = Vector2Extensions.ToCartesian(new Vector2(info.velocity, info.angle));
		velocity = spatial.HorizontalDirection(velocity, actionDir.x);
		shot.velocity = velocity;
		if (recoil != Vector2.zero)
		{
			// recoil.x pushes back against the shot and recoil.y up. The vector is built in the
			// shot's look frame and applied to the core as a velocity change.
			Vector3 vector = new Vector3(0f, recoil.y, 0f - recoil.x);
			Quaternion rotation = Quaternion.LookRotation(velocity);
			vector = rotation * vector;
			Core.rigidbody.AddForce(vector, ForceMode.VelocityChange);
		}
		IgnoreCollision.For(shot.rigidbody, Core.rigidbody, collisionActivateTime);
		shot.SendMessage("OnShoot", Core.gameObject, SendMessageOptions.DontRequireReceiver);
		sounds.Play(this, "Shoot");
		// The remaining wait makes the whole action last the animation's length.
		yield return new WaitForSeconds(totalTime - timeToAction);
		Complete(context);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
		// The animation is stopped on both success and abort.
		animator.Stop(context.animationData);
	}
}
