/*
 * Throws the object held in pickupSlot. It turns toward the action direction, detaches the object,
 * mirrors throwDirection to the facing side, optionally bends it toward the walk-to target, and
 * jitters its angle. Velocity is strength divided by mass, and spin is applied. Complete runs
 * right after launch, but the coroutine keeps ignoring thrower–object collisions until the object
 * is 2 units away or destroyed.
 */
using System;
using System.Collections;
using UnityEngine;

public class ThrowAction : WightAction
{
	public Vector3 throwDirection = new Vector3(1f, 0f, 0f);

	public float strength = 85f;

	public float angularStrength = 40f;

	public bool aimAtTarget;

	public float randomAngle;

	public float randomStrength;

	public float randomAngularStrength;

	public PickupHelper.PickupSlot pickupSlot = PickupHelper.PickupSlot.Center;

	public AnimationDef throwAnimation = new AnimationDef
	{
		animations = new AnimationClipDef[1]
		{
			new AnimationClipDef
			{
				animation = "throw"
			}
		},
		setup = AnimationConfig.SetupType.Throw
	};

	[Helper]
	protected SpatialHelper spatial;

	[Helper]
	protected PickupHelper pickup;

	[Helper]
	protected AnimationHelper animator;

	[Helper]
	protected TargetHelper target;

	[Helper]
	protected SoundHelper sounds;

	/// <summary>
	/// Squared distance; 4 means 2 units.
	/// </summary>
	protected float sqrIgnoreCollisionDistance = 4f;

	public ThrowAction()
	{
		if (type == null)
		{
			type = "throw";
		}
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override bool CanExecute(WightActionContext context)
	{
		return pickup.CanUsePickupInSlot(pickupSlot);
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		// Re-checks the slot and aborts if it was emptied since CanExecute.
		if (CheckPickup(context))
		{
			StartCoroutine(ThrowCoroutine((TargetWightActionContext)context));
		}
	}

	protected bool CheckPickup(WightActionContext context)
	{
		if (!pickup.CanUsePickupInSlot(pickupSlot))
		{
			Abort(context);
			return false;
		}
		return true;
	}

	protected IEnumerator ThrowCoroutine(TargetWightActionContext context)
	{
		Vector3 actionDir = spatial.ActionDirection(context);
		Core.ExecuteAction("turn", actionDir, 1);
		animator.PlayOnce(throwAnimation);
		GameObject pickupObject = pickup.Detach(pickupSlot);
		pickupObject.SendMessage("OnThrow", Core.gameObject, SendMessageOptions.DontRequireReceiver);
		IgnoreCollision.For(Core.gameObject, pickupObject, float.PositiveInfinity);
		spatial.SetFrozenRotation(pickupObject);
		Vector3 direction = spatial.HorizontalDirection(throwDirection, actionDir.x);
		if (aimAtTarget && target.WalkTo != null)
		{
			// Adds the unit vector toward the target, so the throw blends the configured and aimed
			// directions; the sum is normalized later.
			direction += (target.WalkTo.transform.position - Core.transform.position).normalized;
		}
		if (randomAngle > 0f)
		{
			// Rotates the polar angle by up to ±randomAngle degrees.
			Vector2 vector = Vector2Extensions.ToPolar(direction);
			vector.y += randomAngle * Mathf.Deg2Rad * UnityEngine.Random.Range(-1f, 1f);
			direction = Vector2Extensions.ToCartesian(vector);
		}
		float num = strength + randomStrength * UnityEngine.Random.Range(-1f, 1f);
		Rigidbody rigidbody = pickupObject.rigidbody;
		// Works like an impulse: strength 85 on mass 5 gives 17 units per second.
		rigidbody.velocity = direction.normalized * num / rigidbody.mass;
		if (angularStrength != 0f || randomAngularStrength != 0f)
		{
			// Spin sign opposes the horizontal throw direction, plus a random part.
			int num2 = ((!(direction.x > 0f)) ? 1 : (-1));
			pickupObject.rigidbody.AddTorque(Vector3.forward * (angularStrength * (float)num2 + randomAngularStrength * UnityEngine.Random.Range(-1f, 1f)), ForceMode.Impulse);
		}
		sounds.Play(this, "Throw");
		Complete(context);
		GlobalEvents.Bus.Fire("TARGET_UPDATE", Core, new TargetUpdateEventArgs(pickupObject));
		// Checked once per physics step until the object clears the distance.
		while (pickupObject != null && (pickupObject.transform.position - Core.transform.position).sqrMagnitude < sqrIgnoreCollisionDistance)
		{
			yield return new WaitForFixedUpdate();
		}
		if (pickupObject != null)
		{
			IgnoreCollision.Nomore(Core.gameObject, pickupObject);
		}
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
	}
}
