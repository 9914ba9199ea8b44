/*
 * Pushes the core horizontally for walkTime seconds, one force per physics step whenever the
 * grounding restriction allows. The direction comes from the current facing, reversed for a
 * negative targetVelocity; with worldSpaceVelocity it comes from the sign of targetVelocity in
 * world x. Above target speed the force reverses to brake, and below it the helper damps the
 * direction. Cleanup ends the walk sound.
 */
using System.Collections;
using UnityEngine;

public class TimedWalkAction : WightAction
{
	public float walkTime = 1f;

	public bool turnIfReverseWalk;

	public bool turnToTarget;

	public bool worldSpaceVelocity;

	public float strength = 125f;

	public float targetVelocity = 16f;

	public float switchPhysicMaterialFor = 1f;

	public GroundingHelper.Restriction grounding;

	[Helper]
	protected SpatialHelper spatial;

	[Helper]
	protected PhysicMaterialHelper physicMaterial;

	[Helper]
	protected TargetHelper target;

	[Helper]
	protected SoundHelper sounds;

	[Helper]
	protected GroundingHelper ground;

	public TimedWalkAction()
	{
		if (type == null)
		{
			type = "walk";
		}
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override void Initialize()
	{
		base.Initialize();
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		StartCoroutine(TimedWalkCoroutine(context));
	}

	protected IEnumerator TimedWalkCoroutine(WightActionContext context)
	{
		float startTime = Time.time;
		SpatialHelper.Direction movementDir;
		if (!worldSpaceVelocity)
		{
			movementDir = spatial.CurrentDirection();
			// A negative targetVelocity walks backward relative to facing; turnIfReverseWalk then
			// turns toward the movement.
			if (targetVelocity < 0f)
			{
				movementDir = SpatialHelper.reverseDir[movementDir];
			}
		}
		else
		{
			movementDir = spatial.GetHorizontalDirection(Vector3.right * targetVelocity);
		}
		context.soundData = sounds.Play(this, "TimedWalk");
		if (turnIfReverseWalk)
		{
			Core.ExecuteAction("turn", SpatialHelper.dirToRot[movementDir], 0);
		}
		do
		{
			if (turnToTarget && target.WalkTo != null)
			{
				Vector3 actionDir = target.WalkTo.transform.position - Core.transform.position;
				Core.ExecuteAction("turn", actionDir, 0);
			}
			if (ground.CheckRestriction(grounding))
			{
				Vector3 direction = SpatialHelper.direction[movementDir];
				// Moving faster than the target speed in the walk direction reverses the push to
				// brake.
				if (Mathf.Abs(Core.rigidbody.velocity.x) > Mathf.Abs(targetVelocity) && Mathf.Sign(Core.rigidbody.velocity.x) == Mathf.Sign(direction.x))
				{
					direction = SpatialHelper.direction[SpatialHelper.reverseDir[movementDir]];
				}
				if (Mathf.Abs(Core.rigidbody.velocity.x) < Mathf.Abs(targetVelocity))
				{
					direction = spatial.DampedDirection(direction, Mathf.Abs(targetVelocity));
				}
				Core.rigidbody.AddForce(direction * strength);
				if (switchPhysicMaterialFor > 0f)
				{
					// The walk material is pushed for switchPhysicMaterialFor seconds on each step
					// that applies force.
					physicMaterial.Push(type, PhysicMaterialConfig.MaterialType.WalkMaterial, switchPhysicMaterialFor);
				}
			}
			yield return new WaitForFixedUpdate();
		}
		while (Time.time < startTime + walkTime && context.IsExecuting);
		Complete(context);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
		sounds.ActionEnded(context);
	}
}
