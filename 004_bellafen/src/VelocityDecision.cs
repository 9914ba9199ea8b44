/*
 * Acts as a speed check on the core's rigidbody. CreateContext parses a threshold such as "<2.5"
 * from the type's second part and returns null when the current velocity magnitude does not meet
 * it. Execute completes at once.
 */
using UnityEngine;
using System;

public class VelocityDecision : WightHeadlessAction {

	public VelocityDecision(WightCore core, WightModule module = null) : base(core, module) {
		Type = "Velocity";
		contextType = null;
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		string[] cs = InternalWightActionProvider.ParseActionType(callingType);
		
		if (cs.Length != 2) {
			return null;
		}
		
		string csp = cs[1];
		// With "<" or no prefix the flag stays true and the speed must be at most vel; with ">" it
		// must be at least vel.
		bool greater = true;
		
		// parse direction
		if (csp.StartsWith("<")) {
			greater = true;
			csp = csp.Substring(1);
		} else if (csp.StartsWith(">")) {
			greater = false;
			csp = csp.Substring(1);
		}
		
		// parse velocity
		float vel;
		// Invariant culture makes "." the decimal point regardless of system locale, and thousands
		// separators such as "1,000" are accepted.
		if (!float.TryParse(csp, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out vel)) {
			return null;
		}
		
		// returns null if no match
		if (greater && Core.rigidbody.velocity.magnitude > vel || !greater && Core.rigidbody.velocity.magnitude < vel) {
			return null;
		}
		
		return base.CreateContext(callingType, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		Complete(context);
	}
}
