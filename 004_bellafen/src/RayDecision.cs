/*
 * Casts a ray from Core, converted through SpatialHelper, and runs hitAction or missAction
 * depending on whether a suitable collider was struck.
 */
using System.Linq;
using UnityEngine;

public class RayDecision : WightDecision
{
	public Vector3 rayOrigin;

	public Vector3 rayDirection;

	public float rayDistance;

	public Range hitNormalAngle = new Range(0f, 180f);

	public string hitRelation;

	[WightActionAttribute]
	public string hitAction;

	[WightActionAttribute]
	public string missAction;

	[HelperAttribute]
	protected SpatialHelper spatial;

	[HelperAttribute]
	protected LayerHelper layers;

	[HelperAttribute]
	protected TargetHelper targets;

	public RayDecision()
	{
		// Clearing contextType here replaces whatever the base sets.
		contextType = null;
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		Ray ray = new Ray(Core.transform.position + spatial.HorizontalPosition(rayOrigin), spatial.HorizontalDirection(rayDirection));
		RaycastHit hitInfo;
		if (string.IsNullOrEmpty(hitRelation))
		{
			// On a miss, hitInfo has no collider, and the code below treats that as a miss.
			DebugViz.Raycast(ray, out hitInfo, rayDistance, layers.DefaultActionMask);
		}
		else
		{
			// Hits are ordered by horizontal x distance from Core, not by distance along the ray.
			// The first hit that satisfies hitRelation wins, and if none does, FirstOrDefault
			// gives an empty hit with no collider.
			hitInfo = DebugViz.RaycastAll(ray, rayDistance, layers.DefaultActionMask).OrderBy((RaycastHit h) => Mathf.Abs(h.point.x - Core.transform.position.x)).FirstOrDefault((RaycastHit h) => Relations.Is(h.collider.gameObject, hitRelation));
		}
		// The hit surface's normal is measured against world up and must fall in hitNormalAngle.
		// If hitAction is empty, even a valid hit falls through to missAction.
		if (hitInfo.collider != null && hitNormalAngle.IsInRange(Vector3.Angle(hitInfo.normal, Vector3.up)) && !string.IsNullOrEmpty(hitAction))
		{
			Core.ExecuteAction(hitAction, context, context.Parameters);
		}
		else if (!string.IsNullOrEmpty(missAction))
		{
			Core.ExecuteAction(missAction, context, context.Parameters);
		}
		Complete(context);
	}
}
