/*
 * Gates an action chain on a random roll. A "chance:p" type string is accepted only when a fresh
 * Unity random value is at most p, and the action completes as soon as it runs.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Action that runs a random chance when executed.
/// </summary>
public class ChanceAction : WightHeadlessAction {
	public ChanceAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "Chance";
		this.contextType = null;
	}

	/// <summary>
	/// Creates a context to run this action.
	/// </summary>
	/// <returns>The context.</returns>
	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		string[] type = InternalWightActionProvider.ParseActionType(callingType);

		if(type.Length != 2) {
			return null;
		}

		float chance;

		// Invariant culture means "0.5" parses the same on every locale.
		if(!Single.TryParse(type[1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out chance)) {
			return null;
		}

		// Random.value lies in [0,1], so a p of 1 or more always passes and a negative p never
		// does.
		if(UnityEngine.Random.value > chance) {
			return null;
		}

		return base.CreateContext(callingType, callingComponent, parameters);
	}


	public override void Execute(WightActionContext context) {
		base.Execute(context);
		Complete(context);
	}
}
