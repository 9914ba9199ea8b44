/*
 * Runs another action with the direction turned around. CreateContext stores the name from the
 * type's second part as ReversedAction. Execute first completes this action, then asks Core to
 * execute the named action with the negated direction, passing this context along. The stored
 * target is included only when it is not null.
 */
using UnityEngine;
using System;

public class ReverseAction : WightHeadlessAction {

	public class ReverseActionContext : TargetWightActionContext {

		public ReverseActionContext(Vector3 dir) : base(dir) { }
		
		public ReverseActionContext(GameObject tgt) : base(tgt) { }
		
		public ReverseActionContext(GameObject tgt, Vector3 dir) : base(tgt, dir) { }

		/// <summary>
		/// Name of the action to run in reverse, taken from cs[1], e.g. "walk" from a type that
		/// parses to two parts.
		/// </summary>
		public string ReversedAction { get; set; }
	}

	public ReverseAction(WightCore core, WightModule module = null) : base(core, module) {
		Type = "Reverse";
		contextType = typeof(ReverseActionContext);
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		string[] cs = InternalWightActionProvider.ParseActionType(callingType);
		
		if (cs.Length != 2) {
			return null;
		}
		
		WightActionContext context = base.CreateContext(callingType, callingComponent, parameters);
		(context as ReverseActionContext).ReversedAction = cs[1];
		return context;
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);		
		ReverseActionContext ReverseContext = context as ReverseActionContext;
	
		// complete the base action first
		Complete(context);
	
		// execute a new action
		GameObject tgt = ReverseContext.Target;
		// Negation flips every axis, e.g. (1, 0, 2) becomes (-1, 0, -2).
		Vector3 dir = -ReverseContext.Direction;
	
		if (tgt != null) {
			Core.ExecuteAction(ReverseContext.ReversedAction, context, tgt, dir);
		} else {
			Core.ExecuteAction(ReverseContext.ReversedAction, context, dir);
		}
	}
}
