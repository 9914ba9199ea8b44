#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Action that triggers if in flight or standing on terrain or a ground object.
/// 
/// Flying is the default action if no grounded or grounded action is triggered.
/// </summary>
public class HeadlessGroundingDecision : WightHeadlessAction {
	[Helper]
	protected GroundingHelper grounding;

	public HeadlessGroundingDecision(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "GroundingDecision";
		this.contextType = null;
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		string[] grounded = InternalWightActionProvider.ParseActionType(type);

		// The first part picks the mode. "grounded" requires contact with the ground, and any
		// other key such as "flying" requires being airborne. An optional second part restricts
		// the ground object by relation.
		if(grounded.Length > 2) {
			return null;
		}

		if(grounding.IsGrounded != "grounded".EqualsIgnoreCase(grounded[0])) {
			return null;
		}

		if(grounded.Length == 2) {
			// An airborne object has no ground, so a relation check only passes while grounded.
			if(grounding.Ground == null || !Relations.Is(grounding.Ground, grounded[1])) {
				return null;
			}
		}

		return base.CreateContext(type, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		base.Complete(context);
	}
}
