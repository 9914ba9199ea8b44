using UnityEngine;

/// <summary>
/// One step of walking, run each fixed step while a walk is wanted: pushes the core horizontally
/// toward the direction given (scaled by its x part up to 1, so a tiny input barely moves),
/// damped near targetVelocity, and turns it that way.
/// </summary>
public class WalkAction : WightAction
{
	public float strength = 125f;
	public float targetVelocity = 16f;
	public float switchPhysicMaterialFor = 1f;
	public bool turn = true;
	public GroundingHelper.Restriction grounding;

	[Helper] protected SpatialHelper spatial;
	[Helper] protected SpeedHelper speed;
	[Helper] protected PhysicMaterialHelper physicMaterial;
	[Helper] protected GroundingHelper ground;

	public WalkAction()
	{
		if (type == null) {
			type = "walk";
		}
		contextType = typeof(TargetWightActionContext);
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		Vector3 direction = spatial.ActionDirection((TargetWightActionContext)context);

		if (spatial.GetHorizontalDirection(direction) != SpatialHelper.Direction.None && ground.CheckRestriction(grounding)) {
			Vector3 move = new Vector3(Mathf.Clamp(direction.x, -1f, 1f), 0f, 0f);
			Core.rigidbody.AddForce(spatial.DampedDirection(move, targetVelocity * speed.WalkVelocityFactor) * strength);
			if (switchPhysicMaterialFor > 0f) {
				physicMaterial.Push(type, PhysicMaterialConfig.MaterialType.WalkMaterial, switchPhysicMaterialFor);
			}
		}

		if (turn) {
			Core.ExecuteAction("turn", direction, 0);
		}
		Complete(context);
	}
}
