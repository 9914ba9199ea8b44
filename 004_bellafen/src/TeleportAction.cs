/*
 * Moves the core a random distance horizontally, toward its walk-to target or along its facing,
 * and lands it on the highest Ground collider below that point. The coroutine first validates the
 * spot against ground and the TeleportBorders, aborting on failure. It then freezes and hides the
 * body hideOffset above, waits teleportTime, places it, and sets its facing. The optional
 * instantiate prefab spawns at departure and arrival. Cleanup releases the freeze under this
 * action's identifier.
 */
using System;
using System.Collections;
using UnityEngine;

public class TeleportAction : WightAction
{
	/// <summary>
	/// The probe starts 20 units above the candidate and casts 50 down, covering from 20 above to
	/// 30 below.
	/// </summary>
	private const float groundCheckHeight = 20f;

	private const float groundCheckDistance = 50f;

	public GameObject instantiate;

	public Range teleportDistance = new Range(10f, 40f);

	public float teleportTime = 0.5f;

	public float groundOffset = 3f;

	public bool turnWithNoTarget = true;

	protected TeleportBorder[] borders;

	protected static Vector3 hideOffset = Vector3.up * 100f;

	[Helper]
	protected SpatialHelper spatial;

	[Helper]
	protected LayerHelper layers;

	[Helper]
	protected FreezeHelper freezer;

	[Helper]
	protected SoundHelper sounds;

	[Helper]
	protected PickupHelper pickups;

	public TeleportAction()
	{
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override void Initialize()
	{
		base.Initialize();
		// Borders are gathered once here; any created later are not checked.
		borders = UnityEngine.Object.FindObjectsOfType<TeleportBorder>();
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		StartCoroutine(TeleportCoroutine(context as EmptyTargetWightActionContext));
	}

	protected IEnumerator TeleportCoroutine(EmptyTargetWightActionContext context)
	{
		context.TargetType = ContextTargetType.WalkTo;
		Vector3 targetPosition = Vector3.zero;
		float targetDirection = 0f;
		bool hasTarget = false;
		if (context.Target != null)
		{
			hasTarget = true;
			targetPosition = context.Target.transform.position;
			targetDirection = Mathf.Sign(targetPosition.x - Core.transform.position.x);
		}
		else
		{
			targetDirection = SpatialHelper.direction[spatial.CurrentDirection()].x;
		}
		float distance = teleportDistance.Random();
		// For example, distance 25 with the target to the left (-1) gives a spot 25 units left of
		// the core.
		Vector3 teleportPosition = Core.transform.position + Vector3.right * distance * targetDirection;
		RaycastHit[] hits = DebugViz.RaycastAll(teleportPosition + Vector3.up * groundCheckHeight, Vector3.down, groundCheckDistance, layers.DefaultCollisionMask, true);
		// Sorts hits by descending height so the first Ground match is the highest surface.
		Array.Sort(hits, delegate(RaycastHit hit1, RaycastHit hit2)
		{
			Vector3 point = hit1.point;
			return -point.y.CompareTo(hit2.point.y);
		});
		RaycastHit hit = default(RaycastHit);
		RaycastHit[] array = hits;
		foreach (RaycastHit raycastHit in array)
		{
			if (Relations.Is(raycastHit.collider.gameObject, "Ground"))
			{
				hit = raycastHit;
				break;
			}
		}
		// Without ground the action aborts before anything visible changes.
		if (hit.collider == null)
		{
			Abort(context);
			yield break;
		}
		teleportPosition.y = hit.point.y + groundOffset;
		if (borders.Length > 0)
		{
			// Every border gets the same carried flag, and any refusal aborts.
			bool carried = pickups.IsCarried(Reference.Player);
			TeleportBorder[] array2 = borders;
			foreach (TeleportBorder border in array2)
			{
				if (!border.CanTeleport(Core, teleportPosition, carried))
				{
					Abort(context);
					yield break;
				}
			}
		}
		if (instantiate != null)
		{
			instantiate.InstantiateAt<GameObject>(Core.transform, Quaternion.identity);
		}
		// The body is fully frozen while hidden; Cleanup resets it under the same identifier.
		freezer.Freeze(this.GetIdentifier(), RigidbodyConstraints.FreezeAll, false);
		Core.transform.position += hideOffset;
		sounds.DetachLastSound(sounds.PlaySuffixed("Hide", this, type));
		// If the camera target is carried, camera following pauses during the hop so it doesn't
		// jump to the hide position.
		bool carryCamera = pickups.IsCarried(Reference.CameraTarget);
		if (carryCamera)
		{
			FollowCamera.Main.enableFollow = false;
		}
		yield return Wait.ForSeconds(teleportTime);
		if (carryCamera)
		{
			FollowCamera.Main.enableFollow = true;
		}
		sounds.PlaySuffixed("Show", this, type);
		Core.transform.position = teleportPosition;
		SpatialHelper.Rotation rotation;
		if (hasTarget)
		{
			rotation = SpatialHelper.Rotation.Right;
			if (targetPosition.x < Core.transform.position.x)
			{
				rotation = SpatialHelper.Rotation.Left;
			}
		}
		else
		{
			SpatialHelper.Direction direction = spatial.CurrentDirection();
			if (turnWithNoTarget)
			{
				direction = SpatialHelper.reverseDir[direction];
			}
			rotation = SpatialHelper.dirToRot[direction];
		}
		// Along with the turn action, the yaw is set directly so the new facing holds immediately.
		Core.ExecuteAction("turn", rotation, 100);
		Vector3 angles = Core.transform.eulerAngles;
		angles.y = SpatialHelper.rotation[rotation].Degrees;
		Core.transform.eulerAngles = angles;
		if (instantiate != null)
		{
			instantiate.InstantiateAt<GameObject>(Core.transform, Quaternion.identity);
		}
		Complete(context);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
		freezer.Reset(this.GetIdentifier());
	}
}
