/*
 * Chooses follow-up actions from where the target lies relative to the character. The offset comes
 * from the context target measured from the chosen bone, else the context direction, else the walk
 * target measured from the root. Offsets outside the min/max distance band abort. Otherwise it may
 * start one vertical action and one horizontal action, then completes.
 */
using UnityEngine;

public class SpatialDecision : WightDecision
{
	[WightActionAttribute] public string targetInfrontAction;
	[WightActionAttribute] public string targetBehindAction;
	[WightActionAttribute] public string targetAboveAction;
	[WightActionAttribute] public string targetBelowAction;
	public float targetMinDistance;
	public float targetMaxDistance = Mathf.Infinity;
	
	public WightBone distanceRelativeTo = WightBone.Base;
	
	protected float targetHeightDiff = -1.3f;
	
	[Helper] protected SpatialHelper spatial;
	[Helper] protected TargetHelper target;
	[Helper] protected BoneHelper bones;
	
	public SpatialDecision()
	{
		contextType = typeof(EmptyTargetWightActionContext);
	}
	
	public override bool CanExecute(WightActionContext context)
	{
		TargetWightActionContext cxt = (TargetWightActionContext)context;
		return (cxt.HasDirection || target.WalkTo != null);
	}
	
	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		
		TargetWightActionContext cxt = (TargetWightActionContext)context;
		
		Transform bone = bones.GetBone(distanceRelativeTo);
		
		Vector3 diff;
		
		if (cxt.HasTarget && bone != null) {
			diff = (cxt.Target.transform.position - bone.position);
		
		} else if (cxt.HasDirection) {
			diff = cxt.GetDirection(Core);
			
		} else {
			diff = (target.WalkTo.transform.position - Core.transform.position);
		}
		
		// Compares squared lengths to avoid a square root; min 2 and max 5 accept offsets whose
		// squared length lies between 4 and 25.
		float diffmag = diff.sqrMagnitude;
		if (diffmag < targetMinDistance * targetMinDistance
			|| diffmag > targetMaxDistance * targetMaxDistance)
		{
			Abort(context);
			return;
		}
		
		// Only the Base bone uses the height threshold, and other bones compare diff.y against
		// zero. Above is checked before below, and an offset exactly at the threshold starts
		// neither.
		float heightDiff = 0;
		if (distanceRelativeTo == WightBone.Base) {
			heightDiff = targetHeightDiff;
		}
		
		if(!string.IsNullOrEmpty(targetAboveAction) && diff.y > heightDiff) {
			Core.ExecuteAction(targetAboveAction, context, context.Parameters);
			
		} else if (!string.IsNullOrEmpty(targetBelowAction) && diff.y < heightDiff) {
			Core.ExecuteAction(targetBelowAction, context, context.Parameters);
		}
		
		if (!string.IsNullOrEmpty(targetInfrontAction) || !string.IsNullOrEmpty(targetBehindAction))
		{
			// In front means the offset's x sign matches the current facing's x. Mathf.Sign
			// returns 1 for zero, so a target at exactly the same x counts as being on the
			// positive side.
			float diffsign = Mathf.Sign(diff.x);
			bool infront = (SpatialHelper.direction[spatial.CurrentDirection()].x == diffsign);
			
			if (!string.IsNullOrEmpty(targetInfrontAction) && infront) {
				Core.ExecuteAction(targetInfrontAction, context, context.Parameters);
				
			} else if (!string.IsNullOrEmpty(targetBehindAction) && !infront) {
				Core.ExecuteAction(targetBehindAction, context, context.Parameters);
			}
			
		}
		
		
		Complete(context);
	}
	
	
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		
	}

}
