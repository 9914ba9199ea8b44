/*
 * Passes only when the hardness of the GameObject given as the first parameter matches the option
 * after the colon. It completes at once when run.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Headless action that successfully runs when the hardness type is met.
/// </summary>
public class HardnessDecision : WightHeadlessAction {
	public HardnessDecision(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "HardnessDecision";
		this.contextType = null;
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent,
		params object[] parameters) {
		if(parameters.Length == 0 || !(parameters[0] is GameObject)) {
			return null;
		}

		GameObject go = parameters[0] as GameObject;

		string[] type = InternalWightActionProvider.ParseActionType(callingType);

		if(type.Length != 2) {
			return null;
		}

		string option = type[1];
		int mod = 0;

		// With no suffix the hardness must be equal. A trailing "+" also accepts anything ordered
		// above, and a trailing "-" anything ordered below. For example, "hardness:X+" is stripped
		// to "X" with mod 1 and then rejects any object whose hardness compares lower than X.
		if(type[1].EndsWith("+")) {
			mod = 1;
		}
		else if (type[1].EndsWith("-")) {
			mod = -1;
		}

		if(mod != 0) {
			option = option.Substring(0, option.Length - 1);
		}

		Hardness hardness = default(Hardness);
		if(SystemExtensions.TryParse<Hardness>(Hardness.Unknown, option, true, ref hardness)) {
			Hardness check = StrangeObject.HardnessOf(go);

			if(mod == 0 && check != hardness) {
				return null;
			}
			if(mod == -1 && check > hardness) {
				return null;
			}
			if(mod == 1 && check < hardness) {
				return null;
			}
		}
		else {
			return null;
		}

		return base.CreateContext(callingType, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		Complete(context);
	}
}
