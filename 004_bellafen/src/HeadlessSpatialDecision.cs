/*
 * Decides whether a target lies above, below, in front of or behind the core. CreateContext turns
 * "target:Location" into a SpatialActionContext carrying the direction source and the Location.
 * CanExecute runs the actual test against that context's direction, and Execute only completes.
 */
#pragma warning disable 0168

using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Willing or Headless action that triggers if the source object is found to have a position
/// based on a target of the spatial helper.
/// </summary>
public class HeadlessSpatialDecision : WightHeadlessAction {
	[Helper]
	protected TargetHelper target;
	[Helper]
	protected SpatialHelper spatial;

	/// <summary>
	/// Height threshold used instead of zero when the core's object counts as an NPC, which shifts
	/// what counts as above or below.
	/// </summary>
	protected float npcTargetHeightDiff = -1.3f;

	public HeadlessSpatialDecision(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "SpatialDecision";
		this.contextType = typeof(SpatialActionContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		string[] spatial = InternalWightActionProvider.ParseActionType(type);

		if(spatial.Length != 2) {
			return null;
		}

		string opt = spatial[1].ToLower();

		SpatialHelper.Location loc = SpatialHelper.Location.None;

		// The option is matched against Location names in lowercase, so "target:front" selects
		// Front. An unmatched name, or None itself, rejects the action.
		foreach(object val in Enum.GetValues(typeof(SpatialHelper.Location))) {
			if(val.ToString().ToLower() == opt) {
				loc = (SpatialHelper.Location)val;
				break;
			}
		}

		if(loc == SpatialHelper.Location.None) {
			return null;
		}

		return base.CreateContext(type, callingComponent, parameters.Append(loc).ToArray());
	}

	public override bool CanExecute(WightActionContext context) {
		SpatialActionContext spatialContext = context as SpatialActionContext;

		if(!spatialContext.HasDirection) {
			return false;
		}

		Vector3 tgt = spatialContext.GetDirection(Core);
		var offset = 0f;

		if(Relations.Is(this.Core.gameObject, "NPC")) {
			offset = npcTargetHeightDiff;
		}

		if(spatialContext.Location == SpatialHelper.Location.Above) {
			// Example: a target direction with y of -1.0 counts as above for an NPC core (-1.0 >
			// -1.3) but as below for any other core (-1.0 < 0).
			return tgt.y > offset;
		}

		if(spatialContext.Location == SpatialHelper.Location.Below) {
			return tgt.y < offset;
		}

		// Mathf.Sign returns 1 for zero, so a target straight above or below counts as being on
		// the positive x side.
		float xdir = Mathf.Sign(tgt.x);
		// Facing counts only when the current direction's x exactly equals that sign.
		bool isFacingTgt = SpatialHelper.direction[spatial.CurrentDirection()].x == xdir;

		if(spatialContext.Location == SpatialHelper.Location.Front) {
			return isFacingTgt;
		}

		if(spatialContext.Location == SpatialHelper.Location.Behind) {
			return !isFacingTgt;
		}

		// Any Location other than Above, Below, Front and Behind fails.
		return false;
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		Complete(context);
	}

	new public class SpatialActionContext : TargetWightActionContext {
		public SpatialActionContext(Vector3 dir, SpatialHelper.Location limit)
			: base(dir) {
			this.Location = limit;
		}

		public SpatialActionContext(GameObject target, SpatialHelper.Location limit)
			: base(target) {
			this.Location = limit;
		}

		public SpatialHelper.Location Location { get; protected set; }
	}
}
