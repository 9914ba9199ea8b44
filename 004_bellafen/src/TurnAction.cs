using UnityEngine;
using System.Collections;

/// <summary>
/// The context of "turn": where to face (a direction, a target object or a SpatialHelper.Rotation),
/// then how fast (a factor of the action's turnSpeed; 0 is 1) or the animation setup to turn in.
/// </summary>
public class TurnWightActionContext : TargetWightActionContext {

	public SpatialHelper.Rotation? ContextRotation { get; set; }
	public float speedFactor;
	public AnimationConfig.SetupType setup;

	public TurnWightActionContext(Vector3 direction) : base(direction) {
	}

	public TurnWightActionContext(GameObject target) : base(target) {
	}

	public TurnWightActionContext(SpatialHelper.Rotation rotation) {
		ContextRotation = rotation;
	}

	public TurnWightActionContext(Vector3 direction, float speedFactor) : this(direction) {
		this.speedFactor = speedFactor;
	}

	public TurnWightActionContext(GameObject target, float speedFactor) : this(target) {
		this.speedFactor = speedFactor;
	}

	public TurnWightActionContext(SpatialHelper.Rotation rotation, float speedFactor) : this(rotation) {
		this.speedFactor = speedFactor;
	}

	public TurnWightActionContext(Vector3 direction, AnimationConfig.SetupType setup) : this(direction) {
		this.setup = setup;
	}

	public TurnWightActionContext(SpatialHelper.Rotation rotation, AnimationConfig.SetupType setup) : this(rotation) {
		this.setup = setup;
	}
}

/// <summary>
/// Turns the core about its y axis to face left or right (or another SpatialHelper.Rotation) at
/// turnSpeed degrees a second, passing through the front, and completes when it faces there. A
/// new turn replaces the running one; a direction without a horizontal part completes at once.
/// </summary>
public class TurnAction : WightAction
{
	public float turnSpeed = 720f;

	/// <summary>
	/// Played while turning, in the context's setup if it names one.
	/// </summary>
	public AnimationDef turnAnimation = new AnimationDef {
		animations = new AnimationClipDef[0],
		setup = AnimationConfig.SetupType.Turn,
	};

	[Helper] protected SpatialHelper spatial;
	[Helper] protected AnimationHelper animator;

	protected WightActionContext current;

	public TurnAction()
	{
		if (type == null) {
			type = "turn";
		}
		contextType = typeof(TurnWightActionContext);
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		if (current != null && current.IsExecuting) {
			Abort(current);
		}
		current = context;

		TurnWightActionContext cxt = (TurnWightActionContext)context;
		SpatialHelper.Rotation rotation;
		if (cxt.ContextRotation.HasValue) {
			rotation = cxt.ContextRotation.Value;
		} else {
			SpatialHelper.Direction dir = spatial.GetHorizontalDirection(cxt.GetDirection(Core));
			rotation = dir == SpatialHelper.Direction.None ? SpatialHelper.Rotation.None : SpatialHelper.dirToRot[dir];
		}
		if (rotation == SpatialHelper.Rotation.None) {
			Complete(context);
			return;
		}
		StartCoroutine(TurnCoroutine(cxt, SpatialHelper.rotation[rotation].Degrees));
	}

	protected IEnumerator TurnCoroutine(TurnWightActionContext context, float yaw)
	{
		float speed = turnSpeed * (context.speedFactor > 0 ? context.speedFactor : 1f);
		if (Mathf.Abs(Mathf.DeltaAngle(Core.transform.eulerAngles.y, yaw)) > 0.5f && turnAnimation.HasAnimations) {
			AnimationDef def = turnAnimation;
			if (context.setup != AnimationConfig.SetupType.Default) {
				def = new AnimationDef { animations = turnAnimation.animations, setup = context.setup };
			}
			context.animationData = animator.PlayOnce(def);
		}
		while (context.IsExecuting) {
			Vector3 angles = Core.transform.eulerAngles;
			angles.y = Mathf.MoveTowardsAngle(angles.y, yaw, speed * Time.deltaTime);
			Core.transform.eulerAngles = angles;
			if (Mathf.Abs(Mathf.DeltaAngle(angles.y, yaw)) <= 0.5f) {
				Complete(context);
				yield break;
			}
			yield return null;
		}
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
		animator.Stop(context.animationData);
	}
}
