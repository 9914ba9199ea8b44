using UnityEngine;
using System;

/// <summary>
/// Action that applies a hurt response through the hitpoints helper, parsed from "DropWeapon",
/// "BreakWeapon" or "response:Name".
/// </summary>
public class RespondAction : WightHeadlessAction {

	[HelperAttribute]
    protected HitpointsHelper hitpoints;

	public class RespondActionContext : WightActionContext {

		public RespondActionContext(HurtResponse response) {
			Response = response;
		}

		public HurtResponse Response { get; protected set; }
	}

	public RespondAction(WightCore core, WightModule module = null) : base(core, module) {
		Type = "Response";
		contextType = typeof(RespondActionContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters) {
		// parser for response actions
		
		// no parameters by default for action context creation
		parameters = null;
		
		// The bare names are matched whole and ignoring case, before the command is split.
		if ("DropWeapon".EqualsIgnoreCase(type)) {
			
			// drop weapon is assumed if there is no parameter
			parameters = new object[] { HurtResponse.DropWeapon };
		
		} else if ("BreakWeapon".EqualsIgnoreCase(type)) {
			
			// break weapon is assumed if there is no parameter
			parameters = new object[] { HurtResponse.BreakWeapon };
			
		} else {
		
			string[] cs = InternalWightActionProvider.ParseActionType(type);
			
			if (cs.Length != 2) {
				return null;
			}
			
			try {
				// Enum.Parse is case sensitive here, so the name must match a HurtResponse member
				// exactly; failures leave parameters null.
				var response = (HurtResponse)Enum.Parse(typeof(HurtResponse), cs[1]);
				parameters = new object[] { response };
			} catch(Exception) {
				// enum parsing failed
			}
		}
		
		// if there are no parameters, action execution is aborted
		if (parameters == null) {
			return null;
		}
		
		return base.CreateContext(type, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		
		// hitpoints is filled by injection through HelperAttribute and must be set before
		// execution.
		hitpoints.Respond((context as RespondActionContext).Response);
		
		Complete(context);
	}
}
