/*
 * Acts as a condition check. CreateContext returns null unless the first parameter is a GameObject
 * and Relations.Is accepts it for the relation named in the type's second part. When a context is
 * created, Execute just completes it.
 */
using UnityEngine;
using System;

public class RelationDecision : WightHeadlessAction {

	public RelationDecision(WightCore core, WightModule module = null) : base(core, module) {
		Type = "RelationDecision";
		contextType = null;
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		// no gameobject parameter, decision not possible
		if (parameters.Length == 0 || !(parameters[0] is GameObject)) {
			return null;
		}
		
		// example: relationdecision:all
		string[] cs = InternalWightActionProvider.ParseActionType(callingType);
		
		// Only a type that parses into exactly two parts, like the example above, has a relation
		// name in cs[1]; anything else yields no context.
		if (cs.Length != 2) {
			return null;
		}
		
		// returns null if the relation decision fails
		if (!Relations.Is((GameObject)parameters[0], cs[1])) {
			return null;
		}
		
		return base.CreateContext(callingType, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		Complete(context);
	}
}
